/*
 * Checks the floor-plan symbol blocks of a set of DWG files against the blocks of the active
 * drawing. GetAllFpSymbols first collects SYSNAME and MODEL pairs from the active drawing's model
 * space, then reads each listed file as a side database through GetAllSymbolsFromExternalFile, and
 * finally gives every symbol a State from the SQLite model lookup and a Sysname match with the
 * drawing. GetAttributeFromBlock reads attributes from both kinds of database. SymbolViewModel
 * wraps the result in a bindable collection that is replaced as a whole on each update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using System.Data.SQLite;
using BELDAVIO.Additional;
using static BELDAVIO.Properties.Resources;
using System.IO;

namespace BELDAVIO.BELDAVIO.Floorplans
{
    public static class Floorplans
    {
        /// <summary>
        /// Symbols keep the order of files and, within a file, model-space order; an empty file
        /// list still scans the active drawing and returns an empty collection. Requires an active
        /// document.
        /// </summary>
        public static ObservableCollection<Symbol> GetAllFpSymbols(List<string> files)
        {
            Document AcDoc = Application.DocumentManager.MdiActiveDocument;
            Database AcDb = AcDoc.Database;

            ObservableCollection<Symbol> symbols = new ObservableCollection<Symbol>();
            List<DrawingDevice> list_drw_devices = new List<DrawingDevice>();

            using (Transaction AcTr = AcDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = AcTr.GetObject(AcDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord mSPblkRec = AcTr.GetObject(
                        (acBlkTbl)[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                foreach (ObjectId objid in mSPblkRec)
                {
                    // Blocks lacking SYSNAME or MODEL enter the list with empty strings; blocks
                    // whose attributes cannot be read are skipped.
                    if (objid.ObjectClass.Name == "AcDbBlockReference")
                    {
                        try
                        {
                            DrawingDevice br = new DrawingDevice();
                            br.Sysname = Floorplans.GetAttributeFromBlock(AcDb, objid, "SYSNAME");
                            br.Model = Floorplans.GetAttributeFromBlock(AcDb, objid, "MODEL");

                            list_drw_devices.Add(br);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }

                // Side files are read while the active drawing's transaction is still open; each
                // uses its own database and transactions.
                foreach (string file in files)
                {
                    List<Symbol> list_symbols = GetAllSymbolsFromExternalFile(file);
                    foreach (Symbol sym in list_symbols)
                    {
                        symbols.Add(sym);
                    }
                }


                AcTr.Commit();
            }

            foreach (Symbol sym in symbols)
            {
                // FULL MODEL is split at its first space into manufacturer and model: M X 100
                // gives M and X 100, and an empty attribute gives two empty strings.
                string manufacturer = sym.Model.Split(' ').ElementAt(0);
                List<string> sub_models = sym.Model.Split(' ').ToList().GetRange(1, sym.Model.Split(' ').Length - 1);
                string model = String.Join(" ", sub_models);
                // Single quotes are doubled so each value stays inside its SQL string literal.
                string modelSqlString = string.Format("SELECT COUNT(1) FROM Full_Table WHERE Manufacturer = '{0}' AND Model='{1}'", manufacturer.Replace("'", "''"), model.Replace("'", "''"));
                string result2 = SQLite.GetInfoSQLite(manufacturer, modelSqlString);
                // A count of 0 or an empty result gives Not In Database and skips the Sysname
                // comparison.
                if (result2 == "0" || result2 == "")
                {
                    sym.State = "Not In Database";
                }

                else
                {
                    // As in the Excel check, the last block with the same Sysname decides between
                    // OK and Different Model, and a symbol whose Sysname matches no block keeps a
                    // null State; an empty Sysname matches any drawing block lacking a SYSNAME
                    // attribute.
                    foreach (DrawingDevice drw_device in list_drw_devices)
                    {
                        if (sym.Sysname == drw_device.Sysname)
                        {
                            sym.State = "OK";
                        }

                        if (sym.Sysname == drw_device.Sysname && sym.Model != drw_device.Model)
                        {
                            sym.State = "Different Model";
                        }
                    }
                }
            }


            return symbols;
        }
        /// <summary>
        /// Opens a DWG as a side database without loading it into the editor. Returns only block
        /// references whose name starts with "GALRIRIOSymbols".
        /// </summary>
        public static List<Symbol> GetAllSymbolsFromExternalFile(string file)
        {
            List<Symbol> symbols = new List<Symbol>();

            // Arguments false and true build no default drawing and tie the database to no
            // document, so ReadDwgFile can fill it; it is disposed when the method returns.
            using (Database dbc = new Database(false, true))
            {
                try
                {
                    // Opens the file with FileShare.ReadWrite sharing and an empty password.
                    dbc.ReadDwgFile(file, System.IO.FileShare.ReadWrite, false, "");

                    using (Transaction Tr = dbc.TransactionManager.StartTransaction())
                    {
                        BlockTable acBlkTbl = Tr.GetObject(dbc.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord mSPblkRec = Tr.GetObject(
                                (acBlkTbl)[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                        foreach (ObjectId objid in mSPblkRec)
                        {
                            if (objid.ObjectClass.Name == "AcDbBlockReference")
                            {
                                // For a block that is not dynamic, DynamicBlockTableRecord is its
                                // own definition, so the first test also covers plain blocks.
                                BlockReference br = (BlockReference)Tr.GetObject(objid, OpenMode.ForRead);
                                // Dynamic blocks can have an anonymous Name, so both the dynamic
                                // definition name and Name are checked for the prefix.
                                if ((((BlockTableRecord)Tr.GetObject(br.DynamicBlockTableRecord, OpenMode.ForRead)).Name.StartsWith("GALRIRIOSymbols") || br.Name.StartsWith("GALRIRIOSymbols")))
                                {
                                    Symbol sym = new Symbol();
                                    // This ObjectId belongs to dbc, which is disposed on return,
                                    // not to the active drawing.
                                    sym.ObjectId = objid;
                                    sym.DWGName = br.Name;
                                    // The model comes from the FULL MODEL attribute, not MODEL;
                                    // State is left null here and set later by GetAllFpSymbols.
                                    sym.Model = Floorplans.GetAttributeFromBlock(dbc, objid, "FULL MODEL");
                                    sym.Location = Floorplans.GetAttributeFromBlock(dbc, objid, "LOCATION");
                                    sym.Note = Floorplans.GetAttributeFromBlock(dbc, objid, "NOTE");
                                    sym.Sysname = Floorplans.GetAttributeFromBlock(dbc, objid, "SYSNAME");
                                    sym.Scale = Floorplans.GetAttributeFromBlock(dbc, objid, "SCALE");
                                    sym.File = file;

                                    symbols.Add(sym);
                                }
                            }
                        }

                        Tr.Commit();
                    }

                    
                }

                catch(Exception)
                {
                    // Any failure while reading, not only a missing file, shows this message;
                    // symbols collected before the failure are still returned.
                    System.Windows.MessageBox.Show(String.Format("File {0} was not found", file));
                }
            }

            return symbols;
        }
        /// <summary>
        /// Looks up one attribute value by exact Tag in its own transaction, returning an empty
        /// string when the block has no such attribute; called on both the active and the side
        /// databases.
        /// </summary>
        public static string GetAttributeFromBlock(Database db, ObjectId objId, string tag)
        {
            string source = "";
            using (Transaction Tr = db.TransactionManager.StartTransaction())
            {
                BlockReference br = (BlockReference)Tr.GetObject(objId, OpenMode.ForRead);
                ZwSoft.ZwCAD.DatabaseServices.AttributeCollection attCol = br.AttributeCollection;
                foreach (ObjectId arId in attCol)
                {
                    AttributeReference ar = (AttributeReference)Tr.GetObject(arId, OpenMode.ForRead);
                    if (ar.Tag == tag)
                    {
                        source = ar.TextString;
                        break;
                    }
                }
                Tr.Commit();
            }
            return source;
        }

        /// <summary>
        /// Bindable list of checked floor-plan symbols; building it needs the file list and an
        /// active drawing.
        /// </summary>
        public class SymbolViewModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public void OnPropertyChanged([CallerMemberName] string prop = "")
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }

            private ObservableCollection<Symbol> smSymbolItems = new ObservableCollection<Symbol>();

            public ObservableCollection<Symbol> SmSymbolItems
            {
                get
                {
                    return smSymbolItems;
                }

                // Replacing the collection raises PropertyChanged for SmSymbolItems so bindings
                // see the new instance.
                set
                {
                    smSymbolItems = value;
                    OnPropertyChanged("SmSymbolItems");
                }
            }

            public SymbolViewModel(List<string> files)
            {
                SmSymbolItems = Floorplans.GetAllFpSymbols(files);
            }

            /// <summary>
            /// Rebuilds from the files and the current drawing, replacing the collection instead of
            /// editing it.
            /// </summary>
            public void SymbolUpdate(List<string> files)
            {
                SmSymbolItems = Floorplans.GetAllFpSymbols(files);
            }
        }
    }
}
