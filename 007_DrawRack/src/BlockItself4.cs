/*
 * Places one device as a new block inside a frame that is already drawn in model space. The
 * constructor first collects frame block references by their FRAMENAME and FRAMEVIEW attributes
 * and takes the first one that matches the requested name and view. It then defines a uniquely
 * named block holding a rectangle one row by unit slots in size, inserts it at the row and slot
 * offset from the frame's insertion point, and attaches SYSNAME, LOCATION, MODEL and other
 * attributes through Attribute_Add. After the commit, it rewrites the LOCATION attribute of the
 * model-space blocks whose SYSNAME matches. Helper methods read device dimensions from a SQLite
 * table and search or erase block references by attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using System.Xml;

namespace DrawRack
{
    /// <summary>
    /// All drawing happens in the constructor, so creating an instance adds a block definition and
    /// a block reference to the active drawing.
    /// </summary>
    class BlockItself4
    {
        double _width;
        double _height;
        double _depth;
        /// <summary>
        /// Set only by GetDimensionsFromDatabase, which also fills _width, _height and _depth from
        /// these three parts in that order.
        /// </summary>
        string[] _splitResult;
        Regex regex = new Regex("(\\d+)(.)");

        /// <summary>
        /// Row and Slot are 1-based, and unit is the number of slots the device spans. firstSide is
        /// measured along Y and secondSide along X; they are divided by frameRows and frameSlots to
        /// get cell sizes. frameSA "V" lays slots along X and rows along Y, and any other value
        /// swaps them. The location argument is replaced by the text built below once that step
        /// runs.
        /// </summary>
        public BlockItself4(double firstSide, double secondSide, double Row, string model, string sysname, string ip, string power, string view, string framename, string location, double unit, int Slot, string firstOption, string typeOfDevice, bool inchesPanels, List<string> options, List<string> hard_option, int frameRows, int frameSlots, string frameSA)
        {
            // Get the current document and database
            using (var docLock = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                var doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return;

                Database acCurDb = doc.Database;
                ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

                // Frame List
                List<Frame> frames = FindFrames();

                // Necessary declarations
                ObjectId idAttRef = ObjectId.Null;
                Point3d insertionPoint = new Point3d();

                using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);

                    // Only the first frame with the matching name and view is used. If none
                    // matches, ElementAt throws before the try below, so nothing is drawn and the
                    // exception leaves the constructor.
                    List<Frame> lin = frames.Where(x => x.FrameName == framename && x.View == view).ToList();
                    Frame ValueX = lin.ElementAt(0);
                    BlockReference acBlkRefr = (BlockReference)tr.GetObject(ValueX.Obj, OpenMode.ForRead);

                    // Copy the insert point and idAttRef
                    idAttRef = acBlkRefr.ObjectId;
                    // The frame's insertion point is the origin for every row and slot offset
                    // computed below.
                    insertionPoint = acBlkRefr.Position;

                    // Any exception inside this block is caught and ignored, and the transaction
                    // is still committed afterwards, so whatever was added before the failure
                    // stays in the drawing.
                    try
                    {
                        // Set the new block name
                        string newBlockName = model + "_1";
                        // Characters other than ASCII letters, digits, '.' and '_' are dropped,
                        // e.g. model "AB 12-X" gives "AB12X_1".
                        newBlockName = RemoveSpecialCharacters(newBlockName);

                        acBlkTbl = (BlockTable)tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                        string actualNewBlockName = "";

                        // Chech to see if the block name exists, and if it does, create one name different
                        do
                        {
                            SymbolUtilityServices.ValidateSymbolName(newBlockName, false);
                            // While the name is taken, the text after the last '_' is parsed and
                            // incremented and the earlier parts are rejoined with '_', so
                            // "AB12X_1" becomes "AB12X_2", then "AB12X_3", until Has returns
                            // false. The suffix is numeric because the name was built with "_1"
                            // and '_' survives the character filter.
                            if (acBlkTbl.Has(newBlockName))
                            {
                                string actualString = "";
                                string[] components = newBlockName.Split('_');
                                int len = components.Length;
                                int number = Convert.ToInt32(components[len - 1]);
                                number += 1;

                                for (int i = 0; i < len - 1; i++)
                                {
                                    actualString += components[i] + "_";
                                }
                                newBlockName = actualString + number.ToString();
                                actualNewBlockName = newBlockName;

                            }
                            else
                            {
                                actualNewBlockName = newBlockName;
                            }
                        } while (acBlkTbl.Has(newBlockName));


                        // Create new Block
                        BlockTableRecord deviceBlock = new BlockTableRecord();
                        // The loop leaves actualNewBlockName equal to the last candidate, which is
                        // not yet in the block table.
                        deviceBlock.Name = actualNewBlockName;

                        // Upgrade BlockTable to be written into
                        acBlkTbl.UpgradeOpen();
                        ZwSoft.ZwCAD.ApplicationServices.Application.UpdateScreen();
                        // Add new Block to the block table
                        ObjectId deviceBlockId = acBlkTbl.Add(deviceBlock);
                        // The record is registered with the transaction right after Add, so it is
                        // committed or discarded together with everything else.
                        tr.AddNewlyCreatedDBObject(deviceBlock, true);

                        DBObjectCollection entityColl = new DBObjectCollection();

                        // The outline is one cell of the frame. In the "V" layout it is one row
                        // high (firstSide / frameRows) and unit slots wide ((secondSide /
                        // frameSlots) * unit). For example, firstSide 100, frameRows 4, secondSide
                        // 200, frameSlots 10 and unit 2 give a rectangle 40 wide and 25 high. The
                        // other layout is one row wide and unit slots high. The fifth vertex
                        // repeats the first to close the outline.
                        Polyline rect = new Polyline();
                        if (frameSA == "V")
                        {
                            rect.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
                            rect.AddVertexAt(1, new Point2d(0, 0 + (firstSide / frameRows)), 0, 0, 0);
                            rect.AddVertexAt(2, new Point2d(0 + (secondSide / frameSlots) * unit, 0 + (firstSide / frameRows)), 0, 0, 0);
                            rect.AddVertexAt(3, new Point2d(0 + (secondSide / frameSlots) * unit, 0), 0, 0, 0);
                            rect.AddVertexAt(4, new Point2d(0, 0), 0, 0, 0);
                        }
                        else
                        {
                            rect.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
                            rect.AddVertexAt(1, new Point2d(0, 0 + (firstSide / frameSlots) * unit), 0, 0, 0);
                            rect.AddVertexAt(2, new Point2d(0 + (secondSide / frameRows), 0 + (firstSide / frameSlots) * unit), 0, 0, 0);
                            rect.AddVertexAt(3, new Point2d(0 + (secondSide / frameRows), 0), 0, 0, 0);
                            rect.AddVertexAt(4, new Point2d(0, 0), 0, 0, 0);
                        }
                        entityColl.Add(rect);

                        // Add the entities to the new block
                        foreach (ZwSoft.ZwCAD.DatabaseServices.Entity objEnt in entityColl)
                        {
                            // Each entity is appended to the block definition and then registered
                            // with the transaction; the block's base point is the rectangle's
                            // lower-left corner at (0,0).
                            deviceBlock.AppendEntity(objEnt);
                            deviceBlock.Explodable = true;
                            tr.AddNewlyCreatedDBObject(objEnt, true);
                        }

                        // Add new Block to Drawing.
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                        BlockReference deviceRef = null;

                        if (frameSA == "V")
                        {
                            // Slots advance along +X and rows are counted down from the top. With
                            // frameRows 4 and a row height of 25, Row 1 gets a Y offset of
                            // (4-1)*25 = 75; Slot 3 with a slot width of 20 gets an X offset of
                            // 40.
                            deviceRef = new BlockReference(new Point3d(acBlkRefr.Position.X + (secondSide / frameSlots) * (Slot - 1), acBlkRefr.Position.Y + ((frameRows - Row) * (firstSide / frameRows)), 0), deviceBlockId);
                        }
                        else
                        {
                            // Rows advance along +X and slots are counted down from the top. The
                            // extra (unit - 1) lowers a multi-slot device so it covers Slot
                            // through Slot+unit-1. For example, frameSlots 10, Slot 1 and unit 2
                            // give a Y offset of 8 slot heights, so the rectangle's top reaches 10
                            // slot heights.
                            deviceRef = new BlockReference(new Point3d(acBlkRefr.Position.X + (secondSide / frameRows) * (Row - 1), acBlkRefr.Position.Y + ((frameSlots - Slot - (unit - 1)) * (firstSide / frameSlots)), 0), deviceBlockId);
                        }
                        btr.AppendEntity(deviceRef);
                        deviceRef.BlockUnit = UnitsValue.Millimeters;
                        tr.AddNewlyCreatedDBObject(deviceRef, true);


                        // This is only a starting value. Every SYSNAME branch below reassigns it,
                        // and the final value also shifts the MODEL attribute.
                        double firstOptionHeight = (firstSide / frameRows) - 0.4;

                        // Build the location text from frame, row and slot(s)
                        string rowText = Convert.ToInt32(Row).ToString("D2");
                        // lastSlot is the last slot the device covers. Slot numbers below 10 get a
                        // leading zero by hand, while the row uses the D2 format. For example, Row
                        // 3, Slot 8 and unit 3 give lastSlot 10 and "<frame>, Row 03, Slots
                        // 08-10".
                        double lastSlot = Math.Truncate(Slot + unit - 1);
                        // A unit whose whole part is 1 counts as a single slot. The three
                        // multi-slot cases together cover every integer Slot and lastSlot, so
                        // location is always replaced here.
                        if (Math.Truncate(unit) == 1)
                        {
                            if (Slot < 10)
                            {
                                location = string.Format("{0}, Row {1}, Slot 0{2}", framename, rowText, Slot.ToString());
                            }
                            else
                            {
                                location = string.Format("{0}, Row {1}, Slot {2}", framename, rowText, Slot.ToString());
                            }
                        }
                        else
                        {
                            if (Slot < 10 && lastSlot < 10)
                            {
                                location = string.Format("{0}, Row {1}, Slots 0{2}-0{3}", framename, rowText, Slot.ToString(), lastSlot.ToString());
                            }
                            else if (Slot < 10 && lastSlot > 9)
                            {
                                location = string.Format("{0}, Row {1}, Slots 0{2}-{3}", framename, rowText, Slot.ToString(), lastSlot.ToString());
                            }
                            else if (Slot > 9)
                            {
                                location = string.Format("{0}, Row {1}, Slots {2}-{3}", framename, rowText, Slot.ToString(), lastSlot.ToString());
                            }
                        }

                        // Set the Attribute string
                        string attributeString = "";
                        attributeString = "SYSNAME";

                        // Create the SYSNAME ATTRIBUTE
                        AttributeDefinition ad = new AttributeDefinition();
                        // The SYSNAME text height is the cell's shorter side minus 0.4, then
                        // capped: 2.5 or more becomes 2, and zero or less becomes 1.8. A 25-high
                        // row gives 2, a 2.8-high row keeps 2.4, and a 0.3-high row gives 1.8.
                        // When the cell is wider than tall, the text point is centred and lowered
                        // by half the height; otherwise it is moved right by half the height and
                        // the last Attribute_Add argument is true.
                        if (frameSA == "V")
                        {
                            // The comparison uses one slot's width against one row's height,
                            // whatever the value of unit.
                            if (secondSide / frameSlots > firstSide / frameRows)
                            {
                                firstOptionHeight = (firstSide / frameRows) - 0.4;
                                if (firstOptionHeight >= 2.5)
                                {
                                    firstOptionHeight = 2;
                                }

                                if (firstOptionHeight <= 0)
                                {
                                    firstOptionHeight = 1.8;
                                }
                                Point3d insertPoint2 = new Point3d((secondSide / frameSlots) * unit / 2, (firstSide / frameRows) / 2 - (firstOptionHeight / 2), 0);
                                Attribute_Add Top = new Attribute_Add(ad, firstOptionHeight, attributeString, sysname, "FrameDeviceSysname", insertPoint2, false, deviceBlock, tr, deviceRef, false);
                            }
                            else
                            {
                                firstOptionHeight = (secondSide / frameSlots) - 0.4;
                                if (firstOptionHeight >= 2.5)
                                {
                                    firstOptionHeight = 2;
                                }

                                if (firstOptionHeight <= 0)
                                {
                                    firstOptionHeight = 1.8;
                                }
                                Point3d insertPoint2 = new Point3d((secondSide / frameSlots) * unit / 2 + (firstOptionHeight / 2), (firstSide / frameRows) / 2, 0);
                                Attribute_Add Top = new Attribute_Add(ad, firstOptionHeight, attributeString, sysname, "FrameDeviceSysname", insertPoint2, false, deviceBlock, tr, deviceRef, true);
                            }
                        }
                        else
                        {
                            // The same rules apply in the other layout, where a row is secondSide
                            // / frameRows wide and one slot is firstSide / frameSlots high. Here
                            // the Y centre uses the whole device height, (firstSide * unit) /
                            // frameSlots.
                            if (secondSide / frameRows > firstSide / frameSlots)
                            {
                                firstOptionHeight = (firstSide / frameSlots) - 0.4;
                                if (firstOptionHeight >= 2.5)
                                {
                                    firstOptionHeight = 2;
                                }

                                if (firstOptionHeight <= 0)
                                {
                                    firstOptionHeight = 1.8;
                                }
                                Point3d insertPoint2 = new Point3d(secondSide / frameRows - ((secondSide / frameRows) / 2), ((firstSide * unit) / (frameSlots) / 2) - (firstOptionHeight / 2), 0);
                                Attribute_Add Top = new Attribute_Add(ad, firstOptionHeight, attributeString, sysname, "FrameDeviceSysname", insertPoint2, false, deviceBlock, tr, deviceRef, false);
                            }
                            else
                            {
                                firstOptionHeight = (secondSide / frameRows) - 0.4;
                                if (firstOptionHeight >= 2.5)
                                {
                                    firstOptionHeight = 2;
                                }

                                if (firstOptionHeight <= 0)
                                {
                                    firstOptionHeight = 1.8;
                                }
                                Point3d insertPoint2 = new Point3d((secondSide / frameRows - ((secondSide / frameRows) / 2)) + (firstOptionHeight / 2), ((firstSide * unit) / (frameSlots) / 2), 0);
                                Attribute_Add Top = new Attribute_Add(ad, firstOptionHeight, attributeString, sysname, "FrameDeviceSysname", insertPoint2, false, deviceBlock, tr, deviceRef, true);
                            }
                        }
                        



                        // Create the LOCATION ATTRIBUTE
                        AttributeDefinition adLoc = new AttributeDefinition();
                        // The remaining attributes all use height 2, the point (0, 3, 0) in block
                        // coordinates and a seventh argument of true, unlike SYSNAME. LOCATION
                        // takes the text built above.
                        Attribute_Add Location = new Attribute_Add(adLoc, 2, "LOCATION", location, "FrameDeviceProperties", new Point3d(0, 3, 0), true, deviceBlock, tr, deviceRef);

                        // Create the FRAME ATTRIBUTE
                        AttributeDefinition adFrame = new AttributeDefinition();
                        // FRAME is created with an empty value.
                        Attribute_Add frame = new Attribute_Add(adFrame, 2, "FRAME", "", "FrameDeviceProperties", new Point3d(0, 3, 0), true, deviceBlock, tr, deviceRef);

                        // Create the MODEL ATTRIBUTE
                        AttributeDefinition adMod = new AttributeDefinition();
                        // MODEL is the only one of these placed elsewhere: at half of secondSide
                        // and firstSide, lowered by half the final SYSNAME text height.
                        Attribute_Add mod = new Attribute_Add(adMod, 2, "MODEL", model, "FrameDeviceProperties", new Point3d(secondSide / 2, firstSide / 2 - firstOptionHeight / 2, 0), true, deviceBlock, tr, deviceRef);

                        // Create the IP ATTRIBUTE
                        AttributeDefinition adIP = new AttributeDefinition();
                        Attribute_Add addIP = new Attribute_Add(adIP, 2, "IP", ip, "FrameDeviceProperties", new Point3d(0, 3, 0), true, deviceBlock, tr, deviceRef);

                        // Create the USER ATTRIBUTE
                        AttributeDefinition adUSER = new AttributeDefinition();
                        // USER is always set to "Yes".
                        Attribute_Add Use = new Attribute_Add(adUSER, 2, "USER", "Yes", "FrameDeviceProperties", new Point3d(0, 3, 0), true, deviceBlock, tr, deviceRef);

                        // Create the Power ATTRIBUTE
                        AttributeDefinition adPowe = new AttributeDefinition();
                        Attribute_Add Powe = new Attribute_Add(adPowe, 2, "POWER", power, "FrameDeviceProperties", new Point3d(0, 3, 0), true, deviceBlock, tr, deviceRef);

                        // Create the ATTRIBUTES for first option aka "Hard Option"
                        for (int i = 0; i < hard_option.Count; i++)
                        {
                            AttributeDefinition adHOp = new AttributeDefinition();
                            Attribute_Add HOp = new Attribute_Add(adHOp, 2, "HARD OPTION " + (i + 1).ToString(), hard_option.ElementAt(i), "FrameDeviceProperties", new Point3d(0, 3, 0), true, deviceBlock, tr, deviceRef);
                        }

                        // Create the ATTRIBUTES for options
                        for (int i = 0; i < options.Count; i++)
                        {
                            AttributeDefinition adOp = new AttributeDefinition();
                            Attribute_Add op = new Attribute_Add(adOp, 2, "OPTION " + (i + 1).ToString(), options.ElementAt(i), "FrameDeviceProperties", new Point3d(0, 3, 0), true, deviceBlock, tr, deviceRef);
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    // This commit runs whether the try block finished or an exception was
                    // swallowed.
                    tr.Commit();
                }

                // Call method to update the location of the block within the frame
                ChangeLocationOfBlock(sysname, location);
            }
        }

        /// <summary>
        /// Erases the block reference with the given id under its own document lock and
        /// transaction; the erase takes effect when the transaction commits.
        /// </summary>
        void DeleteBlockFromDrawing(ObjectId obj)
        {
            // Get the current document and database
            var acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null)
                return;

            Database acCurDb = acDoc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = acDoc.Editor;


            using (acDoc.LockDocument())
            {
                using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockReference bp = tr.GetObject(obj, OpenMode.ForWrite) as BlockReference;
                    bp.Erase(true);
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Collects model-space block references whose SYSNAME attribute equals Sysname with an
        /// ordinal, case-sensitive match. When Rack is true, the reference must also carry a RACK
        /// attribute, in either order relative to SYSNAME.
        /// </summary>
        List<ObjectId> SearchBlock(string Sysname, bool Rack)
        {
            var doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            List<ObjectId> myList = new List<ObjectId>();

            using (doc.LockDocument())
            {
                using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    foreach (ObjectId acObjId in acBlkTblRec)
                    {
                        // Only block references carry attributes, so other entities are skipped by
                        // their class name without being opened.
                        if (acObjId.ObjectClass.Name != "AcDbBlockReference")
                            continue;
                        {
                            BlockReference br = (BlockReference)tr.GetObject(acObjId, OpenMode.ForRead);

                            AttributeCollection attCol = br.AttributeCollection;
                            bool cond1 = false;
                            bool cond2 = false;

                            foreach (ObjectId attId in attCol)
                            {
                                AttributeReference attRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);

                                if (attRef.Tag.Equals("SYSNAME"))
                                {
                                    if (attRef.TextString.Equals(Sysname))
                                    {
                                        cond1 = true;
                                    }
                                }

                                if (Rack)
                                {
                                    if (attRef.Tag.Equals("RACK"))
                                    {
                                        cond2 = true;
                                    }
                                    // This check sits inside the attribute loop. Once both flags
                                    // are set, the same reference id is added again for every
                                    // remaining attribute, so the returned list can contain
                                    // duplicates.
                                    if ((cond1) && (cond2))
                                    {
                                        myList.Add(br.ObjectId);
                                    }
                                }
                                else
                                {
                                    if ((cond1))
                                    {
                                        myList.Add(br.ObjectId);
                                    }
                                }
                            }
                        }
                    }
                    tr.Commit();
                }
            }
            return myList;
        }

        /// <summary>
        /// Writes Location into the LOCATION attribute of each model-space block reference whose
        /// SYSNAME equals Sysname. It takes no document lock of its own, so the caller must already
        /// hold one, as the constructor does. Every block reference and each attribute it visits is
        /// opened for write.
        /// </summary>
        void ChangeLocationOfBlock(string Sysname, string Location)
        {
            // Get the current document and database
            var acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null)
                return;

            Database acCurDb = acDoc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = acDoc.Editor;

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                foreach (ObjectId acObjId in acBlkTblRec)
                {
                    if (acObjId.ObjectClass.Name != "AcDbBlockReference")
                        continue;
                    {
                        BlockReference br = (BlockReference)tr.GetObject(acObjId, OpenMode.ForWrite);

                        AttributeCollection attCol = br.AttributeCollection;
                        bool cond1 = false;
                        bool cond2 = false;
                        bool cond3 = false;
                        // This is a placeholder until a LOCATION attribute is found; it is only
                        // written to after cond3 is set.
                        AttributeReference attRefLocation = new AttributeReference();
                        foreach (ObjectId attId in attCol)
                        {
                            AttributeReference attRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForWrite);

                            if (attRef.Tag.Equals("SYSNAME"))
                            {
                                if (attRef.TextString.Equals(Sysname))
                                {
                                    cond1 = true;
                                }
                            }

                            if (attRef.Tag.Equals("LOCATION"))
                            {
                                cond3 = true;
                                attRefLocation = attRef; // LOCATION ATTRIBUTE
                            }

                            // Tag order does not matter, because the flags persist across
                            // attributes. As soon as both a matching SYSNAME and a LOCATION have
                            // been seen, the remembered LOCATION is rewritten and the loop stops.
                            if ((cond1) && (cond3))
                            {
                                attRefLocation.TextString = Location; // Replace the location attribute with this one, now updated
                                break;
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }

        // Method to get the Width Depth and Height of the Device
        void GetDimensionsFromDatabase(string model)
        {
            // Division of the string, in order to query the database
            Tuple<string, string> divisionOfModel = DivideFullModel(model);

            // Query the database with our necessary parameters.
            string WidthDepthHeight = DatabaseMethods.getInfoSQLite(divisionOfModel.Item1, "SELECT Width || '?' || Height || '?' || Depth from Full_Table WHERE upper(Manufacturer) =  '" + divisionOfModel.Item1.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" + divisionOfModel.Item2.ToUpper().Replace("'", "''") + "'");
            // The query joins Width, Height and Depth with '?' into one string, such as
            // "19?1.75?20", which is split here in that order. Manufacturer and model are matched
            // case-insensitively through upper(), and single quotes in them are doubled so they
            // stay inside the SQL string literals.
            _splitResult = WidthDepthHeight.Split('?');

            // XmlConvert parses with '.' as the decimal separator whatever the current culture; a
            // result with fewer than three parts makes the indexing throw.
            _width = XmlConvert.ToDouble(_splitResult[0]);
            _height = XmlConvert.ToDouble(_splitResult[1]);
            _depth = XmlConvert.ToDouble(_splitResult[2]);
        }

        // Method to split in order to correctly be able to query the database.
        Tuple<string, string> DivideFullModel(string model)
        {

            // The first space-separated word is the manufacturer, and the rest is rejoined with
            // single spaces, so "ABC X 200" gives ("ABC", "X 200"). A one-word model yields an
            // empty model part, and repeated spaces leave empty pieces that come back as extra
            // spaces.
            string[] splitParts = model.Split(' ');
            string manufacturer = splitParts[0];
            string modelPart = "";

            // Search the array without including manufacturer
            for (int i = 1; i < splitParts.Count(); i++)
            {
                modelPart += splitParts[i];
                // Breaking before the last separator keeps a trailing space off the joined model
                // part.
                if (i == splitParts.Count() - 1)
                    break;
                modelPart += " ";
            }
            return Tuple.Create(manufacturer, modelPart);
        }

        // Method for deleting special characters of the string. 
        public string RemoveSpecialCharacters(string str)
        {
            StringBuilder sb = new StringBuilder();
            string c = str;
            foreach (char i in c)
            {
                // Only ASCII letters and digits plus '.' and '_' are kept. '_' must stay because
                // the block naming loop splits on it to find the number suffix.
                if ((i >= '0' && i <= '9')
                    || (i >= 'A' && i <= 'Z')
                    || (i >= 'a' && i <= 'z')
                    || (i == '.') || (i == '_'))
                {
                    sb.Append(i);
                }
            }
            return sb.ToString();
        }     
        
        // Method for finding frames, in order to draw inside of them
        List<Frame> FindFrames()
        {
            // Every model-space block reference with a FRAMENAME attribute becomes a Frame that
            // holds that name and the reference id, and its View is taken from a FRAMEVIEW
            // attribute. A reference is added once for each FRAMENAME attribute it carries.
            List<Frame> listOfFrames = new List<Frame>();
            // Get the current document and database
            var acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = acDoc.Editor;

            using (acDoc.LockDocument())
            {
                using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    List<MText> myListOfMText = new List<MText>();

                    foreach (ObjectId acObjId in acBlkTblRec)
                    {
                        if (acObjId.ObjectClass.Name != "AcDbBlockReference")
                            continue;
                        {
                            BlockReference br = (BlockReference)tr.GetObject(acObjId, OpenMode.ForRead);
                            AttributeCollection attCol = br.AttributeCollection;
                            Frame newFrame = new Frame();

                            foreach (ObjectId attId in attCol)
                            {
                                AttributeReference attRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                                if (attRef.Tag == "FRAMENAME")
                                {
                                    newFrame.FrameName = attRef.TextString;
                                    newFrame.Obj = br.ObjectId;
                                    listOfFrames.Add(newFrame);
                                }
                                if (attRef.Tag == "FRAMEVIEW")
                                {
                                    newFrame.View = attRef.TextString;
                                }
                            }
                        }
                    }
                    tr.Commit();
                }
            }

            return listOfFrames;
        } 
        
    }
}
