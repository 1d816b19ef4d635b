/*
 * Stores short string records as AutoCAD extended data on entities and reads them back. Both
 * attach overloads first make sure their application name is registered in the drawing's RegApp
 * table. They then replace that application's data on the entity with the new values, all in one
 * committed transaction. The longer overload writes a number with in and out values under the name
 * that getAllXdata later reads from model-space MText, turning each record into a "number|in|out"
 * string. removeXdata expects an entity that is already open for write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace AdvancedBunch
{
    public class xDataClass
    {
        /// <summary>
        /// Writes four groups in this order: the application name, then number, dataIN and dataOUT
        /// as strings. getAllXdata relies on these positions. Throws if obj is not an Entity.
        /// </summary>
        public void AttachXDataToSelectionSetObjects(string number, string dataIN, string dataOUT, ObjectId obj)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            // Create and write a new registered application
            // if it does not exist in the current database
            
                string raName = "BELDAVIOMarkCablesReport";
                string numXd = number;
                string inXd = dataIN;
                string outXd = dataOUT;

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {

                    RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead, false);
                    // The name must be registered before xdata that refers to it is assigned, so
                    // this check runs first. The table is upgraded to write only when a new record
                    // is actually added.
                    if (!rat.Has(raName))
                    {
                        using (RegAppTableRecord ratr = new RegAppTableRecord())
                        {
                            ratr.Name = raName;
                            rat.UpgradeOpen();
                            rat.Add(ratr);
                            // Registering the new record with the transaction makes it part of the
                            // commit.
                            tr.AddNewlyCreatedDBObject(ratr, true);
                        }
                    }

                    // define the Xdata to be added to the object
                    using (ResultBuffer rb = new ResultBuffer())
                    {
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, raName));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, numXd));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, inXd));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, outXd));


                        // Set the Xdata for this object
                        Entity entx = (Entity)tr.GetObject(obj, OpenMode.ForWrite, false);
                        // Assigning replaces whatever the entity held under this application name;
                        // data under other application names is kept.
                        entx.XData = rb;
                    }
                tr.Commit();
                }
            }
        /// <summary>
        /// Same steps as the overload above, but under a different application name and with the
        /// number as the only string group.
        /// </summary>
        public void AttachXDataToSelectionSetObjects(string number, ObjectId obj)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            // Create and write a new registered application
            // if it does not exist in the current database

            string raName = "BELDAVIOAdvancedCabling";
            string numXd = number;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {

                RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead, false);
                if (!rat.Has(raName))
                {
                    using (RegAppTableRecord ratr = new RegAppTableRecord())
                    {
                        ratr.Name = raName;
                        rat.UpgradeOpen();
                        rat.Add(ratr);
                        tr.AddNewlyCreatedDBObject(ratr, true);
                    }
                }

                using (ResultBuffer rb = new ResultBuffer())
                {
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, raName));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, numXd));

                    Entity entx = (Entity)tr.GetObject(obj, OpenMode.ForWrite, false);
                    entx.XData = rb;
                }
            tr.Commit();
            }
        }
        /// <summary>
        /// Sets the entity's XData to a buffer holding just an application name, once for each name
        /// group found. A name with no data after it clears that application's data. The entity
        /// must already be open for write. Throws ArgumentNullException for a null entity.
        /// </summary>
        private void removeXdata(Entity ent)
        {
            if (ent == null)
                throw new ArgumentNullException("dbObj");
            Transaction actTrans = ent.Database.TransactionManager.TopTransaction;
            ResultBuffer rb = ent.XData;
            if (rb != null)
                {
                    foreach (TypedValue tv in rb)
                    {
                        if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                        ent.XData = new ResultBuffer(new TypedValue[] { tv });
                    }
                }
        }
        List<String> AllXData = new List<String>();
        /// <summary>
        /// Collects one "number|in|out" string for each model-space MText that carries report
        /// xdata, in model-space order. A number already seen on an earlier text makes later texts
        /// with that number contribute nothing. Example: texts holding (C01, A, B), (C01, X, Y) and
        /// (C02, A, C) yield "C01|A|B" and "C02|A|C".
        /// </summary>
        private List<String> getAllXdata()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            HostApplicationServices service = HostApplicationServices.Current;
            List<String> names = new List<string>();

            List<String> xdataList = new List<string>();
            xdataList.Clear();
            string raName = "BELDAVIOMarkCablesReport";
            List<string> sysNames = new List<string>();
            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                foreach (ObjectId id in acBlkTblRec)
                {
                    String res = "";
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForRead);
                    if (ent is MText)
                    {
                        ResultBuffer xdata = ent.GetXDataForApplication(raName);
                        if (xdata != null)
                        {
                            string xdataStr = "";
                            bool flag = false;
                            // Index 0 is the application name and is skipped. The other values are
                            // read by position, as written by the four-value overload of
                            // AttachXDataToSelectionSetObjects.
                            for (int i = 0; i < xdata.AsArray().Length; i++)
                            {
                                switch (i)
                                {
                                    case 0:
                                        break;
                                    case 1:
                                        if (!sysNames.Contains((string)xdata.AsArray()[1].Value))
                                        {
                                            sysNames.Add((string)xdata.AsArray()[1].Value);
                                            xdataStr = xdataStr + (string)xdata.AsArray()[1].Value + '|';
                                        }
                                        else 
                                        {
                                            // This break only leaves the switch; the flag makes
                                            // the in and out cases skip, so a duplicate number
                                            // adds nothing.
                                            flag = true;
                                            break;
                                        }
                                        break;
                                    case 2:
                                        if (flag)
                                            break;
                                        xdataStr = xdataStr + (string)xdata.AsArray()[2].Value + '|';
                                        break;
                                    case 3:
                                        if (flag)
                                            break;
                                        xdataStr = xdataStr + (string)xdata.AsArray()[3].Value;
                                        // A string is added only when the fourth group is reached,
                                        // so a buffer with fewer groups adds nothing. Its number
                                        // is still recorded, though, and blocks later texts that
                                        // carry it.
                                        xdataList.Add(xdataStr);
                                        xdataStr = "";
                                        break;

                                }
                            }
                        }
                        res = "";
                    }
                }
                // The transaction is never committed; disposing it aborts, which undoes nothing
                // here because every object was opened for read.
                sysNames.Clear();
            }
            return xdataList;
        }
    }
}
