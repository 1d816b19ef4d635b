using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Scientific.Tests
{
    /// <summary>009, in the AutoCAD flavour of the host: the whole FillRack command, its WinForms form included.</summary>
    public class FillRackTests
    {
        /// <summary>A 42U rack's FRONT view, its top centre at 0,0, and the symbols of SW01 (handle 40) and RT01 (handle 50).</summary>
        const string Drawing = @"
BlockTableRecord Name=R1_1
End
BlockTableRecord Name=SYMBOL
End
BlockTableRecord Name=*Model_Space
  BlockReference Handle=20 Block=R1_1
    AttributeReference Tag=RACKNAME TextString=R1
    AttributeReference Tag=RACKVIEW TextString=FRONT
    AttributeReference Tag=SIZE TextString=42
  BlockReference Handle=40 Block=SYMBOL Position=300,0,0
    AttributeReference Tag=SYSNAME TextString=SW01
    AttributeReference Tag=MODEL TextString=""Acme Switch 24""
  BlockReference Handle=50 Block=SYMBOL Position=300,-40,0
    AttributeReference Tag=SYSNAME TextString=RT01
    AttributeReference Tag=MODEL TextString=""Acme Router 2""
    AttributeReference Tag=POWER TextString=""450 W""
End";

        /// <summary>
        /// Runs FillRack on the drawing with both symbols selected, RT01 first; the user picks rack R1, its FRONT
        /// view and start unit 1 in the form and presses Add. Returns the titles of any other dialogs,
        /// which are closed as they open.
        /// </summary>
        static List<string> FillRack(string drawing = Drawing)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, drawing);
            AcadApplication.DocumentManager.Open(file);
            Console.SetIn(new StringReader("50 40"));

            var dialogs = new List<string>();
            var handled = new HashSet<Form>();
            EventHandler answer = (sender, e) =>
            {
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(handled.Add).ToList())
                {
                    if (!(form is global::FillRack.FillRackForm))
                    {
                        dialogs.Add(form.Text);
                        form.Close();
                        continue;
                    }
                    Control Find(string name) => form.Controls.Find(name, true).Single();
                    ((ListBox)Find("ListOfRacks_Listbox")).SelectedItem = "R1";
                    ((CheckBox)Find("FrontOfRack")).Checked = true;
                    Find("StartUnit").Text = "1";
                    ((Button)Find("Add")).PerformClick();
                }
            };
            System.Windows.Forms.Application.Idle += answer;
            try
            {
                new global::FillRack.FillRack().SelectBlock();
            }
            finally
            {
                System.Windows.Forms.Application.Idle -= answer;
            }
            return dialogs;
        }

        /// <summary>The devices drawn into the rack: position and attributes by tag.</summary>
        static List<(Point3d position, Dictionary<string, string> attributes)> Drawn()
        {
            Database db = AcadApplication.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                return ((BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>()
                    .Select(br => (br.Position, br.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)tr.GetObject(id, OpenMode.ForRead)).ToDictionary(a => a.Tag, a => a.TextString)))
                    .Where(d => d.Item2.ContainsKey("RACK")).ToList();
            }
        }

        [Fact]
        public void FillRack_StacksTheSelectedDevicesInTheRackView_EachWithItsOwnPower()
        {
            SharedLibrary.Catalogue("Acme", ("Switch 24", 482.6, 44, 300, "150"), ("Router 2", 482.6, 88, 400, "300"));

            Assert.Empty(FillRack());

            var drawn = Drawn().OrderBy(d => d.position.Y).ToList();
            Assert.Equal(new[] { "RT01", "SW01" }, drawn.Select(d => d.attributes["SYSNAME"]));
            // RT01, 2U, fills units 1 and 2 from the rack's bottom (-184.8); SW01 unit 3 above it.
            Assert.True(drawn[0].position.IsEqualTo(new Point3d(-24.13, -184.8 + 8.8, 0)));
            Assert.True(drawn[1].position.IsEqualTo(new Point3d(-24.13, -184.8 + 8.8 + 4.4, 0)));
            // SW01 has no POWER of its own: it gets the catalogue's, not RT01's.
            Assert.Equal(new[] { "450 W", "150 W" }, drawn.Select(d => d.attributes["POWER"]));
            Assert.Equal(new[] { "R1, Unit 1, FRONT", "R1, Unit 3, FRONT" }, drawn.Select(d => d.attributes["LOCATION"]));
        }

        /// <summary>RT01's Router 2 is left out of the catalogue, or listed with no depth or an empty one, or RT01's
        /// symbol has no MODEL.</summary>
        [Theory]
        [InlineData("left out", true)]
        [InlineData(null, true)]
        [InlineData("", true)]
        [InlineData("left out", false)]
        public void FillRack_TellsTheUserOfADeviceMissingFromTheCatalogueAndDrawsNothingForIt(string routerDepth, bool withModel)
        {
            var rows = new List<object[]> { new object[] { "Acme", "Switch 24", 482.6, 44, 300, "150" } };
            if (routerDepth != "left out") rows.Add(new object[] { "Acme", "Router 2", 482.6, 88, routerDepth, "300" });
            SharedLibrary.Table("Acme", "Full_Table (Manufacturer TEXT, Model TEXT, Width REAL, Height REAL, Depth REAL, Power TEXT)", rows.ToArray());

            Assert.Single(FillRack(withModel ? Drawing : Drawing.Replace("Tag=MODEL TextString=\"Acme Router", "Tag=NOTE TextString=\"Acme Router")));

            Assert.Empty(Drawn());
        }
    }
}
