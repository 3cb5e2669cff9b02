/*
 * Checks ReportEngine's template tags one at a time. Each test lays out a one-sheet workbook, and
 * Fill saves it, runs ProcessReport on it and reopens the written result for the asserts.
 * TestModel supplies the values: Name is derived from Position and MoveNext advances it, so a call
 * tag placed between two value tags shows the order in which tags run. The tests cover value and
 * call tags, repeated row blocks, row deletion, picture placement and the log lines for names the
 * model lacks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using OfficeOpenXml;
using Xunit;

namespace SharpLightReporting.Tests
{
    #region class ReportEngineTests
    /// <summary>
    /// The tag language on small templates that each test lays out itself.
    /// </summary>
    public class ReportEngineTests
    {
        #region class TestModel
        /// <summary>
        /// Each test builds a fresh TestModel, so Position starts at 0 and Name reads Item0 until a
        /// call tag runs MoveNext.
        /// </summary>
        public class TestModel : IReportModel
        {
            public int Position { get; set; }
            public int Count { get; set; }
            public string Marker { get; set; }
            public byte[] Picture { get; set; }

            public string Name
            {
                get { return "Item" + this.Position; }
            }

            public void MoveNext()
            {
                this.Position++;
            }
        }
        #endregion

        #region helpers
        // Writes a one-sheet template, fills it from the model and opens the result
        public static ExcelWorksheet Fill(ReportEngine engine, IReportModel model, Action<ExcelWorksheet> layout)
        {
            // GetTempFileName creates an empty file, which SaveAs then overwrites with the
            // template. The result path appends .xlsx to the same name, so the two files never
            // collide.
            string template = Path.GetTempFileName();
            string result = template + ".xlsx";
            using (ExcelPackage package = new ExcelPackage())
            {
                layout(package.Workbook.Worksheets.Add("Sheet1"));
                package.SaveAs(new FileInfo(template));
            }
            engine.ProcessReport(template, result, model);
            return new ExcelPackage(new FileInfo(result)).Workbook.Worksheets[1];
        }

        private static byte[] Png()
        {
            MemoryStream stream = new MemoryStream();
            // A blank 8 by 8 bitmap encoded as PNG gives the picture tag real image bytes, unlike
            // the three-byte array in the logging test.
            new Bitmap(8, 8).Save(stream, ImageFormat.Png);
            return stream.ToArray();
        }
        #endregion

        [Fact]
        public void ValueAndCallTagsFillTheCellLeftToRight()
        {
            ExcelWorksheet sheet = Fill(new ReportEngine(), new TestModel() { Count = 7 }, s =>
            {
                s.Cells["A1"].Value = "<value Count/>";
                s.Cells["B1"].Value = "<value Name/>, <call MoveNext/><value Name/>.";
            });

            // The int property comes back as a double in the cell, so the assert compares against
            // 7d.
            Assert.Equal(7d, sheet.Cells["A1"].Value);
            // Item0 is read before MoveNext runs and Item1 after it, and the literal text between
            // the tags is kept.
            Assert.Equal("Item0, Item1.", sheet.Cells["B1"].Value);
        }

        [Fact]
        public void RepeatWritesTheBlockCountTimesAndRemovesItsRow()
        {
            ExcelWorksheet sheet = Fill(new ReportEngine(), new TestModel() { Count = 2 }, s =>
            {
                s.Cells["A2"].Value = "<repeat rows=2 count=Count/>";
                s.Cells["A3"].Value = "<value Name/>";
                s.Cells["A3"].Style.Font.Bold = true;
                s.Cells["B3"].Formula = "A3&\"x\"";
                s.Cells["A4"].Value = "<call MoveNext/>";
                s.Cells["B4:C4"].Merge = true;
                s.Row(4).Height = 30;
                s.Cells["A5"].Value = "Tail";
            });

            // The repeat row 2 is removed, so the two copies of the two-row block sit on rows 2-3
            // and 4-5. Here row / 2 - 1 gives Position 0 for row 2 and 1 for row 4, and each copy
            // keeps the bold font, the formula shifted to its own row, the merge and the row
            // height.
            foreach (int row in new[] { 2, 4 })
            {
                Assert.Equal("Item" + (row / 2 - 1), sheet.Cells[row, 1].Value);
                Assert.True(sheet.Cells[row, 1].Style.Font.Bold);
                Assert.Equal("A" + row + "&\"x\"", sheet.Cells[row, 2].Formula);
                Assert.True(sheet.Cells[row + 1, 2].Merge);
                Assert.Equal(30, sheet.Row(row + 1).Height);
            }
            // Tail moves from row 5 to row 6: one row is lost with the repeat tag and two are
            // gained by the second copy.
            Assert.Equal("Tail", sheet.Cells["A6"].Value);

            sheet = Fill(new ReportEngine(), new TestModel() { Count = 0 }, s =>
            {
                s.Cells["A1"].Value = "<repeat rows=1 count=Count/>";
                s.Cells["A2"].Value = "<value Name/>";
                s.Cells["A3"].Value = "Tail";
            });
            // With Count 0 both the tag row and its block are dropped, so Tail rises from A3 to A1
            // and the sheet ends at row 1.
            Assert.Equal("Tail", sheet.Cells["A1"].Value);
            Assert.Equal(1, sheet.Dimension.End.Row);
        }

        [Fact]
        public void DeleteRowRemovesItsRowAndAPictureBelowKeepsItsOwnRow()
        {
            ExcelWorksheet sheet = Fill(new ReportEngine(), new TestModel() { Marker = "<deleterow/>", Picture = Png() }, s =>
            {
                s.Cells["A1"].Value = "Title";
                s.Cells["A2"].Value = "<value Marker/>";
                s.Cells["A3"].Value = "Picture";
                s.Cells["B3"].Value = "<picture Picture/>";
                s.Cells["A4"].Value = "Tail";
            });

            // The value tag writes <deleterow/> into A2 and that row is then removed, so tag text
            // produced by a value is processed too.
            Assert.Equal("Picture", sheet.Cells["A2"].Value);
            Assert.Equal("Tail", sheet.Cells["A3"].Value);
            Assert.Equal(1, sheet.Drawings.Count);
            // Drawing positions are zero-based, so row 1 and column 1 mean B2, the picture's cell
            // after the shift.
            Assert.Equal(1, sheet.Drawings[0].From.Row);
            Assert.Equal(1, sheet.Drawings[0].From.Column);
        }

        [Fact]
        public void MissingNamesAndBadPicturesAreLoggedOnceAndDropped()
        {
            Action<ExcelWorksheet> layout = s =>
            {
                s.Cells["A1"].Value = "a<value Missing/>b";
                s.Cells["B1"].Value = "<call Missing/>";
                s.Cells["C1"].Value = "<picture Picture/>";
                s.Cells["D1"].Value = "<repeat rows=1 count=Missing/>";
                s.Cells["E1"].Value = "<value Count/>";
            };
            List<string> logs = new List<string>();
            ReportEngine engine = new ReportEngine();
            engine.NotifyReportLogEvent += log => logs.Add(log);
            ExcelWorksheet sheet = Fill(engine, new TestModel() { Count = 3, Picture = new byte[] { 1, 2, 3 } }, layout);

            // There is one log line per failed tag, in cell order, giving the tag, the sheet and
            // cell, and the reason.
            Assert.Equal(new[]
            {
                "<value Missing/> in cell Sheet1!A1: the model has no property Missing",
                "<call Missing/> in cell Sheet1!B1: the model has no method Missing",
                "<picture Picture/> in cell Sheet1!C1: Picture is not an image",
                "<repeat rows=1 count=Missing/> in cell Sheet1!D1: the model has no property Missing",
            }, logs);
            // A missing name drops only its tag and keeps the text around it, and E1 after the
            // failures is still filled.
            Assert.Equal("ab", sheet.Cells["A1"].Value);
            Assert.Equal(3d, sheet.Cells["E1"].Value);
            Assert.Equal(0, sheet.Drawings.Count);

            // With no handler attached the report still goes on
            Fill(new ReportEngine(), new TestModel(), layout);
        }
    }
    #endregion
}
