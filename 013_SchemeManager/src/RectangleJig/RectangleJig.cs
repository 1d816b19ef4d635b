/*
 * Drags a rectangle preview in which vertex 0 of the given polyline stays fixed and vertices 1 to
 * 3 follow the cursor. Sampler takes the cursor point (or the Rotation keyword), and Update
 * rebuilds the corners through Rectangle, rotated by the UCS X-axis angle plus the extra rotation.
 * The jig edits the caller's polyline in place, so the caller reads the final corners from that
 * polyline.
 */
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;

namespace RectangleJig
{
    public class RectangleJig : EntityJig
    {
        private Polyline pline = null;
        private double ucsRot = 0;
        private double rotation = 0;
        private Plane plane = null;
        private Point3d dragPt = new Point3d();
        private Point3d basePt = new Point3d();
        Point2d pt2D = new Point2d();
        Editor ed = null;
        CoordinateSystem3d ucs = null;

        public RectangleJig(Polyline pline, double rotation) : base(pline)
        {
            this.pline = pline;
            this.rotation = rotation;
            this.plane = new Plane(Point3d.Origin, pline.Normal);
            this.basePt = pline.GetPoint3dAt(0);
            this.pt2D = pline.GetPoint2dAt(0);
            this.ed = Application.DocumentManager.MdiActiveDocument.Editor;
            this.ucs = ed.CurrentUserCoordinateSystem.CoordinateSystem3d;
            Matrix3d worldToPlane = Matrix3d.WorldToPlane(this.plane);
            // ucsRot is the angle of the UCS X axis measured in the polyline's plane around Z, so
            // the rectangle's sides line up with the current UCS even when the UCS is rotated.
            this.ucsRot = Vector3d.XAxis.GetAngleTo(ucs.Xaxis.TransformBy(worldToPlane), Vector3d.ZAxis);
        }
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {

            string kws = "\nSpecify other corner point or [Rotation]: ";
            JigPromptPointOptions jppo = new JigPromptPointOptions(kws, "Rotation");
            jppo.AppendKeywordsToMessage = true;
            jppo.UseBasePoint = true;
            jppo.BasePoint = basePt;
            jppo.UserInputControls = UserInputControls.NoNegativeResponseAccepted;
            PromptPointResult ppr = prompts.AcquirePoint(jppo);
            // On the Rotation keyword, the whole polyline is turned by -rotation about the base
            // point. With rotation 0, as RectangleDraw passes it, the shape does not turn.
            if (ppr.Status == PromptStatus.Keyword)
            {
                pline.TransformBy(Matrix3d.Rotation(-rotation, pline.Normal, basePt));
                return SamplerStatus.OK;
            }
            // Reporting NoChange for an unmoved cursor skips a needless Update and redraw.
            if (ppr.Value.IsEqualTo(dragPt))
                return SamplerStatus.NoChange;
            else
                dragPt = ppr.Value;

            return SamplerStatus.OK;
        }
        protected override bool Update()
        {
            // The drag point is converted into 2D coordinates of the plane through the origin with
            // the polyline's normal, the same plane used for ucsRot. Vertex 0 is never rewritten.
            Rectangle rectangle = new Rectangle(pt2D, dragPt.Convert2d(plane), rotation + ucsRot);

            pline.SetPointAt(1, rectangle.Point1);
            pline.SetPointAt(2, rectangle.Point2);
            pline.SetPointAt(3, rectangle.Point3);

            return true;
        }
    }
}
