/*
 * Collects equipment, cable and cable-label positions from the active ZwCAD drawing and hands them
 * as rows to a spreadsheet export. The button handler runs three transactions in turn. The first
 * explodes each equipment block to find an anchor point, its layers and its option attributes. The
 * second gathers the extents of block references. The third reads model-space lightweight
 * polylines and cable-label MText, and uses those extents to give cable arrows and feathers a
 * direction. All rows build up in one list that is exported after the last transaction, while two
 * helpers split a block's option attributes and two small converters handle numbers.
 */
using System.Windows;
using Scheme_Manager;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.Colors;
using Scheme_Manager.Excel;
using System.Text.RegularExpressions;
using Scheme_Manager.CableList;
using EquipmentItems = raldadex.Classes.EquipmentItems;

namespace Scheme_Manager
{
    public partial class SchemeManager
    {
        /// <summary>
        /// Builds the full coordinate list and exports it. Each equipment item is handled in its
        /// own try block, so a failing item is reported on the editor command line and skipped
        /// while the rest still export.
        /// </summary>
        private void ExportToCadRevitEquipmentBTN_Click(object sender, RoutedEventArgs e)
        {
            // Each item must carry a BlockId that opens as a block reference in this drawing;
            // otherwise the item ends in the outer catch and is reported as not exported.
            var items = GalririoItemsMethods.GetAllItems();
            List<GalririoItemCoordinates> ItemsWithCoordinates = new List<GalririoItemCoordinates>();
            //Set commands with cad document
            var doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;

            List<GalririoItem> GalririoItems = new List<GalririoItem>();

            // Start a transaction
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                // Open the Block table for read
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                // Open the Block table record Model space for read
                var blockTableRecord = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                foreach (var item in items)
                {
                    try
                    {
                        GalririoItemCoordinates CadItem = new GalririoItemCoordinates();
                        CadItem.Item = item;
                        List<string> FoundLayers = new List<string>();

                        List<Extents3d> Extends = new List<Extents3d>();

                        // The available layer list is fetched again for every item. A layer is
                        // recorded only if it appears in that list, and at most once per item.
                        List<string> AvailLayers = GetLayers();

                        // Open the block reference for read
                        var blockRef = acTrans.GetObject(item.BlockId, OpenMode.ForRead) as BlockReference;

                        //Explode block insertion
                        DBObjectCollection blockCol = new DBObjectCollection();
                        // Explode fills blockCol with copies of the block's entities transformed
                        // to world coordinates, so their extents can be compared with drawing
                        // positions; the block reference itself is not changed.
                        blockRef.Explode(blockCol);

                        // Each matching entity overwrites yOffset, so the value comes from the
                        // last entity that set it.
                        double yOffset = 0;
                        //Scan for every entity inside block exploded
                        foreach (DBObject obj in blockCol)
                        {
                            // A failure on one entity, such as an entity without extents or a SIZE
                            // that does not convert, skips only the rest of that entity's work.
                            try
                            {
                                // Create a rectangle boundary with geometric extends
                                Entity ent = (Entity)obj;
                                Extents3d boundary = ent.GeometricExtents;
                                double MinX = boundary.MinPoint.X;
                                double MinY = boundary.MinPoint.Y;
                                double MaxX = boundary.MaxPoint.X;
                                double MaxY = boundary.MaxPoint.Y;

                                // For a device, an entity exactly 32 units wide after rounding to
                                // 5 decimals is taken as the frame whose extents anchor the item.
                                // A zero-width entity sets yOffset to its height rounded to a
                                // whole number, so a vertical line from Y 10 to Y 54.3 gives 44.
                                if (item.Type == "Device")
                                {
                                    double test = 32;

                                    if (test == Math.Round(MaxX - MinX, 5))
                                    {
                                        Extends.Add(ent.GeometricExtents);
                                    }

                                    if (MinX == MaxX)
                                    {
                                        yOffset = Math.Round(MaxY - MinY);
                                    }
                                }
                                // For a rack, the extents of every entity are added, so the first
                                // exploded entity anchors it. yOffset is the SIZE attribute times
                                // 4.4, so a SIZE of 42 gives 184.8.
                                if (item.Type == "Rack")
                                {
                                    Extends.Add(ent.GeometricExtents);

                                    var size_test = StaticGeometry.GetAttributeReferenceValue(blockRef, "SIZE");
                                    // Convert.ToInt32 rejects a non-integer string such as 42.5
                                    // and throws into the inner catch; the extents were already
                                    // added by then.
                                    yOffset = Convert.ToInt32(size_test) * 4.4;
                                }

                                if (item.Type == "Patch Panel")
                                {
                                    // Panels count only when their Rack field is not the literal
                                    // text Rack. In that case an entity 8 units wide anchors the
                                    // item and yOffset becomes -4, which cancels the +4 added
                                    // below.
                                    if (item.Rack != "Rack")
                                    {
                                        double test = 8;

                                        if (test == Math.Round(MaxX - MinX, 5))
                                        {
                                            Extends.Add(ent.GeometricExtents);
                                            yOffset = -4;
                                        }
                                    }
                                }
                                // Termination panels follow the same rule as patch panels.
                                if (item.Type == "Termination Panel")
                                {
                                    if (item.Rack != "Rack")
                                    {
                                        double test = 8;

                                        if (test == Math.Round(MaxX - MinX, 5))
                                        {
                                            Extends.Add(ent.GeometricExtents);
                                            yOffset = -4;
                                        }
                                    }
                                }

                                // Get current entity's layer
                                string CurLay = ent.Layer;

                                // Check if the found layer is already in the array
                                if (FoundLayers.Contains(CurLay) == false)
                                {
                                    // Check if the found layer is among the available layers
                                    if (AvailLayers.Contains(CurLay) == true)
                                    {
                                        // Add layer to the array
                                        FoundLayers.Add(CurLay);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                        CadItem.Filters = FoundLayers;

                        // The first collected extents anchor the item. When no entity matched,
                        // ElementAt throws and the item is reported as not exported, with no row
                        // and no options added.
                        var test12 = Extends.ElementAt(0);

                        var minX = test12.MinPoint.X;
                        var minY = test12.MinPoint.Y;
                        var maxX = test12.MaxPoint.X;
                        var maxY = test12.MaxPoint.Y;

                        // The anchor is shifted 16 to the right and yOffset + 4 up from the
                        // lower-left corner. A device frame at (100, 200) with yOffset 44 gives
                        // (116, 248), while a panel with yOffset -4 keeps Y at 200.
                        CadItem.X = minX + 16;
                        CadItem.Y = minY + yOffset + 4;

                        // The item row is added before its options are read, so an error while
                        // reading attributes keeps the row but drops the options.
                        ItemsWithCoordinates.Add(CadItem);

                        // Each hard option attribute becomes its own Hard Option row, with the
                        // parent's manufacturer and the attribute text as model. No X or Y is
                        // assigned and the filter list is empty.
                        var HardOptionsList = GetHardOptionsData(blockRef, acTrans);

                        foreach (var curItem in HardOptionsList)
                        {
                            GalririoItem newItem = new GalririoItem();
                            newItem.Description = "";
                            newItem.IP = "";
                            newItem.Location = "";
                            newItem.Manufacturer = CadItem.Item.Manufacturer;
                            newItem.Note = "";
                            newItem.Power = "";
                            newItem.Quantity = "1";
                            newItem.Rack = "";
                            newItem.Sysname = "";
                            newItem.Type = "Hard Option";
                            newItem.Model = curItem;

                            GalririoItemCoordinates CadItem1 = new GalririoItemCoordinates();
                            CadItem1.Item = newItem;

                            CadItem1.Filters = new List<string>();

                            ItemsWithCoordinates.Add(CadItem1);
                        }

                        // Soft options are added the same way after all hard options, so the rows
                        // run item, then hard options, then soft options.
                        var SoftOptionsList = GetSoftOptionsData(blockRef, acTrans);

                        foreach (var curItem in SoftOptionsList)
                        {
                            GalririoItem newItem = new GalririoItem();
                            newItem.Description = "";
                            newItem.IP = "";
                            newItem.Location = "";
                            newItem.Manufacturer = CadItem.Item.Manufacturer;
                            newItem.Note = "";
                            newItem.Power = "";
                            newItem.Quantity = "1";
                            newItem.Rack = "";
                            newItem.Sysname = "";
                            newItem.Type = "Soft Option";
                            newItem.Model = curItem;

                            GalririoItemCoordinates CadItem1 = new GalririoItemCoordinates();
                            CadItem1.Item = newItem;

                            CadItem1.Filters = new List<string>();

                            ItemsWithCoordinates.Add(CadItem1);
                        }
                    }
                    catch (Exception ex)
                    {
                        ed.WriteMessage("\nItem " + item.Sysname + " was not exported: " + ex.Message);
                    }
                }

                // Nothing in this transaction was opened for write, so the commit changes no
                // drawing data.
                acTrans.Commit();
            }

            //Check for cables
            Dictionary<string, string> Sysnames = new Dictionary<string, string>();
            List<FeatherArrowInfo> ArrowFeatherList = new List<FeatherArrowInfo>();
            List<Extents3d> FoundDevices = new List<Extents3d>();
            // Records the extents of every block reference that SelectAll returns; the filter's
            // type code 0 selects entities of type INSERT.
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                TypedValue[] acTypValAr = new TypedValue[1];
                acTypValAr.SetValue(new TypedValue(0, "INSERT"), 0);

                PromptSelectionResult psr = ed.SelectAll(new SelectionFilter(acTypValAr));

                //Check if there are some objects found
                if (psr.Value == null)
                {
                    // When the drawing has no blocks the handler returns here, so the equipment
                    // rows gathered above are not exported.
                    ed.WriteMessage("\nNo Blocks found in this drawing !");
                    return;
                }

                // Walk through the found objects
                foreach (var acSSObj in psr.Value.GetObjectIds())
                {
                    BlockReference br = (BlockReference)acTrans.GetObject(acSSObj, OpenMode.ForRead);
                    FoundDevices.Add(br.GeometricExtents);
                }
            }
            int counter = 1;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord blockTableRecord = acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                // Only model-space lightweight polylines are examined; the class name AcDbPolyline
                // leaves out old-style 2D and 3D polylines.
                foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId objId in blockTableRecord)
                {
                    if (objId.ObjectClass.Name == "AcDbPolyline")
                    {
                        var poly = (Polyline)acTrans.GetObject(objId, OpenMode.ForRead);
                        // A polyline with xdata under this application name is a cable arrow or
                        // feather. Any other lightweight polyline is treated as a cable route.
                        ResultBuffer rb = poly.GetXDataForApplication("BELDAVIOAdvancedCabling");
                        if (rb != null)
                        {
                            // The length of the segment from vertex 2 to 3 tells arrows from
                            // feathers: 1.5 is an arrow, any other length is a feather.
                            // The length is rounded to 5 decimals before comparing, and a
                            // polyline with fewer than four vertices throws here.
                            var linelen = poly.GetPoint2dAt(2).GetDistanceTo(poly.GetPoint2dAt(3));

                            string test = "";

                            if (Math.Round(linelen, 5) == 1.5)
                            {
                                test = "Arrow";
                            }
                            else
                            {
                                test = "Feather";
                            }

                            // Entry 0 of an xdata buffer is the application name, so entry 1 holds
                            // the cable name that later links this marker to its label.
                            var data = rb.AsArray()[1].Value;

                            var cablename = data.ToString();

                            FeatherArrowInfo featherArrowInfo = new FeatherArrowInfo();
                            featherArrowInfo.CableName = cablename;
                            featherArrowInfo.Type = test;
                            // The marker starts at vertex 0. If vertex 1 lies left of vertex 2 its
                            // Position is Left, otherwise Right.
                            featherArrowInfo.StartX = poly.GetPoint2dAt(0).X;
                            featherArrowInfo.StartY = poly.GetPoint2dAt(0).Y;
                            if (poly.GetPoint2dAt(1).X < poly.GetPoint2dAt(2).X)
                            {
                                featherArrowInfo.Position = "Left";
                            }
                            else
                            {
                                featherArrowInfo.Position = "Right";
                            }

                            // Every device box that contains the start point sets IN when the
                            // point is nearer the box's left edge, and OUT otherwise. A later
                            // containing box overwrites an earlier one, and with no containing box
                            // Direction stays unset. For a box from X 100 to 132, a start at X 101
                            // gives IN.
                            foreach (var device in FoundDevices)
                            {
                                var IsPointInsideDevice = StaticGeometry.IsPointInsideExtends3d(new ZwSoft.ZwCAD.Geometry.Point3d(featherArrowInfo.StartX, featherArrowInfo.StartY, 0), device);

                                if (IsPointInsideDevice)
                                {
                                    if (Math.Abs(featherArrowInfo.StartX - device.MinPoint.X) < (Math.Abs(featherArrowInfo.StartX - device.MaxPoint.X)))
                                    {
                                        featherArrowInfo.Direction = "IN";
                                    }
                                    else
                                    {
                                        featherArrowInfo.Direction = "OUT";
                                    }
                                }
                            }

                            ArrowFeatherList.Add(featherArrowInfo);
                        }
                        else
                        {
                            // Each vertex of a plain polyline becomes a Cable row. Sysname is the
                            // polyline's running number padded to three digits and Description is
                            // the vertex index padded to two, so the second such polyline with
                            // three vertices gives 002/00, 002/01 and 002/02.
                            for (int i = 0; i < poly.NumberOfVertices; i++)
                            {
                                GalririoItemCoordinates CadItem1 = new GalririoItemCoordinates();

                                GalririoItem newItem = new GalririoItem();
                                newItem.Type = "Cable";
                                newItem.Sysname = counter.ToString("D3");
                                newItem.Description = i.ToString("D2");
                                newItem.Manufacturer = "";
                                newItem.Model = "";
                                newItem.Note = "";
                                newItem.Power = "";
                                newItem.Location = "";
                                newItem.IP = "";
                                CadItem1.Item = newItem;
                                CadItem1.X = poly.GetPoint2dAt(i).X;
                                CadItem1.Y = poly.GetPoint2dAt(i).Y;
                                CadItem1.Filters = new List<string>();

                                ItemsWithCoordinates.Add(CadItem1);
                            }
                            counter++;
                        }
                    }
                }

                List<EquipmentItems> foundItems = getListOfItems(doc, db).Distinct().ToList();

                // Labels are gathered by the application name of their xdata. Each id is cast to
                // MText, and the cast throws for any other entity type.
                var items1 = CableLinesMethods.GetAllCableLabels("BELDAVIOMarkCablesReport");

                foreach (var item in items1)
                {
                    var curItem = (MText)acTrans.GetObject(item, OpenMode.ForRead);

                    var xdata = curItem.GetXDataForApplication("BELDAVIOMarkCablesReport");

                    if (xdata != null)
                    {
                        Regex r = new Regex("([a-zA-z0-9., -/\\\\]+)?([|])?", RegexOptions.None);

                        var xdataArray = xdata.AsArray();

                        // The labels' xdata is read by position: entry 1 is the label, entry 2
                        // the out end and entry 3 the in end. Fewer than four entries would throw
                        // outside any catch.
                        var inEnd = xdataArray[3].Value.ToString();
                        var descr = xdataArray[2].Value.ToString();

                        GalririoItemCoordinates CadItem1 = new GalririoItemCoordinates();
                        GalririoItem newItem = new GalririoItem();

                        // Markers are matched to a label when the cable name exactly equals the
                        // label's raw Contents. The first match sets the label row's Type to Arrow
                        // or Feather; with no match the row is a Cable Label.
                        var FeatherArrowInfo = ArrowFeatherList.Where(x => x.CableName == curItem.Contents).ToList();

                        if (FeatherArrowInfo.Count > 0)
                        {
                            newItem.Type = FeatherArrowInfo[0].Type;
                        }
                        else
                        {
                            newItem.Type = "Cable Label";
                        }

                        // The label row carries the label text as Sysname, the out end as
                        // Description and the in end as Model, placed at the MText location.
                        newItem.Sysname = curItem.Contents;
                        newItem.Description = descr;
                        newItem.Manufacturer = "";
                        newItem.Model = inEnd;
                        newItem.Note = "";
                        newItem.Power = "";
                        newItem.Location = "";
                        newItem.IP = "";
                        CadItem1.Item = newItem;
                        CadItem1.X = curItem.Location.X;
                        CadItem1.Y = curItem.Location.Y;
                        CadItem1.Filters = new List<string>();

                        ItemsWithCoordinates.Add(CadItem1);


                        // Each matching marker adds a FeatherArrowInfo row at its start point,
                        // with Position stored in Description and Direction in Model.
                        for (int i = 0; i < FeatherArrowInfo.Count; i++)
                        {
                            GalririoItemCoordinates CadItem2 = new GalririoItemCoordinates();
                            GalririoItem newItem3 = new GalririoItem();
                            newItem3.Sysname = curItem.Contents;
                            newItem3.Type = "FeatherArrowInfo";
                            newItem3.Description = FeatherArrowInfo[i].Position;
                            newItem3.Manufacturer = "";
                            newItem3.Model = FeatherArrowInfo[i].Direction;
                            newItem3.Note = "";
                            newItem3.Power = "";
                            newItem3.Location = "";
                            newItem3.IP = "";
                            CadItem2.Item = newItem3;
                            CadItem2.X = FeatherArrowInfo[i].StartX;
                            CadItem2.Y = FeatherArrowInfo[i].StartY;
                            CadItem2.Filters = new List<string>();

                            ItemsWithCoordinates.Add(CadItem2); 
                        }
                    }
                }

                acTrans.Commit();
            }

            // These ten column names are passed with the rows to the spreadsheet export, together
            // with the name Coordinates.
            List<string> values = new List<string>();
            values.Add("Type");
            values.Add("Counter");
            values.Add("Sysname");
            values.Add("Manufacturer");
            values.Add("Model");
            values.Add("Description");
            values.Add("Filters");
            values.Add("X");
            values.Add("Y");
            values.Add("Location");

            WorkWithExcel.ExportCoordinatesSpreadSheet(ItemsWithCoordinates, values, "Coordinates");
        }

        /// <summary>
        /// Collects, in attribute order, the text of every attribute whose tag contains OPTION but
        /// not HARD OPTION. A tag such as OPTION 1 is taken and HARD OPTION 1 is skipped, and
        /// because the match is case-sensitive, lowercase tags are skipped too. tr must be an open
        /// transaction.
        /// </summary>
        public static List<string> GetSoftOptionsData(BlockReference br, Transaction tr)
        {
            var listWithData = new List<string>();

            AttributeCollection attCol = br.AttributeCollection;
            foreach (ObjectId attId in attCol)
            {
                AttributeReference attRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);

                if (attRef.Tag.Contains("OPTION") && !attRef.Tag.Contains("HARD OPTION"))
                {
                    listWithData.Add(attRef.TextString);
                }
            }

            return listWithData;
        }

        /// <summary>
        /// Collects, in attribute order, the text of every attribute whose tag contains HARD
        /// OPTION, case-sensitively. Together with the soft option helper, this splits option
        /// attributes without overlap.
        /// </summary>
        public static List<string> GetHardOptionsData(ZwSoft.ZwCAD.DatabaseServices.BlockReference br, Transaction tr)
        {
            var listWithData = new List<string>();

            AttributeCollection attCol = br.AttributeCollection;
            foreach (ObjectId attId in attCol)
            {
                AttributeReference attRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);

                if (attRef.Tag.Contains("HARD OPTION"))
                {
                    listWithData.Add(attRef.TextString);
                }
            }

            return listWithData;
        }

        /// <summary>
        /// Accepts either a comma or a dot as decimal separator by turning commas into dots and
        /// parsing with a dot-based format, so 3,5 and 3.5 both give 3.5. A value with both
        /// separators, such as 1,234.5, becomes 1.234.5 and does not parse, and TryParse then
        /// leaves result at 0.
        /// </summary>
        public static double GetDouble(string value, double defaultValue)
        {
            value = value.Replace(",", ".");

            double result;

            System.Globalization.NumberFormatInfo numberFormatInfo = new System.Globalization.NumberFormatInfo()
            {
                NumberDecimalSeparator = ".",
            };

            double.TryParse(value, System.Globalization.NumberStyles.Any, numberFormatInfo, out result);

            return result;
        }

        /// <summary>
        /// Divides by 25.4 millimetres per inch, so 254 gives 10.
        /// </summary>
        double MMToInches(double value)
        {
            return value / 25.4;
        }
    }
}
