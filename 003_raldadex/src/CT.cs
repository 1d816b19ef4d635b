/*
 * Builds a closed outline around a cable route picked in the ZWCAD drawing, with the constructor
 * running the whole command. It prompts for a polyline, maps a picked outline back to its centre
 * line, and inside one locked transaction replaces any earlier outline with a new one. The outline
 * is made by offsetting the centre line by half the item width to each side. The two offsets are
 * then joined with end segments into the first offset, and the helper entities are erased. The
 * centre line then gets xdata linking it to the outline's handle, the item model and its rounded
 * length, which later runs use to find and erase the old outline.
 */
using System;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using raldadex.XData;
using raldadex.Classes;
using ZwSoft.ZwCAD.EditorInput;
using raldadex.XML;
using raldadex.layers;
using ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using System.Windows;

namespace raldadex
{
    class CT
    {
        /// <summary>
        /// Used both as the layer name and as the registered xdata application name.
        /// </summary>
        private static string _appName = "GALRIRIOCableRoutes";
        ZwSoft.ZwCAD.ApplicationServices.Document doc;
        ZwSoft.ZwCAD.DatabaseServices.Database db;
        ZwSoft.ZwCAD.EditorInput.Editor ed;

        public CT(XMLItem xmlItem)
        {
            doc = Application.DocumentManager.MdiActiveDocument;

            // Without an active document, the constructor leaves db and ed unset and does nothing.
            if (doc == null) return;

            db = doc.Database;
            ed = doc.Editor;

            // Create galririo - cable routes layer if it doesn't exists
            Layers.CreateLayerIfNotExists(doc, db, _appName);

            var p = new PromptEntityOptions("\nSelect polyline");
            p.SetRejectMessage("\nOnly polylines");
            p.AddAllowedClass(typeof(Polyline), true);            

            PromptEntityResult res = ed.GetEntity(p);

            // EXIT IF PRESSED ESC OR ENTER
            if (res.Status != PromptStatus.OK)
            {
                return;
            }

            // If the user picked an existing outline rather than its centre line, this swaps in
            // the centre line so the route is rebuilt from it.
            ObjectId plId = CheckTheRoutePolyline(res.ObjectId);

            // START TRANSACTION
            using (DocumentLock acLckDoc = doc.LockDocument())
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    //block table record ms
                    BlockTable bt = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord ms = acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    //Polyline ncad sel object
                    Polyline pl = (Polyline)acTrans.GetObject(plId, OpenMode.ForWrite);

                    //Check if selected polyline is routed polyline
                    if (pl.GetXDataForApplication(_appName) != null)
                    {
                        CableRoute cr = CableRoutes.GetXData(_appName, pl);
                        ErasePolylineByHandle(cr, acTrans, db, ed);
                    }

                    // Width is halved so the two offsets lie on either side of the centre line; a
                    // width of 200 gives offsets at +100 and -100, which are 200 apart.
                    ObjectId offsetPlId = SetOffset(Convert.ToDouble(xmlItem.Width) / 2, pl, ms, acTrans);
                    ObjectId offsetPlId2 = SetOffset(-Convert.ToDouble(xmlItem.Width) / 2, pl, ms, acTrans);

                    Polyline offsetPl1 = (Polyline)acTrans.GetObject(offsetPlId, OpenMode.ForWrite);
                    Polyline offsetPl2 = (Polyline)acTrans.GetObject(offsetPlId2, OpenMode.ForWrite);

                    // Afterwards, offsetPl1 holds the joined outline, and the second offset has
                    // been erased.
                    ConnectPolylines(offsetPl1, offsetPl2, ms, acTrans);

                    offsetPl1.Layer = _appName;

                    CableRoutes.CheckRegApp(_appName, acTrans, db);
                    // The xdata is written on the centre line, not on the outline. The length is
                    // rounded up, so 12.3 is stored as "13".
                    CableRoutes.SetXData(_appName, offsetPl1.ObjectId.Handle.ToString(), xmlItem.Model,
                        Math.Ceiling(pl.Length).ToString(), pl);

                    acTrans.Commit();
                }
            }
        }       

        /// <summary>
        /// Looks up every stored cable route and turns each UniqueId, a hexadecimal handle string,
        /// into an ObjectId. If that id matches the picked entity, the route's own ObjectId is
        /// returned instead. With several matches the last one wins; with none, the picked id comes
        /// back unchanged. Each UniqueId must be valid hexadecimal for Convert.ToInt64.
        /// </summary>
        private ObjectId CheckTheRoutePolyline(ObjectId plId)
        {
            ObjectId modifiedPlId = plId;

            var cableRoutes = CableRoutesMethods.GetCableRoutes();
            foreach (var cr in cableRoutes)
            {

                // WORKS FOR NCAD ONLY! XData.Handle isn't saved
                long num = Convert.ToInt64(cr.UniqueId, 16);
                Handle handle = new Handle(num);
                ObjectId tempPlId = db.GetObjectId(false, handle, 0);

                if (tempPlId == plId)
                {
                    modifiedPlId = cr.ObjectId;
                }
            }

            return modifiedPlId;
        }

        /// <summary>
        /// Resolves the outline handle stored in the route's xdata the same way as
        /// CheckTheRoutePolyline, then erases that polyline. Any failure, such as a handle whose
        /// object is gone or is not a polyline, is written to the command line instead of stopping
        /// the command, so a new outline is still built.
        /// </summary>
        private void ErasePolylineByHandle(CableRoute cr, Transaction tr, Database db, ZwSoft.ZwCAD.EditorInput.Editor ed)
        {
            try
            {
                // WORKS FOR NCAD ONLY! XData.Handle isn't saved
                long num = Convert.ToInt64(cr.UniqueId, 16);
                Handle handle = new Handle(num);
                ObjectId plId = db.GetObjectId(false, handle, 0);

                Polyline pl = (Polyline)tr.GetObject(plId, OpenMode.ForRead);

                // ERASE PROCESS
                pl.UpgradeOpen();
                pl.Erase(true);
            }
            catch (Exception e)
            {
                ed.WriteMessage("\n" + e);
            }
        }

        /// <summary>
        /// Joins pl2 and two connector segments, start to start and end to end, into pl1, which
        /// closes the outline. The connectors must be in the database before JoinEntities runs. The
        /// three helper entities are erased whether or not the join succeeded, so after a failure
        /// pl1 stays a lone offset.
        /// </summary>
        private void ConnectPolylines(Polyline pl1, Polyline pl2, BlockTableRecord ms, Transaction tr)
        {
            ObjectId p1p2PlId = CreatePolyline(pl1.StartPoint, pl2.StartPoint, ms, tr);
            ObjectId p3p4PlId = CreatePolyline(pl1.EndPoint, pl2.EndPoint, ms, tr);

            Polyline p1p2 = (Polyline)tr.GetObject(p1p2PlId, OpenMode.ForRead);
            Polyline p3p4 = (Polyline)tr.GetObject(p3p4PlId, OpenMode.ForRead);

            Entity[] ents = new Entity[] { pl2, p1p2, p3p4 };

            try
            {
                pl1.JoinEntities(ents);
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
                // only if both points on the same place
            }          

            ErasePolyline(pl2.ObjectId, ms, tr);
            ErasePolyline(p1p2.ObjectId, ms, tr);
            ErasePolyline(p3p4.ObjectId, ms, tr);
        }

        /// <summary>
        /// Makes a straight two-vertex polyline with zero widths and zero bulge, dropping the Z of
        /// both points. The id is read inside the using block, after the entity has been added to
        /// model space and the transaction.
        /// </summary>
        private ObjectId CreatePolyline(Point3d p1, Point3d p2, BlockTableRecord ms, Transaction tr)
        {

            ObjectId plId = new ObjectId();
            using (Polyline newPline = new Polyline())
            {
                newPline.AddVertexAt(0, new Point2d(p1.X, p1.Y), 0, 0, 0);
                newPline.AddVertexAt(1, new Point2d(p2.X, p2.Y), 0, 0, 0);

                // Add the new object to the block table record and the transaction
                ms.AppendEntity(newPline);
                tr.AddNewlyCreatedDBObject(newPline, true);

                // Save the new objects
                plId = newPline.ObjectId;
            }

            return plId;

        }

        /// <summary>
        /// Opens the polyline for read and upgrades it to write before erasing.
        /// </summary>
        private void ErasePolyline(ObjectId plId, BlockTableRecord ms, Transaction tr)
        {
            Polyline pl = (Polyline)tr.GetObject(plId, OpenMode.ForRead);

            // ERASE PROCESS
            pl.UpgradeOpen();
            pl.Erase(true);
        }


        /// <summary>
        /// Appends every curve that GetOffsetCurves returns, each with its xdata cleared, but
        /// returns only the first curve's id. An empty result makes the indexing throw.
        /// </summary>
        private ObjectId SetOffset(double value, Polyline pl, BlockTableRecord ms, Transaction tr)
        {
            DBObjectCollection offsetCurves = pl.GetOffsetCurves(value);
            foreach (Entity obj in offsetCurves)
            {
                // ADD OFFSETED CURVE TO DOCUMENT DATABASE

                ClearXData(obj);

                ms.AppendEntity(obj);
                tr.AddNewlyCreatedDBObject(obj, true);
            }

            return offsetCurves[0].ObjectId;
        }

        //Remove GALRIRIO Xdata from CAD polyline
        private void ClearXData(Entity ent)
        {
            ResultBuffer resBuff = ent.XData;
            if (resBuff != null)
            {
                // Each 1001 group names an xdata application. Setting the entity's xdata to that
                // name alone removes that application's data. The loop reads the buffer taken
                // before the first change, so every application present is cleared in turn, and
                // the offset copies stop carrying the centre line's route data.
                ResultBufferEnumerator resEn = resBuff.GetEnumerator();
                while (resEn.MoveNext())
                {
                    TypedValue val = resEn.Current;
                    if (val.TypeCode == 1001) ent.XData = new ResultBuffer(new TypedValue[] { val });
                }
            }
        }

        /// <summary>
        /// Opens model space for read in a transaction that is committed without changes.
        /// </summary>
        public void Mockup()
        {
            // Get the access to current document
            ZwSoft.ZwCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null) return;

            // GET DATABASE
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // START TRANSACTION
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                // OPEN BLOCK TABLE
                BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId,
                    OpenMode.ForRead) as BlockTable;

                // READ MODEL, PAPER
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                OpenMode.ForRead) as BlockTableRecord;

                acTrans.Commit();
            }
        }

    }
}
