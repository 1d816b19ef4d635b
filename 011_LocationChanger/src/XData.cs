/*
 * Attaches one ASCII string as extended data to an entity, first registering the application name
 * in the RegAppTable when the drawing does not have it, all in one committed transaction.
 */
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;

namespace LocationChanger
{
    public static class XData
    {
        public static void SetXData(string appName, string data, ObjectId obj)
        {

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Document doc = Application.DocumentManager.MdiActiveDocument;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                RegAppTable rat = tr.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                if (!rat.Has(appName))
                {
                    using (RegAppTableRecord ratr = new RegAppTableRecord())
                    {
                        ratr.Name = appName;
                        // The table is opened for read and upgraded only when a new record has to
                        // be added.
                        rat.UpgradeOpen();
                        rat.Add(ratr);
                        tr.AddNewlyCreatedDBObject(ratr, true);
                    }
                }

                Entity ent = tr.GetObject(obj, OpenMode.ForWrite) as Entity;

                using (ResultBuffer rb = new ResultBuffer())
                {
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, data));
                    // Assigning XData under this app name replaces any value stored earlier under
                    // the same name on the entity.
                    ent.XData = rb;
                }

                tr.Commit();
            }
        }
    }
}
