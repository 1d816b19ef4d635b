/*
 * Builds one numbered terminal row with a single box as a new, uniquely named block and inserts a
 * reference to it in model space. It uses the same locked transaction, free-name loop and row
 * arithmetic as the patch row, but reads only the first MText entry, whose text and Y give the
 * number and the row. Direction "F" puts the stub on the box's left, TERMNAME on the rear helper
 * and TYPE on the front; any other value mirrors all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;

namespace CreatePanel
{
    class FlippedSinglePole
    {
        /// <summary>
        /// Overwritten by every constructor call before it is read, so rows do not share a value
        /// through it.
        /// </summary>
        static int StartNumber = 0;
        /// <summary>
        /// tagInfo needs rows 0 to 6 in column 1 (name, type, width, height, depth, and full
        /// description at [6,1]); mtlist needs at least one entry, the terminal number.
        /// </summary>
        public FlippedSinglePole(string[,] tagInfo, List<MTextData> mtlist, Point3d _blkRefPosition, string Direction)
        {
            // Get the current document and database
            ZwSoft.ZwCAD.ApplicationServices.Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            string _NameOfPatch = tagInfo[0, 1];

            double _RackWidth = 14;
            // The lock covers the block table and model-space writes and outlives the transaction
            // nested inside it.
            using (ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {

                // Start a transaction
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {                    
                    string blkname = _NameOfPatch + "_" + "1";

                    ZwSoft.ZwCAD.DatabaseServices.BlockTable acBlkTbl;
                    ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord acCurBlk;
                    ZwSoft.ZwCAD.DatabaseServices.ObjectId blockId;
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as ZwSoft.ZwCAD.DatabaseServices.BlockTable;
                    string repeatNameAsString = "";
                    do
                    {
                        ZwSoft.ZwCAD.DatabaseServices.SymbolUtilityServices.ValidateSymbolName(blkname, false);
                        if (acBlkTbl.Has(blkname))
                        {
                            // Example: if T_1 exists but T_2 does not, the text after the last
                            // underscore parses as 1 and the name becomes T_2. The suffix is
                            // always one this loop wrote, so it always parses as a number.
                            int separator = blkname.LastIndexOf('_');
                            int BlockNumber = Convert.ToInt32(blkname.Substring(separator + 1));
                            BlockNumber++;
                            blkname = blkname.Substring(0, separator) + "_" + BlockNumber;
                            repeatNameAsString = blkname;
                        }
                        else
                        {
                            repeatNameAsString = blkname;
                        }
                    } while (acBlkTbl.Has(blkname));
                    // Create the new block
                    ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord acBlkTblRec = new ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord();
                    acBlkTblRec.Name = repeatNameAsString;

                    // The table was opened for read and must be upgraded to write before Add.
                    acBlkTbl.UpgradeOpen();
                    ZwSoft.ZwCAD.ApplicationServices.Application.UpdateScreen();
                    blockId = acBlkTbl.Add(acBlkTblRec);
                    acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

                    // The port number must parse as a short value. The row n (from 1) is where the
                    // number sits, 1 below the row top at y = 4 - 4n, as the creators place it.
                    int MultipleConnectorCount = 1 - (int)Math.Round((mtlist.ElementAt(0).Y + 1) / 4);
                    // Example: text "5" at Y -5 gives n = 1 - Round(-4/4) = 2 and StartNumber 3.
                    // The row top is then -4 and k = 2 + 3 - 1 = 4, drawn as 5. Text that is not a
                    // number or is outside the short range throws here, before Commit.
                    StartNumber = Convert.ToInt16(mtlist.ElementAt(0).Text) - MultipleConnectorCount;
                    DBObjectCollection acColl0 = new DBObjectCollection();
                    MultipleConnector(_NameOfPatch, _RackWidth, acColl0, 4 - (MultipleConnectorCount * 4), (MultipleConnectorCount + StartNumber -1), Direction);


                    // Add the new object to the block table record and the transaction
                    foreach (Entity acEnt in acColl0)
                    {
                        acBlkTblRec.AppendEntity(acEnt);
                        // Same value on every pass; lets the block be exploded back into its
                        // entities.
                        acBlkTblRec.Explodable = true;
                        acTrans.AddNewlyCreatedDBObject(acEnt, true);
                    }

                    // Open the Model space block table record for write
                    acCurBlk = acTrans.GetObject(acBlkTbl[ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord.ModelSpace], OpenMode.ForWrite) as ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord;


                    // Insert a block reference for the new block at the specified point
                    ZwSoft.ZwCAD.DatabaseServices.BlockReference acBlkRef = new ZwSoft.ZwCAD.DatabaseServices.BlockReference(_blkRefPosition, blockId);
                    // Add the block reference to the Model space block table record and the transaction
                    acCurBlk.AppendEntity(acBlkRef);
                    acBlkRef.BlockUnit = UnitsValue.Millimeters;
                    acTrans.AddNewlyCreatedDBObject(acBlkRef, true);

                    // Add an attribute definition
                    if (Direction.Equals("F"))
                    {
                        AttributeDefinition attDef1 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                        // TERMNAME goes to the rear helper at x -4.2, just right of the box edge
                        // at -5, and 2.8 below the row top.
                        AttributeAddRear attAdd1 = new AttributeAddRear(attDef1, 1.8, "TERMNAME", _NameOfPatch, "TermName", new Point3d(-4.2, (4 - (MultipleConnectorCount * 4)) - 2.8, 0), false, acBlkTblRec, acTrans, acBlkRef);

                        AttributeDefinition attDef3 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                        AttributeAdd attAdd3 = new AttributeAdd(attDef3, 1.8, "LOCATION", "", "TermName", new Point3d(0, ((4 - (MultipleConnectorCount * 4))) - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);

                        AttributeDefinition attDef2 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                        // TYPE goes to the front helper at x -8.7, left of the box, on the same
                        // side as the "F" stub.
                        AttributeAddFront attAdd2 = new AttributeAddFront(attDef2, 1.5, "TYPE", tagInfo[1, 1], "TermConn", new Point3d(-_RackWidth / 2 - 1.7, ((4 - (MultipleConnectorCount * 4))) - 4, 0), false, acBlkTblRec, acTrans, acBlkRef);
                    }
                    else
                    {
                        AttributeDefinition attDef1 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                        // Mirrored layout: TERMNAME on the front helper left of the box, TYPE on
                        // the rear helper at x -4.6, the side where this direction's stub is
                        // drawn.
                        AttributeAddFront attAdd1 = new AttributeAddFront(attDef1, 1.8, "TERMNAME", _NameOfPatch, "TermName", new Point3d(-_RackWidth / 2 - 1.7, (4 - (MultipleConnectorCount * 4)) - 2.8, 0), false, acBlkTblRec, acTrans, acBlkRef);

                        AttributeDefinition attDef3 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                        AttributeAdd attAdd3 = new AttributeAdd(attDef3, 1.8, "LOCATION", "", "TermName", new Point3d(0, ((4 - (MultipleConnectorCount * 4))) - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);

                        AttributeDefinition attDef2 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                        AttributeAddRear attAdd2 = new AttributeAddRear(attDef2, 1.5, "TYPE", tagInfo[1, 1], "TermConn", new Point3d(-4.6, ((4 - (MultipleConnectorCount * 4))) - 4, 0), false, acBlkTblRec, acTrans, acBlkRef);
                    }

                    AttributeDefinition attDef5 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                    AttributeAdd attAdd5 = new AttributeAdd(attDef5, 1.8, "TERMHEIGHT", tagInfo[3, 1], "TermName", new Point3d(0, ((4 - (MultipleConnectorCount * 4))) - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);

                    AttributeDefinition attDef6 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                    AttributeAdd attAdd6 = new AttributeAdd(attDef6, 1.8, "TERMWIDTH", tagInfo[2, 1], "TermName", new Point3d(0, ((4 - (MultipleConnectorCount * 4))) - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);

                    AttributeDefinition attDef7 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                    // FULL DESCRIPTION takes tagInfo[6,1]; it and TERMDEPTH below use the fixed
                    // point (-1, -1.8) rather than one offset by the row top.
                    AttributeAdd attAdd7 = new AttributeAdd(attDef7, 1.8, "FULL DESCRIPTION", tagInfo[6, 1], "TermName", new Point3d(-1, -1.8, 0), true, acBlkTblRec, acTrans, acBlkRef);

                    AttributeDefinition attDef8 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                    AttributeAdd attAdd8 = new AttributeAdd(attDef8, 1.8, "TERMDEPTH", tagInfo[4, 1], "TermName", new Point3d(-1, -1.8, 0), true, acBlkTblRec, acTrans, acBlkRef);


                    // Save the new object to the database 
                    acTrans.Commit();

                }
            }
        }
        /// <summary>
        /// Appends one box, one stub and one number to ents and returns the same collection;
        /// position is the row's top edge and k + 1 the number shown. With width 14 the box spans x
        /// -8 to -5, from 0.5 to 3.5 below position.
        /// </summary>
        private DBObjectCollection MultipleConnector(string NameOfPatch, double RackWidth, DBObjectCollection ents, double position, int k, string Direction)
        {
            Point3d[] FPDRow = new Point3d[]
            {
                    new Point3d((-RackWidth / 2) - 1, position - 0.5, 0),
                    new Point3d((-RackWidth / 2) + 3 - 1, position - 0.5, 0),
                    new Point3d((-RackWidth / 2) + 3 - 1, position - 3.5, 0),
                    new Point3d((-RackWidth / 2) - 1, position - 3.5, 0)

            };
            // Bound 3 for four corners; j wraps to 0 so the last line closes the box.
            int RectOriginalPointCount = FPDRow.GetUpperBound(0);
            for (int i = 0; i <= RectOriginalPointCount; i++)
            {
                int j = i == RectOriginalPointCount ? 0 : i + 1;
                Line LineToDraw1 = new Line(FPDRow[i], FPDRow[j]);
                LineToDraw1.Layer = "TermBorder";
                ents.Add(LineToDraw1);
            }
            // "F" draws the stub off the box's left edge, x -8 to -10. Any other value draws it
            // off the right edge, from 7 - 1 - 11 = -5 to -3.
            if (Direction == "F")
            {
                Line LineToDraw2 = new Line(new Point3d((-RackWidth / 2) - 1, position - 2, 0), new Point3d((-RackWidth / 2) - 3, position - 2, 0));
                LineToDraw2.Layer = "TermBorder";
                ents.Add(LineToDraw2);
            }
            else
            {
                Line LineToDraw2 = new Line(new Point3d((RackWidth / 2) - 1 - 11, position - 2, 0), new Point3d((RackWidth / 2) + 1 - 11, position - 2, 0));
                LineToDraw2.Layer = "TermBorder";
                ents.Add(LineToDraw2);
            }



            // The number shifts with its digit count: k below 9 is placed at x -7, below 99 at
            // -7.5, and larger values at -7.9 with height 1.4 and the MText width code \W0.9; to
            // fit the box. For k 4, "5" is placed at -7.
            if (k < 9)
            {
                MText num1Text = new MText();
                num1Text.Location = new Point3d((-RackWidth / 2) + 1 - 1, position - 1, 0);
                num1Text.TextHeight = 1.5;
                num1Text.Layer = "TermNumber";
                num1Text.Contents = (k + 1).ToString();
                ents.Add(num1Text);
            }
            else if (k < 99)
            {
                MText num1Text = new MText();
                num1Text.Location = new Point3d((-RackWidth / 2) + 0.5 - 1, position - 1, 0);
                num1Text.TextHeight = 1.5;
                num1Text.Layer = "TermNumber";
                num1Text.Contents = (k + 1).ToString();
                ents.Add(num1Text);
            }
            else
            {
                MText num1Text = new MText();
                num1Text.Location = new Point3d((-RackWidth / 2) + 0.1 - 1, position - 1, 0);
                num1Text.TextHeight = 1.4;
                num1Text.Layer = "TermNumber";
                num1Text.Contents = "\\W0.9;" + (k + 1).ToString();
                ents.Add(num1Text);
            }
            // The constructor ignores this return value and reads the collection it passed in.
            return ents;
        }
    }
}
