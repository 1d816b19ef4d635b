using System.Collections.Generic;
using System.IO;
using System.Linq;
using equipment_assignment;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;

namespace Scientific.Tests
{
    public class EquipmentAssignmentTests
    {
        /// <summary>
        /// Pump and Oil share a family; Pump and Valve both contain "water" in different case.
        /// </summary>
        static readonly EquipmentAssignmentClass Pump = Entry("Pump", "Water Pump 2", "1"), Oil = Entry("Pump", "Oil pump", "2"), Valve = Entry("Valve", "Water valve", "3");

        static EquipmentAssignmentClass Entry(string family, string description, string quantity) =>
            new EquipmentAssignmentClass { Family = family, Description = description, Quantity = quantity };

        static string[] Rows(IEnumerable<EquipmentAssignmentClass> entries) => entries.Select(e => e.Family + "|" + e.Description + "|" + e.Quantity).ToArray();

        /// <summary>A new catalogue in a folder of its own, made as the window makes a missing one, holding the entries.</summary>
        static string Catalogue(params EquipmentAssignmentClass[] entries)
        {
            string folder = Path.Combine(Path.GetTempPath(), "EquipmentAssignmentTests");
            Directory.CreateDirectory(folder);
            XML.CreateXML("Assignments.xml", folder);
            string file = Path.Combine(folder, "Assignments.xml");
            foreach (var entry in entries) XML.AddToXML(file, entry);
            return file;
        }

        [Fact]
        public void XML_AddsReadsAndRemovesOneOfTwinEntries()
        {
            // Pump is added twice to check that removal takes out only one of the twins.
            string file = Catalogue(Pump, Valve, Pump);
            Assert.Equal(Rows(new[] { Pump, Valve, Pump }), Rows(XML.ReadEverythingFrom(file)));

            // A new instance with equal fields: entries are matched by value, not by reference.
            XML.RemoveFromXML(file, Entry("Pump", "Water Pump 2", "1"));

            // The first twin is removed and the order of the rest is kept.
            Assert.Equal(Rows(new[] { Valve, Pump }), Rows(XML.ReadEverythingFrom(file)));
        }

        [Fact]
        public void ViewModel_FiltersByExactFamilyAndDescriptionText()
        {
            // The view model reads its file from settings, so the path must be set before it is
            // constructed.
            equipment_assignment.Properties.Settings.Default.AssignmentFile = Catalogue(Pump, Oil, Valve);
            var model = new EquipmentAssignmentViewModel();

            // The family must match exactly; an empty description filters nothing.
            model.UpdateWithFilter("Pump", "");
            Assert.Equal(Rows(new[] { Pump, Oil }), Rows(model.EquipAssigns));
            // "No Filter" turns the family filter off; the description match ignores case, so Oil
            // pump drops out.
            model.UpdateWithFilter("No Filter", "WATER");
            Assert.Equal(Rows(new[] { Pump, Valve }), Rows(model.EquipAssigns));
            model.UpdateWithFilter("Pump", "water");
            Assert.Equal(Rows(new[] { Pump }), Rows(model.EquipAssigns));
            // A null description is treated like an empty one.
            model.UpdateWithFilter("No Filter", null);
            Assert.Equal(3, model.EquipAssigns.Count);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SetXData_AppendsToItsOwnGroupAndKeepsAnotherAppsGroup(bool otherFirst)
        {
            var doc = Cad.NewDrawing();
            ObjectId id;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                id = Cad.Insert(tr, "DEVICE", 0, 0).ObjectId;
                tr.Commit();
            }
            var other = new ResultBuffer(new TypedValue(1001, "OTHERAPP"), new TypedValue(1000, "kept"));
            // Registers OTHERAPP and writes its group; assigning XData for one app replaces only
            // that app's group.
            void Other()
            {
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    var table = (RegAppTable)tr.GetObject(doc.Database.RegAppTableId, OpenMode.ForWrite);
                    var app = new RegAppTableRecord { Name = "OTHERAPP" };
                    table.Add(app);
                    tr.AddNewlyCreatedDBObject(app, true);
                    tr.GetObject(id, OpenMode.ForWrite).XData = other;
                    tr.Commit();
                }
            }

            if (otherFirst) Other();
            new XData().SetXData("GALRIRIOEquipmentAssignment", new List<EquipmentAssignmentClass> { Pump }, id);
            if (!otherFirst) Other();
            // The second call appends to the earlier group rather than replacing it. In the run
            // where OTHERAPP is written last, the group must also survive that write.
            new XData().SetXData("GALRIRIOEquipmentAssignment", new List<EquipmentAssignmentClass> { Valve, Oil }, id);

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                DBObject entity = tr.GetObject(id, OpenMode.ForRead);
                // Each entry adds three strings in this order: family, description, quantity.
                Assert.Equal(new object[] { "GALRIRIOEquipmentAssignment", "Pump", "Water Pump 2", "1", "Valve", "Water valve", "3", "Pump", "Oil pump", "2" },
                    entity.GetXDataForApplication("GALRIRIOEquipmentAssignment").AsArray().Select(v => v.Value));
                Assert.Equal(new object[] { "OTHERAPP", "kept" }, entity.GetXDataForApplication("OTHERAPP").AsArray().Select(v => v.Value));
            }
        }
    }
}
