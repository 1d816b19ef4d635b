/*
 * Lets the user pick a rectangle interactively: SelectRectangle asks for a first corner, builds a
 * temporary closed polyline there and drags RectangleJig until the opposite corner is given. On
 * each cursor move the jig's Sampler stores the point, and Update rebuilds the three free vertices
 * through the Rectangle class, which projects the diagonal onto axes turned by the UCS angle plus
 * the rotation. The chosen corners are stored in the RectangleDraw instance and read back with
 * GetFirstPoint and GetSecondPoint after an empty-string result. RotationJig separately previews
 * an entity turned about a base point without changing the entity.
 */
using System;
using ZwSoft.ZwCAD.DatabaseServices;
using Exception = System.Exception;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.ApplicationServices;
using BELDAVIO;

#pragma warning disable CS0618 // Тип или член устарел


namespace RectangleJig
{
    public class RectangleDraw
    {
        private Point3d _firstPoint;
        private Point3d _secondPoint;

        /// <summary>
        /// Returns "None" when the user presses Enter, "Cancel" on cancel or on a drag status other
        /// than OK or a keyword, and "" once both corners are stored. Corners from an earlier call
        /// stay untouched on the first two results.
        /// </summary>
        public string SelectRectangle(string message)
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database;
            Editor editor = document.Editor;
            var ptOpts = new PromptPointOptions(message);
            ptOpts.AllowNone = true;
            var ptRes = editor.GetPoint(ptOpts);

            if (ptRes.Status == PromptStatus.None)
            {
                return "None";
            }
            if (ptRes.Status == PromptStatus.Cancel)
            {
                return "Cancel";
            }
            else
            {
                Point3d origin = ptRes.Value;

                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {

                    // The polyline is only a drag preview: it is not added to the database here
                    // and is disposed when this block ends.
                    using (Polyline pline = new Polyline(4))
                    {
                        // The starting vertices form a 1 x 1 square at the picked point in UCS
                        // coordinates, and the UCS transform below moves them into world
                        // coordinates.
                        pline.AddVertexAt(0, new Point2d(origin.X, origin.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(origin.X + 1, origin.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(origin.X + 1, origin.Y + 1), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(origin.X, origin.Y + 1), 0, 0, 0);
                        pline.Closed = true;
                        pline.Elevation = origin.Z;
                        var matr = editor.CurrentUserCoordinateSystem;
                        pline.TransformBy(matr);
                        var rectangleJig = new RectangleJig(pline, 0);

                        while (true)
                        {
                            var result = editor.Drag(rectangleJig);

                            if (result.Status == PromptStatus.OK)
                            {
                                // Vertices 0 and 2 are opposite corners. A keyword drags again;
                                // any other status that is not OK cancels.
                                _firstPoint = pline.GetPoint3dAt(0);
                                _secondPoint = pline.GetPoint3dAt(2);

                                break;
                            }
                            else if (result.Status != PromptStatus.Keyword)
                            {
                                return "Cancel";
                            }
                        }


                        // Nothing was added to the database, so committing only ends the
                        // transaction.
                        transaction.Commit();
                    }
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

    public  class Rectangle
    {
        public Point2d Point0 { get; set; }

        public Point2d Point1 { get; set; }

        public Point2d Point2 { get; set; }

        public Point2d Point3 { get; set; }

        /// <summary>
        /// Projects the diagonal onto the rotated axes. With rotation 0, corners (0,0) and (3,2)
        /// give Point1 (3,0) and Point3 (0,2). With rotation π/2 the dot products are 2 and -3,
        /// giving Point1 (0,2) and Point3 (3,0).
        /// </summary>
        public Rectangle(Point2d firstCorner, Point2d oppositeCorner, double rotation)
        {
            Vector2d xAxis = new Vector2d(Math.Cos(rotation), Math.Sin(rotation));

            Vector2d yAxis = new Vector2d(-Math.Sin(rotation), Math.Cos(rotation));

            Vector2d vector = firstCorner.GetVectorTo(oppositeCorner);

            Point0 = firstCorner;
            Point1 = firstCorner + xAxis * xAxis.DotProduct(vector);
            Point2 = oppositeCorner;
            Point3 = firstCorner + yAxis * yAxis.DotProduct(vector);
        }
    }

    public class RectangleJig : EntityJig
    {
        private Polyline pline;
        /// <summary>
        /// This is the angle of the UCS X axis measured in the polyline's plane, and it is added to
        /// rotation in Update so the rectangle lines up with the UCS.
        /// </summary>
        private double ucsRot;
        private double rotation;
        private Plane plane;
        private Point3d dragPt;
        private Point3d basePt;
        private Point2d pt2D;
        private Editor ed;
        private CoordinateSystem3d ucs;

        public RectangleJig(Polyline pline, double rotation):base(pline)
        {
            this.pline = pline;
            this.rotation = rotation;

            plane = new Plane(Point3d.Origin, pline.Normal);
            basePt = pline.GetPoint3dAt(0);
            // This is vertex 0 in the polyline's 2D coordinates, and it stays fixed as the
            // rectangle's first corner.
            pt2D = pline.GetPoint2dAt(0);

            ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ucs = ed.CurrentUserCoordinateSystem.CoordinateSystem3d;

            Matrix3d plnMat = Matrix3d.WorldToPlane(plane);
            ucsRot = Vector3d.XAxis.GetAngleTo(ucs.Xaxis.TransformBy(plnMat),
        Vector3d.ZAxis);
        }

        /// <summary>
        /// The Rotation keyword turns the polyline by -rotation about basePt and returns OK, after
        /// which SelectRectangle's loop drags again. An unchanged point returns NoChange, so the
        /// preview is not redrawn.
        /// </summary>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            string message = "\nSpecify other corner point or [Rotation]: ";

            var options =
                new JigPromptPointOptions(message, "Rotation");
            options.AppendKeywordsToMessage = true;

            options.UseBasePoint = true;
            options.BasePoint = basePt;
            options.UserInputControls =
                UserInputControls.Accept3dCoordinates;

            var dragRes = prompts.AcquirePoint(options);

            if (dragRes.Status == PromptStatus.Keyword)
            {
                pline.TransformBy(Matrix3d.Rotation(-rotation, pline.Normal, basePt));
                return SamplerStatus.OK;
            }

            if (dragRes.Value.IsEqualTo(dragPt)) return SamplerStatus.NoChange;

            dragPt = dragRes.Value;
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            // Vertex 0 is never moved. Vertices 1 to 3 are recomputed from the fixed first corner
            // and the dragged point converted into the plane.
            Rectangle rectangle = new Rectangle(pt2D, dragPt.Convert2d(plane), rotation + ucsRot);

            pline.SetPointAt(1, rectangle.Point1);
            pline.SetPointAt(2, rectangle.Point2);
            pline.SetPointAt(3, rectangle.Point3);

            return true;
        }
    }

    public class RotationJig : DrawJig
    {
        Entity entity;
        double rotation;
        Point3d basePoint;
        Vector3d normal;

        public double Rotation;

        public RotationJig(Entity entity, Point3d basePoint, Vector3d normal)
        {
            this.entity = entity;
            this.basePoint = basePoint;
            this.normal = normal;
        }

        /// <summary>
        /// Stores the angle from the base point to the cursor, and an identical value returns
        /// NoChange to skip redrawing.
        /// </summary>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptAngleOptions options = new JigPromptAngleOptions("\nSpecify rotation angle: ");
            options.BasePoint = this.basePoint;
            options.UseBasePoint = true;
            options.Cursor = CursorType.RectangularCursor;
            options.UserInputControls = UserInputControls.Accept3dCoordinates;

            var result = prompts.AcquireAngle(options);

            if (result.Value == this.rotation)
                return SamplerStatus.NoChange;
            else
            {
                this.rotation = result.Value;
                return SamplerStatus.OK;
            }
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            WorldGeometry geometry = draw.Geometry;

            if (geometry != null)
            {
                // The rotation applies only to this draw: the transform is pushed, the entity is
                // drawn, then the transform is popped, so the entity itself and later geometry are
                // left unrotated.
                geometry.PushModelTransform(Matrix3d.Rotation(rotation, normal, basePoint));
                geometry.Draw(entity);
                geometry.PopModelTransform();
            }

            return true;
        }
    }
}
#pragma warning restore CS0618 // Тип или член устарел
