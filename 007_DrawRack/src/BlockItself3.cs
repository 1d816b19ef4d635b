/*
 * Builds a named block definition that draws an equipment frame as a rectangle divided into rows
 * and slots, lets the user drag it into place, and attaches descriptive attributes to the inserted
 * reference. The constructor does all the work: it ensures the frame layers exist, picks a free
 * block name, fills a DBObjectCollection with polylines and constant label attributes from
 * RowNumbers and SlotNumbers, and appends them to the new definition in one transaction. Only
 * after the drag returns OK are the model-space reference and its attributes created.
 * ChangeLocationOfBlock then runs in its own transaction after that commit, still under the
 * constructor's document lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput; 
using ZwSoft.ZwCAD.Geometry;
using DrawFree;
using ZwSoft.ZwCAD.GraphicsInterface;

namespace DrawRack
{
    /// <summary>
    /// Frame geometry is in drawing units with the origin at the lower-left corner of the frame,
    /// and the inserted reference is tagged as millimetres.
    /// </summary>
    class BlockItself3
    {
        /// <summary>
        /// Pattern capturing a run of digits followed by any single character.
        /// </summary>
        Regex regex = new Regex(@"(\d+)(.)");
        /// <summary>
        /// The slot_arrangement value "V" stacks rows top to bottom with slots running left to
        /// right; any other value turns rows into columns with slots running bottom to top. slots
        /// and rows are used as divisors, so both must be positive for the grid to be drawn.
        /// </summary>
        public BlockItself3(double firstSide, double secondSide, double thirdSide, string model, string sysname, string ip, string power, List<string> options, List<string> hard_option, int slots, int rows, string slot_arrangement, string location)
        {
            // "FrameBorder" appears twice; AddLayersToDrawing checks the layer table before each
            // add, so the duplicate is skipped.
            List<string> layers = new List<string>();
            layers.Add("FrameBorder");
            layers.Add("FrameProperties");
            layers.Add("FrameSysname");
            layers.Add("FrameBorder");
            layers.Add("FrameBorderInner");
            layers.Add("FrameRowNumber");
            layers.Add("FrameSlotNumber");
            AddLayersToDrawing(layers);
            layers.Clear();

            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // The suffix "_1" is what the uniqueness loop increments; RemoveSpecialCharacters
                // keeps '_' and digits, so the last '_' segment stays numeric.
                string blockName = model + "_1";
                blockName = RemoveSpecialCharacters(blockName);

                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return;

                Database acCurDb = doc.Database;
                Editor acDocEd = doc.Editor;

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);

                    string uniqueName = "";
                    // Raises the trailing number until the name is free, e.g. "X200A_1" becomes
                    // "X200A_2", then "X200A_3". A model containing underscores keeps them, since
                    // every segment except the last is rejoined: "A_B_1" becomes "A_B_2".
                    do
                    {
                        // With false as the second argument, this throws for a name that is not a
                        // valid symbol name instead of returning a result.
                        SymbolUtilityServices.ValidateSymbolName(blockName, false);
                        if (bt.Has(blockName))
                        {
                            string prefix = "";
                            string[] parts = blockName.Split('_');
                            int count = parts.Length;
                            int number = Convert.ToInt32(parts[count - 1]);
                            number++;
                            for (int x = 0; x < count - 1; x++)
                            {
                                prefix = prefix + parts[x] + "_";
                            }
                            blockName = prefix + number.ToString();
                            uniqueName = blockName;
                        }
                        else uniqueName = blockName;
                    } while (bt.Has(blockName));

                    BlockTableRecord btr = new BlockTableRecord();
                    btr.Name = uniqueName;
                    // The block table was opened for read and must be upgraded to write before
                    // Add.
                    bt.UpgradeOpen();
                    Application.UpdateScreen();
                    ObjectId id = bt.Add(btr);
                    // Registers the new record with the transaction so it is committed or
                    // discarded with everything else.
                    trans.AddNewlyCreatedDBObject(btr, true);

                    DBObjectCollection ents = new DBObjectCollection();

                    // Outer border. The fifth vertex repeats the first, so the outline closes
                    // without setting Closed.
                    Polyline pline2 = new Polyline();
                    pline2.AddVertexAt(0, new Point2d(0, 0), 0, 0.00, 0.00);
                    pline2.AddVertexAt(1, new Point2d(0, 0 + secondSide), 0, 0.00, 0.00);
                    pline2.AddVertexAt(2, new Point2d(0 + firstSide, 0 + secondSide), 0, 0.00, 0.00);
                    pline2.AddVertexAt(3, new Point2d(0 + firstSide, 0), 0, 0.00, 0.00);
                    pline2.AddVertexAt(4, new Point2d(0, 0), 0, 0.00, 0.00);
                    pline2.Layer = "FrameBorder";
                    ents.Add(pline2);

                    double slot = Convert.ToDouble(slots);
                    double row = Convert.ToDouble(rows);
                    // In the "V" layout, with firstSide 100, secondSide 40, slots 10 and rows 2:
                    // partwidth is 10, partheight is 20, and tick length is 4 (20% of the row
                    // height).
                    if (slot_arrangement == "V")
                    {
                        double partwidth = firstSide / (double)slots;
                        double partheight = secondSide / (double)rows;
                        double innerrectlength = (secondSide / (double)rows) * (0.2);

                        for (int k = 0; k < rows; k++)
                        {
                            // Row 0 sits on the outer border, so divider lines start at the second
                            // row; with the numbers above, row 1 gets a horizontal line at y = 20.
                            if (k != 0)
                            {
                                Polyline pline5 = new Polyline();
                                pline5.AddVertexAt(0, new Point2d(0, partheight * k), 0, 0.00, 0.00);
                                pline5.AddVertexAt(1, new Point2d(firstSide, partheight * k), 0, 0.00, 0.00);
                                pline5.Layer = "FrameBorderInner";
                                ents.Add(pline5);
                            }
                            RowNumbers(ents, secondSide, firstSide, rows, k, slot_arrangement);
                            for (int i = 0; i < slots; i++)
                            {
                                // Slot 0 starts at the left border. Each later slot gets two short
                                // ticks rather than a full line: one rising from the row bottom
                                // and one hanging from the row top, e.g. x = 10 from y = 20 to 24
                                // and from 40 down to 36.
                                if (i != 0)
                                {
                                    Polyline pline = new Polyline();
                                    pline.AddVertexAt(0, new Point2d(partwidth * i, partheight * k), 0, 0.00, 0.00);
                                    pline.AddVertexAt(1, new Point2d(partwidth * i, partheight * k + innerrectlength), 0, 0.00, 0.00);
                                    pline.Layer = "FrameBorderInner";
                                    ents.Add(pline);

                                    Polyline pline2x = new Polyline();
                                    pline2x.AddVertexAt(0, new Point2d(partwidth * i, partheight * (k + 1)), 0, 0.00, 0.00);
                                    pline2x.AddVertexAt(1, new Point2d(partwidth * i, partheight * (k + 1) - innerrectlength), 0, 0.00, 0.00);
                                    pline2x.Layer = "FrameBorderInner";
                                    ents.Add(pline2x);
                                }
                                SlotNumbers(ents, firstSide, slots, i, secondSide, rows, k, slot_arrangement);
                            }
                        }
                    }
                    else
                    {
                        // Here each row is a vertical column: partwidth = firstSide / rows,
                        // partheight = secondSide / slots, and the tick length is 20% of the
                        // column width.
                        for (int k = 0; k < rows; k++)
                        {
                            double partwidth = firstSide / (double)rows;
                            double partheight = secondSide / (double)slots;
                            double innerrectlength = firstSide / (double)rows * (0.2);
                            // Column 0 starts at the left border, so vertical dividers start at
                            // the second column.
                            if (k != 0)
                            {
                                Polyline pline5 = new Polyline();
                                pline5.AddVertexAt(0, new Point2d(partwidth * k, 0), 0, 0.00, 0.00);
                                pline5.AddVertexAt(1, new Point2d(partwidth * k, secondSide), 0, 0.00, 0.00);
                                pline5.Layer = "FrameBorderInner";
                                ents.Add(pline5);

                            }
                            RowNumbers(ents, secondSide, firstSide, rows, k, slot_arrangement);
                            for (int i = 0; i < slots; i++)
                            {
                                // Slot boundaries are horizontal ticks pointing inward from the
                                // column's left and right edges, at y = partheight * i.
                                if (i != 0)
                                {
                                    Polyline pline = new Polyline();
                                    pline.AddVertexAt(0, new Point2d(partwidth * k, partheight * i), 0, 0.00, 0.00);
                                    pline.AddVertexAt(1, new Point2d(partwidth * k + innerrectlength, partheight * i), 0, 0.00, 0.00);
                                    pline.Layer = "FrameBorderInner";
                                    ents.Add(pline);

                                    Polyline pline2x = new Polyline();
                                    pline2x.AddVertexAt(0, new Point2d(partwidth * (k + 1) - innerrectlength, partheight * i), 0, 0.00, 0.00);
                                    pline2x.AddVertexAt(1, new Point2d(partwidth * (k + 1), partheight * i), 0, 0.00, 0.00);
                                    pline2x.Layer = "FrameBorderInner";
                                    ents.Add(pline2x);
                                }
                                SlotNumbers(ents, firstSide, slots, i, secondSide, rows, k, slot_arrangement);
                            }
                        }
                    }

                    // Every collected entity, including the constant Row and Slot attribute
                    // definitions, becomes part of the block definition. Explodable is set on each
                    // pass, but it only needs to be set once.
                    foreach (Entity ent in ents)
                    {
                        btr.AppendEntity(ent);
                        btr.Explodable = true;
                        trans.AddNewlyCreatedDBObject(ent, true);
                    }

                    MyBlockJig myBlockJig = new MyBlockJig();
                    // The definition is already in the block table at this point. The jig drags it
                    // and reports the chosen insertion point through ptRes.
                    PromptResult pPtRes = myBlockJig.DragMe(btr.ObjectId, out Point3d ptRes);

                    if (pPtRes.Status == PromptStatus.OK)
                    {
                        // Model space is opened for write only once the drag has succeeded.
                        BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        BlockReference acBlkRef = new BlockReference(ptRes, id);
                        modelSpace.AppendEntity(acBlkRef);
                        acBlkRef.BlockUnit = UnitsValue.Millimeters;

                        trans.AddNewlyCreatedDBObject(acBlkRef, true);

                        double firstsheightfix = 2.5;
                        if (firstSide < 12)
                            firstsheightfix = 1.8;

                        // The FRAMENAME attribute sits centred one unit above the top edge of the
                        // frame.
                        Point3d positionSysname = new Point3d(firstSide / 2, secondSide + 1, 0);

                        AttributeDefinition acAttDefSysname = new AttributeDefinition();
                        AttributeAdd Sysname = new AttributeAdd(acAttDefSysname, 2.5, "FRAMENAME", sysname, "FrameSysname", positionSysname, false, btr, trans, acBlkRef);

                        AttributeDefinition acAttDef = new AttributeDefinition();
                        AttributeAdd Model = new AttributeAdd(acAttDef, 2, "MODEL", model, "FrameProperties", new Point3d(firstSide / 2, secondSide - 2, 0), true, btr, trans, acBlkRef);

                        AttributeDefinition acAttLocation = new AttributeDefinition();
                        // LOCATION is placed three units below the frame. The later attributes all
                        // share the same point six units below.
                        AttributeAdd Location = new AttributeAdd(acAttLocation, 2, "LOCATION", location, "FrameProperties", new Point3d(firstSide / 2, -3, 0), true, btr, trans, acBlkRef);

                        AttributeDefinition acAttSA = new AttributeDefinition();
                        AttributeAdd SA = new AttributeAdd(acAttSA, 2, "SA", slot_arrangement, "FrameProperties", new Point3d(firstSide / 2, -6, 0), true, btr, trans, acBlkRef);

                        AttributeDefinition acAttIP = new AttributeDefinition();
                        AttributeAdd IP = new AttributeAdd(acAttIP, 2, "IP", ip, "FrameProperties", new Point3d(firstSide / 2, -6, 0), true, btr, trans, acBlkRef);

                        AttributeDefinition acAttUSER = new AttributeDefinition();
                        AttributeAdd USER = new AttributeAdd(acAttUSER, 2, "USER", "Yes", "FrameProperties", new Point3d(firstSide / 2, -6, 0), true, btr, trans, acBlkRef);

                        AttributeDefinition acAttPOWER = new AttributeDefinition();
                        AttributeAdd POWER = new AttributeAdd(acAttPOWER, 2, "POWER", power, "FrameProperties", new Point3d(firstSide / 2, -6, 0), true, btr, trans, acBlkRef);

                        // Each hard option gets a numbered tag starting at 1, e.g. "HARD OPTION
                        // 1", "HARD OPTION 2". An empty list adds none.
                        for (int i = 0; i < hard_option.Count;i++)
                        {
                            AttributeDefinition acAttHardOption = new AttributeDefinition();
                            AttributeAdd HardOption = new AttributeAdd(acAttHardOption, 2, "HARD OPTION "+(i+1), hard_option.ElementAt(i), "FrameProperties", new Point3d(firstSide / 2, -6, 0), true, btr, trans, acBlkRef);
                        }

                        // Options are numbered the same way, under the tag prefix "OPTION ".
                        for (int i = 0; i < options.Count; i++)
                        {
                            AttributeDefinition acAttOptions = new AttributeDefinition();
                            AttributeAdd Options = new AttributeAdd(acAttOptions, 2, "OPTION "+(i+1), options.ElementAt(i), "FrameProperties", new Point3d(firstSide / 2, -6, 0), true, btr, trans, acBlkRef);
                        }

                        AttributeDefinition acSlots = new AttributeDefinition();
                        AttributeAdd NumberOfSlots = new AttributeAdd(acSlots, 2, "SLOTS", Convert.ToString(slots), "FrameProperties", new Point3d(firstSide / 2, -6, 0), true, btr, trans, acBlkRef);
                        AttributeDefinition acRows = new AttributeDefinition();
                        AttributeAdd NumberOfRows = new AttributeAdd(acRows, 2, "ROWS", Convert.ToString(rows), "FrameProperties", new Point3d(firstSide / 2, -6, 0), true, btr, trans, acBlkRef);

                        AttributeDefinition acFrameView = new AttributeDefinition();
                        AttributeAdd FrameView = new AttributeAdd(acFrameView, 2, "FRAMEVIEW", "FACE", "FrameProperties", new Point3d(firstSide / 2, -6, 0), true, btr, trans, acBlkRef);

                        // The commit comes first, so ChangeLocationOfBlock, which starts its own
                        // transaction, runs against the saved drawing state.
                        trans.Commit();
                        ChangeLocationOfBlock(sysname, location);
                    }
                    else trans.Commit();
                }

            }
        }
        /// <summary>
        /// Locks the document and erases the given block reference in a separate transaction. Any
        /// exception is caught and discarded, so a failure leaves the drawing unchanged with no
        /// error reported.
        /// </summary>
        private void DeleteBlockFromDrawing(ObjectId obj)
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return;

                Database acCurDb = doc.Database;
                Editor acDocEd = doc.Editor;
                using (doc.LockDocument())
                {

                    using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        // The as cast yields null for an object that is not a BlockReference. The
                        // resulting exception is then absorbed by the empty catch.
                        BlockReference blockRef = trans.GetObject(obj, OpenMode.ForWrite) as BlockReference;
                        blockRef.Erase(true);
                        trans.Commit();
                    }
                }

            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// Returns the IDs of model-space block references that have a SYSNAME attribute equal to
        /// Sysname. When Rack is true, the reference must also carry a RACK attribute. It uses its
        /// own locked, read-only transaction.
        /// </summary>
        private List<ObjectId> SearchBlock(string Sysname, bool Rack)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = doc.Database;
            Editor acDocEd = doc.Editor;

            List<ObjectId> IDsOfVertices = new List<ObjectId>();

            using (doc.LockDocument())
            {

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable bt = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId item in btr)
                    {

                        // Checking the runtime class name first avoids opening every model-space
                        // entity.
                        if (item.ObjectClass.Name != "AcDbBlockReference")
                        {
                            continue;
                        }

                        BlockReference acBlkRef = (BlockReference)trans.GetObject(item, OpenMode.ForRead);
                        AttributeCollection attributes = acBlkRef.AttributeCollection;
                        bool xSysname = false;
                        bool xRack = false;
                        // The flags build up as attributes are visited in collection order. The
                        // match test runs after each attribute, so it becomes true from the
                        // attribute at which both conditions have been seen.
                        foreach (ObjectId objAttrRefId in attributes)
                        {
                            AttributeReference objAttrRef = (AttributeReference)trans.GetObject(objAttrRefId, OpenMode.ForRead);
                            if (objAttrRef.Tag.Equals("SYSNAME"))
                            {
                                if (objAttrRef.TextString.Equals(Sysname))
                                {
                                    xSysname = true;
                                }

                            }
                            if (Rack)
                            {
                                if (objAttrRef.Tag.Equals("RACK"))
                                {
                                    xRack = true;
                                }
                                if (xSysname && xRack)
                                {
                                    IDsOfVertices.Add(acBlkRef.ObjectId);
                                }
                            }
                            else
                            {
                                if (xSysname)
                                {
                                    IDsOfVertices.Add(acBlkRef.ObjectId);
                                }
                            }
                        }

                    }
                    trans.Commit();
                }
            }
            return IDsOfVertices;
        }

        /// <summary>
        /// Writes Location into the LOCATION attribute of model-space block references whose
        /// SYSNAME attribute equals Sysname. It takes no lock of its own, because the constructor
        /// calls it inside its LockDocument scope.
        /// </summary>
        private void ChangeLocationOfBlock(string Sysname, string Location)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            Database acCurDb = doc.Database;
            Editor acDocEd = doc.Editor;

            using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable bt = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                foreach (ObjectId item in btr)
                {
                    if (item.ObjectClass.Name != "AcDbBlockReference")
                    {
                        continue;
                    }
                    // Every block reference is opened for read; only a matching attribute is upgraded to write.
                    BlockReference acBlkRef = (BlockReference)trans.GetObject(item, OpenMode.ForRead);
                    AttributeCollection attributes = acBlkRef.AttributeCollection;
                    bool xSysname = false;
                    bool xLocation = false;
                    // Attributes are checked in collection order. A LOCATION attribute is updated
                    // only if the matching SYSNAME attribute came before it in that order.
                    foreach (ObjectId objAttrRefId in attributes)
                    {
                        AttributeReference objAttrRef = (AttributeReference)trans.GetObject(objAttrRefId, OpenMode.ForRead);
                        if (objAttrRef.Tag.Equals("SYSNAME"))
                        {
                            if (objAttrRef.TextString.Equals(Sysname))
                            {
                                xSysname = true;
                            }

                        }
                        if (xSysname)
                        {

                            if (objAttrRef.Tag.Equals("LOCATION"))
                            {
                                // Upgrading to write is needed before TextString can be assigned.
                                objAttrRef.UpgradeOpen();
                                objAttrRef.TextString = Location;
                            }
                        }
                    }
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// Splits a model string at its first space, e.g. "ABC 12 X" gives ("ABC", "12 X"). A
        /// single word gives an empty second part. Consecutive spaces produce empty pieces that are
        /// rejoined, so "A  B" gives ("A", " B").
        /// </summary>
        private Tuple<string, string> DivideFullModel(string model)
        {
            string[] newstr = model.Split(' ');
            string first = newstr[0];
            string second = "";
            for (int i = 1; i < newstr.Count(); i++)
            {
                second += newstr[i];
                // This stops before appending a trailing space after the last word.
                if (i == newstr.Count() - 1)
                {
                    break;
                }
                second += " ";
            }
            return Tuple.Create<string, string>(first, second);
        }

        /// <summary>
        /// Compares against ASCII ranges, so accented letters are dropped as well: "AB-12/C"
        /// becomes "AB12C". An empty input returns an empty string.
        /// </summary>
        public string RemoveSpecialCharacters(string str) //Keep only letters, digits, '.' and '_'
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_')
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Creates each named layer that the layer table does not already contain. Every name gets
        /// its own lock and transaction, so a layer added earlier in the list is seen by the later
        /// Has check.
        /// </summary>
        private void AddLayersToDrawing(List<string> Layers)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            Database acCurDb = doc.Database;
            Editor acDocEd = doc.Editor;

            for (int i = 0; i < Layers.Count(); i++)
            {
                using (doc.LockDocument())
                {
                    Transaction acTrans = acCurDb.TransactionManager.StartTransaction();
                    using (acTrans)
                    {
                        // Get the layer table from the drawing

                        LayerTable acLyrTbl;
                        acLyrTbl = acTrans.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                        // Check if layer exist before creating, if not exist create new layer.
                        if (!acLyrTbl.Has(Layers.ElementAt(i)))
                        {
                            LayerTableRecord acLyrTblRec = new LayerTableRecord();
                            acLyrTblRec.Name = Layers.ElementAt(i);

                            acLyrTbl.UpgradeOpen();
                            ObjectId acObjId = acLyrTbl.Add(acLyrTblRec);
                            acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);

                            // Commit happens only when a layer was added. Otherwise the read-only
                            // transaction is disposed without committing, which changes nothing.
                            acTrans.Commit();
                        }
                    }

                }
            }
                
        }

        /// <summary>
        /// Adds a constant "Row" label showing row + 1 to ents and returns the same collection.
        /// Callers ignore the return value and rely on the shared collection.
        /// </summary>
        private DBObjectCollection RowNumbers(DBObjectCollection ents, double frameheight, double framewidth, int rows, int row, string slot_arrangement)
        {
            AttributeDefinition acAttRow = new AttributeDefinition();
            acAttRow.Tag = "Row";
            acAttRow.Layer = "FrameRowNumber";
            acAttRow.TextString = (row+1).ToString();
            acAttRow.Height = 1.8;
            acAttRow.WidthFactor = 0.85;
            // In "V" mode the label sits at the left border, just below the top of its row. For
            // frameheight 40, rows 2 and row 1: 40 - 20 - 1.8 - 0.2 = 18.
            if (slot_arrangement == "V") {
                acAttRow.Position = new Point3d(0, frameheight - (frameheight / rows * row) - acAttRow.Height - 0.2, 0);
            }
            else {
                // Otherwise the label sits at the left edge of its column, 2.0 units below the top
                // of the frame (height 1.8 plus 0.2).
                acAttRow.Position = new Point3d(framewidth / rows * row, frameheight - acAttRow.Height - 0.2, 0);
            }
            acAttRow.Constant = true;
            acAttRow.Verifiable = true;

            ents.Add(acAttRow);
            return ents;

        }

        /// <summary>
        /// Adds a constant, right-aligned "Slot" label showing slot + 1 to ents, at the corner
        /// where the slot meets its row's lower or right edge.
        /// </summary>
        private DBObjectCollection SlotNumbers(DBObjectCollection ents, double framewidth, int slots, int slot, double frameheight, int rows, int row, string slot_arrangement)
        {
            AttributeDefinition acAttslot = new AttributeDefinition();
            acAttslot.Tag = "Slot";
            acAttslot.Layer = "FrameSlotNumber";
            acAttslot.TextString = (slot + 1).ToString();
            acAttslot.Height = 1.6;
            acAttslot.WidthFactor = 0.85;
            // With a right horizontal mode, the text is placed by AlignmentPoint rather than
            // Position, which is why only AlignmentPoint is set below.
            acAttslot.HorizontalMode = TextHorizontalMode.TextRight;
            if (slot_arrangement == "V")
            {
                // The label aligns to the right edge of the slot, 0.2 above the row bottom. With
                // framewidth 100, slots 10, slot 0 and row 1 of height 20, the point is (10,
                // 20.2).
                acAttslot.AlignmentPoint = new Point3d((framewidth / slots) * (slot+1), (frameheight / rows * row)+0.2, 0);
            }
            else
            {
                // Slots are counted from the top of the column: with frameheight 40 and slots 4,
                // slot 0 gets y = 10 * 3 + 0.2 = 30.2 and slot 3 gets 0.2. The label aligns to the
                // column's right edge.
                acAttslot.AlignmentPoint = new Point3d((framewidth / rows) * (row + 1), (frameheight / slots * (slots - slot - 1))+0.2, 0);
            }
            acAttslot.Constant = true;
            acAttslot.Verifiable = true;
            ents.Add(acAttslot);
            return ents;

        }
    }
}
