/*
 * Window that lists the periodic components of one Conduit, chosen by its Model attribute, from an
 * XML file and lets the user add, edit and delete them. Each read and write loads the file fresh
 * and saves it back. The grid is rebuilt from GetListComponents after a dialog that returns true
 * and after a delete. Adding and editing are done by the PeriodicComponent dialog, which uses
 * XPathLiteral to find the same Conduit. Items are matched to XML elements by their Model text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;

namespace raldadex.GUI
{
    /// <summary>
    /// Логика взаимодействия для PeriodicComponents.xaml
    /// </summary>
    public partial class PeriodicComponents : Window
    {
        string _path = "";
        string _model = "";
        public PeriodicComponents(string xmlPath, string model)
        {
            InitializeComponent();
            _path = xmlPath;
            _model = model;
            PeriodicComponentsDataGrid.ItemsSource = GetListComponents(_path, _model);
        }

        /// <summary>
        /// Builds an XPath string literal for any value: single quotes if the value has none,
        /// double quotes if it has no double quote, otherwise concat() joins single-quoted pieces
        /// with "'" between them, e.g. a'b"c becomes concat('a',"'",'b"c'). A null value is treated
        /// as empty.
        /// </summary>
        internal static string XPathLiteral(string value)
        {
            value = value ?? "";
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        private void AddBTN_Click(object sender, RoutedEventArgs e)
        {
            List<string> existingModels = new List<string>();

            PeriodicComponent pc = new PeriodicComponent(_path, _model, existingModels);
            pc.ShowDialog();

            // DialogResult is only true when the dialog saved the file, so the grid is reloaded
            // only then.
            if (pc.DialogResult == true)
            {
                PeriodicComponentsDataGrid.ItemsSource = GetListComponents(_path, _model);
            }
        }

        private List<PeriodicComponentClass> GetListComponents(string path, string model)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNode conduit = doc.SelectNodes(string.Format("/Conduits/Conduit[@Model={0}]", XPathLiteral(model)))[0];
            bool flag = false;
            // Checks whether a PeriodicComponents child exists, using Contains so any child name
            // that includes that text counts; if none exists, one is appended and the file saved
            // at once so later reads and the dialogs can find it.
            foreach (XmlNode node in conduit.ChildNodes)
            {
                if (node.Name.Contains("PeriodicComponents"))
                {
                    flag = true;
                }
            }
            if (!flag)
            {
                XmlNode node = doc.CreateElement("PeriodicComponents");
                conduit.AppendChild(node);
                doc.Save(path);
            }
            // The indexer returns the first child element named exactly PeriodicComponents.
            XmlElement components = conduit["PeriodicComponents"];
            List<PeriodicComponentClass> perComps = new List<PeriodicComponentClass>();

            // Each PeriodicComponent element becomes one item; a missing Model, Period or Quantity
            // child leaves that property null, and any exception ends the loop, returning the
            // items read so far.
            try
            {
                foreach (XmlNode node in components.ChildNodes)
                {
                    if (node.Name == "PeriodicComponent")
                    {
                        PeriodicComponentClass pc = new PeriodicComponentClass();
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            if (n.Name == "Model")
                            {
                                pc.Model = n.InnerText;
                            }
                            if (n.Name == "Period")
                            {
                                pc.Period = n.InnerText;
                            }
                            if (n.Name == "Quantity")
                            {
                                pc.Quantity = n.InnerText;
                            }
                        }
                        perComps.Add(pc);
                    }
                }
            }
            catch (Exception) { }
            return perComps;
        }

        private void ChangeComponent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection the item is null, and the dialog constructor's read of
                // pcc.Model throws; the catch below shows that message.
                PeriodicComponentClass pcc = (PeriodicComponentClass)PeriodicComponentsDataGrid.SelectedItem;
                List<string> existingModels = new List<string>();
                PeriodicComponent pc = new PeriodicComponent(pcc, _path, _model, existingModels);
                pc.ShowDialog();
                if (pc.DialogResult == true)
                {
                    PeriodicComponentsDataGrid.ItemsSource = GetListComponents(_path, _model);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DeleteComponent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Collections.IList componentsToDelete = PeriodicComponentsDataGrid.SelectedItems;
                List<PeriodicComponentClass> speCompsToDel = new List<PeriodicComponentClass>();

                // Selected items are copied into a separate list before the document is changed; a
                // selected item of another type would throw on this cast and be reported by the
                // outer catch.
                foreach (PeriodicComponentClass pc in componentsToDelete)
                {
                    speCompsToDel.Add(pc);
                }

                XmlDocument doc = new XmlDocument();
                doc.Load(_path);
                XmlNode conduit = doc.SelectNodes(string.Format("/Conduits/Conduit[@Model={0}]", XPathLiteral(_model)))[0];
                XmlElement components = conduit["PeriodicComponents"];

                foreach (PeriodicComponentClass componentToDelete in speCompsToDel)
                {
                    try
                    {
                        // Removes the PeriodicComponent element whose Model text equals the
                        // selected item's Model, and the inner break stops scanning that element's
                        // children once it is removed. An exception for one item is caught, so the
                        // remaining selected items are still processed.
                        foreach (XmlNode node in components.ChildNodes)
                        {
                            if (node.Name == "PeriodicComponent")
                            {
                                foreach (XmlNode n in node.ChildNodes)
                                {
                                    if (n.Name == "Model")
                                    {
                                        if (n.InnerText == componentToDelete.Model)
                                        {
                                            components.RemoveChild(node);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }
                // The file is saved once after all removals, then the grid is reloaded from it.
                doc.Save(_path);
                PeriodicComponentsDataGrid.ItemsSource = GetListComponents(_path, _model);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }
    }

    public class PeriodicComponentClass
    {
        public string Model { get; set; }
        public string Period { get; set; }
        public string Quantity { get; set; }
    }
}
