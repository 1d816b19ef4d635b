/*
 * Runs the BELDAVIO command classes against the CAD host types. Each test opens a new drawing,
 * builds blocks and attributes in a committed transaction, runs a command, and reads the results
 * back, often in a second transaction. Commands that prompt get their answers queued beforehand
 * through Cad.Answers: object handles, points and texts, in most cases ending with an empty
 * answer. Device and Attributes are the shared setup helpers that give the layout tests known
 * edges and writable attributes. Values written to Settings.Default by a test stay there for the
 * rest of the run.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BELDAVIO;
using BELDAVIO.Additional;
using ChangeFilters;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace Scientific.Tests
{
    // 001's windows are WPF and can't run here: these tests run the classes their buttons call.
    public class BeldavioTests
    {
        /// <summary>A device block as the Devices tab frames it (32 wide, from y = 2 down to -18) with its attributes.</summary>
        static BlockReference Device(Transaction tr, string block, double x, double y, params string[] tagsAndTexts)
        {
            BlockReference reference = Cad.Insert(tr, block, x, y, tagsAndTexts);
            var definition = (BlockTableRecord)tr.GetObject(reference.BlockTableRecord, OpenMode.ForWrite);
            // A definition that already has entities is left as it is, so a block name inserted
            // twice gets its border only once. BordersSquare(ents, 16, 20) makes the frame whose
            // edges (x = ±16, bottom y = -18) the alignment test measures from.
            if (!definition.Cast<ObjectId>().Any())
            {
                var ents = new DBObjectCollection();
                LinesAndText.BordersSquare(ents, 16, 20);
                foreach (Entity ent in ents)
                {
                    // Each entity is appended and then registered with the transaction, so the
                    // commit keeps it in the definition.
                    definition.AppendEntity(ent);
                    tr.AddNewlyCreatedDBObject(ent, true);
                }
            }
            return reference;
        }

        /// <summary>
        /// Keyed by tag, so a reference that carries the same tag twice makes ToDictionary throw.
        /// The attributes are opened ForWrite so tests can move or edit what they get.
        /// </summary>
        static Dictionary<string, AttributeReference> Attributes(Transaction tr, BlockReference reference) =>
            reference.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)tr.GetObject(id, OpenMode.ForWrite)).ToDictionary(a => a.Tag);

        [Fact]
        public void AttributesPropertiesPosition_RestacksTheCommentsInTheSettingsOrderAndHidesThem()
        {
            var doc = Cad.NewDrawing();
            ObjectId device, rackDevice;
            // Starting heights chosen out of the settings order, with IP lowest at -12.
            var ys = new Dictionary<string, double> { ["SYSNAME"] = 3, ["POWER"] = -5.5, ["LOCATION"] = -9, ["IP"] = -12 };
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockReference first = Cad.Insert(tr, "DEV", 100, 0, "SYSNAME", "SW01", "POWER", "150 W", "LOCATION", "Room 1", "IP", "10.0.0.1");
                BlockReference second = Cad.Insert(tr, "DEV", 200, 0, "SYSNAME", "SW02", "POWER", "150 W", "LOCATION", "Room 1", "IP", "10.0.0.2", "RACK", "R1");
                // Both devices get the same starting points. The second device's RACK attribute
                // has no entry here and stays where it was inserted.
                foreach (AttributeReference a in Attributes(tr, first).Values.Concat(Attributes(tr, second).Values).Where(a => ys.ContainsKey(a.Tag)))
                    a.AlignmentPoint = new Point3d(0, ys[a.Tag], 0);
                (device, rackDevice) = (first.ObjectId, second.ObjectId);
                tr.Commit();
            }
            // The short keys give the top-to-bottom order, and the hidden flags pair with them by
            // index. The asserts expect POWER, the entry paired with "0", to end up invisible.
            BELDAVIO.Properties.Settings.Default.GalririoBlockConfiguration = new StringCollection { "ip", "sys", "pow", "loc" };
            BELDAVIO.Properties.Settings.Default.GalririoBlockHidden = new StringCollection { "1", "1", "0", "1" };

            AttributesProperties.AttributesPropertiesPosition(device);
            AttributesProperties.AttributesPropertiesPosition(rackDevice);

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var placed = Attributes(tr, (BlockReference)tr.GetObject(device, OpenMode.ForRead));
                // Restacked at the insertion x = 100, in the settings order. The top line is 2.5
                // high and the others 2.
                Assert.Equal(new[] { "IP", "SYSNAME", "POWER", "LOCATION" }, placed.Values.OrderByDescending(a => a.AlignmentPoint.Y).Select(a => a.Tag));
                Assert.True(placed.Values.All(a => a.AlignmentPoint.X == 100));
                Assert.Equal(new[] { 2.5, 2, 2, 2 }, placed.Values.OrderByDescending(a => a.AlignmentPoint.Y).Select(a => a.Height));
                Assert.Equal(new[] { "POWER" }, placed.Values.Where(a => a.Invisible).Select(a => a.Tag));
                // A device drawn into a rack keeps its comments where they are.
                var inRack = Attributes(tr, (BlockReference)tr.GetObject(rackDevice, OpenMode.ForRead));
                // The second device differs only by its RACK attribute, so it keeps the starting
                // heights and stays visible.
                Assert.True(inRack.Values.Where(a => ys.ContainsKey(a.Tag)).All(a => a.AlignmentPoint.Y == ys[a.Tag] && !a.Invisible));
            }
        }

        [Fact]
        public void BlockCreator_RedrawsTheDeviceInItsPlaceWithTheConnectorsOfTheChosenFilters()
        {
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The device's rack view (007's BlockItself) carries the same SYSNAME and stands first.
                Cad.Insert(tr, "AcmeSwitcher_R1", 500, 0, "SYSNAME", "VS01", "RACK", "R1");
                Device(tr, "AcmeSwitcher_1", 100, 50, "SYSNAME", "VS01", "MODEL", "Acme Switcher");
                tr.Commit();
            }
            var dev = new Device
            {
                Manufacturer = "Acme", Model = "Switcher", Sysname = "VS01", BlockName = "AcmeSwitcher_1",
                INs = @"VideoD:2_BNC(SDI In\LAN:1_RJ45(Control\", OUTs = @"VideoD:1_BNC(SDI Out\",
                PowerString = "40 W", Location = "Room 1", IP = "10.0.0.5", User = "Yes",
                HardOptionsList = new List<string> { "PSU" }, SoftOptionsList = new List<string>()
            };

            // Only the VideoD filter is chosen, so the LAN input listed in INs must not be drawn.
            new BlockCreator().CreateBlock(new List<string> { "VideoD" }, dev, "Chosen", "Acme");

            var references = Cad.References();
            // The AcmeSwitcher_1 reference is replaced by a new block, AcmeSwitcher_2, at the same
            // point, while the rack view stays first and in place.
            Assert.Equal(new[] { "AcmeSwitcher_R1", "AcmeSwitcher_2" }, references.Select(r => r.reference.Name));
            Assert.Equal(new Point3d(500, 0, 0), references[0].reference.Position);
            var (drawn, attributes) = references[1];
            Assert.Equal(("AcmeSwitcher_2", new Point3d(100, 50, 0)), (drawn.Name, drawn.Position));
            // The new reference carries the Device's texts, and its first hard option appears as
            // HARD OPTION 1.
            Assert.Equal(("VS01", "Room 1", "10.0.0.5", "40 W", "Acme Switcher", "PSU"), (attributes["SYSNAME"].TextString, attributes["LOCATION"].TextString,
                attributes["IP"].TextString, attributes["POWER"].TextString, attributes["MODEL"].TextString, attributes["HARD OPTION 1"].TextString));
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Inputs start at the left edge x = -16 and outputs at the right edge x = 16, the
                // first at y = -6 and the next 4 below it.
                var ents = ((BlockTableRecord)tr.GetObject(drawn.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>().Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
                // Two inputs and one output on VideoD, the LAN input left out: a stub and two texts each.
                Assert.Equal(new[] { (-16.0, -6.0), (-16.0, -10.0), (16.0, -6.0) }, ents.OfType<Line>().Where(l => l.Layer == "VideoD_Conn").Select(l => (l.StartPoint.X, l.StartPoint.Y)));
                // A count of 2 gives numbered notes (SDI In1, SDI In2), while a count of 1 gives
                // SDI Out with no number.
                Assert.Equal(new[] { "SDI In1", "SDI In2", "SDI Out" }, ents.OfType<AttributeDefinition>().Where(d => d.Layer == "VideoD_Note").Select(d => d.TextString));
                // Each of the three VideoD connectors also shows its connector type text, BNC.
                Assert.Equal(3, ents.OfType<AttributeDefinition>().Count(d => d.Layer == "VideoD" && d.TextString == "BNC"));
                Assert.DoesNotContain(ents, e => e.Layer.StartsWith("LAN"));
                // Manufacturer and model are drawn as constant texts on Device_ layers, in that
                // order.
                Assert.Equal(new[] { "Acme", "Switcher" }, ents.OfType<AttributeDefinition>().Where(d => d.Constant && d.Layer.StartsWith("Device_")).Select(d => d.TextString));
            }
        }

        [Fact]
        public void MoveAttInBlock_DragsTheNameOfADeviceInARackOnly()
        {
            var doc = Cad.NewDrawing();
            AttributeReference inRack, free;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The RACK attribute is the only difference between the two, and both names start
                // at the same point.
                inRack = Attributes(tr, Cad.Insert(tr, "DEV", 0, 0, "SYSNAME", "SW01", "RACK", "R1"))["SYSNAME"];
                free = Attributes(tr, Cad.Insert(tr, "DEV", 0, 0, "SYSNAME", "SW02"))["SYSNAME"];
                inRack.Position = free.Position = new Point3d(10, 20, 0);
                tr.Commit();
            }
            // Picked at its lower left corner (10,20), dragged to 15,30; the free device's name can't be picked for a drag.
            Cad.Answers(inRack.Handle.ToString(), "15,30", free.Handle.ToString(), "");

            // Constructing the class runs the command. The asserts then read the same attribute
            // objects kept from the setup transaction.
            new MoveAttInBlock();

            // Dragged from the picked corner (10,20) to (15,30), which is a move of (5,10).
            Assert.Equal(new Point3d(15, 30, 0), inRack.Position);
            Assert.Equal(new Point3d(10, 20, 0), free.Position);
        }

        [Fact]
        public void ChC_ChangesThePickedConnectorTextOfTheDeviceOnly()
        {
            var doc = Cad.NewDrawing();
            AttributeDefinition note, manufacturer;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var definition = (BlockTableRecord)tr.GetObject(Device(tr, "DEV", 0, 0, "SYSNAME", "VS01").BlockTableRecord, OpenMode.ForWrite);
                // The two texts differ in tag and layer: VideoD_Note for the note, Device_Manuf
                // for the manufacturer.
                note = new AttributeDefinition { Tag = "SDI In", TextString = "SDI In", Layer = "VideoD_Note", Constant = true };
                manufacturer = new AttributeDefinition { Tag = "MANUFACTURER", TextString = "Acme", Layer = "Device_Manuf", Constant = true };
                foreach (var text in new[] { note, manufacturer })
                {
                    definition.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);
                }
                tr.Commit();
            }
            // The device's own texts are no connector texts.
            Cad.Answers(manufacturer.Handle.ToString(), note.Handle.ToString(), "Camera 1 SDI", "");

            // The manufacturer text is offered first and expected to be refused; the note then
            // takes the typed text.
            new ChC();

            Assert.Equal(("Camera 1 SDI", "Acme"), (note.TextString, manufacturer.TextString));
        }

        [Fact]
        public void BlockAlignVertically_LinesTheDevicesUpFromTheMainOneInSysnameOrder()
        {
            var doc = Cad.NewDrawing();
            BlockReference main, b, a;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // a and b are created out of sysname order (D02 before D01), so the result shows
                // the sort.
                main = Device(tr, "DEV", 0, 0, "SYSNAME", "D00");
                a = Device(tr, "DEV", 50, 50, "SYSNAME", "D02");
                b = Device(tr, "DEV", 80, -5, "SYSNAME", "D01");
                tr.Commit();
            }
            // All three handles, the main device included, go in one space-separated answer.
            string all = string.Join(" ", new[] { main, a, b }.Select(r => r.Handle.ToString()));

            // Vertically each one 10 + 2 below the bottom line of the one before (y = -18 in the block).
            Cad.Answers(main.Handle.ToString(), all);
            BELDAVIO.BlocksAlign.BlocksAlign.BlockAlignVertically("Vertical", 10, "mm");
            // b (D01) goes first: main's bottom is at -18, so b's top (y + 2) is at -18 - 10,
            // giving y = -30. a's top is then at -30 - 18 - 10, giving y = -60. Both take main's x
            // = 0.
            Assert.Equal((new Point3d(0, -30, 0), new Point3d(0, -60, 0)), (b.Position, a.Position));
            // (-80, -25) equals b's move from (80, -5) to (0, -30).
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                Assert.Equal(new Point3d(-80, -25, 0), Attributes(tr, b)["SYSNAME"].Position);

            // Horizontally each one 10 + 16 right of the right edge of the one before (x = 16 in the block).
            Cad.Answers(main.Handle.ToString(), all);
            // This run starts from the vertical result, and both devices return to main's y = 0.
            BELDAVIO.BlocksAlign.BlocksAlign.BlockAlignVertically("Horizontal", 10, "mm");
            // b's left edge (x - 16) is 10 right of main's right edge at 16, so x = 42. a is then
            // at 42 + 16 + 10 + 16 = 84.
            Assert.Equal((new Point3d(42, 0, 0), new Point3d(84, 0, 0)), (b.Position, a.Position));
        }

        [Fact]
        public void RackSide_DrawsTheSideViewNamedAfterTheRackWithItsProperties()
        {
            Cad.NewDrawing();

            // The same rack name used twice gives blocks R1_1 and R1_2. The sixth argument changes
            // how the depth text is written.
            new RackSide(42, "R1", 4.4, 80, 800, false, "800", 10, 20);
            new RackSide(42, "R1", 4.4, 80, 800, true, "31.5", 200, 20);

            var racks = Cad.References();
            Assert.Equal(new[] { "R1_1", "R1_2" }, racks.Select(r => r.reference.Name));
            Assert.Equal(new Point3d(10, 20, 0), racks[0].reference.Position);
            Assert.Equal(("R1", "SIDE", "42", "800"), (racks[0].attributes["RACKNAME"].TextString, racks[0].attributes["RACKVIEW"].TextString,
                racks[0].attributes["SIZE"].TextString, racks[0].attributes["DEPTH"].TextString));
            // With the flag set, an inch mark is appended to the depth text; without it, 800 stays
            // as typed.
            Assert.Equal("31.5\"", racks[1].attributes["DEPTH"].TextString);
        }

    }
}
