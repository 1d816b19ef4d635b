/*
 * The FillRack command makes sure three layers exist, collects the block references the user
 * selects, and asks a form for a rack, a starting unit and the views to draw. For each selected
 * block, attrBR and then checkTypeOfDevice copy its attributes into shared fields. Device sizes
 * come from a SQLite database chosen by manufacturer; patch and terminal sizes come from the
 * block's own attributes. Each block's earlier drawings are erased, BlockItself builds the chosen
 * views, and a running unit offset grows by each block's height. Because helpers overwrite the
 * same instance and static fields, their call order matters, and the lists are emptied when the
 * run ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using System.Data.SQLite;
using System.Management;
using System.Xml;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;



namespace FillRack
{
    public class FillRack
    {
        private static BlockReference br;
        /// <summary>
        /// Name of the block being processed, taken from its SYSNAME, PATCHNAME or TERMNAME
        /// attribute.
        /// </summary>
        private string Sysname;
        /// <summary>
        /// MODEL attribute text: the first space-separated word is the manufacturer and the rest is
        /// the model.
        /// </summary>
        private string FullModel;
        /// <summary>
        /// Written by getBRbyName from the SIZE attribute of the matching rack block.
        /// </summary>
        static double SizeOfRack = 0;
        static string Rack;
        static int NumbersOfUnits;
        static int Unit;
        static BlockReference BRforLocation;
        /// <summary>
        /// Width, Heigth and Depth are static, so each one keeps its last value until a database
        /// row or a dimension attribute overwrites it.
        /// </summary>
        static double Width = 0d;
        static double Heigth = 0d;
        /// <summary>
        /// Geometric extents of the rack block whose RACKVIEW matches the requested view, written
        /// by getBRbyName.
        /// </summary>
        static double MinX;
        static double MinY;
        static double MaxX;
        static double MaxY;
        /// <summary>
        /// Added to the unit number by setLocation when more than one block is selected.
        /// </summary>
        static double Cycle_Change = 0;
        static double Cycle_temp = 0;
        List<String> TypeOfSignal = new List<String>();
        static string Ip_Address;
        static string User;
        static string Power;
        /// <summary>
        /// Its Count decides which LOCATION format setLocation writes.
        /// </summary>
        List<BlockReference> SelectedBR = new List<BlockReference>();
        List<ObjectId> SelectedBR_ID = new List<ObjectId>();
        /// <summary>
        /// Names already drawn in this run, so a name that appears twice in the selection is drawn
        /// only once.
        /// </summary>
        List<String> Sysnames = new List<String>();
        List<String> TypeOfDrawing = new List<String>();
        /// <summary>
        /// Zero means no depth is known; SelectBlock then substitutes 80.
        /// </summary>
        static double Depth = 0d;
        /// <summary>
        /// Unit offset for the next block; it grows by Heigth / 44 after each block and returns to
        /// 0 at the end of the run.
        /// </summary>
        double currentUnit = 0;
        /// <summary>
        /// Set by checkTypeOfDevice when a depth attribute ends in an inch mark; SelectBlock clears
        /// it after each block.
        /// </summary>
        bool inches = false;
        /// <summary>
        /// Filled by attrBR from HARD OPTION and OPTION tags and cleared before each block.
        /// </summary>
        List<String> _hard_options = new List<String>();
        List<String> _options = new List<String>();

        /// <summary>
        /// Entry point. The order is: layers, then selection, then form, then one pass per selected
        /// block, then cleanup. Cancelling the form returns before any block is changed.
        /// </summary>
        [CommandMethod("FillRack")]
        public void SelectBlock()
        {
            // SelectedBR is not cleared here; it is emptied by PurgeList at the end of the
            // previous run.
            SelectedBR_ID.Clear();

            List<string> layers = new List<string>();
            layers.Add("RackDeviceBorder");
            layers.Add("RackDeviceProperties");
            layers.Add("RackDeviceSysname");

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            for (int i = 0; i < layers.Count(); i++)
            {
                // Each layer is checked under its own document lock and transaction. A transaction
                // is committed only when it adds a layer; otherwise it is disposed without
                // changes.
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                        if (lt.Has(layers.ElementAt(i)) == false)
                        {
                            LayerTableRecord ltr = new LayerTableRecord();
                            ltr.Name = layers.ElementAt(i);
                            lt.UpgradeOpen();
                            ObjectId ltId = lt.Add(ltr);
                            tr.AddNewlyCreatedDBObject(ltr, true);
                            tr.Commit();
                        }

                    }
                }
            }

            Database db2 = null;
            Document doc2;

            doc2 = Application.DocumentManager.MdiActiveDocument;
            db2 = doc2.Database;

            using (Transaction tr = db2.TransactionManager.StartTransaction())
            {
                // The selection prompt runs inside the transaction so that each picked object can
                // be opened through it.
                PromptSelectionResult psr2 = doc2.Editor.GetSelection();

                if (psr2.Status == PromptStatus.OK)
                {
                    SelectionSet acSSet = psr2.Value;

                    foreach (SelectedObject acSSObj in acSSet)
                    {
                        if (acSSObj != null)
                        {
                            if (tr.GetObject(acSSObj.ObjectId, OpenMode.ForWrite) is Entity ent)
                            {
                                // Selected entities that are not block references fail the cast
                                // and are skipped silently.
                                try
                                {
                                    BlockReference br = (BlockReference)ent;
                                    SelectedBR_ID.Add(br.ObjectId);
                                    SelectedBR.Add(br);
                                }
                                catch (System.Exception ex)
                                {
                                }
                            }
                        }
                    }
                }
                tr.Commit();
            }
            FillRackForm form = new FillRackForm();
            DialogResult dr = form.ShowDialog();

            if (form.DialogResult != DialogResult.OK)
                return;

            Rack = form.getSelectedRack();
            Unit = form.getSelectedUnit();
            TypeOfDrawing = form.getChecked();

            // The checked view codes are joined in form order. For example, F and S give "FS".
            // Only F, FS, R and SR match a branch below.
            string type = "";
            for (int i = 0; i < TypeOfDrawing.Count(); i++)
            {
                type += TypeOfDrawing.ElementAt(i);
            }



            for (int i = 0; i < SelectedBR_ID.Count(); i++)
            {
                // Option lists and Power are reset so that values from the previous block do not
                // carry over; attrBR and checkTypeOfDevice then refill them.
                _hard_options.Clear();
                _options.Clear();
                Power = null;
                attrBR(SelectedBR_ID.ElementAt(i));
                // A duplicate name skips the block entirely, including erasing and counting its
                // height.
                if (Sysnames.Contains(Sysname))
                {
                    continue;
                }


                // Returns "Device", "Patch", "Term" or an empty string. It also sets Heigth,
                // Width, Depth, inches and Power from attributes.
                String deviceOrPatch = checkTypeOfDevice(SelectedBR_ID.ElementAt(i));

                if (deviceOrPatch.Equals("Device"))
                {
                    // A device without a MODEL attribute can't be looked up, as if it were missing
                    // from the catalogue.
                    if (FullModel == null)
                    {
                        MessageBox.Show("\nThe device doesn't exist in your database");
                        // break ends the whole loop, so the remaining selected blocks are not
                        // drawn, but the cleanup after the loop still runs.
                        break;
                    }
                    // For example, "Maker Model A2" gives Manufacter "Maker" and Model "Model A2".
                    // A single word gives an empty Model.
                    string[] words = FullModel.Split(' ');
                    String Manufacter = words[0];
                    String Model = "";
                    for (int j = 1; j < words.Count(); j++)
                    {
                        Model += words[j];
                        if (j == words.Count() - 1)
                        {
                            break;
                        }
                        Model += " ";
                    }
                    try
                    {
                        // The database file is named after the manufacturer. Width, height and
                        // depth come back as one '?'-separated string, compared case-insensitively
                        // by upper-casing both sides. A result such as "482.6?44?300" splits into
                        // three fields.
                        var info = getInfoSQLite(Manufacter, "SELECT Width || '?' || Height || '?' || Depth from Full_Table WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model", Manufacter.ToUpper(), Model.ToUpper());
                        words = info.Split('?');
                        // A failed query returns null, which makes Split throw. A NULL column
                        // gives an empty result. Both cases, like a missing field, end in the
                        // catch below as a missing device.
                        if (words.Length < 3 || words.Contains(""))
                        {
                            throw new FormatException();
                        }

                        // A POWER attribute read by checkTypeOfDevice takes precedence; the
                        // database is queried only when this block has none.
                        if (Power == null)
                        {
                            var power = getInfoSQLite(Manufacter, "SELECT Power from Full_Table WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model", Manufacter.ToUpper(), Model.ToUpper());
                            // If this query fails, power is null, ToString throws, and the device
                            // is reported as missing.
                            Power = power.ToString() + " W";
                        }
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("\nThe device doesn't exist in your database");
                        break;
                    }
                    // XmlConvert parses with '.' as the decimal separator whatever the machine
                    // culture. Patch and terminal blocks skip this and keep the sizes that
                    // checkTypeOfDevice set.
                    Width = XmlConvert.ToDouble(words[0]);
                    Heigth = XmlConvert.ToDouble(words[1]);
                    Depth = XmlConvert.ToDouble(words[2]);
                }

                if (Depth == 0d)
                {
                    Depth = 80;
                }

                // Earlier drawings of this name are erased before the new views are created, so a
                // rerun replaces them instead of duplicating them.
                RemoveBRbyName(Sysname);

                if (type.Equals("F"))
                {
                    // All sizes are divided by 10 before drawing. For example, a height of 44 is
                    // passed as 4.4.
                    BlockItself mainView = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address,
                            Power, "FRONT", Rack, "", currentUnit, Unit, "SIDE", deviceOrPatch, inches, _options, _hard_options);
                }
                else if (type.Equals("FS"))
                {
                    BlockItself mainView = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address,
                            Power, "FRONT", Rack, "", currentUnit, Unit, "SIDE", deviceOrPatch, inches, _options, _hard_options);

                    // The side view gets "SIDE" as its own view and the main view as its
                    // companion, the reverse of the call above.
                    BlockItself sideView = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address,
                            Power, "SIDE", Rack, "", currentUnit, Unit, "FRONT", deviceOrPatch, inches, _options, _hard_options);
                }
                else if (type.Equals("R"))
                {
                    BlockItself mainView = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address,
                            Power, "REAR", Rack, "", currentUnit, Unit, "SIDE", deviceOrPatch, inches, _options, _hard_options);
                }
                else if (type.Equals("SR"))
                {
                    BlockItself mainView = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address,
                            Power, "REAR", Rack, "", currentUnit, Unit, "SIDE", deviceOrPatch, inches, _options, _hard_options);

                    BlockItself sideView = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address,
                            Power, "SIDE", Rack, "", currentUnit, Unit, "REAR", deviceOrPatch, inches, _options, _hard_options);
                }
                // The name is recorded even when the view code matched no branch.
                Sysnames.Add(Sysname);
                inches = false;
                // Heigth is 44 per rack unit, so an 88-high patch panel moves the next block two
                // units on.
                currentUnit += (Heigth / 44);
                Depth = 0d;
            }
            // Resetting these fields and lists lets the next run of the command start empty.
            currentUnit = 0;
            PurgeList(Sysnames);
            PurgeList(SelectedBR);
            PurgeList(SelectedBR_ID);
            PurgeList(_options);
            PurgeList(_hard_options);
            Depth = 0d;
            Power = null;
        }

        /// <summary>
        /// Returns the first column of the first row as text. Any failure, including a query that
        /// finds no row (ToString on null throws), returns null.
        /// </summary>
        private string getInfoSQLite(String Database, String commandText, String manufacturer, String model)
        {
            try
            {
                String result;
                // The Database argument names the SQLite file in a shared library folder.
                using (var connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" +
                                    Database + ".xml;Version=3"))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.CommandType = System.Data.CommandType.Text;
                        // Both parameters are always bound, so each query text must use
                        // @manufacturer and @model.
                        command.Parameters.AddWithValue("@manufacturer", manufacturer);
                        command.Parameters.AddWithValue("@model", model);
                        result = command.ExecuteScalar().ToString();
                    }
                    connection.Close();

                }
                return result;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

            /// <summary>
            /// Copies the block's attributes into Sysname, FullModel, Ip_Address and User, and
            /// appends to the option lists. When a tag repeats, the last value wins for the single
            /// fields.
            /// </summary>
            private void attrBR(ObjectId br_ObId)
        {
            Sysname = FullModel = Ip_Address = null;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference br = (BlockReference)tr.GetObject(br_ObId, OpenMode.ForRead);
                AttributeCollection ac_atts = br.AttributeCollection;
                foreach (ObjectId id_atrref in ac_atts)
                {
                    AttributeReference atrref = tr.GetObject(id_atrref, OpenMode.ForRead) as AttributeReference;

                    // The fields were cleared above, so a block without a tag leaves its value null.
                    if (atrref.Tag.Equals("SYSNAME") || atrref.Tag.Equals("PATCHNAME") || atrref.Tag.Equals("TERMNAME"))
                    {
                        Sysname = atrref.TextString;
                    }

                    if (atrref.Tag.Equals("MODEL"))
                    {
                        FullModel = atrref.TextString;
                    }
                    if (atrref.Tag.Equals("IP"))
                    {
                        Ip_Address = atrref.TextString;
                    }
                    if (atrref.Tag.Equals("USER"))
                    {
                        User = atrref.TextString;
                    }
                    // Tag "HARD OPTION1" goes only to _hard_options, because the next test
                    // excludes tags containing HARD. "OPTION2" goes only to _options.
                    if (atrref.Tag.Contains("HARD OPTION"))
                    {
                        _hard_options.Add(atrref.TextString);
                    }

                    if (atrref.Tag.Contains("OPTION") && !atrref.Tag.Contains("HARD"))
                    {
                        _options.Add(atrref.TextString);
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Scans every block table record, including layouts and block definitions, for references
        /// whose RACKNAME or FRAMENAME equals BlockName. It sets SizeOfRack and the view's extents
        /// from them.
        /// </summary>
        private void getBRbyName(String BlockName, String View)
        {
            int RACKNAME_checks = 0;
            int is_rack = 0;
            int RACKSIZE_checks = 0;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            HostApplicationServices hostApplicationServices = HostApplicationServices.Current;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                foreach (ObjectId btrId in bt)
                {
                    BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;

                    foreach (ObjectId entId in btr)
                    {
                        DBObject dbObj = tr.GetObject(entId, OpenMode.ForRead);


                        if (dbObj is BlockReference)
                        {
                            try
                            {
                                BlockReference bRef = (BlockReference)dbObj;
                                ObjectId objID = dbObj.ObjectId;
                                AttributeCollection ac_atts = bRef.AttributeCollection;
                                foreach (ObjectId id_atrref in ac_atts)
                                {
                                    AttributeReference atrref = tr.GetObject(id_atrref, OpenMode.ForRead) as AttributeReference;
                                    // The counters are checked as the attributes are iterated.
                                    // SIZE and RACKVIEW are therefore used only when they come
                                    // after the matching name tag in the same block.
                                    if (atrref.Tag.Equals("RACKNAME") || atrref.Tag.Equals("FRAMENAME"))
                                    {
                                        if (atrref.TextString.Equals(BlockName))
                                        {
                                            RACKNAME_checks++;
                                            is_rack++;
                                        }
                                    }

                                    if (atrref.Tag.Equals("SIZE") && RACKNAME_checks > 0)
                                    {
                                        SizeOfRack = Convert.ToDouble(atrref.TextString);
                                        RACKNAME_checks = 0;
                                    }

                                    if (atrref.Tag.Equals("RACKVIEW"))
                                    {
                                        if (atrref.TextString.Equals(View) && is_rack > 0)
                                        {
                                            // GeometricExtents is read only here. Clearing is_rack
                                            // afterwards means a later RACKVIEW in the same block
                                            // does not overwrite these values.
                                            MinX = bRef.GeometricExtents.MinPoint.X;
                                            MinY = bRef.GeometricExtents.MinPoint.Y;
                                            MaxX = bRef.GeometricExtents.MaxPoint.X;
                                            MaxY = bRef.GeometricExtents.MaxPoint.Y;
                                            is_rack = 0;
                                        }
                                    }

                                }
                                // Counters are reset per block reference, so a match never carries
                                // over to the next block.
                                RACKNAME_checks = 0;
                                RACKSIZE_checks = 0;
                                is_rack = 0;
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {

                            }
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Classifies the block by its name tag and fills the dimension fields from PATCH* or TERM*
        /// attributes. If several name tags exist, the last one iterated decides the result.
        /// </summary>
        private String checkTypeOfDevice(ObjectId br_ObId)
        {
            String deviceOrPatch = "";
            int checks = 0;
            int checkTerm = 0;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            HostApplicationServices hostApplicationServices = HostApplicationServices.Current;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference bRef = (BlockReference)tr.GetObject(br_ObId, OpenMode.ForRead);
                AttributeCollection ac_atts = bRef.AttributeCollection;
                foreach (ObjectId id_atrref in ac_atts)
                {
                    AttributeReference atrref = tr.GetObject(id_atrref, OpenMode.ForWrite) as AttributeReference;

                    if (atrref.Tag.Equals("SYSNAME"))
                    {
                        deviceOrPatch = "Device";
                    }



                    if (atrref.Tag.Equals("PATCHNAME"))
                    {
                        deviceOrPatch = "Patch";
                        checks++;
                    }

                    if (atrref.Tag.Equals("PATCHHEIGHT"))
                    {

                        // Heights are given in rack units and stored at 44 per unit. For example,
                        // "2" becomes 88.
                        Heigth = Convert.ToDouble(atrref.TextString) * 44;
                        checks++;
                    }

                    if (atrref.Tag.Equals("PATCHWIDTH"))
                    {
                        Width = Convert.ToDouble(atrref.TextString);
                    }

                    if (atrref.Tag.Equals("PATCHDEPTH"))
                    {
                        // A trailing inch mark is stripped and the number is converted at 25.4 per
                        // inch. For example, 19" becomes 482.6 and inches is set. Without the mark
                        // the value is used as is.
                        string t = atrref.TextString;
                        if (atrref.TextString.Contains("\""))
                        {
                            t = t.Remove(t.Length - 1);
                            Depth = Convert.ToDouble(t) * 25.4;
                            inches = true;
                        }
                        else
                        {
                            Depth = Convert.ToDouble(t);
                        }
                    }

                    if (atrref.Tag.Equals("TERMNAME"))
                    {
                        deviceOrPatch = "Term";
                        checkTerm++;
                    }

                    if (atrref.Tag.Equals("TERMHEIGHT"))
                    {
                        Heigth = Convert.ToDouble(atrref.TextString) * 44;
                        checks++;
                    }

                    if (atrref.Tag.Equals("TERMWIDTH"))
                    {
                        Width = Convert.ToDouble(atrref.TextString);
                    }

                    if (atrref.Tag.Equals("TERMDEPTH"))
                    {
                        string t = atrref.TextString;
                        if (atrref.TextString.Contains("\""))
                        {
                            t = t.Remove(t.Length - 1);
                            Depth = Convert.ToDouble(t) * 25.4;
                            inches = true;
                        }
                        else
                        {
                            Depth = Convert.ToDouble(t);
                        }
                    }
                    if (atrref.Tag.Equals("USER"))
                    {
                        User = atrref.TextString;
                    }
                    // A POWER attribute here takes precedence over the database lookup in
                    // SelectBlock.
                    if (atrref.Tag.Equals("POWER"))
                    {
                        Power = atrref.TextString;
                    }
                }
                checks = 0;
                checkTerm = 0;
                tr.Commit();
            }
            return deviceOrPatch;
        }

        /// <summary>
        /// Erases every block reference, in any block table record, whose SYSNAME, PATCHNAME or
        /// TERMNAME equals BlockName and which also has a RACK attribute. Selected source blocks
        /// without RACK are kept.
        /// </summary>
        private void RemoveBRbyName(String BlockName)
        {
            int RACKNAME_checks = 0;
            int is_rack = 0;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            HostApplicationServices hostApplicationServices = HostApplicationServices.Current;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;

                foreach (ObjectId btrId in bt)
                {
                    BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForWrite) as BlockTableRecord;

                    foreach (ObjectId entId in btr)
                    {
                        DBObject dbObj = tr.GetObject(entId, OpenMode.ForRead);


                        if (dbObj is BlockReference)
                        {
                            try
                            {
                                BlockReference bRef = (BlockReference)dbObj;
                                ObjectId objID = dbObj.ObjectId;
                                AttributeCollection ac_atts = bRef.AttributeCollection;
                                foreach (ObjectId id_atrref in ac_atts)
                                {
                                    AttributeReference atrref = tr.GetObject(id_atrref, OpenMode.ForWrite) as AttributeReference;

                                    if (atrref.Tag.Equals("SYSNAME") || (atrref.Tag.Equals("PATCHNAME"))
                                         || (atrref.Tag.Equals("TERMNAME")))
                                    {
                                        if (atrref.TextString.Equals(BlockName))
                                        {
                                            RACKNAME_checks++;
                                        }
                                    }

                                    // RACK must come after the name tag in attribute order for the
                                    // block to be erased. Resetting the counter stops a second
                                    // RACK tag from erasing the block again.
                                    if (atrref.Tag.Equals("RACK") && RACKNAME_checks > 0)
                                    {
                                        try
                                        {
                                            bRef.UpgradeOpen();
                                            bRef.Erase();
                                            RACKNAME_checks = 0;
                                        }
                                        catch (System.Exception ex)
                                        {
                                            MessageBox.Show(ex.Message + ex.Source + "\n");
                                            // The return skips the commit, so the transaction is
                                            // disposed and erasures made earlier in this call are
                                            // undone.
                                            return;
                                        }
                                    }
                                }
                                RACKNAME_checks = 0;
                                is_rack = 0;
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {

                            }
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Empties the list in place. The three overloads differ only in element type.
        /// </summary>
        private void PurgeList(List<String> list)
        {
            list.RemoveRange(0, list.Count());
        }

        private void PurgeList(List<BlockReference> list)
        {
            list.RemoveRange(0, list.Count());
        }

        private void PurgeList(List<ObjectId> list)
        {
            list.RemoveRange(0, list.Count());
        }
        /// <summary>
        /// Finds every block reference whose name tag equals BlockName and writes its LOCATION
        /// through setLocation, using the static Rack and Unit chosen in the form. All writes share
        /// one transaction.
        /// </summary>
        private void findLocation(String BlockName, String View)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            HostApplicationServices hostApplicationServices = HostApplicationServices.Current;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                foreach (ObjectId btrId in bt)
                {
                    BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;

                    foreach (ObjectId entId in btr)
                    {
                        DBObject dbObj = tr.GetObject(entId, OpenMode.ForRead);


                        if (dbObj is BlockReference)
                        {
                            try
                            {
                                BlockReference bRef = (BlockReference)dbObj;
                                ObjectId objID = dbObj.ObjectId;
                                AttributeCollection ac_atts = bRef.AttributeCollection;
                                foreach (ObjectId id_atrref in ac_atts)
                                {
                                    AttributeReference atrref = tr.GetObject(id_atrref, OpenMode.ForRead) as AttributeReference;

                                    if (atrref.Tag.Equals("SYSNAME") || (atrref.Tag.Equals("PATCHNAME"))
                                         || (atrref.Tag.Equals("TERMNAME")))
                                    {
                                        if (atrref.TextString.Equals(BlockName))
                                        {
                                            BRforLocation = bRef;
                                            setLocation(BRforLocation, tr, Rack, Unit.ToString(), View);
                                        }
                                    }
                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {

                            }
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Writes each LOCATION attribute of the block unless the view is SIDE. No LOCATION is
        /// written when SelectedBR is empty.
        /// </summary>
        private void setLocation(BlockReference BRforLocation, Transaction trans, String RackName, String Unit, String View)
        {
            AttributeCollection ac_atts = BRforLocation.AttributeCollection;
            foreach (ObjectId id_atrref in ac_atts)
            {
                AttributeReference atrref = trans.GetObject(id_atrref, OpenMode.ForWrite) as AttributeReference;

                if (atrref.Tag.Equals("LOCATION") && (SelectedBR.Count() > 1))
                {
                    // With more than one block selected, the unit is Unit parsed as a 16-bit
                    // integer plus Cycle_Change. For example, "12" with Cycle_Change 0 gives "R1,
                    // Unit 12, FRONT" for rack R1.
                    if (!View.Equals("SIDE"))
                        atrref.TextString = RackName + ", Unit " + (Cycle_Change + Convert.ToInt16(Unit)).ToString() + ", " + View;
                }
                if (atrref.Tag.Equals("LOCATION") && (SelectedBR.Count() == 1))
                {
                    // With one block selected, the unit text is copied as given, without parsing.
                    if (!View.Equals("SIDE"))
                        atrref.TextString = RackName + ", Unit " + Unit.ToString() + ", " + View;
                }
            }
        }

        /// <summary>
        /// Keeps only ASCII digits, ASCII letters, '.' and '_'. For example, "A-1 B/2" becomes
        /// "A1B2", and an empty string returns empty.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
