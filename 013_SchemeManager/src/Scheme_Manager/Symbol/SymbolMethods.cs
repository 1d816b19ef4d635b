/*
 * Compares schematic equipment with symbol blocks found in a set of DWG files. GetAllFpSymbols
 * loads each file into its own side database through GetAllSymbolsFromExternalFile, which collects
 * blocks whose definition or name starts with GALRIRIOSymbols and reads their attributes through
 * GetAttributeFromBlock. GetSymbols then matches each named equipment item to the first symbol
 * with the same Sysname and marks a model mismatch with the Status "Red".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using EquipmentItems = raldadex.Classes.EquipmentItems;
using System.Windows;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace Scheme_Manager.Symbol
{
    public static class SymbolMethods
    {
        public static ObservableCollection<SmSymbol> GetSymbols(List<EquipmentItems> equipmentList, List<string> files)
        {
            ObservableCollection<SmSymbol> symbols = new ObservableCollection<SmSymbol>();
            // All files are read once before the loop, and the matching below only searches this
            // in-memory list.
            List<Symbol> allSymbols = GetAllFpSymbols(files);
            foreach (EquipmentItems equipmentItem in equipmentList)
            {
                if (!string.IsNullOrEmpty(equipmentItem.Sysname))
                {
                    SmSymbol symb = new SmSymbol();
                    symb.SchematicSysname = equipmentItem.Sysname;
                    // Joining with a space lets this match the floorplan FULL MODEL text; for
                    // example, manufacturer "X" and model "Y" give "X Y".
                    symb.SchematicFullModel = equipmentItem.Manufacturer + " " + equipmentItem.Model;
                    symb.SchematicLocation = equipmentItem.Location;
                    try
                    {
                        // Takes the first match across all files, in file order. When nothing
                        // matches, First throws and the catch below blanks the floorplan fields.
                        Symbol i = allSymbols.Where(x => x.Sysname == symb.SchematicSysname).First();
                        symb.FloorplanSysname = i.Sysname;
                        symb.FloorplanFullModel = i.Model;
                        symb.FloorplanLocation = i.Location;
                        symb.FloorplanFile = i.File;
                        // The comparison is exact and case-sensitive, and an empty floorplan model
                        // does not count as a mismatch; for example, "X Y" against "X Z" gives
                        // Red, while "X Y" against "" gives an empty status.
                        if (symb.SchematicFullModel != symb.FloorplanFullModel && symb.FloorplanFullModel != "")
                        {
                            symb.Status = "Red";
                        }
                        else
                        {
                            symb.Status = "";
                        }
                    }
                    catch (Exception)
                    {
                        symb.FloorplanSysname = "";
                        symb.FloorplanFullModel = "";
                        symb.FloorplanLocation = "";
                        symb.FloorplanFile = "";
                        symb.Status = "";
                    }
                    symbols.Add(symb);
                }
            }
            return symbols;
        }

        public static List<Symbol> GetAllFpSymbols(List<string> files)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            List<Symbol> symbols = new List<Symbol>();
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                var bTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                var btr_modelspace = acTrans.GetObject(bTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                foreach (var file in files)
                {
                    // Each file is read on its own, so a file that fails to load adds no symbols
                    // while the others still load.
                    List<Symbol> symbolsFromExternalFile = GetAllSymbolsFromExternalFile(file);
                    foreach (Symbol symbol in symbolsFromExternalFile)
                    {
                        symbols.Add(symbol);
                    }
                }
                acTrans.Commit();
            }
            return symbols;
        }

        public static List<Symbol> GetAllSymbolsFromExternalFile(string file)
        {
            List<Symbol> symbols = new List<Symbol>();
            //добавление данных из DWG-файлов проекта
            using (Database extDb = new Database(false, true))
            {
                try
                {
                    // Any exception while reading or scanning shows a message box naming the file
                    // and returns the symbols collected so far.
                    extDb.ReadDwgFile(file, System.IO.FileShare.ReadWrite, false, "");
                    using (Transaction acTrans = extDb.TransactionManager.StartTransaction())
                    {
                        var bTbl = acTrans.GetObject(extDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                        var btr_modelspace = acTrans.GetObject(bTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                        foreach (ObjectId objectId in btr_modelspace)
                        {
                            if (objectId.ObjectClass.Name == "AcDbBlockReference")
                            {
                                BlockReference blkRef = (BlockReference)acTrans.GetObject(objectId, OpenMode.ForRead);
                                // Case-sensitive prefix test on the dynamic definition's name and
                                // on Name, which can be anonymous for a dynamic block.
                                if (((BlockTableRecord)acTrans.GetObject(blkRef.DynamicBlockTableRecord, OpenMode.ForRead)).Name.StartsWith("GALRIRIOSymbols") || blkRef.Name.StartsWith("GALRIRIOSymbols"))
                                {
                                    Symbol symbol = new Symbol();
                                    // This id belongs to the side database opened here, not to the
                                    // active drawing.
                                    symbol.ObjectId = objectId;
                                    symbol.DWGName = blkRef.Name;
                                    // Each attribute read opens its own nested transaction on the
                                    // same database, and a tag that is not present gives an empty
                                    // string.
                                    symbol.Model = GetAttributeFromBlock(extDb, objectId, "FULL MODEL");
                                    symbol.Location = GetAttributeFromBlock(extDb, objectId, "LOCATION");
                                    symbol.Note = GetAttributeFromBlock(extDb, objectId, "NOTE");
                                    symbol.Sysname = GetAttributeFromBlock(extDb, objectId, "SYSNAME");
                                    symbol.Scale = GetAttributeFromBlock(extDb, objectId, "SCALE");
                                    symbol.File = file;
                                    symbols.Add(symbol);
                                }
                            }
                        }
                        acTrans.Commit();
                    }
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show(String.Format("File {0} was not found", file));
                }
            };
            return symbols;
        }

        public static string GetAttributeFromBlock(Database db, ObjectId objId, string tag)
        {
            // This value is returned unchanged when no attribute has the tag.
            string attributeString = "";
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                BlockReference acBlkRef = (BlockReference)acTrans.GetObject(objId, OpenMode.ForRead);
                AttributeCollection attCol = acBlkRef.AttributeCollection;
                foreach (ObjectId objectId in attCol)
                {
                    AttributeReference acAttRef = (AttributeReference)acTrans.GetObject(objectId, OpenMode.ForRead);
                    // The tag must match exactly, including case, and the first matching attribute
                    // wins.
                    if (acAttRef.Tag == tag)
                    {
                        attributeString = acAttRef.TextString;
                        break;
                    }
                }
                acTrans.Commit();
            }
            return attributeString;
        }

    }
}
