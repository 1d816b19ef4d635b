/*
 * Dialog that adds a new PeriodicComponent element, or edits an existing one, under the
 * PeriodicComponents element of the Conduit whose Model attribute equals the given model in an XML
 * file. The constructor used sets the mode: the three-argument one leaves _edit false for adding,
 * while the other stores the item and fills the boxes with its values. On submit the file is
 * loaded, changed and saved back, and DialogResult is set true so the caller knows to reload its
 * list. The Period and Quantity boxes accept only typed digits.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace raldadex.GUI
{
    /// <summary>
    /// Логика взаимодействия для PeriodicComponent.xaml
    /// </summary>
    public partial class PeriodicComponent : Window
    {
        string _path = "";
        string _model = "";
        /// <summary>
        /// Chosen by the constructor; decides whether SubmitBTN_Click rewrites a matching element
        /// or appends a new one.
        /// </summary>
        bool _edit = false;
        /// <summary>
        /// The item being edited; its Model text is the key used to find the element to rewrite, so
        /// it must still hold the value from before the edit.
        /// </summary>
        PeriodicComponentClass _pcc;

        public PeriodicComponent(string xmlPath, string model, List<string> existingModels)
        {
            InitializeComponent();
            _path = xmlPath;
            _model = model;
        }

        public PeriodicComponent(PeriodicComponentClass pcc, string xmlPath, string model, List<string> existingModels)
        {
            InitializeComponent();
            _edit = true;
            _path = xmlPath;
            _model = model;
            _pcc = pcc;

            this.ModelTextBox.Text = pcc.Model;
            this.PeriodTextBox.Text = pcc.Period;
            this.QuantityTextBox.Text = pcc.Quantity;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(_path);
            // Takes the first Conduit whose Model attribute equals _model; XPathLiteral quotes the
            // value so that quotes inside it still form a valid XPath literal.
            XmlNode conduit = doc.SelectNodes(string.Format("/Conduits/Conduit[@Model={0}]", PeriodicComponents.XPathLiteral(_model)))[0];
            XmlElement perComps = conduit["PeriodicComponents"];

            if (_edit)
            {
                // f1 becomes true once a Model child matches, which turns on writing Period and
                // Quantity; f2 makes the outer loop ignore all further PeriodicComponent elements,
                // so only the first match is changed.
                bool f1 = false;
                bool f2 = false;

                foreach (XmlNode node in perComps.ChildNodes)
                {
                    if (!f2)
                    {
                        if (node.Name == "PeriodicComponent")
                        {
                            foreach (XmlNode n in node.ChildNodes)
                            {
                                if (n.Name == "Model")
                                {
                                    if (n.InnerText == _pcc.Model)
                                    {
                                        n.InnerText = ModelTextBox.Text;
                                        f1 = true;
                                        f2 = true;
                                    }
                                }

                                // Because f1 is set on the Model child, Period and Quantity are
                                // only rewritten when they come after Model inside the element.
                                if (n.Name == "Period" & f1)
                                {
                                    n.InnerText = PeriodTextBox.Text;
                                }

                                if (n.Name == "Quantity" & f1)
                                {
                                    n.InnerText = QuantityTextBox.Text;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                XmlNode perComp = doc.CreateElement("PeriodicComponent");
                XmlNode model = doc.CreateElement("Model");
                model.InnerText = ModelTextBox.Text;
                perComp.AppendChild(model);
                XmlNode period = doc.CreateElement("Period");
                period.InnerText = PeriodTextBox.Text;
                perComp.AppendChild(period);
                XmlNode quantityNode = doc.CreateElement("Quantity");
                quantityNode.InnerText = QuantityTextBox.Text;
                perComp.AppendChild(quantityNode);
                perComps.AppendChild(perComp);
            }

            doc.Save(_path);
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Matches any run of non-digit characters, so IsTextAllowed accepts "42" and rejects "4a"
        /// or "-1".
        /// </summary>
        readonly static Regex _regex = new Regex("[^0-9]+"); // regex that matches disallowed text
        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }

        private void PeriodTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true drops the typed text before it reaches the box.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void QuantityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }
    }
}
