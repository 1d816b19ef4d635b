using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Globalization;
using System.Windows;
using DocumentFormat.OpenXml.Spreadsheet;
using SpreadsheetLight;
using Scheme_Manager.CableList;
using Scheme_Manager.Floorplans;
using Scheme_Manager.Symbol;

namespace Scheme_Manager.Excel
{
    public static class WorkWithExcel
    {
        /// <summary>
        /// Writes the cables to a sheet chosen in a save dialog: one column per property named in
        /// attributes, then a last column (lastColumn, "N" for 13 names) with the cable's length:
        /// the sum of the lengths of the cable traces its route names (CableLength, comma
        /// separated). Nothing is written unless the user confirms a file name.
        /// </summary>
        public static void ExportDataGridToExcel(List<CableListItem> items, string lastColumn, List<string> attributes, string sheetName, Dictionary<string, string> lengths)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "Excel file (*.xlsx)|*.xlsx";
            if (saveFileDialog.ShowDialog() != true) return;

            SLDocument sl = new SLDocument();
            sl.AddWorksheet(sheetName);
            SLStyle headerStyle = sl.CreateStyle();
            headerStyle.Fill.SetPattern(PatternValues.Solid, Color.SkyBlue, Color.DarkSalmon);
            SetThinBorders(headerStyle);
            SLStyle dataStyle = sl.CreateStyle();
            SetThinBorders(dataStyle);

            int lengthColumn = lastColumn[0] - 'A' + 1;
            for (int column = 1; column <= attributes.Count; column++)
            {
                sl.SetCellValue(1, column, attributes[column - 1]);
                sl.SetCellStyle(1, column, headerStyle);
            }
            sl.SetCellValue(1, lengthColumn, "Length");
            sl.SetCellStyle(1, lengthColumn, headerStyle);

            int row = 2;
            foreach (CableListItem item in items)
            {
                for (int column = 1; column <= attributes.Count; column++)
                {
                    object value = typeof(CableListItem).GetProperty(attributes[column - 1]).GetValue(item, null);
                    sl.SetCellValue(row, column, value?.ToString() ?? "");
                    sl.SetCellStyle(row, column, dataStyle);
                }
                sl.SetCellValue(row, lengthColumn, RouteLength(item.CableLength, lengths));
                sl.SetCellStyle(row, lengthColumn, dataStyle);
                row++;
            }
            sl.AutoFitColumn(1, lengthColumn);
            sl.SaveAs(saveFileDialog.FileName);
        }

        /// <summary>
        /// The summed length of the named traces; "" when the route names none that is known.
        /// </summary>
        static string RouteLength(string route, Dictionary<string, string> lengths)
        {
            double sum = 0;
            bool found = false;
            foreach (string model in (route ?? "").Split(','))
            {
                if (lengths.TryGetValue(model, out string length) && double.TryParse(length, NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
                {
                    sum += value;
                    found = true;
                }
            }
            return found ? sum.ToString(CultureInfo.InvariantCulture) : "";
        }

        static void SetThinBorders(SLStyle style)
        {
            style.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
            style.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
            style.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
            style.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;
        }

        /// <summary>
        /// Writes each route (conduit) followed by its periodic parts, as found in each conduit xml.
        /// </summary>
        public static void SaveExcel(List<CableRoute> crs, List<string> xmls)
        {
            string path = AskPath();
            if (path == null) return;

            SLDocument sl = NewSheet("CableRoutes", out SLStyle dataStyle, "UniqueId", "Model", "Quantity", "File");
            int row = 2;
            foreach (CableRoute c in crs)
            {
                SetCells(sl, row++, dataStyle, c.UniqueId, c.Model, c.Length, c.File);
                // Part rows go straight under their conduit and leave column 1 empty.
                foreach (string xml in xmls)
                {
                    foreach (PeriodicComponentClass p in CableRoutesMethods.GetPeriodicComponents(xml, c))
                    {
                        // A part of a period still counts as a whole part: length 25, period 10
                        // and quantity 2 give ceil(2.5 × 2) = 5.
                        string quantity = Math.Ceiling(Convert.ToDouble(c.Length) / Convert.ToDouble(p.Period) * Convert.ToDouble(p.Quantity)).ToString();
                        SetCells(sl, row++, dataStyle, null, p.Model, quantity);
                    }
                }
            }
            sl.AutoFitColumn(1, 4);
            sl.SaveAs(path);
            MessageBox.Show("File has been saved");
        }

        /// <summary>
        /// Writes one row per schematic item with its floor-plan symbol and status.
        /// </summary>
        public static void SaveExcel(List<SmSymbol> symbols)
        {
            string path = AskPath();
            if (path == null) return;

            SLDocument sl = NewSheet("Symbols", out SLStyle dataStyle, "Schematic Sysname", "Schematic Model", "Schematic Location",
                "Floor plan Sysname", "Floor plan Model", "Floor plan Location", "Floor plan File", "Status");
            int row = 2;
            foreach (SmSymbol s in symbols)
            {
                SetCells(sl, row++, dataStyle, s.SchematicSysname, s.SchematicFullModel, s.SchematicLocation,
                    s.FloorplanSysname, s.FloorplanFullModel, s.FloorplanLocation, s.FloorplanFile, s.Status);
            }
            sl.AutoFitColumn(1, 8);
            sl.SaveAs(path);
            MessageBox.Show("File has been saved");
        }

        /// <summary>
        /// Asks where to save the items with their coordinates, then writes them.
        /// </summary>
        public static void ExportCoordinatesSpreadSheet(List<GalririoItemCoordinates> items, List<string> columns, string sheetName)
        {
            string path = AskPath();
            if (path == null) return;
            WriteCoordinatesSpreadSheet(items, columns, sheetName, path);
            MessageBox.Show("File has been saved");
        }

        /// <summary>
        /// One row per item under the given column names, in the items' order. Counter is the
        /// row's place in the list (1 for the first item), so a device's options, which follow it,
        /// start at its Counter; Filters are the layer names joined by commas.
        /// </summary>
        public static void WriteCoordinatesSpreadSheet(List<GalririoItemCoordinates> items, List<string> columns, string sheetName, string path)
        {
            SLDocument sl = NewSheet(sheetName, out SLStyle dataStyle, columns.ToArray());
            for (int i = 0; i < items.Count; i++)
            {
                GalririoItemCoordinates c = items[i];
                var values = new Dictionary<string, string>
                {
                    ["Type"] = c.Item.Type,
                    ["Counter"] = (i + 1).ToString(),
                    ["Sysname"] = c.Item.Sysname,
                    ["Manufacturer"] = c.Item.Manufacturer,
                    ["Model"] = c.Item.Model,
                    ["Description"] = c.Item.Description,
                    ["Filters"] = string.Join(",", c.Filters),
                    ["X"] = c.X.ToString(CultureInfo.InvariantCulture),
                    ["Y"] = c.Y.ToString(CultureInfo.InvariantCulture),
                    ["Location"] = c.Item.Location,
                };
                for (int j = 0; j < columns.Count; j++)
                {
                    sl.SetCellValue(i + 2, j + 1, values[columns[j]]);
                    sl.SetCellStyle(i + 2, j + 1, dataStyle);
                }
            }
            sl.AutoFitColumn(1, columns.Count);
            sl.SaveAs(path);
        }

        /// <summary>
        /// The .xlsx file the user chooses, or null when the dialog is closed without one.
        /// </summary>
        private static string AskPath()
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "Excel file (*.xlsx)|*.xlsx";
            return saveFileDialog.ShowDialog() == true ? saveFileDialog.FileName : null;
        }

        /// <summary>
        /// A workbook on a new worksheet whose first row holds the headers.
        /// </summary>
        private static SLDocument NewSheet(string sheetName, out SLStyle dataStyle, params string[] headers)
        {
            SLDocument sl = new SLDocument();
            sl.AddWorksheet(sheetName);
            SLStyle headerStyle = sl.CreateStyle();
            headerStyle.Fill.SetPattern(PatternValues.Solid, Color.SkyBlue, Color.DarkSalmon);
            SetThinBorders(headerStyle);
            dataStyle = sl.CreateStyle();
            SetThinBorders(dataStyle);
            SetCells(sl, 1, headerStyle, headers);
            return sl;
        }

        /// <summary>
        /// Writes the values from column 1 on; a null value leaves its cell empty.
        /// </summary>
        private static void SetCells(SLDocument sl, int row, SLStyle style, params string[] values)
        {
            for (int j = 0; j < values.Length; j++)
            {
                if (values[j] == null) continue;
                sl.SetCellValue(row, j + 1, values[j]);
                sl.SetCellStyle(row, j + 1, style);
            }
        }
    }
}
