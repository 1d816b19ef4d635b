/*
 * Builds one numbered patch row as a new, uniquely named block and inserts a reference to it in
 * model space, all inside one locked-document transaction. The constructor finds a free block name
 * and works out the row and port number from the first MText entry. MultipleConnector then fills a
 * collection with the row's lines and texts, which are moved into the block before the reference
 * is placed at the given point and given its attributes. Direction "F" or any other value picks
 * the front or rear helper for the TYPE attribute, and "F" or "R" sets the order of the two end
 * labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;

namespace CreatePanel
{
    class FlippedPatch
    {
        /// <summary>
        /// Shared by every instance, but each constructor call overwrites it before reading it, so
        /// nothing carries over from one row to the next.
        /// </summary>
        static int StartNumber = 0;
        /// <summary>
        /// tagInfo needs rows 0 to 6 with values in column 1 ([0,1] name, [1,1] type, [2,1] width,
        /// [3,1] height, [4,1] depth, [6,1] quantity). mtlist needs at least three entries: the
        /// port number, then the two end labels.
        /// </summary>
        public FlippedPatch(string[,] tagInfo, List<MTextData> mtlist, Point3d _blkRefPosition, string Direction)
        {
            // Get the current document and database
            ZwSoft.ZwCAD.ApplicationServices.Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            string _NameOfPatch = tagInfo[0, 1];

            // Fixed row width; every x coordinate below is measured from plus or minus 7, half of
            // it.
            double _RackWidth = 14;
            // The lock is needed because the block table and model space are written; it is
            // released only after the inner transaction is disposed.
            using (ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // Start a transaction
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // First candidate name; the loop below raises the numeric suffix until the
                    // block table has no block by that name.
                    string blkname = _NameOfPatch + "_" + "1";

                    ZwSoft.ZwCAD.DatabaseServices.BlockTable acBlkTbl;
                    ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord acCurBlk;
                    ZwSoft.ZwCAD.DatabaseServices.ObjectId blockId;
                    // Open the Block table for read
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as ZwSoft.ZwCAD.DatabaseServices.BlockTable;
                    string repeatNameAsString = "";
                    do
                    {
                        // Each candidate is checked as a symbol name before the lookup, so a patch
                        // name that cannot form a valid block name throws here.
                        ZwSoft.ZwCAD.DatabaseServices.SymbolUtilityServices.ValidateSymbolName(blkname, false);
                        if (acBlkTbl.Has(blkname))
                        {
                            // The last underscore is used so a patch name containing underscores
                            // keeps them; with P_A_1 and P_A_2 taken, P_A_1 becomes P_A_2 and then
                            // P_A_3, which ends the loop.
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
                    // Registering the new record ties it to the transaction, so it is saved only
                    // on Commit.
                    acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

                    // The first mtlist entry is the port number, drawn 1 below its row's top; the
                    // row n (from 1) is taken from there, and StartNumber is how far the port
                    // number is ahead of it. Convert.ToInt16 throws on text that is not a number.
                    int MultipleConnectorCount = 1 - (int)Math.Round((mtlist.ElementAt(0).Y + 1) / 4);
                    // Example: a first entry "12" at Y -9 gives n = 1 - Round(-8/4) = 3 and
                    // StartNumber 9. The row top is then 4 - 12 = -8 and k = 3 + 9 - 1 = 11, which
                    // MultipleConnector draws as 12. Entries 1 and 2 are passed as _A and _B.
                    StartNumber = Convert.ToInt16(mtlist.ElementAt(0).Text) - MultipleConnectorCount;
                    DBObjectCollection acColl0 = new DBObjectCollection();
                    // The row's top edge is at y = 4 - 4n, as the creators place row n, so row 1
                    // sits at y 0 and row 3 at y -8. The number drawn is n + StartNumber, the port
                    // number itself.
                    MultipleConnector(_NameOfPatch, _RackWidth, acColl0, 4 - (MultipleConnectorCount * 4), (MultipleConnectorCount + StartNumber -1), Direction, mtlist.ElementAt(1).Text, mtlist.ElementAt(2).Text);


                    // Add the new object to the block table record and the transaction
                    foreach (Entity acEnt in acColl0)
                    {
                        acBlkTblRec.AppendEntity(acEnt);
                        // Setting it on each pass gives the same result as setting it once; it
                        // allows the block to be exploded back into these entities.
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

                    AttributeDefinition attDef1 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                    // Each AttributeAdd call passes a fresh definition, text height, tag, value, a
                    // name string, a point on the same axes as the row geometry, a flag, and the
                    // block record, transaction and reference. PATCHNAME sits 1.8 below the row
                    // top.
                    AttributeAdd attAdd1 = new AttributeAdd(attDef1, 1.8, "PATCHNAME", _NameOfPatch, "PatchName", new Point3d(-1, (4 - (MultipleConnectorCount * 4)) - 1.8, 0), false, acBlkTblRec, acTrans, acBlkRef);

                    AttributeDefinition attDef3 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                    // LOCATION starts empty; it and the other attributes passed true share the
                    // point 2 below the row top.
                    AttributeAdd attAdd3 = new AttributeAdd(attDef3, 1.8, "LOCATION", "", "PatchName", new Point3d(0, ((4 - (MultipleConnectorCount * 4))) - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);

                    AttributeDefinition attDef4 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                    AttributeAdd attAdd4 = new AttributeAdd(attDef4, 1.8, "QUANTITY", tagInfo[6, 1], "PatchName", new Point3d(0, ((4 - (MultipleConnectorCount * 4))) - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);
                    // Any direction other than exactly "F" takes the rear branch, while
                    // MultipleConnector draws end labels only for "F" and "R".
                    if (Direction.Equals("F"))
                    {
                        AttributeDefinition attDef2 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                        // Front TYPE sits at x -8.7, just left of the left box edge at -8, and 4
                        // below the row top, half a unit under the box bottom.
                        AttributeAddFront attAdd2 = new AttributeAddFront(attDef2, 1.5, "TYPE", tagInfo[1, 1], "PatchConn", new Point3d(-_RackWidth / 2 - 1.7, ((4 - (MultipleConnectorCount * 4))) - 4, 0), false, acBlkTblRec, acTrans, acBlkRef);
                    }
                    else
                    {
                        AttributeDefinition attDef2 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                        // Rear TYPE sits at x 7 + 0.2 - 0.8 = 6.4, just right of the right box
                        // edge at 6.
                        AttributeAddRear attAdd2 = new AttributeAddRear(attDef2, 1.5, "TYPE", tagInfo[1, 1], "PatchConn", new Point3d((_RackWidth / 2) + 0.2 - 0.8, ((4 - (MultipleConnectorCount * 4))) - 4, 0), false, acBlkTblRec, acTrans, acBlkRef);
                    }

                    AttributeDefinition attDef5 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                    AttributeAdd attAdd5 = new AttributeAdd(attDef5, 1.8, "PATCHHEIGHT", tagInfo[3, 1], "PatchName", new Point3d(0, ((4 - (MultipleConnectorCount * 4))) - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);

                    AttributeDefinition attDef6 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                    AttributeAdd attAdd6 = new AttributeAdd(attDef6, 1.8, "PATCHWIDTH", tagInfo[2, 1], "PatchName", new Point3d(0, ((4 - (MultipleConnectorCount * 4))) - 2, 0), true, acBlkTblRec, acTrans, acBlkRef);

                    AttributeDefinition attDef7 = new ZwSoft.ZwCAD.DatabaseServices.AttributeDefinition();
                    // PATCHDEPTH uses the fixed point (-1, -1.8) instead of a row-relative one, so
                    // it coincides with PATCHNAME only for row 1.
                    AttributeAdd attAdd7 = new AttributeAdd(attDef7, 1.8, "PATCHDEPTH", tagInfo[4, 1], "PatchName", new Point3d(-1, -1.8, 0), true, acBlkTblRec, acTrans, acBlkRef);

                    // Save the new object to the database 
                    acTrans.Commit();

                }
            }
        }
        /// <summary>
        /// Appends the row's lines and MText to ents and returns the same collection; position is
        /// the row's top edge and k + 1 is the number shown. With width 14 the left box spans x -8
        /// to -5 and the right box x 3 to 6, each from 0.5 to 3.5 below position.
        /// </summary>
        private DBObjectCollection MultipleConnector(string NameOfPatch, double RackWidth, DBObjectCollection ents, double position, int k, string Direction, string _A, string _B)
        {
            Point3d[] FPDRow = new Point3d[]
            {
                    new Point3d((-RackWidth / 2) - 1, position - 0.5, 0),
                    new Point3d((-RackWidth / 2) + 3 - 1, position - 0.5, 0),
                    new Point3d((-RackWidth / 2) + 3 - 1, position - 3.5, 0),
                    new Point3d((-RackWidth / 2) - 1, position - 3.5, 0)

            };
            // GetUpperBound gives 3 for the four corners; j wraps from 3 back to 0 so the fourth
            // line closes the rectangle.
            int RectOriginalPointCount = FPDRow.GetUpperBound(0);
            for (int i = 0; i <= RectOriginalPointCount; i++)
            {
                int j = i == RectOriginalPointCount ? 0 : i + 1;
                Line LineToDraw1 = new Line(FPDRow[i], FPDRow[j]);
                LineToDraw1.Layer = "PatchBorder";
                ents.Add(LineToDraw1);
            }
            Point3d[] FPDRow2 = new Point3d[]
            {
                    new Point3d((RackWidth / 2) - 3 - 1, position - .5, 0),
                    new Point3d((RackWidth / 2) - 1, position - .5, 0),
                    new Point3d((RackWidth / 2) - 1, (position - 3.5), 0),
                    new Point3d((RackWidth / 2) - 3 - 1, position - 3.5, 0)
            };
            // FPDRow has the same four points as FPDRow2, so this bound also gives four edges.
            int RectOriginalPointCount2 = FPDRow.GetUpperBound(0);
            for (int i = 0; i <= RectOriginalPointCount2; i++)
            {
                int j = i == RectOriginalPointCount2 ? 0 : i + 1;
                Line LineToDraw1 = new Line(FPDRow2[i], FPDRow2[j]);
                LineToDraw1.Layer = "PatchBorder";
                ents.Add(LineToDraw1);
            }
            // Joins the inner edges of the two boxes, x 3 to -5, at their mid-height 2 below
            // position.
            Line LineToDraw2 = new Line(new Point3d((RackWidth / 2) - 3 - 1, position - 2, 0), new Point3d((-RackWidth / 2) + 3 - 1, position - 2, 0));
            LineToDraw2.Layer = "PatchBorder";
            ents.Add(LineToDraw2);

            // Stub leaving the left box outward, x -8 to -10; the next line mirrors it on the
            // right, x 6 to 8.
            Line LineToDraw3 = new Line(new Point3d((-RackWidth / 2) - 1, position - 2, 0), new Point3d((-RackWidth / 2) - 3, position - 2, 0));
            LineToDraw3.Layer = "PatchBorder";
            ents.Add(LineToDraw3);

            Line LineToDraw4 = new Line(new Point3d((RackWidth / 2) - 1, position - 2, 0), new Point3d((RackWidth / 2) + 1, position - 2, 0));
            LineToDraw4.Layer = "PatchBorder";
            ents.Add(LineToDraw4);

            // The left number shifts with its digit count: k below 9 is drawn at x -7, below 99 at
            // -7.5, and anything larger at -7.9 with height 1.4 and the MText width code \W0.9; so
            // it fits the 3-unit box. For k 11 the text "12" goes at -7.5.
            if (k < 9)
            {
                MText num1Text = new MText();
                num1Text.Location = new Point3d((-RackWidth / 2) + 1 - 1, position - 1, 0);
                num1Text.TextHeight = 1.5;
                num1Text.Layer = "PatchNumber";
                num1Text.Contents = (k + 1).ToString();
                ents.Add(num1Text);
            }
            else if (k < 99)
            {
                MText num1Text = new MText();
                num1Text.Location = new Point3d((-RackWidth / 2) + 0.5 - 1, position - 1, 0);
                num1Text.TextHeight = 1.5;
                num1Text.Layer = "PatchNumber";
                num1Text.Contents = (k + 1).ToString();
                ents.Add(num1Text);
            }
            else
            {
                MText num1Text = new MText();
                num1Text.Location = new Point3d((-RackWidth / 2) + 0.1 - 1, position - 1, 0);
                num1Text.TextHeight = 1.4;
                num1Text.Layer = "PatchNumber";
                num1Text.Contents = "\\W0.9;" + (k + 1).ToString();
                ents.Add(num1Text);
            }



            // The right number mirrors this at x 4.1, 3.6 and 3.1 inside the right box, which
            // starts at 3.
            if (k < 9)
            {
                MText num2Text = new MText();
                num2Text.Location = new Point3d((RackWidth / 2) - 1.9 - 1, position - 1, 0);
                num2Text.TextHeight = 1.5;
                num2Text.Layer = "PatchNumber";
                num2Text.Contents = (k + 1).ToString();
                ents.Add(num2Text);
            }
            else if (k < 99)
            {
                MText num2Text = new MText();
                num2Text.Location = new Point3d((RackWidth / 2) - 2.4 - 1, position - 1, 0);
                num2Text.TextHeight = 1.5;
                num2Text.Layer = "PatchNumber";
                num2Text.Contents = (k + 1).ToString();
                ents.Add(num2Text);
            }
            else
            {
                MText num2Text = new MText();
                num2Text.Location = new Point3d((RackWidth / 2) - 2.9 - 1, position - 1, 0);
                num2Text.TextHeight = 1.4;
                num2Text.Layer = "PatchNumber";
                num2Text.Contents = "\\W0.9;" + (k + 1).ToString();
                ents.Add(num2Text);
            }
            // "F" puts _A at the left end (x -4.5) and _B at the right (x 2), 2.2 below position;
            // "R" swaps them, and any other direction draws no labels.
            if (Direction.Equals("F"))
            {
                MText aText = new MText();
                aText.Location = new Point3d((-RackWidth / 2) + 3.5 - 1, position - 2.2, 0);
                aText.TextHeight = 1;
                aText.Layer = "PatchDirection";
                aText.Contents = _A;
                ents.Add(aText);
                MText bText = new MText();
                bText.Location = new Point3d((RackWidth / 2) - 4 - 1, position - 2.2, 0);
                bText.TextHeight = 1;
                bText.Layer = "PatchDirection";
                bText.Contents = _B;
                ents.Add(bText);
            }
            else if (Direction.Equals("R"))
            {
                MText aText = new MText();
                aText.Location = new Point3d((-RackWidth / 2) + 3.5 - 1, position - 2.2, 0);
                aText.TextHeight = 1;
                aText.Layer = "PatchDirection";
                aText.Contents = _B;
                ents.Add(aText);
                MText bText = new MText();
                bText.Location = new Point3d((RackWidth / 2) - 4 - 1, position - 2.2, 0);
                bText.TextHeight = 1;
                bText.Layer = "PatchDirection";
                bText.Contents = _A;
                ents.Add(bText);
            }
            // The constructor ignores this return value and uses the collection it passed in.
            return ents;
        }
    }
}
