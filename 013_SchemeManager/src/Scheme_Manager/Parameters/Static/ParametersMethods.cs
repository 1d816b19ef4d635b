using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Scheme_Manager.Attributes.Classes;
using Scheme_Manager.Attributes.Static;

namespace Scheme_Manager.Parameters.Static
{
    /// <summary>
    /// The shared library's parameter values of each model: GalririoParameters.sqlite3 in the
    /// library's folder, with Parameters(id, parameter) as in a project's database and
    /// ModelAttributes(manufacturer, model, parameter, value).
    /// </summary>
    public static class ParametersMethods
    {
        /// <summary>
        /// The library's values of one model, each with its parameter's name.
        /// </summary>
        public static List<Parameter> GetParameters(string filePath, string manufacturer, string model) =>
            SoftDatabase.ReturnParameters(ProjectAttributesMethods.Connection(filePath), "SELECT manufacturer, model, parameter, value FROM ModelAttributes")
                .Where(p => p.Manufacturer == manufacturer && p.Model == model).ToList();

        /// <summary>
        /// Shows the selected device's model in the label and its library values on the canvas.
        /// </summary>
        public static void DrawParametersOnCanvas(Canvas canvas, Label label, string filePath, DataGrid dataGrid)
        {
            canvas.Children.Clear();
            var item = dataGrid.SelectedItem as ProjectAttributeItem;
            if (item == null) return;
            label.Content = item.Manufacturer + " " + item.Model;

            int row = 0;
            foreach (Parameter parameter in GetParameters(filePath, item.Manufacturer, item.Model))
            {
                var name = new Label { Content = parameter.ParameterForeign };
                var value = new Label { Content = parameter.Value };
                Canvas.SetLeft(name, 5);
                Canvas.SetTop(name, 5 + row * 30);
                Canvas.SetLeft(value, 200);
                Canvas.SetTop(value, 5 + row * 30);
                canvas.Children.Add(name);
                canvas.Children.Add(value);
                row++;
            }
            canvas.Height = 10 + row * 30;
        }
    }
}
