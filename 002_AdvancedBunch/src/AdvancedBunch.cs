/*
 * Places a matched pair of break-marker blocks in model space, each holding the same numeric ID.
 * The BL constructor makes sure the layer exists and takes one ID from GetNextNumber. It then runs
 * two passes, each in its own transaction. Each pass defines a new uniquely named block from
 * CreateCircle's geometry, lets the user drag it into place with MyBlockJig, and inserts it.
 * AttributeAdd then attaches the ID, CABLES and SIDE attributes. The Breakwires command in
 * CommandClass only opens the BreakLineGUI dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AdvancedBunch.GUI;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AdvancedBunch
{
    public class MyCircle
    {
        public Point3d Center { get; set; }
        public ObjectId ObjId { get; set; }
        public string Layer { get; set; }
    }
    public class MyLine
    {
        public Line LN { get; set; }
        public double Distance { get; set; }
    }

    public class AllObjectIds
    {
        public ObjectId ObjId { get; set; }
        public MyCircle MyCircle { get; set; }
        public ObjectId BR { get; set; }
    }

    public class AttributeAdd
    {
        /// <summary>
        /// Adds the definition to btr and the transaction, then builds a matching
        /// AttributeReference on insert using its BlockTransform. Insert must already be in the
        /// database, because the reference is appended to its AttributeCollection and registered in
        /// the same transaction tr.
        /// </summary>
        public AttributeAdd(AttributeDefinition comm, double Height, string Tag, string textString, string Layer, Point3d position, bool Invisible, BlockTableRecord btr, Transaction tr, BlockReference insert)
        {
            comm.Tag = Tag;
            comm.Layer = Layer;
            comm.HorizontalMode = TextHorizontalMode.TextCenter;
            comm.Justify = AttachmentPoint.MiddleCenter;
            // With TextCenter and MiddleCenter justification, AlignmentPoint rather than Position
            // sets where the text sits.
            comm.AlignmentPoint = position;
            comm.TextString = textString;
            comm.Invisible = Invisible;
            comm.LockPositionInBlock = true;
            comm.Height = Height;
            btr.AppendEntity(comm);
            tr.AddNewlyCreatedDBObject(comm, true);
            AttributeReference acRefAtt = new AttributeReference();
            acRefAtt.SetAttributeFromBlock(comm, insert.BlockTransform);
            insert.AttributeCollection.AppendAttribute(acRefAtt);
            tr.AddNewlyCreatedDBObject(acRefAtt, true);

        }
    }

    internal class BL
    {
        /// <summary>
        /// Does all its work in the constructor, so creating a BL runs the whole two-block
        /// placement at once.
        /// </summary>
        public BL()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            Database db = acDoc.Database;
            Editor ed = acDoc.Editor;

            Layers.CreateLayerIfNotExists(db, "BreakCableLinesBlocks");
            // Computed once before the loop, so the IN and OUT blocks of one run carry the same
            // BL_UNIQUE_ID.
            string uniqueNumber = GetNextNumber();
            // Pass 0 builds the IN block with a left-pointing tail and pass 1 builds the OUT block
            // with a right-pointing tail.
            for (int i = 0; i < 2; i++)
            {
                using (Transaction tr = acDoc.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read
                    BlockTable acBlkTbl = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                    string testBlockName = "BreakLine_1";
                    // The first candidate checked is not BreakLine_1: "1" is split out,
                    // incremented and formatted as "BreakLine_02". The loop keeps going to _03,
                    // _04 and so on until the block table has no block of that name.
                    do
                    {
                        SymbolUtilityServices.ValidateSymbolName(
                                    testBlockName, false);
                        testBlockName = $"{"BreakLine"}_{(Convert.ToInt32(testBlockName.Split('_')[1]) + 1).ToString("00")}";
                    } while (acBlkTbl.Has(testBlockName));

                    // Create a  new block table record and give the block a name
                    BlockTableRecord blockTblRec = new BlockTableRecord();
                    blockTblRec.Name = testBlockName;


                    // Add the new block to the block table
                    acBlkTbl.UpgradeOpen();
                    ObjectId blkRecId = acBlkTbl.Add(blockTblRec);
                    tr.AddNewlyCreatedDBObject(blockTblRec, true);

                    // Create the block 

                    DBObjectCollection entitySet = new DBObjectCollection();
                    // This replaces the empty collection created on the previous line with the
                    // circle and tail for this pass.
                    entitySet = CreateCircle(i);

                    foreach (Entity entity in entitySet)
                    {
                        blockTblRec.AppendEntity(entity);
                        tr.AddNewlyCreatedDBObject(entity, true);
                    }

                    MyBlockJig bj = new MyBlockJig();
                    // The jig previews the new block definition while the user drags, and reports
                    // the picked point through pReturn.
                    PromptResult pr = bj.DragMe(blockTblRec.ObjectId, out Point3d pReturn);

                    // On cancel, no reference is inserted, but the commit below still runs, so the
                    // new block definition stays in the drawing.
                    if (pr.Status == PromptStatus.OK)
                    {
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                        BlockReference insert = new BlockReference(pReturn, blkRecId);
                        btr.AppendEntity(insert);
                        // The reference is appended and registered before attributes are added,
                        // because AttributeAdd reads its BlockTransform and AttributeCollection.
                        insert.BlockUnit = UnitsValue.Millimeters;

                        tr.AddNewlyCreatedDBObject(insert, true);

                        AttributeDefinition comm1 = new AttributeDefinition();
                        // The ID text is visible at 3 units high. The CABLES and SIDE attributes
                        // below are 2 units high and invisible.
                        AttributeAdd attributeAdd1 = new AttributeAdd(comm1, 3, "BL_UNIQUE_ID", uniqueNumber, "BreakCableLinesBlocks",
                                                                       new Point3d(0, 0, 0), false, blockTblRec, tr, insert);

                        AttributeDefinition comm2 = new AttributeDefinition();
                        AttributeAdd attributeAdd2 = new AttributeAdd(comm2, 2, "CABLES", "", "BreakCableLinesBlocks",
                                                                       new Point3d(0, 0, 0), true, blockTblRec, tr, insert);
                        if (i == 0)
                        {
                            AttributeDefinition comm3 = new AttributeDefinition();
                            AttributeAdd attributeAdd3 = new AttributeAdd(comm3, 2, "SIDE", "IN", "BreakCableLinesBlocks",
                                                                           new Point3d(0, 0, 0), true, blockTblRec, tr, insert);
                        }
                        else 
                        {
                            AttributeDefinition comm4 = new AttributeDefinition();
                            AttributeAdd attributeAdd4= new AttributeAdd(comm4, 2, "SIDE", "OUT", "BreakCableLinesBlocks",
                                                                           new Point3d(0, 0, 0), true, blockTblRec, tr, insert);
                        }
                    }
                    tr.Commit();
                }
                // Regen and UpdateScreen run after each pass, so the first block shows before the
                // second is dragged.
                ed.Regen();
                ed.UpdateScreen();
            }
        }

        /// <summary>
        /// Reads every BL_UNIQUE_ID attribute on model-space block references and returns the
        /// highest value plus one, formatted to at least two digits. For example, existing "01" and
        /// "03" give 4, which becomes "04". With none found it returns "01".
        /// </summary>
        private string GetNextNumber()//Gets next number for Bl Id (string format)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            string uniqueID = "01";
            List<string> existingNumbers = new List<string>();
            using (Transaction tr = acDoc.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl;
                acBlkTbl = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                BlockTableRecord acBlkTblRec;
                acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                foreach (ObjectId objId in acBlkTblRec)
                {
                    // This checks the runtime class name so only block references are opened.
                    // Other entities are skipped without being loaded.
                    if (objId.ObjectClass.Name == "AcDbBlockReference")
                    {
                        BlockReference acBlkRef;
                        acBlkRef = (BlockReference)tr.GetObject(objId, OpenMode.ForRead);

                        AttributeCollection attCol = acBlkRef.AttributeCollection;
                        foreach (ObjectId attId in attCol)
                        {
                            AttributeReference acAttRef;
                            acAttRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                            // Both the IN and OUT references of a pair hold the same ID, so the
                            // duplicates do not change the maximum.
                            if (acAttRef.Tag == "BL_UNIQUE_ID")
                            {
                                existingNumbers.Add(acAttRef.TextString);
                            }
                        }
                    }
                }
                tr.Commit();
            }
            List<double> existingNumbersInts = existingNumbers.Select(x => Convert.ToDouble(x)).ToList();
            if (existingNumbers.Count > 0)
            {
                uniqueID = (existingNumbersInts.Max() + 1).ToString("00");
            }
            return uniqueID;
        }

        /// <summary>
        /// Builds a circle of radius 4 at the block origin plus a 6-unit tail on its rim. For i = 0
        /// the tail runs from x = -4 to x = -10. For i = 1 it runs from x = 4 to x = 10. Any other
        /// i gives the circle alone.
        /// </summary>
        private DBObjectCollection CreateCircle( int i)
        {
            double r = 4;
            DBObjectCollection entitySet = new DBObjectCollection();
            Circle circleDraw = new Circle();
            circleDraw.Center = new Point3d(0, 0, 0);
            circleDraw.Radius = r;
            entitySet.Add(circleDraw);
            if (i == 0)
            {
                Line lineDraw = new Line();
                lineDraw.EndPoint = new Point3d(-(r + 6), 0, 0);
                lineDraw.StartPoint = new Point3d(-r, 0, 0);
                entitySet.Add(lineDraw);
            }
            else if(i == 1)
            {
                Line lineDraw = new Line();
                lineDraw.StartPoint = new Point3d(r, 0, 0);
                lineDraw.EndPoint = new Point3d(r + 6,0 , 0);
                entitySet.Add(lineDraw);
            }
            return entitySet;

        }
    }

    /// <summary>
    /// Registers the AutoCAD command and starts the workflow from its dialog.
    /// </summary>
    public class CommandClass //CommandClass holds aal commands for this project
    {
        [CommandMethod("Breakwires")]
        public void break_line()
        {
            // The dialog opens modally. Any exception raised while it is shown is caught and
            // discarded, so the command ends silently.
            try
            {
                BreakLineGUI breakLineWindow = new BreakLineGUI();
                breakLineWindow.ShowDialog();
            }
            catch (System.Exception)
            {
               
            }
        }

    }
}
