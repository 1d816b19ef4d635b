using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
namespace BELDAVIO
{
    /// <summary>
    /// Drags an entity by moving it incrementally from the last sampled point. The first step
    /// starts at basePt.
    /// </summary>
    public class DisplacementJig : EntityJig
    {
        Point3d _pos;
        Point3d _loc;
        public DisplacementJig(Entity ent, Point3d basePt) : base(ent)
        {
            _loc = basePt;
        }

        //Called to update entity
        protected override bool Update()
        {
            // Determine the displacement vector and store new position
            // using our cloned entity.
            Vector3d displacement = _pos - _loc;
            // Store the point just reached so the next Update moves only by the new delta, not
            // from the original base.
            _loc = _pos;

            //Use Matrix3d.Displacement to move the entity by our displacement
            Matrix3d m = Matrix3d.Displacement(displacement);
            Entity.TransformBy(m);

            return true;
        }

        //Called to perform actual sampling of user input
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            //our prompt
            JigPromptPointOptions prOpts = new JigPromptPointOptions("\nMove");
            prOpts.BasePoint = _pos;
            // Make sure there is no keyword or validation option of None
            // since that will cause BP version to fail.
            prOpts.UserInputControls = UserInputControls.NoZeroResponseAccepted;

            //call prompt with our settings, store the result.
            PromptPointResult pr = prompts.AcquirePoint(prOpts);
            // An unchanged point returns NoChange, so Update is not called and the entity is not
            // moved twice.
            if (_pos == pr.Value)
            {
                return SamplerStatus.NoChange;
            }
            else
            {
                _pos = pr.Value;
                return SamplerStatus.OK;
            }
        }
    }

}
