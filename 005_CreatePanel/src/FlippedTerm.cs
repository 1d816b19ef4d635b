/*
 * Builds one terminal-port block definition under a uniquely numbered name, fills it with
 * connector geometry and port numbers, inserts a reference to it in model space, and attaches
 * attributes, all in one transaction under a document lock. The constructor does all the work. It
 * reads names and values from tagInfo and derives the row and port number from the first MText
 * entry. It then asks MultipleConnector for the entities, appends them to the new definition and
 * places the reference at the given point. MultipleConnector only builds entities that are not yet
 * in the database; the constructor adds them. StartNumber is overwritten on every construction, so
 * it holds the offset from the latest one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ACSM = ZwSoft.ZwCAD.ApplicationServices;
using ZwRuntime = ZwSoft.ZwCAD.Runtime;
using ZwDb = ZwSoft.ZwCAD.DatabaseServices;
using ZwEd = ZwSoft.ZwCAD.EditorInput;
using ZwGe = ZwSoft.ZwCAD.Geometry;

namespace CreatePanel
{
   class FlippedTerm
    {
        /// <summary>
        /// StartNumber is shared by every instance and offsets the port number from the row.
        /// </summary>
        private static int StartNumber = 0;
        /// <summary>
        /// Preconditions: tagInfo needs at least seven rows and two columns, because rows 0 to 4
        /// and 6 of column 1 are read. mtlist needs at least three entries, and the first Text must
        /// be an integer. With Direction "F" the TYPE attribute uses the front layout, and any
        /// other value uses the rear layout; only "F" and "R" also get direction labels.
        /// </summary>
        public FlippedTerm(string[,] tagInfo, List<MTextData> mtlist, ZwGe.Point3d _blkRefPosition, string Direction)
        {
            ACSM.Document acDoc = ACSM.Application.DocumentManager.MdiActiveDocument;
            // With no active document the constructor returns and nothing is created.
            if (acDoc == null)
                return;
            ZwDb.Database acCurDb = acDoc.Database;
            ZwEd.Editor acDocEd = acDoc.Editor;
            string blockName = tagInfo[0, 1];
            double RackWidth = 14;
            // The transaction is disposed inside the lock, so an exception before Commit discards
            // the new definition, entities and reference together.
            using (ACSM.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (ZwDb.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {

                // The first candidate always ends in "_1", so the text after the last underscore
                // is always a number this loop wrote, and Convert.ToInt32 below can parse it.
                string _blockName = blockName + "_1";
                ZwDb.BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, ZwDb.OpenMode.ForRead) as ZwDb.BlockTable;
                string newName = "";

                // This loop makes the definition name unique. It bumps the number after the last
                // underscore, so "X_1" becomes "X_2", and so on until no block by that name
                // exists.
                do
                {
                    // An invalid blockName makes this call fail before anything is added to the
                    // drawing.
                    ZwDb.SymbolUtilityServices.ValidateSymbolName(_blockName, false);


                    if (acBlkTbl.Has(_blockName))
                    {
                        int separator = _blockName.LastIndexOf('_');

                        int cpt = Convert.ToInt32(_blockName.Substring(separator + 1));
                        cpt++;

                        _blockName = _blockName.Substring(0, separator) + "_" + cpt;
                        newName = _blockName;
                    }
                    else
                        newName = _blockName;


                } while (acBlkTbl.Has(_blockName));



                ZwDb.BlockTableRecord btr = new ZwDb.BlockTableRecord();
                btr.Name = newName;


                // The block table was opened for read, so it has to be upgraded to write before
                // Add.
                acBlkTbl.UpgradeOpen();
                ACSM.Application.UpdateScreen();

                // blkId is kept so the block reference created below can point at this new
                // definition.
                ZwDb.ObjectId blkId = acBlkTbl.Add(btr);
                acTrans.AddNewlyCreatedDBObject(btr, true);


                // The row n (from 1) is where the port's number sits in its block, 1 below the row's
                // top at 4 - 4n, as the creators place row n; the first entry of mtlist must hold
                // the port number as text, which is StartNumber ahead of n.
                int NumOfConnector = 1 - (int)Math.Round((mtlist.ElementAt(0).Y + 1) / 4);
                // Example: Text "7" in row n = 3 gives StartNumber = 4. Convert.ToInt16 throws for
                // text that is not an integer or lies outside the Int16 range.
                StartNumber = Convert.ToInt16(mtlist.ElementAt(0).Text) - NumOfConnector;

                ZwDb.DBObjectCollection ents = new ZwDb.DBObjectCollection();


                // Each connector is 4 units tall and the block grows downward, so the connector's
                // top edge sits at 4 - 4n. For n = 3 that is -8. The port number passed is n +
                // StartNumber - 1, one less than the number drawn.
                ents = MultipleConnector(blockName, RackWidth, ents, (4 - NumOfConnector * 4), (NumOfConnector + StartNumber - 1), Direction, mtlist.ElementAt(1).Text, mtlist.ElementAt(2).Text);

                // Each new entity is appended to the definition and registered with the
                // transaction exactly once, so it is saved on Commit.
                foreach (ZwDb.Entity ent in ents)
                {
                    btr.AppendEntity(ent);
                    btr.Explodable = true;
                    acTrans.AddNewlyCreatedDBObject(ent, true);


                }

                ZwDb.BlockTableRecord acBlkTblRec;
                // Model space is opened for write because the new reference is appended to it.
                acBlkTblRec = acTrans.GetObject(acBlkTbl[ZwDb.BlockTableRecord.ModelSpace], ZwDb.OpenMode.ForWrite) as ZwDb.BlockTableRecord;


                // The reference sits at _blkRefPosition; the geometry inside it is laid out
                // relative to the definition's origin.
                ZwDb.BlockReference acBlkRef = new ZwDb.BlockReference(_blkRefPosition, blkId);

                acBlkTblRec.AppendEntity(acBlkRef);

                acBlkRef.BlockUnit = ZwDb.UnitsValue.Millimeters;
                acTrans.AddNewlyCreatedDBObject(acBlkRef, true);


                //Attributs////

                //TERMNAME
                ZwDb.AttributeDefinition attdef1 = new ZwDb.AttributeDefinition();
                // The attributes are added after the reference is in model space, and each helper
                // gets the definition, the transaction and the reference. TERMNAME takes
                // blockName, not the numbered newName, and it is the only call here that passes
                // false as the flag.
                AttributeAdd atradd1 = new AttributeAdd(attdef1, 1.8, "TERMNAME", blockName, "TermName", new ZwGe.Point3d(-1, 4 - NumOfConnector * 4 - 1.8, 0), false, btr, acTrans, acBlkRef);

                //LOCATION
                ZwDb.AttributeDefinition attdef2 = new ZwDb.AttributeDefinition();
                // LOCATION gets an empty value, and it shares the point 2 below the row top with
                // TERMHEIGHT and TERMWIDTH.
                AttributeAdd atradd2 = new AttributeAdd(attdef2, 1.8, "LOCATION", "", "TermName", new ZwGe.Point3d(0, (4 - NumOfConnector * 4) - 2, 0), true, btr, acTrans, acBlkRef);
               
                //TYPE

                if (Direction.Equals("F"))
                {
                    ZwDb.AttributeDefinition attdef3 = new ZwDb.AttributeDefinition();
                    AttributeAddFront atraddt3 = new AttributeAddFront(attdef3, 1.5, "TYPE", tagInfo[1, 1], "TermConn", new ZwGe.Point3d((-RackWidth / 2) - 1.7, (4 - NumOfConnector * 4) - 4, 0), false, btr, acTrans, acBlkRef);
                }
                else
                {
                    ZwDb.AttributeDefinition attdef3 = new ZwDb.AttributeDefinition();
                    AttributeAddRear atraddt3 = new AttributeAddRear(attdef3, 1.5, "TYPE", tagInfo[1, 1], "TermConn", new ZwGe.Point3d((RackWidth / 2) + 0.2 - 0.8, (4 - NumOfConnector * 4) - 4, 0), false, btr, acTrans, acBlkRef);

                }

                //TERMHEIGHT
                ZwDb.AttributeDefinition attdef4 = new ZwDb.AttributeDefinition();
                AttributeAdd atradd4 = new AttributeAdd(attdef4, 1.8, "TERMHEIGHT", tagInfo[3, 1], "TermName", new ZwGe.Point3d(0, (4 - NumOfConnector * 4) - 2, 0), true, btr, acTrans, acBlkRef);

                //TERMWIDTH
                ZwDb.AttributeDefinition attdef5 = new ZwDb.AttributeDefinition();
                AttributeAdd atradd5 = new AttributeAdd(attdef5, 1.8, "TERMWIDTH", tagInfo[2, 1], "TermName", new ZwGe.Point3d(0, (4 - NumOfConnector * 4) - 2, 0), true, btr, acTrans, acBlkRef);

                //TERM FULL DECRIPTION
                ZwDb.AttributeDefinition attdef8 = new ZwDb.AttributeDefinition();
                // FULL DESCRIPTION and TERMDEPTH use a fixed point, (-1, -1.8), that does not
                // follow the row as the other attributes do.
                AttributeAdd atradd8 = new AttributeAdd(attdef8, 1.8, "FULL DESCRIPTION", tagInfo[6, 1], "TermName", new ZwGe.Point3d(-1, -1.8, 0), true, btr, acTrans, acBlkRef);

                //TERM DEPTH
                ZwDb.AttributeDefinition attdef9 = new ZwDb.AttributeDefinition();
                AttributeAdd atradd9 = new AttributeAdd(attdef9, 1.8, "TERMDEPTH", tagInfo[4, 1], "TermName", new ZwGe.Point3d(-1, -1.8, 0), true, btr, acTrans, acBlkRef);

                acTrans.Commit();
                }
            }

        }

        /// <summary>
        /// Appends one connector row to ents, with its top edge at y = position, and returns the
        /// same collection. The row holds two 3-by-3 rectangles, a middle line, two outer leads,
        /// the port number k + 1 on each side, and, for "F" or "R", the labels _A and _B.
        /// </summary>
        ZwDb.DBObjectCollection MultipleConnector(string NameOfPatch, double RackWidth, ZwDb.DBObjectCollection ents, double position, Int32 k, string Direction, string _A, string _B)
        {
            // With RackWidth 14 the left rectangle spans x -8 to -5 and y position - 0.5 to
            // position - 3.5; for position -8 that is y -8.5 to -11.5.
            ZwGe.Point3d[] wallPointOutOfTheConnector = new ZwGe.Point3d[] { new ZwGe.Point3d(-RackWidth / 2 - 1, position - 0.5, 0), new ZwGe.Point3d(-RackWidth / 2 + 3 - 1, position - 0.5, 0), new ZwGe.Point3d(-RackWidth / 2 + 3 - 1, position - 3.5, 0), new ZwGe.Point3d(-RackWidth / 2 - 1, position - 3.5, 0) };

            int nbVer = wallPointOutOfTheConnector.GetUpperBound(0);

            for (int i = 0; i <= nbVer; i++)
            {
                // The last vertex joins back to the first, so the four lines close the rectangle.
                int j = i == nbVer ? 0 : i + 1;

                ZwDb.Line lineL = new ZwDb.Line(wallPointOutOfTheConnector[i], wallPointOutOfTheConnector[j]);
                lineL.Layer = "TermBorder";
                ents.Add(lineL);
            }



            // The right rectangle spans x 3 to 6, at the same heights as the left one.
            ZwGe.Point3d[] wallPointinTheConnector = new ZwGe.Point3d[] { new ZwGe.Point3d(RackWidth / 2 - 3 - 1, position - 0.5, 0), new ZwGe.Point3d(RackWidth / 2 - 1, position - 0.5, 0), new ZwGe.Point3d(RackWidth / 2 - 1, position - 3.5, 0), new ZwGe.Point3d(RackWidth / 2 - 3 - 1, position - 3.5, 0) };

            // Both arrays hold four points, so the upper bound is 3 for either loop.
            nbVer = wallPointOutOfTheConnector.GetUpperBound(0);

            for (int i = 0; i <= nbVer; i++)
            {
                int j = i == nbVer ? 0 : i + 1;

                ZwDb.Line lineL = new ZwDb.Line(wallPointinTheConnector[i], wallPointinTheConnector[j]);
                lineL.Layer = "TermBorder";
                ents.Add(lineL);
            }

            //Hole
            ZwDb.Line lineH = new ZwDb.Line(new ZwGe.Point3d(RackWidth / 2 - 3 - 1, position - 2, 0), new ZwGe.Point3d(-RackWidth / 2 + 3 - 1, position - 2, 0));
            lineH.Layer = "TermBorder";
            ents.Add(lineH);


            // lineH joins the inner edges of the two rectangles at mid height (x 3 to -5). The
            // next two lines run outward from the outer edges, from -8 to -10 on the left and from
            // 6 to 8 on the right.
            ZwDb.Line lineL2 = new ZwDb.Line(new ZwGe.Point3d(-RackWidth / 2 - 1, position - 2, 0), new ZwGe.Point3d(-RackWidth / 2 - 3, position - 2, 0));
            lineL2.Layer = "TermBorder";
            ents.Add(lineL2);

            ZwDb.Line lineR1 = new ZwDb.Line(new ZwGe.Point3d(RackWidth / 2 - 1, position - 2, 0), new ZwGe.Point3d(RackWidth / 2 + 1, position - 2, 0));
            lineR1.Layer = "TermBorder";
            ents.Add(lineR1);

            //Numbers

            if (k < 9)
            {
                // The drawn value is k + 1, so this branch covers one-digit numbers, the next
                // covers numbers up to 99, and the last covers the rest. The left number starts at
                // x -7, -7.5 or -7.1.
                ZwDb.MText MText = new ZwDb.MText();
                MText.Location = new ZwGe.Point3d(-RackWidth / 2 + 1 - 1, position - 1, 0);
                MText.TextHeight = 1.5;
                MText.Layer = "TermNumber";
                MText.Contents = (k + 1).ToString();

                ents.Add(MText);
            }
            else if (k < 99)
            {
                ZwDb.MText MText = new ZwDb.MText();
                MText.Location = new ZwGe.Point3d(-RackWidth / 2 + 0.5 - 1, position - 1, 0);
                MText.TextHeight = 1.5;
                MText.Layer = "TermNumber";
                MText.Contents = (k + 1).ToString();

                ents.Add(MText);
            }
            else
            {
                // Three or more digits use a smaller height, and the MText width-factor code
                // \W0.9; narrows them to fit the rectangle.
                ZwDb.MText MText = new ZwDb.MText();
                MText.Location = new ZwGe.Point3d(-RackWidth / 2 + 0.1 - 1, position - 1, 0);
                MText.TextHeight = 1.4;
                MText.Layer = "TermNumber";
                MText.Contents = "\\W0.9;" + (k + 1).ToString();

                ents.Add(MText);
            }


            if (k < 9)
            {
                ZwDb.MText MText1 = new ZwDb.MText();
                // The right number starts 0.5 further left for each extra digit (x 4.1, 3.6, 3.1),
                // so longer numbers do not run past the right rectangle.
                MText1.Location = new ZwGe.Point3d(RackWidth / 2 - 1.9 - 1, position - 1, 0);
                MText1.TextHeight = 1.5;
                MText1.Layer = "TermNumber";
                MText1.Contents = (k + 1).ToString();

                ents.Add(MText1);
            }
            else if (k < 99)
            {
                ZwDb.MText MText1 = new ZwDb.MText();
                MText1.Location = new ZwGe.Point3d(RackWidth / 2 - 2.4 - 1, position - 1, 0);
                MText1.TextHeight = 1.5;
                MText1.Layer = "TermNumber";
                MText1.Contents = (k + 1).ToString();

                ents.Add(MText1);
            }
            else
            {
                ZwDb.MText MText1 = new ZwDb.MText();
                MText1.Location = new ZwGe.Point3d(RackWidth / 2 - 2.9 - 1, position - 1, 0);
                MText1.TextHeight = 1.4;
                MText1.Layer = "TermNumber";
                MText1.Contents = "\\W0.9;" + (k + 1).ToString();

                ents.Add(MText1);
            }
            //Location
            if (Direction.Equals("F"))
            {
                // "F" puts _A on the left at x -4.5 and _B on the right at x 2, both 2.2 below the
                // row top. "R" swaps the two, and any other Direction adds no labels.
                ZwDb.MText MText2 = new ZwDb.MText();
                MText2.Location = new ZwGe.Point3d(-RackWidth / 2 + 3.5 - 1, position - 2.2, 0);
                MText2.TextHeight = 1;
                MText2.Layer = "TermDirection";
                MText2.Contents = _A;

                ents.Add(MText2);
                ZwDb.MText MText3 = new ZwDb.MText();
                MText3.Location = new ZwGe.Point3d(RackWidth / 2 - 4 - 1, position - 2.2, 0);
                MText3.TextHeight = 1;
                MText3.Layer = "TermDirection";
                MText3.Contents = _B;
                ents.Add(MText3);
            }
            else if (Direction.Equals("R"))
            {
                ZwDb.MText MText2 = new ZwDb.MText();
                MText2.Location = new ZwGe.Point3d(-RackWidth / 2 + 3.5 - 1, position - 2.2, 0);
                MText2.TextHeight = 1;
                MText2.Layer = "TermDirection";
                MText2.Contents = _B;
                ents.Add(MText2);
                ZwDb.MText MText3 = new ZwDb.MText();
                MText3.Location = new ZwGe.Point3d(RackWidth / 2 - 4 - 1, position - 2.2, 0);
                MText3.TextHeight = 1;
                MText3.Layer = "TermDirection";
                MText3.Contents = _A;
                ents.Add(MText3);
            }


            // The collection gains 13 entities, or 15 when Direction is "F" or "R".
            return ents;


        }


    }
}
