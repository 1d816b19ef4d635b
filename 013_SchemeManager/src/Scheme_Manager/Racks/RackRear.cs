using DatabaseServices = ZwSoft.ZwCAD.DatabaseServices;
using Geometry = ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using Scheme_Manager.BELDAVIOLight.Additional;

namespace Scheme_Manager.Racks
{
    /// <summary>
    /// Draws a rear view as a new block definition and inserts one reference at the given point
    /// with RACKNAME, RACKVIEW, SIZE and DEPTH attributes, as RackFront does for the front.
    /// </summary>
    class RackRear
    {
        public RackRear(double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, double DepthOfRack, bool inches, string tempInches, Geometry.Point3d locationPoint)
        {
            RackView.Draw("REAR", NumberOfUnits, NameOfRack, UnitSize, RackWidth, inches, tempInches, locationPoint);
        }
    }

    /// <summary>
    /// Draws a side view, RackWidth being the rack's depth, as RackFront does for the front.
    /// </summary>
    class RackSide
    {
        public RackSide(double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, double DepthOfRack, bool inches, string tempInches, Geometry.Point3d locationPoint)
        {
            RackView.Draw("SIDE", NumberOfUnits, NameOfRack, UnitSize, RackWidth, inches, tempInches, locationPoint);
        }
    }

    static class RackView
    {
        /// <summary>
        /// One view of a rack: its outline, a tick at each unit and the unit numbers from the top
        /// down, the "VIEW" caption, then the reference with its attributes.
        /// </summary>
        public static void Draw(string view, double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, bool inches, string tempInches, Geometry.Point3d locationPoint)
        {
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                double RackHeight = NumberOfUnits * UnitSize;
                DatabaseServices.Database db = Application.DocumentManager.MdiActiveDocument.Database;
                using (DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    DatabaseServices.BlockTable bt = (DatabaseServices.BlockTable)acTrans.GetObject(db.BlockTableId, DatabaseServices.OpenMode.ForWrite);
                    DatabaseServices.BlockTableRecord block = new DatabaseServices.BlockTableRecord();
                    block.Name = NamesAndSymbols.RemoveSpecialCharacters(NamesAndSymbols.GetBlockNameForInserting(bt, NamesAndSymbols.RemoveSpecialCharacters(NameOfRack) + "_1"));
                    DatabaseServices.ObjectId blkRecId = bt.Add(block);
                    acTrans.AddNewlyCreatedDBObject(block, true);

                    DatabaseServices.DBObjectCollection ents = new DatabaseServices.DBObjectCollection();
                    Geometry.Point3d[] pts = { new Geometry.Point3d(-RackWidth / 2, -RackHeight, 0), new Geometry.Point3d(RackWidth / 2, -RackHeight, 0), new Geometry.Point3d(RackWidth / 2, 0, 0), new Geometry.Point3d(-RackWidth / 2, 0, 0) };
                    for (int i = 0; i < pts.Length; i++)
                    {
                        DatabaseServices.Line l = new DatabaseServices.Line(pts[i], pts[(i + 1) % pts.Length]);
                        l.LineWeight = DatabaseServices.LineWeight.LineWeight030;
                        l.Layer = "RackBorder";
                        ents.Add(l);
                    }
                    DatabaseServices.MText mt = new DatabaseServices.MText();
                    mt.Location = new Geometry.Point3d(-5, -RackHeight - 1, 0);
                    mt.TextHeight = 1.8;
                    mt.Layer = "RackProperties";
                    mt.Contents = view + " VIEW";
                    ents.Add(mt);
                    for (int l = (int)NumberOfUnits; l >= 0; l--)
                    {
                        DatabaseServices.Line tick = new DatabaseServices.Line(new Geometry.Point3d(-RackWidth / 2, -l * 4.4, 0), new Geometry.Point3d(-RackWidth / 2 - 2, -l * 4.4, 0));
                        tick.Layer = "RackLines";
                        ents.Add(tick);
                    }
                    for (int i = 0; i < (int)NumberOfUnits; i++)
                    {
                        DatabaseServices.AttributeDefinition attText = new DatabaseServices.AttributeDefinition();
                        attText.Tag = "Units";
                        attText.Layer = "RackUnits";
                        attText.TextString = (NumberOfUnits - i).ToString();
                        attText.Height = 2;
                        attText.HorizontalMode = DatabaseServices.TextHorizontalMode.TextRight;
                        attText.AlignmentPoint = new Geometry.Point3d(-RackWidth / 2 - 2, -i * 4.4 - 3.2, 0);
                        attText.Constant = true;
                        attText.Verifiable = true;
                        ents.Add(attText);
                    }
                    foreach (DatabaseServices.Entity ent in ents)
                    {
                        block.AppendEntity(ent);
                        acTrans.AddNewlyCreatedDBObject(ent, true);
                    }

                    DatabaseServices.BlockTableRecord space = (DatabaseServices.BlockTableRecord)acTrans.GetObject(bt[DatabaseServices.BlockTableRecord.ModelSpace], DatabaseServices.OpenMode.ForWrite);
                    DatabaseServices.BlockReference reference = new DatabaseServices.BlockReference(locationPoint, blkRecId);
                    space.AppendEntity(reference);
                    reference.BlockUnit = DatabaseServices.UnitsValue.Millimeters;
                    acTrans.AddNewlyCreatedDBObject(reference, true);

                    new AttributeAdd(new DatabaseServices.AttributeDefinition(), 3.5, "RACKNAME", NameOfRack, "RackName", new Geometry.Point3d(0, 3, 0), false, block, acTrans, reference);
                    new AttributeAdd(new DatabaseServices.AttributeDefinition(), 2, "RACKVIEW", view, "RackProperties", new Geometry.Point3d(0, -RackHeight - 2, 0), true, block, acTrans, reference);
                    new AttributeAdd(new DatabaseServices.AttributeDefinition(), 2, "SIZE", NumberOfUnits.ToString(), "RackProperties", new Geometry.Point3d(0, -RackHeight - 2, 0), true, block, acTrans, reference);
                    new AttributeAdd(new DatabaseServices.AttributeDefinition(), 2, "DEPTH", inches ? tempInches + "\"" : tempInches, "RackProperties", new Geometry.Point3d(0, -RackHeight - 2, 0), true, block, acTrans, reference);
                    acTrans.Commit();
                }
            }
        }
    }
}
