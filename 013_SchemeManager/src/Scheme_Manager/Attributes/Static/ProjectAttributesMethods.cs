using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using ZwSoft.ZwCAD.DatabaseServices;
using Scheme_Manager.Attributes.Classes;

namespace Scheme_Manager.Attributes.Static
{
    /// <summary>
    /// The project's parameters and their values per device, kept in GalririoParameters.sqlite3
    /// in the drawing's folder: Parameters(id, parameter) names them, ProjectAttributes holds a
    /// device's (sysname, manufacturer, model) value of a parameter (its id).
    /// </summary>
    public static class ProjectAttributesMethods
    {
        public const string DataBaseName = "GalririoParameters.sqlite3";

        public static string Connection(string filePath, string fileName = DataBaseName) => @"Data Source=" + filePath + @"\" + fileName;

        /// <summary>
        /// The folder of the drawing's file, or "" while the drawing has no .dwg file.
        /// </summary>
        public static string GetActiveFilePath(Database db)
        {
            string file = db.Filename ?? "";
            return file.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase) ? Path.GetDirectoryName(file) : "";
        }

        /// <summary>
        /// Creates the database and its two tables where they are missing.
        /// </summary>
        public static void CreateProjectAttributesDataBase(string filePath)
        {
            if (filePath == "") return;
            SoftDatabase.RunQuery(Connection(filePath), "CREATE TABLE IF NOT EXISTS Parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))");
            SoftDatabase.RunQuery(Connection(filePath), "CREATE TABLE IF NOT EXISTS ProjectAttributes ( id INTEGER PRIMARY KEY AUTOINCREMENT, " +
                "sysname VARCHAR(200), manufacturer VARCHAR(200), model VARCHAR(200), parameter INTEGER, value VARCHAR(200))");
        }

        /// <summary>
        /// The parameters of the database in the folder, by id, in the order they were added.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetParameters(string filePath, string fileName = DataBaseName)
        {
            List<string> ids = SoftDatabase.ReturnList(Connection(filePath, fileName), "SELECT id FROM Parameters ORDER BY id", "id");
            List<string> names = SoftDatabase.ReturnList(Connection(filePath, fileName), "SELECT parameter FROM Parameters ORDER BY id", "parameter");
            return ids.Zip(names, (id, name) => new KeyValuePair<string, string>(id, name)).ToList();
        }

        /// <summary>
        /// Runs a command that takes one value, @value.
        /// </summary>
        public static void RunParameterQuery(string connection, string command, string value)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connection))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.Parameters.AddWithValue("@value", value);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The stored values of the project's devices, each with its parameter's name.
        /// </summary>
        public static List<ProjectAttribute> GetProjectAttributes(string filePath) =>
            SoftDatabase.ReturnProjectAttributes(Connection(filePath), "SELECT sysname, manufacturer, model, parameter, value FROM ProjectAttributes");

        /// <summary>
        /// Shows the selected device's name in the label and, on the canvas, each parameter with a
        /// box holding the device's value; a box's Tag is its parameter's id.
        /// </summary>
        public static void DrawOnCanvas(Canvas canvas, Label label, string filePath, DataGrid dataGrid)
        {
            canvas.Children.Clear();
            var item = dataGrid.SelectedItem as ProjectAttributeItem;
            if (item == null) return;
            label.Content = item.Sysname;

            List<ProjectAttribute> values = GetProjectAttributes(filePath).Where(a => a.Sysname == item.Sysname).ToList();
            int row = 0;
            foreach (KeyValuePair<string, string> parameter in GetParameters(filePath))
            {
                var name = new Label { Content = parameter.Value };
                var box = new TextBox { Width = 200, Tag = parameter.Key, Text = values.FirstOrDefault(v => v.ParameterForeign == parameter.Value)?.Value ?? "" };
                Canvas.SetLeft(name, 5);
                Canvas.SetTop(name, 5 + row * 30);
                Canvas.SetLeft(box, 200);
                Canvas.SetTop(box, 9 + row * 30);
                canvas.Children.Add(name);
                canvas.Children.Add(box);
                row++;
            }
            canvas.Height = 10 + row * 30;
        }

        /// <summary>
        /// Saves the values of the canvas's boxes as the device's values.
        /// </summary>
        public static void SaveParameters(Canvas canvas, string filePath, ProjectAttributeItem item)
        {
            var values = new Dictionary<string, string>();
            foreach (TextBox box in canvas.Children.OfType<TextBox>())
            {
                values[box.Tag.ToString()] = box.Text;
            }
            SaveParameterValues(filePath, item, values);
        }

        /// <summary>
        /// Replaces the device's value of each parameter (by id) with the given one.
        /// </summary>
        public static void SaveParameterValues(string filePath, ProjectAttributeItem item, Dictionary<string, string> values)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connection(filePath)))
            {
                conn.Open();
                using (SQLiteTransaction tr = conn.BeginTransaction())
                {
                    foreach (KeyValuePair<string, string> value in values)
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "DELETE FROM ProjectAttributes WHERE sysname = @sysname AND parameter = @parameter";
                            cmd.Parameters.AddWithValue("@sysname", item.Sysname);
                            cmd.Parameters.AddWithValue("@parameter", value.Key);
                            cmd.ExecuteNonQuery();
                            cmd.CommandText = "INSERT INTO ProjectAttributes (sysname, manufacturer, model, parameter, value) VALUES (@sysname, @manufacturer, @model, @parameter, @value)";
                            cmd.Parameters.AddWithValue("@manufacturer", item.Manufacturer);
                            cmd.Parameters.AddWithValue("@model", item.Model);
                            cmd.Parameters.AddWithValue("@value", value.Value);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    tr.Commit();
                }
            }
        }
    }
}
