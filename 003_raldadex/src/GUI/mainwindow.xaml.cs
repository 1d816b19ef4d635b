/*
 * Runs the main WPF window inside ZwCAD. It lists the active drawing's cable routes, cable traces
 * and block symbols in three data grids, shows a tree of DWG files from a chosen folder, and shows
 * a tree of models read from an XML file. The constructor captures the active Document, its
 * Database and its Editor once, and every handler works through those three fields, so the window
 * stays tied to the drawing that was active when it opened. Grid selection handlers read entities
 * in a read-only transaction, select them in the editor and zoom to their combined extents. Edit
 * handlers lock the document, change entities in one transaction, then refresh the matching view
 * model and redraw the screen. The DWG folder and XML paths persist in application settings, and a
 * shared library folder supplies per-manufacturer files that are queried through SQLite for model
 * names.
 */
using raldadex.Classes;
using raldadex.Excel;
using raldadex.XML;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WK.Libraries.BetterFolderBrowserNS;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using static raldadex.CAD.ImportBlocks;
using ZwSoft.ZwCAD.Geometry;
using System.Runtime.CompilerServices;
using Path = System.IO.Path;
using System.Runtime.Remoting.Messaging;
using System.Collections;
using raldadex.CAD;
using System.Data;
using System.Xml;
using ZwSoft.ZwCAD.Colors;
using DocumentFormat.OpenXml.Drawing.Diagrams;
using raldadex.SQLite;
using DotNetKit.Windows.Controls;
using System.Windows.Media;

namespace raldadex.GUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Bare file names from the top level of the DWG folder, refilled whenever
        /// GetInitialForTreeView loads a folder.
        /// </summary>
        private List<string> _files = new List<string>();
        /// <summary>
        /// Model names for the chosen manufacturer; ModelCombobox is given this list as its
        /// ItemsSource after each manufacturer change.
        /// </summary>
        private List<string> _models = new List<string>();
        /// <summary>
        /// File names, with extensions, from the shared library folder; the combobox shows them
        /// with the extension stripped.
        /// </summary>
        private List<string> _manufacturers = new List<string>();
        /// <summary>
        /// Snapshot of the row's attribute values taken in BeginningEdit, so CellEditEnding writes
        /// an attribute only when its text actually changed.
        /// </summary>
        private string _sysname = "";
        private string _note = "";
        private string _location = "";
        /// <summary>
        /// View models behind the route, trace and symbol grids; handlers call their Update methods
        /// after changing the drawing so the grids match it again.
        /// </summary>
        private CableRouteViewModel crvm;
        private CableTraceViewModel ctvm;
        private SymbolViewModel svm;
        /// <summary>
        /// Set once in the constructor and never refreshed, so handlers keep acting on this drawing
        /// even if another document becomes active.
        /// </summary>
        private Document doc;
        private Database db;
        private Editor ed;
        /// <summary>
        /// Matches any run of characters other than digits and the dot: "3" and "." pass, while "a"
        /// or ":" match and are therefore rejected.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9.]+"); //regex that matches disallowed text
        /// <summary>
        /// The route and trace grids receive their view models before the document check. With no
        /// active document the constructor returns early, leaving db, ed, svm, the model tree, the
        /// DWG tree and the manufacturer list unset.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            crvm = new CableRouteViewModel();
            CableRoutesDataGrid.DataContext = crvm;
            ctvm = new CableTraceViewModel();
            CableTracesDataGrid.DataContext = ctvm;
            doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            db = doc.Database;
            ed = doc.Editor;

            // The model tree is loaded only when a saved XML path exists on disk; otherwise it
            // stays empty until a file is created or selected.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.PathToXMLRoutes) &&
                    File.Exists(Properties.Settings.Default.PathToXMLRoutes))
            {
                XML.XML.LoadXML(ModelsTreeView, Properties.Settings.Default.PathToXMLRoutes);
            }

            // Passing true reuses the saved DWG folder when it still exists and shows the folder
            // dialog only when it does not.
            GetInitialForTreeView(true);

            svm = new SymbolViewModel();
            SymbolsDataGrid.DataContext = svm;
            // Directory.GetFiles throws if this folder does not exist, and the constructor does
            // not catch that exception.
            _manufacturers = GetFilesFromFolder(@"C:\Users\Public\SharedLibrary");
            ManufacturerCombobox.ItemsSource = _manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            ModelsTreeView.Items.IsLiveSorting = true;

        }
        /// <summary>
        /// Adds up the Length of every selected route and shows the sum; for example, lengths 12.5
        /// and 7.5 display "20", and an empty selection displays "0".
        /// </summary>
        private void SelectedCableRoutesLength()
        {
            System.Collections.IList items = CableRoutesDataGrid.SelectedItems;

            double total = 0;
            foreach (var item in items)
            {
                Classes.CableRoute cableroute = (Classes.CableRoute)item;
                total = total + Convert.ToDouble(cableroute.Length);
            }
            SelectedLengthTextBlock.Text = total.ToString();
        }
        private void CableRoutesDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stops if the captured drawing has been closed since the window opened.
            if (doc.IsDisposed) return;
            try
            {
                IList items = CableRoutesDataGrid.SelectedItems;
                List<Classes.CableRoute> selectedItems = new List<Classes.CableRoute>();
                foreach (Classes.CableRoute item in items)
                {
                    selectedItems.Add(item);
                }
                List<ObjectId> elements = new List<ObjectId>();
                List<Extents3d> extentList = new List<Extents3d>();
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (Classes.CableRoute item in selectedItems)
                    {
                        // Routes are resolved through their hex handle in UniqueId rather than
                        // their ObjectId.
                        ObjectId id = GetObjectIdFromHandle(item.UniqueId);
                        Polyline pl = (Polyline)tr.GetObject(id, OpenMode.ForRead);
                        extentList.Add(pl.GeometricExtents);
                        elements.Add(id);
                    }
                    tr.Commit();
                }
                // Merges all extents into one box from the smallest min X and Y and the largest
                // max X and Y, with Z flattened to 0. For example, (0,0)-(10,5) and (4,-2)-(8,3)
                // give (0,-2)-(10,5). With no selection First() throws, and the empty catch leaves
                // the selection and view unchanged.
                Point3d min = new Point3d(extentList.OrderBy(x => x.MinPoint.X).First().MinPoint.X, extentList.OrderBy(x => x.MinPoint.Y).First().MinPoint.Y, 0);
                Point3d max = new Point3d(extentList.OrderByDescending(x => x.MaxPoint.X).First().MaxPoint.X, extentList.OrderByDescending(x => x.MaxPoint.Y).First().MaxPoint.Y, 0);
                Extents3d ext = new Extents3d(min, max);
                var ss = SelectionSet.FromObjectIds(elements.ToArray());
                // Makes the entities the editor's pickfirst selection, so they show as selected in
                // the drawing.
                ed.SetImpliedSelection(ss);
                SetViewToBlock(ext, ed);
            }
            catch (Exception)
            {
            }

            // Sits outside the try, so the length total updates even when the zoom fails or
            // nothing is selected.
            SelectedCableRoutesLength();
        }

        /// <summary>
        /// Parses the handle as hexadecimal, so "2A" becomes 42; text that is not hex makes Convert
        /// throw, and the caller's catch handles it.
        /// </summary>
        private ObjectId GetObjectIdFromHandle(string uniqueId)
        {
            long iDecVal = Convert.ToInt64(uniqueId, 16);
            Handle handle = new Handle(iDecVal);
            ObjectId ObjId = db.GetObjectId(false, handle, 0);

            return ObjId;
        }
        /// <summary>
        /// Zooms the current view so the given world extents fill it with a margin; it does nothing
        /// once the document is disposed.
        /// </summary>
        private void SetViewToBlock(Extents3d ext, Editor ed)
        {
            if (doc.IsDisposed) return;
            using (ViewTableRecord v = ed.GetCurrentView())
            {
                // This product maps display coordinates of the view to world coordinates. Its
                // inverse moves the world extents into the view's own plane, so width and height
                // are measured as they appear on screen, even in a twisted or non-plan view.
                Matrix3d UCStoWCS = (Matrix3d.Rotation(-v.ViewTwist, v.ViewDirection, v.Target)
                    * Matrix3d.Displacement(v.Target - Point3d.Origin)
                    * Matrix3d.PlaneToWorld(v.ViewDirection)).Inverse();
                ext.TransformBy(UCStoWCS);
                // The 1.5 factor adds a margin: extents 100 units wide give a view 150 wide,
                // leaving 25 on each side of the centred box.
                v.Width = 1.5 * (ext.MaxPoint.X - ext.MinPoint.X);
                v.Height = 1.5 * (ext.MaxPoint.Y - ext.MinPoint.Y);
                v.CenterPoint = new Point2d((ext.MaxPoint.X + ext.MinPoint.X) / 2D, (ext.MaxPoint.Y + ext.MinPoint.Y) / 2D);
                ed.SetCurrentView(v);
            }
            return;
        }
        /// <summary>
        /// The window is hidden while the selected model item is read and CT is constructed. Any
        /// failure, including having no tree selection, is swallowed, and the route grid is
        /// refreshed before the window reappears.
        /// </summary>
        private void AssignModelBTN_Click(object sender, MouseButtonEventArgs e)
        {
            this.Hide();
            XML.XMLItem model = null;
            try
            {
                model = XML.XML.GetXMLItem(ModelsTreeView);
                CT cT = new CT(model);
            }
            catch (Exception)
            {
            }

            crvm.CableRouteUpdate();
            ed.UpdateScreen();
            this.Show();
        }
        /// <summary>
        /// Chooses the DWG folder and then rebuilds the file list and the tree. With initial false,
        /// as from ChangeFolderBTN, the dialog is always shown.
        /// </summary>
        private void GetInitialForTreeView(bool initial)
        {
            if (string.IsNullOrEmpty(Properties.Settings.Default.PathToDWGFolder)
                    || !Directory.Exists(Properties.Settings.Default.PathToDWGFolder) || !initial)
            {
                // Create an instance to represent the dialog.
                var fbd = new BetterFolderBrowser();

                // Optional settings
                fbd.Title = "Select folder...";
                fbd.RootFolder = @"C:\";
                // Multiselect is enabled, but only SelectedFolder is read afterwards.
                fbd.Multiselect = true;

                // Show the dialog.
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The chosen folder is saved to settings before the tree is built, so it
                    // becomes the default the next time the window opens.
                    string folder = fbd.SelectedFolder;
                    Properties.Settings.Default.PathToDWGFolder = folder;
                    Properties.Settings.Default.Save();
                }
                else
                {
                    // Cancelling keeps the previous folder and tree untouched.
                    return;
                }
            }

            _files = GetFilesFromFolder(Properties.Settings.Default.PathToDWGFolder);
            ListDirectory(DWGTreeView, Properties.Settings.Default.PathToDWGFolder);
        }
        /// <summary>
        /// Replaces the whole tree with one root node built five levels deep.
        /// </summary>
        void ListDirectory(TreeView treeView, string path)
        {
            treeView.Items.Clear();


            var rootDirectoryInfo = new DirectoryInfo(path);
            treeView.Items.Add(CreateDirectoryNode(rootDirectoryInfo, 5));
        }


        /// <summary>
        /// Depth is decremented on entry and contents are listed only while it stays above 0.
        /// Starting at 5, the root and folders one to three levels below it list their contents,
        /// and folders four levels down appear as empty nodes. A folder that throws, for example on
        /// access denial, becomes null and its parent skips it.
        /// </summary>
        static TreeViewItem CreateDirectoryNode(DirectoryInfo directoryInfo, int depth)
        {
            depth--;
            try
            {
                var directoryNode = new TreeViewItem { Header = directoryInfo.Name };
                if (depth > 0)
                {
                    directoryNode.IsExpanded = true;
                    foreach (var directory in directoryInfo.GetDirectories())
                    {
                        var item = CreateDirectoryNode(directory, depth);
                        if (item != null)
                        {
                            directoryNode.Items.Add(item);
                        }
                    }
                    foreach (var file in directoryInfo.GetFiles())
                    {
                        // Hidden entries whose names start with a dot are skipped.
                        if (file.Name.StartsWith("."))
                        {
                            continue;
                        }

                        // The test is case-sensitive and looks only at the name's end, so "A.DWG"
                        // is left out.
                        if (!file.Name.EndsWith("dwg"))
                        {
                            continue;
                        }

                        // Headers hold bare names, which GetFullPath later joins back into a
                        // relative path.
                        directoryNode.Items.Add(new TreeViewItem { Header = file.Name });
                    }
                }
                return directoryNode;
            }
            catch (Exception)
            {
                return null;
            }
            
        }
        /// <summary>
        /// Returns non-hidden file names of any extension, without directories, sorted
        /// alphabetically; the local list shadows the field of the same name.
        /// </summary>
        private List<string> GetFilesFromFolder(string folder)
        {
            List<string> _files = new List<string>();
            string[] files = Directory.GetFiles(folder);
            foreach (string file in files)
            {
                if (Path.GetFileName(file).StartsWith(".")) continue;
                _files.Add(Path.GetFileName(file));
            }
            _files = _files.OrderBy(x => x).ToList();

            return _files;

        }

        private void ChangeFolderBTN_Click(object sender, MouseButtonEventArgs e)
        {
            GetInitialForTreeView(false);
        }
        /// <summary>
        /// Joins headers from the node up to, but excluding, the root, whose header is the DWG
        /// folder's own name. For example, root "Blocks" &gt; "Pumps" &gt; "p1.dwg" gives
        /// "Pumps\p1.dwg", which callers combine with the saved folder path.
        /// </summary>
        public string GetFullPath(TreeViewItem node)
        {
            try
            {
                //make sure the supplied object is not null
                if (node == null) throw new ArgumentNullException();

                //create a string to store the path and get the header of the TreeViewItem that was supplied
                string path = Convert.ToString(node.Header);

                //get the parent node
                TreeViewItem parentObj = GetParentItem(node);

                //start going up the chain of parent nodes
                while (parentObj != null)
                {
                    //as long as the parent's parent isn't null, you haven't gotten to the root
                    if (GetParentItem(parentObj) != null) path = parentObj.Header + @"\" + path;

                    //get the next parent
                    parentObj = GetParentItem(parentObj);
                }

                //return the result
                return path;
            }
            catch (Exception)
            {
                // A null node or any other failure yields "", which InsertBlock_Click treats as
                // having no selection.
                return "";
            }
            
        }

        /// <summary>
        /// Walks up the visual tree past non-TreeViewItem containers and returns the nearest
        /// enclosing TreeViewItem, or null at the root; it works only for items that are part of
        /// the visual tree.
        /// </summary>
        private static TreeViewItem GetParentItem(TreeViewItem item)
        {
            //get the immediate visual parent of the supplied TreeViewItem
            DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(item);

            //continue going up the chain until you find the parent TreeView
            while (parent != null)
            {
                if (parent is TreeViewItem) return (TreeViewItem)parent;
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }

            //by default, return null
            return null;
        }

        /// <summary>
        /// Previews the selected DWG and lets the user place the chosen block repeatedly. The
        /// window is hidden during placement and the symbol grid is rescanned afterwards.
        /// </summary>
        private void InsertBlock_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string selectedItem = GetFullPath((TreeViewItem)DWGTreeView.SelectedItem);

                // An empty path means nothing is selected in the tree, so the user is prompted and
                // the window was never hidden.
                if (selectedItem == "")
                {
                    System.Windows.MessageBox.Show("Select the block first");
                    return;
                }

                string selectedItemPath = Path.Combine(Properties.Settings.Default.PathToDWGFolder, selectedItem);
                this.Hide();
                BlocksPreview blocksPreview = new BlocksPreview(selectedItemPath);
                blocksPreview.ShowDialog();
                if (blocksPreview.DialogResult == true)
                {
                    // Each pass re-reads the scale boxes and the model, then places one block; the
                    // loop ends only when SetBlock reports Cancel.
                    while (1==1)
                    {
                        string text = string.Format("{0}:{1}", FirstScaleTextBox.Text, SecondScaleTextBox.Text);
                        // Needs at least one character on each side of the colon. "1" and "50"
                        // give "1:50", while an empty first box gives ":50", which fails and
                        // becomes "1:1".
                        Regex regex = new Regex(@"(.+)(:)(.+)");
                        if (!regex.IsMatch(text))
                        {
                            text = "1:1";
                        }

                        string fullModel = "";
                        try
                        {
                            // If either combobox has no selection, SelectedItem is null and the
                            // exception is caught, so the model stays "".
                            fullModel = ManufacturerCombobox.SelectedItem.ToString() + " " + ModelCombobox.SelectedItem.ToString();
                        }
                        catch (Exception)
                        {
                        }
                        PromptStatus ps = ImportBlocks.SetBlock(doc, db, ed, selectedItemPath, Path.GetFileNameWithoutExtension(selectedItem), text, fullModel, "", blocksPreview.GetSelectedObject(), "", "");
                        
                        if (ps == PromptStatus.Cancel)
                        {
                            break;
                        }
                    }
                }

                svm.SymbolUpdate();

                this.Show();
                ed.UpdateScreen();
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Select the block first");
                this.Show();
                return;
            }
        }

        /// <summary>
        /// Selects and zooms to the chosen symbols, reading each entity by its stored ObjectId; an
        /// empty selection ends in the swallowed First() exception.
        /// </summary>
        private void SymbolsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (doc.IsDisposed) return;

            try
            {
                System.Collections.IList items = SymbolsDataGrid.SelectedItems;
                List<Symbol> selectedItems = new List<Symbol>();

                foreach (Symbol item in items)
                {
                    selectedItems.Add(item);
                }

                List<ObjectId> elements = new List<ObjectId>();
                List<Extents3d> extentList = new List<Extents3d>();

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (Symbol item in selectedItems)
                    {
                        ObjectId id = item.ObjectId;
                        Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        extentList.Add(ent.GeometricExtents);
                        elements.Add(id);
                    }

                    tr.Commit();
                }
                Point3d min = new Point3d(extentList.OrderBy(x => x.MinPoint.X).First().MinPoint.X, extentList.OrderBy(x => x.MinPoint.Y).First().MinPoint.Y, 0);
                Point3d max = new Point3d(extentList.OrderByDescending(x => x.MaxPoint.X).First().MaxPoint.X, extentList.OrderByDescending(x => x.MaxPoint.Y).First().MaxPoint.Y, 0);
                Extents3d ext = new Extents3d(min, max);

                var ss = SelectionSet.FromObjectIds(elements.ToArray());
                ed.SetImpliedSelection(ss);
                SetViewToBlock(ext, ed);
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Each route row stands for two polylines, the one found through the UniqueId handle and
        /// the one at ObjectId, and both are erased.
        /// </summary>
        private void DeleteRoute_Click(object sender, RoutedEventArgs e)
        {
            if (doc.IsDisposed) return;
            try
            {
                IList items = CableRoutesDataGrid.SelectedItems;
                List<Classes.CableRoute> selectedItems = new List<Classes.CableRoute>();

                foreach (Classes.CableRoute item in items)
                {
                    selectedItems.Add(item);
                }


                // A modeless window must lock the document before writing to its database.
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        foreach (Classes.CableRoute item in selectedItems)
                        {
                            ObjectId id = GetObjectIdFromHandle(item.UniqueId);
                            Polyline pl = (Polyline)tr.GetObject(id, OpenMode.ForWrite);
                            pl.Erase(true);

                            pl = (Polyline)tr.GetObject(item.ObjectId, OpenMode.ForWrite);
                            pl.Erase(true);
                        }

                        // Commit runs only after every erase succeeds; an earlier exception
                        // disposes the transaction uncommitted, so none of this call's erasures
                        // are kept.
                        tr.Commit();
                    }
                }
            }
            catch (Exception)
            {
            }

            crvm.CableRouteUpdate();
            ed.UpdateScreen();
        }
        /// <summary>
        /// Erases every selected symbol's entity in one locked transaction, then redraws and
        /// rescans the symbol grid.
        /// </summary>
        private void DeleteSymbol_Click(object sender, RoutedEventArgs e)
        {
            if (doc.IsDisposed) return;
            try
            {
                IList items = SymbolsDataGrid.SelectedItems;
                List<Symbol> selectedItems = new List<Symbol>();
                List<ObjectId> ids;
                foreach (Symbol item in items)
                {
                    selectedItems.Add(item);
                }
                
                ids = new List<ObjectId>();
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        foreach (Symbol item in selectedItems)
                        {
                            ObjectId id = item.ObjectId;
                            Entity ent= (Entity)tr.GetObject(id, OpenMode.ForWrite);
                            ent.Erase(true);
                        }

                        tr.Commit();
                    }
                }
            }
            catch (Exception)
            {
            }
            ed.UpdateScreen();
            svm.SymbolUpdate();
        }


        /// <summary>
        /// Swaps each selected symbol for a block from another DWG at the same insertion point,
        /// carrying over its model, sysname, note and location.
        /// </summary>
        private void ReplaceSymbol_Click(object sender, RoutedEventArgs e)
        {
            if (doc.IsDisposed) return;
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "DWG files (*.dwg)|*.dwg";
                openFileDialog.InitialDirectory = Properties.Settings.Default.PathToDWGFolder;
                if (openFileDialog.ShowDialog() == true)
                {
                    string selectedItem = openFileDialog.FileName;

                    // Path.Combine returns its second argument when that argument is rooted, so
                    // this is the full path the user picked.
                    string selectedItemPath = Path.Combine(Properties.Settings.Default.PathToDWGFolder, selectedItem);
                    BlocksPreview blocksPreview = new BlocksPreview(selectedItemPath);
                    blocksPreview.ShowDialog();

                    if (blocksPreview.DialogResult == true)
                    {
                        IList items = SymbolsDataGrid.SelectedItems;
                        List<Symbol> selectedItems = new List<Symbol>();

                        foreach (Symbol item in items)
                        {
                            selectedItems.Add(item);
                        }
                        using (doc.LockDocument())
                        {
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                foreach (Symbol item in selectedItems)
                                {
                                    ObjectId id = item.ObjectId;
                                    BlockReference blr= (BlockReference)tr.GetObject(id, OpenMode.ForWrite);
                                    // The position is read before Erase, because the replacement
                                    // is inserted at the same point.
                                    Point3d position = blr.Position;
                                    blr.Erase(true);

                                    string text = string.Format("{0}:{1}", FirstScaleTextBox.Text, SecondScaleTextBox.Text);
                                    string fullModel = "";
                                    try
                                    {
                                        fullModel = ManufacturerCombobox.SelectedItem.ToString() + " " + ModelCombobox.SelectedItem.ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // Attribute values come from the old symbol's grid row, so the
                                    // new block keeps that row's model, sysname, note and
                                    // location.
                                    PromptStatus ps = ImportBlocks.SetBlock(doc, db, ed, selectedItemPath, Path.GetFileNameWithoutExtension(selectedItem), position, text, item.Model,
                                           item.Sysname, blocksPreview.GetSelectedObject(), item.Note, item.Location);
                                }

                                tr.Commit();
                            }
                        }
                    }

                    ed.UpdateScreen();
                    svm.SymbolUpdate();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the typed model text, reloads models for the new manufacturer and rebinds the
        /// combobox.
        /// </summary>
        private void ManufacturerCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModelCombobox.Text = "";
            GetModelsFromDatabase();
            ModelCombobox.ItemsSource = _models;
        }
        private void GetModelsFromDatabase()
        {
            try
            {
                string sql = "SELECT Model from Full_Table";
                // The manufacturer name rebuilds the library file name, and that ".xml" file is
                // opened as a version 3 SQLite database.
                string PathToData = @"Data Source = C:\Users\Public\SharedLibrary\" + ManufacturerCombobox.SelectedItem.ToString() + ".xml;Version=3";
                string returnValue = "Model";

                _models = SQLiteMethods.ReturnList(PathToData, sql, returnValue);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                // On any failure, such as no manufacturer selected or an unreadable file, the
                // model list is emptied so stale models are not offered.
                _models.Clear();
                ModelCombobox.ItemsSource = _models;
                
            }
        }

        /// <summary>
        /// Stores the row's current values before editing starts, for comparison in CellEditEnding.
        /// </summary>
        private void SymbolsDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            Symbol selectedItem = SymbolsDataGrid.SelectedItem as Symbol;
            _sysname = selectedItem.Sysname;
            _note = selectedItem.Note;
            _location = selectedItem.Location;
        }

        private void SymbolsDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (doc.IsDisposed) return;
            // A cancelled edit leaves the drawing untouched.
            if (e.EditAction == DataGridEditAction.Cancel) return;
            Symbol selectedItem = (Symbol)SymbolsDataGrid.SelectedItem;
            var column = e.Column as DataGridColumn;
            var textbox = e.EditingElement as System.Windows.Controls.TextBox;
            // The column header text decides which block attribute tag receives the new value.
            if (column.Header.ToString().Equals("Sysname"))
            {
                if (textbox.Text != _sysname)
                    SymbolsMethods.SetAttributeFromBlock(doc, db, selectedItem.ObjectId, "SYSNAME", textbox.Text);
            }
            if (column.Header.ToString().Equals("Note"))
            {
                if (textbox.Text != _note)
                    SymbolsMethods.SetAttributeFromBlock(doc, db, selectedItem.ObjectId, "NOTE", textbox.Text);
            }
            if (column.Header.ToString().Equals("Location"))
            {
                if (textbox.Text != _location)
                    SymbolsMethods.SetAttributeFromBlock(doc, db, selectedItem.ObjectId, "LOCATION", textbox.Text);
            }

            svm.SymbolUpdate();
            ed.UpdateScreen();
        }

        /// <summary>
        /// Writes one chosen model string to the "FULL MODEL" attribute of every selected symbol;
        /// cancelling the dialog changes nothing but still rescans.
        /// </summary>
        private void ReplaceModel_Click(object sender, RoutedEventArgs e)
        {
            if (doc.IsDisposed) return;
            try
            {
                ChangeModel chm = new ChangeModel();
                chm.ShowDialog();
                if (chm.DialogResult == true)
                {
                    IList items = SymbolsDataGrid.SelectedItems;
                    foreach (Symbol item in items)
                    {
                        string fullModel = chm.GetFullModel();
                        SymbolsMethods.SetAttributeFromBlock(doc, db, item.ObjectId, "FULL MODEL", fullModel);
                    }
                }
                
                svm.SymbolUpdate();
                ed.UpdateScreen();
            }
            catch (Exception)
            {
            }
        }
        private void ChangeScale_Click(object sender, RoutedEventArgs e)
        {
            if (doc.IsDisposed) return;
            try
            {
                // The dialog opens with 1 and 1 as its defaults.
                ChangeScale changescale = new ChangeScale("1","1");
                changescale.ShowDialog();
                if (changescale.DialogResult == true)
                {
                    string text = changescale.GetScale();
                    Regex regex = new Regex(@"(.+)(:)(.+)");
                    // The same colon check as block insertion: a result such as "1:" becomes
                    // "1:1".
                    if (!regex.IsMatch(text))
                    {
                        text = "1:1";
                    }

                    IList items = SymbolsDataGrid.SelectedItems;
                    List<Symbol> selectedItems = new List<Symbol>();

                    foreach (Symbol item in items)
                    {
                        selectedItems.Add(item);
                    }
                    using (doc.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            foreach (Symbol item in selectedItems)
                            {
                                ObjectId id = item.ObjectId;
                                BlockReference blr = (BlockReference)tr.GetObject(id, OpenMode.ForWrite);
                                Point3d position = blr.Position;

                                // Each symbol is re-placed at its current position with the new
                                // scale, and the text is also written to its SCALE attribute.
                                PromptStatus PS = ImportBlocks.SetBlock(doc, db, ed, position, text, item);
                                SymbolsMethods.SetAttributeFromBlock(doc, db, item.ObjectId, "SCALE", text);

                            }
                            tr.Commit();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            ed.UpdateScreen();
            svm.SymbolUpdate();
        }
        /// <summary>
        /// Shows the table dialog modally while this window is hidden; errors are reported in a
        /// message box, and the window always returns.
        /// </summary>
        private void CreateTableBTN_Click(object sender, MouseButtonEventArgs e)
        {
            if (doc.IsDisposed) return;
            this.Hide();
            try
            {
                Table table = new Table();
                table.ShowDialog();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            
            this.Show();
            ed.UpdateScreen();
            svm.SymbolUpdate();
        }

        /// <summary>
        /// A confirmed dialog appends its item to the XML file, and the model tree is rebuilt from
        /// the saved path.
        /// </summary>
        private void AddModelBTN_Click(object sender, MouseButtonEventArgs e)
        {
            XMLItem xMLItem = new XMLItem();
            xMLItem.ShowDialog();
            if (xMLItem.DialogResult == true)
            {
                XML.XMLItem xMLItem1 = xMLItem.GetXMLItem();
                XML.XML.AddNodeToXML(xMLItem1);
                XML.XML.LoadXML(ModelsTreeView, Properties.Settings.Default.PathToXMLRoutes);
            }

        }

        /// <summary>
        /// Fails silently when no model is selected in the tree, because GetXMLItem is called
        /// first.
        /// </summary>
        private void EditModelBTN_Click(object sender, MouseButtonEventArgs e)
        {
            XML.XMLItem oldXMLItem = null;
            try
            {
                oldXMLItem = XML.XML.GetXMLItem(ModelsTreeView);

                XML.XMLItem xMLItem = XML.XML.GetXMLItem(ModelsTreeView);
                XMLItem editItem = new XMLItem(oldXMLItem);
                editItem.ShowDialog();
                if (editItem.DialogResult == true)
                {
                    XML.XMLItem newItem = editItem.GetXMLItem();

                    // Editing writes the new values over the old node, which keeps its periodic
                    // components.
                    XML.XML.EditNode(xMLItem, newItem);
                    XML.XML.LoadXML(ModelsTreeView, Properties.Settings.Default.PathToXMLRoutes);
                }
            }
            catch (Exception)
            {
            }
            
        }

        private void RemoveModelBTN_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                XML.XMLItem xMLItem = XML.XML.GetXMLItem(ModelsTreeView);

                // The tree is reloaded whether or not the user confirms the delete.
                MessageBoxResult result_1 = System.Windows.MessageBox.Show("Delete item?", "Information", MessageBoxButton.YesNo);
                if (result_1 == MessageBoxResult.Yes)
                {
                    XML.XML.RemoveNode(xMLItem);
                }
                XML.XML.LoadXML(ModelsTreeView, Properties.Settings.Default.PathToXMLRoutes);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Creates a new XML model file, makes it the saved file and shows its contents.
        /// </summary>
        private void CreateXMLBTN_Click(object sender, MouseButtonEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "XML file (*.xml)|*.xml";
            saveFileDialog.InitialDirectory = @"C:\";
            if (saveFileDialog.ShowDialog() == true)
            {
                XML.XML.CreateXMLFile(saveFileDialog.FileName);
                Properties.Settings.Default.PathToXMLRoutes = saveFileDialog.FileName;
                Properties.Settings.Default.Save();
                XML.XML.LoadXML(ModelsTreeView, Properties.Settings.Default.PathToXMLRoutes);

            }
        }

        /// <summary>
        /// Switches the model tree to an existing XML file and remembers the choice in settings.
        /// </summary>
        private void SelectXMLBTN_Click(object sender, MouseButtonEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "XML files (*.xml)|*.xml";
            openFileDialog.InitialDirectory = @"C:\";
            if (openFileDialog.ShowDialog() == true)
            {
                Properties.Settings.Default.PathToXMLRoutes = openFileDialog.FileName;
                Properties.Settings.Default.Save();
                XML.XML.LoadXML(ModelsTreeView, Properties.Settings.Default.PathToXMLRoutes);
            }
            else
            {

            }
        }
        /// <summary>
        /// Returns true only when the text contains no characters other than digits and dots.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }

        private void FirstScaleTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the keystroke, so only digits and dots reach the
            // scale boxes.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void SecondScaleTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Exports every row in the symbol grid, not only the selected ones, to Excel.
        /// </summary>
        private void ExcelTableBTN_Click(object sender, MouseButtonEventArgs e)
        {
            if (doc.IsDisposed) return;
            ItemCollection items = SymbolsDataGrid.Items;
            List<Symbol> selectedItems = new List<Symbol>();

            foreach (Symbol item in items)
            {
                selectedItems.Add(item);
            }
            Excel.Excel.SaveExcel(selectedItems);
        }

        /// <summary>
        /// Exports every route row together with the conduit XML files the user picks; cancelling
        /// the file dialog exports nothing.
        /// </summary>
        private void ExcelRoutesBTN_Click(object sender, MouseButtonEventArgs e)
        {
            ItemCollection items = CableRoutesDataGrid.Items;
            List<Classes.CableRoute> selectedItems = new List<Classes.CableRoute>();

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select all xml files of conduits";
            openFileDialog.DefaultExt = ".xml";
            openFileDialog.Filter = "XML documents (.xml)|*.xml";
            openFileDialog.Multiselect = true;
            bool? result = openFileDialog.ShowDialog();

            List<string> selectedFiles = new List<string>();
            if (result == true)
            {
                List<string> filelist = openFileDialog.FileNames.ToList();

                foreach (Classes.CableRoute item in items)
                {
                    selectedItems.Add(item);
                }
                Excel.Excel.SaveExcel(selectedItems, filelist);
            }
        }

        /// <summary>
        /// The window is hidden while MoveAttribute runs and is shown again even after an error.
        /// </summary>
        private void MoveAttributesBTN_Click(object sender, MouseButtonEventArgs e)
        {
            this.Hide();
            try
            {
                MoveAttributes.MoveAttribute();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            this.Show();
        }

        /// <summary>
        /// Rescans the drawing for symbols without changing anything.
        /// </summary>
        private void ScanAgainBTN_Click(object sender, MouseButtonEventArgs e)
        {
            svm.SymbolUpdate();
        }

        /// <summary>
        /// Applies the dialog's height, angle and narrowness to the attributes of each selected
        /// symbol.
        /// </summary>
        private void AttributeHeight_Click(object sender, RoutedEventArgs e)
        {
            if (doc.IsDisposed) return;
            try
            {
                SymbolAttributes sh = new SymbolAttributes();
                sh.ShowDialog();
                if (sh.DialogResult == true)
                {
                    double height = Convert.ToDouble(sh.GetHeight());
                    double angle = Convert.ToDouble(sh.GetAngle());
                    double narrowness = Convert.ToDouble(sh.GetNarrowness());

                    IList items = SymbolsDataGrid.SelectedItems;
                    foreach (Symbol item in items)
                    {
                        SymbolsMethods.ChangeAttributeHeight(item.ObjectId, height, angle, narrowness);

                    }
                }
                svm.SymbolUpdate();
                ed.UpdateScreen();

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens the periodic components of the selected tree model in the current XML file; having
        /// no selection ends in the error message.
        /// </summary>
        private void PeriodicComponents_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                XML.XMLItem model = XML.XML.GetXMLItem(ModelsTreeView);
                string path = Properties.Settings.Default.PathToXMLRoutes;
                PeriodicComponents periodicComponents = new PeriodicComponents(path, model.Model);
                periodicComponents.ShowDialog();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Creates a trace for a new route title unless a trace with that model already exists.
        /// </summary>
        private void CreateCableRouteBTN_Click(object sender, RoutedEventArgs e)
        {
            CableRoute cableRoute = new CableRoute();
            cableRoute.ShowDialog();
            if (cableRoute.DialogResult == true)
            {
                // Titles are compared with trace models exactly, so letter case counts.
                List<string> models = ctvm.CableTraceItems.Select(x => x.Model).ToList();
                if (models.Contains(cableRoute.GetTitle()))
                {
                    System.Windows.MessageBox.Show(String.Format("{0} already presents", cableRoute.GetTitle()));
                    return;
                }
                this.Hide();
                try
                {

                    AddCableRoute addCableRoute = new AddCableRoute(cableRoute.GetTitle());

                }
                catch (Exception)
                {
                }
                ctvm.CableTraceUpdate();
                ed.UpdateScreen();
                this.Show();
            }
        }

        /// <summary>
        /// Selects and zooms to the chosen traces in the same way as the route and symbol grids.
        /// </summary>
        private void CableTracesDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (doc.IsDisposed) return;
            try
            {
                System.Collections.IList items = CableTracesDataGrid.SelectedItems;
                List<CableTrace> selectedItems = new List<CableTrace>();

                foreach (CableTrace item in items)
                {
                    selectedItems.Add(item);
                }

                List<ObjectId> elements = new List<ObjectId>();
                List<Extents3d> extentList = new List<Extents3d>();

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (CableTrace item in selectedItems)
                    {
                        ObjectId id = item.ObjectId;
                        Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        extentList.Add(ent.GeometricExtents);
                        elements.Add(id);
                    }

                    tr.Commit();
                }
                Point3d min = new Point3d(extentList.OrderBy(x => x.MinPoint.X).First().MinPoint.X, extentList.OrderBy(x => x.MinPoint.Y).First().MinPoint.Y, 0);
                Point3d max = new Point3d(extentList.OrderByDescending(x => x.MaxPoint.X).First().MaxPoint.X, extentList.OrderByDescending(x => x.MaxPoint.Y).First().MaxPoint.Y, 0);
                Extents3d ext = new Extents3d(min, max);

                var ss = SelectionSet.FromObjectIds(elements.ToArray());
                ed.SetImpliedSelection(ss);
                SetViewToBlock(ext, ed);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the trace polyline's extended data and runs route assignment again under the same
        /// model.
        /// </summary>
        private void ReassignRoute_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null when nothing is selected, and the handler then returns
            // before any drawing change.
            CableTrace cableTrace = CableTracesDataGrid.SelectedItem as CableTrace;
            if (cableTrace == null) return;
            this.Hide();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The cast requires each trace to be a polyline; any other entity type throws
                    // here, outside any try.
                    Polyline ent = (Polyline)tr.GetObject(cableTrace.ObjectId, OpenMode.ForWrite);
                    ClearXData(ent);
                    tr.Commit();
                }
            }
            try
            {

                AddCableRoute addCableRoute = new AddCableRoute(cableTrace.Model);

            }
            catch (Exception)
            {
            }
            ctvm.CableTraceUpdate();
            ed.UpdateScreen();
            this.Show();
        }
        /// <summary>
        /// Rewrites XData once for each application name found, setting a buffer that holds only
        /// that name, which clears the values stored under it. For example, [1001 "APP", 1000 "x"]
        /// ends as [1001 "APP"].
        /// </summary>
        private void ClearXData(Entity ent)
        {
            ResultBuffer rb = ent.XData;
            if (rb != null)
            {
                ResultBufferEnumerator rbe = rb.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue value = rbe.Current;
                    // Group code 1001 marks the registered application name at the start of each
                    // XData section.
                    if (value.TypeCode == 1001)
                        ent.XData = new ResultBuffer(value);
                }

            }

        }
        /// <summary>
        /// Detaches the trace by clearing its extended data; the polyline itself stays in the
        /// drawing.
        /// </summary>
        private void DeleteTrace_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected cableTrace is null and the handler returns without any
            // drawing change.
            CableTrace cableTrace = CableTracesDataGrid.SelectedItem as CableTrace;
            if (cableTrace == null) return;
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Polyline ent = (Polyline)tr.GetObject(cableTrace.ObjectId, OpenMode.ForWrite);
                    ClearXData(ent);
                    tr.Commit();
                }
            }
                // An empty implied selection clears whatever the editor still had selected for
                // this trace.
                ed.SetImpliedSelection(new List<ObjectId>().ToArray());

            ctvm.CableTraceUpdate();
            ed.UpdateScreen();
        }

        private void AddNoteToDrawing_Click(object sender, RoutedEventArgs e)
        {
            // This handler checks doc for null rather than IsDisposed. With no selection,
            // the handler returns.
            if (doc == null) return;
            Symbol selectedItem = (Symbol)SymbolsDataGrid.SelectedItem;
            if (selectedItem == null) return;

            this.Hide();
            // The window is hidden while the note is added, so the user can work in the drawing.
            SymbolsMethods.AddNoteToDrawing(selectedItem.Note);
            this.Show();
        }
    }

}
