/*
 * Builds a side-view drawing of a rack as a new block definition in the active ZwCAD drawing and
 * inserts one reference to it in model space at (X, Y). The constructor does all the work under a
 * document lock and in one transaction. It picks a free block name, then fills a shared collection
 * with the outline, the unit tick lines and the unit numbers from the three private helpers. It
 * appends those entities to the block, inserts the reference and attaches name, view, size and
 * depth attributes through AttributeAdd. Nothing is saved until the final commit.
 */
using ChangeFilters;
using DrawFree;
using DrawRack;
using System;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace BELDAVIO
{
    class RackSide
    {
        /// <summary>
        /// The outline height is NumberOfUnits times UnitSize, so 42 units of 4.4 give 184.8. The
        /// tick lines and numbers are always spaced by a fixed 4.4, whatever UnitSize is.
        /// </summary>
        public RackSide(double NumberOfUnits,string NameOfRack,double UnitSize,double RackWidth, double DepthOfRack, bool? inches, string tempInches, double X,double Y)
        {
            //Get current document
            using (DocumentLock mkPal = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                double RackHeight = (NumberOfUnits*UnitSize);
                string NameOfBlock = NameOfRack+"_1";
                String str;
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // With no active document, nothing is drawn and the constructor simply returns.
                if (doc == null) return;

                Database acCurDb = doc.Database;
                Editor ed = doc.Editor;

                //Start a transaction
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read
                    BlockTable acBlkTbl;
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                 OpenMode.ForRead) as BlockTable;
                    str = "";
                    // Each pass strips special characters and validates the name, which throws on
                    // an invalid symbol name. If the name is taken, the number after the last
                    // underscore is incremented and joined to the first segment only. For example,
                    // RACK_1 becomes RACK_2, and A_B_1 becomes A_2. A last segment that is not an
                    // integer makes Convert.ToInt32 throw.
                    do
                    {
                        NameOfBlock = NamesAndSymbols.RemoveSpecialCharacters(NameOfBlock);

                        SymbolUtilityServices.ValidateSymbolName(NameOfBlock, false);

                        if (acBlkTbl.Has(NameOfBlock))
                        {
                            string[] Arr = NameOfBlock.Split(new string[] { "_" }, System.StringSplitOptions.None);
                            int x = Convert.ToInt32(Arr[Arr.Length - 1]);
                            x++;
                            NameOfBlock = Arr[0]+"_" + x.ToString();
                            str =NameOfBlock ;

                        }
                        else
                            str = NameOfBlock;
                    } while (acBlkTbl.Has(NameOfBlock)== true);


                    // Create a Block Table Record
                    BlockTableRecord acBlkTblRec;                   
                    acBlkTblRec = new BlockTableRecord();
                    acBlkTblRec.Name = str;
                    // The block table was opened for read, so it must be upgraded before Add can
                    // write the new record.
                    acBlkTbl.UpgradeOpen();
                    Application.UpdateScreen();
                    ObjectId blkRecId = acBlkTbl.Add(acBlkTblRec);
                    // Registering the new record with the transaction makes the commit save it and
                    // an abort discard it.
                    acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

                    DBObjectCollection ents = new DBObjectCollection();


                    // The helpers append to the same collection in this order and return it, so
                    // their results need not be captured.
                    RearSide(NameOfRack, RackHeight, RackWidth, ents);
                    Lines_Square_Ins(ents, NumberOfUnits, RackWidth);
                    Numbers(ents, NumberOfUnits, RackWidth);

                    foreach (Entity ent in ents)
                    {
                        acBlkTblRec.AppendEntity(ent);

                        acBlkTblRec.Explodable = true;
                        acTrans.AddNewlyCreatedDBObject(ent, true);
                    }
                    Point3d insPt = new Point3d(X, Y, 0);

                    BlockTableRecord blckTbleRec;
                    blckTbleRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                    OpenMode.ForWrite);
                    BlockReference acBlkRef = new BlockReference(insPt, blkRecId);
                    blckTbleRec.AppendEntity(acBlkRef);

                    // The inserted reference is tagged with inch units regardless of the inches
                    // flag.
                    acBlkRef.BlockUnit = UnitsValue.Inches;
                    acTrans.AddNewlyCreatedDBObject(acBlkRef, true);

                    AttributeDefinition attdef2 = new AttributeDefinition();
                    // The rack name goes 3 above the top edge at y = 0. The three property
                    // attributes all share one point 2 below the bottom edge.
                    AttributeAdd att2 = new AttributeAdd(attdef2, 3.5, "RACKNAME", NameOfRack, "RackName", new Point3d(0, 3, 0),
                                               false, acBlkTblRec, acTrans, acBlkRef);
                    AttributeDefinition attdef3 = new AttributeDefinition();
                    AttributeAdd att3 = new AttributeAdd(attdef3, 2, "RACKVIEW", "SIDE", "RackProperties", new Point3d(0, -RackHeight - 2, 0),
                                               true, acBlkTblRec, acTrans, acBlkRef);
                    AttributeDefinition attdef4 = new AttributeDefinition();
                    AttributeAdd att4 = new AttributeAdd(attdef4, 2, "SIZE", NumberOfUnits.ToString(), "RackProperties", new Point3d(0, -RackHeight - 2, 0),
                                               true, acBlkTblRec, acTrans, acBlkRef);
                    AttributeDefinition attdef5 = new AttributeDefinition();
                    // Only inches == true appends a double-quote mark, so "24" becomes 24". Both
                    // false and null store tempInches unchanged.
                    if (inches == true)
                    {
                        AttributeAdd attdef6 = new AttributeAdd(attdef5, 2, "DEPTH", tempInches + "\"", "RackProperties", new Point3d(0, -RackHeight - 2, 0),
                                              true, acBlkTblRec, acTrans, acBlkRef);
                    }
                    else
                    {
                        AttributeAdd attdef6 = new AttributeAdd(attdef5, 2, "DEPTH", tempInches, "RackProperties", new Point3d(0, -RackHeight - 2, 0),
                                             true, acBlkTblRec, acTrans, acBlkRef);
                    }

                    // Save the new objects to the database
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Draws a closed rectangle centred horizontally on the block origin, with its top at y = 0
        /// and its bottom at -RackHeight. A "SIDE VIEW" label goes just below it at x = -5.
        /// </summary>
        private DBObjectCollection RearSide(string NameOfRack,double RackHeight, double RackWidth, DBObjectCollection ents)
        {

            var rearPoints = new[]
           {
                new Point3d(-RackWidth/2,-RackHeight, 0),
                new Point3d(+RackWidth/2,-RackHeight, 0),
                new Point3d(+RackWidth/2,0, 0),
                new Point3d(-RackWidth/2,0, 0)
            };
            var last = rearPoints.GetUpperBound(0);
            for (int i = 0; i <= last; i++)
            {
                // Wrapping the last index back to 0 adds the fourth edge that closes the
                // rectangle.
                int j = (i == last) ? 0 : i + 1;

                var line2 = new Line(rearPoints[i], rearPoints[j]);
                line2.LineWeight = LineWeight.LineWeight030;
                line2.Layer = "RackBorder";
                ents.Add(line2);

            }
            MText textObj2 = new MText();
            textObj2.Location = new Point3d(-5, -RackHeight - 1, 0);
            textObj2.TextHeight = 1.8;
            textObj2.Layer = "RackProperties";
            textObj2.Contents = "SIDE VIEW";
            ents.Add(textObj2);

            return ents;
        }

        /// <summary>
        /// Draws short ticks from the left edge to 2 further left at y = -i*4.4, running from the
        /// bottom up. The loop includes 0, so n units give n+1 ticks. For example, 2 units give
        /// ticks at -8.8, -4.4 and 0. A fractional count is truncated by the cast.
        /// </summary>
        private DBObjectCollection Lines_Square_Ins(DBObjectCollection ents, double NumberOfUnits, double RackWidth)

        {
            for (int i = (int)NumberOfUnits; i >= 0; i--)
            {
                var points = new[]
                {
                    new Point3d(-RackWidth/2,-i*4.4, 0),
                    new Point3d(-RackWidth/2-2, -i*4.4, 0)
                };
                var lines = new Line(points[0], points[1]);
                lines.Layer = "RackLines";
                ents.Add(lines);
            }

            return ents;
        }

        private DBObjectCollection Numbers(DBObjectCollection ents, double NumberOfUnits, double RackWidth)
        {
            // Numbers run from the top down: i = 0 shows NumberOfUnits and the last pass shows 1.
            for (int i = 0; i < (int)NumberOfUnits; i++)
            {

                AttributeDefinition acAtt2 = new AttributeDefinition();

                acAtt2.Tag = "Units";
                acAtt2.Layer = "RackUnits";
                acAtt2.TextString = (NumberOfUnits - i).ToString();
                acAtt2.Height = 2;
                // Right-aligned 2 left of the edge and 3.2 below each upper tick, so each number
                // sits inside its unit slot. With 42 units, the label 42 sits at y = -3.2 and the
                // label 1 at y = -183.6.
                Point3d position2 = new Point3d(-RackWidth / 2 - 2, -i * 4.4 - 3.2, 0);
                acAtt2.HorizontalMode = TextHorizontalMode.TextRight;
                acAtt2.AlignmentPoint = position2;
                // As constant definitions, these numbers are fixed in the block and are not asked
                // for or edited per reference.
                acAtt2.Constant = true;
                acAtt2.Verifiable = true;
                ents.Add(acAtt2);
            }
            return ents;
        }


    }
}
