using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace equipment_assignment
{
    /// <summary>
    /// Reads and writes the assignment catalogue: an Assignments root with one Assignment element
    /// per entry, holding Family, Description and Quantity elements.
    /// </summary>
    public static class XML
    {
        /// <summary>
        /// Writes an empty catalogue named fileName into folder, replacing any file already there.
        /// </summary>
        public static void CreateXML(string fileName, string folder)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode docNode = doc.CreateElement("Assignments");
            doc.AppendChild(docNode);
            doc.Save(Path.Combine(folder, fileName));
        }

        public static ObservableCollection<EquipmentAssignmentClass> ReadEverythingFrom(string path)
        {
            XDocument doc = XDocument.Load(path);
            return new ObservableCollection<EquipmentAssignmentClass>(doc.Root.Elements("Assignment")
                .Select(x => new EquipmentAssignmentClass
                {
                    Family = (string)x.Element("Family"),
                    Description = (string)x.Element("Description"),
                    Quantity = (string)x.Element("Quantity")
                }));
        }

        public static void AddToXML(string path, EquipmentAssignmentClass item)
        {
            XDocument doc = XDocument.Load(path);
            doc.Root.Add(new XElement("Assignment",
                new XElement("Family", item.Family),
                new XElement("Description", item.Description),
                new XElement("Quantity", item.Quantity)));
            doc.Save(path);
        }

        /// <summary>
        /// Removes the first entry whose three fields equal the item's, so each selected row takes
        /// one entry away even when the catalogue holds the same entry twice.
        /// </summary>
        public static void RemoveFromXML(string path, EquipmentAssignmentClass item)
        {
            XDocument doc = XDocument.Load(path);
            doc.Root.Elements("Assignment")
                .FirstOrDefault(x => (string)x.Element("Family") == item.Family
                    && (string)x.Element("Description") == item.Description
                    && (string)x.Element("Quantity") == item.Quantity)
                ?.Remove();
            doc.Save(path);
        }
    }
}
