using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Linq;
using System.Windows;
using DocumentFormat.OpenXml.Spreadsheet;
using SpreadsheetLight;
using Scheme_Manager.Attributes.Classes;
using Scheme_Manager.Attributes.Static;

namespace Scheme_Manager.Attributes.Excel
{
    /// <summary>
    /// Every sheet written here has its headers in row 1, filled and bordered, and its data from
    /// row 2.
    /// </summary>
    public static class ProjectAttributesExcel
    {
        /// <summary>
        /// Writes a row per device (Sysname, Manufacturer, Model) with a column per parameter of
        /// the project's database, to the .xlsx file the user chooses.
        /// </summary>
        public static void ExportToExcelProjectAttributes(List<ProjectAttributeItem> devices, string filePath)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "Excel file (*.xlsx)|*.xlsx";
            // Nothing is read from the database unless the user confirms a file name.
            if (saveFileDialog.ShowDialog() != true) return;

            List<string> parameters = ProjectAttributesMethods.GetParameters(filePath).Select(p => p.Value).ToList();
            List<ProjectAttribute> values = ProjectAttributesMethods.GetProjectAttributes(filePath);
            // The three fixed columns come first, so parameter j sits in column j + 4 in the
            // header and data rows alike; with three parameters the last column is 6.
            List<string> headers = new List<string> { "Sysname", "Manufacturer", "Model" }.Concat(parameters).ToList();

            SLDocument sl = new SLDocument();
            sl.AddWorksheet("Project attributes");
            SLStyle headerStyle = sl.CreateStyle();
            headerStyle.Fill.SetPattern(PatternValues.Solid, Color.SkyBlue, Color.DarkSalmon);
            headerStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
            headerStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
            headerStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
            headerStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;
            for (int j = 0; j < headers.Count; j++)
            {
                sl.SetCellValue(1, j + 1, headers[j]);
                sl.SetCellStyle(1, j + 1, headerStyle);
            }
            // Row 1 holds the headers, so device i goes to row i + 2.
            for (int i = 0; i < devices.Count; i++)
            {
                ProjectAttributeItem d = devices[i];
                sl.SetCellValue(i + 2, 1, d.Sysname);
                sl.SetCellValue(i + 2, 2, d.Manufacturer);
                sl.SetCellValue(i + 2, 3, d.Model);
                for (int j = 0; j < parameters.Count; j++)
                {
                    // Values are matched by sysname and parameter name. A device with no stored
                    // value gets an empty cell, and among duplicates the first stored row wins.
                    sl.SetCellValue(i + 2, j + 4, values.FirstOrDefault(v => v.Sysname == d.Sysname && v.ParameterForeign == parameters[j])?.Value ?? "");
                }
            }
            sl.AutoFitColumn(1, headers.Count);
            sl.SaveAs(saveFileDialog.FileName);
            MessageBox.Show("File has been saved");
        }
    }
}
