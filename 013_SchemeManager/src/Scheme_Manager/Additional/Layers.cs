using ZwSoft.ZwCAD.DatabaseServices;

namespace Scheme_Manager.Additional
{
    public static class Layers
    {
        /// <summary>
        /// Adds the layer to the drawing when it has none of that name; an existing layer is left
        /// as it is.
        /// </summary>
        public static void CreateLayerIfNotExists(Database acCurDb, string layerName)
        {
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                LayerTable lt = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (!lt.Has(layerName))
                {
                    using (LayerTableRecord ltr = new LayerTableRecord())
                    {
                        ltr.Name = layerName;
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
