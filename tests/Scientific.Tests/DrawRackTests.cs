using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using DrawRack;

namespace Scientific.Tests
{
    public class DrawRackTests
    {
        [Fact]
        public void BlockItself_PlacesADeviceAtItsUnitInTheRackView()
        {
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The rack view's insertion point is the rack's top centre.
                Cad.Insert(tr, "R1_1", 100, 500, "RACKNAME", "R1", "RACKVIEW", "FRONT", "SIZE", "42");
                Cad.Insert(tr, "SYMBOL", 0, 0, "SYSNAME", "SW01", "MODEL", "Acme Switch 24", "LOCATION", "");
                tr.Commit();
            }

            // 1U and 48.26 wide, its bottom in unit 11 of a 42U rack: start unit 10, one unit above the device before it.
            new BlockItself(4.4, 48.26, 30, "Acme Switch 24", "SW01", "10.0.0.1", "150 W", "FRONT", "R1", "", 1, 10, "SIDE", "Device", false, new List<string>(), new List<string> { "PSU" });

            var references = Cad.References();
            var (drawn, attributes) = references.Single(r => r.attributes.ContainsKey("RACK"));
            // X is half the 48.26 width left of the centre. The position is the device's top edge:
            // 500 - 31 * 4.4 = 363.6, the top of unit 11 in a 42U rack.
            Assert.True(drawn.Position.IsEqualTo(new Point3d(100 - 24.13, 500 - 31 * 4.4, 0)));
            Assert.Equal(("SW01", "R1", "Acme Switch 24", "PSU"), (attributes["SYSNAME"].TextString, attributes["RACK"].TextString, attributes["MODEL"].TextString, attributes["HARD OPTION 1"].TextString));
            Assert.Equal("R1, Unit 11, FRONT", attributes["LOCATION"].TextString);
            // The same location is also written back to the SYMBOL that has the device's sysname.
            Assert.Equal("R1, Unit 11, FRONT", references.Single(r => r.reference.Name == "SYMBOL").attributes["LOCATION"].TextString);
        }

        [Fact]
        public void BlockItself_DrawsTheSideViewByDepthAndNamesThePairedViewInTheLocation()
        {
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Cad.Insert(tr, "R1_1", 0, 0, "RACKNAME", "R1", "RACKVIEW", "SIDE", "SIZE", "10");
                tr.Commit();
            }

            // 2U in units 9 and 10, the top two of the rack.
            new BlockItself(8.8, 48.26, 30, "Acme Panel", "PP01", "", "", "SIDE", "R1", "", 0, 9, "REAR", "Patch", false, new List<string>(), new List<string>());

            // The side view is drawn by depth: 30 deep, centred, gives -15 to 15. Units 9 and 10
            // of a 10U rack run from the top at 0 down to -8.8.
            var (drawn, attributes) = Cad.References().Single(r => r.attributes.ContainsKey("RACK"));
            Assert.True(drawn.GeometricExtents.MinPoint.IsEqualTo(new Point3d(-15, -8.8, 0)));
            Assert.True(drawn.GeometricExtents.MaxPoint.IsEqualTo(new Point3d(15, 0, 0)));
            // A "Patch" type names its sysname PATCHNAME. The location names the paired view
            // passed in ("REAR"), not the SIDE view it is drawn in.
            Assert.Equal(("PP01", "R1, Unit 9, REAR"), (attributes["PATCHNAME"].TextString, attributes["LOCATION"].TextString));
        }

        [Fact]
        public void BlockItself4_PutsACardIntoItsRowAndSlotAndSetsItsLocation()
        {
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Cad.Insert(tr, "FRAME", 10, 20, "FRAMENAME", "F1", "FRAMEVIEW", "FACE");
                Cad.Insert(tr, "SYMBOL", 0, 0, "SYSNAME", "C01", "LOCATION", "");
                tr.Commit();
            }

            // A frame 200 wide and 100 high with 5 rows and 10 slots: a row is 20 high, a slot 20 wide.
            new BlockItself4(100, 200, 2, "Acme Card", "C01", "", "", "FACE", "F1", "", 1, 3, "SIDE", "Device", false, new List<string>(), new List<string>(), 5, 10, "V");

            // Worked: X is 10 + 40, two slot widths of 20; Y is 20 + 60, three row heights of 20.
            // The row argument 1 shows as "Row 02".
            var references = Cad.References();
            var card = references.Single(r => r.attributes.ContainsKey("FRAME"));
            Assert.True(card.reference.Position.IsEqualTo(new Point3d(10 + 40, 20 + 60, 0)));
            Assert.Equal("F1, Row 02, Slot 03", references.Single(r => r.reference.Name == "SYMBOL").attributes["LOCATION"].TextString);
        }

        [Fact]
        public void BlockItself3_DrawsTheFrameWithItsSlotsAndRows_AndDrawFrameFindsItsName()
        {
            var doc = Cad.NewDrawing();
            Cad.Answers("50,60");

            new BlockItself3(200, 100, 30, "Acme Frame", "F1", "", "", new List<string>(), new List<string>(), 10, 5, "V", "");

            var (frame, attributes) = Cad.References().Single();
            // The frame is inserted at the answered point itself, with no offset.
            Assert.Equal(new Point3d(50, 60, 0), frame.Position);
            Assert.Equal(("F1", "10", "5", "FACE"), (attributes["FRAMENAME"].TextString, attributes["SLOTS"].TextString, attributes["ROWS"].TextString, attributes["FRAMEVIEW"].TextString));
            // The DrawFrame window refuses a frame name that is already drawn.
            var drawFrame = (DrawFrame)FormatterServices.GetUninitializedObject(typeof(DrawFrame));
            drawFrame.FindExistedNames("F1", out bool exists);
            drawFrame.FindExistedNames("F2", out bool otherExists);
            Assert.True(exists);
            Assert.False(otherExists);
        }

        [Fact]
        public void HUH_Slots_TogglesTheSlotAndRowNumbers()
        {
            var doc = Cad.NewDrawing();
            Cad.Answers("0,0");
            new BlockItself3(200, 100, 30, "Acme Frame", "F1", "", "", new List<string>(), new List<string>(), 2, 2, "V", "");
            var frame = Cad.References().Single().reference;

            // The slot and row numbers are attribute definitions in the frame's block, so their
            // visibility is read from the block, not from the reference.
            List<bool> Hidden()
            {
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                    return ((BlockTableRecord)tr.GetObject(frame.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>()
                        .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<AttributeDefinition>()
                        .Where(d => d.Tag == "Slot" || d.Tag == "Row").Select(d => d.Invisible).ToList();
            }

            // All six start visible.
            Assert.Equal(6, Hidden().Count(hidden => !hidden));
            Cad.Answers(frame.Handle.ToString());
            new HUH_Slots();
            Assert.True(Hidden().All(hidden => hidden));
            Cad.Answers(frame.Handle.ToString());
            new HUH_Slots();
            Assert.True(Hidden().All(hidden => !hidden));

            // A copy of the frame shares its block: picking both toggles the numbers once.
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The copy shares the frame's block, so toggling per picked reference would flip
                // the numbers twice and leave them visible.
                Cad.Answers(frame.Handle + " " + Cad.Insert(tr, frame.Name, 300, 0).Handle);
                tr.Commit();
            }
            new HUH_Slots();
            Assert.True(Hidden().All(hidden => hidden));
        }
    }
}
