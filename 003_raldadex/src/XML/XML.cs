/*
 * Keeps a catalogue of conduits in an XML file at Settings.Default.PathToXMLRoutes and shows it in
 * a WPF TreeView. The file has a Conduits root, and each Conduit element has a Model attribute and
 * Type, Width, Height and System children. LoadXML builds the tree through the recursive
 * BuildNodes. GetXMLItem parses a selected node back into an XMLItem, relying on the header text
 * that BuildNodes produces. AddNodeToXML, EditNode and RemoveNode each load the whole file, change
 * it and save it again. CreateXMLFile writes the empty root they start from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using raldadex.Properties;
using System.Xml;
using System.IO;
using System.Globalization;

namespace raldadex.XML
{
    public static class XML
    {
        /// <summary>
        /// Reads only a selected Conduit node; for any other selection it returns the empty
        /// XMLItem. Each field is taken from the single leaf under the child whose header matches.
        /// </summary>
        public static XMLItem GetXMLItem(System.Windows.Controls.TreeView treeView)
        {
            XMLItem conduit = new XMLItem();
            // BuildNodes writes headers like "Conduit Model = K-100", so group 2 captures "K-100".
            Regex reStart = new Regex(@"(Conduit Model = )(.+)"); //выделяем модель кабельной трассы
            System.Windows.Controls.TreeViewItem item = (System.Windows.Controls.TreeViewItem)treeView.SelectedItem;
            if (reStart.IsMatch(item.Header.ToString())) //если выделен узел с моделью кабельной трассы
            {
                string model = reStart.Match(item.Header.ToString()).Groups[2].Value;
                conduit.Model = model;

                System.Windows.Controls.ItemCollection items = item.Items;
                foreach (System.Windows.Controls.TreeViewItem item2 in items)
                {
                    if (item2.Header.ToString() == "Type")
                    {
                        System.Windows.Controls.TreeViewItem item3 = (System.Windows.Controls.TreeViewItem)item2.Items[0];
                        conduit.Type = item3.Header.ToString();
                    }

                    if (item2.Header.ToString() == "Width")
                    {
                        System.Windows.Controls.TreeViewItem item3 = (System.Windows.Controls.TreeViewItem)item2.Items[0];
                        // With invariant culture, "12.5" parses as 12.5 whatever the system
                        // culture is.
                        conduit.Width = Convert.ToDouble(item3.Header, CultureInfo.InvariantCulture);
                    }

                    if (item2.Header.ToString() == "Height")
                    {
                        System.Windows.Controls.TreeViewItem item3 = (System.Windows.Controls.TreeViewItem)item2.Items[0];
                        conduit.Height = Convert.ToDouble(item3.Header, CultureInfo.InvariantCulture);
                    }

                    if (item2.Header.ToString() == "System")
                    {
                        System.Windows.Controls.TreeViewItem item3 = (System.Windows.Controls.TreeViewItem)item2.Items[0];
                        conduit.System = item3.Header.ToString();
                    }
                }
            }
            return conduit;
        }

        public static void AddNodeToXML(XMLItem conduit)
        {
            try
            {
                // Any exception, such as a missing file or a missing Conduits root, is swallowed,
                // and the file stays as it was.
                XDocument doc = XDocument.Load(Settings.Default.PathToXMLRoutes);
                XElement conduitElement = new XElement("Conduit");
                conduitElement.SetAttributeValue("Model", conduit.Model);
                conduitElement.Add(new XElement("Type", conduit.Type));
                // XElement formats doubles invariantly, which matches the invariant parsing in
                // GetXMLItem.
                conduitElement.Add(new XElement("Width", conduit.Width));
                conduitElement.Add(new XElement("Height", conduit.Height));
                conduitElement.Add(new XElement("System", conduit.System));
                // The new Conduit is appended as the last child of the root.
                doc.Element("Conduits").Add(conduitElement);
                doc.Save(Settings.Default.PathToXMLRoutes);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Adds one tree item per element, whose header is the element name plus " name = value"
        /// for each attribute. Child elements recurse; a leaf element gets one child item holding
        /// its text, so &lt;Width&gt;100&lt;/Width&gt; becomes "Width" with child "100". Conduit
        /// items start collapsed and all others start expanded.
        /// </summary>
        private static void BuildNodes(System.Windows.Controls.TreeViewItem treeNode, XElement element)
        {
            string attribute = "";

            if (element.HasAttributes)
            {
                foreach (XAttribute xaAttribute in element.Attributes())
                {
                    attribute += " " + xaAttribute.Name + " = " + xaAttribute.Value;
                }
            }

            System.Windows.Controls.TreeViewItem treeChild = new System.Windows.Controls.TreeViewItem
            {
                Header = element.Name.LocalName + attribute,
                IsExpanded = element.Name.LocalName == "Conduit" ? false : true
            };

            if (element.HasElements)
            {
                foreach (XElement xeChild in element.Elements())
                {
                    BuildNodes(treeChild, xeChild);
                }
            }
            else
            {
                System.Windows.Controls.TreeViewItem subChild = new System.Windows.Controls.TreeViewItem
                {
                    Header = element.Value,
                    IsExpanded = false
                };
                treeChild.Items.Add(subChild);
            }
            treeNode.Items.Add(treeChild);
        }

        public static void RemoveNode(XMLItem xmlItem)
        {
            XDocument doc = XDocument.Load(Settings.Default.PathToXMLRoutes);
            // Matches every Conduit in the document whose Model equals the given one; elements
            // without a Model attribute are skipped.
            var result = doc.Descendants("Conduit")
                .Select(node => new { node = node, attr = node.Attribute("Model") }) 
                .Where(c => c.attr != null && c.attr.Value == xmlItem.Model)
                .Select(c => c.node);
            // ToList fixes the matches first, so removing them does not disturb the lazy query
            // while it is being enumerated.
            result.ToList().ForEach(x => x.Remove());
            doc.Save(Settings.Default.PathToXMLRoutes);
        }

        /// <summary>
        /// Writes the edited fields over every Conduit of the old model, which keeps its place in
        /// the file and its periodic components.
        /// </summary>
        public static void EditNode(XMLItem oldItem, XMLItem newItem)
        {
            XDocument doc = XDocument.Load(Settings.Default.PathToXMLRoutes);
            // The string cast yields null when the Model attribute is absent. SetElementValue
            // replaces a child's text, or adds the child if it is missing.
            foreach (XElement conduit in doc.Descendants("Conduit").Where(c => (string)c.Attribute("Model") == oldItem.Model))
            {
                conduit.SetAttributeValue("Model", newItem.Model);
                conduit.SetElementValue("Type", newItem.Type);
                conduit.SetElementValue("Width", newItem.Width);
                conduit.SetElementValue("Height", newItem.Height);
                conduit.SetElementValue("System", newItem.System);
            }
            doc.Save(Settings.Default.PathToXMLRoutes);
        }

        /// <summary>
        /// Overwrites filePath with a document that holds only an empty Conduits root.
        /// </summary>
        public static void CreateXMLFile(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode docNode = doc.CreateElement("Conduits");
            doc.AppendChild(docNode);
            doc.Save(filePath);
        }
    
        /// <summary>
        /// The tree is cleared first, so any failure leaves it empty; all exceptions, including a
        /// null path, are swallowed. The root item shows the file path and holds the document's
        /// root element.
        /// </summary>
        public static void LoadXML(System.Windows.Controls.TreeView treeView, string sourceXmlFile)
        {
            treeView.Items.Clear();

            try
            {
                if (sourceXmlFile != null)
                {
                    // Load Xml with Linq.
                    XDocument xdXmlDoc = XDocument.Load(sourceXmlFile, LoadOptions.None);

                    if (xdXmlDoc == null)
                    {
                        throw new XmlException("Cannot load Xml document from file : " + sourceXmlFile);
                    }

                    System.Windows.Controls.TreeViewItem treeRoot = new System.Windows.Controls.TreeViewItem
                    {
                        Header = sourceXmlFile,
                        IsExpanded = true
                    };
                    BuildNodes(treeRoot, xdXmlDoc.Root);
                    treeView.Items.Add(treeRoot);
                }
                else { throw new IOException("Xml file is not set correctly."); }
            }
            catch (IOException) { }
            catch (XmlException) { }
            catch (Exception) { }
        }
    }
}
