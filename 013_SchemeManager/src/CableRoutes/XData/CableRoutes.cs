/*
 * Stores a cable route's unique id, model and length as extended data on a ZwCAD entity and reads
 * them back into a CableRoute. CheckRegApp has to run first, in the caller's transaction, because
 * extended data can only be attached under an application name that is registered in the drawing's
 * RegAppTable. SetXData writes the values in a fixed order and GetXData reads them back by
 * position, so both methods depend on the same layout.
 */
using Scheme_Manager.Floorplans;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;

namespace CableRoutes.XData
{
    public static class CableRoutes
    {
        /// <summary>
        /// Opens the table for read and upgrades it to write only when the name is missing, so
        /// calling this again for a registered name changes nothing; the caller still has to commit
        /// the transaction.
        /// </summary>
        public static void CheckRegApp(string appName, Transaction tr, Database db)
        {
            RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
            if (!rat.Has(appName))
            {
                using (RegAppTableRecord ratr = new RegAppTableRecord())
                {
                    ratr.Name = appName;
                    rat.UpgradeOpen();
                    rat.Add(ratr);
                    // Hands the new record to the transaction so that it is saved when the
                    // transaction commits.
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
            }
        }

        /// <summary>
        /// The entity must already be open for write. The buffer layout is the app name at index 0,
        /// then uniqueId, model and length at indexes 1 to 3. This replaces any data already stored
        /// under the same app name.
        /// </summary>
        public static void SetXData(string appName, string uniqueId, string model, string length, Entity ent)
        {
            using (ResultBuffer rb = new ResultBuffer())
            {
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, uniqueId));
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, model));
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, length));
                ent.XData = rb;
            }
        }

        public static CableRoute GetXData(string appName, Entity ent)
        {
            var cableRoute = new CableRoute();
            TypedValue[] array = ent.GetXDataForApplication(appName).AsArray();
            // Index 0 holds the app name and is skipped. For example, [app, "R7", "M2", "15"]
            // gives UniqueId "R7", Model "M2" and Length "15". Any trailing entry that is missing
            // leaves that property at its default.
            for (int _ = 0; _ < (from item in array select item).Count(); _++)
            {
                if (_ == 1)
                {
                    cableRoute.UniqueId = array[_].Value.ToString();
                }
                if (_ == 2)
                {
                    cableRoute.Model = array[_].Value.ToString();
                }
                if (_ == 3)
                {
                    cableRoute.Length = array[_].Value.ToString();
                }
            }
            return cableRoute;
        }
    }
}
