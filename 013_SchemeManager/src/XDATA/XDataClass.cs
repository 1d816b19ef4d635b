/*
 * Writes one or two strings as extended data on an entity of the active drawing. Each call runs in
 * its own transaction: it registers the app name if it is absent, opens the entity for write,
 * replaces that app's XData and commits. Unlike the static cable helpers, the caller passes only
 * an ObjectId and does not manage the transaction. Both overloads write under the app name, so
 * whichever call runs last decides what is stored.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace XDATA
{
    public class XDataClass
    {
        /// <summary>
        /// The layout is the app name at index 0 and data at index 1. A later call with the same
        /// app name replaces the values written earlier, including those from the two-string
        /// overload.
        /// </summary>
        public void SetXData(string appName, string data, ObjectId obj)
        {
            ZwSoft.ZwCAD.DatabaseServices.Database db = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                if (!rat.Has(appName))
                {
                    using (RegAppTableRecord ratr = new RegAppTableRecord())
                    {
                        ratr.Name = appName;
                        rat.UpgradeOpen();
                        rat.Add(ratr);
                        tr.AddNewlyCreatedDBObject(ratr, true);
                    }
                }
                // If obj is not an Entity, the cast throws before Commit, so disposing the
                // transaction rolls back the new app registration as well.
                Entity ent = (Entity)tr.GetObject(obj, OpenMode.ForWrite);
                using (ResultBuffer rb = new ResultBuffer())
                {
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, data));
                    ent.XData = rb;
                }
                tr.Commit();
            }

        }

        /// <summary>
        /// Stores data1 at index 1 and data2 at index 2 after the app name, so a reader must take
        /// them by those positions.
        /// </summary>
        public void SetXData(string appName, string data1, string data2, ObjectId obj)
        {
            ZwSoft.ZwCAD.DatabaseServices.Database db = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                if (!rat.Has(appName))
                {
                    using (RegAppTableRecord ratr = new RegAppTableRecord())
                    {
                        ratr.Name = appName;
                        rat.UpgradeOpen();
                        rat.Add(ratr);
                        tr.AddNewlyCreatedDBObject(ratr, true);
                    }
                }
                Entity ent = (Entity)tr.GetObject(obj, OpenMode.ForWrite);
                using (ResultBuffer rb = new ResultBuffer())
                {
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, data1));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, data2));
                    ent.XData = rb;
                }
                // A single commit saves the app registration and the new XData together.
                tr.Commit();
            }

        }
    }
}
