/*
 * Lets the user drag a Table to its insertion point with a live preview. The editor calls Sampler
 * to read the cursor point into the position field, then Update to move the table there. Both
 * ignore moves of 0.0001 units or less, so the preview is not redrawn without a change. GetEntity
 * returns the dragged table after the drag.
 */
using System;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace Scheme_Manager.TableJig
{
    public class TableJig : EntityJig
    {
        private Point3d position;
        private Table tableInner = new Table();

        //Конструктор
        public TableJig(Table tb) : base((Entity)tb) { }

        //Для предпросмотра
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            //Для получения паттерна куда указывает курсор
            JigPromptPointOptions jigPromptPointOptions = new JigPromptPointOptions();

            jigPromptPointOptions.UserInputControls = UserInputControls.Accept3dCoordinates;
            jigPromptPointOptions.Message = "\nInsertion point: ";

            //Получили результат нажатия на реультат
            PromptPointResult promptPointResult = prompts.AcquirePoint(jigPromptPointOptions);

            //Присвоили локальной переменной значение - координата 
            Point3d point = promptPointResult.Value;

            // Returning NoChange for a move below the threshold skips the Update call for that
            // sample.
            if (position.DistanceTo(point) > 0.0001) position = point;
            else return SamplerStatus.NoChange;

            if (promptPointResult.Status == PromptStatus.Cancel) return SamplerStatus.Cancel;

            return SamplerStatus.OK;
        }

        //Включается после семплера - обновление предпросмотра
        protected override bool Update()
        {
            Table tb = Entity as Table;

            //Попытка изменения предпросмотра
            try
            {
                // An exception while setting Position is swallowed and reported as no change, so
                // the drag keeps running.
                if (tb.Position.DistanceTo(position) > 0.0001)
                {
                    tb.Position = position;

                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;

        }

        //Получить объект
        public Entity GetEntity()
        {
            return Entity;
        }
    }
}
