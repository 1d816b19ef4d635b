/*
 * Builds an equipment list from the objects the user picks in the active ZwCAD drawing. The
 * constructor prompts for a selection. For each picked block reference, GetBlockDescription reads
 * its attributes into GalririoItems and gathers its hard and soft options into static lists.
 * GetAssignments reads equipment assignments from every picked object's extended data into another
 * static list, and InsertAssignments totals them into extra rows. Termination and patch panel rows
 * take extra values from other model-space blocks with a matching name, and device and option
 * descriptions come from per-manufacturer database files under the shared library folder. The
 * constructor then orders the rows by kind and name and places each option right after its parent
 * row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using cysaria;
using GetRackInfoFinal;
using raldadex.Classes;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.ApplicationServices;

namespace BrivoTo
{
    /// <summary>
    /// Results are exposed through GalririoItems. The static collections are emptied at the start
    /// of every construction, so only the latest selection's assignments and options are kept.
    /// </summary>
    public class BrivoTo : System.ComponentModel.INotifyPropertyChanged
    {
        // INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is given; the
        /// GalririoItems setter passes its name explicitly.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            // The null check lets the event fire safely when nothing has subscribed.
            if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }

        // Shared library address
        private static string _addressOfBases = @"C:\Users\Public\SharedLibrary";

        // Selected assignments
        private static ObservableCollection<Assignment> _selAssignments = new ObservableCollection<Assignment>();

        // Hard and Soft Options
        private static List<Option> _hardOptions = new List<Option>();
        /// <summary>
        /// Both option lists are filled by GetBlockDescription, with at most one entry per parent
        /// Sysname and option tag. The end of the constructor turns them into rows.
        /// </summary>
        private static List<Option> _softOptions = new List<Option>();

        // Private vars
        private ObservableCollection <GalririoItem> galririoItems = new ObservableCollection<GalririoItem>();
        // Public vars
        public ObservableCollection<GalririoItem> GalririoItems
        {
            get { return galririoItems; }
            set
            {
                // Only replacing the whole collection raises PropertyChanged here; adding to it
                // relies on ObservableCollection's own change notifications.
                galririoItems = value;
                OnPropertyChanged("GalririoItems");
            }
        }

        // Constructor
        public BrivoTo()
        {

            // Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acEd = acDoc.Editor;
            Database acCurDb = acDoc.Database;
            // These static lists outlive any one instance, so they are emptied before this
            // selection is read.
            _selAssignments.Clear();
            _hardOptions.Clear();
            _softOptions.Clear();
            // Lock the new document
            using (DocumentLock acLckDoc = acDoc.LockDocument())
            {
                // Start a transaction
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Request for objects to be selected in the drawing area
                    BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForWrite) as BlockTable;
                    PromptSelectionOptions acSSPrOpt = new PromptSelectionOptions();
                    acSSPrOpt.MessageForAdding = "\nSelect entities";
                    // If the user cancels or picks nothing, the status is not OK and nothing is
                    // read. The ordering code after the transaction then works on an empty
                    // GalririoItems.
                    PromptSelectionResult acSSPrRes = acDoc.Editor.GetSelection(acSSPrOpt);

                    // If the prompt status is OK, objects were selected
                    if (acSSPrRes.Status == PromptStatus.OK)
                    {
                        SelectionSet acSSet = acSSPrRes.Value;
                        foreach (SelectedObject acSSObj in acSSet)
                        {
                            // Only block references have attributes to read, but every picked
                            // object, block or not, is still checked for assignment extended data.
                            if (acSSObj.ObjectId.ObjectClass.Name == "AcDbBlockReference")
                            {
                                // Get the block description
                                GetBlockDescription(acSSObj.ObjectId, acTrans, false);
                            }
                            // GetAssignments and the panel lookups reached from
                            // GetBlockDescription each open their own lock and transaction nested
                            // inside this one.
                            GetAssignments("GALRIRIOEquipmentAssignment", acSSObj.ObjectId);
                        }
                        // Insert the assignments
                        InsertAssignments();
                    }

                    // Save the new object to the database
                    acTrans.Commit();
                }
            }

            // The final order is racks, devices, termination panels and patch panels, each sorted
            // by Sysname. Every other row follows, sorted by Type; these are the assignment rows,
            // whose Type is their family.
            var query = GalririoItems.ToList();
            var rackQuery = query.Where(x => x.Type == "Rack").OrderBy(x => x.Sysname).ToList();
            var deviceQuery = query.Where(x => x.Type == "Device").OrderBy(x => x.Sysname).ToList();
            var terminationQuery = query.Where(x => x.Type == "Termination Panel").OrderBy(x => x.Sysname).ToList();
            var patchQuery = query.Where(x => x.Type == "Patch Panel").OrderBy(x => x.Sysname).ToList();
            var hardOptionsQuery = query.Where(x => x.Type == "Hard Option").OrderBy(x => x.Sysname).ToList();
            // Option rows are left out of this query because they are inserted one at a time
            // below, next to their parent.
            var equipmentAssignmentsQuery = query.Where(x => x.Type != "Hard Option" && x.Type != "Soft Option" && x.Type != "Rack" && x.Type != "Device" && x.Type != "Termination Panel" && x.Type != "Patch Panel").OrderBy(x => x.Type).ToList();

            List<GalririoItem> result = new List<GalririoItem>();
            result.AddRange(rackQuery);
            result.AddRange(deviceQuery);
            result.AddRange(terminationQuery);
            result.AddRange(patchQuery);
            result.AddRange(equipmentAssignmentsQuery);
            // Each hard option is placed directly after the row whose Sysname equals its parent
            // name. Two hard options H1 then H2 on parent P therefore end up as P, H2, H1.
            foreach (Option ho in _hardOptions)
            {
                GalririoItem item = new GalririoItem();
                item.Type = "Hard Option";
                item.Sysname = ho.ParentSysName + " Hard Option";
                item.Model = ho.OptionName;
                item.Description = ho.Description;
                item.IP = "";
                item.Location = ho.ParentSysName;
                item.Power = "";
                item.Quantity = "1";
                // FindIndex gives -1 when no row has that Sysname, for example when the parent
                // block was not added, so the option lands at position 0.
                int indx = result.FindIndex(x => x.Sysname == ho.ParentSysName);
                result.Insert(indx + 1, item);
            }
            // Soft options are also inserted right after the parent. They therefore sit between
            // the parent and its hard options, again in reverse order: P, S2, S1, H2, H1.
            foreach (Option so in _softOptions)
            {
                GalririoItem item = new GalririoItem();
                item.Type = "Soft Option";
                item.Sysname = so.ParentSysName + " Soft Option";
                item.Model = so.OptionName;
                item.Description = so.Description;
                item.IP = "";
                item.Location = so.ParentSysName;
                item.Power = "";
                item.Quantity = "1";
                int indx = result.FindIndex(x => x.Sysname == so.ParentSysName);
                result.Insert(indx + 1, item);
            }
            // Assigning through the setter replaces the working collection with the ordered copy
            // and raises PropertyChanged.
            GalririoItems = new ObservableCollection<GalririoItem>(result);
        }

        // Get block description
        private void GetBlockDescription(ObjectId objId, Transaction tr, bool thisBlock)
        {
            // Attributes are read in the block's own order, and several branches use the Sysname,
            // Model or Description set by earlier tags. The result therefore depends on that
            // order.
            BlockReference acBlkRef = tr.GetObject(objId, OpenMode.ForRead) as BlockReference;
            AttributeCollection blkAtt = acBlkRef.AttributeCollection;
            GalririoItem item = new GalririoItem();
            // Only SYSNAME, PATCHNAME, TERMNAME and RACKNAME set found. A block with none of them
            // adds no row, though option tags on it are still recorded.
            bool found = false;

            foreach (ObjectId subID in blkAtt)
            {
                AttributeReference attRef = (AttributeReference)tr.GetObject(subID, OpenMode.ForRead);
                // A SYSNAME tag marks the block as a device, whose description is looked up from
                // its model after the loop.
                if (attRef.Tag == "SYSNAME")
                {
                    found = true;
                    item.Sysname = attRef.TextString;
                    item.Type = "Device";
                }
                if (attRef.Tag == "PATCHNAME")
                {
                    found = true;
                    item.Sysname = attRef.TextString;
                    item.Type = "Patch Panel";
                    item.Model = "Patch Panel";
                }
                // Width and height tags only set the type; without PATCHNAME the block is still
                // not counted as found.
                if (attRef.Tag == "PATCHWIDTH")
                {
                    item.Type = "Patch Panel";
                    item.Model = "Patch Panel";
                }
                if (attRef.Tag == "PATCHHEIGHT")
                {
                    item.Type = "Patch Panel";
                    item.Model = "Patch Panel";
                }
                if (attRef.Tag == "PATCHDEPTH")
                {
                    item.Type = "Patch Panel";
                    string patchQuantity = "";
                    string patchType = "";
                    // The lookup uses the Sysname set so far, so it only matches when PATCHNAME
                    // comes before PATCHDEPTH. For example, quantity "24", depth "100" and type
                    // "RJ45" give Model and Description "Patch Panel, Size is 24, Depth is 100,
                    // Connectors: RJ45".
                    GetPatchPanelsProperties(item.Sysname, out patchQuantity, out patchType);
                    item.Model = string.Format("Patch Panel, Size is {0}, Depth is {1}, Connectors: {2}", patchQuantity, attRef.TextString, patchType);
                    item.Description = string.Format("Patch Panel, Size is {0}, Depth is {1}, Connectors: {2}", patchQuantity, attRef.TextString, patchType);
                }
                if (attRef.Tag == "TERMNAME")
                {
                    found = true;
                    item.Sysname = attRef.TextString;
                    item.Type = "Termination Panel";
                    string fullDescription = "";
                    GetTermPanelsProperties(item.Sysname, out fullDescription);
                    // The last character of the looked-up description is dropped. For example,
                    // "ABC." becomes "ABC"; an empty result stays empty.
                    if (fullDescription.Length > 0) fullDescription = fullDescription.Substring(0, fullDescription.Length - 1);
                    item.Description = fullDescription;
                }
                if (attRef.Tag == "TERMWIDTH")
                {
                    // Width goes in front of what height or depth already added (CreatePanel
                    // writes TERMHEIGHT before TERMWIDTH), so no part is lost to the tag order.
                    item.Model = "Termination Panel, Width is " + attRef.TextString + item.Model;
                }
                if (attRef.Tag == "TERMHEIGHT")
                {
                    // Height and depth are appended, so their order in the Model text follows the
                    // attribute order, with width always in front.
                    item.Model = item.Model + ", Height is " + attRef.TextString;
                }
                if (attRef.Tag == "TERMDEPTH")
                {
                    item.Model = item.Model + ", Depth is " + attRef.TextString;
                }
                if (attRef.Tag == "RACKNAME")
                {
                    found = true;
                    item.Sysname = attRef.TextString;
                    item.Type = "Rack";
                }
                if (attRef.Tag == "SIZE")
                {
                    // The text ends with "Depth is " so that a later DEPTH tag completes it. SIZE
                    // "42" then DEPTH "600" gives "Rack, Height is 42 units, Depth is 600".
                    item.Description = string.Format("Rack, Height is {0} units, Depth is ", attRef.TextString);
                }
                if (attRef.Tag == "DEPTH")
                {
                    // DEPTH also copies the finished description into Model and clears Location,
                    // Power and IP. LOCATION, POWER or IP tags read before it are lost; later ones
                    // still apply.
                    item.Type = "Rack";
                    item.Description += attRef.TextString;
                    item.Location = "";
                    item.Model = item.Description;
                    item.Power = "";
                    item.IP = "";
                }
                // The whole tag, such as one containing "HARD OPTION" plus a number, becomes
                // OptionCounter. The parent's Sysname and Model are those read so far in this
                // block.
                if (attRef.Tag.Contains("HARD OPTION"))
                {
                    Option opt = new Option();
                    opt.ParentSysName = item.Sysname;
                    opt.ParentModel = item.Model;
                    opt.OptionName = attRef.TextString;
                    opt.OptionCounter = attRef.Tag;
                    string manufacturer;
                    string modelName;
                    // A Model not set yet, when no MODEL attribute came earlier in the block, gives
                    // an empty manufacturer, and so the placeholder description.
                    SplitModel(item.Model, out manufacturer, out modelName);
                    opt.Description = GetDescriptions(manufacturer, modelName, opt.OptionName, "Hard Option");
                    // One entry is kept per parent and tag. Picking the same block twice, or two
                    // blocks sharing a Sysname, does not duplicate the option.
                    if (!_hardOptions.Any(x => x.ParentSysName == opt.ParentSysName && x.OptionCounter == opt.OptionCounter))
                    {
                        _hardOptions.Add(opt);
                    }
                }
                // Every tag containing OPTION but not HARD counts as a soft option, so a hard
                // option tag matches only the branch above.
                if (attRef.Tag.Contains("OPTION") && !attRef.Tag.Contains("HARD"))
                {
                    Option opt = new Option();
                    opt.ParentSysName = item.Sysname;
                    opt.ParentModel = item.Model;
                    opt.OptionName = attRef.TextString;
                    opt.OptionCounter = attRef.Tag;
                    string manufacturer;
                    string modelName;
                    SplitModel(item.Model, out manufacturer, out modelName);
                    opt.Description = GetDescriptions(manufacturer, modelName, opt.OptionName, "Soft Option");
                    if (!_softOptions.Any(x => x.ParentSysName == opt.ParentSysName && x.OptionCounter == opt.OptionCounter))
                    {
                        _softOptions.Add(opt);
                    }
                }
                if (attRef.Tag == "MODEL")
                {
                    // Options read before MODEL saw the earlier Model value, so their description
                    // lookup used it.
                    item.Model = attRef.TextString;
                }
                if (attRef.Tag == "IP")
                {
                    item.IP = attRef.TextString;
                }
                if (attRef.Tag == "LOCATION")
                {
                    item.Location = attRef.TextString;
                }
                if (attRef.Tag == "POWER")
                {
                    item.Power = attRef.TextString;
                }
            }

            if (found)
            {
                // Every found block represents one physical item, so its quantity is fixed at "1".
                if (item.Type == "Device" || item.Type == "Patch Panel" || item.Type == "Termination Panel" || item.Type == "Rack" || item.Type == "Hard Option")
                    item.Quantity = "1";
                if (item.Type == "Patch Panel" || item.Type == "Termination Panel")
                {
                    // Panels have no network address or power rating, so any values read from such
                    // tags are cleared.
                    item.IP = "";
                    item.Power = "";
                }
                // Device descriptions are looked up by manufacturer and model from the MODEL
                // attribute.
                if (item.Type == "Device")
                {
                    string manufacturer;
                    string modelName;
                    SplitModel(item.Model, out manufacturer, out modelName);
                    item.Description = GetDescriptions(manufacturer, modelName);
                }
                // A row is added only for a new, non-empty Sysname. The first block with a given
                // name wins and later duplicates are dropped.
                List<string> sysnames = GalririoItems.Select(x => x.Sysname).ToList();
                if (!sysnames.Contains(item.Sysname) && item.Sysname != "") GalririoItems.Add(item);
            }
        }

        // Split the model string into the manufacturer and the model name
        private static void SplitModel(string model, out string manufacturer, out string modelName)
        {
            // The first space-separated word is the manufacturer and the rest is the model name.
            // For example, "Acme DX 200" gives manufacturer "Acme" and model "DX 200". A one-word
            // model gives an empty model name, and no model an empty manufacturer too.
            List<string> parts = (model ?? "").Split(' ').ToList();
            string rest = "";
            // Split(' ') keeps empty parts for repeated spaces. "Acme  DX" gives manufacturer
            // "Acme" and model name " DX", with a leading space.
            for (int i = 1; i < parts.Count; i++)
            {
                rest = rest + parts[i] + " ";
            }
            modelName = rest == "" ? "" : rest.Remove(rest.Length - 1);
            manufacturer = parts[0];
        }

        // Get termination panel properties
        private void GetTermPanelsProperties(string termname, out string fullDescription)
        {
            // Set before the scan so that a panel with no match reports an empty description.
            fullDescription = "";


            // Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;

            // Lock the new document
            using (DocumentLock acLckDoc = acDoc.LockDocument())
            {
                // Start a transaction
                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read
                    BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                                    OpenMode.ForRead) as BlockTable;

                    // Open the Block table record Model space for read
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                        OpenMode.ForRead) as BlockTableRecord;

                    // Once a TERMNAME matches, condition is never reset. The first FULL
                    // DESCRIPTION found at or after the match is used, even if it belongs to a
                    // later block.
                    bool condition = false;

                    foreach (ObjectId objID in acBlkTblRec)
                    {
                        // Only block references carry attributes; other model-space entities are
                        // skipped without being opened.
                        if (objID.ObjectClass.Name == "AcDbBlockReference")
                        {
                            BlockReference acBlkRef = (BlockReference)acTrans.GetObject(objID, OpenMode.ForRead);
                            AttributeCollection blkAtt = acBlkRef.AttributeCollection;
                            foreach (ObjectId subID in blkAtt)
                            {
                                AttributeReference attRef = (AttributeReference)acTrans.GetObject(subID, OpenMode.ForRead);
                                if (attRef.Tag == "TERMNAME")
                                {
                                    if (attRef.TextString == termname) condition = true;
                                }
                                // Within the matching block, FULL DESCRIPTION must come after
                                // TERMNAME in the attribute order, or it is missed.
                                if (attRef.Tag == "FULL DESCRIPTION" & condition)
                                {
                                    fullDescription = attRef.TextString;
                                    // The transaction is committed before the early return. The
                                    // using blocks then dispose the transaction and the nested
                                    // lock.
                                    acTrans.Commit();
                                    return;
                                }
                            }
                        }
                    }

                    // Reached when no matching description exists; the out value stays empty.
                    acTrans.Commit();
                }
            }
        }

        // Get patch panel properties
        private void GetPatchPanelsProperties(string patchname, out string patchQuantity, out string patchType)
        {
            patchQuantity = "";
            patchType = "";


            // Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;

            // Lock the new document
            using (DocumentLock acLckDoc = acDoc.LockDocument())
            {
                // Start a transaction
                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read
                    BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                                    OpenMode.ForRead) as BlockTable;

                    // Open the Block table record Model space for read
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                        OpenMode.ForRead) as BlockTableRecord;

                    // As in the termination lookup, the flag stays set after the first PATCHNAME
                    // match for the rest of the scan.
                    bool condition = false;

                    foreach (ObjectId objID in acBlkTblRec)
                    {
                        if (objID.ObjectClass.Name == "AcDbBlockReference")
                        {
                            BlockReference acBlkRef = (BlockReference)acTrans.GetObject(objID, OpenMode.ForRead);
                            AttributeCollection blkAtt = acBlkRef.AttributeCollection;
                            foreach (ObjectId subID in blkAtt)
                            {
                                AttributeReference attRef = (AttributeReference)acTrans.GetObject(subID, OpenMode.ForRead);
                                if (attRef.Tag == "PATCHNAME")
                                {
                                    if (attRef.TextString == patchname) condition = true;
                                }
                                // QUANTITY is kept but does not end the scan. If TYPE comes before
                                // QUANTITY, the quantity stays empty.
                                if (attRef.Tag == "QUANTITY" & condition)
                                {
                                    patchQuantity = attRef.TextString;
                                }
                                // The first TYPE after a match ends the lookup with whatever
                                // quantity was found before it.
                                if (attRef.Tag == "TYPE" & condition)
                                {
                                    patchType = attRef.TextString;
                                    acTrans.Commit();
                                    return;
                                }
                            }
                        }
                    }

                    acTrans.Commit();
                }
            }
        }

        // Get descriptions
        string GetDescriptions(string Manufacturer, string Model)
        {
            try
            {
                // Each manufacturer has its own file, named after it, in the shared library
                // folder. A missing file throws, so the catch below returns the placeholder.
                if (!File.Exists(_addressOfBases + @"\" + Manufacturer + ".xml")) throw new Exception();
                // The file is opened as an SQLite version 3 source. Matching is case-insensitive
                // because both sides are upper-cased. Single quotes are doubled so that names
                // containing them stay valid inside the SQL literals.
                return SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + @"\" + Manufacturer + ".xml;Version=3",
                    string.Format("SELECT Comment FROM Full_Table WHERE upper(Manufacturer) = '{0}' AND upper(Model) = '{1}'",
                    Manufacturer.ToUpper().Replace("'", "''"), Model.ToUpper().Replace("'", "''")));
            }
            catch (Exception)
            {
                // Any failure, whether a missing file, a bad query or a failed read, yields the
                // fixed text "Description" instead of an exception.
                return "Description";
            }
        }
        // Get options info
        string GetDescriptions(string Manufacturer, string Model, string OptionName, string OptionType)
        {
            try
            {
                // Hard options are read from Options_Hard; any other OptionType value falls
                // through to the Options table.
                if (OptionType == "Hard Option")
                {
                    if (!File.Exists(_addressOfBases + @"\" + Manufacturer + ".xml")) throw new Exception();
                    return SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + @"\" + Manufacturer + ".xml;Version=3",
                        string.Format("SELECT Comment FROM Options_Hard WHERE upper(Manufacturer) = '{0}' AND upper(Model) = '{1}' AND upper(OptName) = '{2}'",
                        Manufacturer.ToUpper().Replace("'", "''"), Model.ToUpper().Replace("'", "''"), OptionName.ToUpper().Replace("'", "''")));
                }
                // Else
                if (!File.Exists(_addressOfBases + @"\" + Manufacturer + ".xml")) throw new Exception();
                return SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + @"\" + Manufacturer + ".xml;Version=3",
                        string.Format("SELECT Comment FROM Options WHERE upper(Manufacturer) = '{0}' AND upper(Model) = '{1}' AND upper(OptName) = '{2}'",
                        Manufacturer.ToUpper().Replace("'", "''"), Model.ToUpper().Replace("'", "''"), OptionName.ToUpper().Replace("'", "''")));
            }

            catch (Exception)
            {
                return "Description";
            }
        }


        // Get the assignments
        public static void GetAssignments(string appName, ObjectId obj)
        {
            // Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;

            // Lock the new document
            using (DocumentLock acLckDoc = acDoc.LockDocument())
            {
                // Start a transaction
                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read
                    BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                                    OpenMode.ForRead) as BlockTable;

                    // Open the Block table record Model space for read
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                        OpenMode.ForRead) as BlockTableRecord;

                    //Get the entity
                    Entity acEnt = (Entity)acTrans.GetObject(obj, OpenMode.ForRead);
                    // GetXDataForApplication returns null when the entity has no extended data for
                    // this application, and then nothing is added.
                    ResultBuffer outBuffer = acEnt.GetXDataForApplication(appName);
                    if (outBuffer != null)
                    {
                        TypedValue[] GalririoData = outBuffer.AsArray();
                        // The first value in the buffer is the application name, followed by
                        // family, description and quantity triples. With 7 values, c is 7 / 3 = 2,
                        // and the loop reads indexes 1 to 3 and 4 to 6.
                        int c = GalririoData.Length / 3;
                        int k = 1;
                        for (int i = 0; i < c; i++)
                        {
                            Assignment A = new Assignment();
                            A.Family = GalririoData[k].Value.ToString();
                            A.Description = GalririoData[k + 1].Value.ToString();
                            A.Quantity = GalririoData[k + 2].Value.ToString();
                            // The ObjectId links the assignment back to its source entity.
                            A.ID = obj;
                            // Assignments go to the static list, which InsertAssignments totals
                            // after all picked objects have been read.
                            _selAssignments.Add(A);
                            k = k + 3;
                        }

                    }

                    acTrans.Commit();
                }
            }
        }

        // Insert the assignments to the grid
        private void InsertAssignments()
        {
            // Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;

            // Check the data
            List<EquipmentAssignmentQuantity> eqquantity = new List<EquipmentAssignmentQuantity>();
            // Assignments are grouped by Description. The family comes from the first assignment
            // with that description, and quantities are added up: "Cable" with 2 and "Cable" with
            // 3 give one entry of 5.
            foreach (Assignment assign in _selAssignments)
            {
                List<string> Descriptions = eqquantity.Select(x => x.Description).ToList();
                if (!Descriptions.Contains(assign.Description))
                {
                    EquipmentAssignmentQuantity tmp = new EquipmentAssignmentQuantity();
                    // Convert.ToInt32 throws on non-numeric text and turns a null string into 0.
                    tmp.Quantity = Convert.ToInt32(assign.Quantity);
                    tmp.Family = assign.Family;
                    tmp.Description = assign.Description;
                    eqquantity.Add(tmp);
                }
                else
                {
                    // The existing entry is the only one with this description, so adding to it
                    // updates the running total.
                    EquipmentAssignmentQuantity en = eqquantity.Where(x => x.Description == assign.Description).ElementAt(0);
                    en.Quantity = en.Quantity + Convert.ToInt32(assign.Quantity);
                }
            }
            foreach (EquipmentAssignmentQuantity en in eqquantity)
            {
                // Each total becomes a row whose Type is the family. Its empty Sysname keeps it
                // clear of the Sysname duplicate check in GetBlockDescription, and the constructor
                // sorts it among the other rows by Type.
                GalririoItem item = new GalririoItem();
                item.Type = en.Family;
                item.Sysname = "";
                item.Model = en.Description;
                item.Description = "";
                item.Quantity = en.Quantity.ToString();
                item.Location = "";
                item.Power = "";
                item.IP = "";
                GalririoItems.Add(item);
            }
        }

    }
}
