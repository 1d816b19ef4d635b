/*
 * Builds a numbered terminal strip in the active drawing: one block per selected connector type,
 * each holding a small bordered box, a lead line and its number, stacked 4 drawing units apart
 * below the first. The constructor does all the work. It makes sure six layers exist, creates the
 * first block and lets the user drag it into place, then inserts one more block per remaining type
 * at the same point and attaches tagged attributes to every reference. Helper scans read and then
 * rewrite the FULL DESCRIPTION attribute of every block reference whose TERMNAME text equals the
 * panel name, so all parts of a panel end up sharing one combined list of connector types. Most
 * settings sit in static fields, which every instance shares and each new construction overwrites.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using Document = ZwSoft.ZwCAD.ApplicationServices.Document;
using Exception = System.Exception;
using System.Linq;
using System.Windows;
using ZwSoft.ZwCAD.Runtime;

namespace CreatePanel
{
    /// <summary>
    /// Apart from the constructor, every member is private, so creating an instance is the only way
    /// in, and it draws the strip as a side effect.
    /// </summary>
    class CreateSinglePole
    {
        /// <summary>
        /// The start number is printed on the first box and later boxes count up from it by one.
        /// The selected connector list gives one box per entry, in order. Its first entry is read
        /// with no check once the drag succeeds, so an empty list throws at that point and the
        /// transaction is discarded.
        /// </summary>
        public CreateSinglePole(string _NameOfPanel_TextBox, int _StartNumber_Term_TextBox, double _RackInfoTerm, string _DirectionTerm, int _UnitsTerm, string _TermDepth, List<string> _ListOfSelectedConns, string _Direction_A, string _Direction_B)
        {
            PatchName = _NameOfPanel_TextBox;
            StartNumber = _StartNumber_Term_TextBox;
            RackInfo = _RackInfoTerm;
            direction_A = _Direction_A;
            direction_B = _Direction_B;
            Direction = _DirectionTerm;
            Units = _UnitsTerm;
            PatchDepth = _TermDepth;
            Types = _ListOfSelectedConns;

            // The entities and attributes below are put on these layers by name, so the layers are
            // created before any geometry is built.
            List<string> listOfUsedLayers = new List<string> {
                "TermName", "TermNumber", "TermConn", "TermBorder", "TermDirection", "TermDepth"
            };

            var cadobj = Application.DocumentManager.MdiActiveDocument;
            if (cadobj == null) return;
            var db = cadobj.Database;
            var ed = cadobj.Editor;

            // Each layer gets its own document lock and transaction. When the layer already
            // exists, the transaction is disposed without a commit, and since it only read the
            // table, nothing is lost.
            for (int i = 0; i < listOfUsedLayers.Count(); i++)
            {
                using (cadobj.LockDocument())
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyrTbl;
                        acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                        if (!acLyrTbl.Has(listOfUsedLayers.ElementAt(i)))
                        {
                            LayerTableRecord acLyrTblRec = new LayerTableRecord();
                            acLyrTblRec.Name = listOfUsedLayers.ElementAt(i);
                            acLyrTbl.UpgradeOpen();
                            ObjectId acObjId = acLyrTbl.Add(acLyrTblRec);
                            acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                            acTrans.Commit();
                        }
                    }
                }
            }

            // This single lock covers block creation, the interactive drag and all attribute work
            // until the one commit at the end.
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // The name search always starts from suffix 1. For panel "P1" with "P1_1" and
                // "P1_2" already defined, the loop below settles on "P1_3".
                string md = PatchName + "_1";
                // With a width of 14, the helpers place the box's left edge at -14/2-1 = -8 and
                // its right edge at -6, so each box is 2 units wide.
                double RackWidth = 14;

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl;
                    acBlkTbl = acTrans.GetObject(db.BlockTableId,
                                                    OpenMode.ForRead) as BlockTable;
                    string blockName = "";
                    // The number after the last '_' is parsed and incremented, e.g. "P1_1" and
                    // "P1_2" exist, so the result is "P1_3"; a sysname may hold '_' itself.
                    do
                    {
                        // An invalid name makes this call throw, which leaves the constructor
                        // before anything is added; the disposed transaction then discards the
                        // layer-free work so far.
                        SymbolUtilityServices.ValidateSymbolName(md, false);
                        if (acBlkTbl.Has(md))
                        {
                            int separator = md.LastIndexOf('_');
                            // The text after the last '_' is always numeric here, because md
                            // starts as "_1" and is only ever rebuilt as "_" plus an integer. That
                            // is why Convert.ToInt32 cannot meet a non-numeric suffix even when
                            // the panel name holds '_' itself.
                            int number = Convert.ToInt32(md.Substring(separator + 1));
                            number++;
                            md = md.Substring(0, separator) + "_" + number;
                            blockName = md;
                        }
                        else
                            blockName = md;


                    } while (acBlkTbl.Has(md));


                    BlockTableRecord acBlkTblRec = new BlockTableRecord();
                    acBlkTblRec.Name = blockName;
                    acBlkTbl.UpgradeOpen();
                    Application.UpdateScreen();
                    ObjectId blkRecId = acBlkTbl.Add(acBlkTblRec);
                    acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);
                    // The geometry is collected first and then appended to the record. Each entity
                    // must also be registered with the transaction, or it would not be kept when
                    // the transaction commits.
                    DBObjectCollection entities = new DBObjectCollection();
                    // The first box spans y from -0.5 to -3.5 and shows StartNumber itself; the
                    // direction arguments are passed along unchanged.
                    OneConnector(PatchName, RackWidth, entities, Direction, direction_A, direction_B);

                    foreach (var entity in entities)
                    {
                        acBlkTblRec.AppendEntity((Entity)entity);
                        acBlkTblRec.Explodable = true;

                        acTrans.AddNewlyCreatedDBObject((Entity)entity, true);
                    }

                    MyBlockJig jig = new MyBlockJig();
                    Point3d originalLocationPoint;
                    // The user drags the new block; the call returns the prompt result and,
                    // through the out parameter, the chosen point.
                    PromptResult pr = jig.DragMe(acBlkTblRec.ObjectId, out originalLocationPoint);
                    // A cancelled drag leaves without committing, so no block of the strip is kept.
                    if (pr.Status != PromptStatus.OK) return;
                    // The point is kept so that every later block of this strip is inserted at
                    // exactly the same place, and their internal offsets do the stacking.
                    Position = originalLocationPoint;


                    string checkext_F_R = "";
                    string TermDescriptionFor = "";

                    // This reads the FULL DESCRIPTION already stored on earlier references of the
                    // same panel. It runs before any reference of the new block exists, so only
                    // earlier strips can match.
                    TermDescriptionFor = findTermDescription(PatchName, TermDescriptionFor);

                    string TermDescription = "";
                    // Each type is followed by a comma. For types "LC" and "SC" the text becomes
                    // "LC,SC,".
                    for (int i = 0; i < Types.Count(); i++)
                    {
                        TermDescription = TermDescription + (Types.ElementAt(i)) + ",";
                    }

                    // With an earlier stored "LC,SC," and a new type "ST", the combined value is
                    // "LC,SC," + "ST," = "LC,SC,ST,".
                    if (!TermDescriptionFor.Equals(""))
                    {
                        TermDescription = TermDescriptionFor + TermDescription;
                    }

                    // The first block gets its attributes only when the drag was accepted.
                    if (pr.Status == PromptStatus.OK)
                    {
                        // Model space is opened for write so that the new reference can be
                        // appended to it.
                        BlockTableRecord acBlkTblRec1 = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
    OpenMode.ForWrite);
                        BlockReference acBlkRef = new BlockReference(originalLocationPoint, blkRecId);
                        acBlkTblRec1.AppendEntity(acBlkRef);
                        acBlkRef.BlockUnit = UnitsValue.Millimeters;
                        acTrans.AddNewlyCreatedDBObject(acBlkRef, true);

                        // A TERMNAME attribute is attached only for direction "F"; the scans
                        // further down find references solely through that tag.
                        AttributeDefinition attDef0 = new AttributeDefinition();
                        if (Direction.Equals("F"))
                        {
                            AttributeAddRear att0 = new AttributeAddRear(attDef0, 1.8, "TERMNAME", PatchName, "TermName", new Point3d(-4.2, -2.8, 0), false, acBlkTblRec, acTrans, acBlkRef);
                        }

                        AttributeDefinition attDef1 = new AttributeDefinition();
                        // The LOCATION value is checkext_F_R, which stays as set above for every
                        // block of the strip.
                        AttributeAdd att1 = new AttributeAdd(attDef1, 1.8, "LOCATION", checkext_F_R, "TermName", new Point3d(-1, -1.8, 0), true, acBlkTblRec, acTrans, acBlkRef);
                        AttributeDefinition attDef2 = new AttributeDefinition();
                        if (Direction.Equals("F"))
                        {
                            // For direction "F", the TYPE text goes left of the box at x = -7-1.7
                            // = -8.7, level with the lower part of the first box at y -4.
                            AttributeAddFront att2 = new AttributeAddFront(attDef2, 1.5, "TYPE", Types.ElementAt(0), "TermConn", new Point3d(-RackWidth / 2 - 1.7, -4, 0), false, acBlkTblRec, acTrans, acBlkRef);
                        }
                        else
                        {
                            // For any other direction, TYPE is placed to the right at x =
                            // 7+0.2-0.8 = 6.4, on the opposite side from the front case.
                            AttributeAddRear att2 = new AttributeAddRear(attDef2, 1.5, "TYPE", Types.ElementAt(0), "TermConn", new Point3d(RackWidth / 2 +0.2 -0.8, -4, 0), false, acBlkTblRec, acTrans, acBlkRef);
                        }

                        AttributeDefinition attDef00 = new AttributeDefinition();
                        // The height and width values are stored as text, using the plain ToString
                        // of the int and double fields.
                        AttributeAdd att3 = new AttributeAdd(attDef00, 1.8, "TERMHEIGHT", Units.ToString(), "TermName", new Point3d(-1, -1.8, 0), true, acBlkTblRec, acTrans, acBlkRef);
                        AttributeDefinition attDef11 = new AttributeDefinition();
                        AttributeAdd att4 = new AttributeAdd(attDef11, 1.8, "TERMWIDTH", RackInfo.ToString(), "TermName", new Point3d(-1, -1.8, 0), true, acBlkTblRec, acTrans, acBlkRef);

                        AttributeDefinition attDef2222 = new AttributeDefinition();
                        // Every block of the strip gets the same combined description built above,
                        // including types from earlier strips of this panel.
                        AttributeAdd att2222 = new AttributeAdd(attDef2222, 1.8, "FULL DESCRIPTION", TermDescription, "TermName", new Point3d(-1, -1.8, 0), true, acBlkTblRec, acTrans, acBlkRef);
                        
                        AttributeDefinition attDef222 = new AttributeDefinition();
                        AttributeAdd att222 = new AttributeAdd(attDef222, 1.8, "TERMDEPTH", PatchDepth, "TermName", new Point3d(-1, -1.8, 0), true, acBlkTblRec, acTrans, acBlkRef);
                    }

                    // Starting at 1 skips the first type, which the block above already drew; with
                    // three types, this loop adds two more blocks.
                    for (int i = 1; i < (Types.Count()); i++)
                    {
                        // Each pass searches from "_1" again. Because the blocks made earlier in
                        // this transaction already exist in the table, the suffix keeps climbing
                        // past them.
                        string md1 = PatchName +"_1";
                        BlockTable acBlkTbl1;
                        acBlkTbl1 = acTrans.GetObject(db.BlockTableId,
                                                        OpenMode.ForRead) as BlockTable;

                        string termBlockName = "";
                        do
                        {
                            SymbolUtilityServices.ValidateSymbolName(md, false);
                            if (acBlkTbl1.Has(md1))
                            {
                                int separator = md1.LastIndexOf('_');
                                int number = Convert.ToInt32(md1.Substring(separator + 1));
                                number++;
                                md1 = md1.Substring(0, separator) + "_" + number;
                                termBlockName = md1;
                            }
                            else
                                termBlockName = md1;
                        } while (acBlkTbl1.Has(md1));

                        BlockTableRecord termBlkTblRec = new BlockTableRecord();
                        termBlkTblRec.Name = termBlockName;
                        acBlkTbl1.UpgradeOpen();
                        Application.UpdateScreen();
                        ObjectId termBlkRecId = acBlkTbl1.Add(termBlkTblRec);
                        acTrans.AddNewlyCreatedDBObject(termBlkTblRec, true);
                        DBObjectCollection termEntities = new DBObjectCollection();
                        // The box is offset by -4*i and numbered k+1 = StartNumber+i. With
                        // StartNumber 5 and i = 2, the offset is -8, k is 6 and the label reads
                        // "7".
                        MultipleConnector(PatchName, RackWidth, termEntities, 0 - i * 4, (i) + StartNumber - 1, Direction, direction_A, direction_B);

                        foreach (var entity in termEntities)
                        {
                            termBlkTblRec.AppendEntity((Entity)entity);
                            termBlkTblRec.Explodable = true;

                            acTrans.AddNewlyCreatedDBObject((Entity)entity, true);
                        }
                        BlockTableRecord acBlkTblRec2 = (BlockTableRecord)acTrans.GetObject(acBlkTbl1[BlockTableRecord.ModelSpace],
OpenMode.ForWrite);
                        // The reference uses the dragged point, not its own drag, so the geometry
                        // offset is what places this box below the previous one.
                        BlockReference acBlkRef2 = new BlockReference(Position, termBlkRecId);
                        acBlkTblRec2.AppendEntity(acBlkRef2);
                        acBlkRef2.BlockUnit = UnitsValue.Millimeters;
                        acTrans.AddNewlyCreatedDBObject(acBlkRef2, true);


                        AttributeDefinition attDef0 = new AttributeDefinition();
                        if (Direction.Equals("F"))
                        {
                            // The label offsets follow the same -4*i step as the box, so the
                            // TERMNAME text stays beside its own box.
                            AttributeAddRear att0 = new AttributeAddRear(attDef0, 1.8, "TERMNAME", PatchName, "TermName", new Point3d(-4.2, 0 - i * 4 - 2.8, 0), false, termBlkTblRec, acTrans, acBlkRef2);

                        }


                        AttributeDefinition attDef1 = new AttributeDefinition();
                        // Unlike the first block, these attributes sit at x 0 and move down with
                        // i. The first block places them at (-1, -1.8).
                        AttributeAdd att1 = new AttributeAdd(attDef1, 1.8, "LOCATION", checkext_F_R, "TermName", new Point3d(0, 0 - i * 4 - 2, 0), true, termBlkTblRec, acTrans, acBlkRef2);
                        AttributeDefinition attDef2 = new AttributeDefinition();

                        if (Direction.Equals("F"))
                        {
                            // Front and rear placement of TYPE match the first block, shifted down
                            // by 4*i so each type lines up with its box.
                            AttributeAddFront att2 = new AttributeAddFront(attDef2, 1.5, "TYPE", Types.ElementAt(i), "TermConn", new Point3d(-RackWidth / 2 - 1.7, 0 - i * 4 - 4, 0), false, termBlkTblRec, acTrans, acBlkRef2);
                        }
                        else
                        {
                            AttributeAddRear att2 = new AttributeAddRear(attDef2, 1.5, "TYPE", Types.ElementAt(i), "TermConn", new Point3d(RackWidth / 2 + 0.2-0.8, 0 - i*4-4, 0), false, termBlkTblRec, acTrans, acBlkRef2);

                        }

                        AttributeDefinition attDef00 = new AttributeDefinition();
                        AttributeAdd att3 = new AttributeAdd(attDef00, 1.8, "TERMHEIGHT", Units.ToString(), "TermName", new Point3d(0, 0 - i * 4 - 2, 0), true, termBlkTblRec, acTrans, acBlkRef2);
                        AttributeDefinition attDef11 = new AttributeDefinition();
                        AttributeAdd att4 = new AttributeAdd(attDef11, 1.8, "TERMWIDTH", RackInfo.ToString(), "TermName", new Point3d(0, 0 - i * 4 - 2, 0), true, termBlkTblRec, acTrans, acBlkRef2);

                        AttributeDefinition attDef2222 = new AttributeDefinition();
                        // FULL DESCRIPTION and TERMDEPTH keep the fixed position (-1, -1.8) for
                        // every i, unlike the attributes above them.
                        AttributeAdd att2222 = new AttributeAdd(attDef2222, 1.8, "FULL DESCRIPTION", TermDescription, "TermName", new Point3d(-1, -1.8, 0), true, termBlkTblRec, acTrans, acBlkRef2);

                        AttributeDefinition attDef222 = new AttributeDefinition();
                        AttributeAdd att222 = new AttributeAdd(attDef222, 1.8, "TERMDEPTH", PatchDepth, "TermName", new Point3d(-1, -1.8, 0), true, termBlkTblRec, acTrans, acBlkRef2);
                
                    }


                    // The combined list is written back to every reference named after this panel,
                    // so older strips of the panel carry the same list as the new ones.
                    ChangeTermDescription(PatchName, TermDescription);

                    // There is one commit for the whole strip; an exception anywhere before it
                    // discards every block and reference made by this constructor.
                    acTrans.Commit();
                }
            }
        }

        #region Sub funcions
   
        /// <summary>
        /// create single term with the start number to the patch.
        /// </summary>
        private DBObjectCollection OneConnector(string NameOfPatch, double RackWidth, DBObjectCollection ents, string Direction, string _A, string _B)
        {
            
            // The corners run clockwise from the top left, (-8,-0.5), (-6,-0.5), (-6,-3.5) and
            // (-8,-3.5), giving a 2 by 3 box that leaves a 1-unit gap before the next box 4 units
            // lower.
            Point3d[] points = new Point3d[]
            {
                new Point3d(-RackWidth/2-1,-0.5,0), new Point3d(-RackWidth/2+3-1,-0.5,0), new Point3d(-RackWidth/2+3 -1  ,-3.5,0), new Point3d(-RackWidth/2-1,-3.5,0)
            };

            int lastIndex = points.GetUpperBound(0);
            for (int i = 0; i <= lastIndex; i++)
            {
                // The last corner links back to index 0, which closes the rectangle with four
                // lines.
                int next = (i == lastIndex ? 0 : i + 1);
                Line ln = new Line(points[i], points[next]);
                ln.Layer = "TermBorder";
                ents.Add(ln);
            }

            // The lead runs 2 units left from the middle of the box's left edge, from x -8 to -10
            // at y -2.
            Line lnTC = new Line(new Point3d(-RackWidth / 2 - 1, -2, 0), new Point3d(-RackWidth / 2 - 3, -2, 0));
            lnTC.Layer = "TermBorder";
            ents.Add(lnTC);


            MText num = new MText();
            num.Layer = "TermNumber";
            // The text is placed by digit count. Numbers of three or more digits start at x -7.9
            // with height 1.4 and the MText width code \W0.9 to squeeze them; two digits start at
            // -7.5, and one digit at -7.
            if (StartNumber > 99)
            {
                num.Location = new Point3d(-RackWidth / 2 + .1 - 1, -1, 0);
                num.TextHeight = 1.4;
                num.Contents = "\\W0.9;" + StartNumber.ToString();
            }
            else if (StartNumber > 9)
            {
                num.Location = new Point3d(-RackWidth / 2 + .5 - 1, -1, 0);
                num.TextHeight = 1.5;
                num.Contents = StartNumber.ToString();
            }
            else
            {
                num.Location = new Point3d(-RackWidth / 2 + 1 - 1, -1, 0);
                num.TextHeight = 1.5;
                num.Contents = StartNumber.ToString();
            }
            ents.Add(num);
            // It returns the same collection it was given, now with the new entities added, so the
            // return value is optional to callers.
            return ents;
        }

        /// <summary>
        /// create an other term with a number to the patch.
        /// </summary>
        private DBObjectCollection MultipleConnector(string NameOfPatch, double RackWidth, DBObjectCollection ents, double position, int k, string Direction, string _A, string _B)
        {
            Point3d[] points = new Point3d[]
            {
                new Point3d(-RackWidth/2-1,position - 0.5,0), new Point3d(-RackWidth/2+3 -1,position - 0.5,0), new Point3d(-RackWidth/2+3 -1  ,position -3.5,0), new Point3d(-RackWidth/2 -1,position -3.5,0)
            };

            int lastIndex = points.GetUpperBound(0);
            for (int i = 0; i <= lastIndex; i++)
            {
                int next = (i == lastIndex ? 0 : i + 1);
                Line ln = new Line(points[i], points[next]);
                ln.Layer = "TermBorder";
                ents.Add(ln);
            }

            Line lnTC = new Line(new Point3d(-RackWidth / 2 - 1, position - 2, 0), new Point3d(-RackWidth / 2 - 3, position - 2, 0));
            lnTC.Layer = "TermBorder";
            ents.Add(lnTC);


            // The value shown is k+1, so k < 9 means one digit and k < 99 means up to two. These
            // are the same cut-offs OneConnector applies to its own number.
            if (k < 9)
            {
                MText num = new MText();
                num.Location = new Point3d(-RackWidth / 2 + 1 - 1, position - 1, 0);
                num.TextHeight = 1.5;
                num.Layer = "TermNumber";
                num.Contents = (k + 1).ToString();
                ents.Add(num);
            }
            else if (k < 99)
            {
                MText num = new MText();
                num.Location = new Point3d(-RackWidth / 2 + .5 - 1, position - 1, 0);
                num.TextHeight = 1.5;
                num.Layer = "TermNumber";
                num.Contents = (k + 1).ToString();
                ents.Add(num);
            }
            else
            {
                // The numbering is the same as for the first box: three or more digits get the 1.4
                // height, the narrowed width code and the leftmost start.
                MText num = new MText();
                num.Location = new Point3d(-RackWidth / 2 + .1 - 1, position - 1, 0);
                num.TextHeight = 1.4;
                num.Layer = "TermNumber";
                num.Contents = "\\W0.9;" + (k + 1).ToString();
                ents.Add(num);
            }

            return ents;
        }

        /// <summary>
        /// Find one of block by it's name
        /// </summary>
        private void findQuantity(string BlockName, double Quantity)
        {

            var cadobj = Application.DocumentManager.MdiActiveDocument;
            if (cadobj == null) return;
            var db = cadobj.Database;
            HostApplicationServices hs = HostApplicationServices.Current;

            // Every block table record is walked, model space and block definitions alike, so
            // references nested inside other blocks are also matched.
            Transaction trans = db.TransactionManager.StartTransaction();
            try
            {
                BlockReference myTable;
                BlockTable myBlockTable = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (ObjectId recordId in myBlockTable)
                {
                    //this brings up a list of all of your block names
                    BlockTableRecord btr = trans.GetObject(recordId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId myEnt in btr)
                    {
                        // Get each entity within the Block Table
                        DBObject entity = trans.GetObject(myEnt, OpenMode.ForRead);
                        // determine if the value returned is a block reference
                        if (entity is BlockReference)
                        {
                            // An engine exception while reading one reference skips that
                            // reference's remaining attributes; the scan then moves on to the next
                            // entity.
                            try
                            {
                                BlockReference block = (BlockReference)entity;
                                ObjectId blockId = block.ObjectId;

                                AttributeCollection attColl = block.AttributeCollection;
                                foreach (ObjectId attrId3 in attColl)
                                {
                                    AttributeReference attRef = (AttributeReference)trans.GetObject(attrId3, OpenMode.ForRead);
                                    if (attRef.Tag.Equals("TERMNAME"))
                                    {
                                        if (attRef.TextString.Equals(BlockName))
                                        {
                                            myTable = block;
                                            // Every matching reference is updated, not just the
                                            // first one found.
                                            setLocation(myTable, trans, Quantity.ToString());
                                        }                                            
                                    }                                       
                                }
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception)
                            {

                            }
                        }
                    }
                }
                trans.Commit();
            }
            finally
            {
                trans.Dispose();
            }
        }

        /// <summary>
        /// Writes the given text into each QUANTITY attribute of the reference and leaves all other
        /// tags unchanged.
        /// </summary>
        private void setLocation(BlockReference BRforLocation, Transaction trans, string Unit)
        {
            AttributeCollection attColl = BRforLocation.AttributeCollection;
            foreach (ObjectId attrId2 in attColl)
            {
                AttributeReference attRef = (AttributeReference)trans.GetObject(attrId2, OpenMode.ForWrite);
                if (attRef.Tag.Equals("QUANTITY"))
                {
                    attRef.TextString = Unit;
                }                
            }
        }

        /// <summary>
        /// Find one of block by it's name
        /// </summary>
        private void ChangeTermDescription(string BlockName, string UnitDescription)
        {

            var cadobj = Application.DocumentManager.MdiActiveDocument;
            if (cadobj == null) return;
            var db = cadobj.Database;
            HostApplicationServices hs = HostApplicationServices.Current;

            // The walk has the same shape as findQuantity's: match TERMNAME against the panel name
            // across every block table record, then write through the helper.
            Transaction trans = db.TransactionManager.StartTransaction();
            try
            {
                BlockReference myTable;
                BlockTable myBlockTable = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (ObjectId recordId in myBlockTable)
                {
                    //this brings up a list of all of your block names
                    BlockTableRecord btr = trans.GetObject(recordId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId myEnt in btr)
                    {
                        // Get each entity within the Block Table
                        DBObject entity = trans.GetObject(myEnt, OpenMode.ForRead);
                        // determine if the value returned is a block reference
                        if (entity is BlockReference)
                        {
                            try
                            {
                                BlockReference block = (BlockReference)entity;
                                ObjectId blockId = block.ObjectId;

                                AttributeCollection attColl = block.AttributeCollection;
                                foreach (ObjectId attrId3 in attColl)
                                {
                                    AttributeReference attRef = (AttributeReference)trans.GetObject(attrId3, OpenMode.ForRead);
                                    if (attRef.Tag.Equals("TERMNAME"))
                                    {
                                        if (attRef.TextString.Equals(BlockName))
                                        {
                                            myTable = block;
                                            // Each reference whose TERMNAME equals the panel name
                                            // gets the new list, so repeated strips of one panel
                                            // stay in step.
                                            ChangeDescription(myTable, trans, UnitDescription);
                                        }
                                    }
                                }
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception)
                            {

                            }
                        }
                    }
                }
                trans.Commit();
            }
            finally
            {
                trans.Dispose();
            }
        }

        private void ChangeDescription(BlockReference BRforLocation, Transaction trans, string Unit)
        {
            AttributeCollection attColl = BRforLocation.AttributeCollection;
            foreach (ObjectId attrId2 in attColl)
            {
                AttributeReference attRef = (AttributeReference)trans.GetObject(attrId2, OpenMode.ForWrite);
                if (attRef.Tag.Equals("FULL DESCRIPTION"))
                {
                    // An empty description never overwrites stored text, and equal text is left as
                    // it is.
                    if (!attRef.TextString.Equals(Unit) && (!Unit.Equals("")))
                    {
                        attRef.TextString = Unit;
                    }
                }
            }
        }

        /// <summary>
        /// Find one of block by it's name
        /// </summary>
        private string findTermDescription(string BlockName, string UnitDescription)
        {
            // This runs its own transaction while the constructor's transaction is still open, and
            // it sees the drawing as it stands before the new references are added.
            var cadobj = Application.DocumentManager.MdiActiveDocument;

            string TermDescription = "";
            var db = cadobj.Database;
            HostApplicationServices hs = HostApplicationServices.Current;

            Transaction trans = db.TransactionManager.StartTransaction();
            try
            {
                BlockReference myTable;
                BlockTable myBlockTable = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (ObjectId recordId in myBlockTable)
                {
                    //this brings up a list of all of your block names
                    BlockTableRecord btr = trans.GetObject(recordId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId myEnt in btr)
                    {
                        // Get each entity within the Block Table
                        DBObject entity = trans.GetObject(myEnt, OpenMode.ForRead);
                        // determine if the value returned is a block reference
                        if (entity is BlockReference)
                        {
                            try
                            {
                                BlockReference block = (BlockReference)entity;
                                ObjectId blockId = block.ObjectId;

                                AttributeCollection attColl = block.AttributeCollection;
                                foreach (ObjectId attrId3 in attColl)
                                {
                                    AttributeReference attRef = (AttributeReference)trans.GetObject(attrId3, OpenMode.ForRead);
                                    if (attRef.Tag.Equals("TERMNAME"))
                                    {
                                        if (attRef.TextString.Equals(BlockName))
                                        {
                                            myTable = block;
                                            // When several references match, each non-empty
                                            // description replaces the previous one, so the last
                                            // one found in walk order is returned.
                                            if (!setDescription(myTable, trans, UnitDescription).Equals(""))
                                            {
                                                TermDescription = setDescription(myTable, trans, UnitDescription) + ",";
                                            }
                                            
                                        }
                                    }
                                }
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception)
                            {

                            }
                        }
                    }
                }
                trans.Commit();
            }
            finally
            {
                trans.Dispose();
            }

            if (TermDescription.Length > 0)
            {
                // This strips the comma added at the match. A stored value "LC,SC," becomes
                // "LC,SC,," and is trimmed back to "LC,SC,"; no match returns an empty string.
                TermDescription = TermDescription.Remove(TermDescription.Length - 1);
            }
            return TermDescription;

        }

        /// <summary>
        /// Returns the text of the last FULL DESCRIPTION attribute on the reference, or an empty
        /// string when it has none; the third argument is not read.
        /// </summary>
        private string setDescription(BlockReference BRforLocation, Transaction trans, string Unit)
        {
            string s = "";
            AttributeCollection attColl = BRforLocation.AttributeCollection;
            foreach (ObjectId attrId2 in attColl)
            {
                AttributeReference attRef = (AttributeReference)trans.GetObject(attrId2, OpenMode.ForWrite);
                if (attRef.Tag.Equals("FULL DESCRIPTION"))
                {
                    s = attRef.TextString;
                }
            }
            return s;
        }
        #endregion
        #region Variables
        /// <summary>
        /// Static fields are shared by every instance, so each construction replaces the name,
        /// direction, height, start number and position that earlier instances used.
        /// </summary>
        private static string PatchName;
        private static int Quantity;
        private static string Type;
        /// <summary>
        /// The default "F" applies only until the first constructor call assigns a direction.
        /// </summary>
        private static string Direction = "F";
        private string direction_A;
        private string direction_B;
        private static int Units = 1;
        private static int StartNumber = 1;
        /// <summary>
        /// This holds the dragged insertion point and is shared by the first block and every later
        /// block of the same strip.
        /// </summary>
        private static Point3d Position;
        private double RackInfo;
        private string PatchDepth;

        /// <summary>
        /// There is one connector type per box, in drawing order; index 0 goes to the first block
        /// and index i to the box shifted down by 4*i.
        /// </summary>
        private List<string> Types = new List<string>();
        #endregion
    }
}
