/*
 * Lets the user drag a block reference to a new insertion point, optionally holding its Z at a
 * fixed height. On each cursor move the host calls Sampler, which stores the picked point in
 * _ActualPoint. When Sampler reports a change, the host then calls Update, which writes that point
 * (or its X and Y with _Z) to the block's Position. After the drag, SelectedPoint gives the last
 * point the user picked, and GetEntity gives the moved block.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using System;

namespace raldadex.JIG
{
    class JigBlockMove : EntityJig
    {
        /// <summary>
        /// Starts as the block's own position, then holds the last position written to the block.
        /// </summary>
        private Point3d _CenterPt;
        private Point3d _ActualPoint;
        /// <summary>
        /// When true, Update ignores the picked Z and uses _Z instead.
        /// </summary>
        private readonly bool _LockZ;
        private readonly double _Z;

        /// <summary>
        /// Выбранная точка в JIG
        /// </summary>
        public Point3d SelectedPoint
        {
            // This is the raw picked point, so with Z locked its Z can differ from the block's
            // final Position.
            get { return _ActualPoint; }
        }

        public JigBlockMove(BlockReference BlockRef, bool LockZ, double Z) : base(BlockRef)
        {
            _CenterPt = BlockRef.Position;
            _LockZ = LockZ;
            _Z = Z;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigPromptPointOptions = new JigPromptPointOptions();
            // Accept3dCoordinates lets typed X,Y,Z input through; the other two flags reject zero
            // and negative responses.
            jigPromptPointOptions.UserInputControls = UserInputControls.Accept3dCoordinates
                | UserInputControls.NoZeroResponseAccepted
                | UserInputControls.NoNegativeResponseAccepted
                ;
            jigPromptPointOptions.Message = "\nEnter insert point: ";

            PromptPointResult resultPoint = prompts.AcquirePoint(jigPromptPointOptions);

            // Returning NoChange for an identical point lets the host skip Update and the redraw.
            if (_ActualPoint == resultPoint.Value)
            {
                return SamplerStatus.NoChange;
            }
            else
            {
                _ActualPoint = resultPoint.Value;
                return SamplerStatus.OK;
            }
        }

        protected override bool Update()
        {
            if (_LockZ)
            {
                // Example: picked (10, 20, 5) with _Z = 0 moves the block to (10, 20, 0).
                _CenterPt = new Point3d(_ActualPoint.X, _ActualPoint.Y, _Z);  //Центр блока в 3d                        
            }
            else
            {
                _CenterPt = _ActualPoint;  //Центр блока в 3d                        
            }

            // The cast relies on the jig's entity being the BlockReference given to the
            // constructor; returning false tells the host the update failed.
            try
            {
                ((BlockReference)Entity).Position = _CenterPt;  //Обновляем положение вставленного блока
            }
            catch (Exception) { return false; }
            return true;
        }

        public Entity GetEntity()
        {
            return this.Entity;
        }
    }
}
