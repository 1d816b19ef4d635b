using ACSM = ZwSoft.ZwCAD.ApplicationServices;
using ZwRuntime = ZwSoft.ZwCAD.Runtime;
using ZwDb = ZwSoft.ZwCAD.DatabaseServices;
using ZwEd = ZwSoft.ZwCAD.EditorInput;
using ZwGe = ZwSoft.ZwCAD.Geometry;

namespace CreatePanel
{
    /// <summary>
    /// This repeatedly asks the user to pick a nested TERMNAME or PATCHNAME attribute and lets them
    /// drag it to a new place. It stops when a pick is cancelled or fails.
    /// </summary>
    class MoveSysname
    {
        public MoveSysname()
        {
            ACSM.Document acDoc = ACSM.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null)
                return;
            ZwDb.Database acCurDb = acDoc.Database;
            ZwEd.Editor acDocEd = acDoc.Editor;

            while (true)
            {
                acDoc.Window.Focus();
                var nso = new ZwEd.PromptNestedEntityOptions("\nSelect Panel's Sysname");

                var nsr = acDocEd.GetNestedEntity(nso);

                if (nsr.Status != ZwEd.PromptStatus.OK)
                    break;

                ZwDb.ObjectId idAtt = nsr.ObjectId;

                using (acDoc.LockDocument())
                using (ZwDb.Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {


                    ZwGe.Matrix3d mt = new ZwGe.Matrix3d();
                    // Transforming by the identity leaves the entity unmoved. The open for write
                    // is what the jig needs.
                    mt = ZwGe.Matrix3d.Identity;

                    var addEnt = (ZwDb.Entity)acTrans.GetObject(idAtt, ZwDb.OpenMode.ForRead);

                    if (addEnt is ZwDb.AttributeReference)
                    {
                        ZwDb.AttributeReference ZwDbObj = (ZwDb.AttributeReference)acTrans.GetObject(idAtt, ZwDb.OpenMode.ForRead);

                        if (ZwDbObj.Tag.Equals("TERMNAME") || ZwDbObj.Tag.Equals("PATCHNAME"))
                        {

                            ZwDb.Entity en = (ZwDb.Entity)acTrans.GetObject(idAtt, ZwDb.OpenMode.ForWrite);
                            en.TransformBy(mt);

                            DisplacementJig jig = new DisplacementJig(en, nsr.PickedPoint);
                            ZwEd.PromptResult pRes = acDocEd.Drag(jig);
                            if (pRes.Status != ZwEd.PromptStatus.OK)
                            {
                                acTrans.Abort();
                                continue;
                            }
                        }
                    }

                    // The transaction is committed after Drag. A drag whose result is not OK
                    // aborts the transaction above, so its moves are undone.
                    acTrans.Commit();

                }
            }
        }
    }

    /// <summary>
    /// This jig moves an entity by the change between successive sampled points, rather than to an
    /// absolute location.
    /// </summary>
    public class DisplacementJig : ZwEd.EntityJig
    {
        // Note the points entered for the jig
        private ZwGe.Point3d _pos = new ZwGe.Point3d();
        private ZwGe.Point3d _loc = new ZwGe.Point3d();

        // Constructor
        public DisplacementJig(ZwDb.Entity ent, ZwGe.Point3d basePt) : base(ent)
        {
            // Starting from the picked point keeps the first displacement relative to where the
            // user clicked.
            _loc = basePt;
        }

        // This function is called to update the position of the entity

        protected override bool Update()
        {
            // Work out the displacement we've undergone this iteration
            var disp = _pos - _loc;

            // Update our last point with the new location
            _loc = _pos;

            // Create a displacement matrix using the vector
            ZwGe.Matrix3d mtx = ZwGe.Matrix3d.Displacement(disp);

            // And move the entity accordingly
            Entity.TransformBy(mtx);

            return true;
        }

        // In our sampler, we request the point

        protected override ZwEd.SamplerStatus Sampler(ZwEd.JigPrompts prompts)
        {
            // We request the new point, but don't use keywords

            ZwEd.JigPromptPointOptions opts = new ZwEd.JigPromptPointOptions("\nMove");
            // _pos starts at the origin, so the rubber band is anchored there until the first
            // sample.
            opts.BasePoint = _pos;
            opts.UserInputControls = ZwEd.UserInputControls.NoDwgLimitsChecking;

            // Get the point value

            ZwEd.PromptPointResult res = prompts.AcquirePoint(opts);

            // Check if it's unchanged...

            if (_pos == res.Value)
                return ZwEd.SamplerStatus.NoChange;

            _pos = res.Value;

            return ZwEd.SamplerStatus.OK;
        }
    }
}
