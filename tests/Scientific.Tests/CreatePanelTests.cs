/*
 * Runs the panel-building classes directly on a new drawing and checks the resulting block
 * references and their attributes. Cad.Answers supplies the point, selection or cancel that each
 * prompt receives. The tests cover patch and termination panels, single-pole strips, flipping a
 * panel together with its cable label, toggling the name attribute and moving it by a drag.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using CreatePanel;

namespace Scientific.Tests
{
    // The window Create_Panel (WPF) can't run under Mono; these run the classes its buttons create,
    // with the values the window hands them. TextProperties opens a WPF dialog in its constructor,
    // so it is not run here.
    public class CreatePanelTests
    {
        /// <summary>
        /// Joins handles with spaces, the form in which a selection is answered to Cad.Answers.
        /// </summary>
        static string Handles(IEnumerable<BlockReference> references) => string.Join(" ", references.Select(r => r.Handle.ToString()));

        [Fact]
        public void CreatePatch_DrawsABlockAPort_AndASecondPanelOfThatNameTakesTheNextNumbers()
        {
            Cad.NewDrawing();
            Cad.Answers("100,200");
            new CreatePatch("P1", 1, "RJ45", 3, 483, "F", 1, "80", "A", "B");
            Cad.Answers("100,300");
            new CreatePatch("P1", 4, "RJ45", 2, 483, "F", 1, "80", "A", "B");

            var references = Cad.References();
            // The second panel of the same name continues from P1_4. All five blocks end with
            // QUANTITY 5, so the three drawn first are updated too.
            Assert.Equal(new[] { "P1_1", "P1_2", "P1_3", "P1_4", "P1_5" }, references.Select(r => r.reference.Name));
            Assert.All(references, r => Assert.Equal(("P1", "RJ45", "5"), (r.attributes["PATCHNAME"].TextString, r.attributes["TYPE"].TextString, r.attributes["QUANTITY"].TextString)));
            // references[3] is P1_4, the first block of the second call, placed at that call's
            // answered point 100,300.
            Assert.True(references[3].reference.Position.IsEqualTo(new Point3d(100, 300, 0)));
        }

        [Fact]
        public void CreateTerm_JoinsTheOldAndNewConnectorTypesOnEveryBlockOfThePanel()
        {
            Cad.NewDrawing();
            Cad.Answers("0,0");
            new CreateTerm("T1", 1, 483, "F", 2, "80", new List<string> { "SC", "LC" }, "A", "B");
            Cad.Answers("0,50");
            new CreateTerm("T1", 3, 483, "F", 2, "80", new List<string> { "RJ45" }, "A", "B");

            var references = Cad.References();
            Assert.Equal(3, references.Count);
            // Blocks from both calls carry the joined list SC,LC,RJ45 with a trailing comma, so
            // blocks drawn earlier are rewritten as well.
            Assert.All(references, r => Assert.Equal("SC,LC,RJ45,", r.attributes["FULL DESCRIPTION"].TextString));
        }

        [Fact]
        public void CreateSinglePole_NumbersTheBlocksOfASysnameHoldingAnUnderscore()
        {
            Cad.NewDrawing();
            Cad.Answers("0,0");
            new CreateSinglePole("T_A", 1, 483, "F", 1, "80", new List<string> { "SC", "LC", "ST" }, "A", "B");
            // A cancelled drag adds no strip.
            Cad.Answers("*Cancel*");
            new CreateSinglePole("T_B", 1, 483, "F", 1, "80", new List<string> { "SC", "LC" }, "A", "B");

            var references = Cad.References();
            // Block names append a number to the whole sysname T_A, and TERMNAME keeps the
            // underscore.
            Assert.Equal(new[] { "T_A_1", "T_A_2", "T_A_3" }, references.Select(r => r.reference.Name));
            Assert.All(references, r => Assert.Equal("T_A", r.attributes["TERMNAME"].TextString));
        }

        [Fact]
        public void FlipPanel_MirrorsAPatchPanelInPlace_AndSwapsTheEndsOfItsCableLabels()
        {
            var doc = Cad.NewDrawing();
            Cad.Answers("100,200");
            new CreatePatch("P1", 3, "RJ45", 2, 483, "F", 1, "80", "A", "B");
            // This panel's blocks are P1_3 and P1_4; their port numbers and drawn positions are
            // recorded before the flip.
            var before = NumberPlaces();
            ObjectId label;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The application name is registered first, since xdata can only be attached under
                // a registered name.
                var regApps = (RegAppTable)tr.GetObject(doc.Database.RegAppTableId, OpenMode.ForWrite);
                var app = new RegAppTableRecord { Name = "BELDAVIOMarkCablesReport" };
                regApps.Add(app);
                tr.AddNewlyCreatedDBObject(app, true);
                var text = new MText { Contents = "W1" };
                label = ((BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite)).AppendEntity(text);
                tr.AddNewlyCreatedDBObject(text, true);
                // The third and fourth values are the label's two end strings; their third fields,
                // 3A and 3B, are what the flip should swap.
                text.XData = new ResultBuffer(new TypedValue(1001, "BELDAVIOMarkCablesReport"), new TypedValue(1000, "W1|Panel|P1|RJ45|"),
                    new TypedValue(1000, "10|20|3A||0|5"), new TypedValue(1000, "30|40|3B||90|5"));
                tr.Commit();
            }
            // Both blocks of the panel are answered to Flip_Panel's selection prompt.
            Cad.Answers(Handles(Cad.References().Select(r => r.reference)));

            new Flip_Panel();

            Assert.Equal(new[] { "P1_3", "P1_4" }, Cad.References().Select(r => r.reference.Name));
            // The sorted text@position list is unchanged, so after mirroring every port number is
            // still drawn where it was.
            Assert.Equal(before, NumberPlaces());
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                Assert.Equal(new object[] { "BELDAVIOMarkCablesReport", "W1|Panel|P1|RJ45|", "10|20|3B||0|5", "30|40|3A||90|5" },
                    tr.GetObject(label, OpenMode.ForRead).GetXDataForApplication("BELDAVIOMarkCablesReport").AsArray().Select(v => v.Value));
        }

        /// <summary>Each port number of the panel's blocks with where it is drawn in the drawing.</summary>
        static List<string> NumberPlaces()
        {
            var db = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            // Reads MText on the PatchNumber layer from each reference's block definition and
            // moves its location into drawing coordinates with the block transform. Sorting makes
            // the result independent of block order.
            using (Transaction tr = db.TransactionManager.StartTransaction())
                return Cad.References().SelectMany(r => ((BlockTableRecord)tr.GetObject(r.reference.BlockTableRecord, OpenMode.ForRead))
                        .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<MText>().Where(t => t.Layer == "PatchNumber")
                        .Select(t => t.Text + "@" + t.Location.TransformBy(r.reference.BlockTransform)))
                    .OrderBy(s => s).ToList();
        }

        [Fact]
        public void HideUnhidePanel_TogglesTheNamesVisibility()
        {
            Cad.NewDrawing();
            Cad.Answers("0,0");
            new CreatePatch("P1", 1, "RJ45", 1, 483, "F", 1, "80", "A", "B");
            string handle = Handles(Cad.References().Select(r => r.reference));

            // The same block is picked twice: the first run hides PATCHNAME and the second shows
            // it again.
            Cad.Answers(handle);
            new HideUnhide_Panel();
            Assert.False(Cad.References().Single().attributes["PATCHNAME"].Visible);
            Cad.Answers(handle);
            new HideUnhide_Panel();
            Assert.True(Cad.References().Single().attributes["PATCHNAME"].Visible);
        }

        [Fact]
        public void MoveSysname_MovesThePickedNameByTheDrag()
        {
            Cad.NewDrawing();
            Cad.Answers("0,0");
            new CreatePatch("P1", 1, "RJ45", 1, 483, "F", 1, "80", "A", "B");
            AttributeReference name = Cad.References().Single().attributes["PATCHNAME"];
            Point3d from = name.GeometricExtents.MinPoint, was = name.AlignmentPoint;

            // Answers the name's handle, then a point 5 right of and 2 below its extents'
            // lower-left corner, then an empty answer. The alignment point should move by that
            // same offset.
            Cad.Answers(name.Handle.ToString(), $"{from.X + 5},{from.Y - 2}", "");
            new MoveSysname();

            Assert.True(Cad.References().Single().attributes["PATCHNAME"].AlignmentPoint.IsEqualTo(was + new Vector3d(5, -2, 0)));
        }
    }
}
