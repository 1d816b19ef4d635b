/*
 * Adds a note as MText to the model space of the active drawing, then runs a placement jig so the
 * user can drag it into place. Layer creation, the transaction and the screen refresh all run
 * under one document lock. The notes layer is created first if it is missing. SelectEntity has an
 * empty body.
 */
using System.Windows.Controls;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using Scheme_Manager.Symbol;

namespace Scheme_Manager.Notes
{
    public static class NoteMethods
    {
        /// <summary>
        /// Places a 1.5-high MText on layer GALRIRIONotesText at the origin, then lets the user drag
        /// it into position.
        /// </summary>
        public static void AddNoteToDrawing(string text)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (DocumentLock acLckDoc = doc.LockDocument())
            {
                Additional.Layers.CreateLayerIfNotExists(db, "GALRIRIONotesText");
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    var bTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var btr_modelspace = (BlockTableRecord)bTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite);

                    using (var mtext = new MText())
                    {
                        mtext.Location = new Point3d(0, 0, 0);
                        mtext.Contents = text;
                        mtext.TextHeight = 1.5;
                        mtext.Layer = "GALRIRIONotesText";
                        // The text is appended and registered with the transaction before the jig
                        // runs, so the jig moves an entity that is already in the database.
                        btr_modelspace.AppendEntity(mtext);
                        acTrans.AddNewlyCreatedDBObject(mtext, true);

                        raldadex.Additional.TextPlacementJig jig = new raldadex.Additional.TextPlacementJig(acTrans, db, mtext);
                        PromptResult dragRes = ed.Drag(jig);
                        // Only Cancel erases the text, and any other status keeps it where the jig
                        // left it.
                        if (dragRes.Status == PromptStatus.Cancel) mtext.Erase();
                    }

                    // The commit runs in both cases, so a cancelled note is committed as added and
                    // then erased.
                    acTrans.Commit();
                }
                ed.UpdateScreen();
            }
        }

        public static void SelectEntity(DataGrid dg)
        {
        }

    }
}
