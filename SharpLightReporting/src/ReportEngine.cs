/*
 * Fills an .xlsx template from a model by opening it with EPPlus and replacing tags in the cell
 * text. Each worksheet is walked row by row, and the tags are matched by reflection to the model's
 * public properties and parameterless methods. ProcessReport drives the row loop. FillRow fills
 * one row and reports whether that row still stands. Repeat expands the block of rows under a
 * repeat tag, and the same loop then fills each copy in turn. Pictures are gathered per sheet,
 * placed only after the last row is filled, and the workbook is then saved to the destination
 * file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using OfficeOpenXml;

namespace SharpLightReporting
{
    #region class ReportEngine
    /// <summary>
    /// Fills an .xlsx template from an IReportModel. Tags in the cell text name the model's
    /// members: value, call, picture and repeat. A row whose filled text holds the deleterow marker
    /// is removed from the result.
    /// </summary>
    public class ReportEngine
    {
        #region delegate(s) and event(s)
        public delegate void NotifyReportLogDelegate(string log);

        /// <summary>
        /// Raised once for each tag that could not be filled, with the tag, the sheet and cell
        /// address, and the problem; the report continues without that tag.
        /// </summary>
        public event NotifyReportLogDelegate NotifyReportLogEvent;
        #endregion

        #region private variables
        private const string DeleteRowMarker = "<deleterow/>";

        /// <summary>
        /// Matches, for example, &lt;value Total/&gt;, &lt;call Next/&gt;, &lt;picture Logo/&gt; or
        /// &lt;repeat rows=2 count=Items/&gt;. Both alternatives fill the same kind and name
        /// groups, and a name is word characters after exactly one space.
        /// </summary>
        private static readonly Regex TagPattern = new Regex(
            @"<(?<kind>value|call|picture) (?<name>\w+)/>|<(?<kind>repeat) rows=(?<rows>\d+) count=(?<name>\w+)/>");

        /// <summary>
        /// Held for the whole ProcessReport run so that FillRow can reflect over it, which means
        /// overlapping runs on one engine would share it.
        /// </summary>
        private IReportModel model;

        // Pictures wait with their cells until the rows, over which their size is measured, are final
        private List<PairedValues<Image, ExcelCellAddress>> pictures;
        #endregion

        #region public methods
        public void ProcessReport(string templateFile, string destinationFile, IReportModel model)
        {
            this.model = model;
            using (Stream template = File.OpenRead(templateFile))
            using (ExcelPackage package = new ExcelPackage(template))
            {
                foreach (ExcelWorksheet sheet in package.Workbook.Worksheets)
                {
                    // Reset for each sheet, because the pictures are placed only on the sheet
                    // where they were collected.
                    this.pictures = new List<PairedValues<Image, ExcelCellAddress>>();
                    int row = 1;
                    // Dimension becomes null once every row has been deleted. End.Row is read
                    // again on each turn because repeats and deletions change the number of rows.
                    while (sheet.Dimension != null && row <= sheet.Dimension.End.Row)
                    {
                        // When the row was deleted, the row below has moved up into this number,
                        // so the counter stays where it is.
                        if (this.FillRow(sheet, row))
                        {
                            row++;
                        }
                    }
                    foreach (PairedValues<Image, ExcelCellAddress> picture in this.pictures)
                    {
                        // SetPosition takes zero-based indexes, so a picture from row 3, column 2
                        // is set at 2, 1 with no offset.
                        sheet.Drawings.AddPicture("Picture" + (sheet.Drawings.Count + 1), picture.ValueA)
                            .SetPosition(picture.ValueB.Row - 1, 0, picture.ValueB.Column - 1, 0);
                        // EPPlus has taken the picture's bytes, so the image is released
                        picture.ValueA.Dispose();
                    }
                }
                package.SaveAs(new FileInfo(destinationFile));
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Fills the cells of one row left to right. Returns false when the row was removed, so that
        /// the next row now stands at its place.
        /// </summary>
        private bool FillRow(ExcelWorksheet sheet, int row)
        {
            bool deleteRow = false;
            for (int column = 1; column <= sheet.Dimension.End.Column; column++)
            {
                ExcelRange cell = sheet.Cells[row, column];
                // Only text cells can hold tags, so numbers, dates and empty cells are skipped and
                // never cause a row to be deleted.
                string text = cell.Value as string;
                if (text == null)
                {
                    continue;
                }

                MatchCollection tags = TagPattern.Matches(text);
                if (tags.Count > 0)
                {
                    StringBuilder filled = new StringBuilder();
                    object single = null;
                    int last = 0;
                    foreach (Match tag in tags)
                    {
                        // Copies the text between the previous tag and this one; because last
                        // moves past each tag, the tag text itself never reaches the result.
                        filled.Append(text, last, tag.Index - last);
                        last = tag.Index + tag.Length;
                        string kind = tag.Groups["kind"].Value;
                        string name = tag.Groups["name"].Value;
                        if (kind == "call")
                        {
                            // Only a public method with no parameters is found. Its return value
                            // is dropped and the tag leaves no text, so a call matters only for
                            // its effect on the model, which the tags after it, read left to
                            // right, then see.
                            MethodInfo method = this.model.GetType().GetMethod(name, Type.EmptyTypes);
                            if (method == null)
                            {
                                this.Log(sheet, cell, tag, "the model has no method " + name);
                                continue;
                            }
                            method.Invoke(this.model, null);
                            continue;
                        }

                        PropertyInfo property = this.model.GetType().GetProperty(name);
                        if (property == null)
                        {
                            this.Log(sheet, cell, tag, "the model has no property " + name);
                            continue;
                        }
                        object value = property.GetValue(this.model, null);
                        if (kind == "repeat")
                        {
                            // The count property must return an int for this unbox. Repeat has
                            // deleted this row, so the method returns at once and the row's
                            // remaining cells are never filled.
                            this.Repeat(sheet, row, int.Parse(tag.Groups["rows"].Value), (int)value);
                            return false;
                        }
                        else if (kind == "picture")
                        {
                            try
                            {
                                // A value that cannot be read as an image throws ArgumentException
                                // and is logged; in either case the picture tag leaves no text
                                // behind.
                                Image image = Image.FromStream(new MemoryStream((byte[])value));
                                this.pictures.Add(new PairedValues<Image, ExcelCellAddress>(image, new ExcelCellAddress(row, column)));
                            }
                            catch (ArgumentException)
                            {
                                this.Log(sheet, cell, tag, name + " is not an image");
                            }
                        }
                        else if (tag.Value == text)
                        {
                            // The tag alone takes the value itself, so a number stays a number
                            single = value;
                        }
                        else
                        {
                            // A null value appends nothing, so the tag simply disappears.
                            filled.Append(value);
                        }
                    }
                    filled.Append(text, last, text.Length - last);
                    // When a lone tag's value is null, single stays null and the cell receives the
                    // empty filled text.
                    cell.Value = single ?? filled.ToString();
                }
                // Checked on the final value, so the marker can come either from the template text
                // or from a filled value.
                deleteRow = deleteRow || Convert.ToString(cell.Value).Contains(DeleteRowMarker);
            }

            if (deleteRow)
            {
                sheet.DeleteRow(row);
            }
            return !deleteRow;
        }

        /// <summary>
        /// Writes the rows under the tag's row count times, then removes the tag's row.
        /// </summary>
        private void Repeat(ExcelWorksheet sheet, int row, int rows, int count)
        {
            if (count == 0)
            {
                // Example: with the tag in row 5, rows=2 and count=0, rows 6 and 7 are deleted
                // here and row 5 afterwards; with count=1 only row 5 is removed.
                sheet.DeleteRow(row + 1, rows);
            }
            else if (count > 1)
            {
                // For row 5, rows=2 and count=3, four rows are inserted at row 8 and block 6 to 7
                // is copied to 8 to 9 and 10 to 11. Once row 5 is gone, the blocks stand at rows 5
                // to 10, and the row loop fills each one with the model's state at that point.
                sheet.InsertRow(row + 1 + rows, rows * (count - 1));
                // Cells[] hands out one shared range, so the copies are its offsets
                ExcelRangeBase block = sheet.Cells[row + 1, 1, row + rows, sheet.Dimension.End.Column];
                // Copy leaves the block's merged cells behind, so they are merged again in each copy
                List<string> merges = new List<string>();
                foreach (string merge in sheet.MergedCells)
                {
                    ExcelAddress address = new ExcelAddress(merge);
                    // Only merges lying wholly inside the block are repeated.
                    if (address.Start.Row > row && address.End.Row <= row + rows)
                    {
                        merges.Add(merge);
                    }
                }
                for (int copy = 1; copy < count; copy++)
                {
                    block.Copy(block.Offset(copy * rows, 0));
                    for (int i = 1; i <= rows; i++)
                    {
                        // Each copied row takes the height of its source row.
                        sheet.Row(row + i + copy * rows).Height = sheet.Row(row + i).Height;
                    }
                    foreach (string merge in merges)
                    {
                        sheet.Cells[merge].Offset(copy * rows, 0).Merge = true;
                    }
                }
            }
            // The tag row is removed in every case, which is why FillRow returns false.
            sheet.DeleteRow(row);
        }

        private void Log(ExcelWorksheet sheet, ExcelRange cell, Match tag, string problem)
        {
            // Without a subscriber, the problem is dropped silently.
            if (this.NotifyReportLogEvent != null)
            {
                this.NotifyReportLogEvent(tag.Value + " in cell " + sheet.Name + "!" + cell.Address + ": " + problem);
            }
        }
        #endregion
    }
    #endregion
}
