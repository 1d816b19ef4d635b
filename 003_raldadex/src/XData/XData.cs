/*
 * Stores three strings on a drawing entity as extended data under a registered application name: a
 * unique id, a model and a length. CheckRegApp must run inside an open transaction before
 * SetXData, so that the application name exists in the RegAppTable. SetXData writes the name
 * followed by the three strings. GetXData reads them back by position into a CableTrace or a
 * CableRoute. The two classes have the same code and differ only in the type that GetXData fills.
 */
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using raldadex.Classes;

namespace raldadex.XData
{
    public static class CableTraces
    {
        /// <summary>
        /// Does nothing if the name is already registered; otherwise it adds a record that the
        /// transaction then owns.
        /// </summary>
        public static void CheckRegApp(string appName, Transaction tr, Database db)
        {
            RegAppTable regTable = tr.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;

            if (!regTable.Has(appName))
            {
                using (RegAppTableRecord ratr = new RegAppTableRecord())
                {
                    ratr.Name = appName;

                    // The table was opened ForRead, so it must be upgraded to write before Add.
                    regTable.UpgradeOpen();
                    regTable.Add(ratr);
                    // Registering the record with the transaction makes it commit or abort
                    // together with the table change.
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
            }
        }

        /// <summary>
        /// The entity must be open for write. The length is stored as text, like the other values.
        /// </summary>
        public static void SetXData(string appName, string uniqueId, string model, string length, Entity ent)
        {
            using (ResultBuffer resBuf = new ResultBuffer())
            {
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName)); //обязательно добавляем как первый элемент
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, uniqueId));
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, model));
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, length));

                // Replaces this application's XData on the entity with the three values.
                ent.XData = resBuf;
            }
        }

        //полученить все значения, возвращает объект типа CableTrace для быстрой передачи данных
        public static CableTrace GetXData(string appName, Entity ent)
        {
            CableTrace trace = new CableTrace();

            // The entity must carry XData of this app; indices 1 to 3 follow its name.
            TypedValue[] tvArr = ent.GetXDataForApplication(appName).AsArray();
            // Index 0 holds the application name. Example: [appName, "A1", "M2", "12.5"] gives
            // UniqueId "A1", Model "M2", Length "12.5"; any items after index 3 are ignored.
            for (int i = 0; i < tvArr.Count(); i++)
            {
                if (i == 1)
                {
                    trace.UniqueId = tvArr[i].Value.ToString();
                }

                if (i == 2)
                {
                    trace.Model = tvArr[i].Value.ToString();
                }

                if (i == 3)
                {
                    trace.Length = tvArr[i].Value.ToString();
                }
            }
            return trace;
        }
    }

    public static class CableRoutes
    {
        /// <summary>
        /// Same registration logic as CableTraces.CheckRegApp.
        /// </summary>
        public static void CheckRegApp(string appName, Transaction tr, Database db)
        {
            RegAppTable regTable = tr.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;

            if (!regTable.Has(appName))
            {
                using (RegAppTableRecord ratr = new RegAppTableRecord())
                {
                    ratr.Name = appName;

                    regTable.UpgradeOpen();
                    regTable.Add(ratr);
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
            }
        }

        public static void SetXData(string appName, string uniqueId, string model, string length, Entity ent)
        {
            using (ResultBuffer resBuf = new ResultBuffer())
            {
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName)); //обязательно добавляем как первый элемент
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, uniqueId));
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, model));
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, length));

                ent.XData = resBuf;
            }
        }

        //полученить все значения, возвращает объект типа CableRoute для быстрой передачи данных
        public static CableRoute GetXData(string appName, Entity ent)
        {
            CableRoute route = new CableRoute();

            // Same positional mapping as CableTraces.GetXData: items 1, 2 and 3 are the id, model
            // and length.
            TypedValue[] tvArr = ent.GetXDataForApplication(appName).AsArray();
            for (int i = 0; i < tvArr.Count(); i++)
            {
                if (i == 1)
                {
                    route.UniqueId = tvArr[i].Value.ToString();
                }

                if (i == 2)
                {
                    route.Model = tvArr[i].Value.ToString();
                }

                if (i == 3)
                {
                    route.Length = tvArr[i].Value.ToString();
                }
            }
            return route;
        }
    }
}
