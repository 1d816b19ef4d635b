/*
 * Makes sure the active drawing has a fixed set of named layers, creating only those that are
 * missing. AddLayers builds the list of names, then for each name locks the document, opens a
 * transaction, checks the layer table and adds a new layer record when the name is absent. Each
 * name gets its own lock and transaction, so layers added earlier stay committed if a later one
 * fails. Running it again on the same drawing adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;


namespace BELDAVIO
{
    public static class AutoCADLayers
    {
        public static void AddLayers()
        {
            // The order of names sets only the order in which missing layers are created.
            List<string> lyrs = new List<string>();

            lyrs.Add("Device_Sysname");
            lyrs.Add("Device_Manuf");
            lyrs.Add("Device_Model");
            lyrs.Add("Device_Comment");
            lyrs.Add("Device_Border");

            lyrs.Add("VideoA");
            lyrs.Add("VideoD");
            lyrs.Add("AudioA");
            lyrs.Add("AudioD");
            lyrs.Add("LAN");
            lyrs.Add("CTRL");
            lyrs.Add("PWR");
            lyrs.Add("Sync");
            lyrs.Add("VideoA_Note");
            lyrs.Add("VideoD_Note");
            lyrs.Add("AudioA_Note");
            lyrs.Add("AudioD_Note");
            lyrs.Add("LAN_Note");
            lyrs.Add("CTRL_Note");
            lyrs.Add("PWR_Note");
            lyrs.Add("Sync_Note");
            lyrs.Add("VideoA_Conn");
            lyrs.Add("VideoD_Conn");
            lyrs.Add("AudioA_Conn");
            lyrs.Add("AudioD_Conn");
            lyrs.Add("LAN_Conn");
            lyrs.Add("CTRL_Conn");
            lyrs.Add("PWR_Conn");
            lyrs.Add("Sync_Conn");
            lyrs.Add("Comment");

            lyrs.Add("Fibre");
            lyrs.Add("Fibre_Note");
            lyrs.Add("Fibre_Conn");

            lyrs.Add("Data");
            lyrs.Add("Data_Note");
            lyrs.Add("Data_Conn");

            lyrs.Add("PoE");
            lyrs.Add("PoE_Note");
            lyrs.Add("PoE_Conn");

            lyrs.Add("RF");
            lyrs.Add("RF_Note");
            lyrs.Add("RF_Conn");

            lyrs.Add("Hybrid");
            lyrs.Add("Hybrid_Note");
            lyrs.Add("Hybrid_Conn");

            lyrs.Add("Intercom");
            lyrs.Add("Intercom_Note");
            lyrs.Add("Intercom_Conn");

            lyrs.Add("RackBorder");
            lyrs.Add("RackUnits");
            lyrs.Add("RackName");
            lyrs.Add("RackLines");
            lyrs.Add("RackProperties");
            lyrs.Add("RackDeviceBorder");
            lyrs.Add("RackDeviceSysname");
            lyrs.Add("RackDeviceProperties");

            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // With no open drawing the method returns without changing anything.
            if (doc == null) return;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            int i = 0;
            while (i < lyrs.Count())
            {
                // A fresh lock and transaction are taken for every name and released before the
                // next one.
                using (doc.LockDocument())
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyrTbl;
                        acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                        // Layers that already exist are left untouched, so their current settings
                        // are kept.
                        if (acLyrTbl.Has(lyrs.ElementAt(i)) != true)
                        {
                            LayerTableRecord acLyrTblRec = new LayerTableRecord();

                            // Only the name is set, so new layers get the record's default
                            // properties.
                            acLyrTblRec.Name = lyrs.ElementAt(i);

                            // The table was opened for reading and is switched to write mode only
                            // when a layer is actually added.
                            acLyrTbl.UpgradeOpen();
                            ObjectId acObjId = acLyrTbl.Add(acLyrTblRec);
                            acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                            // Commit happens only on the add path; when the name exists the
                            // transaction is disposed with nothing written.
                            acTrans.Commit();
                        }
                    }
                }

                i += 1;
            }
        }
    }
}
