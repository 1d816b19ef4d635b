using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using raldadex;
using raldadex.CAD;
using raldadex.Classes;
using raldadex.XML;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using Settings = raldadex.Properties.Settings;

namespace Scientific.Tests
{
    /// <summary>
    /// 003 raldadex. GALRIRIO-Floor-Plans stops at the licence check and opens the WPF MainWindow,
    /// which can't run under Mono; the tests run, behind the check, the classes its handlers call.
    /// CT and Excel.SaveExcel name WPF types (a MessageBox, the save dialog), so their jobs are
    /// tested through what they call: the conduit outline's XData reader and the periodic parts.
    /// </summary>
    public class RaldadexTests
    {
        static Polyline AddPolyline(params Point2d[] points)
        {
            // Each call starts a new drawing.
            var db = Cad.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                var pl = new Polyline();
                for (int i = 0; i < points.Length; i++) pl.AddVertexAt(i, points[i], 0, 0, 0);
                ms.AppendEntity(pl);
                tr.AddNewlyCreatedDBObject(pl, true);
                tr.Commit();
                // The polyline is returned after the commit, so later reads see the committed
                // entity.
                return pl;
            }
        }

        [Fact]
        public void AddCableRoute_PutsThePickedPolylineOnTheTraceLayerWithItsTitleAndLength()
        {
            // The length is 30 + 40.5 = 70.5, which the trace stores as "71".
            Polyline pl = AddPolyline(new Point2d(0, 0), new Point2d(30, 0), new Point2d(30, 40.5));
            Cad.Answers(pl.Handle.ToString());

            new AddCableRoute("Trace A");

            CableTrace trace = CableTracesMethods.GetCableTraces().Single();
            // A trace's UniqueId is its polyline's handle.
            Assert.Equal((pl.ObjectId, pl.Handle.ToString(), "Trace A", "71"), (trace.ObjectId, trace.UniqueId, trace.Model, trace.Length));
            Assert.Equal("GALRIRIORoutesTitle", pl.Layer);
        }

        [Fact]
        public void AConduitThatIsAlsoATraceReadsEachAppsOwnData()
        {
            Polyline pl = AddPolyline(new Point2d(0, 0), new Point2d(10, 0));
            var db = pl.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The RegApp is registered in the same transaction, before the XData written under
                // it.
                raldadex.XData.CableRoutes.CheckRegApp("GALRIRIOCableRoutes", tr, db);
                // The conduit's UniqueId "FF" differs from the handle, so each reader is seen to
                // read only its own app's group.
                raldadex.XData.CableRoutes.SetXData("GALRIRIOCableRoutes", "FF", "K-100", "10", (Entity)tr.GetObject(pl.ObjectId, OpenMode.ForWrite));
                tr.Commit();
            }
            Cad.Answers(pl.Handle.ToString());

            new AddCableRoute("Trace B");

            Assert.Equal(("FF", "K-100"), CableRoutesMethods.GetCableRoutes().Select(r => (r.UniqueId, r.Model)).Single());
            Assert.Equal((pl.Handle.ToString(), "Trace B"), CableTracesMethods.GetCableTraces().Select(t => (t.UniqueId, t.Model)).Single());
        }

        [Fact]
        public void Xml_AddsEditsAndRemovesConduitModelsWithSizesWrittenInvariant()
        {
            string path = Path.GetFullPath("conduits.xml");
            Settings.Default.PathToXMLRoutes = path;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 2.5 as "2,5", so this checks that sizes are still written with a dot.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                XML.CreateXMLFile(path);
                XML.AddNodeToXML(new XMLItem { Model = "K-100", Type = "Tray", Width = 2.5, Height = 1, System = "LV" });
                XML.AddNodeToXML(new XMLItem { Model = "K-200", Type = "Tray", Width = 4, Height = 2, System = "LV" });
                XDocument withPart = XDocument.Load(path);
                // A child added by hand checks that EditNode keeps elements it does not write.
                withPart.Root.Element("Conduit").Add(XElement.Parse("<PeriodicComponents><PeriodicComponent><Model>Bracket</Model></PeriodicComponent></PeriodicComponents>"));
                withPart.Save(path);
                // Editing, as the window does it.
                XML.EditNode(new XMLItem { Model = "K-100" }, new XMLItem { Model = "K-100", Type = "Duct", Width = 2.5, Height = 1.5, System = "LV" });
                // Removal matches on Model alone.
                XML.RemoveNode(new XMLItem { Model = "K-200" });
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }

            XElement conduit = XDocument.Load(path).Root.Elements("Conduit").Single();
            // The model is stored as an attribute, the other fields as elements.
            Assert.Equal(("K-100", "Duct", "2.5", "1.5"), ((string)conduit.Attribute("Model"), (string)conduit.Element("Type"), (string)conduit.Element("Width"), (string)conduit.Element("Height")));
            Assert.Equal("Bracket", (string)conduit.Element("PeriodicComponents").Element("PeriodicComponent").Element("Model"));
        }

        [Fact]
        public void GetPeriodicComponents_ReadsTheRouteModelsPartsOnly()
        {
            string path = Path.GetFullPath("periodic.xml");
            File.WriteAllText(path, "<Conduits>" +
                "<Conduit Model=\"K-100\"><Type>Tray</Type><PeriodicComponents>" +
                "<PeriodicComponent><Model>Bracket</Model><Period>10</Period><Quantity>2</Quantity></PeriodicComponent>" +
                "<PeriodicComponent><Model>Cover</Model><Period>3</Period><Quantity>1</Quantity></PeriodicComponent>" +
                "</PeriodicComponents></Conduit>" +
                "<Conduit Model=\"K-200\"><PeriodicComponents><PeriodicComponent><Model>Clamp</Model></PeriodicComponent></PeriodicComponents></Conduit>" +
                "</Conduits>");

            // The parts come back as listed; Period and Quantity are not scaled by the route's
            // length.
            var parts = CableRoutesMethods.GetPeriodicComponents(path, new CableRoute { Model = "K-100", Length = "25" });

            Assert.Equal(new[] { ("Bracket", "10", "2"), ("Cover", "3", "1") }, parts.Select(p => (p.Model, p.Period, p.Quantity)));
            // An unknown model gives an empty list, not an error.
            Assert.Empty(CableRoutesMethods.GetPeriodicComponents(path, new CableRoute { Model = "K-300" }));
        }

        /// <summary>A library drawing of symbols, lamps.dwg, with one block Lamp 40 units square.</summary>
        static string Library()
        {
            string library = Path.GetFullPath("lamps.dwg");
            // Lamp is a 40 by 40 outline at the block origin.
            File.WriteAllText(library, "CADDRAWING 1\nBlockTableRecord Handle=20 Name=Lamp\n  Polyline Handle=21 Vertices=\"0,0 40,0 40,40 0,40\"\nEnd\n" +
                "BlockTableRecord Handle=2F Name=*Model_Space\n  BlockReference Handle=30 Block=Lamp Position=0,0,0\nEnd\n");
            return library;
        }

        [Fact]
        public void SetBlock_CopiesTheLibraryBlockAsANumberedSymbolScaledWithItsAttributesAtTheDraggedPoint()
        {
            string library = Library();
            var doc = Cad.NewDrawing();
            Cad.Answers("100,50", "*Cancel*");

            // The first call drops the symbol at 100,50; the second is cancelled at the drag.
            Assert.Equal(ZwSoft.ZwCAD.EditorInput.PromptStatus.OK, ImportBlocks.SetBlock(doc, doc.Database, doc.Editor, library, "lamps", "1:2", "Acme X1", "S01", "Lamp", "spare", "Room 1"));
            Assert.Equal(ZwSoft.ZwCAD.EditorInput.PromptStatus.Cancel, ImportBlocks.SetBlock(doc, doc.Database, doc.Editor, library, "lamps", "1:2", "", "", "Lamp", "", ""));

            var (symbol, attributes) = Cad.References().Single();
            Assert.Equal("GALRIRIOSymbols_lamps_0001", symbol.Name);
            // At 1:2 the 40 square is 20, so its far corner is 100 + 20, 50 + 20.
            Assert.Equal((new Point3d(100, 50, 0), new Point3d(120, 70, 0)), (symbol.Position, new Point3d(40, 40, 0).TransformBy(symbol.BlockTransform)));
            Assert.Equal(new[] { "SYSNAME=S01", "FULL MODEL=Acme X1", "NOTE=spare", "LOCATION=Room 1", "SCALE=1:2" }, attributes.Values.Select(a => a.Tag + "=" + a.TextString));
            // SYSNAME is aligned 3 above the insertion point.
            Assert.Equal(new Point3d(100, 53, 0), attributes["SYSNAME"].AlignmentPoint);
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                Assert.True(((BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead)).Has("GALRIRIOSymbols_lamps_0002"));

            // The symbols grid and its cell edits.
            SymbolsMethods.SetAttributeFromBlock(doc, doc.Database, symbol.ObjectId, "SYSNAME", "S02");
            // The grid reads back the edited SYSNAME and the other attributes unchanged.
            Symbol row = SymbolsMethods.GetSymbols().Single();
            Assert.Equal(("GALRIRIOSymbols_lamps_0001", "S02", "Acme X1", "spare", "Room 1", "1:2"), (row.DWGName, row.Sysname, row.Model, row.Note, row.Location, row.Scale));
        }

        [Fact]
        public void ReplacedSymbol_IsRescaledInPlaceAndItsLabelsMoveAndResize()
        {
            string library = Library();
            var doc = Cad.NewDrawing();
            // This overload takes the point directly, so no drag answer is needed.
            ImportBlocks.SetBlock(doc, doc.Database, doc.Editor, library, "lamps", new Point3d(5, 5, 0), "1:1", "Acme X1", "S01", "Lamp", "", "");
            Symbol symbol = SymbolsMethods.GetSymbols().Single();

            // Replaced at 1:4, the 40 square becomes 10, so its corner is 5 + 10 = 15.
            ImportBlocks.SetBlock(doc, doc.Database, doc.Editor, new Point3d(5, 5, 0), "1:4", symbol);
            // 90 is in degrees; it is stored as PI / 2 radians, with height 3 and width factor
            // 0.8.
            SymbolsMethods.ChangeAttributeHeight(symbol.ObjectId, 3, 90, 0.8);
            var (reference, attributes) = Cad.References().Single();
            AttributeReference sysname = attributes["SYSNAME"];
            Point3d picked = sysname.GeometricExtents.MinPoint, aligned = sysname.AlignmentPoint;
            // Answers: pick the attribute, a point 10 above its lower-left corner, then an empty
            // answer to stop.
            Cad.Answers(sysname.Handle.ToString(), picked.X + "," + (picked.Y + 10), "");
            // The move is by displacement: the alignment point shifts 10 up and its X stays the
            // same.
            MoveAttributes.MoveAttribute();

            Assert.Equal(new Point3d(15, 15, 0), new Point3d(40, 40, 0).TransformBy(reference.BlockTransform));
            sysname = Cad.References().Single().attributes["SYSNAME"];
            Assert.Equal(aligned.X, sysname.AlignmentPoint.X, 9);
            Assert.Equal(aligned.Y + 10, sysname.AlignmentPoint.Y, 9);
            Assert.Equal((3, 0.8, System.Math.PI / 2), (sysname.Height, sysname.WidthFactor, sysname.Rotation));
        }

        [Fact]
        public void AddNoteToDrawing_LeavesTheNoteWhereItIsDraggedAndNoneWhenCancelled()
        {
            Cad.NewDrawing();
            Cad.Answers("30,40");
            SymbolsMethods.AddNoteToDrawing("Check cabling");
            Cad.Answers("*Cancel*");
            // The cancelled note must leave nothing behind.
            SymbolsMethods.AddNoteToDrawing("Dropped");

            MText note = Cad.Entities<MText>().Single();
            Assert.Equal(("Check cabling", new Point3d(30, 40, 0), "GALRIRIOSymbolsNote"), (note.Contents, note.Location, note.Layer));
        }
    }
}
