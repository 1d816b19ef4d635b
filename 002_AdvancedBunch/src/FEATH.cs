/*
 * Labels cable connections between pairs of connector points picked on block references in model
 * space. The constructor runs the whole command. It reads a label prefix, start number and suffix
 * from a dialog, then calls Main twice: first the user marks output connectors with coloured
 * circles, then input connectors, and each pick can toggle a marker on or off. Marker circle ids
 * and the ids of their owning blocks are kept in parallel lists for each side. SortCircles orders
 * each side from top to bottom, so the n-th output is paired with the n-th input. For each pair,
 * CreateArrow draws a flag naming the opposite end, a label MText is added, and xData records both
 * ends; the marker circles are then erased.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using RectangleJig;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdvancedBunch
{
    /// <summary>
    /// An instance does all its work in its constructor, so creating one runs the whole labelling
    /// command. The fields below carry state between Main, the pick helpers and the labelling loop
    /// for that one run.
    /// </summary>
    class FEATH
    {
        /// <summary>
        /// Corners of the most recent rectangle from the jig. They are used both for the crossing
        /// selection and for the extents that a new marker must fall inside.
        /// </summary>
        Point3d firstPoint, secondPoint;
        /// <summary>
        /// Set for each block by CheckType and reset to false by Main before each block. They
        /// decide which lines SortCollection keeps and how markers are placed and matched. Both can
        /// be true for one block.
        /// </summary>
        bool PANEL = false;
        bool DEVICE = false;
        /// <summary>
        /// Marker circle ids for the output round and the input round. Each has a parallel BR list
        /// below: the block id at index i owns the circle at index i, and CheckExistedCircles and
        /// CheckPlaceForCircle keep each pair in step.
        /// </summary>
        List<ObjectId> firstSide = new List<ObjectId>();
        List<ObjectId> secondSide = new List<ObjectId>();
        List<ObjectId> firstSideBR = new List<ObjectId>();
        List<ObjectId> secondSideBR = new List<ObjectId>();
        List<MyCircle> firstSideCircles = new List<MyCircle>();
        List<MyCircle> secondSideCircles = new List<MyCircle>();
        /// <summary>
        /// Built by SortCircles from the side lists. Each entry holds a circle id, its centre and
        /// its block id, ordered from the highest centre Y downwards.
        /// </summary>
        List<AllObjectIds> allObjectsFirst = new List<AllObjectIds>();
        List<AllObjectIds> allObjectsSecond = new List<AllObjectIds>();
        ObjectId brId = new ObjectId();
        /// <summary>
        /// Offset in X added to a marker centre to test whether the marker's block lies to the
        /// right of it.
        /// </summary>
        int BlockWidth = 10;
        public FEATH()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core
                .Application.DocumentManager.MdiActiveDocument;
            // With no active document, nothing is prompted or drawn.
            if (acDoc == null) return;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            // Passed to the pick helpers, which transform connector points taken from the exploded
            // block geometry before comparing them with circle centres or drawing.
            Matrix3d ucs2wcs = ed.CurrentUserCoordinateSystem;
            Matrix3d wcs2ucs = ed.CurrentUserCoordinateSystem.Inverse();

            MarkingProperties _properties = new MarkingProperties();
            _properties.ShowDialog();
            string first = _properties.ReturnFirstPart();
            // The start number is held as a double; each pair's number below is second + i.
            double second = Convert.ToDouble(_properties.ReturnStartNumber());
            string suffix = _properties.ReturnSuffix();


            // A null prefix skips the command entirely, so nothing is picked or drawn.
            if (first != null)
            {
                // Main returns true only when the user ends picking with the jig's "None" result.
                // A cancel or an empty selection returns false, and by then Main has already
                // erased the markers of both rounds, so no labels are drawn. Output markers are
                // RGB (0,255,255) and input markers RGB (255,0,255).
                if (!Main(acDoc, acCurDb, ed, ucs2wcs, 0, 255, firstSide, firstSideBR, "\nChoose OUTPUTs connectors")) return;
                // The input round runs only after the output round ended with "None", and its
                // markers are toggled against secondSide.
                if (!Main(acDoc, acCurDb, ed, ucs2wcs, 255, 0, secondSide, secondSideBR, "\nChoose INPUTs connectors")) return;
                // One transaction covers the pairing and all labelling, so everything the loop
                // draws is committed together at the end.
                using (Transaction tr = acDoc.TransactionManager.StartOpenCloseTransaction())
                {
                    BlockTable bt = tr.GetObject(acCurDb.BlockTableId,
                        OpenMode.ForRead) as BlockTable;
                    BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                        OpenMode.ForWrite) as BlockTableRecord;

                    // SortCircles must run before the loop, because it fills the allObjects lists
                    // that the loop indexes. It pairs the topmost output with the topmost input,
                    // and so on down.
                    SortCircles(tr);

                    // Only min(outputs, inputs) pairs are labelled; the extra markers on the
                    // longer side get no label and are erased with the rest. Example: 5 outputs
                    // and 3 inputs give count 3.
                    int count = firstSide.Count > secondSide.Count ?
                        secondSide.Count : firstSide.Count;

                    // GetDuplicates receives the same prefix, start number, suffix and count that
                    // the loop will use. Any non-empty result stops the run before anything is
                    // drawn.
                    string duplicates = StaticGeometry.GetDuplicates(first, second,
                        suffix, count);

                    if(duplicates != "")
                    {
                        System.Windows.MessageBox.Show(
                            string.Format("Cable Labels {0} already exist(s). Operation stopped", duplicates));
                        // No entities have been added yet, so this commit creates nothing. The
                        // markers are then erased in RemoveCircles' own transaction and the side
                        // lists are emptied.
                        tr.Commit();
                        RemoveCircles(firstSide);
                        RemoveCircles(secondSide);
                        firstSide.Clear();
                        firstSideBR.Clear();
                        firstSideCircles.Clear();
                        secondSide.Clear();
                        secondSideBR.Clear();
                        secondSideCircles.Clear();
                        return;
                    }

                    // Each pass labels the i-th pair, with both sides ordered top to bottom by
                    // SortCircles.
                    for (int i = 0; i < count; i++)
                    {
                        try
                        {
                            BlockReference br = tr.GetObject(allObjectsFirst.ElementAt(i).BR,
                                                                                OpenMode.ForRead) as BlockReference;
                            Circle c = tr.GetObject(allObjectsFirst.ElementAt(i).ObjId,
                                                                                OpenMode.ForRead) as Circle;

                            BlockReference br2 = tr.GetObject(allObjectsSecond.ElementAt(i).BR,
                                                                                OpenMode.ForRead) as BlockReference;
                            Circle c2 = tr.GetObject(allObjectsSecond.ElementAt(i).ObjId,
                                                                                OpenMode.ForRead) as Circle;

                            // If a point BlockWidth units to the right of the marker lies inside
                            // the block's extents, the block is to the right and the connector is
                            // on its left edge. In that case the flag and label go left ("IN" in
                            // CreateArrow, label 13 units left); otherwise they go right ("OUT",
                            // label 5 units right).
                            bool inFirst = StaticGeometry.IsPointInsideExtends3d(new Point3d(c.Center.X + BlockWidth, c.Center.Y, 0), br.GeometricExtents);
                            bool inSecond = StaticGeometry.IsPointInsideExtends3d(new Point3d(c2.Center.X + BlockWidth, c2.Center.Y, 0), br2.GeometricExtents);

                            // Numbers below 10 get a leading zero: start 3 with i = 2 gives "05",
                            // while start 9 with i = 1 gives "10". The label is prefix + number +
                            // suffix, so "W" and "A" around "05" give "W05A".
                            var number = (second + i > 9) ? string.Format("{0}",(second + i).ToString()) : string.Format("{0}{1}", "0", (second + i).ToString());


                            // The four branches cover every combination of which side of its block
                            // each marker sits on. In all of them, the flag at the output marker
                            // points away from its connector and the flag at the input marker
                            // points toward it. Each flag shows the system name and description of
                            // the block at the other end. Whatever the local names say, the xData
                            // text passed second always describes the output block and the text
                            // passed third the input block.
                            if (inFirst && inSecond)
                            {
                                // Here ciIn holds the input block's info and ciOut the output
                                // block's. They are passed in that order, so CreateArrow's mirror
                                // choice picks the opposite end's text.
                                ConnectorInfo ciIn = StaticGeometry.GetConnectorInfo(br2, c2.Center);
                                ConnectorInfo ciOut = StaticGeometry.GetConnectorInfo(br, c.Center);
                                CreateArrow(c.Center, tr, acCurDb, "IN", true, string.Format("{0}{1}{2}", first, number, suffix), ciIn, ciOut);
                                ObjectId mtFirst = StaticGeometry.AddMText(new Point3d(c.Center.X - 13, c.Center.Y + 2, 0), string.Format("{0}{1}{2}", first, number, suffix), tr, ms);
                                CreateArrow(c2.Center, tr, acCurDb, "IN", false, string.Format("{0}{1}{2}", first, number, suffix), ciIn, ciOut);
                                ObjectId mtSecond = StaticGeometry.AddMText(new Point3d(c2.Center.X - 13, c2.Center.Y + 2, 0), string.Format("{0}{1}{2}", first, number, suffix), tr, ms);

                                xDataClass xData = new xDataClass();
                                // Each end is packed as
                                // Sysname|Connector|Description||Location|Model, with an empty
                                // field between Description and Location.
                                string ciInStr = string.Format("{0}|{1}|{2}||{3}|{4}", ciOut.Sysname, ciOut.Connector, ciOut.Description, ciOut.Location, ciOut.Model);
                                string ciOutStr = string.Format("{0}|{1}|{2}||{3}|{4}", ciIn.Sysname, ciIn.Connector, ciIn.Description, ciIn.Location, ciIn.Model);
                                // The same cable label and both end strings go onto each of the
                                // two label MTexts, so either label identifies the whole
                                // connection.
                                xData.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", first, number, suffix), ciInStr, ciOutStr, mtFirst);
                                xData.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", first, number, suffix), ciInStr, ciOutStr, mtSecond);
                            }
                            else if (!inFirst && !inSecond)
                            {
                                // Both blocks lie to the left of their markers, so both flags and
                                // labels extend to the right.
                                ConnectorInfo ciOut = StaticGeometry.GetConnectorInfo(br, c.Center);
                                ConnectorInfo ciIn = StaticGeometry.GetConnectorInfo(br2, c2.Center);


                                CreateArrow(c.Center, tr, acCurDb, "OUT", false, string.Format("{0}{1}{2}", first, number, suffix), ciIn, ciOut);
                                ObjectId mtFirst = StaticGeometry.AddMText(new Point3d(c.Center.X + 5, c.Center.Y + 2, 0), string.Format("{0}{1}{2}", first, number, suffix), tr, ms);
                                CreateArrow(c2.Center, tr, acCurDb, "OUT", true, string.Format("{0}{1}{2}", first, number, suffix), ciIn, ciOut);
                                ObjectId mtSecond = StaticGeometry.AddMText(new Point3d(c2.Center.X + 5, c2.Center.Y + 2, 0), string.Format("{0}{1}{2}", first, number, suffix), tr, ms);

                                xDataClass xData = new xDataClass();
                                string ciInStr = string.Format("{0}|{1}|{2}||{3}|{4}", ciOut.Sysname, ciOut.Connector, ciOut.Description, ciOut.Location, ciOut.Model);
                                string ciOutStr = string.Format("{0}|{1}|{2}||{3}|{4}", ciIn.Sysname, ciIn.Connector, ciIn.Description, ciIn.Location, ciIn.Model);
                                xData.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", first, number, suffix), ciInStr, ciOutStr, mtFirst);
                                xData.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", first, number, suffix), ciInStr, ciOutStr, mtSecond);

                            }
                            else if (inFirst && !inSecond)
                            {

                                // Here ciIn comes from the output block and ciOut from the input
                                // block. Passing (ciOut, ciIn) to CreateArrow restores the
                                // input-first order it expects.
                                ConnectorInfo ciIn = StaticGeometry.GetConnectorInfo(br, c.Center);
                                ConnectorInfo ciOut = StaticGeometry.GetConnectorInfo(br2, c2.Center);

                                CreateArrow(c.Center, tr, acCurDb, "IN", true, string.Format("{0}{1}{2}", first, number, suffix), ciOut, ciIn);
                                ObjectId mtFirst = StaticGeometry.AddMText(new Point3d(c.Center.X - 13, c.Center.Y + 2, 0), string.Format("{0}{1}{2}", first, number, suffix), tr, ms);
                                CreateArrow(c2.Center, tr, acCurDb, "OUT", true, string.Format("{0}{1}{2}", first, number, suffix), ciOut, ciIn);
                                ObjectId mtSecond = StaticGeometry.AddMText(new Point3d(c2.Center.X + 5, c2.Center.Y + 2, 0), string.Format("{0}{1}{2}", first, number, suffix), tr, ms);

                                xDataClass xData = new xDataClass();
                                string ciInStr = string.Format("{0}|{1}|{2}||{3}|{4}", ciIn.Sysname, ciIn.Connector, ciIn.Description, ciIn.Location, ciIn.Model);
                                string ciOutStr = string.Format("{0}|{1}|{2}||{3}|{4}", ciOut.Sysname, ciOut.Connector, ciOut.Description, ciOut.Location, ciOut.Model);
                                xData.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", first, number, suffix), ciInStr, ciOutStr, mtFirst);
                                xData.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", first, number, suffix), ciInStr, ciOutStr, mtSecond);
                            }
                            else
                            {
                                // The reverse of the previous case: the output flag goes right and
                                // the input flag left, with the same swapped argument order.
                                ConnectorInfo ciIn = StaticGeometry.GetConnectorInfo(br, c.Center);
                                ConnectorInfo ciOut = StaticGeometry.GetConnectorInfo(br2, c2.Center);

                                CreateArrow(c.Center, tr, acCurDb, "OUT", false, string.Format("{0}{1}{2}", first, number, suffix), ciOut, ciIn);
                                ObjectId mtFirst = StaticGeometry.AddMText(new Point3d(c.Center.X + 5, c.Center.Y + 2, 0), string.Format("{0}{1}{2}", first, number, suffix), tr, ms);
                                CreateArrow(c2.Center, tr, acCurDb, "IN", false, string.Format("{0}{1}{2}", first, number, suffix), ciOut, ciIn);
                                ObjectId mtSecond = StaticGeometry.AddMText(new Point3d(c2.Center.X - 13, c2.Center.Y + 2, 0), string.Format("{0}{1}{2}", first, number, suffix), tr, ms);

                                xDataClass xData = new xDataClass();
                                string ciInStr = string.Format("{0}|{1}|{2}||{3}|{4}", ciIn.Sysname, ciIn.Connector, ciIn.Description, ciIn.Location, ciIn.Model);
                                string ciOutStr = string.Format("{0}|{1}|{2}||{3}|{4}", ciOut.Sysname, ciOut.Connector, ciOut.Description, ciOut.Location, ciOut.Model);
                                xData.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", first, number, suffix), ciInStr, ciOutStr, mtFirst);
                                xData.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", first, number, suffix), ciInStr, ciOutStr, mtSecond);
                            }
                        }
                        catch (Exception)
                        {
                            // The first failing pair ends the loop. Pairs already labelled stay,
                            // because the transaction is still committed below.
                            break;
                        }
                    }
                    // The marker circles are only pick feedback and are always erased once
                    // labelling ends, whether or not every pair succeeded. This transaction
                    // commits first, so the circles it read are closed before they are erased.
                    tr.Commit();
                    RemoveCircles(firstSide);
                    RemoveCircles(secondSide);
                    firstSide.Clear();
                    firstSideBR.Clear();
                    firstSideCircles.Clear();
                    secondSide.Clear();
                    secondSideBR.Clear();
                    secondSideCircles.Clear();
                    allObjectsFirst.Clear();
                    allObjectsSecond.Clear();
                }
            }
        }


        /// <summary>
        /// Adds a height-2 MText in model space, one unit right of and one unit above the given
        /// point. It is then tagged with the cable label through xData so it belongs to that cable.
        /// </summary>
        private void CreateMText(Point3d closestPoint, Transaction tr, Database db, string content, bool mirror, string cableNumber)
        {
            BlockTable bt = tr.GetObject(db.BlockTableId,
                OpenMode.ForRead) as BlockTable;
            BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                OpenMode.ForWrite) as BlockTableRecord;

            using (MText mTxt1 = new MText())
            {
                mTxt1.Contents = content;
                mTxt1.Location = new Point3d(closestPoint.X + 1, closestPoint.Y + 1, 0);
                mTxt1.TextHeight = 2;
                ms.AppendEntity(mTxt1);
                tr.AddNewlyCreatedDBObject(mTxt1, true);


                xDataClass xData = new xDataClass();
                // An ObjectId exists only once the entity is appended, so the xData call has to
                // come after AppendEntity.
                xData.AttachXDataToSelectionSetObjects(cableNumber, mTxt1.ObjectId);
            }
        }

        /// <summary>
        /// Same as CreateMText, except the text starts at the point's own X and is only lifted one
        /// unit.
        /// </summary>
        private void CreateMTextLeft(Point3d closestPoint, Transaction tr, Database db, string content, bool mirror, string cableNumber)
        {
            BlockTable bt = tr.GetObject(db.BlockTableId,
                OpenMode.ForRead) as BlockTable;
            BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                OpenMode.ForWrite) as BlockTableRecord;

            using (MText mTxt1 = new MText())
            {
                mTxt1.Contents = content;
                mTxt1.Location = new Point3d(closestPoint.X, closestPoint.Y + 1, 0);
                mTxt1.TextHeight = 2;
                ms.AppendEntity(mTxt1);
                tr.AddNewlyCreatedDBObject(mTxt1, true);


                xDataClass xData = new xDataClass();
                xData.AttachXDataToSelectionSetObjects(cableNumber, mTxt1.ObjectId);
            }
        }

        /// <summary>
        /// Draws the leader and flag for one marker as an eight-vertex open polyline. It runs from
        /// the connector 25 units out ("OUT" toward +X, any other side toward −X), then outlines a
        /// flag 3.2 units tall whose length xStep grows with the text. The text is placed by
        /// CreateMText, and the polyline is tagged with the cable label. mirror true makes the flag
        /// point left and false makes it point right. It also picks the text source: for "OUT",
        /// mirror uses ciOut and otherwise ciIn; for the other side it is the reverse.
        /// </summary>
        private void CreateArrow(Point3d closestPoint, Transaction tr, Database db, string side, bool mirror, string cableNumber, ConnectorInfo ciIn, ConnectorInfo ciOut)
        {
            var xStep = 0.0;
            // Half the flag's height, and the horizontal depth of its point and of its notch.
            var mtextWidth = 1.6;
            var mtextHeight = 1.6;
            BlockTable bt = tr.GetObject(db.BlockTableId,
                OpenMode.ForRead) as BlockTable;
            BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                OpenMode.ForWrite) as BlockTableRecord;

            // Any side other than "OUT" takes the left-going branch.
            if (side == "OUT")
            {
                Point3d start = new Point3d(closestPoint.X + 25, closestPoint.Y, 0);
                Point3d end = new Point3d(closestPoint.X + 10, closestPoint.Y, 0);

                using (Polyline acPoly = new Polyline())
                {
                    // Point at the left end and a V notch on the right, so the flag points left.
                    if (mirror)
                    {
                        // The flag length is the text length plus 10, or plus 15 once that sum
                        // passes 24. Example: "PLC1 Rack" (9 characters) gives 19; a 20-character
                        // text gives 30, which passes 24, so the length becomes 35. Character
                        // counts are used directly as drawing units.
                        xStep = string.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length + 10;
                        if (xStep > 24)
                        {
                            xStep = string.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length + 15;
                        }
                        // Vertex 0 is the connector itself, so the first segment is the leader out
                        // to the flag.
                        acPoly.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        
                        acPoly.AddVertexAt(1, new Point2d(start.X - mtextWidth, start.Y), 0, 0, 0);
                        acPoly.AddVertexAt(2, new Point2d(start.X, start.Y - mtextHeight), 0, 0, 0);
                        
                        acPoly.AddVertexAt(3, new Point2d(start.X + xStep , start.Y - mtextHeight), 0, 0, 0);
                        acPoly.AddVertexAt(4, new Point2d(start.X + xStep - mtextWidth, start.Y), 0, 0, 0);
                        acPoly.AddVertexAt(5, new Point2d(start.X + xStep , start.Y + mtextHeight), 0, 0, 0);
                        
                        acPoly.AddVertexAt(6, new Point2d(start.X, start.Y + mtextHeight), 0, 0, 0);
                        // The last vertex repeats vertex 1, so the outline looks closed even
                        // though the polyline is open and still attached to the leader.
                        acPoly.AddVertexAt(7, new Point2d(start.X - mtextWidth, start.Y), 0, 0, 0);
                        CreateMText(start, tr, db, string.Format("{0} {1}", ciOut.Sysname, ciOut.Description), false, cableNumber);
                    }
                    else
                    {
                        // Notch at the left end and point at the right, so the flag points right.
                        xStep = string.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length + 10;
                        if (xStep > 24)
                        {
                            xStep = string.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length + 15;
                        }
                        acPoly.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        
                        acPoly.AddVertexAt(1, new Point2d(start.X , start.Y), 0, 0, 0);
                       
                        acPoly.AddVertexAt(2, new Point2d(start.X - mtextWidth , start.Y - mtextHeight), 0, 0, 0);
                        acPoly.AddVertexAt(3, new Point2d(start.X + xStep - mtextWidth, start.Y - mtextHeight), 0, 0, 0);
                        
                        acPoly.AddVertexAt(4, new Point2d(start.X + xStep, start.Y), 0, 0, 0);
                        acPoly.AddVertexAt(5, new Point2d(start.X + xStep - mtextWidth, start.Y + mtextHeight), 0, 0, 0);
                        
                        acPoly.AddVertexAt(6, new Point2d(start.X - mtextWidth, start.Y + mtextHeight), 0, 0, 0);
                        acPoly.AddVertexAt(7, new Point2d(start.X , start.Y), 0, 0, 0);
                        CreateMText(start, tr, db, string.Format("{0} {1}", ciIn.Sysname, ciIn.Description), false, cableNumber);
                    }

                    // Appending after all vertices are set gives the polyline its ObjectId, which
                    // the xData call below needs.
                    ms.AppendEntity(acPoly);
                    tr.AddNewlyCreatedDBObject(acPoly, true);

                    xDataClass xData = new xDataClass();
                    xData.AttachXDataToSelectionSetObjects(cableNumber, acPoly.ObjectId);
                }
            }
            else
            {
                // Left-going case: the flag begins 25 units left of the connector and extends
                // further left by xStep.
                Point3d start = new Point3d(closestPoint.X - 25, closestPoint.Y, 0);
                Point3d end = new Point3d(closestPoint.X - 10, closestPoint.Y, 0);

                using (Polyline acPoly = new Polyline())
                {
                    // The point is at the far left end, so the flag again points left.
                    if (mirror)
                    {
                        xStep = string.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length + 10;
                        if (xStep > 24)
                        {
                            xStep = string.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length + 15;
                        }
                        acPoly.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        
                        acPoly.AddVertexAt(1, new Point2d(start.X, start.Y), 0, 0, 0);
                        
                        acPoly.AddVertexAt(2, new Point2d(start.X + mtextWidth, start.Y - mtextHeight), 0, 0, 0);
                        acPoly.AddVertexAt(3, new Point2d(start.X - xStep + mtextWidth, start.Y - mtextHeight), 0, 0, 0);
                        
                        acPoly.AddVertexAt(4, new Point2d(start.X - xStep, start.Y), 0, 0, 0);
                        acPoly.AddVertexAt(5, new Point2d(start.X - xStep + mtextWidth, start.Y + mtextHeight), 0, 0, 0);
                        
                        acPoly.AddVertexAt(6, new Point2d(start.X + mtextWidth, start.Y + mtextHeight), 0, 0, 0);
                        acPoly.AddVertexAt(7, new Point2d(start.X , start.Y), 0, 0, 0);
                        // The text starts near the flag's far left end, so with CreateMText's
                        // one-unit shift it sits inside the leftward outline.
                        CreateMText(new Point3d(start.X - xStep + mtextWidth, start.Y, 0), tr, db, string.Format("{0} {1}", ciIn.Sysname, ciIn.Description), true, cableNumber);
                    }
                    else
                    {
                        // Point at the right end next to the leader and notch at the far left, so
                        // the flag points right.
                        xStep = string.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length + 10;
                        if (xStep > 24)
                        {
                            xStep = string.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length + 15;
                        }
                        acPoly.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                       
                        acPoly.AddVertexAt(1, new Point2d(start.X + mtextWidth, start.Y), 0, 0, 0);
                        
                        acPoly.AddVertexAt(2, new Point2d(start.X , start.Y - mtextHeight), 0, 0, 0);
                        acPoly.AddVertexAt(3, new Point2d(start.X - xStep, start.Y - mtextHeight), 0, 0, 0);

                        acPoly.AddVertexAt(4, new Point2d(start.X - xStep + mtextWidth, start.Y), 0, 0, 0);
                        acPoly.AddVertexAt(5, new Point2d(start.X - xStep, start.Y + mtextHeight), 0, 0, 0);

                        acPoly.AddVertexAt(6, new Point2d(start.X , start.Y + mtextHeight), 0, 0, 0);
                        acPoly.AddVertexAt(7, new Point2d(start.X + mtextWidth, start.Y), 0, 0, 0);
                        CreateMText(new Point3d(start.X - xStep + mtextWidth, start.Y, 0), tr, db, string.Format("{0} {1}", ciOut.Sysname, ciOut.Description), true, cableNumber);
                    }

                    ms.AppendEntity(acPoly);
                    tr.AddNewlyCreatedDBObject(acPoly, true);

                    xDataClass xData = new xDataClass();
                    xData.AttachXDataToSelectionSetObjects(cableNumber, acPoly.ObjectId);
                }
            }
        }

        /// <summary>
        /// Explodes the block and keeps its lines of exactly length 6. It returns the end point of
        /// the line whose start point is nearest closestPoint. If no such line exists, ElementAt(0)
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private Point3d GetClosestConnector(Database db, Transaction tr, Point3d closestPoint, ObjectId brId, Matrix3d ucs2wcs)
        {
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;


            BlockReference br = tr.GetObject(brId, OpenMode.ForWrite) as BlockReference;

            DBObjectCollection blockref_explode_objs = new DBObjectCollection();
            br.Explode(blockref_explode_objs);

            List<MyLine> lstLn = new List<MyLine>();
            foreach (Entity ent in blockref_explode_objs)
            {
                if (ent is Line)
                {
                    Line ln = (Line)ent;
                    // This is exact floating-point equality, so a line of length 5.9999 is not
                    // taken.
                    if (ln.Length == 6)
                    {
                        MyLine myLine = new MyLine();
                        myLine.LN = ln;
                        myLine.Distance = ln.StartPoint.DistanceTo(closestPoint);

                        lstLn.Add(myLine);
                    }
                }
            }
            // Ascending order by distance, so index 0 is the nearest candidate.
            lstLn = lstLn.OrderBy(x => x.Distance).ToList();

            Point3d ptn = lstLn.ElementAt(0).LN.EndPoint;

            return ptn;
        }

        /// <summary>
        /// Draws a radius-2 marker at center in colour (Red, Green, 255) and records the new id in
        /// list. The layer is the connector line's layer name up to its first underscore: "CONN_X"
        /// gives "CONN", and a name without an underscore is used whole. Callers append the owning
        /// block id right after, which keeps list and its BR list aligned.
        /// </summary>
        private void DrawCircle(Point3d center, byte Red, byte Green, Transaction tr,
                                BlockTableRecord ms, List<ObjectId> list, Line ln)
        {
            using (Circle acCirc = new Circle())
            {
                acCirc.Center = center;
                acCirc.Radius = 2;
                acCirc.Color = Color.FromRgb(Red, Green, (byte)255);
                acCirc.Layer = ln.Layer.Split(new[] { '_' }).ElementAt(0);
                ms.AppendEntity(acCirc);
                tr.AddNewlyCreatedDBObject(acCirc, true);
                list.Add(acCirc.ObjectId);
            }
        }

        /// <summary>
        /// Sets DEVICE when any attribute has the tag SYSNAME, and PANEL when any has PATCHNAME or
        /// TERMNAME; tags are compared exactly. It only ever sets flags to true, so Main must clear
        /// them before each block. A block with none of these tags leaves both false and gets no
        /// markers.
        /// </summary>
        private void CheckType(BlockReference br, Transaction tr)
        {
            AttributeCollection acBref = br.AttributeCollection;
            foreach (ObjectId objId in acBref)
            {
                AttributeReference attref = tr.GetObject(objId,
                                                OpenMode.ForRead) as AttributeReference;
                if (attref.Tag == "SYSNAME")
                {
                    DEVICE = true;
                }
                if (attref.Tag == "PATCHNAME" || attref.Tag == "TERMNAME")
                {
                    PANEL = true;
                }
            }
        }

        /// <summary>
        /// Picking a connector that already has a marker toggles it off: the circle is erased and
        /// the line is skipped. Returns false when a marker was removed. The circle leaves list,
        /// and its block the side's block list at the same index.
        /// </summary>
        private bool CheckExistedCircles(SelectionSet selected, Transaction tr,
                                            Line ln, Matrix3d ucs2wcs, List<ObjectId> list)
        {
            bool allow = true;
            // The BR list is chosen by comparing the list reference with firstSide; any other list
            // is paired with secondSideBR.
            List<ObjectId> listBR = list == firstSide ? firstSideBR : secondSideBR;

            // A device marker sits on a line end, so a circle whose centre equals either end of
            // the line (transformed to WCS) is that line's marker.
            if (DEVICE)
            {
                // selected is the crossing selection taken before this pick added any circles, so
                // only markers from earlier picks can be toggled off.
                foreach (SelectedObject obj in selected)
                {
                    // Circles toggled off for an earlier line of this pick are already erased and
                    // are skipped.
                    if (obj.ObjectId.IsErased) continue;
                    try
                    {
                        Entity entCurrent2 = tr.GetObject(obj.ObjectId,
                                                       OpenMode.ForRead) as Entity;
                        if (entCurrent2 is Circle)
                        {
                            Circle c = (Circle)entCurrent2;
                            if (ln.EndPoint.TransformBy(ucs2wcs) == c.Center ||
                                ln.StartPoint.TransformBy(ucs2wcs) == c.Center)
                            {
                                c.UpgradeOpen();
                                c.Erase();
                                // The index is read before list.Remove; removing first would lose
                                // the position of the paired block id.
                                if (list.Contains(c.ObjectId)) listBR.RemoveAt(list.IndexOf(c.ObjectId));
                                list.Remove(c.ObjectId);
                                allow = false;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A failure while inspecting the selection stops the search and leaves
                        // allow as it was.
                        break;
                    }
                }
            }

            // A panel marker sits at the midpoint of a vertical line at its start X, so only that
            // point is compared.
            if (PANEL)
            {
                foreach (SelectedObject obj in selected)
                {
                    if (obj.ObjectId.IsErased) continue;
                    try
                    {
                        Entity entCurrent2 = tr.GetObject(obj.ObjectId,
                                                       OpenMode.ForRead) as Entity;
                        if (entCurrent2 is Circle)
                        {
                            Circle c = (Circle)entCurrent2;
                            Point3d first = new Point3d(ln.StartPoint.X, (ln.StartPoint.Y + ln.EndPoint.Y) / 2, 0);
                            if (first.TransformBy(ucs2wcs) == c.Center)
                            {
                                c.UpgradeOpen();
                                c.Erase();
                                if (list.Contains(c.ObjectId)) listBR.RemoveAt(list.IndexOf(c.ObjectId));
                                list.Remove(c.ObjectId);
                                allow = false;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
            }

            return allow;
        }

        /// <summary>
        /// Places at most one marker per flag for the line: at the free end for a device, at the
        /// midpoint for a panel, and only when that point lies inside the pick rectangle. If
        /// FindIntersection finds nothing it returns the origin, and a marker is drawn there only
        /// if the transformed origin falls inside the rectangle.
        /// </summary>
        private void CheckPlaceForCircle(Line ln, Matrix3d ucs2wcs, Extents3d ext, Transaction tr,
                                            BlockTableRecord ms, byte Red, byte Green, List<ObjectId> list, List<ObjectId> listBR, BlockReference br, DBObjectCollection dbObjCol)
        {
            if (DEVICE)
            {
                
                Point3d devCenter = FindIntersection(dbObjCol, ln, "Device");
                Point3d result = devCenter.TransformBy(ucs2wcs);

                // Only 6-unit lines count as device connectors; the marker goes on the free end
                // found above.
                if (StaticGeometry.IsPointInsideExtends3d(result, ext) && ln.Length == 6)
                {
                    DrawCircle(result,
                                Red, Green, tr, ms, list, ln);
                    // The block id is appended right after DrawCircle appended the circle id,
                    // keeping list and listBR aligned by index.
                    listBR.Add(br.ObjectId);
                }
            }

            if (PANEL)
            {
                Point3d panCenter = FindIntersection(dbObjCol, ln, "Panel");

                Point3d result = panCenter.TransformBy(ucs2wcs);

                if (StaticGeometry.IsPointInsideExtends3d(result, ext))
                {
                    DrawCircle(panCenter.TransformBy(ucs2wcs),
                                Red, Green, tr, ms, list, ln);
                    listBR.Add(br.ObjectId);
                }
            }
        }

        /// <summary>
        /// Runs one picking round. It repeatedly asks for a rectangle, selects by crossing window,
        /// and for each block reference found toggles markers on its connector lines, committing
        /// after each rectangle. Returns true when the user ends with "None". On "Cancel" or an
        /// empty selection it erases every marker on both sides, clears all lists and returns
        /// false.
        /// </summary>
        private bool Main(Document acDoc, Database acCurDb, Editor ed, Matrix3d ucs2wcs,
                            byte Red, byte Green, List<ObjectId> list, List<ObjectId> listBR, string message)
        {
            bool undo = false;
            while (true)
            {
                // A new jig is created on each pass. Its string result decides the flow: "Cancel",
                // "None", or anything else, which means the two corners are read.
                RectangleDraw rectDraw = new RectangleDraw();
                string returned = rectDraw.SelectRectangle(message);

                // Cancelling in either round discards the markers of both rounds, not only this
                // one.
                if (returned == "Cancel")
                {
                    RemoveCircles(firstSide);
                    RemoveCircles(secondSide);
                    firstSide.Clear();
                    firstSideBR.Clear();
                    firstSideCircles.Clear();
                    secondSide.Clear();
                    secondSideBR.Clear();
                    secondSideCircles.Clear();
                    allObjectsFirst.Clear();
                    allObjectsSecond.Clear();

                    break;
                }

                if (returned == "None")
                {
                    undo = true;
                    break;
                }

                firstPoint = rectDraw.GetFirstPoint();
                secondPoint = rectDraw.GetSecondPoint();

                PromptSelectionOptions pOpts = new PromptSelectionOptions();
                // The crossing window also returns marker circles from earlier picks;
                // CheckExistedCircles relies on that to toggle them off.
                PromptSelectionResult pSelResult = ed.SelectCrossingWindow(firstPoint, secondPoint);
                SelectionSet selected = pSelResult.Value;
                // Value is checked for null first, since a selection that found nothing yields no
                // SelectionSet.
                if (selected == null || pSelResult.Status == PromptStatus.Cancel)
                {
                    ed.WriteMessage("\nYou selected nothing. Operation breaks.");
                    RemoveCircles(firstSide);
                    RemoveCircles(secondSide);
                    firstSide.Clear();
                    firstSideBR.Clear();
                    firstSideCircles.Clear();
                    secondSide.Clear();
                    secondSideBR.Clear();
                    secondSideCircles.Clear();
                    allObjectsFirst.Clear();
                    allObjectsSecond.Clear();

                    break;
                }
                else
                {
                    using (Transaction tr = acDoc.TransactionManager.StartOpenCloseTransaction())
                    {
                        BlockTable bt = tr.GetObject(acCurDb.BlockTableId,
                                                OpenMode.ForRead) as BlockTable;
                        BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite) as BlockTableRecord;

                        foreach (SelectedObject obj in selected)
                        {
                            // A marker its block's connector erased earlier in this pick is passed over.
                            if (obj.ObjectId.IsErased) continue;
                            Entity entCurrent = tr.GetObject(obj.ObjectId,
                                                            OpenMode.ForRead) as Entity;
                            // Only block references are examined; loose lines and marker circles
                            // are skipped here.
                            if (entCurrent is BlockReference)
                            {
                                // The flags are reset for each block because CheckType only ever
                                // sets them.
                                PANEL = false;
                                DEVICE = false;

                                BlockReference br = tr.GetObject(obj.ObjectId,
                                                            OpenMode.ForRead) as BlockReference;

                                CheckType(br, tr);
                                brId = br.ObjectId;
                                DBObjectCollection blockref_explode_objs = new DBObjectCollection();
                                // Explode yields new, non-resident copies of the block's entities
                                // placed in world coordinates. Their lines are matched against
                                // markers and used to find connector points.
                                br.Explode(blockref_explode_objs);
                                Extents3d ext = StaticGeometry.GetExtents(firstPoint, secondPoint);
                                List<Line> sortedEnts = SortCollection(blockref_explode_objs);

                                foreach (Line ln in sortedEnts)
                                {
                                    bool allow = true;

                                    // Checking before placing keeps a re-picked connector from
                                    // gaining a second marker.
                                    allow = CheckExistedCircles(selected, tr, ln, ucs2wcs, list);
                                        
                                    if (!allow)
                                        continue;

                                    CheckPlaceForCircle(ln, ucs2wcs, ext, tr,
                                            ms, Red, Green, list, listBR, br, blockref_explode_objs);
                                }
                            }
                        }
                        // Committing each rectangle makes its markers resident, so the next
                        // crossing window can select them.
                        tr.Commit();
                    }
                }
            }
            return undo;
        }

        /// <summary>
        /// Erases each id in a transaction on the active document. An id that fails (already
        /// erased, or not a Circle, so the cast yields null) shows a message and stops the loop.
        /// Circles erased before that stay erased, because the transaction still commits. The list
        /// itself is left unchanged; callers clear it.
        /// </summary>
        private void RemoveCircles(List<ObjectId> Circles)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core
                .Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            Database acCurDb = acDoc.Database;

            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                foreach (ObjectId objId in Circles)
                {
                    try
                    {
                        Circle acCirFirst = tr.GetObject(objId,
                                                       OpenMode.ForWrite) as Circle;
                        acCirFirst.Erase();
                    }
                    catch (Exception)
                    {
                        System.Windows.MessageBox.Show("Incorrect selection. Operation stopped.");
                        break;
                    }

                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Finds where a marker belongs on ln by intersecting ln with every exploded line. Device:
        /// the first line that meets ln at exactly one point, where that point is one of ln's ends,
        /// gives ln's opposite end, the free tip. Panel: intersection points are counted over all
        /// lines, and a total of exactly 2 gives the midpoint at ln's start X. Otherwise
        /// Point3d.Origin is returned.
        /// </summary>
        private Point3d FindIntersection(DBObjectCollection dbCol, Line ln, string type)
        {
            if (type == "Device")
            {
                foreach (Entity ent in dbCol)
                {
                    if (ent is Line)
                    {
                        Line l = (Line)ent;

                        Point3dCollection pt3dCol = new Point3dCollection();
                        ln.IntersectWith(l, Intersect.OnBothOperands, pt3dCol, IntPtr.Zero, IntPtr.Zero);

                        if (pt3dCol.Count == 1)
                        {
                            // Example: for ln from (0,0) to (6,0), a line touching it only at
                            // (0,0) gives (6,0).
                            if (pt3dCol[0] == ln.StartPoint)
                            {
                                return ln.EndPoint;
                            }
                            else if (pt3dCol[0] == ln.EndPoint)
                            {
                                return ln.StartPoint;
                            }
                        }
                        else { continue; }
                    }
                }
            }
            if (type == "Panel")
            {
                int count = 0;
                foreach (Entity ent in dbCol)
                {
                    if (ent is Line)
                    {
                        Line l = (Line)ent;

                        Point3dCollection pt3dCol = new Point3dCollection();
                        ln.IntersectWith(l, Intersect.OnBothOperands, pt3dCol, IntPtr.Zero, IntPtr.Zero);

                        count += pt3dCol.Count;
                    }
                }

                if (count == 2)
                {
                    // Example: ln from (10,0) to (10,6) gives (10,3). Using StartPoint.X matches
                    // the vertical lines that SortCollection keeps for panels.
                    return new Point3d(ln.StartPoint.X, (ln.StartPoint.Y + ln.EndPoint.Y) / 2, 0);
                }
            }
            return Point3d.Origin;
        }

        /// <summary>
        /// Filters rather than orders: lines stay in collection order. For panels, lines that are
        /// not vertical are dropped; for devices, lines that are not horizontal. With neither flag
        /// set every line is kept, and with both set only lines whose ends share both X and Y
        /// survive. Coordinates are compared exactly, so a slightly slanted line is dropped.
        /// </summary>
        private List<Line> SortCollection(DBObjectCollection dbObjCol)
        {
            List<Line> sortedEnts = new List<Line>();
            foreach (Entity ent in dbObjCol)
            {
                if (ent is Line)
                {
                    Line ln = (Line)ent;
                    if (PANEL)
                    {
                        if (ln.StartPoint.X != ln.EndPoint.X)
                        {
                            continue;
                        }
                    }
                    if (DEVICE)
                    {
                        if (ln.StartPoint.Y != ln.EndPoint.Y)
                        {
                            continue;
                        }
                    }
                    sortedEnts.Add(ln);
                }
            }
            return sortedEnts;
        }

        /// <summary>
        /// Builds the pairing lists for the labelling loop. Each circle id on a side becomes an
        /// entry holding the circle's centre and the block id at the same index in that side's BR
        /// list. Both sides are then sorted by centre Y, highest first. Any failure returns at
        /// once, leaving the lists partly built and unsorted. Example: outputs at Y 50 and 30 with
        /// inputs at Y 80 and 10 pair 50 with 80 and 30 with 10.
        /// </summary>
        private void SortCircles(Transaction tr)
        {
            int index = 0;
            foreach (ObjectId objId in firstSide)
            {
                AllObjectIds allObj = new AllObjectIds();
                allObj.ObjId = objId;
                try
                {
                    Circle acCirFirst = tr.GetObject(objId,
                                                   OpenMode.ForRead) as Circle;
                    MyCircle myCir = new MyCircle();
                    myCir.Center = acCirFirst.Center;
                    myCir.ObjId = acCirFirst.ObjectId;
                    allObj.MyCircle = myCir;
                    // Relies on firstSideBR[k] owning firstSide[k]; if the lists drifted apart, a
                    // marker would be paired with the wrong block.
                    allObj.BR = firstSideBR.ElementAt(index);
                    index++;

                    allObjectsFirst.Add(allObj);
                }
                catch
                {
                    return;
                }

            }

            int index2 = 0;
            foreach (ObjectId objId in secondSide)
            {
                AllObjectIds allObj = new AllObjectIds();
                allObj.ObjId = objId;
                try
                {
                    Circle acCirFirst = tr.GetObject(objId,
                                                   OpenMode.ForRead) as Circle;
                    MyCircle myCir = new MyCircle();
                    myCir.Center = acCirFirst.Center;
                    myCir.ObjId = acCirFirst.ObjectId;
                    allObj.MyCircle = myCir;
                    allObj.BR = secondSideBR.ElementAt(index2);
                    index2++;

                    allObjectsSecond.Add(allObj);
                }
                catch
                {
                    return;
                }

            }

            // Sorting whole entries rather than bare ids keeps each circle together with its
            // block.
            allObjectsFirst = allObjectsFirst.OrderByDescending(x => x.MyCircle.Center.Y).ToList();
            allObjectsSecond = allObjectsSecond.OrderByDescending(x => x.MyCircle.Center.Y).ToList();
        }
    }
}
