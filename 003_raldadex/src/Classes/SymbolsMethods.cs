/*
 * Helpers for annotation symbols in model space: placing a draggable text note, finding block
 * references whose block name starts with a fixed prefix, reading their attributes into Symbol
 * objects, and editing attribute text, height, rotation and width factor. GetSymbols builds on
 * GetAllSymbols and then calls GetAttributeFromBlock once per tag, and each of those calls opens
 * its own transaction nested inside the outer one. The methods that write to the drawing lock the
 * active document first, while the read-only ones do not.
 */
using raldadex.Additional;
using raldadex.layers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using Document = ZwSoft.ZwCAD.ApplicationServices.Document;
using DocumentLock = ZwSoft.ZwCAD.ApplicationServices.DocumentLock;

namespace raldadex.Classes
{
    public static class SymbolsMethods
    {
        /// <summary>
        /// Creates an MText note at the origin with text height 6 on the note layer, then lets the
        /// user drag it into place. The transaction is committed whether the drag succeeds or is
        /// cancelled.
        /// </summary>
        public static void AddNoteToDrawing(string text)
        {
            // Get the current document and database
            Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            var ed = acDoc.Editor;

            // Lock the document
            using (DocumentLock acLckDoc = acDoc.LockDocument())
            {
                // The layer is created before the transaction starts because the new MText is
                // assigned to it further down.
                Layers.CreateLayerIfNotExists(acDoc, acCurDb, "GALRIRIOSymbolsNote");
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Open the Block table record Model space for write
                    BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                                    OpenMode.ForWrite) as BlockTableRecord;

                    // Create a new Mtext object with the specified text
                    using (MText acMText = new MText())
                    {
                        // The origin is only a starting point, since the drag jig moves the note
                        // from there.
                        acMText.Location = new Point3d(0, 0, 0);
                        acMText.Contents = text;
                        acMText.TextHeight = 6;
                        acMText.Layer = "GALRIRIOSymbolsNote";

                        // Add the MText object to the block table record and the transaction
                        acBlkTblRec.AppendEntity(acMText);
                        // The note is appended to model space and registered with the transaction
                        // before the drag, so the jig works on an object already in the database.
                        acTrans.AddNewlyCreatedDBObject(acMText, true);

                        // Create a TextPlacementJig instance with the current transaction, database, and MText object
                        var jig = new TextPlacementJig(acTrans, acCurDb, acMText);

                        // Start the drag operation
                        PromptResult result = ed.Drag(jig);

                        // If the user cancels the operation, remove the MText object
                        if (result.Status == PromptStatus.Cancel)
                        {
                            // Only a Cancel status erases the note, so any other status leaves it
                            // in the drawing.
                            acMText.Erase();
                        }
                    }

                    // Commit the transaction
                    acTrans.Commit();
                }
                // The screen is redrawn after the commit so that a placed or erased note shows
                // right away.
                ed.UpdateScreen();
            }

        }

        /// <summary>
        /// Scans model space and returns the ids of block references whose name starts with the
        /// symbol prefix. If none match, it returns an empty list.
        /// </summary>
        public static List<ObjectId> GetAllSymbols()
        {
            List<ObjectId> symbols = new List<ObjectId>();
            Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            // Start a transaction
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // Open the Block table record Model space for read
                BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                // Loop through the entities in the model space
                foreach (ObjectId acObjId in acBlkTblRec)
                {
                    // Check if the entity is a block reference
                    if (acObjId.ObjectClass.Name == "AcDbBlockReference")
                    {
                        BlockReference acBlkRef = acTrans.GetObject(acObjId, OpenMode.ForRead) as BlockReference;

                        // If the block name starts with "GALRIRIOSymbols", add it to the symbols list
                        if (((BlockTableRecord)acTrans.GetObject(acBlkRef.DynamicBlockTableRecord, OpenMode.ForRead)).Name.StartsWith("GALRIRIOSymbols") || acBlkRef.Name.StartsWith("GALRIRIOSymbols"))
                        {
                            symbols.Add(acBlkRef.Id);
                        }
                    }
                }
                acTrans.Commit();
            }

            return symbols;
        }

        /// <summary>
        /// Sets the height and width factor of every attribute of one block reference to absolute
        /// values. Rotation is changed relatively: the angle in degrees is converted to radians and
        /// added, so passing 90 adds π/2 and calling the method twice rotates twice. The cast
        /// throws if the id is not a block reference.
        /// </summary>
        public static void ChangeAttributeHeight(ObjectId id, double height, double angle, double narrowness)
        {
            // Get the current document and database
            Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            using (DocumentLock acLckDoc = acDoc.LockDocument())
            {
                // Start a transaction
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Open the Block table record Model space for read
                    BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                                    OpenMode.ForRead) as BlockTableRecord;
                    // Get the block reference from the object ID
                    BlockReference acBlkRef = (BlockReference)acTrans.GetObject(id, OpenMode.ForWrite);

                    // Get the attribute collection of the block reference
                    AttributeCollection attCol = acBlkRef.AttributeCollection;

                    // Loop through each attribute in the collection
                    foreach (ObjectId attId in attCol)
                    {
                        AttributeReference attRef = (AttributeReference)acTrans.GetObject(attId, OpenMode.ForWrite);

                        // Change the attribute height
                        attRef.Height = height;
                        //Change the attribute angle
                        attRef.Rotation = attRef.Rotation + (angle * Math.PI / 180.0);
                        // Change the attribute narrowness
                        attRef.WidthFactor = narrowness;
                    }

                    // Commit the transaction
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Builds one Symbol for each id found by GetAllSymbols and fills five fields from
        /// attributes looked up by tag. A tag the block does not carry yields an empty string, and
        /// an empty drawing gives an empty collection.
        /// </summary>
        public static ObservableCollection<Symbol> GetSymbols()
        {
            ObservableCollection<Symbol> symbols = new ObservableCollection<Symbol>();
            List<ObjectId> objIds = GetAllSymbols();
            Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;

            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                foreach (var objId in objIds)
                {
                    BlockReference acBlkRef = acTrans.GetObject(objId, OpenMode.ForRead) as BlockReference;
                    Symbol symb = new Symbol();
                    symb.ObjectId = objId;
                    // DWGName takes the reference's own Name, which for a dynamic block may not be
                    // the prefixed definition name that made it match.
                    symb.DWGName = acBlkRef.Name;
                    // Each of these calls reopens the block reference in its own transaction, so a
                    // symbol costs five separate attribute scans.
                    symb.Model = GetAttributeFromBlock(acCurDb, objId, "FULL MODEL");
                    symb.Location = GetAttributeFromBlock(acCurDb, objId, "LOCATION");
                    symb.Note = GetAttributeFromBlock(acCurDb, objId, "NOTE");
                    symb.Sysname = GetAttributeFromBlock(acCurDb, objId, "SYSNAME");
                    symb.Scale = GetAttributeFromBlock(acCurDb, objId, "SCALE");

                    symbols.Add(symb);
                }
                acTrans.Commit();
            }
            return symbols;
        }

        /// <summary>
        /// Returns the text of the first attribute whose tag matches exactly, or an empty string
        /// when no attribute matches. Because it starts its own transaction, it works both on its
        /// own and nested inside a caller's open transaction.
        /// </summary>
        public static string GetAttributeFromBlock(Database db, ObjectId objId, string tag)
        {
            string returnString = "";

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockReference blockReference = (BlockReference)trans.GetObject(objId, OpenMode.ForRead);
                AttributeCollection attributeCollection = blockReference.AttributeCollection;

                foreach (ObjectId attributeId in attributeCollection)
                {
                    AttributeReference attributeReference = (AttributeReference)trans.GetObject(attributeId, OpenMode.ForRead);

                    // The string comparison is ordinal and case-sensitive, so "note" does not
                    // match "NOTE".
                    if (attributeReference.Tag == tag)
                    {
                        returnString = attributeReference.TextString;
                        break;
                    }
                }
                trans.Commit();
            }
            return returnString;
        }

        /// <summary>
        /// Writes text into the first attribute whose tag matches exactly, inside a document lock.
        /// If no tag matches, the block is left unchanged but the transaction still commits.
        /// </summary>
        public static string SetAttributeFromBlock(Document doc, Database db, ObjectId objId, string tag, string text)
        {
            string returnString = "";
            using (doc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockReference blockReference = (BlockReference)trans.GetObject(objId, OpenMode.ForRead);
                    AttributeCollection attributeCollection = blockReference.AttributeCollection;

                    foreach (ObjectId attributeId in attributeCollection)
                    {
                        // Every attribute visited is opened for write before its tag is compared.
                        AttributeReference attributeReference = (AttributeReference)trans.GetObject(attributeId, OpenMode.ForWrite);

                        if (attributeReference.Tag == tag)
                        {
                            attributeReference.TextString = text;
                            break;
                        }
                    }
                    trans.Commit();
                }
                // The return value is always an empty string, and returning inside the using block
                // releases the document lock.
                return returnString;
            }
        }
    }
}
