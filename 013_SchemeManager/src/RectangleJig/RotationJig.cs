/*
 * Previews an entity rotated about a base point while the user specifies an angle. Sampler keeps
 * the latest angle, and WorldDraw draws the entity under a temporary rotation about the given
 * normal, so the entity itself is not modified by the jig.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;

namespace RectangleJig
{
    public class RotationJig : DrawJig
    {
        private Entity entity;
        private double rotation;
        private Point3d basePoint;
        private Vector3d normal;
        public double Rotation;

        public RotationJig(Entity entity, Point3d basePoint, Vector3d normal)
        {
            this.entity = entity;
            this.basePoint = basePoint;
            this.normal = normal;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            string kws = "\nSpecify rotation angle: ";
            JigPromptAngleOptions jppo = new JigPromptAngleOptions(kws);
            jppo.BasePoint = basePoint;
            jppo.UseBasePoint = true;
            jppo.Cursor = CursorType.RubberBand;
            jppo.UserInputControls = UserInputControls.NoNegativeResponseAccepted;
            PromptDoubleResult pdr = prompts.AcquireAngle(jppo);
            // The exact comparison returns NoChange only when the new angle equals the last one,
            // which avoids redrawing for an unchanged input.
            if (pdr.Value == rotation)
                return SamplerStatus.NoChange;
            else
                rotation = pdr.Value;
            return SamplerStatus.OK;
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            WorldGeometry geom = draw.Geometry;
            if (geom != null)
            {
                // The push and pop pair confines the rotation to this one drawing of the entity;
                // any later geometry is drawn without it.
                geom.PushModelTransform(Matrix3d.Rotation(rotation, normal, basePoint));
                geom.Draw(entity);
                geom.PopModelTransform();
            }
            return true;
        }
    }
}
