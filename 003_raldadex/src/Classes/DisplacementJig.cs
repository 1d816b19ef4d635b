/*
 * Drags an entity after the cursor, moving it by each step between successive sampled points.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;

namespace raldadex.Classes;

public class DisplacementJig : EntityJig
{
    Point3d _pos, _loc;

    public DisplacementJig(Entity ent,
      Point3d basePt)
      : base(ent)
    {
        _loc = basePt;
    }

    protected override bool Update()
    {
        // Moves only by the change since the last update: with _loc at (10,0,0) and the cursor at
        // (12,3,0), the entity shifts by (2,3,0) and _loc becomes (12,3,0).
        Vector3d vec = _pos - _loc;
        _loc = _pos;
        Matrix3d disp = Matrix3d.Displacement(vec);
        Entity.TransformBy(disp);
        return true;
    }

    protected override SamplerStatus Sampler(JigPrompts prompts)
    {
        JigPromptPointOptions jigOpts =
          new JigPromptPointOptions("\nMove");
        jigOpts.BasePoint = _pos;
        jigOpts.UserInputControls = UserInputControls.NoZeroResponseAccepted;

        // Get the point and return the sampler status

        PromptPointResult ppr = prompts.AcquirePoint(jigOpts);
        // Returning NoChange for an unchanged point skips the update and redraw when the cursor
        // has not moved.
        if (_pos == ppr.Value)
            return SamplerStatus.NoChange;
        else
        {
            _pos = ppr.Value;
            return SamplerStatus.OK;
        }
    }

}
