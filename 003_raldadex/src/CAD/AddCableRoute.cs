/*
 * Lets the user pick one polyline in the active drawing, moves it onto a dedicated layer and
 * attaches extended data holding its handle, the given title and its length rounded up. All the
 * work runs in the constructor, so creating an instance performs the whole command at once.
 */
using raldadex.layers;
using raldadex.XData;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using Document = ZwSoft.ZwCAD.ApplicationServices.Document;

namespace raldadex.CAD
{
    class AddCableRoute
    {
        Document doc;
        Database db;
        Editor ed;



        /// <summary>
        /// The same name serves as the layer name and as the application name under which the
        /// extended data is written.
        /// </summary>
        static string _appName = "GALRIRIORoutesTitle";
        public AddCableRoute(string title)
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            // With no active document the constructor stops early and leaves the fields null.
            if (doc is null) return;
            db = doc.Database;
            ed = doc.Editor;

            Layers.CreateLayerIfNotExists(doc, db, _appName);

            var selectOptions = new PromptEntityOptions("\nSelect polyline");
            selectOptions.SetRejectMessage("\nOnly polylines");
            selectOptions.AddAllowedClass(typeof(Polyline), true);
            var resultSelect = ed.GetEntity(selectOptions);
            // Any status other than OK, such as a cancel at the prompt, ends the command before
            // anything in the drawing changes.
            if (resultSelect.Status != PromptStatus.OK) return;

            using (doc.LockDocument())
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // Open the Block table record Model space for write
                    BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    var poly = acTrans.GetObject(resultSelect.ObjectId, OpenMode.ForWrite) as Polyline;
                    poly.Layer = _appName;

                    CableRoutes.CheckRegApp(_appName, acTrans, db);
                    // CheckRegApp runs first with the same application name that SetXData then
                    // writes under. The length is rounded up to a whole number, so a length of
                    // 12.3 is stored as "13".
                    CableRoutes.SetXData(_appName, poly.ObjectId.Handle.ToString(), title, Math.Ceiling(poly.Length).ToString(), poly);

                    acTrans.Commit();
                }
            }

            // Passing an empty array clears the implied selection, so the picked polyline does not
            // stay selected after the command.
            ed.SetImpliedSelection(new List<ObjectId>().ToArray());
        }
    }
}
