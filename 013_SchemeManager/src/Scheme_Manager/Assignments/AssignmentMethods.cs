using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using Assignment = raldadex.Classes.Assignment;
using Scheme_Manager.CableList;

namespace Scheme_Manager.Assignments
{
    /// <summary>
    /// The equipment assignments that EquipmentAssignment writes as XData on drawing entities: the
    /// application name, then a family, description and quantity for each assignment.
    /// </summary>
    public static class AssignmentMethods
    {
        /// <summary>
        /// Every assignment of every model-space entity, in drawing order.
        /// </summary>
        public static ObservableCollection<Assignment> GetAssignments(string appName)
        {
            var assignments = new ObservableCollection<Assignment>();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                foreach (ObjectId id in ms)
                {
                    ResultBuffer rb = tr.GetObject(id, OpenMode.ForRead).GetXDataForApplication(appName);
                    if (rb == null) continue;
                    TypedValue[] data = rb.AsArray();
                    for (int k = 1; k + 2 < data.Length; k += 3)
                    {
                        assignments.Add(new Assignment { Family = data[k].Value.ToString(), Description = data[k + 1].Value.ToString(), Quantity = data[k + 2].Value.ToString(), ID = id });
                    }
                }
                tr.Commit();
            }
            return assignments;
        }

        /// <summary>
        /// Removes this assignment (its first equal family, description and quantity) from its
        /// entity; the entity's other assignments stay.
        /// </summary>
        public static void DeleteAssignment(Assignment assignment, string appName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    Entity ent = (Entity)tr.GetObject(assignment.ID, OpenMode.ForWrite);
                    ResultBuffer old = ent.GetXDataForApplication(appName);
                    if (old != null)
                    {
                        TypedValue[] data = old.AsArray();
                        using (ResultBuffer rb = new ResultBuffer())
                        {
                            rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));
                            bool removed = false;
                            for (int k = 1; k + 2 < data.Length; k += 3)
                            {
                                if (!removed && data[k].Value.ToString() == assignment.Family && data[k + 1].Value.ToString() == assignment.Description && data[k + 2].Value.ToString() == assignment.Quantity)
                                {
                                    removed = true;
                                    continue;
                                }
                                for (int i = k; i < k + 3; i++) rb.Add(data[i]);
                            }
                            ent.XData = rb;
                        }
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Writes the assignment as a text that the user places, on the layer of appName, with the
        /// handle of the assigned entity as its XData; a cancelled placement leaves no text.
        /// </summary>
        public static void AddTextToDrawing(Assignment assignment, string appName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (doc.LockDocument())
            {
                Additional.Layers.CreateLayerIfNotExists(db, appName);
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    using (MText mtext = new MText())
                    {
                        mtext.Location = new Point3d(0, 0, 0);
                        mtext.Contents = $"{assignment.Family}: {assignment.Description} ({assignment.Quantity})";
                        mtext.TextHeight = 1.5;
                        mtext.Layer = appName;
                        ms.AppendEntity(mtext);
                        tr.AddNewlyCreatedDBObject(mtext, true);

                        raldadex.Additional.TextPlacementJig jig = new raldadex.Additional.TextPlacementJig(tr, db, mtext);
                        if (ed.Drag(jig).Status == PromptStatus.Cancel) mtext.Erase();
                        else new XDATA.XDataClass().SetXData(appName, assignment.ID.Handle.ToString(), mtext.ObjectId);
                    }
                    tr.Commit();
                }
                ed.UpdateScreen();
            }
        }

        /// <summary>
        /// Zooms to the assigned entity and selects it.
        /// </summary>
        public static void GoToAssignment(Assignment assignment)
        {
            CableLinesMethods.GoToCableLabel(assignment.ID);
        }
    }
}
