using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace AdvancedBunch
{
    public class Hops
    {
        /// <summary>
        /// With no active document the command does nothing.
        /// </summary>
        public Hops()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
                return;
// Get the current database
var db = doc.Database;
// Get the current editor
var editor = doc.Editor;
// Ask the user to pick the column (polyline then other polylines cut by the column) 
var columnProp = new PromptEntityOptions("\nSelect polyline to hop over");
columnProp.SetRejectMessage("Only polyline");
// exactMatch rejects classes derived from Polyline.
columnProp.AddAllowedClass(typeof(Polyline), exactMatch: true);
var column = editor.GetEntity(columnProp);
if (column.Status != PromptStatus.OK)
    return;

// Writes need the document locked.
using ( doc.LockDocument() )
    {
                using ( Transaction trans = db.TransactionManager.StartTransaction() )
                {
                    var bt =
  trans.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                    Polyline columnPl = (Polyline)trans.GetObject(column.ObjectId, OpenMode.ForRead);

                    // Ask the user to pick the polyline(s) to hop
                    var selOptions = new PromptSelectionOptions();
                    selOptions.MessageForAdding = "\nSelect polylines to hop";
                    var selResult = doc.Editor.GetSelection(selOptions);

                    if (selResult.Status == PromptStatus.OK)
                    {
                        var selectedObjects = selResult.Value;

                        foreach (SelectedObject obj in selectedObjects)
                        {
                            // Only lightweight polylines are hopped; other entities are skipped.
                            if (obj.ObjectId.ObjectClass.Name == "AcDbPolyline")
                            {
                                var objPolyline = (Polyline)trans.GetObject(obj.ObjectId, OpenMode.ForWrite);
                                Point3dCollection points = new Point3dCollection();
                                // OnBothOperands ignores crossings on segment extensions.
                                objPolyline.IntersectWith(columnPl, Intersect.OnBothOperands, points, IntPtr.Zero, IntPtr.Zero);

                                foreach (Point3d p in points)
                                {
                                    // Read after earlier insertions, so indices are current.
                                    // The crossing lies on the segment that starts at the
                                    // parameter's whole part: 2.3 and 2.7 both go in at 3.
                                    int idx = (int)Math.Floor(objPolyline.GetParameterAtPoint(p)) + 1;
                                    Point2d p2d = new Point2d(p[0], p[1]);
                                    // Bulge 0.05 is tan(angle/4), an arc of about 11.4 degrees;
                                    // start and end widths are 1.
                                    objPolyline.AddVertexAt(idx, p2d, 0.05, 1, 1);
                                }
                            }
                        }
                    }
                   // Without Commit the transaction aborts and no vertex is kept.
                   trans.Commit();
                }
            }
        }
    }
}
