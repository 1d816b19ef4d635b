/*
 * Makes sure a layer with the given name exists in the drawing. It locks the document and, in one
 * transaction, adds the layer only if the layer table has no entry by that name. An existing layer
 * is left unchanged.
 */
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace raldadex.layers
{
    public static class Layers
    {
        public static void CreateLayerIfNotExists(Document doc, Database db, string layerName)
        {
            using (DocumentLock loc = doc.LockDocument()) //блокировка документа
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                    if (!acLyrTbl.Has(layerName)) //создаем слой если его не существует
                    {
                        using (LayerTableRecord acLyrTblRec = new LayerTableRecord())
                        {
                            acLyrTblRec.Name = layerName;

                            // The table was opened ForRead, so it must be upgraded to write before
                            // Add.
                            acLyrTbl.UpgradeOpen();
                            acLyrTbl.Add(acLyrTblRec);
                            acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                        }
                    }
                    // Without Commit, disposing the transaction would abort it and discard the new
                    // layer.
                    acTrans.Commit();
                }
            }
        }
    }
}
