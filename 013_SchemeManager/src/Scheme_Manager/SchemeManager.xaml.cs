/*
 * Hosts a WPF window over the active ZWCAD drawing: it fills grids from several view models and
 * edits the drawing's block references by matching their attribute tags and text. The constructor
 * binds each grid to its view model, scans once, and subscribes to database appends and erasures
 * and to CommandEnded. A change only sets drawingChanged, and the rescan runs once when the
 * command ends. The editing methods walk model-space block references in a transaction and detach
 * those handlers while they run, so their own erasures do not schedule a rescan. FindVersions
 * collects the references that carry the selected sysname, labels each by the connector types on
 * its definition's layers, and hands them to SelectFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using Microsoft.Win32;
using System.Data.SQLite;
using System.Windows.Input;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;

using SpreadsheetLight;
using EquipmentItems = raldadex.Classes.EquipmentItems;
using System.Data;

using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace Scheme_Manager
{
    /// <summary>
    /// Логика взаимодействия для SchemeManager.xaml
    /// </summary>
    public partial class SchemeManager : Window
    {
        /// <summary>
        /// The document and database the window works on. ScanAgain and several click handlers
        /// reassign them to whatever document is active at that moment, and the Closed handler
        /// detaches from whichever database acCurDb holds when the window closes.
        /// </summary>
        Document acDoc;
        Database acCurDb;
        /// <summary>
        /// One view model per grid. svm, nvm and pavm get the source list in the constructor and a
        /// fresh list on every ScanAgain, because ScanAgain replaces source instead of filling the
        /// old list.
        /// </summary>
        CableList.CableListViewModel clvm;
        Floorplans.CableTraceViewModel ctvm;
        Floorplans.CableRouteViewModel crvm;
        Symbol.SmSymbolViewModel svm;
        Assignments.AssignmentViewModel asvm;
        Notes.NotesViewModel nvm;
        Attributes.VM.ProjectAttributeVM pavm;
        /// <summary>
        /// The equipment rows of the drawing, as the Equipment tab lists them.
        /// </summary>
        List<EquipmentItems> source = new List<EquipmentItems>();
        /// <summary>
        /// Set when the drawing gained or lost an object; the rescan runs when the command ends.
        /// </summary>
        bool drawingChanged;

        /// <summary>
        /// Binds the grids, loads the first scan and subscribes to change events, in that order.
        /// ScanAgain calls an update on every view model, so all of them must exist before it runs.
        /// </summary>
        public SchemeManager()
        {
            InitializeComponent();
            acDoc = Application.DocumentManager.MdiActiveDocument;
            acCurDb = acDoc.Database;
            // The floor_plans setting is copied into a plain list, and that one copy goes to the
            // trace, route and symbol view models.
            var floorPlans = new List<string>();
            foreach (string filePath in Properties.Settings.Default.floor_plans) floorPlans.Add(filePath);
            clvm = new CableList.CableListViewModel();
            ctvm = new Floorplans.CableTraceViewModel(floorPlans);
            crvm = new Floorplans.CableRouteViewModel(floorPlans);
            svm = new Symbol.SmSymbolViewModel(source, floorPlans);
            asvm = new Assignments.AssignmentViewModel();
            nvm = new Notes.NotesViewModel(source);
            pavm = new Attributes.VM.ProjectAttributeVM(source);
            CableList_Datagrid.DataContext = clvm;
            CableTracesDataGrid.DataContext = ctvm;
            ConduitsDataGrid.DataContext = crvm;
            SymbolDatagrid.DataContext = svm;
            Assignment_Datagrid.DataContext = asvm;
            NotesDatagrid.DataContext = nvm;
            ProjectAttributesDataGrid.DataContext = pavm;
            // pavm backs two grids, so ProjectAttributesDataGrid and ParametersDataGrid show the
            // same view model.
            ParametersDataGrid.DataContext = pavm;
            ScanAgain();
            // Only appends and erasures are watched; changing an existing object's attributes does
            // not mark the drawing as changed.
            SubscribeToDoc(acCurDb);
            acDoc.CommandEnded += AcDoc_CommandEnded;
            // Detaches from acCurDb as it stands at close time, together with the CommandEnded
            // handler, so the drawing no longer calls into a closed window.
            Closed += (s, e) => { UnSubscribeToDoc(acCurDb); acDoc.CommandEnded -= AcDoc_CommandEnded; };
        }

        /// <summary>
        /// Rereads the equipment of the active drawing into the Equipment tab, and the cable list,
        /// the symbols, the assignments, the notes and the project attributes with it.
        /// </summary>
        private void ScanAgain()
        {
            // The active document is read again on every scan. With no drawing open the method
            // returns and the grids keep their previous rows.
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            acCurDb = acDoc.Database;
            // Duplicate rows are dropped with Distinct before the grid gets the list.
            source = getListOfItems(acDoc, acCurDb).Distinct().ToList();
            // Assigning a new list makes the grid rebind rather than edit rows in place.
            Equipment_Datagrid.ItemsSource = source;
            clvm.CableListUpdate();
            var floorPlans = new List<string>();
            // The floor_plans setting is read again here, so a changed setting reaches the symbol
            // view model on the next scan.
            foreach (string filePath in Properties.Settings.Default.floor_plans) floorPlans.Add(filePath);
            svm.SmSymbolUpdate(source, floorPlans);
            asvm.UpdateAssignments();
            nvm.NotesViewModelUpdate(source);
            pavm.ProjectAttributeVMUpdate(source);
        }

        /// <summary>
        /// One equipment row for each device, panel and rack view of the drawing's model space. A
        /// panel's row takes the part of its sysname before "|||", the PATCHNAME its blocks carry.
        /// </summary>
        private List<EquipmentItems> getListOfItems(Document doc, Database db)
        {
            // Each source item becomes one row with Quantity "1". Splitting at "|||" keeps the
            // first part: "RACK1|||A" gives "RACK1", and a sysname with no separator is kept
            // whole.
            return GalririoItemsMethods.GetAllItems().Select(item => new EquipmentItems
            {
                Type = item.Type,
                Sysname = item.Sysname.Split(new[] { "|||" }, StringSplitOptions.None).ElementAt(0),
                Manufacturer = item.Manufacturer,
                Model = item.Model,
                Description = item.Description,
                Quantity = "1",
                Power = item.Power,
                Location = item.Location,
                IP = item.IP
            }).ToList();
        }

        /// <summary>
        /// Shows the summed POWER of the selected rows, the number each POWER text starts with
        /// ("150 W"); a power that is no number counts as 0.
        /// </summary>
        private void GetAllPower(IList selectedItems)
        {
            double power = 0;
            // Only the text before the first space is parsed: "150 W" gives "150". A null Power
            // becomes "", so nothing fails on rows without power.
            foreach (EquipmentItems item in selectedItems) power += GetDouble((item.Power ?? "").Split(' ')[0], 0);
            PowerLabel.Content = $"Power: {power}";
        }

        /// <summary>
        /// Attaches the same handler to both events. The editing methods pair this with
        /// UnSubscribeToDoc around their transactions.
        /// </summary>
        private void SubscribeToDoc(Database db)
        {
            db.ObjectAppended += Db_ObjectChanged;
            db.ObjectErased += Db_ObjectChanged;
        }

        private void UnSubscribeToDoc(Database db)
        {
            db.ObjectAppended -= Db_ObjectChanged;
            db.ObjectErased -= Db_ObjectChanged;
        }

        private void Db_ObjectChanged(object sender, EventArgs e)
        {
            // Only raises a flag. Rescanning here would run a full scan for every single object a
            // command adds or erases.
            drawingChanged = true;
        }

        private void AcDoc_CommandEnded(object sender, EventArgs e)
        {
            // A command that erases 20 objects sets the flag 20 times but leads to one rescan
            // here.
            if (!drawingChanged) return;
            // The flag is cleared before the scan, so a change raised during ScanAgain schedules
            // the next rescan instead of being lost.
            drawingChanged = false;
            ScanAgain();
        }

        /// <summary>
        /// Frames the chosen outline around the labels of the selected cables.
        /// </summary>
        private void SetBoundingBox_Click(object sender, RoutedEventArgs e)
        {
            // With no drawing open, the dialog is not shown.
            if (Application.DocumentManager.MdiActiveDocument == null) return;
            var boxDialog = new GUI.BoundingBox();
            // Closing or cancelling the dialog leaves every label unchanged.
            if (boxDialog.ShowDialog() != true) return;
            foreach (CableList.CableListItem item in CableList_Datagrid.SelectedItems)
            {
                // The box type chosen in the one dialog is applied to each selected cable in turn,
                // by its cable number.
                CableList.CableLinesMethods.SetBoundingBox(boxDialog.ReturnBoxType(), item.CableNumber);
            }
        }

        /// <summary>
        /// Lists the blocks of the selected row's sysname by the connector types they hold, to zoom
        /// to each.
        /// </summary>
        private void FindVersions_Click(object sender, RoutedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            // Needs an open drawing and exactly one selected equipment row; the pattern match also
            // binds that row to item.
            if (acDoc == null || !(Equipment_Datagrid.SelectedItem is EquipmentItems item)) return;
            var blocks = new Dictionary<ObjectId, Extents3d>();
            using (Transaction tr = acDoc.Database.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(acDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                foreach (ObjectId id in ms)
                {
                    // The class-name test skips other entities without opening them.
                    if (id.ObjectClass.Name != "AcDbBlockReference") continue;
                    BlockReference br = (BlockReference)tr.GetObject(id, OpenMode.ForRead);
                    foreach (ObjectId attId in br.AttributeCollection)
                    {
                        // An attribute under any tag counts if its text equals the sysname.
                        // Several matching attributes on one reference only write the same key
                        // again, and the extents are kept for SelectFilter.
                        if (((AttributeReference)tr.GetObject(attId, OpenMode.ForRead)).TextString == item.Sysname) blocks[id] = br.GeometricExtents;
                    }
                }
                tr.Commit();
            }
            // No matching reference means no window.
            if (blocks.Count == 0) return;
            // Show opens SelectFilter without blocking this window, so both stay usable.
            new SelectFilter(blocks, FindVersionsOfBlock(blocks), item.Sysname).Show();
        }

        /// <summary>
        /// Builds a label for each reference from the connector types found on its block
        /// definition's layers. Equal labels are then numbered and the result is ordered by label.
        /// </summary>
        private Dictionary<ObjectId, string> FindVersionsOfBlock(Dictionary<ObjectId, Extents3d> dict)
        {

            Dictionary<ObjectId, string> res = new Dictionary<ObjectId, string>();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // The change handlers stay detached until the definitions have been read.
            UnSubscribeToDoc(db);

            using (var tr = db.TransactionManager.StartTransaction())
            {
                BlockTable blkTbl;
                blkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (KeyValuePair<ObjectId, Extents3d> kvp in dict)
                {
                    BlockReference blkRef = (BlockReference)tr.GetObject(kvp.Key, OpenMode.ForRead);
                    // The definition is looked up in the block table under the reference's own
                    // name.
                    BlockTableRecord blkTblRec = tr.GetObject(blkTbl[blkRef.Name], OpenMode.ForRead) as BlockTableRecord;
                    List<string> layers = new List<string>();
                    foreach (var item in blkTblRec)
                    {
                        // Each entity of the definition is read only for its layer name.
                        var ent = (Entity)tr.GetObject(item, OpenMode.ForRead);
                        layers.Add(ent.Layer);
                    }
                    var layersDist = layers.Distinct();
                    List<string> listWithAll = new List<string>();

                    foreach (string layer in layersDist)
                    {
                        // Every layer is tested against every substring, so one layer can give
                        // several labels. A layer named "VideoData" adds both "VideoD" and "Data".
                        if (layer.Contains("VideoD")) listWithAll.Add("VideoD");
                        if (layer.Contains("VideoA")) listWithAll.Add("VideoA");
                        if (layer.Contains("AudioD")) listWithAll.Add("AudioD");
                        if (layer.Contains("AudioA")) listWithAll.Add("AudioA");
                        if (layer.Contains("LAN")) listWithAll.Add("LAN");
                        if (layer.Contains("CTRL")) listWithAll.Add("CTRL");
                        if (layer.Contains("Sync")) listWithAll.Add("Sync");
                        if (layer.Contains("Fibre")) listWithAll.Add("Fibre");
                        if (layer.Contains("Data")) listWithAll.Add("Data");
                        if (layer.Contains("PWR")) listWithAll.Add("PWR");
                        if (layer.Contains("PoE")) listWithAll.Add("PoE");
                        if (layer.Contains("RF")) listWithAll.Add("RF");
                        if (layer.Contains("Hybrid")) listWithAll.Add("Hybrid");
                        if (layer.Contains("Intercom")) listWithAll.Add("Intercom");
                        if (layer.Contains("Rack")) listWithAll.Add("Rack");
                        if (layer.Contains("Term")) listWithAll.Add("Term");
                        if (layer.Contains("Patch")) listWithAll.Add("Patch");

                    }
                    // Distinct keeps the first-seen order, which follows the layer order and then
                    // the order of the checks above.
                    var elFromList = listWithAll.Distinct();

                    string list = "";
                    foreach (var item in elFromList)
                    {
                        // ["LAN","PWR"] builds "LAN,PWR,", and the trailing comma is then removed
                        // to give "LAN,PWR". A definition with no matching layer gets "No
                        // Connectors".
                        list = list + item + ",";
                    }
                    if (list == "") list = "No Connectors";
                    else list = list.Remove(list.Length - 1);

                    res.Add(blkRef.ObjectId, list);
                }
                tr.Commit();
            }

            SubscribeToDoc(db);

            // Numbers equal labels. With three "LAN,PWR" entries, at i=0 the later two become
            // "LAN,PWR 02" and "LAN,PWR 03", then the first becomes "LAN,PWR 01". The renamed
            // entries no longer match anything, so later passes leave them alone.
            for (int i = 0; i < res.Count; i++)
            {
                int counter = 2;
                bool flag = false;
                for (int j = i + 1; j < res.Count; j++)
                {
                    if (res.ElementAt(i).Value.Equals(res.ElementAt(j).Value))
                    {
                        flag = true;
                        var str = res.ElementAt(j).Value;
                        // Numbers below 10 are zero-padded to two digits: the ninth copy gets "
                        // 09" and the tenth gets " 10".
                        if (counter<10) res[res.ElementAt(j).Key] = str + " 0" + counter.ToString();
                        else res[res.ElementAt(j).Key] = str + " " + counter.ToString();
                        counter++;
                    }
                }
                // The first entry gets " 01" only when it has at least one duplicate, so a unique
                // label keeps no suffix.
                if (flag) { res[res.ElementAt(i).Key] = res.ElementAt(i).Value + " 01"; flag = false; }
            }

            // The dictionary is rebuilt in label order, so the "01", "02" and later copies sit
            // next to each other.
            Dictionary<ObjectId, string> resorted = res.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
            return resorted;
        }
        /// <summary>
        /// Command adds AttributeReferences visibility to drawing's blockreferences
        /// with sysname corresponding to the one selected in the list
        /// </summary>

        private void ShowModel_Click(object sender, RoutedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null)
            {
                return;
            }
            // Every selected row is toggled, not only the current one.
            IList sellist = Equipment_Datagrid.SelectedItems;
            // Any exception is discarded. The items after the one that failed are not processed,
            // and a transaction left without Commit is rolled back when it is disposed.
            try 
            {               
                foreach (EquipmentItems item in sellist)
                {
                    string str = item.Sysname;
                    SetVisibleAttribute(str, "MODEL");
                }
            }
            catch (Exception) { }
            // The screen is refreshed and regenerated so the changed visibility and positions show
            // at once.
            Application.UpdateScreen();
            Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
            Application.DocumentManager.MdiActiveDocument.Editor.Regen();

        }

        /// <summary>
        /// Command removes block from drawing with all attributes and scans updated drawing
        /// </summary>

        private void DeleteBlock_Click(object sender, RoutedEventArgs e)
        {
            acDoc = Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null)
            {
                return;
            }
            // Only the answer No cancels; Yes deletes every selected row.
            if (MessageBox.Show("Are you sure want to delete selected items from a drawing?", "Information", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }
            IList sellist = Equipment_Datagrid.SelectedItems;
            foreach (EquipmentItems item in sellist)
            {
                string str1 = item.Sysname;
                // The MODEL attribute is compared with manufacturer and model joined by one space:
                // manufacturer "M" and model "X1" give "M X1".
                string str2 = item.Manufacturer + " " + item.Model;
                DeleteBlockFromModel(str1, str2);
            }
            // A rescan is needed here because DeleteBlockFromModel detaches the handlers while it
            // erases, and a button click ends no command that would trigger one.
            ScanAgain();
            Application.UpdateScreen();
            Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
            Application.DocumentManager.MdiActiveDocument.Editor.Regen();

        }

        /// <summary>
        /// Erases each model-space reference that matches Sysname. Rack, patch and terminal blocks
        /// match on their name tag alone; device blocks need a matching SYSNAME or FRAMENAME and a
        /// matching MODEL.
        /// </summary>
        private void DeleteBlockFromModel(string Sysname, string Model)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // With the handlers detached, these erasures do not set drawingChanged.
            UnSubscribeToDoc(db);
            // The window is modeless, so the document has to be locked before it can be written
            // from outside a command.
            using (doc.LockDocument())
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable blkTbl;
                    blkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord blkTblRec;
                    blkTblRec =
                        blkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId item in blkTblRec)
                    {
                        if (item.ObjectClass.Name != "AcDbBlockReference")
                        {
                            continue;
                        }
                        BlockReference bl = (BlockReference)tr.GetObject(item, OpenMode.ForRead);
                        AttributeCollection atColAtt = bl.AttributeCollection;
                        bool flag1 = false, flag2 = false;
                        ObjectId idMODEL = ObjectId.Null, idInvisible = ObjectId.Null;

                        foreach (ObjectId attId in atColAtt)
                        {
                            AttributeReference attRef =
                                (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                            // Container blocks are erased as soon as their name attribute matches,
                            // whatever their MODEL says.
                            if (attRef.Tag.Equals("RACKNAME") || attRef.Tag.Equals("PATCHNAME") ||
                                attRef.Tag.Equals("TERMNAME"))
                            {
                                if (attRef.TextString.Equals(Sysname))
                                {
                                    // The reference is opened for write only once it is to be
                                    // erased, and break stops reading the attributes of an erased
                                    // reference.
                                    bl.UpgradeOpen();
                                    bl.Erase();
                                    break;
                                }
                            }
                            // flag1 is set per reference and is only checked when MODEL is
                            // reached, so SYSNAME or FRAMENAME has to come before MODEL in the
                            // attribute collection.
                            if (attRef.Tag.Equals("SYSNAME") || attRef.Tag.Equals("FRAMENAME"))
                            {
                                if (attRef.TextString.Equals(Sysname))
                                {
                                    flag1 = true;
                                }
                            }
                            if (attRef.Tag.Equals("MODEL"))
                            {
                                if (attRef.TextString.Equals(Model) && flag1)
                                {
                                    bl.UpgradeOpen();
                                    bl.Erase();
                                    break;
                                }
                            }
                        }
                    }
                    tr.Commit();
                }
            }
            SubscribeToDoc(db);
        }

        /// <summary>
        /// Command to change visibility for AttributeReferences corresponding to the sysname
        /// </summary>
        /// <param name="Sysname"></param>
        private void SetVisibleAttribute(string Sysname, string AttributeToShow)   //Sysname of selected equipment
        {
            // Toggles MODEL on each reference that has a visible SYSNAME equal to the given
            // sysname and also has a RACK attribute, and moves both texts to match.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (doc.LockDocument())
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable blkTbl;
                    blkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord blkTblRec;
                    blkTblRec =
                        blkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId item in blkTblRec)
                    {
                        if (item.ObjectClass.Name != "AcDbBlockReference")
                        {
                            continue;
                        }
                        BlockReference bl = (BlockReference)tr.GetObject(item, OpenMode.ForRead);
                        AttributeCollection atColAtt = bl.AttributeCollection;
                        bool flag1 = false, flag2 = false;
                        ObjectId idMODEL = ObjectId.Null, idSYSNAME = ObjectId.Null;

                        foreach (ObjectId attId in atColAtt)
                        {
                            AttributeReference attRef =
                                (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                            switch (attRef.Tag)
                            {
                                case "SYSNAME":
                                    if (attRef.TextString.Equals(Sysname))
                                    {
                                        // A hidden SYSNAME does not qualify. The break here leaves
                                        // only the switch, so scanning continues with the next
                                        // attribute.
                                        if (attRef.Invisible)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            flag1 = true;
                                            idSYSNAME = attId;
                                        }
                                    }
                                    break;
                                case "MODEL":
                                        idMODEL = attId;
                                    break;
                                // RACK only has to be present; its text is not read.
                                case "RACK":
                                        flag2 = true;
                                    break;
                            }
                        }
                        // The non-short-circuit & gives the same result here, since both flags are
                        // plain booleans.
                        if (flag1 & flag2)
                        {
                            AttributeReference attForHide1 =
                            tr.GetObject(idMODEL, OpenMode.ForWrite) as AttributeReference;
                            AttributeReference attForHide2 =
                            tr.GetObject(idSYSNAME, OpenMode.ForWrite) as AttributeReference;
                            
                            // Moves are symmetric, so two toggles restore the start. Showing moves
                            // MODEL by −0.5 (Y − 1 + 0.5) and SYSNAME by +1.5; hiding moves MODEL
                            // by +0.5 and SYSNAME by −1.5.
                            double h = 1;
                            if (attForHide1.Invisible)
                            {
                                attForHide1.Invisible = false;
                                // SYSNAME shrinks to 1.5 while MODEL is shown at 1.2, and goes
                                // back to 2.5 once MODEL is hidden.
                                attForHide1.Height = 1.2;
                                attForHide1.AlignmentPoint = new Point3d(attForHide1.AlignmentPoint.X, attForHide1.AlignmentPoint.Y - h + 0.5, 0);

                                attForHide2.Height = 1.5;
                                attForHide2.AlignmentPoint = new Point3d(attForHide2.AlignmentPoint.X, attForHide2.AlignmentPoint.Y + h + 0.5, 0);
                            }
                            else
                            {
                                attForHide1.Invisible = true;
                                attForHide1.AlignmentPoint = new Point3d(attForHide1.AlignmentPoint.X, attForHide1.AlignmentPoint.Y + h - 0.5, 0);

                                attForHide2.Height = 2.5;
                                attForHide2.AlignmentPoint = new Point3d(attForHide2.AlignmentPoint.X, attForHide2.AlignmentPoint.Y - h - 0.5, 0);
                            }
                            flag1 = false; flag2 = false;
                        }
                    }
                    tr.Commit();
                }
            }
        }

        //Methods below are used to change descriptions

        private void ChangeDescription(string newSysname, string oldSysname, string Location, string IP)
        {

            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            Database db = doc.Database;

            // The handlers stay detached until the renames are committed.
            UnSubscribeToDoc(db);
            using (doc.LockDocument())
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable blkTbl;
                    blkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord blkTblRec;
                    blkTblRec =
                        blkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead) as BlockTableRecord;

                    foreach (ObjectId item in blkTblRec)
                    {
                        if (item.ObjectClass.Name != "AcDbBlockReference")
                        {
                            continue;
                        }
                        BlockReference bl = (BlockReference)tr.GetObject(item, OpenMode.ForRead);
                        AttributeCollection atColAtt = bl.AttributeCollection;

                        // flag is reset for each reference, so a match on one block never opens
                        // another block's LOCATION or IP.
                        bool flag = false;
                        AttributeReference attRef = null;
                        foreach (ObjectId attId in atColAtt)
                        {
                            // Every attribute is opened for write whether it changes or not.
                            attRef =
                            (AttributeReference)tr.GetObject(attId, OpenMode.ForWrite);
                            switch (attRef.Tag)
                            {
                                // Any of the five name tags, SYSNAME, FRAMENAME, TERMNAME,
                                // PATCHNAME or RACKNAME, renames the attribute when it holds
                                // oldSysname.
                                case "SYSNAME":
                                    if (attRef.TextString.Equals(oldSysname))
                                    {
                                        attRef.TextString = newSysname;
                                        flag = true;
                                    }
                                    break;
                                case "FRAMENAME":
                                    if (attRef.TextString.Equals(oldSysname))
                                    {
                                        attRef.TextString = newSysname;
                                        flag = true;
                                    }
                                    break;
                                case "TERMNAME":
                                    if (attRef.TextString.Equals(oldSysname))
                                    {
                                        attRef.TextString = newSysname;
                                        flag = true;
                                    }
                                    break;
                                case "PATCHNAME":
                                    if (attRef.TextString.Equals(oldSysname))
                                    {
                                        attRef.TextString = newSysname;
                                        flag = true;
                                    }
                                    break;
                                case "RACKNAME":
                                    if (attRef.TextString.Equals(oldSysname))
                                    {
                                        attRef.TextString = newSysname;
                                        flag = true;
                                    }
                                    break;
                                // LOCATION and IP are written only after a name matched earlier in
                                // the same collection. A LOCATION that comes before SYSNAME keeps
                                // its old text.
                                case "LOCATION":
                                    if (flag)
                                    {
                                        attRef.TextString = Location;
                                    }
                                    break;
                                case "IP":
                                    if (flag)
                                    {
                                        attRef.TextString = IP;
                                    }
                                    break;
                            }
                        }
                    }
                    tr.Commit();
                }
            }
            SubscribeToDoc(db);
        }

        /// <summary>
        /// Sets LOCATION on each reference named sysname and leaves the names and IP unchanged.
        /// </summary>
        private void ChangeDescription(string Location, string sysname, bool location) //Only location
        {

            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            Database db = doc.Database;

            UnSubscribeToDoc(db);
            using (doc.LockDocument())
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable blkTbl;
                    blkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord blkTblRec;
                    blkTblRec =
                        blkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId item in blkTblRec)
                    {
                        if (item.ObjectClass.Name != "AcDbBlockReference")
                        {
                            continue;
                        }
                        BlockReference bl = (BlockReference)tr.GetObject(item, OpenMode.ForRead);
                        AttributeCollection atColAtt = bl.AttributeCollection;
                        bool flag = false;
                        AttributeReference attRef = null;

                        foreach (ObjectId attId in atColAtt)
                        {
                            attRef =
                            (AttributeReference)tr.GetObject(attId, OpenMode.ForWrite);
                            // RACKNAME is not among these tags, so rack blocks never get a new
                            // location here.
                            if (attRef.Tag == "SYSNAME" || attRef.Tag == "PATCHNAME" ||
                                attRef.Tag == "TERMNAME" || attRef.Tag == "FRAMENAME")
                                {
                                    if (attRef.TextString == sysname)
                                    {
                                        flag = true;
                                    }
                                }
                            // As in the other overload, LOCATION changes only when the matching
                            // name attribute comes before it in the collection.
                            if (attRef.Tag == "LOCATION")
                                {
                                    if (flag)
                                    {
                                    attRef.TextString = Location;
                                    }
                                }
                        }
                    }
                    tr.Commit();
                }
            }
            SubscribeToDoc(db);
        }
    }
}
