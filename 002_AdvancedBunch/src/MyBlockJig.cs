using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace AdvancedBunch
{
    /// <summary>
    /// Drags a reference of a block under the cursor until the user picks its insertion point.
    /// The dragged reference is only shown, never added to the drawing; the caller inserts the
    /// block at the returned point.
    /// </summary>
    public class MyBlockJig : EntityJig
    {
        Point3d _position;

        public MyBlockJig() : base(new BlockReference(Point3d.Origin, ObjectId.Null))
        {
        }

        public PromptResult DragMe(ObjectId blockId, out Point3d position)
        {
            ((BlockReference)Entity).BlockTableRecord = blockId;
            PromptResult result = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(this);
            position = _position;
            return result;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions options = new JigPromptPointOptions("\nSpecify insertion point");
            options.UserInputControls = UserInputControls.Accept3dCoordinates;
            PromptPointResult result = prompts.AcquirePoint(options);
            if (result.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;
            if (result.Value == _position)
                return SamplerStatus.NoChange;
            _position = result.Value;
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            ((BlockReference)Entity).Position = _position;
            return true;
        }
    }
}
