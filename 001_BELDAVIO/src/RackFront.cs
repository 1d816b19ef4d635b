using ChangeFilters;
using DrawFree;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace BELDAVIO
{
    /// <summary>
    /// The front view of a rack, the sibling of RackSide: a new block "rack_N" inserted at X, Y
    /// (the centre of its top edge), RackWidth wide and NumberOfUnits units high, with a tick and a
    /// number per unit, "FRONT VIEW" under it and the RACKNAME, RACKVIEW, SIZE and DEPTH
    /// attributes.
    /// </summary>
    class RackFront
    {
        public RackFront(double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, double DepthOfRack, bool? inches, string tempInches, double X, double Y)
        {
            Draw("FRONT", NumberOfUnits, NameOfRack, UnitSize, RackWidth, inches, tempInches, X, Y);
        }

        internal static void Draw(string view, double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, bool? inches, string tempInches, double X, double Y)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            double RackHeight = NumberOfUnits * UnitSize;

            using (doc.LockDocument())
            using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                string name = NamesAndSymbols.RemoveSpecialCharacters(NameOfRack);
                int n = 1;
                while (acBlkTbl.Has(name + "_" + n)) n++;
                SymbolUtilityServices.ValidateSymbolName(name + "_" + n, false);
                BlockTableRecord acBlkTblRec = new BlockTableRecord();
                acBlkTblRec.Name = name + "_" + n;
                acBlkTbl.UpgradeOpen();
                ObjectId blkRecId = acBlkTbl.Add(acBlkTblRec);
                acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

                DBObjectCollection ents = new DBObjectCollection();
                Point3d[] outline = { new Point3d(-RackWidth / 2, -RackHeight, 0), new Point3d(RackWidth / 2, -RackHeight, 0), new Point3d(RackWidth / 2, 0, 0), new Point3d(-RackWidth / 2, 0, 0) };
                for (int i = 0; i < outline.Length; i++)
                {
                    ents.Add(new Line(outline[i], outline[(i + 1) % outline.Length]) { LineWeight = LineWeight.LineWeight030, Layer = "RackBorder" });
                }
                ents.Add(new MText { Location = new Point3d(-5, -RackHeight - 1, 0), TextHeight = 1.8, Layer = "RackProperties", Contents = view + " VIEW" });
                // A tick at every unit's edge, and the units numbered from NumberOfUnits at the top
                // down to 1, each number inside its unit.
                for (int i = (int)NumberOfUnits; i >= 0; i--)
                {
                    ents.Add(new Line(new Point3d(-RackWidth / 2, -i * UnitSize, 0), new Point3d(-RackWidth / 2 - 2, -i * UnitSize, 0)) { Layer = "RackLines" });
                }
                for (int i = 0; i < (int)NumberOfUnits; i++)
                {
                    AttributeDefinition number = new AttributeDefinition();
                    number.Tag = "Units";
                    number.Layer = "RackUnits";
                    number.TextString = (NumberOfUnits - i).ToString();
                    number.Height = 2;
                    number.HorizontalMode = TextHorizontalMode.TextRight;
                    number.AlignmentPoint = new Point3d(-RackWidth / 2 - 2, -i * UnitSize - 3.2, 0);
                    number.Constant = true;
                    number.Verifiable = true;
                    ents.Add(number);
                }
                foreach (Entity ent in ents)
                {
                    acBlkTblRec.AppendEntity(ent);
                    acBlkTblRec.Explodable = true;
                    acTrans.AddNewlyCreatedDBObject(ent, true);
                }

                BlockTableRecord ms = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                BlockReference acBlkRef = new BlockReference(new Point3d(X, Y, 0), blkRecId);
                ms.AppendEntity(acBlkRef);
                acBlkRef.BlockUnit = UnitsValue.Inches;
                acTrans.AddNewlyCreatedDBObject(acBlkRef, true);

                new AttributeAdd(new AttributeDefinition(), 3.5, "RACKNAME", NameOfRack, "RackName", new Point3d(0, 3, 0), false, acBlkTblRec, acTrans, acBlkRef);
                new AttributeAdd(new AttributeDefinition(), 2, "RACKVIEW", view, "RackProperties", new Point3d(0, -RackHeight - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);
                new AttributeAdd(new AttributeDefinition(), 2, "SIZE", NumberOfUnits.ToString(), "RackProperties", new Point3d(0, -RackHeight - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);
                new AttributeAdd(new AttributeDefinition(), 2, "DEPTH", inches == true ? tempInches + "\"" : tempInches, "RackProperties", new Point3d(0, -RackHeight - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);
                acTrans.Commit();
            }
        }
    }

    /// <summary>The rear view of a rack, drawn as RackFront draws the front one.</summary>
    class RackRear
    {
        public RackRear(double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, double DepthOfRack, bool? inches, string tempInches, double X, double Y)
        {
            RackFront.Draw("REAR", NumberOfUnits, NameOfRack, UnitSize, RackWidth, inches, tempInches, X, Y);
        }
    }
}
