using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace raldadex.Additional
{
    /// <summary>
    /// Drags a text that the caller has already added to the drawing in its transaction, and leaves
    /// it at the picked point. The caller erases it when the drag is cancelled.
    /// </summary>
    public class TextPlacementJig : EntityJig
    {
        Point3d _position;

        public TextPlacementJig(Transaction tr, Database db, MText text) : base(text)
        {
            _position = text.Location;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions options = new JigPromptPointOptions("\nSpecify text position");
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
            ((MText)Entity).Location = _position;
            return true;
        }
    }
}
