/*
 * Ensures a drawing database has a layer of the given name, adding a new record in one transaction
 * when the layer table lacks it.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace AdvancedBunch
{
    public static class Layers
    {
        public static void CreateLayerIfNotExists(Database acCurDb, string layerName)
        {
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                LayerTable lt = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                var layerExists = lt.Has(layerName);
                if (!layerExists)
                {
                    using (LayerTableRecord ltr = new LayerTableRecord())
                    {
                        ltr.Name = layerName;
                        // The table was opened for reading, so it is switched to write only when a
                        // record must be added.
                        lt.UpgradeOpen();
                        lt.Add(ltr);
                        tr.AddNewlyCreatedDBObject(ltr, true);
                    }
                }
                tr.Commit();
            }
        }
    }
}
