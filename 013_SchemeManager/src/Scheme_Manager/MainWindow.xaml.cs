/*
 * Event handlers for the SchemeManager window that connect its WPF grids and dialogs to the active
 * ZwCAD drawing, the stored application settings, and Excel and SQLite helpers. Floor-plan paths
 * kept in the floor_plans setting are passed to the trace, route and symbol view models on sync,
 * and replaced with empty lists on clear. Selected cable-list rows drive route tagging of MText
 * labels through xdata and the placement of device info. Note and project-attribute selections
 * zoom the CAD view or redraw canvases. Most handlers that touch the drawing first refresh the
 * shared acDoc field from the active document and return when none is open.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using ZwSoft.ZwCAD.Geometry;
using Path = System.IO.Path;

using Scheme_Manager.Attributes.GUI;
using Scheme_Manager.Attributes.Static;

using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

using Document = ZwSoft.ZwCAD.ApplicationServices.Document;

using MText = ZwSoft.ZwCAD.DatabaseServices.MText;
using Scheme_Manager.CableList;

using Scheme_Manager.Floorplans;
using Scheme_Manager.Notes;
using Scheme_Manager.Parameters.Static;
using Scheme_Manager.Symbol;
using EquipmentItems = raldadex.Classes.EquipmentItems;

namespace Scheme_Manager
{
    public partial class SchemeManager
    {
        /// <summary>
        /// Copies the stored floor-plan paths into a List&lt;string&gt; for the three view models.
        /// Traces, routes and symbols (the symbols together with the source field) are updated in
        /// that order before CheckSymbols runs. With no stored plans, each update receives an empty
        /// list.
        /// </summary>
        private void SyncDWGsBTN_Click(object sender, RoutedEventArgs e)
        {
            var listFloorPlans = new List<string>();
            // The setting is a StringCollection, so each path is copied one by one rather than
            // passed on directly.
            foreach (string filePath in Properties.Settings.Default.floor_plans)
            {
                listFloorPlans.Add(filePath);
            }
            ctvm.CableTraceUpdate(listFloorPlans);
            crvm.CableRouteUpdate(listFloorPlans);
            svm.SmSymbolUpdate(source, listFloorPlans);
            CheckSymbols();
        }

        private void AddDWGsBTN_Click(object sender, RoutedEventArgs e)
        {
            // The chosen drawings are added to the stored floor plans, which sync then reads.
            var dlg = new OpenFileDialog();
            dlg.Title = "Select floor plan drawings";
            dlg.Filter = "Drawings (.dwg)|*.dwg";
            dlg.Multiselect = true;
            if (dlg.ShowDialog() != true) return;
            foreach (string file in dlg.FileNames)
            {
                // Contains keeps a drawing from being stored twice when it is picked again, so
                // sync reads each path only once.
                if (!Properties.Settings.Default.floor_plans.Contains(file))
                    Properties.Settings.Default.floor_plans.Add(file);
            }
            // Without Save, the added paths would last only for this session of the settings
            // object.
            Properties.Settings.Default.Save();
        }

        private void ExportCableRoutesBTN_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Copies the conduit grid's rows into a list and passes them, with the XML files the user
        /// picks, to WorkWithExcel.SaveExcel. Cancelling the dialog exports nothing.
        /// </summary>
        private void ExportConduitsBTN_Click(object sender, RoutedEventArgs e)
        {
            var itemCollection = ConduitsDataGrid.Items;
            var liConduits = new List<CableRoute>();
            var dlg = new OpenFileDialog();

            // Set the dialog title and file type filters
            dlg.Title = "Select all xml files of conduits";

            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML documents (.xml)|*.xml";
            dlg.Multiselect = true;
            var res = dlg.ShowDialog();

            var filenames = new List<string>();
            if (res == true)
            {
                var selectedFiles = dlg.FileNames.ToList();
                // The foreach casts every grid item to CableRoute, so the grid must hold only
                // CableRoute rows.
                foreach (CableRoute items in itemCollection)
                { liConduits.Add(items); }
                Excel.WorkWithExcel.SaveExcel(liConduits, selectedFiles);
            }
        }

        /// <summary>
        /// Tags the MText labels of each selected cable with a route title chosen from the known
        /// cable traces. The title is stored as xdata under the BELDAVIORoutes application. After
        /// that the cable list is refreshed, the screen is redrawn and ScanAgain runs. Any
        /// exception is shown in a message box, and a document or transaction that has already been
        /// committed stays changed.
        /// </summary>
        private void SetCableRoute_Click(object sender, RoutedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            try
            {
                // The dialog offers the model of every cable-trace item as the route choices, so
                // traces must have been loaded (for example by sync) before the list has entries.
                var models = ctvm.CableTraceItems.Select(x => x.Model).ToList();
                var routeDialogWindow = new GUI.SelectCableTrace(models);
                routeDialogWindow.ShowDialog();
                // Closing or cancelling the dialog leaves the drawing untouched.
                if (routeDialogWindow.DialogResult != true) { return; }
                string title = routeDialogWindow.GetRouteTitle();

                var checkedItems = CableList_Datagrid.SelectedItems;
                // Each selected cable gets its own document lock and transaction, so cables
                // processed before a failure stay committed.
                foreach (CableListItem cableInfo in checkedItems)
                {
                    using (acDoc.LockDocument())
                    {
                        using (var tr =
                              acCurDb.TransactionManager.StartTransaction())
                        {
                            var rat = tr.GetObject(acCurDb.RegAppTableId,
                                        ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead)
                                      as ZwSoft.ZwCAD.DatabaseServices.RegAppTable;
                            // Xdata can only be attached under a registered application name. The
                            // table is opened for read and upgraded only when the record has to be
                            // added.
                            if (!rat.Has("BELDAVIORoutes"))
                            {
                                using (var ratr = new ZwSoft.ZwCAD.DatabaseServices.RegAppTableRecord())
                                {
                                    ratr.Name = "BELDAVIORoutes";
                                    rat.UpgradeOpen();
                                    rat.Add(ratr);
                                    tr.AddNewlyCreatedDBObject(ratr, true);
                                }
                            }
                            // Open the Block table for read
                            var acBlkTbl = tr.GetObject(acCurDb.BlockTableId,
                                            ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead)
                                            as ZwSoft.ZwCAD.DatabaseServices.BlockTable;

                            var ms = tr.GetObject(acBlkTbl[ZwSoft.ZwCAD.DatabaseServices.SymbolUtilityServices.BlockModelSpaceName],
                                ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead)
                                as ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord;
                            // Every MText in model space is opened for write, because either
                            // branch below may change it.
                            foreach (var objId in ms)
                            {
                                if (objId.ObjectClass.Name != "AcDbMText") { continue; }
                                MText acEnt = (ZwSoft.ZwCAD.DatabaseServices.MText)tr.GetObject(objId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);

                                // A label whose text is not this cable number is erased when any
                                // of its BELDAVIORoutes xdata values equals the cable number. A label
                                // with no BELDAVIORoutes xdata is left alone.
                                if (acEnt.Text != cableInfo.CableNumber)
                                {
                                    var resultBuffer = acEnt.GetXDataForApplication("BELDAVIORoutes");
                                    if (resultBuffer != null)
                                    {
                                        var enumerator = resultBuffer.GetEnumerator();
                                        while (enumerator.MoveNext())
                                            if (enumerator.Current.Value.ToString() == cableInfo.CableNumber)
                                            {
                                                acEnt.Erase();
                                            }
                                    }
                                    else { continue; }
                                }
                                // An erased label cannot reach this branch, because its text
                                // already differed from the cable number.
                                if (acEnt.Text == cableInfo.CableNumber)
                                {
                                    // Assigning XData with a 1001 group replaces any earlier
                                    // BELDAVIORoutes data on the label, so a label holds one route
                                    // title at a time. For example, choosing "Tray A" after "Tray
                                    // B" leaves only "Tray A".
                                    using (ZwSoft.ZwCAD.DatabaseServices.ResultBuffer rb = new ZwSoft.ZwCAD.DatabaseServices.ResultBuffer())
                                    {
                                        rb.Add(new ZwSoft.ZwCAD.DatabaseServices.TypedValue(1001, "BELDAVIORoutes"));
                                        rb.Add(new ZwSoft.ZwCAD.DatabaseServices.TypedValue(1000, title));

                                        acEnt.XData = rb;
                                    }

                                }

                            }
                            tr.Commit();
                        }
                    }
                }
                // These refreshes run once, after all selected cables are processed. They bring
                // the grids and the drawing display in line with the new xdata.
                clvm.CableListUpdate();
                ZwSoft.ZwCAD.ApplicationServices.Application.UpdateScreen();
                ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
                ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.Regen();
                ScanAgain();
                MessageBox.Show("Cable route has been added successfully!");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Replaces the stored plan list with a new empty collection, saves it, and pushes empty
        /// lists to all three view models so their grids clear at once without a sync.
        /// </summary>
        private void ClearDWGsBTN_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.floor_plans = new System.Collections.Specialized.StringCollection();
            Properties.Settings.Default.Save();
            ctvm.CableTraceUpdate(new List<string>());
            crvm.CableRouteUpdate(new List<string>());
            svm.SmSymbolUpdate(new List<EquipmentItems>(), new List<string>());
        }
        private void CheckSymbols()
        {

        }

        /// <summary>
        /// Copies every symbol row into a list and hands it to WorkWithExcel.SaveExcel. Unlike the
        /// conduit export, no file dialog is shown here.
        /// </summary>
        private void ExportSymbolsBTN_Click(object sender, RoutedEventArgs e)
        {
            var itemCollection = SymbolDatagrid.Items;
            var liSymbols = new List<SmSymbol>();
            foreach (SmSymbol items in itemCollection)
            { liSymbols.Add(items); }

            Excel.WorkWithExcel.SaveExcel(liSymbols);
        }

        /// <summary>
        /// Inserts the text of the selected note into the drawing through
        /// NoteMethods.AddNoteToDrawing. The window is hidden for the duration of that call and
        /// shown again afterwards. The handler does nothing without an active document or a
        /// selected note.
        /// </summary>
        private void AddNoteToDrawing_Click(object sender, RoutedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            Note note = (Note)NotesDatagrid.SelectedItem;
            if (note == null) return;

            Hide();
            NoteMethods.AddNoteToDrawing(note.Text);
            Show();
        }

        /// <summary>
        /// When Autofocus_EQ is checked, this zooms the current view to every model-space block
        /// that has an attribute whose text equals the selected note's Sysname, and it preselects
        /// those blocks. Exceptions are swallowed, so a failed lookup leaves the view and selection
        /// as they were.
        /// </summary>
        private void NotesDatagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null || Autofocus_EQ.IsChecked == false) return;

            try
            {
                ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                ZwSoft.ZwCAD.DatabaseServices.Database database = doc.Database;
                ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;
                Note selectedNote = (Note)NotesDatagrid.SelectedItem;

                var objIDs = new List<ZwSoft.ZwCAD.DatabaseServices.ObjectId>();
                var blockboundaries = new List<ZwSoft.ZwCAD.DatabaseServices.Extents3d>();

                using (ZwSoft.ZwCAD.DatabaseServices.Transaction tr = database.TransactionManager.StartTransaction())
                {

                    // Open the Block table for read
                    var acBlkTbl = tr.GetObject(database.BlockTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as ZwSoft.ZwCAD.DatabaseServices.BlockTable;

                    // Open model space block table record for read
                    var acBlkTblRec = tr.GetObject(acBlkTbl[ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord.ModelSpace], ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord;

                    var allBlocks = new List<ZwSoft.ZwCAD.DatabaseServices.MText>();

                    foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId objId in acBlkTblRec)
                    {
                        if (objId.ObjectClass.Name != "AcDbBlockReference") { continue; }
                        ZwSoft.ZwCAD.DatabaseServices.BlockReference bref = (ZwSoft.ZwCAD.DatabaseServices.BlockReference)tr.GetObject(objId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);

                        ZwSoft.ZwCAD.DatabaseServices.AttributeCollection acAttColl = bref.AttributeCollection;
                        foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId oID in acAttColl)
                        {
                            ZwSoft.ZwCAD.DatabaseServices.AttributeReference oAttRef = tr.GetObject(oID, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as ZwSoft.ZwCAD.DatabaseServices.AttributeReference;
                            // A block is added once for each matching attribute, so a block with
                            // two matching attributes appears twice in both lists. The bounds stay
                            // the same, but blockboundaries.Count grows.
                            if (oAttRef.TextString == selectedNote.Sysname)
                            {
                                objIDs.Add(bref.ObjectId);
                                blockboundaries.Add(bref.GeometricExtents);

                            }
                        }
                    }

                    //calculate extends
                    var minPoint = new ZwSoft.ZwCAD.Geometry.Point3d(blockboundaries.OrderBy(x => x.MinPoint.X).First().MinPoint.X, blockboundaries.OrderBy(x => x.MinPoint.Y).First().MinPoint.Y, 0);
                    // The union box takes the smallest min X and min Y and the largest max X and
                    // max Y over all matches. For example, blocks spanning (0,0)-(10,5) and
                    // (20,10)-(30,15) give (0,0)-(30,15). With no match, First throws and the
                    // catch below ends the handler.
                    var maxPoint = new ZwSoft.ZwCAD.Geometry.Point3d(blockboundaries.OrderByDescending(x => x.MaxPoint.X).First().MaxPoint.X, blockboundaries.OrderByDescending(x => x.MaxPoint.Y).First().MaxPoint.Y, 0);
                    var extent = new ZwSoft.ZwCAD.DatabaseServices.Extents3d(minPoint, maxPoint);

                    var factor = 1.1;
                    // Several matches get a 10% margin. A single match is shown at twice its size,
                    // so it does not fill the screen edge to edge.
                    if (blockboundaries.Count == 1) { factor = 2; }


                    using (ZwSoft.ZwCAD.DatabaseServices.ViewTableRecord view = ed.GetCurrentView())
                    {
                        Matrix3d matWCS2DCS;
                        // This product maps display coordinates to world coordinates for the
                        // current view (plane of the view direction, moved to the target, turned
                        // by the twist). Inverting it gives the world-to-display transform needed
                        // to size the view.
                        matWCS2DCS = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * Matrix3d.Displacement(view.Target - Point3d.Origin) * Matrix3d.PlaneToWorld(view.ViewDirection);
                        matWCS2DCS = matWCS2DCS.Inverse();

                        extent.TransformBy(matWCS2DCS);
                        // Width, height and center are measured in display coordinates. In the
                        // example above, in a top view with no twist and the target at the origin,
                        // the width is 30 × 1.1 = 33, the height is 15 × 1.1 = 16.5 and the center
                        // is (15, 7.5).
                        view.Width = (extent.MaxPoint.X - extent.MinPoint.X) * factor;
                        view.Height = (extent.MaxPoint.Y - extent.MinPoint.Y) * factor;
                        view.CenterPoint = new Point2d((extent.MaxPoint.X + extent.MinPoint.X) / 2.0, (extent.MaxPoint.Y + extent.MinPoint.Y) / 2.0);
                        ed.SetCurrentView(view);
                    }

                    ZwSoft.ZwCAD.EditorInput.SelectionSet selSet = ZwSoft.ZwCAD.EditorInput.SelectionSet.FromObjectIds(objIDs.ToArray());
                    // The implied selection leaves the matched blocks picked for the next editor
                    // command.
                    acDoc.Editor.SetImpliedSelection(selSet);

                    tr.Commit();
                }
            }


            catch (Exception) { }

        }

        /// <summary>
        /// For each selected cable, a label is looked up at the input-side device and given the
        /// output device's Sysname with "IN". Then a label at the output-side device is given the
        /// input device's Sysname with "OUT", so each end names the device at the other end.
        /// </summary>
        private void AddDeviceInfoToDrawing_Click(object sender, RoutedEventArgs e)
        {
            var checkedItems = CableList_Datagrid.SelectedItems;
            foreach (CableListItem cableInfo in checkedItems)
            {
                ZwSoft.ZwCAD.DatabaseServices.ObjectId objectFrom = FindLabel(cableInfo.CableNumber, cableInfo.SysnameIn);
                CableLinesMethods.AddDeviceInfo(cableInfo.CableNumber, objectFrom, cableInfo.SysnameOut, "IN");
                ZwSoft.ZwCAD.DatabaseServices.ObjectId objectTo = FindLabel(cableInfo.CableNumber, cableInfo.SysnameOut);
                CableLinesMethods.AddDeviceInfo(cableInfo.CableNumber, objectTo, cableInfo.SysnameIn, "OUT");
            }
        }

        /// <summary>
        /// Exports all project-attribute rows to Excel, using the file path of the acDoc field as
        /// it was last set by another handler. The active document is not read again here.
        /// </summary>
        private void ExportExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            var itemCollection = ProjectAttributesDataGrid.Items;
            var liDevices = new List<Attributes.Classes.ProjectAttributeItem>();
            foreach (Attributes.Classes.ProjectAttributeItem items in itemCollection) { liDevices.Add(items); }
            string filePath = ProjectAttributesMethods.GetActiveFilePath(acDoc.Database);
            Attributes.Excel.ProjectAttributesExcel.ExportToExcelProjectAttributes(liDevices, filePath);
        }

        private void ProjectAttributesDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            string filePath = ProjectAttributesMethods.GetActiveFilePath(acDoc.Database);
            // An empty path from GetActiveFilePath stops the redraw; the canvas keeps its previous
            // content.
            if (filePath == "") return;

            try
            {
                ProjectAttributesMethods.DrawOnCanvas(MainCanvas, ManufacturerLabel, filePath, ProjectAttributesDataGrid);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Saves the canvas values for the selected project attribute and sets the manufacturer
        /// label to its Sysname. With no row selected the cast yields null, and the resulting
        /// exception is reported through the message box.
        /// </summary>
        private void SaveParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filePath = ProjectAttributesMethods.GetActiveFilePath(acDoc.Database);
                var currentProjectAtributes = (Attributes.Classes.ProjectAttributeItem)ProjectAttributesDataGrid.SelectedItem;
                ManufacturerLabel.Content = currentProjectAtributes.Sysname;
                ProjectAttributesMethods.SaveParameters(MainCanvas, filePath, currentProjectAtributes);
                MessageBox.Show("Parameters saved");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong! \n" + ex.Message);
            }
        }

        private void ShowParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            string filePath = ProjectAttributesMethods.GetActiveFilePath(acDoc.Database);
            // The project-attributes database is created from the path before the empty-path
            // check, so that call also receives an empty path.
            ProjectAttributesMethods.CreateProjectAttributesDataBase(filePath);
            if (filePath == "") return;

            //create table if it does not exist yet
            string query1 =
                       @"CREATE TABLE IF NOT EXISTS Parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))";
            // The parameters database sits in the folder that GetActiveFilePath returns. IF NOT
            // EXISTS keeps existing parameter rows when the table is already there.
            SoftDatabase.RunQuery(@"Data Source=" + filePath + @"\GalririoParameters.sqlite3", query1);

            // The dialog edits that same SQLite file. The canvas is redrawn afterwards, so
            // parameters added in the dialog appear right away.
            var paramList = new Attributes.GUI.ParametersList(filePath, "GalririoParameters.sqlite3");
            paramList.ShowDialog();

            try
            {
                ProjectAttributesMethods.DrawOnCanvas(MainCanvas, ManufacturerLabel, filePath, ProjectAttributesDataGrid);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Finds connector endpoints used by more than one cable. Each end is keyed as "Sysname
        /// Port Connector", and both ends share one dictionary, so an input end equal to another
        /// cable's output end counts as a repeat too.
        /// </summary>
        private void FIndIncorrectConnectors_BTN_Click(object sender, RoutedEventArgs e)
        {
            var OList = clvm.CableListsItems;

            var cables = new Dictionary<string, int>();
            var err = new List<string>();

            foreach (CableListItem item in clvm.CableListsItems)
            {
                string textOut = $"{item.SysnameOut} {item.PortOut} {item.ConnectorOut}";
                string textIn = $"{item.SysnameIn} {item.PortIn} {item.ConnectorIn}";

                // Only the second and later cables that reach an endpoint turn Yellow. For
                // example, if cables A and B both have output "SW1 1 RJ45", A keeps its color, B
                // turns Yellow and the key reaches 2.
                if (cables.ContainsKey(textOut))
                {
                    cables[textOut] += 1;
                    item.CableColor = "Yellow";
                }
                else
                {
                    cables.Add(textOut, 1);
                }

                if (cables.ContainsKey(textIn))
                {
                    cables[textIn] += 1;
                    item.CableColor = "Yellow";
                }
                else
                {
                    cables.Add(textIn, 1);
                }
            }

            // Every key seen more than once is reported once, however many repeats it had. With no
            // repeats the message box shows empty text.
            foreach (var entry in cables)
            {
                if (entry.Value > 1)
                {
                    err.Add(entry.Key);
                }
            }

            // UpdateLayout lets the grid pick up the changed CableColor values before the message
            // box blocks.
            CableList_Datagrid.UpdateLayout();
            MessageBox.Show(string.Join("\n", err));
        }

        /// <summary>
        /// Collects the Sysnames of the selected project-attribute rows and asks which parameters
        /// to include. If the dialog is confirmed, a table of those devices and parameters is drawn
        /// in the drawing.
        /// </summary>
        private void DrawProjectAttributeTable_Click(object sender, RoutedEventArgs e)
        {
            List<string> devices = new List<string>();

            // Devices are read before the active-document check, so the selection is taken even
            // when the handler then returns.
            foreach (Attributes.Classes.ProjectAttributeItem item in ProjectAttributesDataGrid.SelectedItems)
            {
                devices.Add(item.Sysname);
            }

            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            string filePath = ProjectAttributesMethods.GetActiveFilePath(acDoc.Database);

            var attributesDialog = new AttributesToExport(filePath);
            attributesDialog.ShowDialog();

            if (attributesDialog.DialogResult == true)
            {
                List<string> parameters = attributesDialog.GetSelectedParameters();

                // The window stays hidden while DrawTable runs and is shown again when it returns.
                Hide();
                Attributes.Drawing.Table.DrawTable(parameters, devices, filePath);
                Show();
            }
        }

        /// <summary>
        /// Opens the color legend dialog, but only while a drawing is active.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            var legend = new ColorLegend();


            legend.ShowDialog();
        }

        /// <summary>
        /// Opens the cable-list color legend under the same active-drawing condition as the other
        /// legend.
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            var legend = new ColorLegend_CL();

            legend.ShowDialog();
        }

        /// <summary>
        /// Redraws the parameters canvas for the selected row from a fixed shared-library folder,
        /// not from the active drawing's path. Errors are shown in a message box.
        /// </summary>
        private void ParametersDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string filePath = @"C:\Users\Public\SharedLibrary";
                ParametersMethods.DrawParametersOnCanvas(MainCanvasParameters, ManufacturerLabelParameters, filePath, ParametersDataGrid);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Builds a new list of the 14 cable layer names on each call, so a caller can change its
        /// copy without affecting other callers.
        /// </summary>
        public static List<string> GetLayers()
        {

            var layers = new List<string>
                    {
                     "VideoA",
                     "VideoD",
                     "AudioA",
                     "AudioD",
                     "LAN",
                     "CTRL",
                     "PWR",
                     "Sync",
                     "Fibre",
                     "Data",
                     "PoE",
                     "RF",
                     "Hybrid",
                     "Intercom"
                    };

            return layers;
        }
    }
}
