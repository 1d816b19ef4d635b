using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RectangleJig
{
    public class RectangleDraw
    {
        private Point3d _firstPoint;
        private Point3d _secondPoint;

        /// <summary>
        /// Asks for a first corner, then drags a rectangle from it. The result is "None" when the
        /// user presses Enter without a point, "Cancel" on cancel, and "" otherwise. The corners
        /// are stored only when the drag ends with OK.
        /// </summary>
        public string SelectRectangle(string message)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            PromptPointOptions ppo = new PromptPointOptions(message);
            // Lets a bare Enter come back as PromptStatus.None instead of re-prompting.
            ppo.AllowNone = true;
            PromptPointResult acPoint = ed.GetPoint(ppo);
            if (acPoint.Status is PromptStatus.None) return "None";
            if (acPoint.Status is PromptStatus.Cancel) return "Cancel";
            Point3d acUCSPt3d = acPoint.Value;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                using (Polyline rectPoly = new Polyline(4))
                {
                    // Create a lightweight polyline
                    rectPoly.AddVertexAt(0,
                                    new Point2d(acUCSPt3d.X, acUCSPt3d.Y),
                                    0.0, 0.0, 0.0);
                    // Starts as a 1x1 square from the picked point; the jig moves vertices 1 to 3
                    // while dragging.
                    rectPoly.AddVertexAt(1,
                                    new Point2d(acUCSPt3d.X + 1, acUCSPt3d.Y),
                                    0.0, 0.0, 0.0);
                    rectPoly.AddVertexAt(2,
                                    new Point2d(acUCSPt3d.X + 1, acUCSPt3d.Y + 1),
                                    0.0, 0.0, 0.0);
                    rectPoly.AddVertexAt(3,
                                    new Point2d(acUCSPt3d.X, acUCSPt3d.Y + 1),
                                    0.0, 0.0, 0.0);
                    rectPoly.Closed = true;
                    rectPoly.Elevation = acUCSPt3d.Z;
                    Matrix3d curUCSMatrix = ed.CurrentUserCoordinateSystem;
                    // The picked point is in UCS coordinates, so the polyline built from it is
                    // moved into world coordinates to match the current UCS.
                    rectPoly.TransformBy(curUCSMatrix);

                    RectangleJig jigs = new RectangleJig(rectPoly, 0);
                    // A keyword drags again; any other status that is not OK cancels.
                    while (true)
                    {
                        PromptResult pr = ed.Drag(jigs);
                        if (pr.Status == PromptStatus.OK)
                        {
                            // Vertices 0 and 2 are opposite corners, so together they define the
                            // chosen area even when the rectangle is rotated.
                            _firstPoint = rectPoly.GetPoint3dAt(0);
                            _secondPoint = rectPoly.GetPoint3dAt(2);
                        }
                        else if (pr.Status == PromptStatus.Keyword) continue;
                        else return "Cancel";
                        break;
                    }

                    tr.Commit();
                }
            }
            return "";
        }

        public Point3d GetFirstPoint()
        {
            return _firstPoint;
        }
        public Point3d GetSecondPoint()
        {
            return _secondPoint;
        }

    }
}
