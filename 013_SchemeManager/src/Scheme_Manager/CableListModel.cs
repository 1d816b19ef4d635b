/*
 * Builds the cable list for the UI from extended data attached to cable labels in the active
 * drawing. getAllXdata reads the report labels and turns each one into a "|"-joined string.
 * SetSourceToCableList splits those strings into CableListItem fields and overrides type and
 * length with values from the type and route labels, which GetXdataDictionary collects. It then
 * marks cables whose endpoints are shared as Yellow and returns them sorted by cable number. Each
 * reader opens its own transaction on the active document.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using Scheme_Manager.CableList;

namespace Scheme_Manager
{
    public static class CableListModel
    {

        /// <summary>
        /// Each string from getAllXdata becomes one item. CableType and CableLength are then
        /// replaced from two dictionaries keyed by label text, which is matched against
        /// CableNumber. The result is a new collection.
        /// </summary>
        public static ObservableCollection<CableListItem> SetSourceToCableList()
        {
            var items = getAllXdata();
            var typeDictionary = GetXdataDictionary("BELDAVIOMarkCablesType");
            var routeDictionary = GetXdataDictionary("BELDAVIORoutes");

            var cableItems = new ObservableCollection<CableListItem>();

            for (int i = 0; i < items.Count; i++)
            {
                var val = items.ElementAt(i).Split('|');
                // Splitting on '|' separates the three joined xdata values and any '|' they
                // contain themselves. The split needs at least 11 fields, or the second RemoveAt
                // throws ArgumentOutOfRangeException.
                var indexToRemove1 = 4;
                var indexToRemove2 = 9;

                var tempList = new List<string>(val);
                tempList.RemoveAt(indexToRemove1);
                // The first removal has already shifted later fields down by one, so this drops
                // what was field 10 of the split string. For example, fields 0..14 lose original
                // fields 4 and 10, which leaves 13.
                tempList.RemoveAt(indexToRemove2);
                val = tempList.ToArray();
                tempList.Clear();


                CableListItem item = new CableListItem();
                // Positions 0 to 12 map to properties. Extra fields are ignored, and missing ones
                // leave their properties unset.
                for (int j = 0; j < val.Count(); j++)
                {
                    if (j == 0)
                        item.CableNumber = val[j];
                    if (j == 1)
                        item.SysnameOut = val[j];
                    if (j == 2)
                        item.ConnectorOut = val[j];
                    if (j == 3)
                        item.PortOut = val[j];
                    if (j == 4)
                        item.LocationOut = val[j];
                    if (j == 5)
                        item.ModelOut = val[j];
                    if (j == 6)
                        item.SysnameIn = val[j];
                    if (j == 7)
                        item.ConnectorIn = val[j];
                    if (j == 8)
                        item.PortIn = val[j];
                    if (j == 9)
                        item.LocationIn = val[j];
                    if (j == 10)
                        item.ModelIn = val[j];
                    if (j == 11)
                        item.CableType = val[j];
                    if (j == 12)
                        item.CableLength = val[j];
                }
                // A value from a type or route label wins over the parsed field. When the cable
                // number has no such label, the lookup throws and the empty catch keeps the parsed
                // value.
                try
                {
                    item.CableType = typeDictionary[item.CableNumber];
                }
                catch (System.Exception) { }

                try
                {
                    item.CableLength = routeDictionary[item.CableNumber];
                }
                catch (System.Exception) { }

                cableItems.Add(item);
            }

            // Yellow
            var dict = new Dictionary<string, int>();
            var duplicates = new List<string>();

            // Counts how often each "sysname port connector" key appears across both ends of every
            // cable. Two cables leaving "SW1 3 A" give that key a count of 2.
            foreach (var item in cableItems)
            {
                var out_key = $"{item.SysnameOut} {item.PortOut} {item.ConnectorOut}";
                var in_key = $"{item.SysnameIn} {item.PortIn} {item.ConnectorIn}";
                if (out_key != "")
                {
                    if (dict.ContainsKey(out_key))
                    {
                        dict[out_key] += 1;
                    }
                    else
                    {
                        dict.Add(out_key, 1);
                    }
                }
                if (in_key != "")
                {
                    if (dict.ContainsKey(in_key))
                    {
                        dict[in_key] += 1;
                    }
                    else
                    {
                        dict.Add(in_key, 1);
                    }
                }
            }

            foreach (var kvp in dict)
            {
                if (kvp.Value > 1)
                {
                    duplicates.Add(kvp.Key);
                }
            }

            // The loop above added every key, so these lookups always find one. A cable turns
            // yellow if either end shares its key with any other end, including the cable's own
            // other end.
            foreach (var item in cableItems)
            {
                var out_key = $"{item.SysnameOut} {item.PortOut} {item.ConnectorOut}";
                var in_key = $"{item.SysnameIn} {item.PortIn} {item.ConnectorIn}";
                if (dict[out_key] > 1 || dict[in_key] > 1)
                {
                    item.CableColor = "Yellow";
                }
            }

            // OrderBy compares the strings with the default culture comparer, not numerically, so
            // "10" sorts before "2".
            ObservableCollection<CableListItem> orderedItems = new ObservableCollection<CableListItem>(cableItems.OrderBy(x => x.CableNumber));

            return orderedItems;
        }

        /// <summary>
        /// Maps each label's text to the second value of its xdata for appName, and the first label
        /// with a given text wins. The registered application is added if missing, and Commit is
        /// what keeps that new record.
        /// </summary>
        private static Dictionary<string,string> GetXdataDictionary(string appName)
        {
            var dict = new Dictionary<string, string>();

            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            var rawData = CableLinesMethods.GetAllCableLabels(appName);

            using (Transaction tr =
                                doc.TransactionManager.StartTransaction())
            {
                // Open the RegisteredApplications table.
                RegAppTable rat;
                rat = tr.GetObject(db.RegAppTableId,
                                   OpenMode.ForRead) as RegAppTable;

                // Check if the Registered Application exists.
                if (!rat.Has(appName))
                {
                    using (RegAppTableRecord ratr =
                           new RegAppTableRecord())
                    {
                        ratr.Name = appName;

                        rat.UpgradeOpen();
                        rat.Add(ratr);
                        tr.AddNewlyCreatedDBObject(ratr, true);
                    }
                }
                // Open the Block table for read
                BlockTable acBlkTbl;
                acBlkTbl = tr.GetObject(db.BlockTableId,
                                        OpenMode.ForRead) as BlockTable;

                // Open the Block table record Model space for read
                BlockTableRecord acBlkTblRec;
                acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForRead) as BlockTableRecord;  // read-only to get entities to scroll


                foreach (var id in rawData)
                {
                    // The cast throws InvalidCastException if a returned id is not an MText.
                    var mtext = (MText)tr.GetObject(id, OpenMode.ForRead);
                    // xdata
                    var xdata = mtext.GetXDataForApplication(appName);

                    if (!dict.ContainsKey(mtext.Contents))
                    {
                        // In the buffer returned by GetXDataForApplication, index 0 holds the
                        // application name, so index 1 is the first stored value.
                        dict.Add(mtext.Contents, xdata.AsArray()[1].Value.ToString());
                    }
                }
                // Commit the transaction
                tr.Commit();
            }
            return dict;
        }


        /// <summary>
        /// Joins xdata values 1, 2 and 3 of each report label as "v1|v2|v3". Value 1 becomes the
        /// cable number field that SetSourceToCableList reads. Only the first label for each value
        /// 1 is kept, and labels with no xdata or fewer than four values add nothing.
        /// </summary>
        public static List<string> getAllXdata()
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            HostApplicationServices hs = HostApplicationServices.Current;

            List<string> retOut = new List<string>();
            List<string> retVal = new List<string>();

            retVal.Clear();
            string appName = "BELDAVIOMarkCablesReport";

            var rawData = CableLinesMethods.GetAllCableLabels(appName);

            var outputDupChecker = new List<string>();

            // Start a transaction
            using (Transaction tr =
                            doc.TransactionManager.StartTransaction())
            {
                // Open the Block table for read
                BlockTable acBlkTbl;
                acBlkTbl = tr.GetObject(db.BlockTableId,
                                        OpenMode.ForRead) as BlockTable;

                // Open the Block table record Model space for read
                BlockTableRecord acBlkTblRec;
                acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForRead) as BlockTableRecord;  // read-only to get entities to scroll


                foreach (var id in rawData)
                {

                    var ent = (ZwSoft.ZwCAD.DatabaseServices.Entity)tr.GetObject(id, OpenMode.ForRead);
                    // xdata
                    var xdata = ent.GetXDataForApplication(appName);

                    if (xdata != null)
                    {
                        string output = "";
                        bool skip = false;
                        for (int i = 0; i < xdata.AsArray().Length; i++)
                        {
                            if (i == 1)
                            {
                                // A repeated value 1 abandons the whole label. The value is
                                // recorded before the label's length is known, so a later complete
                                // label with the same value is still skipped.
                                if (outputDupChecker.Contains((string)xdata.AsArray()[1].Value))
                                {
                                    skip = true;
                                    break;
                                }
                                else
                                {
                                    outputDupChecker.Add((string)xdata.AsArray()[1].Value);
                                    output = output + (string)xdata.AsArray()[1].Value + "|";
                                }
                            }
                            if (i == 2)
                            {
                                if (skip)
                                    break;
                                else
                                    output = output + (string)xdata.AsArray()[2].Value + "|";
                            }
                            if (i == 3)
                            {
                                if (skip)
                                    break;
                                else
                                    output += (string)xdata.AsArray()[3].Value;
                                // The string is added only on reaching index 3, so values after
                                // index 3 are ignored.
                                retOut.Add(output);
                                output = "";
                            }
                        }
                    }
                }
                outputDupChecker.Clear();
            }

            return retOut;
        }
    }
}
