/*
 * Exports lists to a new .xlsx workbook through SpreadsheetLight. Each overload first asks for a
 * target path with a save dialog and does nothing if it is cancelled. It then adds a named sheet,
 * writes a filled and bordered header in row 1, writes bordered data rows from row 2 down, fits
 * the column widths, saves and tells the user. The cable route overload also inserts, below each
 * route, one row per periodic component found for it in each given XML source.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Spreadsheet;
using SpreadsheetLight;
using System.Windows;
using System.Drawing;
using raldadex.Classes;
using Color = System.Drawing.Color;

namespace raldadex.Excel
{
    public static class Excel
    {
        /// <summary>
        /// Rows interleave, each route row followed by its component rows. With two routes where
        /// the first has two components, row 2 holds the first route, rows 3 and 4 its components,
        /// and row 5 the second route.
        /// </summary>
        public static void SaveExcel(List<CableRoute> crs,List<string> xmls)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "Excel file (*.xlsx)|*.xlsx";
            saveFileDialog.InitialDirectory = @"C:\";
            if (saveFileDialog.ShowDialog() == true)
            {
                string path = saveFileDialog.FileName;

                SLDocument sl = new SLDocument();
                // Cells written afterwards go to this sheet, which AddWorksheet selects; the
                // workbook's default sheet stays in the file.
                sl.AddWorksheet("CableRoutes");
                SLStyle headerStyle = sl.CreateStyle();
                // With a solid pattern Excel shows the first (foreground) colour, so header cells
                // appear sky blue.
                headerStyle.Fill.SetPattern(PatternValues.Solid, Color.SkyBlue, Color.DarkSalmon);
                headerStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
                headerStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
                headerStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
                headerStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;
                
                sl.SetCellValue(1, 1, "UniqueId");
                sl.SetCellStyle(1, 1, headerStyle);
                sl.SetCellValue(1, 2, "Model");
                sl.SetCellStyle(1, 2, headerStyle);
                sl.SetCellValue(1, 3, "Quantity");
                sl.SetCellStyle(1, 3, headerStyle);
                SLStyle dataStyle = sl.CreateStyle();
                dataStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
                dataStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
                dataStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
                dataStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;
                int row = 2;
                foreach(CableRoute c in crs)
                {
                    sl.SetCellValue(row, 1, c.UniqueId);
                    sl.SetCellStyle(row, 1, dataStyle);
                    sl.SetCellValue(row, 2, c.Model);
                    sl.SetCellStyle(row, 2, dataStyle);
                    sl.SetCellValue(row, 3, c.Length);
                    sl.SetCellStyle(row, 3, dataStyle);
                    row++;
                    // Every XML source is queried for every route, so a route matched in several
                    // sources gets component rows from each of them in turn. A source with no
                    // components for the route adds no rows.
                    foreach (string xml in xmls)
                    {
                        List<PeriodicComponentClass> periodicComponents = CableRoutesMethods.GetPeriodicComponents(xml, c);
                        if (periodicComponents.Count > 0)
                        {
                            foreach(PeriodicComponentClass p in periodicComponents)
                            {
                                string quantity = Math.Ceiling((Convert.ToDouble(c.Length) / Convert.ToDouble(p.Period)) * Convert.ToDouble(p.Quantity)).ToString();
                                // Column 1 stays empty on component rows, and the quantity goes in
                                // as text rather than a number.
                                sl.SetCellValue(row, 2, p.Model);
                                sl.SetCellStyle(row, 2, dataStyle);
                                sl.SetCellValue(row, 3, quantity);
                                sl.SetCellStyle(row, 3, dataStyle);
                                row++;
                            }

                        }
                    }
                }
                sl.AutoFitColumn(1, 3);


                    // Saving happens only after the whole sheet is built, so an exception above
                    // leaves no file written.
                    sl.SaveAs(path);
                MessageBox.Show("File has been saved");
            }
        }
        /// <summary>
        /// Writes one row per symbol with six columns, from block name (DWGName) through scale. It
        /// uses the same header and data styles as the cable route export but adds no per-item
        /// rows.
        /// </summary>
        public static void SaveExcel(List<Symbol> crs)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "Excel file (*.xlsx)|*.xlsx";
            saveFileDialog.InitialDirectory = @"C:\";
            if (saveFileDialog.ShowDialog() == true)
            {
                string path = saveFileDialog.FileName;

                SLDocument sl = new SLDocument();
                sl.AddWorksheet("Symbols");
                SLStyle headerStyle = sl.CreateStyle();
                headerStyle.Fill.SetPattern(PatternValues.Solid, Color.SkyBlue, Color.DarkSalmon);
                headerStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
                headerStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
                headerStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
                headerStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;

                sl.SetCellValue(1, 1, "Block Name");
                sl.SetCellStyle(1, 1, headerStyle);
                sl.SetCellValue(1, 2, "Sysname");
                sl.SetCellStyle(1, 2, headerStyle);
                sl.SetCellValue(1, 3, "Model");
                sl.SetCellStyle(1, 3, headerStyle);
                sl.SetCellValue(1, 4, "Note");
                sl.SetCellStyle(1, 4, headerStyle);
                sl.SetCellValue(1, 5, "Location");
                sl.SetCellStyle(1, 5, headerStyle);
                sl.SetCellValue(1, 6, "Scale");
                sl.SetCellStyle(1, 6, headerStyle);
                SLStyle dataStyle = sl.CreateStyle();
                dataStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
                dataStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
                dataStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
                dataStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;
                // Row 1 holds the headers, so symbol n lands on row n + 1.
                int row = 2;
                foreach (Symbol c in crs)
                {
                    sl.SetCellValue(row, 1, c.DWGName);
                    sl.SetCellStyle(row, 1, dataStyle);
                    sl.SetCellValue(row, 2, c.Sysname);
                    sl.SetCellStyle(row, 2, dataStyle);
                    sl.SetCellValue(row, 3, c.Model);
                    sl.SetCellStyle(row, 3, dataStyle);
                    sl.SetCellValue(row, 4, c.Note);
                    sl.SetCellStyle(row, 4, dataStyle);
                    sl.SetCellValue(row, 5, c.Location);
                    sl.SetCellStyle(row, 5, dataStyle);
                    sl.SetCellValue(row, 6, c.Scale);
                    sl.SetCellStyle(row, 6, dataStyle);
                    row++;
                }
                sl.AutoFitColumn(1, 4);


                sl.SaveAs(path);
                MessageBox.Show("File has been saved");
            }
        }
    }
}
