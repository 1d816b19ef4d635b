/*
 * Lines up a chain of block references next to a chosen main block, either stacked downward or
 * placed side by side to the right. The user picks the main block and then a selection set.
 * Non-block entities are skipped, and the blocks are ordered by their SYSNAME attribute text. Each
 * block is then moved in turn, positioned from the geometry of the block placed just before it.
 * Edges are read from the Line entities of exploded copies of the blocks, and all reads and moves
 * run in one transaction under a document lock.
 */
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using System.Collections.Generic;
using ZwSoft.ZwCAD.EditorInput;
using System;

namespace BELDAVIO.BlocksAlign
{
    static public class BlocksAlign
    {
        /// <summary>
        /// alignmentType is compared exactly with "Vertical"; any other value, including
        /// "Horizontal", takes the side-by-side branch.
        /// </summary>
        public static void BlockAlignVertically(string alignmentType, double distance, string units)
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            if (document == null) return;
            Database db = document.Database;
            Editor ed = document.Editor;
            List<ObjectId> selectedBrIds = new List<ObjectId>();

            PromptEntityOptions promptEntityOptions = new PromptEntityOptions("\nPlease, select the main block");
            promptEntityOptions.SetRejectMessage("Only blocks");
            // AllowNone lets the user press Enter without picking; that None status, like Cancel,
            // ends the method before the document is locked or a transaction is started.
            promptEntityOptions.AllowNone = true;
            promptEntityOptions.AddAllowedClass(typeof(BlockReference), true);

            PromptEntityResult selectedBr = ed.GetEntity(promptEntityOptions);

            if (selectedBr.Status == PromptStatus.None || selectedBr.Status == PromptStatus.Cancel)
            {
                return;
            }
            // Editing the database from outside a command context needs the document lock, which
            // is held until the transaction has been committed.
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    PromptSelectionResult psr = document.Editor.GetSelection();
                    if (psr.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in psr.Value)
                        {
                            if (so != null)
                            {
                                Entity ent = tr.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                                if (ent != null)
                                {
                                    try
                                    {
                                        // The cast throws for any entity that is not a block
                                        // reference, and the catch moves on to the next one, so
                                        // only blocks are collected.
                                        BlockReference br = (BlockReference)ent;
                                        selectedBrIds.Add(br.ObjectId);

                                    }
                                    catch (System.Exception)
                                    {

                                        continue;

                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the selection is not OK, the transaction is committed with nothing
                        // changed and the method ends.
                        tr.Commit();
                        return;
                    }

                    var br1 = tr.GetObject(selectedBr.ObjectId, OpenMode.ForRead) as BlockReference;

                    if (alignmentType == "Vertical")
                    {

                        // Vertical spacing adds 2 drawing units to the user distance, so a
                        // distance of 10 gives a gap of 12.
                        distance += 2;

                        // brPointMove carries the X to align to, and brPointFix carries the start
                        // of the lowest line of the block placed last; both start from the main
                        // block.
                        Point3d brPointMove = br1.Position;
                        DBObjectCollection dBObjectCollection = new DBObjectCollection();
                        br1.Explode(dBObjectCollection);
                        Point3d brPointFix = GetBottomLine(dBObjectCollection).StartPoint;
                        Point3d alignPointBR = br1.Position;

                        // Sorting drops blocks that have no SYSNAME attribute, so those blocks are
                        // never moved.
                        selectedBrIds = SortBlockReferences(tr, selectedBrIds);

                        for (int i = 0; i < selectedBrIds.Count; i++)
                        {
                            // The main block stays where it is even when it is part of the
                            // selection.
                            if (br1.ObjectId == selectedBrIds.ElementAt(i))
                            {
                                continue;
                            }
                            //// Set the location of the block
                            BlockReference brToAlign = tr.GetObject(selectedBrIds.ElementAt(i), OpenMode.ForWrite) as BlockReference;
                            AttributeCollection attsMoveBR = brToAlign.AttributeCollection;
                            // The vector is taken from the current position before Position
                            // changes. For a block at (5,80), main X 0, bottom line at Y 50 and
                            // gap 12, the target is (0,38) and the vector is (-5,-42,0).
                            Vector3d Vector_point = brToAlign.Position.GetVectorTo(new Point3d(brPointMove.X, brPointFix.Y - distance, 0));
                            Matrix3d mat = Matrix3d.Displacement(Vector_point);
                            // Attribute references keep their own positions, so each one is
                            // shifted by the same vector to travel with the block.
                            foreach (ObjectId Oattsmove in attsMoveBR)
                            {
                                AttributeReference atmove = tr.GetObject(Oattsmove, OpenMode.ForWrite) as AttributeReference;
                                if (atmove != null)
                                {
                                    atmove.TransformBy(mat);
                                }
                            }

                            brToAlign.Position = new Point3d(brPointMove.X, brPointFix.Y - distance, 0);
                            // The block just placed becomes the reference for the next one: its X
                            // and its own bottom edge drive the following move, forming a downward
                            // chain.
                            alignPointBR = brToAlign.Position;
                            brPointMove = brToAlign.Position;
                            dBObjectCollection = new DBObjectCollection();
                            brToAlign.Explode(dBObjectCollection);//collection of explode blocks
                            brPointFix = GetBottomLine(dBObjectCollection).StartPoint;
                        }

                    }
                    else
                    {
                        // Horizontal spacing adds 16 to the user distance, so a distance of 10
                        // becomes 26.
                        distance += 16;

                        DBObjectCollection dBObjectCollection = new DBObjectCollection();
                        br1.Explode(dBObjectCollection);
                        // The X of the main block's rightmost vertical line is the edge to space
                        // from, and the main block's insertion Y is the row height for the next
                        // block.
                        Point3d brPointMove = GetRightLine(dBObjectCollection).GeometricExtents.MaxPoint;
                        Point3d alignPointBR = br1.Position;
                        Point3d brPointFix = br1.Position;

                        selectedBrIds = SortBlockReferences(tr, selectedBrIds);

                        for (int i = 0; i < selectedBrIds.Count; i++)
                        {
                            if (br1.ObjectId == selectedBrIds.ElementAt(i))
                            {
                                continue;
                            }

                            BlockReference blockRef = tr.GetObject(selectedBrIds.ElementAt(i), OpenMode.ForWrite) as BlockReference;

                            AttributeCollection attCol = blockRef.AttributeCollection;

                            // With the rightmost line at X 100 and a distance of 26, the next
                            // insertion point lands at X 126, at the Y of the block placed before
                            // it.
                            Vector3d vectorTo = blockRef.Position.GetVectorTo(new Point3d(brPointMove.X + distance, alignPointBR.Y, 0));
                            Matrix3d mat = Matrix3d.Displacement(vectorTo);

                            foreach (ObjectId Oattsmove in attCol)
                            {
                                AttributeReference atmove = tr.GetObject(Oattsmove, OpenMode.ForWrite) as AttributeReference;
                                if (atmove != null)
                                {
                                    atmove.TransformBy(mat);
                                }
                            }

                            // Set the location of the block
                            blockRef.Position = new Point3d(brPointMove.X + distance, alignPointBR.Y, 0);

                            // The block just placed supplies the Y and the right edge for the next
                            // one, chaining the blocks to the right.
                            brPointFix = blockRef.Position;
                            alignPointBR = blockRef.Position;
                            dBObjectCollection = new DBObjectCollection();
                            blockRef.Explode(dBObjectCollection);
                            brPointMove = GetRightLine(dBObjectCollection).GeometricExtents.MaxPoint;
                        }
                    }

                    // Commit the changes
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Returns only blocks that carry a SYSNAME attribute, ordered by its text, and a block's
        /// first SYSNAME tag is the one used. The order is string order, so "A10" sorts before
        /// "A2", and the tag match is case-sensitive.
        /// </summary>
        private static List<ObjectId> SortBlockReferences(Transaction tr, List<ObjectId> selectedBrIds)
        {
            List<SelectedBlockReference> brWithTags = new List<SelectedBlockReference>();

            foreach (var brId in selectedBrIds)
            {
                BlockReference br = tr.GetObject(brId, OpenMode.ForRead) as BlockReference;
                AttributeCollection attCol = br.AttributeCollection;
                foreach (ObjectId Oatts in attCol)
                {
                    AttributeReference at = (AttributeReference)tr.GetObject(Oatts, OpenMode.ForRead);

                    if (at.Tag == "SYSNAME")
                    {
                        SelectedBlockReference sbr = new SelectedBlockReference();
                        sbr.Sysname = at.TextString;
                        sbr.ObjectId = br.ObjectId;
                        brWithTags.Add(sbr);
                        break;
                    }
                }
            }
            var selectedBrIds1 = Enumerable.OrderBy(brWithTags, t => t.Sysname).Select(x => x.ObjectId).ToList();
            return selectedBrIds1;
        }

        /// <summary>
        /// Picks the Line with the lowest start-point Y among the exploded entities, ignoring all
        /// other entity types. First throws if there is no Line.
        /// </summary>
        private static Line GetBottomLine(DBObjectCollection dbObjCol)
        {
            List<Line> lines = new List<Line>();
            foreach (Entity ent in dbObjCol)
            {
                if (ent is Line)
                {
                    Line curvLn = (Line)ent;
                    lines.Add(curvLn);
                }
            }
            Line min = Enumerable.First(lines.OrderBy(x => x.StartPoint.Y));
            return min;
        }

        /// <summary>
        /// Only vertical lines, with equal start and end X, count, and the one with the greatest X
        /// is returned. First throws when no line qualifies.
        /// </summary>
        private static Line GetRightLine(DBObjectCollection dbObjCol)
        {
            List<Line> lines = new List<Line>();
            foreach (Entity ent in dbObjCol)
            {
                if (ent is Line)
                {
                    Line curvLn = (Line)ent;
                    lines.Add(curvLn);
                }
            }
            // X values are compared exactly, so a line that is off vertical by any amount is not a
            // candidate.
            Line max = Enumerable.First(lines.Where(x => x.StartPoint.X == x.EndPoint.X).OrderByDescending(x => x.EndPoint.X));
            return max;
        }

        /// <summary>
        /// Pairs a block reference with its SYSNAME text so the sort can order by the text and hand
        /// back ids.
        /// </summary>
        public class SelectedBlockReference
        {
            public string Sysname { get; set; }
            public ObjectId ObjectId { get; set; }
        }
    }
}
