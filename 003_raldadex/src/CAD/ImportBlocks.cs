/*
 * Places a named block from an external drawing into the current space as a scaled reference and
 * tags it with text attributes. Each placing overload locks the document, parses an "n:d" scale
 * ratio and calls InsertFile, which reads the DWG into a side database and copies the block in
 * under a fresh numbered name. The caller then positions the reference by drag or by a given
 * point, appends it, and adds SYSNAME, FULL MODEL, NOTE, LOCATION and SCALE attributes through
 * CreateAttributeReference before committing. Attributes must come after the reference is
 * positioned and in the database, since their height and placement come from its extents and
 * transform. A third overload only rescales an existing reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.Runtime;

using System.IO;
using ZwSoft.ZwCAD.Colors;
using raldadex.JIG;
using Color = ZwSoft.ZwCAD.Colors.Color;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using Exception = System.Exception;

namespace raldadex.CAD
{
    public static class ImportBlocks
    {
        /// <summary>
        /// _db, _doc and _sysname are shared by every call: the first SetBlock sets all three, the
        /// second only _db and _sysname, the third none, so they hold whatever the last placing
        /// call left.
        /// </summary>
        private static Database _db;
        private static Document _doc;
        private static string _sysname = "";
        /// <summary>
        /// Divisor for visible attribute height: a block 100 units tall in its extents gets text
        /// 100 / 20 = 5 units high.
        /// </summary>
        private static double textHeightValue = 20;

        /// <summary>
        /// Interactive placement: the user drags the new reference before it is appended. Returns
        /// Cancel if the drag is cancelled, otherwise OK.
        /// </summary>
        public static PromptStatus SetBlock(Document doc, Database db, Editor ed, string filePath, string fileName, string scaleFactor, string fullModel, string sysname, string blockName, string note, string location)
        {
            _sysname = sysname;

            _db = db;
            _doc = doc;

            // The document is locked before the transaction starts so the database can be
            // modified; the nested usings end the transaction before releasing the lock.
            using (doc.LockDocument())
            {
                using (var tr = doc.TransactionManager.StartTransaction())
                {
                    List<Attribute> attributes = new List<Attribute>();

                    bool isDynamic = false;


                    // check
                    double factor = 1;
                    try
                    {
                        // "n:d" becomes n divided by d, so "1:50" gives 0.02 and "2:1" gives 2. A
                        // string with no colon, a part that doesn't parse or a null string throws;
                        // the catch falls back to factor 1 and rewrites scaleFactor to "1:1" so
                        // the SCALE attribute matches the scale applied.
                        factor = Convert.ToDouble(scaleFactor.Split(':').ElementAt(0)) / Convert.ToDouble(scaleFactor.Split(':').ElementAt(1));
                    }
                    catch (Exception)
                    {
                        factor = 1;
                        scaleFactor = "1:1";
                    }


                    // Returns a reference at the origin, already scaled but not yet in any space;
                    // the caller must append it and register it with the transaction.
                    BlockReference br = InsertFile(filePath, fileName, db, tr, attributes, isDynamic, factor, blockName);

                    var jig = new JigBlockMove(br, false, 0);

                    // The drag runs before the reference is appended, so the position it ends at
                    // is the one the attributes below are computed from.
                    PromptResult dragResult = ed.Drag(jig);

                    // Only Cancel stops here; any other drag status goes on to insert. The
                    // reference was never appended, so no entity is left in the drawing.
                    if (dragResult.Status == PromptStatus.Cancel)
                    {
                        tr.Commit();
                        return PromptStatus.Cancel;
                    }

                    // The current space is opened for write to take the reference; the extra flags
                    // also open it if erased or on a locked layer.
                    BlockTableRecord curSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, true, true);
                    curSpace.AppendEntity(br);

                    string handle = br.Handle.Value.ToString();
                    // Attributes are added only after the reference is registered here and its
                    // position is final.
                    tr.AddNewlyCreatedDBObject(br, true);

                    // The numbers are offsets above the insertion point in units of each
                    // attribute's own height: SYSNAME 3, FULL MODEL, NOTE and LOCATION 2, SCALE 1.
                    // Only SYSNAME and FULL MODEL are visible; the rest are hidden with height
                    // 0.1.
                    CreateAttributeReference(tr, br, db, "SYSNAME", sysname, 3, true);
                    CreateAttributeReference(tr, br, db, "FULL MODEL", fullModel, 2, true);
                    CreateAttributeReference(tr, br, db, "NOTE", note, 2, false);
                    CreateAttributeReference(tr, br, db, "LOCATION", location, 2, false);

                    CreateAttributeReference(tr, br, db, "SCALE", scaleFactor, 1, false);
                    tr.Commit();
                }
            }


            return PromptStatus.OK;
        }

        /// <summary>
        /// Same as the first overload but places the reference at a given point with no drag, so it
        /// always returns OK.
        /// </summary>
        public static PromptStatus SetBlock(Document doc, Database db, Editor ed, string filePath, string fileName, Point3d position, string scaleFactor, string fullModel, string sysname, string blockName, string note, string location)
        {
            _sysname = sysname;

            _db = db;

            using (doc.LockDocument())
            {
                using (var tr = doc.TransactionManager.StartTransaction())
                {
                    List<Attribute> attributes = new List<Attribute>();

                    bool isDynamic = false;

                    // check
                    double factor = 1;
                    try
                    {
                        factor = Convert.ToDouble(scaleFactor.Split(':').ElementAt(0)) / Convert.ToDouble(scaleFactor.Split(':').ElementAt(1));
                    }
                    catch (Exception)
                    {
                        factor = 1;
                        scaleFactor = "1:1";
                    }

                    BlockReference br = InsertFile(filePath, fileName, db, tr, attributes, isDynamic, factor, blockName);
                    // Position is set before appending and before the attributes are created,
                    // because their alignment points are taken from the block transform.
                    br.Position = position;

                    BlockTableRecord curSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, true, true);
                    curSpace.AppendEntity(br);

                    string handle = br.Handle.Value.ToString();
                    tr.AddNewlyCreatedDBObject(br, true);

                    CreateAttributeReference(tr, br, db, "SYSNAME", sysname, 3, true);
                    CreateAttributeReference(tr, br, db, "FULL MODEL", fullModel, 2, true);
                    CreateAttributeReference(tr, br, db, "NOTE", note, 2, false);
                    CreateAttributeReference(tr, br, db, "LOCATION", location, 2, false);

                    CreateAttributeReference(tr, br, db, "SCALE", scaleFactor, 1, false);
                    tr.Commit();
                }
            }


            return PromptStatus.OK;
        }

        /// <summary>
        /// Rescales an existing reference found by symbol.ObjectId; it inserts nothing, adds no
        /// attributes and leaves the SCALE attribute text unchanged. Always returns OK.
        /// </summary>
        public static PromptStatus SetBlock(Document doc, Database db, Editor ed, Point3d position, string scaleFactor, Classes.Symbol symbol)
        {
            using (doc.LockDocument())
            {
                using (var tr = doc.TransactionManager.StartTransaction())
                {
                    List<Attribute> attributes = new List<Attribute>();

                    bool isDynamic = false;

                    // check
                    double factor = 1;
                    try
                    {
                        factor = Convert.ToDouble(scaleFactor.Split(':').ElementAt(0)) / Convert.ToDouble(scaleFactor.Split(':').ElementAt(1));
                    }
                    catch (Exception)
                    {
                        factor = 1;
                        scaleFactor = "1:1";
                    }

                    BlockReference br = (BlockReference)tr.GetObject(symbol.ObjectId, OpenMode.ForWrite);

                    // Uniform scale: X, Y and Z all get the parsed factor, replacing the previous
                    // scale factors.
                    Scale3d scale = new Scale3d(factor);
                    br.ScaleFactors = scale;
                    tr.Commit();
                }
            }


            return PromptStatus.OK;
        }

        /// <summary>
        /// Reads the DWG at filePath into a side database, copies its block named blockName into
        /// the current drawing under a new unique name, and returns an unappended reference to that
        /// copy at the origin with uniform scale.
        /// </summary>
        private static BlockReference InsertFile(string filePath, string fileName, Database dwgdb, Transaction tr,
                                                List<Attribute> attributes, bool isDynamic, double scaleFactor, string blockName)
        {
            // The side database starts empty and has no document; it is disposed when this method
            // returns, after its block has been copied.
            using (Database blkdb = new Database(false, true))
            {
                BlockTable bt = (BlockTable)tr.GetObject(dwgdb.BlockTableId, OpenMode.ForWrite, false);

                // Names follow the prefix, fileName and a four-digit counter starting at 0001.
                string blockRecordName = "GALRIRIOSymbols_" + fileName + "_0001";

                // look for prefix and increment it
                while (bt.Has(blockRecordName))
                {
                    // The counter is whatever follows the last underscore, so underscores inside
                    // fileName don't matter. Example: with GALRIRIOSymbols_valve_0001 and _0002
                    // taken, the loop ends at GALRIRIOSymbols_valve_0003. Past 9999 the counter
                    // grows to five digits and still parses.
                    int counterIndex = blockRecordName.LastIndexOf('_');
                    blockRecordName = blockRecordName.Substring(0, counterIndex) + "_" + (Convert.ToInt32(blockRecordName.Substring(counterIndex + 1), 10) + 1).ToString("D4");
                }

                ObjectIdCollection blkcol = new ObjectIdCollection();
                ObjectId blkId;
                // After the loop the name is free, so this branch reads the file and copies the
                // block.
                if (!bt.Has(blockRecordName))
                {
                    // read the DWG into a side database
                    blkdb.ReadDwgFile(filePath,
                                      System.IO.FileShare.Read, true, null);

                    // start a transaction in the new database
                    using (Transaction blktr = blkdb.TransactionManager.StartTransaction())
                    {
                        // open the block table
                        BlockTable blkTbl = (BlockTable)blktr.GetObject(blkdb.BlockTableId, OpenMode.ForRead);
                        // Looks up blockName in the side drawing's block table, so blockName must
                        // name a block defined in that file.
                        blkId = blkTbl[blockName];
                        blkcol.Add(blkId);
                        // close the transaction
                        blktr.Commit();
                    }

                    IdMapping iMap = new IdMapping();

                    // Copies the side database's blockName definition into this drawing as a new
                    // block table record named blockRecordName; the true argument keeps the side
                    // database intact.
                    blkId = dwgdb.Insert(blockName, blockRecordName, blkdb, true);
                }
                else
                {
                    blkId = bt[blockRecordName];
                }


                // Placed at the origin; callers move it by dragging or by setting Position.
                BlockReference br = new BlockReference(new Point3d(0, 0, 0), blkId);
                Scale3d scale = new Scale3d(scaleFactor);
                br.ScaleFactors = scale;

                return br;
            }

        }

        /// <summary>
        /// Adds a visible, middle-centre attribute definition of height 1 at the block's origin to
        /// btr and returns its id.
        /// </summary>
        private static ObjectId CreateAttributeDefinition(Transaction tr, BlockTableRecord btr, Database db, string tag, string text)
        {
            AttributeDefinition att = new AttributeDefinition();
            att.Position = new Point3d(0, 0, 0);
            att.Tag = tag;
            att.TextString = text;
            att.Height = 1;
            att.Visible = true;
            att.Justify = AttachmentPoint.MiddleCenter;
            btr.AppendEntity(att);
            tr.AddNewlyCreatedDBObject(att, true);

            return att.ObjectId;
        }

        /// <summary>
        /// Adds one attribute reference to blockRef with height and placement derived from the
        /// reference's current extents and transform; attributeNumber is the offset above the
        /// insertion point in text heights.
        /// </summary>
        private static void CreateAttributeReference(Transaction tr, BlockReference blockRef, Database db, string tag, string text, int attributeNumber, bool visible)
        {
            BlockTableRecord blockDefinition = (BlockTableRecord)tr.GetObject(blockRef.BlockTableRecord, OpenMode.ForWrite);
            using (AttributeReference attributeReference = new AttributeReference())
            {
                attributeReference.SetDatabaseDefaults(db);

                // Set the attribute properties (tag, number and location in referente a the block reference)
                attributeReference.Tag = tag;

                // Visible text is one twentieth of the extents height; hidden text is fixed at
                // 0.1. Example: extents from Y=0 to Y=40 give height 2.
                attributeReference.Height = visible ? ((blockRef.GeometricExtents.MaxPoint.Y - blockRef.GeometricExtents.MinPoint.Y) / textHeightValue) : 0.1;
                // With centred text the AlignmentPoint set below, not Position, fixes where the
                // text sits.
                attributeReference.HorizontalMode = TextHorizontalMode.TextCenter;
                // The point is set in block space and then moved by the block transform, so it
                // follows the reference's position, scale and rotation. The height is already
                // scaled, so the offset is divided by the scale to stay attributeNumber text heights.
                // It relies on the position already being final.
                attributeReference.AlignmentPoint = new Point3d(0, attributeReference.Height * attributeNumber / blockRef.ScaleFactors.Y, 0).TransformBy(blockRef.BlockTransform);

                attributeReference.TextString = text;
                // Hidden attributes still carry their text and can be read back by tag.
                attributeReference.Invisible = !visible;
                // Appended to the reference, then registered with the transaction so it is
                // committed with it.
                blockRef.AttributeCollection.AppendAttribute(attributeReference);
                tr.AddNewlyCreatedDBObject(attributeReference, true);
            }


        }

        /// <summary>
        /// Hides every attribute with this tag on references in the current space whose block name
        /// starts with "GALRIRIOSymbol". Other blocks are skipped.
        /// </summary>
        private static void ChangeVisibilityAttributeReference(Transaction tr, Database db, string tag)
        {
            BlockTableRecord curSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);

            foreach (ObjectId id in curSpace)
            {
                // The DXF class name check skips every entity that isn't a block reference before
                // casting.
                if (id.ObjectClass.Name == "AcDbBlockReference")
                {
                    //Retrieve the block
                    BlockReference br = (BlockReference)tr.GetObject(id, OpenMode.ForRead);

                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForWrite);

                    // The prefix matches the names InsertFile builds, so only blocks placed by
                    // this class are touched.
                    if (btr.Name.StartsWith("GALRIRIOSymbol"))
                    {
                        // Find attribute references with the given tag
                        AttributeCollection attributes = br.AttributeCollection;
                        foreach (ObjectId attributeId in attributes)
                        {
                            AttributeReference attributeReference = (AttributeReference)tr.GetObject(attributeId, OpenMode.ForRead);
                            if (attributeReference.Tag == tag)
                            {
                                // Upgraded to write only when the tag matches, so other attributes
                                // stay read-only.
                                attributeReference.UpgradeOpen();
                                attributeReference.Invisible = true;
                            }
                        }


                    }


                }
            }
        }
    }
}
