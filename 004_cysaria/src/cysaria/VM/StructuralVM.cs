/*
 * Reads the CysaRiaGroups extended data from every entity in model space of the active drawing and
 * turns each four-string group into one StructuralGroup row. The constructor and UpdateStructural
 * both rebuild the list through the static GetAssignments, and assigning the new collection raises
 * PropertyChanged so bound views reload. Reading happens under a document lock and inside a
 * transaction. The layout expected is the one xDataClass writes: an application-name entry
 * followed by sysname, description, quantity and size.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;

namespace cysaria.VM
{
    public class Structural : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public ObservableCollection<StructuralGroup> StructuralItems
        {
            get { return structuralItems; }
            set
            {
                structuralItems = value;
                OnPropertyChanged("StructuralItems");
            }
        }
        private ObservableCollection<StructuralGroup> structuralItems = new ObservableCollection<StructuralGroup>();

        public Structural()
        {
            // An active drawing must be open when this is constructed, since GetAssignments reads
            // MdiActiveDocument.
            StructuralItems = GetAssignments("CysaRiaGroups");
        }

        public void UpdateStructural()
        {
            StructuralItems = GetAssignments("CysaRiaGroups");
        }

        public static ObservableCollection<StructuralGroup> GetAssignments(string appName)
        {
            // This function fills in all groups in the ObservableCollection.


            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            ObservableCollection<StructuralGroup> StructuralItems = new ObservableCollection<StructuralGroup>();


            // Lock the document to prevent changes during the operation.
            using (doc.LockDocument())
            {
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    // Open the Block table record for read
                    BlockTable acBlkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    // Get all of the entities with the XData associated.
                    foreach (ObjectId block in acBlkTblRec)
                    {
                        // Get an object pointer.
                        Entity acEnt = tr.GetObject(block, OpenMode.ForRead) as Entity;
                        // Null for entities that carry no data under appName, so those entities
                        // are skipped.
                        ResultBuffer rb = acEnt.GetXDataForApplication(appName);

                        // Check if the XData is not empty.
                        if (rb != null)
                        {
                            TypedValue[] tvs = rb.AsArray();
                            // Entry 0 holds the application name, so groups start at index 1. Five
                            // entries, as xDataClass writes, give 5 / 4 = 1 group read from
                            // indices 1 to 4, and nine entries give two groups at 1–4 and 5–8.
                            int numObjectGroups = tvs.Length / 4;
                            int depth = 1;

                            // For each group we must provide the information into an ObservableCollection.
                            for (int i = 0; i < numObjectGroups; i++)
                            {
                                StructuralGroup structuralGroup = new StructuralGroup();
                                structuralGroup.Sysname = tvs[depth].Value.ToString();
                                structuralGroup.Description = tvs[depth + 1].Value.ToString();
                                structuralGroup.Quantity = tvs[depth + 2].Value.ToString();
                                structuralGroup.Size = tvs[depth + 3].Value.ToString();
                                // Every group taken from the same entity shares that entity's
                                // ObjectId.
                                structuralGroup.ID = block;

                                StructuralItems.Add(structuralGroup);

                                depth = depth + 4;
                            }

                        }
                    }


                    // Nothing is modified here; committing only ends the read transaction.
                    tr.Commit();

                }
            }

            return StructuralItems;
        }

    }

    /// <summary>
    /// One row per group, with every field kept as the string read from the data, Quantity and Size
    /// included.
    /// </summary>
    public class StructuralGroup
    {
        public string Sysname { get; set; }
        public string Description { get; set; }
        public string Quantity { get; set; }
        public string Size { get; set; }
        public ObjectId ID { get; set; }
    }
}
