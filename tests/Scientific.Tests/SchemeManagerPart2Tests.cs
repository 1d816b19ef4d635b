using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using EquipmentItems = raldadex.Classes.EquipmentItems;
using Scheme_Manager;
using Scheme_Manager.Attributes.Classes;
using Scheme_Manager.Attributes.Static;
using Scheme_Manager.Excel;
using Scheme_Manager.Floorplans;
using Scheme_Manager.Notes;

namespace Scientific.Tests
{
    public class SchemeManagerPart2Tests
    {
        static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sm2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A polyline from 0,0 to length,0 carrying each app's values (app name first).</summary>
        static void Polyline(Transaction tr, double length, params string[][] xdata)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            var pl = new Polyline();
            pl.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(length, 0), 0, 0, 0);
            var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            ((BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite)).AppendEntity(pl);
            tr.AddNewlyCreatedDBObject(pl, true);
            foreach (string[] values in xdata) XData(tr, pl, values);
        }

        static void XData(Transaction tr, Entity entity, string[] values)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            var rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForWrite);
            if (!rat.Has(values[0]))
            {
                var record = new RegAppTableRecord { Name = values[0] };
                rat.Add(record);
                tr.AddNewlyCreatedDBObject(record, true);
            }
            var rb = new ResultBuffer(new TypedValue(1001, values[0]));
            foreach (string v in values.Skip(1)) rb.Add(new TypedValue(1000, v));
            entity.XData = rb;
        }

        [Fact]
        public void FloorPlanSync_ReadsConduitsAndTracesOfEachDrawingByTheirOwnXData()
        {
            string folder = NewFolder();
            var files = new List<string>();
            for (int i = 1; i <= 2; i++)
            {
                var doc = Cad.NewDrawing();
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    // Another app's XData comes first on each polyline.
                    Polyline(tr, 12.1 * i, new[] { "BELDAVIORoutes", "other" }, new[] { "GALRIRIOCableRoutes", "C" + i, "Tray " + i, "0" });
                    Polyline(tr, 5, new[] { "BELDAVIORoutes", "other" }, new[] { "GALRIRIORoutesTitle", "T" + i, "Route " + i, "0" });
                    tr.Commit();
                }
                files.Add(Path.Combine(folder, "plan" + i + ".dwg"));
                Cad.Save(files.Last());
            }
            Cad.NewDrawing();

            List<CableRoute> conduits = CableRoutesMethods.GetCableRoutes(files).ToList();
            Assert.Equal(new[] { ("C1", "Tray 1", "13", files[0]), ("C2", "Tray 2", "25", files[1]) },
                conduits.Select(c => (c.UniqueId, c.Model, c.Length, c.File)));

            // The trace sync's per-file reader names a message box, so Mono can't run it: its XData reader is checked on the drawing.
            var plan = new Database(false, true);
            plan.ReadDwgFile(files[1], FileShare.Read, false, "");
            using (Transaction tr = plan.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(plan.BlockTableId, OpenMode.ForRead);
                var trace = ((BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                    .Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).Single(e => e.GetXDataForApplication("GALRIRIORoutesTitle") != null);
                CableTrace read = CableTraces.XData.CableTraces.GetXData("GALRIRIORoutesTitle", trace);
                Assert.Equal(("T2", "Route 2"), (read.UniqueId, read.Model));
            }
        }

        [Fact]
        public void Notes_AreListedFromTheBlocksXDataAndPlacedAsText()
        {
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                XData(tr, Cad.Insert(tr, "DEV", 0, 0, "SYSNAME", "SW01"), new[] { "BELDAVIONote", "Check the fan" });
                Cad.Insert(tr, "DEV", 50, 0, "SYSNAME", "SW02");
                tr.Commit();
            }
            var equipment = new List<EquipmentItems>
            {
                new EquipmentItems { Sysname = "SW01", Manufacturer = "Acme", Model = "S24" },
                new EquipmentItems { Sysname = "SW02", Manufacturer = "Acme", Model = "S48" },
                new EquipmentItems { Sysname = "", Manufacturer = "Acme", Model = "Cable" },
            };

            var notes = NoteModel.GetNotes(equipment);
            Assert.Equal(new[] { ("SW01", "S24", "Check the fan"), ("SW02", "S48", "") }, notes.Select(n => (n.Sysname, n.Model, n.Text)));

            Cad.Answers("30,40");
            NoteMethods.AddNoteToDrawing(notes[0].Text);
            MText text = Cad.Entities<MText>().Single();
            Assert.Equal(("Check the fan", "GALRIRIONotesText"), (text.Contents, text.Layer));
            Assert.True(text.Location.IsEqualTo(new Point3d(30, 40, 0)));
        }

        [Fact]
        public void ProjectAttributes_AreSavedPerDeviceReadBackAndDrawnAsATable()
        {
            string folder = NewFolder();
            Cad.NewDrawing();
            Cad.Save(Path.Combine(folder, "project.dwg"));
            Application.DocumentManager.Open(Path.Combine(folder, "project.dwg"));
            string path = ProjectAttributesMethods.GetActiveFilePath(Application.DocumentManager.MdiActiveDocument.Database);
            Assert.Equal(folder, path);

            ProjectAttributesMethods.CreateProjectAttributesDataBase(path);
            foreach (string name in new[] { "Power", "Weight", "Colour" })
                ProjectAttributesMethods.RunParameterQuery(ProjectAttributesMethods.Connection(path), "INSERT INTO Parameters (parameter) VALUES (@value)", name);
            var ids = ProjectAttributesMethods.GetParameters(path).ToDictionary(p => p.Value, p => p.Key);
            var sw01 = new ProjectAttributeItem { Sysname = "SW01", Manufacturer = "Acme", Model = "S24" };
            var sw02 = new ProjectAttributeItem { Sysname = "SW02", Manufacturer = "Acme", Model = "S48" };
            ProjectAttributesMethods.SaveParameterValues(path, sw01, new Dictionary<string, string> { [ids["Power"]] = "90 W", [ids["Weight"]] = "4 kg" });
            ProjectAttributesMethods.SaveParameterValues(path, sw02, new Dictionary<string, string> { [ids["Power"]] = "120 W" });
            // Saving again replaces the device's value rather than adding a second one.
            ProjectAttributesMethods.SaveParameterValues(path, sw01, new Dictionary<string, string> { [ids["Power"]] = "95 W" });

            Assert.Equal(new[] { ("SW01", "Acme", "S24", "Power", "95 W"), ("SW01", "Acme", "S24", "Weight", "4 kg"), ("SW02", "Acme", "S48", "Power", "120 W") },
                ProjectAttributesMethods.GetProjectAttributes(path).Select(a => (a.Sysname, a.Manufacturer, a.Model, a.ParameterForeign, a.Value)).OrderBy(a => a));

            Cad.Answers("50,60");
            Scheme_Manager.Attributes.Drawing.Table.DrawTable(new List<string> { "Weight", "Power" }, new List<string> { "SW02", "SW01" }, path);
            Table table = Cad.Entities<Table>().Single();
            Assert.True(table.Position.IsEqualTo(new Point3d(50, 60, 0)));
            Assert.Equal(new[] { "Sysname", "Weight", "Power", "SW02", "", "120 W", "SW01", "4 kg", "95 W" },
                from r in Enumerable.Range(0, 3) from c in Enumerable.Range(0, 3) select table.Cells[r, c].TextString);
        }

        [Fact]
        public void CoordinatesExport_IsReadBackByTheSchematicImport()
        {
            string file = Path.Combine(NewFolder(), "coordinates.xlsx");
            var columns = new List<string> { "Type", "Counter", "Sysname", "Manufacturer", "Model", "Description", "Filters", "X", "Y", "Location" };
            var rows = new List<GalririoItemCoordinates>
            {
                new GalririoItemCoordinates { Item = new() { Type = "Device", Sysname = "SW01", Manufacturer = "Acme", Model = "S24", Description = "Switch", Location = "R1" }, Filters = new List<string> { "LAN", "PWR" }, X = 116, Y = 74.5 },
                new GalririoItemCoordinates { Item = new() { Type = "Hard Option", Sysname = "", Manufacturer = "Acme", Model = "PSU", Description = "", Location = "" }, Filters = new List<string>() },
                // A label's out end goes under Description and its in end under Model, as the import writes them back.
                new GalririoItemCoordinates { Item = new() { Type = "Cable Label", Sysname = "C1", Manufacturer = "", Model = "SW02|Acme|S48||R2|", Description = "SW01|Acme|S24||R1|", Location = "" }, Filters = new List<string>(), X = -3.25, Y = 10 },
            };

            WorkWithExcel.WriteCoordinatesSpreadSheet(rows, columns, "Coordinates", file);

            var read = BELDAVIO.Visio.Visio.GetVisioData(file);
            Assert.Equal(new[] { ("Device", "1", "SW01", "Acme", "S24", "Switch", "LAN,PWR", 116.0, 74.5, "R1"), ("Hard Option", "2", "", "Acme", "PSU", "", "", 0, 0, ""),
                    ("Cable Label", "3", "C1", "", "SW02|Acme|S48||R2|", "SW01|Acme|S24||R1|", "", -3.25, 10, "") },
                read.Select(r => (r.Type, r.Counter, r.Sysname, r.Manufacturer, r.Model, r.Description, string.Join(",", r.Filters), r.X, r.Y, r.Location)));
        }
    }
}
