/*
 * Draws a numbered patch panel in the active drawing as a column of rows, and each row is its own
 * block definition with one block reference. The constructor does all the work. It first makes
 * sure five layers exist. It then builds the first row with OneConnector and lets the user drag it
 * into place with MyBlockJig. Each further row comes from MultipleConnector, drawn 4 units lower
 * inside its own definition but inserted at the same dragged point. Attributes are attached to
 * every reference. At the end, findQuantity uses setLocation to rewrite the QUANTITY attribute of
 * every reference whose PATCHNAME matches. The static StartNumber, Direction and Position carry
 * values from the constructor into the drawing helpers and the later rows, so they must be set
 * before OneConnector runs.
 */
using System.Windows.Documents;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using Exception = ZwSoft.ZwCAD.Runtime.Exception;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CreatePanel
{
    /// <summary>
    /// All drawing happens inside the constructor, so creating an instance performs the action, and
    /// the instance fields are read only during that call.
    /// </summary>
    class CreatePatch
    {
        /// <summary>
        /// These hold the constructor arguments, which the constructor copies once into locals and
        /// statics before drawing.
        /// </summary>
        private string nameOfPatch, type, direction, pdirection_A, pdirection_B, patchDepth;
        private double rackInfo;
        private int quantity, startNumber, units;
        private static double MinY;
        private static String PatchName;
        private static String Type;
        /// <summary>
        /// The static fields are shared by every instance. The constructor overwrites Direction,
        /// Units and StartNumber before any drawing, so these defaults never reach the drawing.
        /// </summary>
        private static String Direction = "F";
        private static int Units = 1;
        /// <summary>
        /// Holds the insertion point from the last drag. Every later row reference of the same
        /// panel is inserted here, so all rows share one base point and differ only by the offsets
        /// inside their definitions.
        /// </summary>
        private static Point3d Position;
        /// <summary>
        /// The number shown on the first row. OneConnector reads it directly, and later rows count
        /// up from it.
        /// </summary>
        private static int StartNumber;
        
        /// <summary>
        /// quantity is the number of rows and startNumber is the number shown on the first row.
        /// direction is compared with "F" and "R" to choose labels and the TYPE attribute variant.
        /// rackInfo, units and patchDepth only end up as attribute text.
        /// </summary>
        public CreatePatch(string _NameOfPatch, int _StartNumber, string _Type, int _Quantity, double _RackInfo,
            string _Direction, int _Units, string _PatchDepth, string _pDirection_A, string _pDirection_B)
        {
                nameOfPatch = _NameOfPatch; 
                startNumber = _StartNumber;
                type = _Type;
                rackInfo = _RackInfo;
                quantity = _Quantity;
                pdirection_A = _pDirection_A;
                pdirection_B = _pDirection_B;
                direction = _Direction;
                units = _Units;
                patchDepth = _PatchDepth;

            // The entities and attributes created later set their Layer by these names, so the
            // layers have to exist before anything is drawn.
            List<string> layers = new List<string>();
            layers.Add("PatchName");
            layers.Add("PatchNumber");
            layers.Add("PatchConn");
            
            layers.Add("PatchBorder");
            layers.Add("PatchDirection");

            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            Database db = doc.Database;
            Editor ed = doc.Editor;
            // Each layer is checked under its own lock and transaction. The transaction is
            // committed only when a layer was added; otherwise it ends uncommitted after only
            // reading the table.
            for (int i = 0; i < layers.Count(); i++)
            {
                using (doc.LockDocument())
                {
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {

                        LayerTable lt = (LayerTable)transaction.GetObject(db.LayerTableId, OpenMode.ForRead);
                        if (!lt.Has(layers.ElementAt(i)))
                        {
                            LayerTableRecord ltr = new LayerTableRecord();
                            ltr.Name = layers.ElementAt(i);

                            // The layer table was opened for read, so it must be upgraded before
                            // Add can write to it.
                            lt.UpgradeOpen();
                            ObjectId llid = lt.Add(ltr);
                            transaction.AddNewlyCreatedDBObject(ltr, true);

                            transaction.Commit();
                        }
                    } 
               } 
           }
           // Everything below runs in one transaction. No block definition or reference is saved
           // until the Commit at the end, so a cancelled drag leaves the drawing unchanged apart
           // from the layers.
           using (Application.DocumentManager.MdiActiveDocument.LockDocument())

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {

                string name = nameOfPatch;
                double RackInfo = rackInfo;
                int quantity0 = quantity;
                StartNumber = startNumber;
                Type = type;
                Direction = direction;
                Units = units;


                // The first candidate definition name is the panel name plus "_1", so a panel
                // named P starts from P_1.
                string PatchName_1 = name + "_1";
                double RackWidth = 14;
                
                BlockTable bt = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                string finalName1 = "";
                // ValidateSymbolName throws for a name the drawing cannot hold. While the
                // candidate already exists, the digits after the last underscore are parsed and
                // incremented. For example, with P_1 and P_2 defined, the search goes P_1, then
                // P_2, then P_3, which is free and becomes finalName1. Only the last underscore is
                // searched, so underscores inside the panel name itself do not matter.
                do
                {
                    SymbolUtilityServices.ValidateSymbolName(PatchName_1, false);
                    if (bt.Has(PatchName_1))
                    {
                        int separator1 = PatchName_1.LastIndexOf('_');
                        int countR2 = Convert.ToInt32(PatchName_1.Substring(separator1 + 1));
                        countR2++;
                        PatchName_1 = PatchName_1.Substring(0, separator1) + "_" + countR2;
                        finalName1 = PatchName_1;
                    }
                    else
                    {
                        finalName1 = PatchName_1;
                    }
                } while (bt.Has(PatchName_1));

                
                // The definition is added to the block table before the drag, because the jig is
                // handed its ObjectId to preview.
                BlockTableRecord btr = new BlockTableRecord();
                btr.Name = finalName1;

                
                bt.UpgradeOpen();

                Application.UpdateScreen();
                ObjectId blockId = bt.Add(btr);
                transaction.AddNewlyCreatedDBObject(btr, true);

                
                DBObjectCollection ents = new DBObjectCollection();

                // OneConnector fills ents in place with the first row's geometry. Its return value
                // is the same collection, so the caller ignores it.
                OneConnector(name, RackWidth, ents, Direction, pdirection_A, pdirection_B);

                foreach (Entity acEnt in ents)
                {
                    btr.AppendEntity(acEnt);
                    btr.Explodable = true;
                    transaction.AddNewlyCreatedDBObject(acEnt, true);
                }

                MyBlockJig MyBlkJig = new MyBlockJig();

                Point3d InsPt;
                // InsPt is kept in the static Position even when the drag is cancelled. If the
                // drag does not end with OK, the transaction is left uncommitted and no row is
                // inserted.
                PromptResult pr = MyBlkJig.DragMe(btr.ObjectId, out InsPt);
                Position = InsPt;
                if (pr.Status != PromptStatus.OK) return;

                if (pr.Status == PromptStatus.OK)
                {
                    // Model space is opened for write so the reference can be appended at the
                    // dragged point. The reference's BlockUnit is set to centimeters.
                    BlockTableRecord ms = (BlockTableRecord)transaction.GetObject(bt[BlockTableRecord.ModelSpace],
                OpenMode.ForWrite);
                    BlockReference blkref = new BlockReference(InsPt, blockId);

                    ms.AppendEntity(blkref);
                    blkref.BlockUnit = UnitsValue.Centimeters;

                    transaction.AddNewlyCreatedDBObject(blkref, true);

                    // Seven attributes are attached through AttributeAdd and its Front and Rear
                    // variants. Each call receives a new definition, a text height, a tag, a
                    // value, a layer, a position, a flag, the block definition, the transaction
                    // and the reference. PATCHNAME carries the panel name that findQuantity later
                    // matches on. QUANTITY starts as the row count and is overwritten there.
                    AttributeDefinition attdef1 = new AttributeDefinition();
                    AttributeAdd attdef1add = new AttributeAdd(attdef1, 1.8, "PATCHNAME", name, "PatchName", new Point3d(-1, -1.8, 0.0), false, btr, transaction, blkref);

                    AttributeDefinition attdef2 = new AttributeDefinition();
                    AttributeAdd attdef2add = new AttributeAdd(attdef2, 1.8, "LOCATION", "", "PatchName", new Point3d(-1, -1.8, 0.0), true, btr, transaction, blkref);

                    AttributeDefinition attdef3 = new AttributeDefinition();
                    AttributeAdd attdef3add = new AttributeAdd(attdef3, 1.8, "QUANTITY", quantity0.ToString(), "PatchName", new Point3d(-1, -1.8, 0.0), true, btr, transaction, blkref);

                    // With RackWidth 14, the front TYPE attribute sits at x -8.7, just left of the
                    // left square at -8. The rear one sits at x 6.4, just right of the right
                    // square's edge at 6.
                    if (Direction.Equals("F"))
                    {
                        AttributeDefinition attdef4 = new AttributeDefinition();
                        AttributeAddFront attdef4add = new AttributeAddFront(attdef4, 1.5, "TYPE", Type, "PatchConn", new Point3d(-RackWidth / 2 - 1.7, -4, 0.0), false, btr, transaction, blkref);
                    }
                    else
                    {
                        AttributeDefinition attdef4 = new AttributeDefinition();
                        AttributeAddRear attdef4add = new AttributeAddRear(attdef4, 1.5, "TYPE", Type, "PatchConn", new Point3d(RackWidth / 2 + 0.2 - 0.8, -4, 0.0), false, btr, transaction, blkref);
                    }

                    AttributeDefinition attdef5 = new AttributeDefinition();
                    AttributeAdd attdef5add = new AttributeAdd(attdef5, 1.8, "PATCHHEIGHT", Units.ToString(), "PatchName", new Point3d(-1, -1.8, 0.0), true, btr, transaction, blkref);

                    AttributeDefinition attdef6 = new AttributeDefinition();
                    AttributeAdd attdef6add = new AttributeAdd(attdef6, 1.8, "PATCHWIDTH", RackInfo.ToString(), "PatchName", new Point3d(-1, -1.8, 0.0), true, btr, transaction, blkref);

                    AttributeDefinition attdef7 = new AttributeDefinition();
                    AttributeAdd attdef7add = new AttributeAdd(attdef7, 1.8, "PATCHDEPTH", patchDepth, "PatchName", new Point3d(-1, -1.8, 0.0), true, btr, transaction, blkref);
                }

                // Rows 1 to quantity0 - 1 are added here. With a quantity of 0 or 1 the loop does
                // not run, and the panel keeps only its first row.
                for (int i = 1; i < quantity0; i++)
                {
                    // The name search restarts from "_1" for every row. Definitions added earlier
                    // in this same transaction are already in the table, so if the first row took
                    // P_3, this row moves on to P_4.
                    string PatchName_2 = name + "_1";

                    BlockTable bt2 = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                    string finalName2 = "";
                    do
                    {
                        SymbolUtilityServices.ValidateSymbolName(PatchName_1, false);
                        if (bt2.Has(PatchName_2))
                        {
                            int separator2 = PatchName_2.LastIndexOf('_');
                            int countR2 = Convert.ToInt32(PatchName_2.Substring(separator2 + 1));
                            countR2++;
                            PatchName_2 = PatchName_2.Substring(0, separator2) + "_" + countR2;
                            finalName2 = PatchName_2;
                        }
                        else
                        {
                            finalName2 = PatchName_2;
                        }
                    } while (bt2.Has(PatchName_2));


                    BlockTableRecord btr2 = new BlockTableRecord();
                    btr2.Name = finalName2;

                    bt2.UpgradeOpen();

                    Application.UpdateScreen();
                    ObjectId rowBlockId = bt2.Add(btr2);
                    transaction.AddNewlyCreatedDBObject(btr2, true);

                    DBObjectCollection ents2 = new DBObjectCollection();

                    // Row i is drawn 4i units below the first row. k is i + StartNumber - 1, and
                    // MultipleConnector shows k + 1. With StartNumber 5, row 1 shows 6 and row 2
                    // shows 7.
                    MultipleConnector(name, RackWidth, ents2, (0 - i * 4), (i + StartNumber - 1), Direction, pdirection_A, pdirection_B);

                    foreach (Entity acEnt2 in ents2)
                    {
                        btr2.AppendEntity(acEnt2);
                        btr2.Explodable = true;
                        transaction.AddNewlyCreatedDBObject(acEnt2, true);
                    }

                    BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(bt[BlockTableRecord.ModelSpace],
                OpenMode.ForWrite);
                    // The reference is inserted at the stored Position rather than a new point, so
                    // the row lands below the first one only because of the offset inside its
                    // definition.
                    BlockReference blkref2 = new BlockReference(Position, rowBlockId);

                    modelSpace.AppendEntity(blkref2);
                    blkref2.BlockUnit = UnitsValue.Centimeters;

                    transaction.AddNewlyCreatedDBObject(blkref2, true);

                    AttributeDefinition attDef1 = new AttributeDefinition();
                    // These attribute positions follow the row offset: PATCHNAME sits at y -4i -
                    // 1.8 and TYPE at -4i - 4.
                    AttributeAdd attdef1add = new AttributeAdd(attDef1, 1.8, "PATCHNAME", name, "PatchName", new Point3d(-1, ((0 - (i)) * 4) - 1.8, 0.0), false, btr2, transaction, blkref2);

                    AttributeDefinition attdef2 = new AttributeDefinition();
                    AttributeAdd attdef2add = new AttributeAdd(attdef2, 1.8, "LOCATION", "", "PatchName", new Point3d(0, ((0 - (i))) * 4 - 2, 0.0), true, btr2, transaction, blkref2);

                    AttributeDefinition attdef3 = new AttributeDefinition();
                    AttributeAdd attdef3add = new AttributeAdd(attdef3, 1.8, "QUANTITY", quantity0.ToString(), "PatchName", new Point3d(0, ((0 - (i)) * 4 - 2), 0.0), true, btr2, transaction, blkref2);

                    if (Direction.Equals("F"))
                    {
                        AttributeDefinition attdef4 = new AttributeDefinition();
                        AttributeAddFront attdef4add = new AttributeAddFront(attdef4, 1.5, "TYPE", Type, "PatchConn", new Point3d(-RackWidth / 2 - 1.7, ((0 - i) * 4 - 4), 0.0), false, btr2, transaction, blkref2);
                    }
                    else
                    {
                        AttributeDefinition attdef4 = new AttributeDefinition();
                        AttributeAddRear attdef4add = new AttributeAddRear(attdef4, 1.5, "TYPE", Type, "PatchConn", new Point3d(RackWidth / 2 + 0.2 - 0.8, ((0 - i) * 4 - 4), 0.0), false, btr2, transaction, blkref2);
                    }

                    AttributeDefinition attdef5 = new AttributeDefinition();
                    AttributeAdd attdef5add = new AttributeAdd(attdef5, 1.8, "PATCHHEIGHT", Units.ToString(), "PatchName", new Point3d(0, ((0 - (i)) * 4 - 2), 0.0), true, btr2, transaction, blkref2);

                    AttributeDefinition attdef6 = new AttributeDefinition();
                    AttributeAdd attdef6add = new AttributeAdd(attdef6, 1.8, "PATCHWIDTH", RackInfo.ToString(), "PatchName", new Point3d(0, ((0 - (i)) * 4 - 2), 0.0), true, btr2, transaction, blkref2);
                    
                    AttributeDefinition attdef7 = new AttributeDefinition();
                    AttributeAdd attdef7add = new AttributeAdd(attdef7, 1.8, "PATCHDEPTH", patchDepth, "PatchName", new Point3d(-1, -1.8, 0.0), true, btr2, transaction, blkref2);

                }
                // The value passed is the last number on the panel; StartNumber 5 with quantity 3
                // gives 7. It becomes the QUANTITY text of every reference carrying this panel
                // name. The call runs before the Commit below, so its own transaction is nested
                // inside this one.
                findQuantity(name, (StartNumber + quantity0) - 1);

                transaction.Commit();

            }
        }

        /// <summary>
        /// Adds the first row's geometry with the row's top edge at y -0.5. The row has two 3 by 3
        /// squares, three horizontal lines, a number in each square and, for "F" or "R", two
        /// direction labels. With RackWidth 14, the left square spans x -8 to -5, the right square
        /// x 3 to 6, and both span y -0.5 to -3.5. Returns the same ents collection it was given.
        /// </summary>
        private DBObjectCollection OneConnector(string NameOfPatch, double RackWidth, DBObjectCollection ents,
            string Direction, string _A, string _B)
        {
            double RackHeight = -0.5;
            Point3d[] LeftPoints = { new Point3d(-RackWidth / 2 - 1, RackHeight, 0),
                                      new Point3d(-RackWidth / 2 + 3 - 1, RackHeight, 0),
                                      new Point3d(-RackWidth / 2 + 3 - 1, RackHeight - 3, 0),
                                      new Point3d(-RackWidth / 2 - 1, RackHeight - 3, 0)};

            // The upper bound is 3 for the four corners. next wraps the last corner back to 0, so
            // four lines close the square.
            int NumOfLeftPoints = LeftPoints.GetUpperBound(0);
            for (int i = 0; i <= NumOfLeftPoints; i++)
            {
                int next = (i == NumOfLeftPoints) ? 0 : (i + 1);

                Line leftside = new Line(LeftPoints[i], LeftPoints[next]);
                leftside.Layer = "PatchBorder";
                ents.Add(leftside);
            }
            Point3d[] RightPoints = { new Point3d(RackWidth / 2 - 3 - 1, RackHeight, 0),
                                      new Point3d(RackWidth / 2 - 1, RackHeight, 0),
                                      new Point3d(RackWidth / 2 - 1, RackHeight - 3, 0),
                                      new Point3d(RackWidth / 2 - 3 - 1, RackHeight - 3, 0)};

            // Both arrays hold four points, so the left array's bound also fits the right square.
            int NumOfRightPoints = LeftPoints.GetUpperBound(0);
            for (int i = 0; i <= NumOfRightPoints; i++)
            {
                int next = (i == NumOfRightPoints) ? 0 : (i + 1);

                Line RightSide = new Line(RightPoints[i], RightPoints[next]);
                RightSide.Layer = "PatchBorder";
                ents.Add(RightSide);
            }
            // At y -2, the middle of the squares, one line joins the squares' inner edges from x 3
            // to -5. Two stubs run outward, from -8 to -10 and from 6 to 8.
            Line leftLine = new Line(new Point3d((RackWidth / 2 - 3) - 1, RackHeight - 1.5, 0),
                new Point3d(-RackWidth / 2 + 3 - 1, RackHeight - 1.5, 0));
            leftLine.Layer = "PatchBorder";
            ents.Add(leftLine);

            Line leftLine2 = new Line(new Point3d(-RackWidth / 2 - 1, RackHeight - 1.5, 0), 
                new Point3d(-RackWidth / 2 - 3, RackHeight - 1.5, 0));
            leftLine2.Layer = "PatchBorder";
            ents.Add(leftLine2);

            Line rightLine = new Line(new Point3d(RackWidth / 2 - 1, RackHeight - 1.5, 0),
                new Point3d(RackWidth / 2 + 1, RackHeight - 1.5, 0));
            rightLine.Layer = "PatchBorder";
            ents.Add(rightLine);

            MText leftNumber = new MText();
            leftNumber.Layer = "PatchNumber";
            // The left number's placement depends on the number of digits. Three digits get height
            // 1.4 and the MText width code \W0.9, which narrows the glyphs. The x positions are
            // -7.9 for three digits, -7.5 for two and -7 for one.
            if (StartNumber > 99)
            {
                leftNumber.Location = new Point3d(-RackWidth / 2 + 0.1 - 1, -1, 0);
                leftNumber.TextHeight = 1.4;
                leftNumber.Contents = "\\W0.9;" + StartNumber.ToString();
            }
            else if (StartNumber > 9)
            {
                leftNumber.Location = new Point3d(-RackWidth / 2 + 0.5 - 1, -1, 0);
                leftNumber.TextHeight = 1.5;
                leftNumber.Contents = StartNumber.ToString();
            }
            else
            {
                leftNumber.Location = new Point3d(-RackWidth / 2 + 1 - 1, -1, 0);
                leftNumber.TextHeight = 1.5;
                leftNumber.Contents = StartNumber.ToString();
            }
            ents.Add(leftNumber);
            
            MText rightNumber = new MText();
            rightNumber.Layer = "PatchNumber";
            // The right number follows the same digit cases, at x 3.1 for three digits, 3.6 for
            // two and 4.1 for one.
            if (StartNumber > 99)
            {
                rightNumber.Location = new Point3d(RackWidth / 2 - 2.9 - 1, -1, 0);
                rightNumber.TextHeight = 1.4;
                rightNumber.Contents = "\\W0.9;" + StartNumber.ToString();
            }
            else if (StartNumber > 9)
            {
                rightNumber.Location = new Point3d(RackWidth / 2 - 2.4 - 1, -1, 0);
                rightNumber.TextHeight = 1.5;
                rightNumber.Contents = StartNumber.ToString();
            }
            else
            {
                rightNumber.Location = new Point3d(RackWidth / 2 - 1.9 - 1, -1, 0);
                rightNumber.TextHeight = 1.5;
                rightNumber.Contents = StartNumber.ToString();
            }
            ents.Add(rightNumber);

            // "F" writes the caller's labels, _A on the left and _B on the right. "R" writes the
            // fixed texts B on the left and A on the right. Any other Direction adds no labels.
            // Labels sit at y -2.2, at x -4.5 and 2.
            if (Direction.Equals("F"))
            {
                MText patchDirection_A = new MText();
                patchDirection_A.Location = new Point3d(-RackWidth / 2 + 3.5 - 1, RackHeight - 1.7, 0);
                patchDirection_A.TextHeight = 1;
                patchDirection_A.Layer = "PatchDirection";
                patchDirection_A.Contents = _A;
                ents.Add(patchDirection_A);

                MText patchDirection_B = new MText();
                patchDirection_B.Location = new Point3d(RackWidth / 2 - 4 - 1, RackHeight - 1.7, 0);
                patchDirection_B.TextHeight = 1;
                patchDirection_B.Layer = "PatchDirection";
                patchDirection_B.Contents = _B;
                ents.Add(patchDirection_B);
            }
            else if (Direction.Equals("R"))
            {
                MText patchDirection_A = new MText();
                patchDirection_A.Location = new Point3d(-RackWidth / 2 + 3.5 - 1, RackHeight - 1.7, 0);
                patchDirection_A.TextHeight = 1;
                patchDirection_A.Layer = "PatchDirection";
                patchDirection_A.Contents = "B";
                ents.Add(patchDirection_A);

                MText patchDirection_B = new MText();
                patchDirection_B.Location = new Point3d(RackWidth / 2 - 4 - 1, RackHeight - 1.7, 0);
                patchDirection_B.TextHeight = 1;
                patchDirection_B.Layer = "PatchDirection";
                patchDirection_B.Contents = "A";
                ents.Add(patchDirection_B);
            }
            return ents;
        }

        /// <summary>
        /// Draws the same layout as OneConnector, shifted down by position (-4i for row i) and
        /// numbered k + 1 instead of StartNumber. For example, position -8 puts the squares from y
        /// -8.5 to -11.5, the lines at -10 and the numbers at -9. position - 2 equals RackHeight -
        /// 1.5, so the lines meet the squares at their middle just as in the first row.
        /// </summary>
        private DBObjectCollection MultipleConnector(string NameOfPatch, double RackWidth, DBObjectCollection ents, double position, int k,
            string Direction, string _A, string _B)
        {
            double RackHeight = position - 0.5;
            Point3d[] LeftPoints = { new Point3d(-RackWidth / 2 - 1, RackHeight, 0),
                                      new Point3d(-RackWidth / 2 + 3 - 1, RackHeight, 0),
                                      new Point3d(-RackWidth / 2 + 3 - 1, RackHeight - 3, 0),
                                      new Point3d(-RackWidth / 2 - 1, RackHeight - 3, 0)};

            int NumOfLeftPoints = 3;
            for (int i = 0; i <= NumOfLeftPoints; i++)
            {
                int next = (i == NumOfLeftPoints) ? 0 : (i + 1);

                Line leftside = new Line(LeftPoints[i], LeftPoints[next]);
                leftside.Layer = "PatchBorder";
                ents.Add(leftside);
            }
            Point3d[] RightPoints = { new Point3d(RackWidth / 2 - 3 - 1, RackHeight, 0),
                                      new Point3d(RackWidth / 2 - 1, RackHeight, 0),
                                      new Point3d(RackWidth / 2 - 1, RackHeight - 3, 0),
                                      new Point3d(RackWidth / 2 - 3 - 1, RackHeight - 3, 0)};

            int NumOfRightPoints = 3;
            for (int i = 0; i <= NumOfRightPoints; i++)
            {
                int next = (i == NumOfRightPoints) ? 0 : (i + 1);

                Line RightSide = new Line(RightPoints[i], RightPoints[next]);
                RightSide.Layer = "PatchBorder";
                ents.Add(RightSide);
            }

            Line leftLine = new Line(new Point3d(RackWidth / 2 - 3 - 1, position - 2, 0),
                new Point3d(-RackWidth / 2 + 3 - 1, position - 2, 0));
            leftLine.Layer = "PatchBorder";
            ents.Add(leftLine);

            Line leftLine2 = new Line(new Point3d(-RackWidth / 2 - 1, position - 2, 0),
                new Point3d(-RackWidth / 2 - 3, position - 2, 0));
            leftLine2.Layer = "PatchBorder";
            ents.Add(leftLine2);

            Line rightLine = new Line(new Point3d(RackWidth / 2 - 1, position - 2, 0), 
                new Point3d(RackWidth / 2 + 1, position - 2, 0));
            rightLine.Layer = "PatchBorder";
            ents.Add(rightLine);
            
            // The thresholds on k test the shown value k + 1. k < 9 covers shown values 1 to 9,
            // and k < 99 covers 10 to 99. These cases and their x positions match OneConnector's
            // digit cases.
            if (k < 9)
            {
                MText leftNumber = new MText();
                leftNumber.Location = new Point3d(-RackWidth / 2 + 1 - 1, position - 1, 0);
                leftNumber.TextHeight = 1.5;
                leftNumber.Layer = "PatchNumber";
                leftNumber.Contents = (k + 1).ToString();
                ents.Add(leftNumber);
            }
            else if (k < 99)
            {
                MText leftNumber = new MText();
                leftNumber.Location = new Point3d(-RackWidth / 2 + 0.5 - 1, position-1, 0);
                leftNumber.TextHeight = 1.5;
                leftNumber.Layer = "PatchNumber";
                leftNumber.Contents = (k + 1).ToString();
                ents.Add(leftNumber);
            }
            else
            {
                MText leftNumber = new MText();
                leftNumber.Location = new Point3d(-RackWidth / 2 + 0.1 - 1, position - 1, 0);
                leftNumber.TextHeight = 1.4;
                leftNumber.Layer = "PatchNumber";
                leftNumber.Contents = "\\W0.9;" + (k + 1).ToString();
                ents.Add(leftNumber);
            }

            if (k < 9)
            {
                MText rightNumber = new MText();
                rightNumber.Location = new Point3d(RackWidth / 2 - 1.9 - 1, position - 1, 0);
                rightNumber.TextHeight = 1.5;
                rightNumber.Layer = "PatchNumber";
                rightNumber.Contents = (k + 1).ToString();
                ents.Add(rightNumber);
            }
            else if (k < 99)
            {
                MText rightNumber = new MText();
                rightNumber.Location = new Point3d(RackWidth / 2 - 2.4 - 1, position - 1, 0);
                rightNumber.TextHeight = 1.5;
                rightNumber.Layer = "PatchNumber";
                rightNumber.Contents = (k + 1).ToString();
                ents.Add(rightNumber);
            }
            else
            {
                MText rightNumber = new MText();
                rightNumber.Location = new Point3d(RackWidth / 2 - 2.9 - 1, position - 1, 0);
                rightNumber.TextHeight = 1.4;
                rightNumber.Layer = "PatchNumber";
                rightNumber.Contents = "\\W0.9;" + (k + 1).ToString();
                ents.Add(rightNumber);
            }

            // The direction labels use the same rules and x positions as in OneConnector, placed
            // 2.2 units below this row's offset.
            if (Direction.Equals("F"))
            {
                MText patchDirection_A = new MText();
                patchDirection_A.Location = new Point3d(-RackWidth / 2 + 3.5 - 1, RackHeight - 1.7, 0);
                patchDirection_A.TextHeight = 1;
                patchDirection_A.Layer = "PatchDirection";
                patchDirection_A.Contents = _A;
                ents.Add(patchDirection_A);

                MText patchDirection_B = new MText();
                patchDirection_B.Location = new Point3d(RackWidth / 2 - 4 - 1, RackHeight - 1.7, 0);
                patchDirection_B.TextHeight = 1;
                patchDirection_B.Layer = "PatchDirection";
                patchDirection_B.Contents = _B;
                ents.Add(patchDirection_B);
            }
            else if (Direction.Equals("R"))
            {
                MText patchDirection_A = new MText();
                patchDirection_A.Location = new Point3d(-RackWidth / 2 + 3.5 - 1, RackHeight - 1.7, 0);
                patchDirection_A.TextHeight = 1;
                patchDirection_A.Layer = "PatchDirection";
                patchDirection_A.Contents = "B";
                ents.Add(patchDirection_A);

                MText patchDirection_B = new MText();
                patchDirection_B.Location = new Point3d(RackWidth / 2 - 4 - 1, RackHeight - 1.7, 0);
                patchDirection_B.TextHeight = 1;
                patchDirection_B.Layer = "PatchDirection";
                patchDirection_B.Contents = "A";
                ents.Add(patchDirection_B);
            }
            return ents;
        }
        
        /// <summary>
        /// Walks every block table record, including model space, layouts and block definitions,
        /// and every block reference inside them. For each reference whose PATCHNAME text equals
        /// BlockName, setLocation writes Quantity into QUANTITY. Because matching is by text,
        /// references from earlier panels with the same name are rewritten too. Quantity is
        /// formatted with ToString, so 7 becomes "7".
        /// </summary>
        private void findQuantity(string BlockName, double Quantity)
        {
            BlockReference blockrefForSetLocation;
            
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            var databse = doc.Database;
            var hostApplicationServices = HostApplicationServices.Current;
            using (var transaction = databse.TransactionManager.StartTransaction())
            {
                var blockTable = transaction.GetObject(databse.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (ObjectId block in blockTable)
                {
                    var blockTableRecord = transaction.GetObject(block, OpenMode.ForRead) as BlockTableRecord;
                    foreach (var id in blockTableRecord)
                    {
                        var dbObj = transaction.GetObject(id, OpenMode.ForRead);
                        if (dbObj is BlockReference)
                        {
                            // Exception here means the ZwCAD runtime exception through the using
                            // alias. Only that type is swallowed, and the search moves on to the
                            // next reference; exceptions of other types leave the method.
                            try
                            {
                                var blockRef = (BlockReference)dbObj;
                                var id1 = blockRef.ObjectId;
                                var attribs = blockRef.AttributeCollection;
                                foreach (ObjectId attId in attribs)
                                {
                                    var attRef = (AttributeReference)transaction.GetObject(attId, OpenMode.ForRead);
                                    if (attRef.Tag.Equals("PATCHNAME"))
                                    {
                                        if (attRef.TextString.Equals(BlockName))
                                        {
                                            blockrefForSetLocation = blockRef;
                                            setLocation(blockrefForSetLocation, transaction, Quantity.ToString());
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                // Committing keeps the writes made by setLocation; without it they would be rolled
                // back when the transaction is disposed.
                transaction.Commit();
            }
        }
        /// <summary>
        /// Opens each attribute of the reference for write in the caller's transaction and replaces
        /// the QUANTITY text with Unit, leaving other tags alone. A reference without a QUANTITY
        /// attribute is left unchanged.
        /// </summary>
        private void setLocation(BlockReference BRforLocation, Transaction trans, string Unit)
        {
            var attribs2 = BRforLocation.AttributeCollection;
            foreach (ObjectId attId in attribs2)
            {
                AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForWrite);
                if (attRef.Tag.Equals("QUANTITY"))
                {
                    attRef.TextString = Unit;
                }
            }
        }
    }
}
