/*
 * Runs a cable-labelling command in an AutoCAD drawing. A dialog supplies the label parts, then
 * the user picks connector ends on blocks in two rounds, outputs first and inputs second; in each
 * round Main toggles temporary marker circles and stores their ids, with the owning block ids, in
 * parallel field lists. SortCircles turns those lists into records sorted from top to bottom, and
 * the constructor walks both in step, drawing a leader arrow and an MText label at each paired
 * marker and attaching the cable name and connector details as extended data. The markers are then
 * erased and all lists cleared.
 */
using RectangleJig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;

namespace AdvancedBunch
{
    /// <summary>
    /// All the work happens in the constructor: creating an instance runs the whole command, and
    /// the fields carry state between the helper calls it makes.
    /// </summary>
    class ARR
    {  
        /// <summary>
        /// Corners of the most recent selection rectangle, used both for the crossing-window
        /// selection and for the extents that a new marker must fall inside.
        /// </summary>
        private Point3d _firstPoint;
        private Point3d _secondPoint;
        /// <summary>
        /// Connector type flags for the block being processed. Main resets both to false for each
        /// block and CheckType can set either or both; _panel selects vertical connector lines
        /// marked at mid-height, _device selects horizontal lines marked at their free end.
        /// </summary>
        bool _panel = false;
        bool _device = false;
        /// <summary>
        /// Marker circle ids for the output side (first round) and input side (second round). Each
        /// stays index-aligned with its BR list, because CheckPlaceForCircle appends the block id
        /// right after DrawCircle appends the circle id, and RemoveCircleId removes both at the
        /// same index.
        /// </summary>
        List<ObjectId> _firstSide = new List<ObjectId>();
        List<ObjectId> _secondSide = new List<ObjectId>();
        List<ObjectId> _firstSideBR = new List<ObjectId>();
        List<ObjectId> _secondSideBR = new List<ObjectId>();
        List<MyCircle> _firstSideCircles = new List<MyCircle>();
        List<MyCircle> _secondSideCircles = new List<MyCircle>();
        /// <summary>
        /// Filled by SortCircles with circle id, center and block for each marker, then sorted by
        /// descending center Y so the constructor can pair entries by index.
        /// </summary>
        List<AllObjectIds> _allObjectsFirst = new List<AllObjectIds>();
        List<AllObjectIds> _allObjectsSecond = new List<AllObjectIds>();
        ObjectId _brId = new ObjectId();
        /// <summary>
        /// Probe offset along X used to test on which side of a connector its block lies.
        /// </summary>
        int _blockWidth = 10;

        /// <summary>
        /// Runs the command end to end: dialog, two picking rounds, then labelling in one
        /// transaction. With no active document it returns before showing anything.
        /// </summary>
        public ARR()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            Matrix3d ucs2wcs = ed.CurrentUserCoordinateSystem;
            Matrix3d wcs2ucs = ed.CurrentUserCoordinateSystem.Inverse();

            MarkingProperties wf = new MarkingProperties();
            wf.ShowDialog();
            string label = wf.ReturnFirstPart();
            // The start number is held as a double so the loop index can be added to it when
            // numbering cables.
            double startNumber = Convert.ToDouble(wf.ReturnStartNumber());
            string lastChars = wf.ReturnSuffix();

            // With a null first part nothing is picked and nothing is drawn.
            if (label == null) { return; }
            // Output markers get RGB 0,255,255 from DrawCircle. Main returns true only when the
            // user ends picking normally; a cancel or an empty window returns false, and the
            // command stops here with its markers already erased.
            bool breakFirst = Main(acDoc, acCurDb, ed, ucs2wcs, 0, 255, _firstSide, _firstSideBR, "\nChoose OUTPUTs connectors");
            if (breakFirst == true)
            {
                // The input round draws RGB 255,0,255 markers so they differ from the output ones;
                // it runs only after the output round ended normally.
                bool breakSecond = Main(acDoc, acCurDb, ed, ucs2wcs, 255, 0, _secondSide, _secondSideBR, "\nChoose INPUTs connectors");
                
                if (breakSecond == true)
                {
                    using (Transaction tr = acDoc.TransactionManager.StartOpenCloseTransaction())
                    {

                        BlockTable bt = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        // SortCircles has to run before the loop, because the loop reads
                        // _allObjectsFirst and _allObjectsSecond by index.
                        SortCircles(tr);
                        // Only as many cables as the shorter side has markers are labelled; e.g. 5
                        // outputs and 3 inputs give 3 cables, and the two unmatched output markers
                        // are just erased at the end.
                        int sizeOfBegin = _firstSide.Count > _secondSide.Count ? _secondSide.Count : _firstSide.Count;
                        // Any non-empty result is shown as a list of labels already present, and
                        // the whole run stops before a single label is drawn.
                        string check = StaticGeometry.GetDuplicates(label, startNumber, lastChars, sizeOfBegin);
                        if (check != "")
                        {
                            MessageBox.Show(string.Format("Cable Labels {0} already exist(s). Operation stopped", check));
                            // Commits first, so the marker circles read above are closed
                            // before they are erased, even though no labels are drawn.
                            tr.Commit();
                            RemoveCircles(_firstSide);RemoveCircles(_secondSide);
                            _firstSide.Clear();_firstSideBR.Clear(); _firstSideCircles.Clear();
                            _secondSide.Clear(); _secondSideBR.Clear(); _secondSideCircles.Clear();
                            return;
                        }
                        // Entry i of each sorted list forms one cable, so the topmost output is
                        // paired with the topmost input; e.g. outputs at Y 50 and 30 with inputs
                        // at Y 40 and 20 give cables 50-40 and 30-20.
                        for (int i = 0; i < sizeOfBegin; i++)
                        {
                            try
                            {
                                BlockReference branch1 = tr.GetObject(_allObjectsFirst.ElementAt(i).BR, OpenMode.ForRead) as BlockReference;
                                Circle cirFirstSide1 = tr.GetObject(_allObjectsFirst.ElementAt(i).ObjId, OpenMode.ForRead) as Circle;
                                BlockReference branch2 = tr.GetObject(_allObjectsSecond.ElementAt(i).BR, OpenMode.ForRead) as BlockReference;
                                Circle cirSecondSide2 = tr.GetObject(_allObjectsSecond.ElementAt(i).ObjId, OpenMode.ForRead) as Circle;
                                // leftSide is true when a point _blockWidth (10) units right of
                                // the marker lies inside the block's extents, i.e. the block sits
                                // on the +X side; the arrow then goes to the -X side ("IN") with
                                // its text at X-13, otherwise to the +X side ("OUT") with its text
                                // at X+5. rightSide applies the same test to the input marker.
                                bool leftSide = StaticGeometry.IsPointInsideExtends3d(new Point3d(cirFirstSide1.Center.X + _blockWidth, cirFirstSide1.Center.Y, 0), branch1.GeometricExtents);
                                bool rightSide = StaticGeometry.IsPointInsideExtends3d(new Point3d(cirSecondSide2.Center.X + _blockWidth, cirSecondSide2.Center.Y, 0), branch2.GeometricExtents);
                                // Numbers below 10 get a leading zero: start 7 with i = 2 gives 9
                                // and "09", while i = 3 gives 10 and "10". The cable name is label
                                // + number + suffix, e.g. "W" + "09" + "A" gives "W09A".
                                string number = startNumber + i > 9 ? string.Format("{0}",(startNumber + i).ToString()) : string.Format("{0}{1}", "0", (startNumber + i).ToString());
                                // In all four branches the output-side chevron points away from
                                // its connector and the input-side chevron points toward its
                                // connector; the side and mirror arguments are chosen per branch
                                // to keep that, and only the arrow side and text offset change.
                                if (leftSide == true && rightSide == true)
                                {

                                    //Create 1st Arrow
                                    CreateArrow(cirFirstSide1.Center, tr, acCurDb, "IN", true, string.Format("{0}{1}{2}", label, number, lastChars));
                                    // The label sits 2 units above the leader and starts 13 units
                                    // left of the marker, so on an IN side it lies over the
                                    // leftward leader.
                                    ObjectId markLeft1 = StaticGeometry.AddMText(new Point3d(cirFirstSide1.Center.X - 13, cirFirstSide1.Center.Y + 2, 0), string.Format("{0}{1}{2}", label, number, lastChars), tr, btr);
                                    ConnectorInfo connectorLeft1 = StaticGeometry.GetConnectorInfo(branch1, cirFirstSide1.Center);
                                    //2nd arrow
                                    CreateArrow(cirSecondSide2.Center, tr, acCurDb, "IN", false, string.Format("{0}{1}{2}", label, number, lastChars));
                                    ObjectId markRight1 = StaticGeometry.AddMText(new Point3d(cirSecondSide2.Center.X - 13, cirSecondSide2.Center.Y + 2, 0), string.Format("{0}{1}{2}", label, number, lastChars), tr, btr);
                                    ConnectorInfo connectorRight1 = StaticGeometry.GetConnectorInfo(branch2, cirSecondSide2.Center);

                                    xDataClass xdataClass = new xDataClass();
                                    // Connector details are packed as
                                    // Sysname|Connector|Description||Location|Model, with an empty
                                    // field between Description and Location. The same name and
                                    // both connector strings go on both labels, so either end
                                    // carries the whole cable's data.
                                    string firstConnectorInfo = string.Format("{0}|{1}|{2}||{3}|{4}", connectorLeft1.Sysname, connectorLeft1.Connector, connectorLeft1.Description, connectorLeft1.Location, connectorLeft1.Model);
                                    string secondConnectorInfo = string.Format("{0}|{1}|{2}||{3}|{4}", connectorRight1.Sysname, connectorRight1.Connector, connectorRight1.Description, connectorRight1.Location, connectorRight1.Model);
                                    //Add XDATA with Cable Name to mtext 
                                    xdataClass.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", label, number, lastChars), firstConnectorInfo,secondConnectorInfo, markLeft1);
                                    xdataClass.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", label, number, lastChars), firstConnectorInfo, secondConnectorInfo, markRight1);
                                }
                                else if (leftSide == false && rightSide == false)
                                {

                                    //Create 1stArrow
                                    CreateArrow(cirFirstSide1.Center, tr, acCurDb, "OUT", false, string.Format("{0}{1}{2}", label, number, lastChars));
                                    // On an OUT side the label starts 5 units right of the marker,
                                    // over the rightward leader.
                                    ObjectId markLeft1 = StaticGeometry.AddMText(new Point3d(cirFirstSide1.Center.X + 5, cirFirstSide1.Center.Y + 2, 0), string.Format("{0}{1}{2}", label, number, lastChars), tr, btr);
                                    ConnectorInfo connectorLeft1 = StaticGeometry.GetConnectorInfo(branch1, cirFirstSide1.Center);

                                    //2nd Arrow
                                    CreateArrow(cirSecondSide2.Center, tr, acCurDb, "OUT", true, string.Format("{0}{1}{2}", label, number, lastChars));
                                    ObjectId markRight1 = StaticGeometry.AddMText(new Point3d(cirSecondSide2.Center.X + 5, cirSecondSide2.Center.Y + 2, 0), string.Format("{0}{1}{2}", label, number, lastChars), tr, btr);
                                    ConnectorInfo connectorRight1 = StaticGeometry.GetConnectorInfo(branch2, cirSecondSide2.Center);

                                    xDataClass xdataClass = new xDataClass();
                                    string firstConnectorInfo = string.Format("{0}|{1}|{2}||{3}|{4}", connectorLeft1.Sysname, connectorLeft1.Connector, connectorLeft1.Description, connectorLeft1.Location, connectorLeft1.Model);
                                    string secondConnectorInfo = string.Format("{0}|{1}|{2}||{3}|{4}", connectorRight1.Sysname, connectorRight1.Connector, connectorRight1.Description, connectorRight1.Location, connectorRight1.Model);
                                    //Add XDATA with Cable Name to mtext 
                                    xdataClass.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", label, number, lastChars), firstConnectorInfo, secondConnectorInfo, markLeft1);
                                    xdataClass.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", label, number, lastChars), firstConnectorInfo, secondConnectorInfo, markRight1);
                                }
                                else if (leftSide == true && rightSide == false)
                                {
                                   
                                    // Output block on the +X side and input block on the -X side:
                                    // the output arrow goes left and the input arrow goes right,
                                    // both with mirror true.
                                    CreateArrow(cirFirstSide1.Center, tr, acCurDb, "IN", true, string.Format("{0}{1}{2}", label, number, lastChars));
                                    ObjectId markLeft1 = StaticGeometry.AddMText(new Point3d(cirFirstSide1.Center.X - 13, cirFirstSide1.Center.Y + 2, 0), string.Format("{0}{1}{2}", label, number, lastChars), tr, btr);
                                    ConnectorInfo connectorLeft1 = StaticGeometry.GetConnectorInfo(branch1, cirFirstSide1.Center);
                                    //2nd arrow
                                    CreateArrow(cirSecondSide2.Center, tr, acCurDb, "OUT", true, string.Format("{0}{1}{2}", label, number, lastChars));
                                    ObjectId markRight1 = StaticGeometry.AddMText(new Point3d(cirSecondSide2.Center.X + 5, cirSecondSide2.Center.Y + 2, 0), string.Format("{0}{1}{2}", label, number, lastChars), tr, btr);
                                    ConnectorInfo connectorRight1 = StaticGeometry.GetConnectorInfo(branch2, cirSecondSide2.Center);

                                    xDataClass xdataClass = new xDataClass();
                                    string firstConnectorInfo = string.Format("{0}|{1}|{2}||{3}|{4}", connectorLeft1.Sysname, connectorLeft1.Connector, connectorLeft1.Description, connectorLeft1.Location, connectorLeft1.Model);
                                    string secondConnectorInfo = string.Format("{0}|{1}|{2}||{3}|{4}", connectorRight1.Sysname, connectorRight1.Connector, connectorRight1.Description, connectorRight1.Location, connectorRight1.Model);
                                    //Add XDATA with Cable Name to mtext 
                                    xdataClass.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", label, number, lastChars), firstConnectorInfo, secondConnectorInfo, markLeft1);
                                    xdataClass.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", label, number, lastChars), firstConnectorInfo, secondConnectorInfo, markRight1);
                                }
                                else
                                {
                                    // Remaining case: output block on the -X side and input block
                                    // on the +X side, so the output arrow goes right and the input
                                    // arrow goes left, both with mirror false.
                                    CreateArrow(cirFirstSide1.Center, tr, acCurDb, "OUT", false, string.Format("{0}{1}{2}", label, number, lastChars));
                                    ObjectId markLeft1 = StaticGeometry.AddMText(new Point3d(cirFirstSide1.Center.X + 5, cirFirstSide1.Center.Y + 2, 0), string.Format("{0}{1}{2}", label, number, lastChars), tr, btr);
                                    ConnectorInfo connectorLeft1 = StaticGeometry.GetConnectorInfo(branch1, cirFirstSide1.Center);
                                    //2nd arrow
                                    CreateArrow(cirSecondSide2.Center, tr, acCurDb, "IN", false, string.Format("{0}{1}{2}", label, number, lastChars));
                                    ObjectId markRight1 = StaticGeometry.AddMText(new Point3d(cirSecondSide2.Center.X - 13, cirSecondSide2.Center.Y + 2, 0), string.Format("{0}{1}{2}", label, number, lastChars), tr, btr);
                                    ConnectorInfo connectorRight1 = StaticGeometry.GetConnectorInfo(branch2, cirSecondSide2.Center);

                                    xDataClass xdataClass = new xDataClass();
                                    string firstConnectorInfo = string.Format("{0}|{1}|{2}||{3}|{4}", connectorLeft1.Sysname, connectorLeft1.Connector, connectorLeft1.Description, connectorLeft1.Location, connectorLeft1.Model);
                                    string secondConnectorInfo = string.Format("{0}|{1}|{2}||{3}|{4}", connectorRight1.Sysname, connectorRight1.Connector, connectorRight1.Description, connectorRight1.Location, connectorRight1.Model);
                                    //Add XDATA with Cable Name to mtext 
                                    xdataClass.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", label, number, lastChars), firstConnectorInfo, secondConnectorInfo, markLeft1);
                                    xdataClass.AttachXDataToSelectionSetObjects(string.Format("{0}{1}{2}", label, number, lastChars), firstConnectorInfo, secondConnectorInfo, markRight1);
                                }
                            }
                            catch (Exception)
                            {
                                // Any failure while reading or labelling a pair stops the loop;
                                // cables already labelled in this transaction are still committed
                                // below.
                                break;
                            }
                        }
                        // The marker circles are temporary selection aids, so they are erased once
                        // the labels exist, after the commit that closes the circles read above.
                        tr.Commit();
                        RemoveCircles(_firstSide);RemoveCircles(_secondSide);
                        _firstSide.Clear();_firstSideBR.Clear(); _firstSideCircles.Clear();
                        _secondSide.Clear(); _secondSideBR.Clear(); _secondSideCircles.Clear();
                        // The paired record lists are cleared as well, so a later SortCircles call
                        // on these fields starts from empty lists.
                        _allObjectsFirst.Clear();_allObjectsSecond.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Draws one open polyline: a 25-unit leader from the marker center ending in an outlined
        /// chevron. side "OUT" draws toward +X and any other value toward -X. mirror flips the
        /// chevron: on the +X side true points it back toward the connector and false away, on the
        /// -X side true points it away and false toward. The cable name is attached to the polyline
        /// as extended data.
        /// </summary>
        private void CreateArrow(Point3d closestPoint, Transaction tr, Database db, string side, bool mirror, string cableNumber)
        {
          
            // These chevron sizes set how wide and tall the tip is. toothXOffset shifts the inner
            // notch along X.
            double wingXOffset = 1.5;
            double wingYOffset = 1.6;
           
            double toothXOffset = 1.6;

            BlockTable blckTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr1 = tr.GetObject(blckTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            if (side == "OUT")
            {
                // The chevron is built around wingPoint, 25 units right of the marker.
                Point3d wingPoint = new Point3d(closestPoint.X + 25, closestPoint.Y, 0);
                Point3d SpikePoint = new Point3d(closestPoint.X + 10, closestPoint.Y, 0);
                using (Polyline polyline = new Polyline())
                {
                    if (mirror == true)
                    {
                        // Vertex 1 is the chevron tip at wingPoint.X - 1.6; the outline runs out
                        // to the back corners and returns through the notch, so the tip points
                        // back at the marker. With the marker at X 0: tip 23.4, back corners 25
                        // and 26.5, notch 24.9.
                        polyline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(1, new Point2d(wingPoint.X - toothXOffset, wingPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(2, new Point2d(wingPoint.X, wingPoint.Y - wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(3, new Point2d(wingPoint.X + wingXOffset, wingPoint.Y - wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(4, new Point2d(wingPoint.X + wingXOffset - toothXOffset, wingPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(5, new Point2d(wingPoint.X + wingXOffset, wingPoint.Y + wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(6, new Point2d(wingPoint.X, wingPoint.Y + wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(7, new Point2d(wingPoint.X - toothXOffset, wingPoint.Y), 0, 0, 0);
                    }
                    else
                    {
                        // Here the leader ends at the notch on wingPoint and vertex 4 is the tip
                        // at wingPoint.X + 1.5, so the chevron points away from the marker. With
                        // the marker at X 0: notch 25, back corners 23.4 and 24.9, tip 26.5.
                        polyline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(1, new Point2d(wingPoint.X, wingPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(2, new Point2d(wingPoint.X - toothXOffset, wingPoint.Y - wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(3, new Point2d(wingPoint.X + wingXOffset - toothXOffset, wingPoint.Y - wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(4, new Point2d(wingPoint.X + wingXOffset, wingPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(5, new Point2d(wingPoint.X + wingXOffset - toothXOffset, wingPoint.Y + wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(6, new Point2d(wingPoint.X - toothXOffset, wingPoint.Y + wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(7, new Point2d(wingPoint.X, wingPoint.Y), 0, 0, 0);
                    }

                    // The polyline has to be appended and registered with the transaction before
                    // it has an ObjectId that the extended data call can use.
                    btr1.AppendEntity(polyline);
                    tr.AddNewlyCreatedDBObject(polyline, true);

                    xDataClass xData = new xDataClass();
                    //Add XDATA with Cable Name to Polyline
                    xData.AttachXDataToSelectionSetObjects(cableNumber, polyline.ObjectId);
                    
                }
            }
            else
            {
                // Mirror image of the OUT case: wingPoint is 25 units left of the marker and every
                // X offset changes sign.
                Point3d wingPoint = new Point3d(closestPoint.X - 25, closestPoint.Y, 0);
                Point3d SpikePoint = new Point3d(closestPoint.X - 10, closestPoint.Y, 0);
                using (Polyline polyline = new Polyline())
                {
                    if (mirror == true)
                    {
                        // With the marker at X 0 the leader ends at the notch on -25 and the tip
                        // is at -26.5, so on this side mirror true points away from the marker.
                        polyline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(1, new Point2d(wingPoint.X, wingPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(2, new Point2d(wingPoint.X + toothXOffset, wingPoint.Y - wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(3, new Point2d(wingPoint.X - wingXOffset + toothXOffset, wingPoint.Y - wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(4, new Point2d(wingPoint.X - wingXOffset, wingPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(5, new Point2d(wingPoint.X - wingXOffset + toothXOffset, wingPoint.Y + wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(6, new Point2d(wingPoint.X + toothXOffset, wingPoint.Y + wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(7, new Point2d(wingPoint.X, wingPoint.Y), 0, 0, 0);
                    }
                    else
                    {
                        // With the marker at X 0 the tip is at -23.4 and the back corners at -25
                        // and -26.5, so mirror false points toward the marker.
                        polyline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(1, new Point2d(wingPoint.X + toothXOffset, wingPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(2, new Point2d(wingPoint.X, wingPoint.Y - wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(3, new Point2d(wingPoint.X - wingXOffset, wingPoint.Y - wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(4, new Point2d(wingPoint.X - wingXOffset + toothXOffset, wingPoint.Y), 0, 0, 0);
                        polyline.AddVertexAt(5, new Point2d(wingPoint.X - wingXOffset, wingPoint.Y + wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(6, new Point2d(wingPoint.X, wingPoint.Y + wingYOffset), 0, 0, 0);
                        polyline.AddVertexAt(7, new Point2d(wingPoint.X + toothXOffset, wingPoint.Y), 0, 0, 0);
                    }

                   

                    btr1.AppendEntity(polyline);
                    tr.AddNewlyCreatedDBObject(polyline, true);

                    xDataClass xData = new xDataClass();
                    //Add XDATA with Cable Name to Polyline
                    xData.AttachXDataToSelectionSetObjects(cableNumber, polyline.ObjectId);
                }
            }
        }

        /// <summary>
        /// Explodes the block and, among lines exactly 6 units long, returns the end point of the
        /// one whose start point is nearest to closestPoint. With no such line, ElementAt(0) throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Point3d GetClosestConnector(Database db, Transaction tr, Point3d closestPoint, ObjectId brId, Matrix3d ucs2wcs)
        {
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            BlockReference br = tr.GetObject(brId, OpenMode.ForWrite) as BlockReference;
            DBObjectCollection dbObjCol = new DBObjectCollection();
            br.Explode(dbObjCol);

            List<MyLine> postnum = new List<MyLine>();

            foreach (Entity ent in dbObjCol)
            {
                if (ent is Line)
                {
                    Line ln = (Line)ent;
                    // Exact comparison: a line counts as a connector only when its length is
                    // exactly 6.0.
                    if (ln.Length == 6.0000)
                    {
                        MyLine connectorLn = new MyLine();
                        connectorLn.LN = ln;
                        connectorLn.Distance = ln.StartPoint.DistanceTo(closestPoint);
                        postnum.Add(connectorLn);
                    }
                }
            }

            // Sorting by distance puts the line whose start is nearest to closestPoint first.
            postnum = postnum.OrderBy(x => x.Distance).ToList();

            Point3d farPoint = postnum.ElementAt(0).LN.EndPoint;

            return farPoint;
        }

        /// <summary>
        /// Adds a radius-2 marker circle to model space with color RGB(Red, Green, 255) and records
        /// its id in list; the arguments from Main make output markers 0,255,255 and input markers
        /// 255,0,255.
        /// </summary>
        private void DrawCircle(Point3d center, Byte Red, Byte Green, Transaction tr, BlockTableRecord ms, List<ObjectId> list, Line ln)
        {
            using (Circle circle = new Circle())
            {
                circle.Center = center;
                circle.Radius = 2.0;
                circle.Color = Color.FromRgb(Red, Green, 255);
                // The circle takes the part of the connector line's layer name before the first
                // underscore, e.g. a line on "CONN_PIN" puts it on layer "CONN"; a name with no
                // underscore is used whole.
                circle.Layer = ln.Layer.Split('_').ElementAt(0);
                    ms.AppendEntity(circle);
                tr.AddNewlyCreatedDBObject(circle, true);
                list.Add(circle.ObjectId);
            }
        }

        /// <summary>
        /// Sets _device when the block has a SYSNAME attribute and _panel when it has PATCHNAME or
        /// TERMNAME. It only ever sets flags, so Main must reset both before each block; a block
        /// with both kinds of tag ends with both flags set.
        /// </summary>
        private void CheckType(BlockReference br, Transaction tr)
        {
            var attCol = br.AttributeCollection;
            foreach (ObjectId item in attCol)
            {
                AttributeReference attRef = tr.GetObject(item, OpenMode.ForRead) as AttributeReference;
                if (attRef.Tag == "SYSNAME")
                {
                    _device = true;
                }
                if (attRef.Tag == "PATCHNAME" || attRef.Tag == "TERMNAME")
                {
                    _panel = true;

                }
            }
        }
 
        /// <summary>
        /// Scans the picked objects for a circle already sitting where this line's marker would go,
        /// erases the first one found, drops its id from the lists and returns false so the caller
        /// does not draw a new one; returns true when nothing matches. A device marker matches at
        /// either end of the line, a panel marker at the line's X and mid-height, the same points
        /// CheckPlaceForCircle draws at. Any exception ends the scan and keeps the current result.
        /// </summary>
        private bool CheckExistedCircles(SelectionSet selected, Transaction tr, Line ln,Matrix3d ucs2wcs, List<ObjectId> list)
        {
            bool check = true;
            if (_device == true)
            {
                foreach (SelectedObject item in selected)
                {
                    if (item.ObjectId.IsErased) continue;
                    try
                    {
                        Entity ent1 = tr.GetObject(item.ObjectId, OpenMode.ForRead) as Entity;
                        if (ent1 is Circle)
                        {
                            Circle circ = (Circle)ent1;
                            bool condition;
                            // Line points are converted with the UCS-to-WCS matrix before
                            // comparison, because marker centers were placed after the same
                            // transform.
                            if (ln.EndPoint.TransformBy(ucs2wcs) == circ.Center){ condition = true;}
                            else
                            {
                            if (ln.StartPoint.TransformBy(ucs2wcs) == circ.Center) { condition = true; } else { condition = false; }
                            }
                            if (condition == true)
                            { 
                                    // The circle was opened for read, so it has to be upgraded
                                    // before Erase.
                                    circ.UpgradeOpen();
                                    circ.Erase();
                                    // The id and its paired block id are removed from the lists,
                                    // so SortCircles and RemoveCircles do not reopen the circle.
                                    RemoveCircleId(circ.ObjectId, list);
                                    check = false;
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
            if (_panel == true)
            {
                foreach (SelectedObject item in selected)
                {
                    if (item.ObjectId.IsErased) continue;
                    try
                    {
                        Entity ent1 = tr.GetObject(item.ObjectId, OpenMode.ForRead) as Entity;
                        if (ent1 is Circle)
                        {
                            Circle circ = (Circle)ent1;
                            // For a vertical panel line from (10,0) to (10,4) the expected marker
                            // center is (10,2) before the transform.
                            Point3d compare = new Point3d(ln.StartPoint.X, (ln.StartPoint.Y + ln.EndPoint.Y) / 2, 0);
                            if (compare.TransformBy(ucs2wcs) == circ.Center)
                            {
                                circ.UpgradeOpen();
                                circ.Erase();
                                RemoveCircleId(circ.ObjectId, list);
                                check = false;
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
            return check;
        }

        /// <summary>
        /// Removes a circle id from list and the block id at the same index from its BR partner,
        /// keeping the pair aligned. The partner is chosen by reference: _firstSide maps to
        /// _firstSideBR and any other list to _secondSideBR. An id not found in list changes
        /// nothing.
        /// </summary>
        private void RemoveCircleId(ObjectId id, List<ObjectId> list)
        {
            int index = list.IndexOf(id);
            if (index < 0) return;
            list.RemoveAt(index);
            List<ObjectId> listBR = list == _firstSide ? _firstSideBR : _secondSideBR;
            listBR.RemoveAt(index);
        }


        /// <summary>
        /// Draws a marker for one connector line when its target point falls inside the selection
        /// window, and appends the block id so the BR list stays aligned with the circle list. The
        /// device and panel tests run independently, one per flag; device lines also need a length
        /// of exactly 6.0, panel lines have no length test.
        /// </summary>
        private void CheckPlaceForCircle(Line ln,Matrix3d ucs2wcs, Extents3d ext, Transaction tr, BlockTableRecord ms, Byte Red, Byte Green, List<ObjectId> list, List<ObjectId> listBR, BlockReference br, DBObjectCollection dbObjCol)
        {
            if (_device == true)
            {
                // For devices the target is the line's free end, as returned by FindIntersection.
                Point3d compare = FindIntersection(dbObjCol, ln, "Device").TransformBy(ucs2wcs);
                if(StaticGeometry.IsPointInsideExtends3d(compare, ext) && ln.Length == 6.0000)
                {
                    DrawCircle(compare, Red, Green, tr, ms, list, ln);
                    listBR.Add(br.ObjectId);
                }
            }
                    
            if (_panel == true)
            {
                // For panels the target is the line's mid-height point when FindIntersection finds
                // exactly two crossings; it is transformed both for the window test and for the
                // circle center.
                Point3d compare = FindIntersection(dbObjCol, ln, "Panel");
                    if (StaticGeometry.IsPointInsideExtends3d(compare.TransformBy(ucs2wcs), ext))
                    {
                        DrawCircle(compare.TransformBy(ucs2wcs), Red, Green, tr, ms, list, ln);
                    listBR.Add(br.ObjectId);
                    }
                 }
        }

        /// <summary>
        /// Runs one picking round, repeating the rectangle jig until the user ends it. Each window
        /// toggles markers on the blocks it crosses: connectors that already have a marker lose it,
        /// the rest inside the window gain one. Returns true only when the jig reports "None"; on
        /// "Cancel" or an empty selection it erases both sides' markers, clears every list and
        /// returns false.
        /// </summary>
        private bool Main(Document acDoc, Database acCurDb, Editor ed, Matrix3d ucs2wcs, Byte Red, Byte Green, List<ObjectId> list, List<ObjectId> listBR, string message)
        {
            bool breakMethod = false;
            while (true)
            {
                RectangleDraw rd = new RectangleDraw();
                string breakForFirst = rd.SelectRectangle(message);
                // Cancelling during the input round also discards the markers from the output
                // round.
                if (breakForFirst == "Cancel") 
                { 
                    RemoveCircles(_firstSide);RemoveCircles(_secondSide);
                    _firstSide.Clear(); _firstSideBR.Clear(); _firstSideCircles.Clear();
                    _secondSide.Clear();_secondSideBR.Clear(); _secondSideCircles.Clear();_allObjectsFirst.Clear();_allObjectsSecond.Clear();
                    break;}
                if (breakForFirst == "None")
                {
                    breakMethod = true;
                    break;
                }
                _firstPoint = rd.GetFirstPoint();
                _secondPoint = rd.GetSecondPoint();

                PromptSelectionOptions pso = new PromptSelectionOptions();
                // The crossing window also picks up marker circles from earlier picks, which
                // CheckExistedCircles depends on; circles drawn during this pass are not in
                // ssetBlock because the selection is taken first.
                PromptSelectionResult psrBlock = ed.SelectCrossingWindow(_firstPoint, _secondPoint);
                SelectionSet ssetBlock = psrBlock.Value;

                // An empty window ends the whole round, not only this pick, and discards all
                // markers.
                if (ssetBlock == null || psrBlock.Status == PromptStatus.Error)
                {
                    ed.WriteMessage("\nYou selected nothing. Operation breaks.");
                    RemoveCircles(_firstSide);RemoveCircles(_secondSide);
                    _firstSide.Clear(); _firstSideBR.Clear(); _firstSideCircles.Clear();
                    _secondSide.Clear(); _secondSideBR.Clear(); _secondSideCircles.Clear();_allObjectsFirst.Clear(); _allObjectsSecond.Clear();
                    break;
                }

                // Start a transaction

                using (Transaction tr = acDoc.TransactionManager.StartOpenCloseTransaction())
                {
                    // Open the block table
                    BlockTable bt = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    foreach (SelectedObject item in ssetBlock)
                    {
                        // A marker its block's connector erased earlier in this pick is passed over.
                        if (item.ObjectId.IsErased) continue;
                        Entity ent = tr.GetObject(item.ObjectId, OpenMode.ForRead) as Entity;

                        if (ent is BlockReference)
                        {
                            // The flags describe only the current block, so they are cleared
                            // before CheckType sets them.
                            _panel = false;
                            _device = false;
                            // Get the BR
                            BlockReference br = tr.GetObject(item.ObjectId, OpenMode.ForRead) as BlockReference;
                            CheckType(br, tr);
                            _brId = br.ObjectId;
                            //Explode current BR to get all insides elements that we could work with
                            DBObjectCollection dbObjCol = new DBObjectCollection();
                            // Exploding yields copies of the block's entities in the reference's
                            // placement, which are not added to the drawing.
                            br.Explode(dbObjCol);
                            //Get Extents of the selection window
                            Extents3d extBox = StaticGeometry.GetExtents(_firstPoint, _secondPoint);
                            // Keep only the lines with the connector orientation
                            List<Line> sortedDBObjCol = SortCollection(dbObjCol);

                            foreach (Line ln in sortedDBObjCol)
                            {
                                bool check = true;
                                try
                                {
                                    // An exception from the scan stops processing the remaining
                                    // lines of this block, while the other blocks in the selection
                                    // still run.
                                    check = CheckExistedCircles(ssetBlock, tr, ln, ucs2wcs, list);
                                }
                                catch
                                {
                                    break;
                                }
                                // A removed marker means this pick unmarks the connector, so no
                                // new circle is drawn for it.
                                if (check == false) { continue; }
                                CheckPlaceForCircle(ln, ucs2wcs, extBox, tr, btr, Red, Green, list, listBR, br, dbObjCol);
                            }
                        }
                    }
                    // Committing after each pick makes this window's markers part of the drawing,
                    // where the next window can select them.
                    tr.Commit();
                }
            }
            return breakMethod;
        }

        /// <summary>
        /// Erases each circle id in a separate transaction. The first id that cannot be opened or
        /// erased, such as one already erased, shows a message and stops the loop, but erasures
        /// before it are still committed. The list itself is left unchanged; callers clear it.
        /// </summary>
        private void RemoveCircles(List<ObjectId> Circles)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            Database acCurDb = acDoc.Database;
            using (Transaction tr = acDoc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId item in Circles)
                {
                    try
                    {
                        Circle cir = tr.GetObject(item, OpenMode.ForWrite) as Circle;
                        cir.Erase();
                    }
                    catch (Exception)
                    {
                    MessageBox.Show("Incorrect selection. Operation stopped.");
                    break;
                    }
                }
                tr.Commit();
            }

        }

        /// <summary>
        /// Finds the point where a connector marker belongs, or Point3d.Origin when none qualifies.
        /// For "Device" it returns the free end of the first block line meeting ln at exactly one
        /// point that is one of ln's ends: e.g. ln from (0,0) to (6,0) touching the outline at
        /// (0,0) gives (6,0). For "Panel" it counts every crossing of ln with the block's lines
        /// and, only when the total is exactly 2, returns ln's X at mid-height.
        /// </summary>
        private Point3d FindIntersection(DBObjectCollection dbCol, Line ln, string type)
        {
            if (type == "Device")
            {
                foreach (Entity item in dbCol)
                {
                    if (item is Line)
                    {
                        Line extendedLine = (Line)item;
                        Point3dCollection pnts = new Point3dCollection();
                        ln.IntersectWith(extendedLine, Intersect.OnBothOperands, pnts, IntPtr.Zero, IntPtr.Zero);
                        if (pnts.Count == 1)
                        {
                            // A single crossing away from both ends of ln is skipped and the
                            // search goes on to the next line.
                            if (pnts[0] == ln.StartPoint)
                            {
                                return ln.EndPoint;
                            }
                            else if (pnts[0] == ln.EndPoint)
                            {
                                return ln.StartPoint;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
            if (type == "Panel")
            { 
                int a = 0;
                foreach (Entity item in dbCol)
                {
                    if (item is Line)
                    {
                        Line anotherLine = (Line)item;
                        Point3dCollection pnts = new Point3dCollection();
                        ln.IntersectWith(anotherLine, Intersect.OnBothOperands, pnts, IntPtr.Zero, IntPtr.Zero);
                        // Crossings are summed over all lines, so two lines touching once each and
                        // one line crossing twice both give 2.
                        a = a + pnts.Count;
                    }
                }
                if (a == 2)
                {
                    return new Point3d(ln.StartPoint.X, (ln.StartPoint.Y + ln.EndPoint.Y) / 2, 0);
                }
            }

            return Point3d.Origin;
        }

        //Sort function for objects to find
        private List<Line> SortCollection(DBObjectCollection dbObjCol)
        {
            // Keeps only lines running in the connector direction, using exact equality: vertical
            // lines (equal X) for panels, horizontal lines (equal Y) for devices. With both flags
            // set a line has to pass both tests, and with neither set every line is kept.
            List<Line> sortedCollecion = new List<Line>();
            foreach (Entity item in dbObjCol)
            {
                if (item is Line)
                {
                    Line ln = (Line)item;
                    if (_panel == true)
                    {
                        if (ln.StartPoint.X != ln.EndPoint.X)
                        {
                            continue;
                        }
                    }
                    if (_device == true)
                    {
                        if (ln.StartPoint.Y != ln.EndPoint.Y)
                        {
                            continue;
                        }
                    }

                    sortedCollecion.Add(ln);
                }
            }
            return sortedCollecion;
        }

        /// <summary>
        /// Builds the paired records for both sides from the circle lists and their index-aligned
        /// block lists, then orders each side by descending center Y so index i in the constructor
        /// means the i-th marker from the top. A failure reading any output circle returns at once,
        /// leaving _allObjectsFirst partial and _allObjectsSecond unbuilt; input-side failures are
        /// not caught here.
        /// </summary>
        private void SortCircles(Transaction tr)
        {
            int i = 0;
                foreach (ObjectId item in _firstSide)
                {
                AllObjectIds addTo = new AllObjectIds();
                addTo.ObjId = item;
                try
                {
                    Circle cir = tr.GetObject(item, OpenMode.ForRead) as Circle;
                    MyCircle myCircle = new MyCircle();
                    myCircle.Center = cir.Center;
                    myCircle.ObjId = cir.ObjectId;
                    addTo.MyCircle = myCircle;
                    // The block id comes from the same index as the circle id, which pairs them
                    // correctly only while the two lists stay aligned.
                    addTo.BR = _firstSideBR.ElementAt(i);
                    i++;
                    _allObjectsFirst.Add(addTo);
                }
                catch 
                {
                    return;
                }
                }
            int a = 0;
            foreach (ObjectId item in _secondSide)
            {
                AllObjectIds addTo = new AllObjectIds();
                addTo.ObjId = item;
                Circle cir = tr.GetObject(item, OpenMode.ForRead) as Circle;
                MyCircle myCircle = new MyCircle();
                myCircle.Center = cir.Center;
                myCircle.ObjId = cir.ObjectId;
                addTo.MyCircle = myCircle;
                addTo.BR = _secondSideBR.ElementAt(a);
                a++;
                _allObjectsSecond.Add(addTo);
            }
            // Markers at equal height keep their input order, because OrderByDescending is a
            // stable sort.
            _allObjectsFirst = _allObjectsFirst.OrderByDescending(x => x.MyCircle.Center.Y).ToList();
            _allObjectsSecond = _allObjectsSecond.OrderByDescending(x => x.MyCircle.Center.Y).ToList();
        }
    }
}
