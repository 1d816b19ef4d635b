using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;

namespace cysaria
{
    /// <summary>
    /// Writes XData under a registered application name onto one drawing object. Each call uses its
    /// own transaction.
    /// </summary>
    public static class xDataClass
    {
        /// <summary>
        /// Layout written: a 1001 application name, then four 1000 strings in the order sysname,
        /// description, quantity, size. Structural.GetAssignments reads them back at offsets 1 to
        /// 4, so this order must not change.
        /// </summary>
        public static void AttachXDataToSelectionSetObjects(string application, string description, string sysname, string quantity, string size, ObjectId obj)
        {
            Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction tran = acCurDb.TransactionManager.StartTransaction())
            {
                //Opens the application table, for read.
                RegAppTable acRegAppTbl = tran.GetObject(acCurDb.RegAppTableId,
                    OpenMode.ForRead) as RegAppTable;

                //Checks if the application name given is within the RAT.
                if (!acRegAppTbl.Has(application))
                {
                    // The name must exist in the RegAppTable before XData can refer to it with
                    // code 1001.
                    using (RegAppTableRecord acRegAppTblRec = new RegAppTableRecord())
                    {
                        //Names the new record.
                        acRegAppTblRec.Name = application;
                        //Opens the table for writing.
                        acRegAppTbl.UpgradeOpen();
                        //Adds it to the drawing list.
                        acRegAppTbl.Add(acRegAppTblRec);
                        //Registers the new record with the transaction.
                        tran.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                    }
                }

                using (ResultBuffer acRb = new ResultBuffer())
                {
                    //Define the group codes. A 1001 is the code that states the application.
                    acRb.Add(new TypedValue(1001, application));

                    acRb.Add(new TypedValue(1000, sysname));
                    acRb.Add(new TypedValue(1000, description));
                    acRb.Add(new TypedValue(1000, quantity));
                    acRb.Add(new TypedValue(1000, size));

                    //Open the object ID for writing
                    DBObject acEnt = tran.GetObject(obj, OpenMode.ForWrite);
                    // Assigning XData replaces whatever this application already stored on the
                    // object, so only the four values just built remain.
                    acEnt.XData = acRb;
                }
                // Without Commit, disposing the transaction rolls back both the new registration
                // and the XData.
                tran.Commit();
            }
        }

        /// <summary>
        /// Writes a two-string layout: a label, then objectId. The label is "Sysname for GALRIRIO
        /// Structure " plus objectId when sysname is true, otherwise "Text".
        /// </summary>
        public static void AttachXDataToSelectionSetObjects(string application,string objectId, ObjectId obj, bool sysname)
        {
            Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction tran = acCurDb.TransactionManager.StartTransaction())
            {
                //Opens the application table, for read.
                RegAppTable acRegAppTbl = tran.GetObject(acCurDb.RegAppTableId,
                    OpenMode.ForRead) as RegAppTable;

                //Checks if the application name given is within the RAT.
                if (!acRegAppTbl.Has(application))
                {
                    using (RegAppTableRecord acRegAppTblRec = new RegAppTableRecord())
                    {
                        //Names the new record.
                        acRegAppTblRec.Name = application;
                        //Opens the table for writing.
                        acRegAppTbl.UpgradeOpen();
                        //Adds it to the drawing list.
                        acRegAppTbl.Add(acRegAppTblRec);
                        //Registers the new record with the transaction.
                        tran.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                    }
                }

                using (ResultBuffer acRb = new ResultBuffer())
                {
                    //Define the group codes. A 1001 is the code that states the application.
                    acRb.Add(new TypedValue(1001, application));

                    if (sysname)
                    {
                        acRb.Add(new TypedValue(1000, "Sysname for GALRIRIO Structure " + objectId));
                    }
                    else
                    {
                        acRb.Add(new TypedValue(1000, "Text"));
                    }

                    acRb.Add(new TypedValue(1000, objectId));

                    //Open the object ID for writing
                    DBObject acEnt = tran.GetObject(obj, OpenMode.ForWrite);
                    acEnt.XData = acRb;
                }
                tran.Commit();
            }
        }
    }
}
