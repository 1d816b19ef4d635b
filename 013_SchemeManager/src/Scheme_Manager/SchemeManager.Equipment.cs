/*
 * Handles the equipment grid and cable list actions of the window against model space of the
 * active CAD drawing. A grid selection change always goes to GetAllPower; with autofocus checked
 * it also zooms to, and selects, the block references that carry the selected item's sysname. The
 * location actions either rewrite each selected item through ChangeDescription and rescan, or copy
 * current equipment locations into both ends of every cable report label's xdata. The sum checkbox
 * swaps the grid between a per-model summary and a fresh scan. Mark labels gives the selected
 * cables consecutive tags and rewrites the polylines and texts that carry each old number.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using Essy.Tools.InputBox;
using System.Linq;
using EquipmentItems = raldadex.Classes.EquipmentItems;
using Scheme_Manager.CableList;
using DocumentFormat.OpenXml.Spreadsheet;
using SpreadsheetLight;
using DocumentFormat.OpenXml.Packaging;
using Scheme_Manager.GUI;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using Exception = System.Exception;

namespace Scheme_Manager
{
    /// <summary>
    /// Interaction logic for SchemeManager.xaml
    /// </summary>
    public partial class SchemeManager : Window
    {
        /// <summary>
        /// GetAllPower gets the whole selection before any check, so it runs even with no drawing
        /// open or autofocus off. The zoom part uses only SelectedItem, the first selected row.
        /// </summary>
        private void Equipment_Datagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GetAllPower(Equipment_Datagrid.SelectedItems);
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null || Autofocus_EQ.IsChecked == false)
                return;
            try
            {
                ZwSoft.ZwCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
                ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

                EquipmentItems selEquipment = (EquipmentItems)Equipment_Datagrid.SelectedItem;

                List<ObjectId> blockids = new List<ObjectId>();
                List<Extents3d> zoomExtents = new List<Extents3d>();

                // Only these four types are looked up in the drawing; any other type leaves the
                // view and the current selection as they were.
                if (selEquipment.Type != "Device" && selEquipment.Type != "Termination Panel" && selEquipment.Type != "Patch Panel" && selEquipment.Type != "Rack")
                {
                    return;
                }

                using (ZwSoft.ZwCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    List<MText> mtexts = new List<MText>();
                    // Every block reference in model space is checked. Each attribute whose text
                    // equals the sysname adds the reference, so a reference with two matching
                    // attributes goes into both lists twice.
                    foreach (var id in btr)
                    {
                        if (id.ObjectClass.Name != "AcDbBlockReference") continue;
                        BlockReference blockReference = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
                        AttributeCollection attCol = blockReference.AttributeCollection;
                        foreach (ObjectId attId in attCol)
                        {
                            AttributeReference attRef = trans.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                            // The match is exact and case-sensitive.
                            if (attRef.TextString == selEquipment.Sysname)
                            {
                                blockids.Add(blockReference.ObjectId);
                                zoomExtents.Add(blockReference.GeometricExtents);
                            }
                        }
                    }


                    // The zoom box is the union of all found extents: the smallest min X and Y and
                    // the largest max X and Y, with Z flattened to 0. Blocks spanning (0,0)-(10,5)
                    // and (20,-3)-(25,2) give (0,-3)-(25,5).
                    Point3d minPoint = new Point3d(zoomExtents.OrderBy(x => x.MinPoint.X).First().MinPoint.X, zoomExtents.OrderBy(x => x.MinPoint.Y).First().MinPoint.Y, 0);
                    Point3d maxPoint = new Point3d(zoomExtents.OrderByDescending(x => x.MaxPoint.X).First().MaxPoint.X, zoomExtents.OrderByDescending(x => x.MaxPoint.Y).First().MaxPoint.Y, 0);

                    Extents3d ext = new Extents3d(minPoint, maxPoint);
                    // A single block gets a margin factor of 2 and several blocks get 1.1. In an
                    // untwisted plan view, the 25 by 8 box above becomes a view of 27.5 by 8.8.
                    double zoomFactor = zoomExtents.Count > 1 ? 1.1 : 2;

                    //SET VIEW
                    using (ViewTableRecord vtr = ed.GetCurrentView())
                    {
                        // This builds the world-to-view matrix as the inverse of the view's own
                        // plane, target shift and twist. The extents are then measured in the
                        // view's display coordinates, which Width, Height and CenterPoint expect.
                        Matrix3d trans1 = (Matrix3d.Rotation(-vtr.ViewTwist, vtr.ViewDirection, vtr.Target) *
                                           Matrix3d.Displacement(vtr.Target - Point3d.Origin) *
                                           Matrix3d.PlaneToWorld(vtr.ViewDirection)).Inverse();

                        // transform it and get extents

                        ext.TransformBy(trans1);
                        vtr.Width = zoomFactor * (ext.MaxPoint.X - ext.MinPoint.X);
                        vtr.Height = zoomFactor * (ext.MaxPoint.Y - ext.MinPoint.Y);
                        // The centre is the midpoint of the transformed box, so the found blocks
                        // sit in the middle of the view.
                        vtr.CenterPoint = new Point2d(((ext.MaxPoint.X + ext.MinPoint.X) / 2.0), ((ext.MaxPoint.Y + ext.MinPoint.Y) / 2.0));
                        ed.SetCurrentView(vtr);
                    }

                    //SET SELECTION
                    var idsArray = blockids.ToArray();
                    // SetImpliedSelection makes the found blocks the editor's pickfirst selection,
                    // ready for the next command.
                    var selSet = SelectionSet.FromObjectIds(idsArray);

                    ed.SetImpliedSelection(selSet);

                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// One prompt gives a single location for all selected rows. Each row is passed to
        /// ChangeDescription by sysname with true, and ScanAgain reloads the grid afterwards. An
        /// empty or cancelled answer returns before anything changes.
        /// </summary>
        private void Location_Click(object sender, RoutedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            try
            {
                string putLocation = InputBox.ShowInputBox("Enter a new location for the selected items.");
                if (string.IsNullOrEmpty(putLocation))
                {
                    return;
                }
                var selectedItems = Equipment_Datagrid.SelectedItems;
                foreach (EquipmentItems item in selectedItems)
                {
                    ChangeDescription(putLocation, item.Sysname, true);
                }
                ScanAgain();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// This copies each equipment item's current location into both ends of every cable report
        /// label. The cable list is refreshed both before and after the labels are rewritten.
        /// </summary>
        private void RescanLocations_BTN_Click(object sender, RoutedEventArgs e)
        {
            ZwSoft.ZwCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            clvm.CableListUpdate();

            using (doc.LockDocument())
            {
                using (ZwSoft.ZwCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    // These items are the lookup table for the new locations, matched by sysname.
                    var items = getListOfItems(doc, db).Distinct().ToList();
                    var cables = Scheme_Manager.CableList.CableLinesMethods.GetAllCableLabels("BELDAVIOMarkCablesReport");
                    foreach (var id in cables)
                    {
                        MText cablelabel = (MText)trans.GetObject(id, OpenMode.ForWrite);
                        ResultBuffer xdata = cablelabel.GetXDataForApplication("BELDAVIOMarkCablesReport");
                        if (xdata != null)
                        {
                            Regex rg = new Regex(@"([a-zA-z0-9., -/\\]+)?([|])?");
                            // As read here, the xdata holds the application name at [0], the cable
                            // number at [1], one end at [2] and the other end at [3]. Each end is
                            // a pipe-separated string: sysname, manufacturer, model, a fourth
                            // field, location and marks. "SW1|Mfr|X1||Hall|M1" yields location
                            // "Hall". ElementAt(5) needs at least six fields.
                            TypedValue appNameValue = xdata.AsArray()[0];
                            TypedValue cableNumberValue = xdata.AsArray()[1];

                            // parse values from xdata
                            string t1 = xdata.AsArray()[2].Value.ToString();
                            MatchCollection matches1 = rg.Matches(t1);
                            string outSysname = t1.Split(new char[] { '|' }).ElementAt(0);
                            string outManuf = t1.Split(new char[] { '|' }).ElementAt(1);
                            string outModel = t1.Split(new char[] { '|' }).ElementAt(2);
                            string outLocation = t1.Split(new char[] { '|' }).ElementAt(4);
                            string outCableMarks = t1.Split(new char[] { '|' }).ElementAt(5);

                            string outLoc = outLocation;
                            try
                            {
                                // A sysname with no matching equipment makes First throw; the
                                // catch keeps the end's own location.
                                outLoc = items.Where(x => x.Sysname == outSysname).First().Location;
                            }
                            catch (Exception exept)
                            {

                            }
                            //re build xdata from scratch with new values
                            t1 = $"{outSysname}|{outManuf}|{outModel}||{outLoc}|{outCableMarks}";


                            string t2 = xdata.AsArray()[3].Value.ToString();
                            MatchCollection matches2 = rg.Matches(t2);
                            string inSysname = t2.Split(new char[] { '|' }).ElementAt(0);
                            string inManuf = t2.Split(new char[] { '|' }).ElementAt(1);
                            string inModel = t2.Split(new char[] { '|' }).ElementAt(2);
                            string inLocation = t2.Split(new char[] { '|' }).ElementAt(4);
                            string inCableMarks = t2.Split(new char[] { '|' }).ElementAt(5);

                            string inLoc = inLocation;
                            try
                            {
                                // When several items share a sysname, First takes the first one's
                                // location.
                                inLoc = items.Where(x => x.Sysname == inSysname).First().Location;
                            }
                            catch (Exception exept)
                            {

                            }
                            // Both ends are rebuilt the same way. Sysname, manufacturer, model and
                            // marks are kept, the fourth field is written empty whatever it held,
                            // and only the location is replaced.
                            t2 = $"{inSysname}|{inManuf}|{inModel}||{inLoc}|{inCableMarks}";

                            // Assigning this buffer replaces the label's xdata for the application
                            // with exactly four values: the name (1001), the cable number and both
                            // ends (1000). Any values after index 3 are dropped.
                            using (ResultBuffer rb = new ResultBuffer())
                            {
                                rb.Add(new TypedValue(1001, $"{appNameValue.Value}"));
                                rb.Add(new TypedValue(1000, $"{cableNumberValue.Value}"));
                                rb.Add(new TypedValue(1000, t1));
                                rb.Add(new TypedValue(1000, t2));
                                cablelabel.XData = rb;
                            }
                        }
                    }
                    // All labels are written in one transaction. An exception before this commit
                    // leaves the drawing unchanged, because the undisposed-uncommitted transaction
                    // is aborted when the using block ends.
                    trans.Commit();
                }
            }
            clvm.CableListUpdate();
        }
        private void SumCheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The summary is toggled on Click. The grid selection is cleared first. When checked,
        /// UnSubscribeToDoc runs before the summary replaces the grid source; when unchecked,
        /// ScanAgain reloads the full list and then SubscribeToDoc runs again.
        /// </summary>
        private void SumCheckBox_Click(object sender, RoutedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            try
            {
                Equipment_Datagrid.SelectedIndex = -1;
                ZwSoft.ZwCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
                ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

                if (SumCheckBox.IsChecked == true)
                {
                    UnSubscribeToDoc(db);

                    // Rows are grouped by Model alone. Manufacturer, type and description come
                    // from the first row of each group, and Sysname and Location stay unset.
                    // Quantities are summed with Convert.ToInt32, so "2" and "3" give "5"; an
                    // empty or non-numeric quantity throws and ends up in the message box. Rows
                    // with a manufacturer sort first (false before true), then by type, then by
                    // manufacturer.
                    var list = source
                    .GroupBy(x => x.Model)
                    .Select(cl => new EquipmentItems
                    {
                        Manufacturer = cl.First().Manufacturer,
                        Model = cl.First().Model,
                        Type = cl.First().Type,
                        Quantity = cl.Sum(c => Convert.ToInt32(c.Quantity)).ToString(),
                        Description = cl.First().Description
                    })
                    .OrderBy(x => string.IsNullOrEmpty(x.Manufacturer))
                    .ThenBy(x => x.Type)
                    .ThenBy(x => x.Manufacturer)
                    .ToList();

                    // Only ItemsSource changes and source itself is left as it was, which is why
                    // unchecking rescans rather than restoring.
                    Equipment_Datagrid.ItemsSource = list;
                }
                else
                {
                    ScanAgain();
                    SubscribeToDoc(db);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Selected cables are renamed in selection order with consecutive tags that start at the
        /// dialog's number. Each tag is checked against the cable list first, and no cable is
        /// renamed if any tag already exists.
        /// </summary>
        private void MarkLabels_Click(object sender, RoutedEventArgs e)
        {
            ZwSoft.ZwCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)return;

            var cabletaggui = new CableRename();
            cabletaggui.ShowDialog();

            // Stop activity if user didnt hit ok button
            if (cabletaggui.DialogResult == false) return;

            var tag = cabletaggui.ReturnLetter();
            // Convert.ToInt32 throws on a non-numeric entry, and nothing in this handler catches
            // it.
            int index = Convert.ToInt32(cabletaggui.ReturnNumber());
            var suffix = cabletaggui.ReturnSuffix();

            // format cable tag
            string ttag = index > 9 ? $"{tag}{index.ToString()}{suffix}" : $"{tag}0{index.ToString()}{suffix}";
            
            // get existing cables so we dont create duplicates
            var cablelist = clvm.CableListsItems.Select(c => c.CableNumber).ToList();

            // Every tag the selected cables will take is checked, up to the first one that is
            // already in the list.
            for (int next = index + 1; next < index + CableList_Datagrid.SelectedItems.Count && !cablelist.Contains(ttag); next++)
                ttag = next > 9 ? $"{tag}{next.ToString()}{suffix}" : $"{tag}0{next.ToString()}{suffix}";
            // With number 7 and three selected cables, C07, C08 and C09 are checked. The message
            // names the first one found in the list; if none is found, ttag ends as C09 and the
            // check passes.
            if (cablelist.Contains(ttag))
            {
                MessageBox.Show($"{ttag} already exists in cable list");
                return;
            }

            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            var selectedItems = CableList_Datagrid.SelectedItems;

            // Each cable gets its own document lock and transaction. Because index rises after
            // each cable, the first selected cable takes the dialog's number and the next takes
            // the one after.
            foreach (CableListItem item in selectedItems)
            {
                using (doc.LockDocument())
                {
                    using (ZwSoft.ZwCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        //do for each cable
                        BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                        // Model space is scanned once per selected cable.
                        foreach (ObjectId id in btr)
                        {
                            // go through all the ids if an mtext or polyline
                            if (id.ObjectClass.Name == "AcDbPolyline" || id.ObjectClass.Name == "AcDbMText")
                            {
                                // Polylines and texts are opened for write whether or not they
                                // turn out to match.
                                Entity poly = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                                ResultBuffer xdata = poly.GetXDataForApplication("BELDAVIOAdvancedCabling");
                                if (xdata != null)
                                {
                                    //objects within range with same name as rename cable
                                    bool found = false;
                                    // Every value in the cabling xdata is compared, the
                                    // application name entry included, and one equal value is
                                    // enough to mark the entity.
                                    foreach (TypedValue xtype in xdata)
                                    {
                                        // The whole value must be the cable number, so renaming
                                        // "C1" leaves "C10" and "C11" alone.
                                        if (xtype.Value.ToString() == item.CableNumber)
                                        {
                                            found = true;
                                        }
                                    }
                                    if (found)
                                    {
                                        //existing xdata needs to respect the order so overwrite existing tag with new tag
                                        // to keep the connection
                                        using (ResultBuffer rb = new ResultBuffer())
                                        {
                                            // The cabling xdata is replaced by just the
                                            // application name and this cable's new tag; any
                                            // other values it held are dropped.
                                            rb.Add(new TypedValue(1001, "BELDAVIOAdvancedCabling"));
                                            // The tag is formatted the same way as ttag, using the
                                            // current index.
                                            rb.Add(new TypedValue(1000, index > 9 ? $"{tag}{index.ToString()}{suffix}" : $"{tag}0{index.ToString()}{suffix}"));
                                            poly.XData = rb;
                                        }
                                    }
                                }
                            }

                            // do for all mtexts
                            if (id.ObjectClass.Name != "AcDbMText") continue;
                            var mtext = (MText)tr.GetObject(id, OpenMode.ForWrite);
                            // A text that does not read as this cable number is erased if any
                            // value in its cable types xdata equals the cable number.
                            if (mtext.Text != item.CableNumber)
                            {
                                // get xdata of mtext
                                ResultBuffer xdata = mtext.GetXDataForApplication("GALRIRIOCableTypes");
                                if (xdata != null)
                                {
                                    // if text is cable label use cable xdata to find connected polylines
                                    // if mtext xdata has same xdata as cable polyline xdata delete this mtext
                                    foreach (TypedValue xtype in xdata)
                                    {
                                        if (xtype.Value.ToString() == item.CableNumber)
                                        {
                                            mtext.UpgradeOpen();
                                            mtext.Erase(true);
                                        }
                                    }
                                }
                            }

                            // match cable label to text content
                            if (mtext.Text == item.CableNumber)
                            {
                                var oldXdata = mtext.GetXDataForApplication("BELDAVIOMarkCablesReport");
                                // A plain text that only reads as the cable number is no report label.
                                if (oldXdata == null) continue;
                                // Index 1 holds the label's cable number. Replace swaps every
                                // occurrence of the old number inside that value, so a stored "C1"
                                // becomes "C07".
                                var cableNumberValue = oldXdata.AsArray().ElementAt(1);

                                string tag1 = index > 9
                                ? cableNumberValue.Value.ToString().Replace(item.CableNumber, $"{tag}{index.ToString()}{suffix}")
                                : cableNumberValue.Value.ToString().Replace(item.CableNumber, $"{tag}0{index.ToString()}{suffix}");

                                using (ResultBuffer rb = new ResultBuffer())
                                {
                                    rb.Add(new TypedValue(1001, "BELDAVIOMarkCablesReport"));
                                    rb.Add(new TypedValue(1000, tag1));
                                    // Both ends at indexes 2 and 3 are copied across unchanged;
                                    // any values after them are dropped.
                                    rb.Add(new TypedValue(1000, oldXdata.AsArray().ElementAt(2).Value));
                                    rb.Add(new TypedValue(1000, oldXdata.AsArray().ElementAt(3).Value));
                                    mtext.XData = rb;
                                }
                                // The visible text is set to the same new tag, so the label
                                // matches its stored number and is found under the new name by
                                // later renames.
                                mtext.Contents = tag1;
                            }
                        }

                        tr.Commit();
                    }
                }
                // The index rises even when a cable matched no entity, so its tag is skipped
                // rather than given to the next cable.
                index++;
            }
            // The screen is redrawn first, and then the cable list is reloaded from the drawing so
            // that it shows the new tags.
            ed.UpdateScreen();
            clvm.CableListUpdate();
        }
    }
}
