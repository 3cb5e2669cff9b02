/*
 * Runs each shipped sample template through ReportEngine with its sample model and checks the
 * filled sheet. Process takes the template from the Templates folder beside the test binaries,
 * writes the result to the temp folder and fails if any cell still holds a "<", that is, a tag
 * left unprocessed. RowOf and PictureRows turn cell values and drawings into sheet row numbers, so
 * the tests compare layouts by row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using SharpLightReportingSamples;
using Xunit;

namespace SharpLightReporting.Tests
{
    #region class SampleReportsTests
    /// <summary>
    /// Each sample report through the engine, with its shipped template and model, as the
    /// ReportingForm buttons join them.
    /// </summary>
    public class SampleReportsTests
    {
        #region helpers
        // Fills the shipped template and opens the result, in which no tag may be left
        private static ExcelWorksheet Process(string name, IReportModel model)
        {
            // The result file name depends only on the report name, so each run overwrites the
            // previous one.
            string result = Path.Combine(Path.GetTempPath(), name + ".xlsx");
            new ReportEngine().ProcessReport(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", name + "Temp.xlsx"), result, model);
            ExcelWorksheet sheet = new ExcelPackage(new FileInfo(result)).Workbook.Worksheets[1];
            // Convert.ToString turns an empty cell into an empty string, so only cells whose text
            // contains a "<" fail.
            Assert.DoesNotContain(sheet.Cells[sheet.Dimension.Address], cell => Convert.ToString(cell.Value).Contains("<"));
            return sheet;
        }

        // The row of the first cell that holds the value
        private static int RowOf(ExcelWorksheet sheet, object value)
        {
            // First throws when no cell matches, so a bare call also asserts that the value is
            // present. Numbers match only as doubles, as with 2012d.
            return sheet.Cells[sheet.Dimension.Address].First(cell => value.Equals(cell.Value)).Start.Row;
        }

        private static List<int> PictureRows(ExcelWorksheet sheet)
        {
            // From.Row is zero-based, so adding 1 gives the same row numbers that RowOf returns.
            return sheet.Drawings.Cast<ExcelDrawing>().Select(picture => picture.From.Row + 1).ToList();
        }
        #endregion

        [Fact]
        public void InvoiceHoldsTheHeaderFieldsAndOneLineWithBarcodeForEachItem()
        {
            InvoiceData model = new InvoiceData();
            ExcelWorksheet sheet = Process("Invoice", model);

            // City and state are checked as a single cell joined with a comma.
            foreach (string field in new[] { model.CompanyName, model.CompanyAddressLine1, model.CompanyAddressLine2,
                model.CompanyCity + ", " + model.CompanyState, model.CompanyCountry, model.ConsigneeName, model.ConsigneeAddress })
            {
                RowOf(sheet, field);
            }
            int first = RowOf(sheet, "Banana");
            string[] items = { "Banana", "Mangos", "Grapes", "Potatos", "Tomatos" };
            double[] rates = { 7, 4, 7, 4, 4 };
            double[] quantities = { 2, 3, 2, 3, 3 };
            for (int i = 0; i < items.Length; i++)
            {
                Assert.Equal(items[i], sheet.Cells[first + i, 2].Value);
                Assert.Equal(rates[i], sheet.Cells[first + i, 3].Value);
                Assert.Equal(quantities[i], sheet.Cells[first + i, 4].Value);
            }
            // There is one barcode picture on each of the five item rows, in row order.
            Assert.Equal(Enumerable.Range(first, 5), PictureRows(sheet));
        }

        [Fact]
        public void CatalogNamesEachCategoryOnceAboveItsOwnPictures()
        {
            ExcelWorksheet sheet = Process("Catalog", new CatalogData());

            DirectoryInfo[] categories = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images")).GetDirectories();
            List<int> pictureRows = PictureRows(sheet);
            List<int> categoryRows = categories.Select(category => RowOf(sheet, category.Name)).ToList();
            // The bold cells below row 1 must equal the number of category folders.
            Assert.Equal(categories.Length, sheet.Cells[sheet.Dimension.Address].Count(cell => cell.Style.Font.Bold && cell.Start.Row > 1));
            for (int i = 0; i < categories.Length; i++)
            {
                // The next category row below this one, or int.MaxValue for the lowest, bounds the
                // pictures counted as this category's. This works even when folder order differs
                // from sheet order.
                int next = categoryRows.Where(row => row > categoryRows[i]).DefaultIfEmpty(int.MaxValue).Min();
                Assert.Equal(categories[i].GetFiles().Length, pictureRows.Count(row => row > categoryRows[i] && row < next));
            }
            // Matching the total ensures that no picture lies outside a category's span.
            Assert.Equal(categories.Sum(category => category.GetFiles().Length), pictureRows.Count);
        }

        [Fact]
        public void AnnualSalesHoldFiveYearsInOrderWithTheirFigures()
        {
            ExcelWorksheet sheet = Process("AnnualSales", new AnnualSalesData());

            int first = RowOf(sheet, 2012d);
            for (int year = 2012; year <= 2016; year++)
            {
                // Years run down column 1 from the first one, so 2014 sits at first + 2. The cast
                // below fails unless the figure is a double.
                Assert.Equal((double)year, sheet.Cells[first + year - 2012, 1].Value);
                Assert.InRange((double)sheet.Cells[first + year - 2012, 2].Value, 5, 998);
            }
        }
    }
    #endregion
}
