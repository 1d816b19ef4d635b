/*
 * Lets the user drag a Table by its insertion point. Sampler reads the cursor and ignores moves of
 * 0.0001 or less. Update copies the stored point to the table's Position, but only when it differs
 * from the current one by more than the same tolerance. Update returns true only when it actually
 * moved the table.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using System;

namespace raldadex.JIG
{
    public class TableJig : EntityJig
    {
        /// <summary>
        /// Starts at the default Point3d (the origin), so a first pick within 0.0001 of the origin
        /// reports NoChange.
        /// </summary>
        Point3d position;
        Table tableInner = new Table();

        public TableJig(Table tb) : base(tb) { }

        //обработка перемещения мышью (перерисовка блока)
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigPromptPointOptions = new JigPromptPointOptions();
            jigPromptPointOptions.UserInputControls = UserInputControls.Accept3dCoordinates
                ;
            jigPromptPointOptions.Message = "\nInsertion point: "; //текст запроса пользователю на ввод координат

            PromptPointResult rst = prompts.AcquirePoint(jigPromptPointOptions);
            Point3d pt = rst.Value;

            // Example: a move of 0.00005 from the last point returns NoChange, and position keeps
            // its old value.
            if (position.DistanceTo(pt) > 0.0001)
                position = pt;
            else
                return SamplerStatus.NoChange;

            // A cancelled prompt is passed to the host as SamplerStatus.Cancel.
            if (rst.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            try
            {
                Table table = this.Entity as Table;

                if (table.Position.DistanceTo(position) > 0.0001)
                {
                    table.Position = position;
                    return true;
                }
            }
            catch (System.Exception) { }
            // Reached when the position is unchanged within tolerance or when setting it throws.
            return false;
        }

        public Entity GetEntity()
        {
            return this.Entity;
        }
    }
}
