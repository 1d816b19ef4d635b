using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZwSoft.ZwCAD.DatabaseServices;
using Scheme_Manager.Attributes.Classes;

// The project attributes and parameters tabs: what their handlers call. The work behind them (the
// project database, the canvases, the dialogs, the table and the sheet) is not written yet: each
// member says so when called.
namespace Scheme_Manager.Attributes.Static
{
    public static class ProjectAttributesMethods
    {
        public static string GetActiveFilePath(Database db) => throw new NotSupportedException("Project attributes are not written yet.");
        public static void CreateProjectAttributesDataBase(string filePath) => throw new NotSupportedException("Project attributes are not written yet.");
        public static void DrawOnCanvas(Canvas canvas, Label label, string filePath, DataGrid dataGrid) => throw new NotSupportedException("Project attributes are not written yet.");
        public static void SaveParameters(Canvas canvas, string filePath, ProjectAttributeItem item) => throw new NotSupportedException("Project attributes are not written yet.");
    }
}

namespace Scheme_Manager.Parameters.Static
{
    public static class ParametersMethods
    {
        public static void DrawParametersOnCanvas(Canvas canvas, Label label, string filePath, DataGrid dataGrid) => throw new NotSupportedException("Parameters are not written yet.");
    }
}

namespace Scheme_Manager.Attributes.GUI
{
    public class ParametersList : Window
    {
        public ParametersList(string filePath, string fileName) => throw new NotSupportedException("The parameter list is not written yet.");
    }

    public class AttributesToExport : Window
    {
        public AttributesToExport(string filePath) => throw new NotSupportedException("The attribute table is not written yet.");
        public List<string> GetSelectedParameters() => throw new NotSupportedException("The attribute table is not written yet.");
    }
}

namespace Scheme_Manager.Attributes.Drawing
{
    public static class Table
    {
        public static void DrawTable(List<string> parameters, List<string> devices, string filePath) => throw new NotSupportedException("The attribute table is not written yet.");
    }
}

namespace Scheme_Manager.Attributes.Excel
{
    public static class ProjectAttributesExcel
    {
        public static void ExportToExcelProjectAttributes(List<ProjectAttributeItem> items, string filePath) => throw new NotSupportedException("The attributes export is not written yet.");
    }
}
