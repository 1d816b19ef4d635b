using System.Collections.Generic;
using System.IO;
using System.Linq;
using BELDAVIO;
using BELDAVIO.BELDAVIO.Excel;
using BELDAVIO.BELDAVIO.Floorplans;
using DrawRack;
using SpreadsheetLight;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace Scientific.Tests
{
    /// <summary>
    /// 001's Imports tab (part 2). Its handlers are WPF window methods, which Mono can't run; the
    /// tests go to the classes they call.
    /// </summary>
    public class BeldavioImportsTests
    {
        /// <summary>An .xlsx with the header row and the rows given, as a spreadsheet program saves it.</summary>
        static string Workbook(string file, string sheet, params string[][] rows)
        {
            SLDocument sl = new SLDocument();
            sl.AddWorksheet(sheet);
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    sl.SetCellValue(r + 1, c + 1, rows[r][c]);
            sl.SaveAs(file);
            return Path.GetFullPath(file);
        }

        [Fact]
        public void GetExcelItems_ComparesTheListWithTheDrawingCountingEachSysnameOnce()
        {
            SharedLibrary.Catalogue("Acme", ("X1", 480, 44, 300, "10"), ("X2", 480, 44, 300, "10"), ("X3", 480, 44, 300, "10"));
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // B's rack view carries its SYSNAME and MODEL too: B is one device.
                foreach (var (sysname, model) in new[] { ("A", "Acme X1"), ("B", "Acme X1"), ("B", "Acme X1"), ("C", "Acme X2"), ("D", "Acme X2"), ("E", "Acme X3") })
                    Cad.Insert(tr, "DEVICE", 0, 0, "SYSNAME", sysname, "MODEL", model);
                tr.Commit();
            }
            string file = Workbook("equipment.xlsx", "List", new[] { "Manufacturer", "Model", "Quantity" },
                new[] { "Acme", "X1", "2" }, new[] { "Acme", "X2", "1" }, new[] { "Acme", "X3", "2" }, new[] { "Acme", "X9", "1" });

            var items = ExcelItemViewModel.GetExcelItems(file);

            Assert.Equal(new[] { ("Acme X1", "OK"), ("Acme X2", "More than in Excel"), ("Acme X3", "Less than in Excel"), ("Acme X9", "Not In Database") },
                items.Select(i => (i.Model, i.State)));
        }

        [Fact]
        public void FloorPlanSymbols_AreReadFromTheSideDrawing()
        {
            // GetAllFpSymbols reads each plan through GetAllSymbolsFromExternalFile, whose catch names
            // a WPF MessageBox, so Mono can't run either: the plan is read here as that method
            // opens it, through the attribute reader it calls.
            using (Transaction tr = Cad.NewDrawing().Database.TransactionManager.StartTransaction())
            {
                Cad.Insert(tr, "GALRIRIOSymbols_cameras_0001", 10, 20, "SYSNAME", "CAM01", "FULL MODEL", "Acme X1", "LOCATION", "Hall", "SCALE", "1:50");
                tr.Commit();
            }
            string plan = Path.GetFullPath("floor1.dwg");
            Cad.Save(plan);
            Cad.NewDrawing();

            using (Database side = new Database(false, true))
            {
                side.ReadDwgFile(plan, FileShare.ReadWrite, false, "");
                using (Transaction tr = side.TransactionManager.StartTransaction())
                {
                    var ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(side.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    ObjectId symbol = ms.Cast<ObjectId>().Single();
                    Assert.Equal(new[] { "CAM01", "Acme X1", "Hall", "", "1:50" },
                        new[] { "SYSNAME", "FULL MODEL", "LOCATION", "NOTE", "SCALE" }.Select(tag => Floorplans.GetAttributeFromBlock(side, symbol, tag)));
                }
            }
        }

        [Fact]
        public void RackFrontAndRear_DrawTheirViewsAtThePointWithTheRackProperties()
        {
            Cad.NewDrawing();

            new RackFront(42, "R1", 4.4, 48.3, 800, false, "800", 10, 20);
            new RackRear(42, "R1", 4.4, 48.3, 800, true, "31.5", 100, 20);

            var racks = Cad.References();
            Assert.Equal(new[] { ("R1_1", new Point3d(10, 20, 0)), ("R1_2", new Point3d(100, 20, 0)) }, racks.Select(r => (r.reference.Name, r.reference.Position)));
            Assert.Equal(new[] { ("R1", "FRONT", "42", "800"), ("R1", "REAR", "42", "31.5\"") },
                racks.Select(r => (r.attributes["RACKNAME"].TextString, r.attributes["RACKVIEW"].TextString, r.attributes["SIZE"].TextString, r.attributes["DEPTH"].TextString)));
            // The outline hangs from the point: 48.3 wide and 42 units of 4.4 deep.
            DBObjectCollection parts = new DBObjectCollection();
            racks[0].reference.Explode(parts);
            var outline = parts.OfType<Line>().Where(l => l.Layer == "RackBorder").SelectMany(l => new[] { l.StartPoint, l.EndPoint }).ToList();
            Assert.Equal((10 - 24.15, 10 + 24.15, 20 - 42 * 4.4, 20.0), (outline.Min(p => p.X), outline.Max(p => p.X), outline.Min(p => p.Y), outline.Max(p => p.Y)));
        }

        [Fact]
        public void CreatePatch_DrawsTheExportedRowAtItsPoint()
        {
            Cad.NewDrawing();
            var row = new GalririoItemCoordinates { Type = "Patch Panel", Sysname = "PP01|||12|||RJ45", Model = "Width 480, Depth 50, Height 88", Description = "Size is 24, connectors type RJ45", Location = "R1, Unit 20, Front", X = 100, Y = 50 };

            BELDAVIO.Visio.Visio.CreatePatch(row, "A", "B");

            var (panel, attributes) = Cad.References().Single();
            Assert.Equal(("PP01_1", new Point3d(100, 50, 0)), (panel.Name, panel.Position));
            Assert.Equal(new[] { "PATCHNAME=PP01", "TYPE=RJ45", "LOCATION=R1, Unit 20, Front", "PATCHHEIGHT=2", "PATCHWIDTH=480", "PATCHDEPTH=50", "QUANTITY=24" },
                attributes.Values.Select(a => a.Tag + "=" + a.TextString));
            DBObjectCollection parts = new DBObjectCollection();
            panel.Explode(parts);
            Assert.Equal(new[] { "12", "12", "A", "B" }, parts.OfType<MText>().Select(t => t.Contents));
            // The divider the export finds the row by: 8 long, 11 left of the point's X and 2 below it.
            Assert.Contains(parts.OfType<Line>(), l => l.StartPoint.IsEqualTo(new Point3d(103, 48, 0)) && l.EndPoint.IsEqualTo(new Point3d(95, 48, 0)));
        }

        [Fact]
        public void BlockItself_PlacesASchematicItemIntoItsRackView()
        {
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Cad.Insert(tr, "R1_1", 0, 0, "RACKNAME", "R1", "RACKVIEW", "REAR", "SIZE", "42");
                tr.Commit();
            }
            var device = new GalririoItemCoordinates { Type = "Device", Sysname = "SW01", Manufacturer = "Acme", Model = "Switch 24", IP = "10.0.0.1", Power = "150 W", Location = "R1, Unit 11, Rear" };
            var panel = new GalririoItemCoordinates { Type = "Patch Panel", Sysname = "PP01", Manufacturer = "", Model = "Width 480, Depth 50, Height 44", Location = "R1, Unit 20, Rear" };

            new BlockItself(4.4, 48.26, 30, device, "R1", 11, "Rear", "Device", new List<string> { "Licence" }, new List<string> { "PSU" });
            new BlockItself(4.4, 48, 5, panel, "R1", 20, "Rear", panel.Type, new List<string>(), new List<string>());

            var drawn = Cad.References().Where(r => r.attributes.ContainsKey("RACK")).Select(r => r.attributes).ToList();
            Assert.Equal(("SW01", "Acme Switch 24", "150 W", "PSU", "Licence", "R1, Unit 11, REAR"),
                (drawn[0]["SYSNAME"].TextString, drawn[0]["MODEL"].TextString, drawn[0]["POWER"].TextString, drawn[0]["HARD OPTION 1"].TextString, drawn[0]["OPTION 1"].TextString, drawn[0]["LOCATION"].TextString));
            Assert.Equal(("PP01", "R1, Unit 20, REAR"), (drawn[1]["PATCHNAME"].TextString, drawn[1]["LOCATION"].TextString));
        }
    }
}
