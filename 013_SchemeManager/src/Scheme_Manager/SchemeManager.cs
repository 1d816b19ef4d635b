/*
 * Event handlers for the Scheme Manager window that connect its WPF data grids to the active ZwCAD
 * drawing. The cable-list handlers export the grid rows to Excel, with trace lengths keyed by
 * model. Other cable-list handlers find the MText cable labels whose text equals the selected
 * cable number, select them and zoom the editor view onto them or onto a nearby device block. The
 * equipment and assignment handlers open rack properties, delete assignments, add assignment text
 * or refresh the assignment view model, and then rescan. The handlers share the acDoc field and
 * the clvm, ctvm and asvm view models, and several of them discard any exception they catch.
 */
using System.Windows;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using AcApp = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwSoft.ZwCAD.EditorInput;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Concurrent;
using System.Xaml;
using Scheme_Manager.Excel;
using System.Windows.Controls.Primitives;
using Scheme_Manager.Floorplans;
using Scheme_Manager.CableList;
using EquipmentItems = raldadex.Classes.EquipmentItems;
using Assignment = raldadex.Classes.Assignment;
using System.ComponentModel;
using Scheme_Manager.Racks;
using System.Windows.Input;
using Scheme_Manager.Assignments;
using DataGrid = System.Windows.Controls.DataGrid;

namespace Scheme_Manager
{
    /// <summary>
    /// Interaction logic for SchemeManager.xaml
    /// </summary>
    public partial class SchemeManager : System.Windows.Window
    {
        private void ExportCab_BTN_Click(object sender, RoutedEventArgs e)
        {
            // acDoc is re-read from the active document on every click, so with no drawing open
            // the export does nothing.
            acDoc = AcApp.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            // The cable list view model is refreshed before the grid items are copied, so the
            // export sees whatever the grid holds after this call.
            clvm.CableListUpdate();
            ItemCollection itc = CableList_Datagrid.Items;
            List<Scheme_Manager.CableList.CableListItem> listItems = new List<Scheme_Manager.CableList.CableListItem>();
            // Every entry in the grid's Items must be a CableListItem, or this cast throws and the
            // export stops before anything is written.
            foreach (Scheme_Manager.CableList.CableListItem item in itc)
            {
                listItems.Add(item);
            }

            // These 13 names are passed to the exporter in this order together with "N"; how they
            // map to columns is decided by ExportDataGridToExcel.
            List<String> attributes = new List<String>();
            attributes.Add("CableNumber");
            attributes.Add("SysnameOut");
            attributes.Add("ConnectorOut");
            attributes.Add("PortOut");
            attributes.Add("LocationOut");
            attributes.Add("ModelOut");
            attributes.Add("SysnameIn");
            attributes.Add("ConnectorIn");
            attributes.Add("PortIn");
            attributes.Add("LocationIn");
            attributes.Add("ModelIn");
            attributes.Add("CableType");
            attributes.Add("CableLength");

            Dictionary<String, String> lengthFeetDict = new Dictionary<String, String>();
            // The indexer is used instead of Add, so a repeated model overwrites the earlier
            // length rather than throwing.
            foreach (var item in ctvm.CableTraceItems) {
                // Traces that share a model keep the last one's length.
                lengthFeetDict[item.Model] = item.Length;
            }

            WorkWithExcel.ExportDataGridToExcel(listItems, "N", attributes, "Cable List", lengthFeetDict);

        }

        private void BeginningOfLine_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no row selected, cli is null and reading CableNumber throws; the empty
                // catch then turns the click into a no-op. The same applies if no label is found.
                CableListItem cli = (CableListItem)CableList_Datagrid.SelectedItem;
                // The start of a cable is located near the device whose name equals the row's
                // SysnameOut.
                GoToLabel(cli.CableNumber, cli.SysnameOut);
            }
            catch (System.Exception)
            {
            }
        }

        private void EndOfLine_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CableListItem cli = (CableListItem)CableList_Datagrid.SelectedItem;
                // The end of a cable uses SysnameIn, so the search runs near the receiving device.
                GoToLabel(cli.CableNumber, cli.SysnameIn);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Finds the label of CableNumber that lies closest to a device named Sysname, selects only
        /// that label and zooms to the device, then returns the label's id. If no label-device pair
        /// is closer than 10000 units, closestMText stays null, the ObjectId read throws, and the
        /// callers catch it.
        /// </summary>
        private ObjectId GoToLabel(string CableNumber, string Sysname)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (doc == null) return ObjectId.Null;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            List<BlockReference> deviceBlocks = new List<BlockReference>();
            ObjectId labelId = new ObjectId();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt =
                  tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord ms_space =
                    tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead)
                  as BlockTableRecord;
                foreach (ObjectId id in ms_space)
                {
                    // Comparing the runtime class name avoids opening entities that are not block
                    // references, which would also fail the cast below.
                    if (!(id.ObjectClass.Name == "AcDbBlockReference")) continue;
                    BlockReference br = (BlockReference)tr.GetObject(id, OpenMode.ForRead);
                    ZwSoft.ZwCAD.DatabaseServices.AttributeCollection attCol = br.AttributeCollection;
                    //Collect each block whose name attribute matches the system name
                    foreach (ObjectId arId in attCol)
                    {
                        AttributeReference aRef =
                          (AttributeReference)tr.GetObject(arId,
                                                           OpenMode.ForRead);
                        // A block is added once for each matching attribute, so a block carrying
                        // two matching tags appears twice; this does not change the minimum
                        // distance found.
                        if ((aRef.Tag == "SYSNAME" || aRef.Tag == "PATCHNAME" || aRef.Tag == "TERMNAME") && aRef.TextString.Equals(Sysname))
                                    deviceBlocks.Add(br);
                    }
                }
                //Gather all cable labels from drawing
                List<MText> allCableLabels = new List<MText>();
                // Each returned id is opened in this transaction and cast to MText, so every id
                // must refer to an MText entity.
                List<ObjectId> cableIds = Scheme_Manager.CableList.CableLinesMethods.GetAllCableLabels("BELDAVIOMarkCablesReport");
                foreach (ObjectId id in cableIds) { 
                    MText mt = (MText)tr.GetObject(id, OpenMode.ForRead);
                    if (mt.Text == CableNumber) allCableLabels.Add(mt);
                }
                MText closestMText = null;
                BlockReference closestDevice = null;
                // Only pairs closer than 10000 drawing units qualify. For example, a label at
                // (0,0) and a device at (3,4) give a distance of 5 and are chosen; a later pair
                // also at 5 does not replace them, because the comparison is strict, so ties keep
                // the first pair.
                double closestdistance = 10000;
                foreach (MText mt in allCableLabels) {
                    foreach (BlockReference br in deviceBlocks) {
                        if (closestdistance > mt.Location.DistanceTo(br.Position)) {
                            closestdistance = mt.Location.DistanceTo(br.Position);
                            closestMText = mt;
                            closestDevice = br;
                        }
                    }
                }
                List<ObjectId> ids = new List<ObjectId>();
                ids.Add(closestMText.ObjectId);
                labelId = closestMText.ObjectId;
                SelectionSet ss = SelectionSet.FromObjectIds(ids.ToArray());
                // Setting the implied selection makes the chosen label the editor's pickfirst
                // selection.
                ed.SetImpliedSelection(ss);
                ids.Clear();
                // The view is fitted to the device block's extents, not to the label, so the label
                // is shown in the context of its device.
                SetViewToBlock(closestDevice.GeometricExtents, ed);
                //select closest cable label and set view to it
                tr.Commit();
                return labelId;
            }
        }

        /// <summary>
        /// Runs the same nearest label-to-device search as the two-argument GoToLabel but leaves
        /// the selection and the view unchanged, returning only the label's id. It throws in the
        /// same way when no pair lies within 10000 units.
        /// </summary>
        private ObjectId FindLabel(string CableNumber, string Sysname)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (doc == null) return ObjectId.Null;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            List<BlockReference> deviceBlocks = new List<BlockReference>();
            ObjectId labelId = new ObjectId();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt =
                  tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord ms_space =
                    tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead)
                  as BlockTableRecord;
                foreach (ObjectId id in ms_space)
                {
                    if (!(id.ObjectClass.Name == "AcDbBlockReference")) continue;
                    BlockReference br = (BlockReference)tr.GetObject(id, OpenMode.ForRead);
                    ZwSoft.ZwCAD.DatabaseServices.AttributeCollection attCol = br.AttributeCollection;
                    //Collect each block whose name attribute matches the system name
                    foreach (ObjectId arId in attCol)
                    {
                        AttributeReference aRef =
                          (AttributeReference)tr.GetObject(arId,
                                                           OpenMode.ForRead);
                        if ((aRef.Tag == "SYSNAME" || aRef.Tag == "PATCHNAME" || aRef.Tag == "TERMNAME") && aRef.TextString.Equals(Sysname))
                            deviceBlocks.Add(br);
                    }
                }
                //Gather all cable labels from drawing
                List<MText> allCableLabels = new List<MText>();
                List<ObjectId> cableIds = Scheme_Manager.CableList.CableLinesMethods.GetAllCableLabels("BELDAVIOMarkCablesReport");
                foreach (ObjectId id in cableIds)
                {
                    MText mt = (MText)tr.GetObject(id, OpenMode.ForRead);
                    if (mt.Text == CableNumber) allCableLabels.Add(mt);
                }
                MText closestMText = null;
                BlockReference closestDevice = null;
                double closestdistance = 10000;
                foreach (MText mt in allCableLabels)
                {
                    foreach (BlockReference br in deviceBlocks)
                    {
                        if (closestdistance > mt.Location.DistanceTo(br.Position))
                        {
                            closestdistance = mt.Location.DistanceTo(br.Position);
                            closestMText = mt;
                            closestDevice = br;
                        }
                    }
                }
                List<ObjectId> ids = new List<ObjectId>();
                ids.Add(closestMText.ObjectId);
                labelId = closestMText.ObjectId;
                tr.Commit();
                return labelId;
            }
        }

        private void SelectLabels_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit false stops the handler; an
            // indeterminate state still proceeds.
            if (Autofocus_CL.IsChecked == false) return;
            try
            {
                CableListItem cli = (CableListItem)CableList_Datagrid.SelectedItem;
                // The single-argument overload selects every label carrying this cable number,
                // regardless of device.
                GoToLabel(cli.CableNumber);

            }
            catch (System.Exception)
            {
            }
        }

        private void CableList_Datagrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking a row runs the same autofocus path as SelectLabels_Click.
            if (Autofocus_CL.IsChecked == false) return;
            try
            {
                CableListItem cli = (CableListItem)CableList_Datagrid.SelectedItem;
                GoToLabel(cli.CableNumber);

            }
            catch (System.Exception ex)
            {
                var errorMessage = ex.Message;
            }
        }
        //Selects the labels of the cable and zooms to them
        private void GoToLabel(String CableNumber)
        {
            // doc is not checked for null, so with no document open the next line throws and the
            // calling handler's catch absorbs it.
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt =
                  tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord ms_space =
                    tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead)
                  as BlockTableRecord;
                List<MText> cableLabels = new List<MText>();
                List<ObjectId> cableIds = Scheme_Manager.CableList.CableLinesMethods.GetAllCableLabels("BELDAVIOMarkCablesReport");
                foreach (ObjectId id in cableIds)
                {
                    MText mt = (MText)tr.GetObject(id, OpenMode.ForRead);
                    // Labels are matched by exact text, so a label whose text differs from the
                    // cable number in any way is not found.
                    if (mt.Text == CableNumber) cableLabels.Add(mt);
                }

                List<ObjectId> cableLabelsAsObject = new List<ObjectId>();
                foreach (MText cableLabel in cableLabels)
                {
                    cableLabelsAsObject.Add(cableLabel.ObjectId);

                }

                // The zoom area is the union of the first two matching labels, which usually
                // covers both ends of the cable. Any further labels are still selected but do not
                // affect the zoom.
                Extents3d ext = new Extents3d();
                try
                {
                    ext.AddExtents(cableLabels.ElementAt(0).GeometricExtents);
                    // With only one label this call throws. The first label's extents were already
                    // added, so the catch adds them again with no effect on the result. With no
                    // labels at all the catch throws too, and the exception reaches the caller.
                    ext.AddExtents(cableLabels.ElementAt(1).GeometricExtents);
                }
                catch (System.Exception)
                {
                    ext.AddExtents(cableLabels.ElementAt(0).GeometricExtents);
                }

                SelectionSet ss = SelectionSet.FromObjectIds(cableLabelsAsObject.ToArray());

                ed.SetImpliedSelection(ss);
                cableLabelsAsObject.Clear();

                //Set current view at block's position
                SetViewToBlock(ext, ed);
                tr.Commit();
            }
        }

        //Sets the current view on found block
        private void SetViewToBlock(Extents3d ext, Editor ed)
        {
            using (ViewTableRecord view = ed.GetCurrentView())
            {
                Matrix3d matWCS2DCS;
                // The matrix maps display coordinates to world coordinates: it rotates by the
                // negative view twist about the view direction through the target, moves to the
                // target, and applies the plane-to-world transform for the view direction.
                // Inverting it gives the world-to-display transform needed for the extents.
                matWCS2DCS = Matrix3d.Rotation(-view.ViewTwist,
                                                              view.ViewDirection,
                                                              view.Target)
                              * Matrix3d.Displacement(
                                             view.Target -
                                             Point3d.Origin)
                              * Matrix3d.PlaneToWorld(
                                             view.ViewDirection);
                matWCS2DCS = matWCS2DCS.Inverse();
                // After this transform the extents are an axis-aligned box in display coordinates,
                // so their X and Y spans can be used directly as view width and height.
                ext.TransformBy(matWCS2DCS);

                // Doubling the size leaves a margin around the object. For example, extents from
                // (0,0) to (10,4) give a 20 by 8 view centred at (5,2).
                view.Width = 2 * (ext.MaxPoint.X - ext.MinPoint.X);
                view.Height = 2 * (ext.MaxPoint.Y - ext.MinPoint.Y);
                view.CenterPoint
                  = new Point2d((ext.MaxPoint.X + ext.MinPoint.X) / 2,
                                 (ext.MaxPoint.Y + ext.MinPoint.Y) / 2);
                ed.SetCurrentView(view);
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only equipment of type "Rack" is handled. With no selection, the null reference
                // on Type is caught and the click is ignored.
                EquipmentItems currEquipment = (EquipmentItems)Equipment_Datagrid.SelectedItem;
                if (currEquipment.Type == "Rack")
                {
                    // ScanAgain runs only after the ChangeRackProperties constructor returns.
                    ChangeRackProperties crp = new ChangeRackProperties(currEquipment.Sysname);
                    ScanAgain();
                } else return;
            }
            catch (System.Exception)
            {

            }
        }

        private void Location_BTN_Click(object sender, RoutedEventArgs e)
        {
        }

        private void DeleteAssignment_Click(object sender, RoutedEventArgs e)
        {
            acDoc = AcApp.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            // SelectedItems can hold several rows, and each one is cast to Assignment as it is
            // enumerated.
            System.Collections.IList items = Assignment_Datagrid.SelectedItems;
            foreach (Assignment a in items) { 
                // Every selected assignment is deleted before the view model and the drawing scan
                // are refreshed, so the grid updates once after all deletions.
                Scheme_Manager.Assignments.AssignmentMethods.DeleteAssignment(a, "GALRIRIOEquipmentAssignment");
            }
            // The assignment list is refreshed before ScanAgain runs.
            asvm.UpdateAssignments();
            ScanAgain();
        }

        private void AddTextToDrawing_Click(object sender, RoutedEventArgs e)
        {
            acDoc = AcApp.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            System.Collections.IList items = Assignment_Datagrid.SelectedItems;
            foreach (Assignment a in items)
            {
                // Text is added for each selected assignment, and no refresh follows, so the grids
                // stay as they were.
                Scheme_Manager.Assignments.AssignmentMethods.AddTextToDrawing(a, "GALRIRIOEquipmentAssignmentInformation");
            }
        }

        private void Assign_ScanAgain_Click(object sender, RoutedEventArgs e)
        {
            acDoc = AcApp.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            // Only the assignment view model is refreshed here; ScanAgain is not called.
            asvm.UpdateAssignments();

        }

        private void Assignment_Datagrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            acDoc = AcApp.DocumentManager.MdiActiveDocument;
            if (acDoc == null || Autofocus_A.IsChecked == false) return;
            
            try
            {
                // The as cast gives null when the selected item is missing or is not an
                // Assignment, and that null is passed to GoToAssignment.
                Assignment currAssignment = Assignment_Datagrid.SelectedItem as Assignment;
                AssignmentMethods.GoToAssignment(currAssignment);

            }
            catch (System.Exception ex)
            {
                var errorMessage = ex.Message;
            }
        }

        private void CableList_Datagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
