/*
 * Builds a numbered connector drawing in the active ZwCAD document and inserts it as block
 * references with attributes. The constructor stores its arguments in fields and makes sure six
 * layers exist. It then creates a uniquely named block for the first connector row, lets the user
 * drag it into place and inserts a reference at the chosen point. For each further selected type
 * it creates another block, with geometry shifted 4 units lower per row, and inserts it at the
 * same point. OneConnector and MultipleConnector only fill an entity collection, which the
 * constructor moves into the block record inside one transaction committed at the end.
 * findTermDescription reads the FULL DESCRIPTION already stored on references with a matching
 * TERMNAME, and ChangeTermDescription writes the combined connector list back to all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace CreatePanel
{
    /// <summary>
    /// All work happens in the constructor; the other members build geometry for it or scan block
    /// references keyed by their TERMNAME attribute and read or rewrite other attributes on the
    /// matches.
    /// </summary>
    class CreateTerm
    {
        /// <summary>
        /// Static, so shared by every instance and overwritten by each construction: "F" draws the
        /// caller's A and B labels and places TYPE in front, "R" draws fixed swapped labels.
        /// </summary>
        static string Direction = "F"; 
        /// <summary>
        /// Written as the TERMHEIGHT attribute text.
        /// </summary>
        static int Units = 1;
        /// <summary>
        /// Number drawn in the first row; extra row i shows StartNumber + i. Static and read
        /// directly by OneConnector, so it must be set before that call.
        /// </summary>
        static int StartNumber = 1;
        /// <summary>
        /// Selected connector types: element 0 goes on the first row, element i on extra row i, and
        /// all are joined into the FULL DESCRIPTION text.
        /// </summary>
        List<string> Types = new List<string>();
        /// <summary>
        /// Base of the generated block names and the TERMNAME value used to find references of the
        /// same termination.
        /// </summary>
        static string PatchName;
        static int Quantity;
        static String Type;
        /// <summary>
        /// Point returned by the drag; reused as the insertion point of every extra row, so all
        /// references of one run share a base point.
        /// </summary>
        static Point3d Position;
        /// <summary>
        /// Written as TERMWIDTH through ToString.
        /// </summary>
        double RackInfo;
        /// <summary>
        /// Written as TERMDEPTH unchanged.
        /// </summary>
        string PatchDepth;
        /// <summary>
        /// Labels drawn in the link between the two boxes of each row, but only when Direction is
        /// "F".
        /// </summary>
        string direction_A;
        string direction_B;

        /// <summary>
        /// Performs the whole creation during construction, and only when an active document
        /// exists. The drag happens while the block transaction is open, so block records,
        /// references and attributes are committed together at the end.
        /// </summary>
        public CreateTerm(string _NameOfPanel_TextBox, int _StartNumber_Term_TextBox, double _RackInfoTerm,
            string _DirectionTerm, int _UnitsTerm, string _TermDepth, List<string> _ListOfSelectedConns, string _Direction_A, string _Direction_B)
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

            // Created first because every entity and attribute below is assigned to one of these
            // layer names.
            IEnumerable<string> layer_array = new[]
                { "TermName", "TermNumber", "TermConn", "TermBorder", "TermDirection", "TermDepth" };


            var doc = Application.DocumentManager.MdiActiveDocument;
            // Without an active document no layer, block or reference is created.
            if (doc != null)
            {
                var db = doc.Database;
                var ed = doc.Editor;


                // Each missing layer is added in its own locked transaction and committed; for an
                // existing layer continue leaves a transaction that only read, and it is disposed
                // without a commit.
                for (int i = 0; i < layer_array.Count(); i++) // создание слоёв
                {
                    using (ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        using (Transaction acTrans = db.TransactionManager.StartTransaction())
                        {
                            LayerTable acLyrTbl = acTrans.GetObject(db.LayerTableId,
                                OpenMode.ForRead) as LayerTable;

                            if (acLyrTbl.Has(layer_array.ElementAt(i))) continue;
                            LayerTableRecord acLyrTblRec = new LayerTableRecord();

                            // Assign the layer a name
                            acLyrTblRec.Name = layer_array.ElementAt(i);


                            // Upgrade the Layer table for write
                            acLyrTbl.UpgradeOpen();

                            // Append the new layer to the Layer table and the transaction
                            ObjectId acObjId = acLyrTbl.Add(acLyrTblRec);
                            acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);

                            acTrans.Commit();
                        }
                    }
                }


                // Starts the transaction
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    // Name search starts at suffix 1; with PatchName "P1" and blocks P1_1 and P1_2
                    // already in the table, the loop below ends at P1_3.
                    string Name_Of_Block = (PatchName) + "_1";
                    // Fixed layout width: with RackWidth / 2 = 7 and every side shifted left by 1,
                    // the two boxes span x -8 to -5 and 3 to 6.
                    double RackWidth = 14;
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        // Create new Block Record
                        BlockTable acBlkTbl;
                        acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;


                        // Ends up holding the first free name, set either inside the loop or by
                        // the check after it.
                        string _Name_Of_Block = "";

                        // Throws for a name the database does not accept as a symbol name, before
                        // any record is added.
                        SymbolUtilityServices.ValidateSymbolName(Name_Of_Block, false);
                        while (acBlkTbl.Has(Name_Of_Block))
                        {
                            // Only the text after the last underscore is parsed, so an underscore
                            // inside PatchName does not affect the counter. That text is numeric
                            // because every candidate is built as "_" plus a number.
                            int separator = Name_Of_Block.LastIndexOf('_');
                            int Purenum = System.Convert.ToInt32(Name_Of_Block.Substring(separator + 1));
                            Purenum += 1;

                            Name_Of_Block = Name_Of_Block.Substring(0, separator) + "_" + Purenum;
                            _Name_Of_Block = Name_Of_Block;
                        }

                        // Covers the case where the first candidate was already free and the loop
                        // never ran.
                        if (!acBlkTbl.Has(Name_Of_Block))
                        {
                            _Name_Of_Block = Name_Of_Block;
                        }


                        BlockTableRecord acBlkTblRec = new BlockTableRecord();
                        acBlkTblRec.Name = _Name_Of_Block;


                        acBlkTbl.UpgradeOpen();
                        Application.UpdateScreen();
                        ObjectId blkRecId = acBlkTbl.Add(acBlkTblRec);
                        acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

                        // Collects the first row's lines and texts; OneConnector fills it, and the
                        // loop below appends each entity to the new record and registers it with
                        // the transaction.
                        DBObjectCollection ents = new DBObjectCollection();


                        // The return value is not needed because ents itself is filled.
                        OneConnector(PatchName, RackWidth, ents, Direction, direction_A, direction_B);
                        foreach (Entity ent in ents)
                        {
                            acBlkTblRec.AppendEntity(ent);
                            acBlkTblRec.Explodable = true;
                            // create the transaction and add the object to it
                            acTrans.AddNewlyCreatedDBObject(ent, true);
                        }


                        // The jig receives the id of the new block record and returns the chosen
                        // point through the out parameter; the prompt status then decides whether
                        // any reference is inserted.
                        MyBlockJig PutHereSomeBlock = new MyBlockJig();
                        PromptResult res = PutHereSomeBlock.DragMe(acBlkTblRec.ObjectId, out Point3d pointBlock);
                        // Stored statically so the extra rows below can reuse the same point.
                        Position = pointBlock;


                        // Read before any reference of the new block exists, so it reflects only
                        // terminations with this name that were placed earlier.
                        string str_array = "";
                        string OutputLine = "";
                        str_array =
                            findTermDescription(
                                PatchName, OutputLine); // берёт уже установленное описание в блоке (если оно есть)
                        var strOutputLine = "";
                        // Builds a comma-terminated list: Types LC and SC give "LC,SC,", and an
                        // empty Types list gives an empty string.
                        for (int i = 0; i < Types.Count(); i++)
                        {
                            strOutputLine = strOutputLine + Types.ElementAt(i) + ",";
                        }


                        // Earlier types stay first: a stored "LC,SC," plus a new type ST yields
                        // "LC,SC,ST,".
                        if (!str_array.Equals(""))
                        {
                            strOutputLine = str_array + strOutputLine;
                        } //объединяет уже взятое описание с новыми коннекторами (если такое есть)


                        // Only a confirmed drag inserts the first reference. The loop over the
                        // remaining types also runs only after a confirmed drag, and it uses the
                        // point the jig returned.
                        if (res.Status == PromptStatus.OK)
                        {
                            // Create and add block reference to Model space
                            var acBlkTblRec1 =
                                acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as
                                    BlockTableRecord;
                            Point3d pt1 = pointBlock;
                            BlockReference blockReference = new BlockReference(pt1, blkRecId);
                            acBlkTblRec1.AppendEntity(blockReference);
                            blockReference.BlockUnit = UnitsValue.Millimeters;

                            acTrans.AddNewlyCreatedDBObject(blockReference, true);

                            AttributeDefinition attDef1 = new AttributeDefinition();
                            // AttributeAdd is used only for its effect on the definition and the
                            // reference, and the instances are not kept. TERMNAME and TYPE are the
                            // only attributes given false for the boolean argument; all others get
                            // true.
                            new AttributeAdd(attDef1, 1.8, "TERMNAME", PatchName, "TermName",
                                new Point3d(-1, -1.8, 0), false, acBlkTblRec, acTrans, blockReference); //2 definition
                            AttributeDefinition attDef2 = new AttributeDefinition();

                            // LOCATION starts with an empty value on every row.
                            new AttributeAdd(attDef2, 1.8, "LOCATION", "", "TermName",
                                new Point3d(-1, -1.8, 0),
                                true, acBlkTblRec, acTrans, blockReference); //3 definition

                            // Any direction other than "F" takes the rear placement, although the
                            // row drawing adds labels only for "F" and "R". Front puts TYPE at x
                            // -8.7 (-7 - 1.7) and rear at x 6.4 (7 + 0.2 - 0.8), both 4 units
                            // below the base.
                            if (Direction.Equals("F"))
                            {
                                AttributeDefinition attDef12 = new AttributeDefinition();
                                // Requires Types to hold at least one entry; ElementAt throws on
                                // an empty list.
                                new AttributeAddFront(attDef12, 1.5, "TYPE",
                                    Types.ElementAt(0), "TermConn",
                                    new Point3d(-RackWidth / 2 - 1.7, -4, 0), false, acBlkTblRec, acTrans,
                                    blockReference);
                            }
                            else
                            {
                                AttributeDefinition attDef12 = new AttributeDefinition();
                                new AttributeAddRear(attDef12, 1.5, "TYPE",
                                    Types.ElementAt(0), "TermConn",
                                    new Point3d(RackWidth / 2 + 0.2 - 0.8, -4, 0), false, acBlkTblRec, acTrans,
                                    blockReference);
                            }

                            AttributeDefinition attDef31 = new AttributeDefinition();
                            // TERMHEIGHT and TERMWIDTH store Units and RackInfo as text.
                            new AttributeAdd(attDef31, 1.8, "TERMHEIGHT", Units.ToString(), "TermName",
                                new Point3d(-1, -1.8, 0),
                                true, acBlkTblRec, acTrans, blockReference); //3 definition

                            AttributeDefinition attDef32 = new AttributeDefinition();
                            new AttributeAdd(attDef32, 1.8, "TERMWIDTH", RackInfo.ToString(), "TermName",
                                new Point3d(-1, -1.8, 0),
                                true, acBlkTblRec, acTrans, blockReference); //3 definition

                            AttributeDefinition attDef5 = new AttributeDefinition();
                            // The first reference gets the combined list; ChangeTermDescription
                            // later writes the same text to every reference with this TERMNAME.
                            new AttributeAdd(attDef5, 1.8, "FULL DESCRIPTION", strOutputLine, "TermName",
                                new Point3d(-1, -1.8, 0),
                                true, acBlkTblRec, acTrans, blockReference); //3 definition
                            AttributeDefinition attDef33 = new AttributeDefinition();
                            new AttributeAdd(attDef33, 1.8, "TERMDEPTH", PatchDepth, "TermName",
                                new Point3d(-1, -1.8, 0),
                                true, acBlkTblRec, acTrans, blockReference); //3 definition
                        }

                        // Row i gets its own block record, geometry moved down by i * 4 and the
                        // number i + StartNumber. With StartNumber 5 and three types, the rows
                        // read 5, 6 and 7.
                        for (int i = 1;
                            res.Status == PromptStatus.OK && i < Types.Count();
                            i++) //количество определений от второго параметра на сторону и блока
                        {
                            // The search restarts at suffix 1 and moves past the blocks already
                            // added in this transaction, because the table's Has sees them.
                            string Name_Of_Block2 = (PatchName) + "_1";

                            string _Name_Of_Block2 = "";

                            SymbolUtilityServices.ValidateSymbolName(Name_Of_Block2,
                                false); // it is series of checking and expanding the quantity of blocks 
                            while (acBlkTbl.Has(Name_Of_Block2))
                            {
                                int separator = Name_Of_Block2.LastIndexOf('_');
                                int Purenum = System.Convert.ToInt32(Name_Of_Block2.Substring(separator + 1));
                                Purenum += 1;

                                Name_Of_Block2 = Name_Of_Block2.Substring(0, separator) + "_" + Purenum;
                                _Name_Of_Block2 = Name_Of_Block2;
                            }

                            if (!acBlkTbl.Has(Name_Of_Block2))
                            {
                                _Name_Of_Block2 = Name_Of_Block2;
                            }


                            BlockTableRecord acBlkTblRec2 = new BlockTableRecord();
                            acBlkTblRec2.Name = _Name_Of_Block2;


                            acBlkTbl.UpgradeOpen();
                            Application.UpdateScreen();
                            ObjectId blkRecId2 = acBlkTbl.Add(acBlkTblRec2);
                            acTrans.AddNewlyCreatedDBObject(acBlkTblRec2, true);

                            DBObjectCollection entsTwo = new DBObjectCollection();


                            // position -i * 4 moves the whole row down; k is one below the shown
                            // number because MultipleConnector draws k + 1 (i = 1, StartNumber 5
                            // gives k 5 and the label 6).
                            MultipleConnector(PatchName, RackWidth, entsTwo, 0 - (i * 4), (i + StartNumber - 1), Direction,
                                direction_A, direction_B);
                            foreach (Entity ent in entsTwo)
                            {
                                acBlkTblRec2.AppendEntity(ent);
                                acBlkTblRec2.Explodable = true;
                                // create the transaction and add the object to it
                                acTrans.AddNewlyCreatedDBObject(ent, true);
                            }


                            BlockTableRecord acBlkTblRec3 =
                                acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as
                                    BlockTableRecord;
                            // Same point as the first reference: the row offset lives inside the
                            // block geometry, not in the insertion point.
                            Point3d pt1 = Position;


                            BlockReference blockReference = new BlockReference(pt1,
                                blkRecId2);
                            acBlkTblRec3.AppendEntity(blockReference);
                            blockReference.BlockUnit = UnitsValue.Millimeters;

                            acTrans.AddNewlyCreatedDBObject(blockReference, true);

                            AttributeDefinition attDef1 = new AttributeDefinition();
                            // Positions follow the row offset; for i = 2, TERMNAME sits at y -9.8
                            // (-8 - 1.8) and TYPE at y -12.
                            new AttributeAdd(attDef1, 1.8, "TERMNAME", PatchName, "TermName",
                                new Point3d(-1, 0 - (i * 4) - 1.8, 0), false, acBlkTblRec2, acTrans,
                                blockReference);

                            AttributeDefinition attDef2 = new AttributeDefinition();
                            new AttributeAdd(attDef2, 1.8, "LOCATION", "", "TermName",
                                new Point3d(0, 0 - (i * 4) - 2, 0),
                                true, acBlkTblRec2, acTrans, blockReference);

                            if (Direction.Equals("F"))
                            {
                                AttributeDefinition attDef12 = new AttributeDefinition();
                                // Row i takes Types[i] as its TYPE text, at the same x rules as
                                // the first row.
                                new AttributeAddFront(attDef12, 1.5, "TYPE",
                                    Types.ElementAt(i), "TermConn",
                                    new Point3d(-RackWidth / 2 - 1.7, 0 - (i * 4) - 4, 0), false,
                                    acBlkTblRec2, acTrans,
                                    blockReference);
                            }
                            else
                            {
                                AttributeDefinition attDef12 = new AttributeDefinition();
                                new AttributeAddRear(attDef12, 1.5, "TYPE",
                                    Types.ElementAt(i), "TermConn",
                                    new Point3d(RackWidth / 2 + 0.2 - 0.8, 0 - (i * 4) - 4, 0), false,
                                    acBlkTblRec2, acTrans,
                                    blockReference);
                            }


                            AttributeDefinition attDef31 = new AttributeDefinition();
                            new AttributeAdd(attDef31, 1.8, "TERMHEIGHT", Units.ToString(), "TermName",
                                new Point3d(0, 0 - (i * 4) - 2, 0),
                                true, acBlkTblRec2, acTrans, blockReference); //3 definition

                            AttributeDefinition attDef32 = new AttributeDefinition();
                            new AttributeAdd(attDef32, 1.8, "TERMWIDTH", RackInfo.ToString(), "TermName",
                                new Point3d(0, 0 - (i * 4) - 2, 0),
                                true, acBlkTblRec2, acTrans, blockReference); //3 definition

                            AttributeDefinition attDef5 = new AttributeDefinition();
                            // FULL DESCRIPTION and TERMDEPTH keep the unshifted (-1, -1.8)
                            // position used on the first row.
                            new AttributeAdd(attDef5, 1.8, "FULL DESCRIPTION", strOutputLine, "TermName",
                                new Point3d(-1, -1.8, 0),
                                true, acBlkTblRec2, acTrans, blockReference); //3 definition


                            AttributeDefinition attDef33 = new AttributeDefinition();
                            new AttributeAdd(attDef33, 1.8, "TERMDEPTH", PatchDepth, "TermName",
                                new Point3d(-1, -1.8, 0),
                                true, acBlkTblRec2, acTrans, blockReference); //3 definition
                        }


                        // Runs while this transaction is still open and after every row is added.
                        // It updates all references whose TERMNAME equals PatchName, including
                        // ones placed in earlier runs.
                        ChangeTermDescription(PatchName,
                            strOutputLine); // меняет текст на блоках терминаций, так как здесь уже все коннекторы


                        // One commit saves the new records, their entities, the references and the
                        // attributes; if an exception escapes first, disposing the uncommitted
                        // transaction discards them all.
                        acTrans.Commit();
                    }
                }
            }
        }


//             .3333333-0.75-                   v     0,5
//              8              6  ---------------4
//              |              |     2      #######
//       -0.75->|              | 1.5 #######  2     | PositionOfBlock
//              5              7  --1--#   # 1.5     v
//              1              3   +     #                              
//              |              |         #
//       TOP    2              4
//              -              -
//              3              5
//              |              |
//              | PositionOfBlock (-2.5)
//      BOTTOM  4              6
//              ^              ^

        private DBObjectCollection OneConnector(string NameOfPatch, double RackWidth, DBObjectCollection ents,
            string Direction, string _A, string _B)
        {
            // Adds one row at y -0.5 to -3.5 to ents and returns the same collection. For
            // RackWidth 14, two 3 by 3 boxes (x -8 to -5 and 3 to 6) are joined by a line at y -2,
            // with a 2-unit stub outward on each side.
            Point3d[] pts = new Point3d[]
            {
                new Point3d(-RackWidth / 2 - 1, -0.5, 0),
                new Point3d(-RackWidth / 2 + 3 - 1, -0.5, 0),
                new Point3d(-RackWidth / 2 + 3 - 1, -3.5, 0),
                new Point3d(-RackWidth / 2 - 1, -3.5, 0),
            };

            // GetUpperBound(0) is the last index, 3 for four corners; wrapping nextvertex to 0
            // draws the closing edge from the fourth corner back to the first.
            int numVertices = pts.GetUpperBound(0);
            for (int i = 0; i <= numVertices; i++)
            {
                int nextvertex = i == numVertices ? 0 : i + 1;
                Line Ent = new Line(pts[i], pts[nextvertex]);
                Ent.Layer = "TermBorder";
                ents.Add(Ent);
            }

            Point3d[] pts1 = new Point3d[]
            {
                new Point3d(RackWidth / 2 - 3 - 1, -0.5, 0),
                new Point3d(RackWidth / 2 - 1, -0.5, 0),
                new Point3d(RackWidth / 2 - 1, -3.5, 0),
                new Point3d(RackWidth / 2 - 3 - 1, -3.5, 0),
            };

            // Both corner arrays hold four points, so the bound taken from pts also fits pts1.
            numVertices = pts.GetUpperBound(0);
            for (int i = 0; i <= numVertices; i++)
            {
                int nextvertex = i == numVertices ? 0 : i + 1;
                Line Ent = new Line(pts1[i], pts1[nextvertex]);
                Ent.Layer = "TermBorder";
                ents.Add(Ent);
            }

            // The link runs from the right box's left edge at x 3 to the left box's right edge at
            // x -5.
            Line Ent2 = new Line(new Point3d(RackWidth / 2 - 3 - 1, -2, 0), new Point3d(-RackWidth / 2 + 3 - 1, -2, 0));
            Ent2.Layer = "TermBorder";
            ents.Add(Ent2);
            Line Ent12 = new Line(new Point3d(-RackWidth / 2 - 1, -2, 0), new Point3d(-RackWidth / 2 - 3, -2, 0));
            Ent12.Layer = "TermBorder";
            ents.Add(Ent12);
            Line Ent13 = new Line(new Point3d(RackWidth / 2 - 1, -2, 0), new Point3d(RackWidth / 2 + 1, -2, 0));
            Ent13.Layer = "TermBorder";
            ents.Add(Ent13);

            MText myText = new MText();
            myText.Layer = "TermNumber";
            // The start point depends on digit count, measured from the left edge at x -8: three
            // digits start at -7.9 with height 1.4 and the MText width code \W0.9 narrowing them,
            // two digits at -7.5, one digit at -7.
            if (StartNumber > 99)
            {
                myText.Location = new Point3d(-RackWidth / 2 + 0.1 - 1, -1, 0);
                myText.TextHeight = 1.4;
                myText.Contents = "\\W0.9;" + StartNumber;
            }
            else if (StartNumber > 9)
            {
                myText.Location = new Point3d(-RackWidth / 2 + 0.5 - 1, -1, 0);
                myText.TextHeight = 1.5;

                myText.Contents = StartNumber.ToString();
            }

            else
            {
                myText.Location = new Point3d(-RackWidth / 2 + 1 - 1, -1, 0);
                myText.TextHeight = 1.5;
                myText.Contents = StartNumber.ToString();
            }

            ents.Add(myText);

            MText myText1 = new MText();
            myText1.Layer = "TermNumber";
            // The right box shows the same number, starting at x 3.1, 3.6 or 4.1 for three, two or
            // one digits.
            if (StartNumber > 99)
            {
                myText1.Location = new Point3d(RackWidth / 2 - 2.9 - 1, -1, 0);
                myText1.TextHeight = 1.4;
                myText1.Contents = "\\W0.9;" + StartNumber;
            }
            else if (StartNumber > 9)
            {
                myText1.Location = new Point3d(RackWidth / 2 - 2.4 - 1, -1, 0);
                myText1.TextHeight = 1.5;
                myText1.Contents = StartNumber.ToString();
            }
            else
            {
                myText1.Location = new Point3d(RackWidth / 2 - 1.9 - 1, -1, 0);
                myText1.TextHeight = 1.5;
                myText1.Contents = StartNumber.ToString();
            }

            ents.Add(myText1);

            // Front prints the caller's A label at x -4.5 and B label at x 2, inside the link
            // above the line; rear prints the fixed letters swapped, B left and A right; any other
            // direction adds no labels.
            if (Direction.Equals("F"))
            {
                MText myText_A = new MText();
                myText_A.Location = new Point3d(-RackWidth / 2 + 3.5 - 1, -2.2, 0);
                myText_A.TextHeight = 1;
                myText_A.Layer = "TermDirection";
                myText_A.Contents = _A;
                ents.Add(myText_A);

                MText myText_B = new MText();
                myText_B.Location = new Point3d(RackWidth / 2 - 4 - 1, -2.2, 0);
                myText_B.TextHeight = 1;
                myText_B.Layer = "TermDirection";
                myText_B.Contents = _B;
                ents.Add(myText_B);
            }
            else if (Direction.Equals("R"))
            {
                MText myText_A = new MText();
                myText_A.Location = new Point3d(-RackWidth / 2 + 3.5 - 1, -2.2, 0);
                myText_A.TextHeight = 1;
                myText_A.Layer = "TermDirection";
                myText_A.Contents = "B";
                ents.Add(myText_A);

                MText myText_B = new MText();
                myText_B.Location = new Point3d(RackWidth / 2 - 4 - 1, -2.2, 0);
                myText_B.TextHeight = 1;
                myText_B.Layer = "TermDirection";
                myText_B.Contents = "A";
                ents.Add(myText_B);
            }

            return ents;
        }

        /// <summary>
        /// Draws the same row as OneConnector, shifted down by position (the caller passes -i * 4),
        /// and numbered k + 1 instead of StartNumber. NameOfPatch is passed but not read in the
        /// body.
        /// </summary>
        private DBObjectCollection MultipleConnector(string NameOfPatch, double RackWidth, DBObjectCollection ents,
            double position, int k, string Direction, string _A, string _B)
        {
            Point3d[] pts = new Point3d[]
            {
                new Point3d(-RackWidth / 2 - 1, position - 0.5, 0),
                new Point3d(-RackWidth / 2 + 3 - 1, position - 0.5, 0),
                new Point3d(-RackWidth / 2 + 3 - 1, position - 3.5, 0),
                new Point3d(-RackWidth / 2 - 1, position - 3.5, 0),
            };

            int numVertices = pts.GetUpperBound(0);
            for (int i = 0; i <= numVertices; i++)
            {
                int nextvertex = i == numVertices ? 0 : i + 1;
                Line Ent = new Line(pts[i], pts[nextvertex]);
                Ent.Layer = "TermBorder";
                ents.Add(Ent);
            }

            Point3d[] pts1 = new Point3d[]
            {
                new Point3d(RackWidth / 2 - 3 - 1, position - 0.5, 0),
                new Point3d(RackWidth / 2 - 1, position - 0.5, 0),
                new Point3d(RackWidth / 2 - 1, position - 3.5, 0),
                new Point3d(RackWidth / 2 - 3 - 1, position - 3.5, 0),
            };

            numVertices = pts.GetUpperBound(0);
            for (int i = 0; i <= numVertices; i++)
            {
                int nextvertex = i == numVertices ? 0 : i + 1;
                Line Ent = new Line(pts1[i], pts1[nextvertex]);
                Ent.Layer = "TermBorder";
                ents.Add(Ent);
            }

            Line Ent2 = new Line(new Point3d(RackWidth / 2 - 3 - 1, position - 2, 0),
                new Point3d(-RackWidth / 2 + 3 - 1, position - 2, 0));
            Ent2.Layer = "TermBorder";
            ents.Add(Ent2);

            Line Ent12 = new Line(new Point3d(-RackWidth / 2 - 1, position - 2, 0),
                new Point3d(-RackWidth / 2 - 3, position - 2, 0));
            Ent12.Layer = "TermBorder";
            ents.Add(Ent12);

            Line Ent13 = new Line(new Point3d(RackWidth / 2 - 1, position - 2, 0),
                new Point3d(RackWidth / 2 + 1, position - 2, 0));
            Ent13.Layer = "TermBorder";
            ents.Add(Ent13);

            // The thresholds apply to k, so k < 9 covers shown numbers up to 9 and k < 99 those up
            // to 99, matching OneConnector's cases; k 99 shows 100 in the narrowed three-digit
            // layout.
            if (k < 9)
            {
                MText myText = new MText();
                myText.Location = new Point3d(-RackWidth / 2 + 1 - 1, position - 1, 0);
                myText.TextHeight = 1.5;
                myText.Layer = "TermNumber";
                myText.Contents = (k + 1).ToString();
                ents.Add(myText);
            }
            else if (k < 99)
            {
                MText myText = new MText();
                myText.Location = new Point3d(-RackWidth / 2 + 0.5 - 1, position - 1, 0);
                myText.TextHeight = 1.5;
                myText.Layer = "TermNumber";
                myText.Contents = (k + 1).ToString();
                ents.Add(myText);
            }
            else
            {
                MText myText = new MText();
                myText.Location = new Point3d(-RackWidth / 2 + 0.1 - 1, position - 1, 0);
                myText.TextHeight = 1.4;
                myText.Layer = "TermNumber";
                myText.Contents = "\\W0.9;" + (k + 1);
                ents.Add(myText);
            }


            if (k < 9)
            {
                MText myText1 = new MText();
                myText1.Location = new Point3d(RackWidth / 2 - 1.9 - 1, position - 1, 0);
                myText1.TextHeight = 1.5;
                myText1.Layer = "TermNumber";
                myText1.Contents = (k + 1).ToString();
                ents.Add(myText1);
            }
            else if (k < 99)
            {
                MText myText1 = new MText();
                myText1.Location = new Point3d(RackWidth / 2 - 2.4 - 1, position - 1, 0);
                myText1.TextHeight = 1.5;
                myText1.Layer = "TermNumber";
                myText1.Contents = (k + 1).ToString();
                ents.Add(myText1);
            }
            else
            {
                MText myText1 = new MText();
                myText1.Location = new Point3d(RackWidth / 2 - 2.9 - 1, position - 1, 0);
                myText1.TextHeight = 1.4;
                myText1.Layer = "TermNumber";
                myText1.Contents = "\\W0.9;" + (k + 1).ToString();
                ents.Add(myText1);
            }


            // Label rules match OneConnector, at y position - 2.2.
            if (Direction.Equals("F"))
            {
                MText myText_A = new MText();
                myText_A.Location = new Point3d(-RackWidth / 2 + 3.5 - 1, position - 2.2, 0);
                myText_A.TextHeight = 1;
                myText_A.Layer = "TermDirection";
                myText_A.Contents = _A;
                ents.Add(myText_A);

                MText myText_B = new MText();
                myText_B.Location = new Point3d(RackWidth / 2 - 4 - 1, position - 2.2, 0);
                myText_B.TextHeight = 1;
                myText_B.Layer = "TermDirection";
                myText_B.Contents = _B;
                ents.Add(myText_B);
            }
            else if (Direction.Equals("R"))
            {
                MText myText_A = new MText();
                myText_A.Location = new Point3d(-RackWidth / 2 + 3.5 - 1, position - 2.2, 0);
                myText_A.TextHeight = 1;
                myText_A.Layer = "TermDirection";
                myText_A.Contents = "B";
                ents.Add(myText_A);

                MText myText_B = new MText();
                myText_B.Location = new Point3d(RackWidth / 2 - 4 - 1, position - 2.2, 0);
                myText_B.TextHeight = 1;
                myText_B.Layer = "TermDirection";
                myText_B.Contents = "A";
                ents.Add(myText_B);
            }

            return ents;
        }

        /// <summary>
        /// Walks every block table record, including model space and block definitions, and every
        /// block reference in them. For each reference whose TERMNAME equals BlockName, setLocation
        /// writes Quantity into its QUANTITY attribute. The double parameter hides the static
        /// Quantity field; 3 is written as "3".
        /// </summary>
        void findQuantity(string BlockName,
            double Quantity) //finds block with the same name and replace the fixed quantity of terminators
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                var db = doc.Database;

                var hostApplicationServices = HostApplicationServices.Current;

                using (var transaction = db.TransactionManager.StartTransaction())
                {
                    var blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Each record is opened read-only, and enumerating it yields the ids of the
                    // entities it owns.
                    foreach (var btrId in blockTable)
                    {
                        var btr = transaction.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;

                        foreach (var objId in btr)
                        {
                            var obj = transaction.GetObject(objId, OpenMode.ForRead);
                            if (obj is BlockReference br)
                            {
                                // A ZwCAD runtime exception stops work on that reference's
                                // attributes only; the scan moves on to the next object.
                                try
                                {
                                    var brId = br.ObjectId;
                                    var retAttcol = br.AttributeCollection;
                                    foreach (ObjectId attId in retAttcol)
                                    {
                                        AttributeReference attref =
                                            (AttributeReference) transaction.GetObject(attId, OpenMode.ForRead);
                                        // Equals is an ordinal, case-sensitive match, so names
                                        // that differ only in case are not touched.
                                        if (attref.Tag.Equals("TERMNAME"))
                                        {
                                            if (attref.TextString.Equals(BlockName))
                                            {
                                                BlockReference blockReference = br;
                                                setLocation(blockReference, transaction,
                                                    Quantity.ToString()); 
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


                    // The commit keeps the QUANTITY values written through setLocation.
                    transaction.Commit();
                }
            }
        }


        /// <summary>
        /// Opens each attribute of the reference for write and sets every one tagged QUANTITY to
        /// Unit; attributes with other tags are left unchanged.
        /// </summary>
        private void setLocation(BlockReference BRforLocation, Transaction trans, string Unit)
        {
            AttributeCollection atts1 = BRforLocation.AttributeCollection;
            foreach (ObjectId attId in atts1)
            {
                AttributeReference attRef1 = (AttributeReference) trans.GetObject(attId, OpenMode.ForWrite);
                if (attRef1.Tag.Equals("QUANTITY"))
                {
                    attRef1.TextString = Unit;
                }
            }
        }

        /// <summary>
        /// Uses the same scan as findQuantity, but passes each matching reference to
        /// ChangeDescription, so FULL DESCRIPTION on every termination named BlockName becomes
        /// UnitDescription.
        /// </summary>
        void ChangeTermDescription(string BlockName,
            string UnitDescription) //finds current block, takes info from side and changes description
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                var db = doc.Database;

                var hostApplicationServices = HostApplicationServices.Current;

                using (var transaction = db.TransactionManager.StartTransaction())
                {
                    var blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    foreach (var btrId in blockTable)
                    {
                        var btr = transaction.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;

                        foreach (var objId in btr)
                        {
                            var obj = transaction.GetObject(objId, OpenMode.ForRead);
                            if (obj is BlockReference br)
                            {
                                try
                                {
                                    var brId = br.ObjectId;
                                    var retAttcol = br.AttributeCollection;
                                    foreach (ObjectId attId in retAttcol)
                                    {
                                        AttributeReference attref =
                                            (AttributeReference) transaction.GetObject(attId, OpenMode.ForRead);
                                        if (attref.Tag.Equals("TERMNAME"))
                                        {
                                            if (attref.TextString.Equals(BlockName))
                                            {
                                                BlockReference blockReference = br;
                                                ChangeDescription(blockReference, transaction, UnitDescription);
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


                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Writes Unit into each FULL DESCRIPTION attribute of the reference, opening every
        /// attribute for write along the way.
        /// </summary>
        private void ChangeDescription(BlockReference BRforLocation, Transaction trans, string Unit)
        {
            AttributeCollection atts1 = BRforLocation.AttributeCollection;
            foreach (ObjectId attId in atts1)
            {
                AttributeReference attRef1 = (AttributeReference) trans.GetObject(attId, OpenMode.ForWrite);
                if (attRef1.Tag.Equals("FULL DESCRIPTION"))
                {
                    // Skips the write when the text already matches or when Unit is empty, so an
                    // empty list never replaces a stored description.
                    if (!attRef1.TextString.Equals(Unit) && !Unit.Equals(""))
                    {
                        attRef1.TextString = Unit;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the FULL DESCRIPTION of the last matching reference met in the scan order, or an
        /// empty string when none matches or all are empty. The comma added per match and removed
        /// at the end cancel out, so a stored "LC,SC," comes back as "LC,SC,".
        /// </summary>
        string findTermDescription(string BlockName,
            string UnitDescription) //finds current block and takes its description
        {
            string str_arr = "";
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;

            var hostApplicationServices = HostApplicationServices.Current;

            using (var transaction = db.TransactionManager.StartTransaction())
            {
                var blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (var btrId in blockTable)
                {
                    var btr = transaction.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;

                    foreach (var objId in btr)
                    {
                        var obj = transaction.GetObject(objId, OpenMode.ForRead);
                        if (obj is BlockReference br)
                        {
                            try
                            {
                                var brId = br.ObjectId;
                                var retAttcol = br.AttributeCollection;
                                foreach (ObjectId attId in retAttcol)
                                {
                                    AttributeReference attref =
                                        (AttributeReference) transaction.GetObject(attId, OpenMode.ForRead);
                                    if (attref.Tag.Equals("TERMNAME"))
                                    {
                                        if (attref.TextString.Equals(BlockName))
                                        {
                                            BlockReference blockReference = br;
                                            // setDescription is called once to test for a
                                            // non-empty text and again to take it; each later
                                            // match overwrites the earlier result.
                                            if (!setDescription(blockReference, transaction, UnitDescription)
                                                .Equals(""))
                                            {
                                                str_arr = setDescription(blockReference, transaction, UnitDescription) +
                                                          ",";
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


                transaction.Commit();
            }

            if (str_arr.Length > 0)
            {
                // Removes only the comma added in the loop, leaving the stored text exactly as
                // read.
                str_arr = str_arr.Remove(str_arr.Length - 1);
            }

            return str_arr;
        }


        /// <summary>
        /// Returns the text of the reference's FULL DESCRIPTION attribute; if several carry that
        /// tag the last one wins, and with none the result is empty.
        /// </summary>
        private string setDescription(BlockReference BRforLocation, Transaction trans, string Unit)
        {
            string str_arr = "";
            AttributeCollection atts1 = BRforLocation.AttributeCollection;
            foreach (ObjectId attId in atts1)
            {
                AttributeReference attRef1 = (AttributeReference) trans.GetObject(attId, OpenMode.ForWrite);
                if (attRef1.Tag.Equals("FULL DESCRIPTION"))
                {
                    str_arr = attRef1.TextString;
                }
            }

            return str_arr;
        }
    }
}
