using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using AdvancedBunch;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using NPOI.HSSF.UserModel;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Scientific.Tests
{
    /// <summary>002 + 012 AdvancedBunch, in the AutoCAD flavour of the host. The Breakwires window and
    /// FEATH's and MarkCables' dialogs are WPF, which Mono lacks: the tools behind them are run here.</summary>
    public class AdvancedBunchTests
    {
        /// <summary>SW01 (a 20×30 box with a 6-unit connector ETH1 out of its right side, at 0,0), RT01 (ETH2 out of
        /// its left side, at 100,0), RT02 (as RT01, at 100,50) and the two polylines of a cable between SW01 and RT01,
        /// broken at 60,15.</summary>
        const string Devices = @"
BlockTableRecord Name=DEVOUT
  Line StartPoint=0,0,0 EndPoint=20,0,0
  Line StartPoint=20,0,0 EndPoint=20,30,0
  Line StartPoint=20,30,0 EndPoint=0,30,0
  Line StartPoint=0,30,0 EndPoint=0,0,0
  Line StartPoint=20,15,0 EndPoint=26,15,0
  AttributeDefinition Tag=C1 TextString=ETH1 Position=14,15,0
End
BlockTableRecord Name=DEVIN
  Line StartPoint=0,0,0 EndPoint=20,0,0
  Line StartPoint=20,0,0 EndPoint=20,30,0
  Line StartPoint=20,30,0 EndPoint=0,30,0
  Line StartPoint=0,30,0 EndPoint=0,0,0
  Line StartPoint=0,15,0 EndPoint=-6,15,0
  AttributeDefinition Tag=C2 TextString=ETH2 Position=1,15,0
End
BlockTableRecord Name=*Model_Space
  BlockReference Handle=20 Block=DEVOUT
    AttributeReference Tag=SYSNAME TextString=SW01 Invisible=True
    AttributeReference Tag=LOCATION TextString=R1 Invisible=True
    AttributeReference Tag=MODEL TextString=Switch Invisible=True
  BlockReference Handle=30 Block=DEVIN Position=100,0,0
    AttributeReference Tag=SYSNAME TextString=RT01 Invisible=True
    AttributeReference Tag=LOCATION TextString=R2 Invisible=True
    AttributeReference Tag=MODEL TextString=Router Invisible=True
  BlockReference Handle=60 Block=DEVIN Position=100,50,0
    AttributeReference Tag=SYSNAME TextString=RT02 Invisible=True
  Polyline Handle=40 Vertices=""26,15 60,15""
  Polyline Handle=50 Vertices=""60,15 94,15""
End";

        const string SW01 = "SW01|ETH1|ETH1||R1|Switch", RT01 = "RT01|ETH2|ETH2||R2|Router";

        static Database Open(string drawing, params string[] answers)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, drawing);
            Console.SetIn(new StringReader(string.Join("\n", answers) + "\n"));
            return AcadApplication.DocumentManager.Open(file).Database;
        }

        /// <summary>The model space's entities of type T, read in a transaction of their own.</summary>
        static List<T> All<T>(Database db) where T : Entity
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
                return ((BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
        }

        static string[] XData(Entity e, string app) => e.GetXDataForApplication(app)?.AsArray().Skip(1).Select(v => (string)v.Value).ToArray();

        static Dictionary<string, string> Attributes(BlockReference br)
        {
            using (Transaction tr = br.Database.TransactionManager.StartTransaction())
                return br.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)tr.GetObject(id, OpenMode.ForRead)).ToDictionary(a => a.Tag, a => a.TextString);
        }

        [Fact]
        public void BL_PlacesAnInAndAnOutMarkerWithTheNextFreeNumber()
        {
            Database db = Open("", "10,10", "60,10", "10,50", "60,50");

            new BL();
            new BL();

            var markers = All<BlockReference>(db).Select(br => (br.Position, br.Name, attributes: Attributes(br))).ToList();
            Assert.Equal(new[] { new Point3d(10, 10, 0), new Point3d(60, 10, 0), new Point3d(10, 50, 0), new Point3d(60, 50, 0) }, markers.Select(m => m.Position));
            Assert.Equal(new[] { "BreakLine_02", "BreakLine_03", "BreakLine_04", "BreakLine_05" }, markers.Select(m => m.Name));
            Assert.Equal(new[] { "01", "01", "02", "02" }, markers.Select(m => m.attributes["BL_UNIQUE_ID"]));
            Assert.Equal(new[] { "IN", "OUT", "IN", "OUT" }, markers.Select(m => m.attributes["SIDE"]));
        }

        static object Call(object target, string method, params object[] args) =>
            typeof(FEATH).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        /// <summary>
        /// FEATH's constructor asks the marking properties in a WPF window first, so its steps are run as it runs them:
        /// Main picks the output connectors, then the input ones, each in a window; SortCircles pairs them; CreateArrow
        /// draws the pair's tags for an output on the right and an input on the left. A window picked again over marked
        /// connectors (RT02's, or RT01's and RT02's) removes their markers and leaves the picks after it paired with their own blocks.
        /// </summary>
        [Theory]
        [InlineData("90,10", "98,20", "")]
        [InlineData("90,60", "98,70", "90,10", "98,20", "90,60", "98,70", "")]
        [InlineData("90,10", "98,70", "90,10", "98,70", "90,10", "98,20", "")]
        public void FEATH_PairsTheConnectorsPickedInWindowsAndTagsEachEndWithTheOther(params string[] inputPicks)
        {
            Database db = Open(Devices, new[] { "22,10", "30,20", "" }.Concat(inputPicks).ToArray());
            var doc = AcadApplication.DocumentManager.MdiActiveDocument;
            var feath = (FEATH)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(FEATH));
            FieldInfo Field(string name) => typeof(FEATH).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo f in typeof(FEATH).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType.Name.StartsWith("List")))
                f.SetValue(feath, Activator.CreateInstance(f.FieldType));

            foreach (var side in new[] { ("firstSide", "\nChoose OUTPUTs connectors"), ("secondSide", "\nChoose INPUTs connectors") })
                Assert.True((bool)Call(feath, "Main", doc, db, doc.Editor, Matrix3d.Identity, (byte)0, (byte)255, Field(side.Item1).GetValue(feath), Field(side.Item1 + "BR").GetValue(feath), side.Item2));
            Assert.Equal(new[] { new Point3d(26, 15, 0), new Point3d(94, 15, 0) }, All<Circle>(db).Select(c => c.Center));

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Call(feath, "SortCircles", tr);
                var output = ((List<AllObjectIds>)Field("allObjectsFirst").GetValue(feath)).Single();
                var input = ((List<AllObjectIds>)Field("allObjectsSecond").GetValue(feath)).Single();
                Assert.Equal(new[] { "20", "30" }, new[] { output.BR, input.BR }.Select(id => id.Handle.ToString()));
                // The constructor's branch for an output on a block's right side and an input on a block's left side.
                var br = (BlockReference)tr.GetObject(output.BR, OpenMode.ForRead);
                var br2 = (BlockReference)tr.GetObject(input.BR, OpenMode.ForRead);
                ConnectorInfo ciIn = StaticGeometry.GetConnectorInfo(br, output.MyCircle.Center), ciOut = StaticGeometry.GetConnectorInfo(br2, input.MyCircle.Center);
                Call(feath, "CreateArrow", output.MyCircle.Center, tr, db, "OUT", false, "C01", ciOut, ciIn);
                Call(feath, "CreateArrow", input.MyCircle.Center, tr, db, "IN", false, "C01", ciOut, ciIn);
                tr.Commit();
            }

            // Each tag starts at its connector and names the far end.
            var tags = All<Polyline>(db).Where(p => XData(p, "BELDAVIOAdvancedCabling") != null).ToList();
            Assert.Equal(new[] { new Point3d(26, 15, 0), new Point3d(94, 15, 0) }, tags.Select(t => t.StartPoint));
            Assert.Equal(new[] { "RT01 ETH2", "SW01 ETH1" }, All<MText>(db).Where(t => XData(t, "BELDAVIOAdvancedCabling") != null).Select(t => t.Contents));
        }

        [Fact]
        public void Hops_AddsAHopVertexWhereTheColumnCrossesInEitherHalfOfASegment()
        {
            Database db = Open(@"
BlockTableRecord Name=*Model_Space
  Polyline Handle=20 Vertices=""50,-10 50,30""
  Polyline Handle=30 Vertices=""0,0 60,0 60,20 0,20""
End", "20", "30");

            new Hops();

            Polyline hopped = All<Polyline>(db).Last();
            Assert.Equal(new[] { "0,0", "50,0", "60,0", "60,20", "50,20", "0,20" }, Enumerable.Range(0, hopped.NumberOfVertices).Select(i => hopped.GetPoint2dAt(i).ToString()));
            Assert.Equal(0.05, hopped.GetBulgeAt(4));
        }

        [Fact]
        public void MarkCables_LabelsBothEndsWithEachEndsDeviceData()
        {
            Database db = Open(Devices, "40", "50");

            AdvancedBunch.Additional.MarkLines.MarkCables("C07", "");

            var labels = All<MText>(db);
            Assert.Equal(new[] { new Point3d(31, 17, 0), new Point3d(81, 17, 0) }, labels.Select(l => l.Location));
            Assert.All(labels, l => Assert.Equal(new[] { "C07", SW01, RT01 }, XData(l, "BELDAVIOMarkCablesReport")));
        }

        static string Report(params string[] cables) => "RegAppTableRecord Name=BELDAVIOMarkCablesReport\nBlockTableRecord Name=*Model_Space\n"
            + string.Concat(cables.Select(c => $"  MText Contents={c}\n    XData 1001 BELDAVIOMarkCablesReport\n    XData 1000 {c}\n    XData 1000 {SW01}\n    XData 1000 {RT01}\n")) + "End\n";

        /// <summary>Runs ViewXData, answering its save dialog with path; returns the report's rows.</summary>
        static List<string[]> ViewXData(string path)
        {
            EventHandler answer = (sender, e) =>
            {
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    form.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
                    ((Button)form.AcceptButton).PerformClick();
                }
            };
            // Mono's save dialog opens in the last folder kept in ~/.mono/mwf_config and refuses every name while
            // that folder is gone: it starts from the working folder here.
            typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("RemoveClassValue", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new object[] { "FileDialog", "LastFolder" });
            System.Windows.Forms.Application.Idle += answer;
            try { new xDataClass().ViewXData(); }
            finally { System.Windows.Forms.Application.Idle -= answer; }
            using (FileStream stream = File.OpenRead(path))
            {
                var sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                return Enumerable.Range(0, sheet.LastRowNum + 1).Select(r => sheet.GetRow(r)?.Cells.Select(c => c.StringCellValue).ToArray()).ToList();
            }
        }

        [Fact]
        public void ViewXData_WritesOneRowPerCableAndAShorterReportLeavesNoOldRows()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            Open(Report("C02", "C01", "C02"));

            var rows = ViewXData(path);
            Assert.Equal(new[] { "Cable Number", "C01", "C02" }, rows.Select(r => r[0]));
            Assert.Equal(new[] { "C01", "SW01", "ETH1", "ETH1", "R1", "Switch", "RT01", "ETH2", "ETH2", "R2", "Router", "", "" }, rows[1]);

            Open(Report("C05"));
            Assert.Equal(new[] { "Cable Number", "C05" }, ViewXData(path).Select(r => r[0]));
        }

        /// <summary>The last vertex's bulge is the closing segment's when the polyline is closed.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReversePolylineDirection_ReversesTheVerticesWithTheirBulgesAndWidths(bool closed)
        {
            Database db = Open(@"
BlockTableRecord Name=*Model_Space
  Polyline Handle=20 Vertices=""0,0,0.5,1,2 10,0 10,10,0.25""
End");
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var polyline = (Polyline)tr.GetObject(All<Polyline>(db).Single().ObjectId, OpenMode.ForRead);
                polyline.Closed = closed;
                PolylineReverse.ReversePolylineDirection(polyline);
                tr.Commit();
            }

            Polyline pl = All<Polyline>(db).Single();
            Assert.Equal(new[] { "10,10", "10,0", "0,0" }, Enumerable.Range(0, 3).Select(i => pl.GetPoint2dAt(i).ToString()));
            Assert.Equal(new[] { 0, -0.5, closed ? -0.25 : 0 }, Enumerable.Range(0, 3).Select(pl.GetBulgeAt));
            Assert.Equal((2, 1), (pl.GetStartWidthAt(1), pl.GetEndWidthAt(1)));
        }
    }
}
