using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Globalization;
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

        // The floor-plan and coordinates exports: the window's handlers call these, their sheets
        // are not written yet.
        public static void SaveExcel(List<CableRoute> routes, List<string> xmls) => throw new NotSupportedException("The conduits export is not written yet.");
        public static void SaveExcel(List<SmSymbol> symbols) => throw new NotSupportedException("The symbols export is not written yet.");
        public static void ExportCoordinatesSpreadSheet(List<GalririoItemCoordinates> rows, List<string> columns, string sheetName) => throw new NotSupportedException("The coordinates export is not written yet.");
    }
}
