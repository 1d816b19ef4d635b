/*
 * Attaches a cable trace's unique id, model and length to a ZwCAD entity as extended data, and
 * rebuilds a CableTrace from that data. The caller registers the application name with CheckRegApp
 * inside an open transaction, then calls SetXData on an entity opened for write. GetXData expects
 * the same positional layout that SetXData writes: the app name first, then three strings.
 */
using Scheme_Manager.Floorplans;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;

namespace CableTraces.XData
{
    public static class CableTraces
    {
        /// <summary>
        /// Adds the name to the RegAppTable only when it is absent, upgrading the table to write
        /// just for that case. Nothing is saved until the caller's transaction commits.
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
                    // Without this call the new record would not be tracked by the transaction and
                    // would not be stored on commit.
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
            }
        }

        /// <summary>
        /// The four values go in at indexes 0 to 3: app name, uniqueId, model, length. Assigning
        /// XData replaces the entity's earlier values for this app name.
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

        public static CableTrace GetXData(string appName, Entity ent)
        {
            var cableTrace = new CableTrace();
            TypedValue[] array = ent.GetXDataForApplication(appName).AsArray();
            // Each element is matched by its index: 1 is the id, 2 the model and 3 the length,
            // while index 0, the app name, is ignored. A buffer with only [app, "T1"] fills
            // UniqueId alone.
            for (int _ = 0; _ < (from item in array select item).Count(); _++)
            {
                if (_ == 1)
                {
                    cableTrace.UniqueId = array[_].Value.ToString();
                }
                if (_ == 2)
                {
                    cableTrace.Model = array[_].Value.ToString();
                }
                if (_ == 3)
                {
                    cableTrace.Length = array[_].Value.ToString();
                }
            }
            return cableTrace;
        }
    }
}
