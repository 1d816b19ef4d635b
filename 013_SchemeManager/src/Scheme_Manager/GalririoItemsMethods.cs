/*
 * Collects equipment rows from the active drawing's model space. GetAllItems walks every block
 * reference inside one transaction and asks StaticGeometry to classify it. It hands recognised
 * devices, patch panels, termination panels and racks to GetItem, which reads the block's
 * attributes into a GalririoItem. Rack rows also explode the block and measure width from its line
 * lengths. The static fields carry the last front-view rack's width into later side-view racks of
 * the same name, so the results depend on the order in which blocks are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;

namespace Scheme_Manager
{
    public static class GalririoItemsMethods
    {

        /// <summary>
        /// Width and name of the most recently measured non-side rack. They are static, so they
        /// persist between GetAllItems calls and nothing resets them.
        /// </summary>
        static private int _width = 0;
        static private string _rackname = "";

        public static List<GalririoItem> GetAllItems()
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            var items = new List<GalririoItem>(); //list of galririo items to return

            // Start a transaction
            using (Transaction tr =
                db.TransactionManager.StartTransaction())
            {
                // Open the Block table for read
                BlockTable acBlkTbl;
                acBlkTbl = tr.GetObject(db.BlockTableId,
                                        OpenMode.ForRead) as BlockTable;

                // Open the Block table record Model space for read
                BlockTableRecord acBlkTblRec;
                acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForRead) as BlockTableRecord;  // read-only to get entities to scroll


                // check every object in model space
                foreach (ObjectId objId in acBlkTblRec)
                {
                    // Compares the runtime class name, so only block references are opened and
                    // other entities are skipped.
                    if (objId.ObjectClass.Name == "AcDbBlockReference")
                    {
                        BlockReference br =
                                          (BlockReference)tr.GetObject(objId,
                                                                OpenMode.ForRead
                                                             );
                        var val = StaticGeometry.CheckTypeOfBlockReference(br);

                        // Classification codes other than the four below produce no item.
                        if (val != "")
                        {
                            if (val == "Device")
                            {
                                GalririoItem galririoDevice = GetItem(tr, br, "Device");
                                items.Add(galririoDevice);
                            }
                            else if (val == "PP")
                            {
                                GalririoItem galririoPP = GetItem(tr, br, "Patch Panel");
                                items.Add(galririoPP);
                            }
                            else if (val == "TP")
                            {
                                GalririoItem galririoTP = GetItem(tr, br, "Termination Panel");
                                items.Add(galririoTP);
                            }
                            else if (val == "Rack")
                            {
                                GalririoItem galririoRack = GetItem(tr, br, "Rack");
                                items.Add(galririoRack);
                            }
                        }
                    }
                }

                // Commit the transaction
                tr.Commit();
            }

            return items;
        }
        /// <summary>
        /// Only the branch matching type fills the item; any other type string returns an item with
        /// just BlockId set.
        /// </summary>
        public static GalririoItem GetItem(Transaction tr, BlockReference br, string type)
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            GalririoItem item = new GalririoItem();
            item.BlockId = br.Id;
            var attrCollection = br.AttributeCollection;

            // if device
            if (type == "Device")
            {
                item.Sysname = StaticGeometry.GetAttributeReferenceValue(br, "SYSNAME");

                item.Location = StaticGeometry.GetAttributeReferenceValue(br, "LOCATION");

                // Splits at spaces: the first word becomes the manufacturer, and the rest,
                // rejoined with single spaces, becomes the model. So "Acme Switch 24P" gives
                // "Acme" and "Switch 24P", and a one-word value gives an empty model.
                var manModel = StaticGeometry.GetAttributeReferenceValue(br, "MODEL");
                item.Manufacturer = manModel.Split(' ').ElementAt(0);
                item.Model = "";
                for (int i = 1; i < manModel.Split(' ').Count(); i++)
                {
                    item.Model += manModel.Split(' ').ElementAt(i);
                    item.Model += " ";
                }
                if (item.Model.EndsWith(" "))
                {
                    item.Model = item.Model.Remove(item.Model.Length - 1);
                }
                item.Description = "";
                item.Power = StaticGeometry.GetAttributeReferenceValue(br, "POWER");
                item.IP = StaticGeometry.GetAttributeReferenceValue(br, "IP");
                item.Type = "Device";
            }

            // if pp
            if (type == "Patch Panel")
            {
                // The name, connector number and type are joined with "|||" into one string, so
                // readers must split on that separator.
                item.Sysname = StaticGeometry.GetAttributeReferenceValue(br, "PATCHNAME") + "|||" + StaticGeometry.GetConnectorNumber(br.ObjectId) + "|||" + StaticGeometry.GetAttributeReferenceValue(br, "TYPE");
                item.Type = "Patch Panel";
                item.Location = StaticGeometry.GetAttributeReferenceValue(br, "LOCATION");
                item.Manufacturer = "";
                // Height attribute is in rack units and is multiplied by 44, so 2 units gives 88.
                // A non-numeric height is treated as 0.
                item.Model = $"Width {StaticGeometry.GetAttributeReferenceValue(br, "PATCHWIDTH")}, Depth {StaticGeometry.GetAttributeReferenceValue(br, "PATCHDEPTH")}, Height {UnitsToHeight(StaticGeometry.GetAttributeReferenceValue(br, "PATCHHEIGHT"))}";
                item.Description = $"Size is {StaticGeometry.GetAttributeReferenceValue(br, "QUANTITY")}, connectors type {StaticGeometry.GetAttributeReferenceValue(br, "TYPE")}";
            }

            // if tp
            if (type == "Termination Panel")
            {
                item.Sysname = StaticGeometry.GetAttributeReferenceValue(br, "TERMNAME") + "|||" + StaticGeometry.GetConnectorNumber(br.ObjectId) + "|||" + StaticGeometry.GetAttributeReferenceValue(br, "TYPE");
                item.Type = "Termination Panel";
                item.Location = StaticGeometry.GetAttributeReferenceValue(br, "LOCATION");
                item.Manufacturer = "";
                item.Model = $"Width {StaticGeometry.GetAttributeReferenceValue(br, "TERMWIDTH")}, Depth {StaticGeometry.GetAttributeReferenceValue(br, "TERMDEPTH")}, Height {UnitsToHeight(StaticGeometry.GetAttributeReferenceValue(br, "TERMHEIGHT"))}";
                var temp = StaticGeometry.GetAttributeReferenceValue(br, "FULL DESCRIPTION");
                // Only one trailing comma is dropped before splitting, so "RJ45,LC," becomes
                // "Connectors: RJ45, LC".
                if (temp.EndsWith(","))
                {
                    temp = temp.Remove(temp.Length - 1);
                }
                item.Description = $"Connectors: {string.Join(", ", temp.Split(','))}";
            }

            // if rack
            if (type == "Rack")
            {
                item.Sysname = StaticGeometry.GetAttributeReferenceValue(br, "RACKNAME");
                item.Type = "Rack";
                item.Location = "";
                item.Manufacturer = "";
                // The value is lowercased first because ToTitleCase leaves all-caps words
                // unchanged. This way "SIDE" becomes "Side" and matches the check below.
                item.Model = StaticGeometry.GetAttributeReferenceValue(br, "RACKVIEW");

                // convert to title case
                item.Model = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(item.Model.ToLower());


                // explode the block to measure the rack width
                DBObjectCollection entitySet = new DBObjectCollection();
                // Explode fills entitySet with new entities that are not added to the database, so
                // they serve only for measuring.
                br.Explode(entitySet);
                // get rack width from its line length
                int width = 0;


                // A non-side rack becomes the reference, and its name is stored even if no line
                // matches. The first line whose length rounds to 48.3 or 25.4 (one decimal) sets
                // the width to 483 or 254.
                if (item.Model != "Side")
                {
                    _rackname = item.Sysname;
                    foreach (DBObject dbObj in entitySet)
                    {
                        ZwSoft.ZwCAD.DatabaseServices.Entity ent = (ZwSoft.ZwCAD.DatabaseServices.Entity)dbObj;
                        if (ent is ZwSoft.ZwCAD.DatabaseServices.Line)
                        {
                            ZwSoft.ZwCAD.DatabaseServices.Line line = (ZwSoft.ZwCAD.DatabaseServices.Line)ent;
                            if (Math.Round(line.Length, 1) == 48.3)
                            {
                                width = 483;
                                _width = width;
                                break;
                            }
                            else if (Math.Round(line.Length, 1) == 25.4)
                            {
                                width = 254;
                                _width = width;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // A side view gets the stored width only when its name equals the last
                    // front-view rack's. Otherwise, or when the side view is enumerated first,
                    // width stays 0.
                    if (item.Sysname == _rackname)
                    {
                        width = _width;
                    }
                }

                // A width of 0 here means no matching line was found or no earlier rack had the
                // same name.
                item.Description = $"Rack, width {width.ToString()}, {StaticGeometry.GetAttributeReferenceValue(br, "SIZE")} units, depth {StaticGeometry.GetAttributeReferenceValue(br, "DEPTH")}";
            }
            return item;
        }

        /// <summary>
        /// int.TryParse rejects decimals such as "1.5", which leaves 0. Negative values pass
        /// through, so "-1" gives "-44".
        /// </summary>
        private static string UnitsToHeight(string units)
        {
            int u;
            int.TryParse(units, out u);
            return (u * 44).ToString();
        }
    }
}
