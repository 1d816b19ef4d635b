/*
 * Draws rack elevations in ZWCAD for the block references the user selects, with all the work done
 * inside the FRack constructor. The constructor makes sure three layers exist and collects the
 * selected block references. It then shows the FR dialog to get a rack, a starting unit and the
 * views to draw. For each block it reads attributes through attrBR and checkTypeOfDevice, and for
 * devices it looks up size and power in a SQLite file chosen by manufacturer through
 * getInfoSQLite. It then erases any earlier drawing of the same name with RemoveBRbyName and
 * builds a BlockItself per chosen view. Most dimension and state fields are static, so they are
 * shared by every instance, and the constructor resets several of them at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Geometry;
using System.Xml;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using Color = ZwSoft.ZwCAD.Colors.Color;
using ColorMethod = ZwSoft.ZwCAD.Colors.ColorMethod;
using ZwSoft.ZwCAD.Colors;

namespace DrawRack
{
    /// <summary>
    /// Holds the selection, the per-block attribute values and the drawing cursor for one run of
    /// the constructor, plus helpers that scan the drawing database for blocks by attribute value.
    /// </summary>
    class FRack
    {
        List<string> TypeOfSignal = new List<string>();
        /// <summary>
        /// Values of attributes whose tag contains OPTION but not HARD, collected by attrBR and
        /// cleared before each block.
        /// </summary>
        List<string> _options = new List<string>();
        /// <summary>
        /// Values of attributes whose tag contains HARD OPTION, collected by attrBR and cleared
        /// before each block.
        /// </summary>
        List<string> _hard_options = new List<string>();
        /// <summary>
        /// Parallel to SelectedBR_ID and in selection order; setLocation uses its count to choose
        /// between the two LOCATION formats.
        /// </summary>
        List<BlockReference> SelectedBR = new List<BlockReference>();
        List<ObjectId> SelectedBR_ID = new List<ObjectId>();
        /// <summary>
        /// Names already drawn in this run, used to skip a second block with the same name.
        /// </summary>
        List<string> Sysnames = new List<string>();
        /// <summary>
        /// View codes returned by the dialog, which are concatenated into the string that selects
        /// the views to draw.
        /// </summary>
        List<string> TypeOfDrawing = new List<string>();
        static BlockReference br;
        string Sysname;
        string FullModel;
        /// <summary>
        /// Set by getBRbyName from the SIZE attribute of the matching rack block.
        /// </summary>
        static double SizeOfRack;
        /// <summary>
        /// Number of rack units already filled in this run; it is passed to BlockItself as the
        /// vertical offset for the next block.
        /// </summary>
        double currentUnit = 0;
        /// <summary>
        /// Set by checkTypeOfDevice when a depth attribute carries an inch mark, and reset to false
        /// after each block is drawn.
        /// </summary>
        bool inches = false;
        static string Rack;
        static int NumbersOfUnits;
        static int Unit;
        static BlockReference BRforLocation;

        /// <summary>
        /// Block dimensions as read from attributes or the database; they are divided by 10 before
        /// they reach BlockItself.
        /// </summary>
        static double Width;
        static double Heigth;
        static double Depth;
        /// <summary>
        /// Extents of the rack view found by getBRbyName.
        /// </summary>
        static double MinX;
        static double MinY;
        static double MaxX;
        static double MaxY;
        /// <summary>
        /// Added to the unit number in setLocation when more than one block was selected.
        /// </summary>
        static double Cycle_Change;
        static double Cycle_temp;
        static string Ip_Address;
        static string User;
        static string Power;
 
        /// <summary>
        /// Runs the whole command, so constructing an FRack prompts the user, shows a dialog and
        /// changes the drawing.
        /// </summary>
        public FRack()
        {
            SelectedBR_ID.Clear();
            List<string> LayersList = new List<string>()
            {
                {"RackDeviceBorder"},
                { "RackDeviceProperties"},
                { "RackDeviceSysname"},
            };
            // Each layer gets its own document lock and transaction; the transaction is committed
            // only when a layer is added, so an existing layer leaves the database untouched.
            for (int i = 0; i < LayersList.Count(); i++)
            {
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    Database dd = doc.Database;

                    using (Transaction transaction = dd.TransactionManager.StartTransaction())
                    {
                        LayerTable table = transaction.GetObject(dd.LayerTableId, OpenMode.ForRead) as LayerTable;
                        if (!table.Has(LayersList.ElementAt(i)))
                        {
                            LayerTableRecord tableRec = new LayerTableRecord();
                            tableRec.Name = LayersList.ElementAt(i);
                            // The layer table was opened for read, so it must be upgraded before
                            // Add can insert the new record.
                            table.UpgradeOpen();
                            ObjectId tableRecId = table.Add(tableRec);
                            // Registers the new record with the transaction so it is kept on
                            // commit.
                            transaction.AddNewlyCreatedDBObject(tableRec, true);
                            transaction.Commit();
                        }
                        else
                            continue;
                    }
                }
            }

            Document doc2 = Application.DocumentManager.MdiActiveDocument;
            Database db2 = doc2.Database;
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction transaction = db2.TransactionManager.StartTransaction())
                {
                    // If the user cancels the selection, both selection lists stay empty; the
                    // dialog is still shown, but the drawing loop then has nothing to do.
                    PromptSelectionResult prSelectionRes = doc2.Editor.GetSelection();
                    if (prSelectionRes.Status == PromptStatus.OK)
                    {
                        SelectionSet selBrSet = prSelectionRes.Value;
                        foreach (SelectedObject sob in selBrSet)
                        {
                            if (sob == null)
                                continue;
                            // Entities are opened for write, which is why this runs under the
                            // document lock.
                            Entity ent = transaction.GetObject(sob.ObjectId, OpenMode.ForWrite) as Entity;
                            if (ent == null)
                                continue;
                            try
                            {
                                // The cast throws for anything that is not a block reference; the
                                // catch skips it, so only block references reach the two lists.
                                BlockReference block = (BlockReference)ent;
                                SelectedBR_ID.Add(block.ObjectId);
                                SelectedBR.Add(block);
                            }
                            catch (System.Exception)
                            {
                                continue;
                            }
                        }
                    }
                    transaction.Commit();
                }
            }

            FR fr = new FR();
            fr.ShowDialog();
            // A false or null dialog result leaves the constructor before anything is drawn or
            // reset.
            if (fr.DialogResult != true)
                return;
            Rack = fr.getSelectedRack();
            Unit = fr.getSelectedUnit();
            TypeOfDrawing = fr.getChecked();
            // Joins the checked view codes into one key, so that front and side checked together
            // give "FS". Only "F", "FS", "R" and "SR" create drawings below; any other key still
            // runs the rest of each iteration.
            string s = "";
            for (int i = 0; i < TypeOfDrawing.Count(); i++)
                s += TypeOfDrawing.ElementAt(i);
                // Blocks are drawn in the order they were selected, each one placed above the
                // previous one by currentUnit.
                for (int i = 0; i < (SelectedBR_ID.Count()); i++)
                {
                    // Clears the per-block values so options and POWER from the previous block do
                    // not carry over. Width, Heigth and Depth are overwritten later in the
                    // iteration.
                    _hard_options.Clear();
                    _options.Clear();
                    Power = null;
                    // Sets Sysname, FullModel and Ip_Address for this block, and fills the two
                    // option lists.
                    attrBR(SelectedBR_ID.ElementAt(i));
                    // A Sysname drawn earlier in this run is skipped.
                    if (Sysnames.Contains(Sysname))
                        continue;
                    // Returns "Device", "Patch", "Term" or an empty string. For panels it also
                    // fills Heigth, Width and Depth, and it sets Power when a POWER attribute
                    // exists.
                    string typeDevice = checkTypeOfDevice(SelectedBR_ID.ElementAt(i));
                    if(typeDevice.Equals("Device"))
                    {
                       // A device without a MODEL attribute can't be looked up, as if it were
                       // missing from the catalogue.
                       if (FullModel == null)
                       {
                          MessageBox.Show("\nThe device doesn't exist in your database");
                          // break ends the whole loop, so no later selected block is drawn either.
                          break;
                       }
                       // The first word of MODEL is the manufacturer and the rest, rejoined with
                       // single spaces, is the model; "ABC Model 12" gives "ABC" and "Model 12".
                       string[] mass = FullModel.Split(' ');
                       string fManufacturer = mass[0];
                       string sModel = "";
                       for(int j = 1; j < mass.Count(); j++)
                       {
                           sModel += mass[j];
                           if (j == mass.Count() - 1)
                           {
                              break;
                           }
                           else 
                           {
                              sModel += " ";
                           }
                       }
                       try
                       {
                            // The manufacturer also names the database file. The query packs the
                            // three dimensions into one '?'-separated string. A failed lookup
                            // returns null, so the Split below throws and the catch reports the
                            // device as missing.
                            string objModel = getInfoSQLite(fManufacturer, "SELECT Width || '?' || Height || '?' || Depth from Full_Table WHERE upper(Manufacturer) =  @manufacturer AND upper(Model) = @model", fManufacturer.ToUpper(), sModel.ToUpper());
                            mass = objModel.Split('?');
                            // If any dimension column is NULL, SQLite's || yields NULL, and the
                            // scalar's ToString gives an empty string. Splitting that yields a
                            // single empty entry, which this check turns into the not-found
                            // message.
                            if (mass.Length < 3 || mass.Contains(""))
                            {
                                throw new FormatException();
                            }
                            // A POWER attribute read in checkTypeOfDevice takes priority; the
                            // database is asked only when this block has none.
                            if(Power == null)
                            { 
                                // A null result makes objPower.ToString() throw into the same
                                // catch. A NULL Power column comes back as an empty string and
                                // gives " W".
                                string objPower = getInfoSQLite(fManufacturer, "SELECT Power from Full_Table WHERE upper(Manufacturer) =  @manufacturer AND upper(Model) = @model", fManufacturer.ToUpper(), sModel.ToUpper());
                                Power = objPower.ToString() + " W";
                            }
                        }
                        catch (System.Exception)
                       {
                          MessageBox.Show("\nThe device doesn't exist in your database");
                          break;
                       }
        
                       // XmlConvert parses with invariant formatting, so a value such as "482.6"
                       // reads the same under any regional settings.
                       Width = XmlConvert.ToDouble(mass[0]);
                       Heigth = XmlConvert.ToDouble(mass[1]);
                       Depth = XmlConvert.ToDouble(mass[2]);
                     }

                    // Applies a default depth when neither the attributes nor the database gave
                    // one, or when the stored depth is zero.
                    if (Depth == 0)
                          Depth = 80;
                    // Erases any earlier drawing with this name before a new one is built, so
                    // drawing the same device again replaces it.
                    RemoveBRbyName(Sysname);

                    if(s.Equals("F"))
                    {
                        // Each BlockItself draws one view; the argument after the view name names
                        // the companion view. Dimensions are divided by 10 before they are passed.
                        BlockItself bi = new BlockItself(Heigth/10, Width/10, Depth/10, FullModel, Sysname, Ip_Address, Power, "FRONT", Rack, "", currentUnit, Unit, "SIDE", typeDevice, inches, _options, _hard_options);
                    }

                    else if (s.Equals("FS"))
                    {
                        BlockItself bi = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address, Power, "FRONT", Rack, "", currentUnit, Unit, "SIDE", typeDevice, inches, _options, _hard_options);
                        // "FS" draws the front view first and then the side view from the same
                        // values and the same currentUnit.
                        bi = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address, Power, "SIDE", Rack, "", currentUnit, Unit, "FRONT", typeDevice, inches, _options, _hard_options);
                    }

                    else if(s.Equals("R"))
                    {
                        BlockItself bi = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address, Power, "REAR", Rack, "", currentUnit, Unit, "SIDE", typeDevice, inches, _options, _hard_options);
                    }

                    else if(s.Equals("SR"))
                    {
                        BlockItself bi = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address, Power, "REAR", Rack, "", currentUnit, Unit, "SIDE", typeDevice, inches, _options, _hard_options);
                        bi = new BlockItself(Heigth / 10, Width / 10, Depth / 10, FullModel, Sysname, Ip_Address, Power, "SIDE", Rack, "", currentUnit, Unit, "REAR", typeDevice, inches, _options, _hard_options);
                    }
                    Sysnames.Add(Sysname);
                    // inches is reset here because checkTypeOfDevice only ever sets it to true.
                    inches = false;
                    // Heights are stored as units times 44 (see the PATCHHEIGHT/TERMHEIGHT reads),
                    // so this moves the next block up by whole units. For example, PATCHHEIGHT
                    // "2" gives Heigth 88, and currentUnit goes up by 2.
                    currentUnit = currentUnit + Heigth / 44;
                    // Depth is reset so the default check above applies afresh to the next block.
                    Depth = 0;
                }

            // The static fields and lists outlive this instance, so the run's cursor, name list,
            // selection and options are cleared for the next command.
            currentUnit = 0;
            PurgeList(Sysnames);
            PurgeList(SelectedBR);
            PurgeList(SelectedBR_ID);
            PurgeList(_options);
            PurgeList(_hard_options);
            Depth = 0;
            Power = null;
        }
        /// <summary>
        /// Opens the SQLite file named after the first argument in a fixed shared folder and binds
        /// the manufacturer and model parameters. It returns the first column of the first row as
        /// text. Any exception, including the one from ToString when no row matches, is swallowed
        /// and null is returned, so every caller must handle null.
        /// </summary>
        private string getInfoSQLite(string Database, string commandText, string manufacturer, string model)
        {
            try
            {
                string obj;
                using (System.Data.SQLite.SQLiteConnection connection = new System.Data.SQLite.SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + Database + ".xml;Version=3"))
                {
                    connection.Open();                    
                    using (System.Data.SQLite.SQLiteCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = commandText;
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Parameters.AddWithValue("@manufacturer", manufacturer);
                        cmd.Parameters.AddWithValue("@model", model);
                        obj = cmd.ExecuteScalar().ToString();
                    }
                    connection.Close();
                }
                return obj;
            }
            catch (System.Exception)
            {
                return null;
            }
            

        }
        /// <summary>
        /// Получаем собственные атрибуты Панелей и запоминаем для конкретного объекта
        /// </summary>
        /// <param name="br_ObId"></param>
        private void attrBR(ObjectId br_ObId)
        {
            // Resets the three per-block fields so a block without these tags leaves them null
            // rather than holding the previous block's values. User is not reset.
            Sysname = FullModel = Ip_Address = null;
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // Only reads, so no document lock is taken, unlike checkTypeOfDevice.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference br = (BlockReference)tr.GetObject(br_ObId, OpenMode.ForRead);                    
                AttributeCollection collection = br.AttributeCollection;
                foreach (ObjectId objectId in collection)
                {
                    AttributeReference attRef = objectId.GetObject(OpenMode.ForRead) as AttributeReference;
                    // When a block has more than one of these name tags, the one that comes last
                    // in the attribute collection wins.
                    if (attRef.Tag.Equals("SYSNAME") || attRef.Tag.Equals("PATCHNAME") || attRef.Tag.Equals("TERMNAME") || attRef.Tag.Equals("FRAMENAME"))
                    {
                        Sysname = attRef.TextString;
                    }
                    if(attRef.Tag.Equals("MODEL"))
                    {
                        FullModel = attRef.TextString;
                    }
                    if (attRef.Tag.Equals("IP"))
                    {
                        Ip_Address = attRef.TextString;
                    }
    
                    if (attRef.Tag.Equals("USER"))
                    {
                        User = attRef.TextString;
                    }
                    
                    // Tags are matched by substring, so "HARD OPTION1" goes to the hard list, and
                    // "OPTION1" fails the HARD test and goes only to _options.
                    if (attRef.Tag.Contains("HARD OPTION"))
                    {
                        _hard_options.Add(attRef.TextString);
                    }
                    
                    if (attRef.Tag.Contains("OPTION") && !attRef.Tag.Contains("HARD"))
                    {
                        _options.Add(attRef.TextString); 
                    }
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// Получаем габарит стойки
        /// </summary>
        /// <param name="BlockName"></param>
        /// <param name="View"></param>
        private void getBRbyName(string BlockName, string View)
        {
            int counter_NameOfrack = 0;
            int counter_RackView = 0;
            int counter_Stop = 0;
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            HostApplicationServices acadApp = HostApplicationServices.Current;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (ObjectId btrId in bt)
                {
                    BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;


                    foreach (ObjectId id in btr)
                    {
                        DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                        if (obj is BlockReference)
                        {
                            try
                            {
                                BlockReference br = (BlockReference)obj;
                                ObjectId btrId_Attr = br.ObjectId;

                                //Get the attribute collection from the block reference
                                AttributeCollection collection = br.AttributeCollection;

                                foreach (ObjectId objectId in collection)
                                {
                                    AttributeReference attRef = (AttributeReference)tr.GetObject(objectId, OpenMode.ForRead);

                                    // A name match arms two counters. The first lets a following
                                    // SIZE attribute be taken, and the second lets a following
                                    // RACKVIEW attribute with the requested view record the
                                    // extents.
                                    if (attRef.Tag.Equals("RACKNAME") || attRef.Tag.Equals("FRAMENAME"))
                                    {
                                        if (attRef.TextString.Equals(BlockName))
                                        {
                                            counter_NameOfrack++;
                                            counter_Stop++;
                                        }
                                    }

                                    if (attRef.Tag.Equals("SIZE") && counter_NameOfrack > 0)
                                    {
                                        SizeOfRack = Convert.ToDouble(attRef.TextString);
                                        counter_NameOfrack = 0;
                                    }

                                    if (attRef.Tag.Equals("RACKVIEW"))
                                    {
                                        if (attRef.TextString.Equals(View) && counter_Stop > 0)
                                        {
                                            // If several references match, the last one scanned
                                            // sets the extents.
                                            MinX = br.GeometricExtents.MinPoint.X;
                                            MinY = br.GeometricExtents.MinPoint.Y;
                                            MaxX = br.GeometricExtents.MaxPoint.X;
                                            MaxY = br.GeometricExtents.MaxPoint.Y;

                                            counter_Stop = 0;
                                        }
                                    }

                                }
                                // Counters are reset per reference, so a name match on one block
                                // never unlocks SIZE or RACKVIEW on another.
                                counter_NameOfrack = 0;
                                counter_RackView = 0;
                                counter_Stop = 0;
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception)
                            {
                                continue;
                            }

                        }
                    }
                }
                tr.Commit();
            }
        }





        /// <summary>
        /// Classifies the block by its name tag and, for patch and term panels, reads their size
        /// into the shared static fields.
        /// </summary>
        private string checkTypeOfDevice(ObjectId br_ObId)
        {
            string s = "";
            int counter_PatchOrTerm = 0;
            int counter_Panel_Id = 0;
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            HostApplicationServices acadApp = HostApplicationServices.Current;

            // Attributes are opened for write, which needs the document lock.
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockReference br = (BlockReference)tr.GetObject(br_ObId, OpenMode.ForRead);

                    //Get the attribute collection from the block reference
                    AttributeCollection collection = br.AttributeCollection;

                    foreach (ObjectId objectId in collection)
                    {
                        AttributeReference attRef = (AttributeReference)tr.GetObject(objectId, OpenMode.ForWrite);
                        // Later tags overwrite s, so a block carrying both SYSNAME and PATCHNAME
                        // gets the type of whichever comes last.
                        if (attRef.Tag.Equals("SYSNAME") || attRef.Tag.Equals("FRAMENAME"))
                        {
                            s = "Device";
                        }

                        if (attRef.Tag.Equals("PATCHNAME"))
                        {
                            s = "Patch";
                            counter_PatchOrTerm++;
                        }
                        if (attRef.Tag.Equals("PATCHHEIGHT"))
                        {
                            // Height is stored as units times 44; "2" gives 88.
                            Heigth = Convert.ToDouble(attRef.TextString) * 44;
                            counter_PatchOrTerm++;
                        }
                        if (attRef.Tag.Equals("PATCHWIDTH"))
                        {
                            Width = Convert.ToDouble(attRef.TextString);
                        }
                        if (attRef.Tag.Equals("PATCHDEPTH"))
                        {
                            string temp = attRef.TextString;
                            // A depth with an inch mark has its last character removed and is
                            // converted to millimetres. "19\"" becomes 19 × 25.4 = 482.6 and sets
                            // inches to true.
                            if (attRef.TextString.Contains("\""))
                            {
                                temp = temp.Remove(temp.Length - 1);
                                Depth = Convert.ToDouble(temp) * 25.4;
                                inches = true;
                            }
                            else
                            {
                                Depth = Convert.ToDouble(temp);
                            }
                        }
                        if (attRef.Tag.Equals("TERMNAME"))
                        {
                            s = "Term";
                            counter_Panel_Id++;
                        }
                        if (attRef.Tag.Equals("TERMHEIGHT"))
                        {
                            Heigth = Convert.ToDouble(attRef.TextString) * 44;
                            counter_PatchOrTerm++;
                        }
                        if (attRef.Tag.Equals("TERMWIDTH"))
                        {
                            Width = Convert.ToDouble(attRef.TextString);
                        }
                        if (attRef.Tag.Equals("TERMDEPTH"))
                        {
                            string temp = attRef.TextString;
                            if (attRef.TextString.Contains("\""))
                            {
                                temp = temp.Remove(temp.Length - 1);
                                Depth = Convert.ToDouble(temp) * 25.4;
                                inches = true;
                            }
                            else
                            {
                                Depth = Convert.ToDouble(temp);
                            }
                        }
                        if (attRef.Tag.Equals("USER"))
                        {
                            User = attRef.TextString;
                        }
                        // A POWER attribute here is what lets the constructor skip the database
                        // power lookup.
                        if (attRef.Tag.Equals("POWER"))
                        {
                            Power = attRef.TextString;
                        }
                    }
                    counter_Panel_Id = 0;
                    counter_PatchOrTerm = 0;

                    tr.Commit();
                }
            }
            return s;
        }
        /// <summary>
        /// Очищаем поля
        /// </summary>
        /// <param name="str"></param>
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
        /// <summary>
        /// Erases every block reference whose SYSNAME, PATCHNAME or TERMNAME equals the given name
        /// and that also has a RACK or FRAME attribute later in its collection.
        /// </summary>
        private void RemoveBRbyName(string BlockName)
        {
            int counter_ForSysName = 0;
            int counter_ForDrawing = 0;
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            HostApplicationServices acadApp = HostApplicationServices.Current;

            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The block table and every record are opened for write so that any reference
                    // in them can be erased.
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                    foreach (ObjectId btrId in bt)
                    {
                        BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForWrite) as BlockTableRecord;


                        foreach (ObjectId id in btr)
                        {
                            DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                            if (obj is BlockReference)
                            {
                                try
                                {
                                    BlockReference br = (BlockReference)obj;
                                    ObjectId btrId_Attr = br.ObjectId;

                                    //Get the attribute collection from the block reference
                                    AttributeCollection collection = br.AttributeCollection;

                                    foreach (ObjectId objectId in collection)
                                    {
                                        AttributeReference attRef = (AttributeReference)tr.GetObject(objectId, OpenMode.ForWrite);
                                        if (attRef.Tag.Equals("SYSNAME") || attRef.Tag.Equals("PATCHNAME") || attRef.Tag.Equals("TERMNAME"))
                                        {
                                            if (attRef.TextString.Equals(BlockName))
                                            {
                                                counter_ForSysName++;
                                            }
                                        }
                                        // The name tag has to come before RACK or FRAME in the
                                        // collection, because the counter is only raised when the
                                        // name tag is reached.
                                        if ((attRef.Tag.Equals("RACK") && counter_ForSysName > 0) || attRef.Tag.Equals("FRAME") && counter_ForSysName > 0)
                                        {
                                            try
                                            {
                                                br.UpgradeOpen();
                                                br.Erase();

                                                // The counter is cleared after erasing, so a block
                                                // with both RACK and FRAME is not erased twice.
                                                counter_ForSysName = 0;
                                            }
                                            catch (System.Exception ex)
                                            {
                                                MessageBox.Show(ex.Message + ex.Source + "\n");
                                                // Returning here leaves the transaction uncommitted,
                                                // so disposing it undoes any erasures already made
                                                // in this call.
                                                return;
                                            }

                                        }
                                    }
                                    counter_ForSysName = 0;
                                    counter_ForDrawing = 0;
                                }
                                catch (ZwSoft.ZwCAD.Runtime.Exception)
                                {
                                    continue;
                                }

                            }
                        }
                    }
                    tr.Commit();
                }

            }



        }
        /// <summary>
        /// Очищает список строкового типа
        /// </summary>
        /// <param name="list"></param>
        private void PurgeList(List<string> list)
        {
            // Removing the full range empties the list in place, so the field keeps the same list
            // instance.
            list.RemoveRange(0, list.Count());
        }
        /// <summary>
        /// Очищает список типа BlockReference
        /// </summary>
        /// <param name="list"></param>
        private void PurgeList(List<BlockReference> list)
        {
            list.RemoveRange(0, list.Count());
        }
        /// <summary>
        /// Очищает список типа ObjectId
        /// </summary>
        /// <param name="list"></param>
        private void PurgeList(List<ObjectId> list)
        {
            list.RemoveRange(0, list.Count());
        }
        /// <summary>
        /// Находит блок для дальнейших действий
        /// </summary>
        /// <param name="BlockName"></param>
        private void findLocation(string BlockName, string View)
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                HostApplicationServices acadApp = HostApplicationServices.Current;


                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (ObjectId btrId in bt)
                {
                    BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;


                    foreach (ObjectId id in btr)
                    {
                        DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                        if (obj is BlockReference)
                        {
                            try
                            {
                                BlockReference br = (BlockReference)obj;
                                ObjectId btrId_Attr = br.ObjectId;

                                //Get the attribute collection from the block reference
                                AttributeCollection collection = br.AttributeCollection;

                                foreach (ObjectId objectId in collection)
                                {
                                    AttributeReference attRef = (AttributeReference)tr.GetObject(objectId, OpenMode.ForRead);
                                    if (attRef.Tag.Equals("SYSNAME") || attRef.Tag.Equals("PATCHNAME") || attRef.Tag.Equals("TERMNAME") || attRef.Tag.Equals("FRAMENAME"))
                                    {
                                        if (attRef.TextString.Equals(BlockName))
                                        {
                                            BRforLocation = br;
                                            setLocation(BRforLocation, tr, Rack, Unit.ToString(), View);
                                        }
                                    }
                                }
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception)
                            {
                                continue;
                            }

                        }
                    }
                }

                tr.Commit();
            }
        }
        /// <summary>
        /// Устанавливает локации
        /// </summary>
        /// <param name="BRforLocation"></param>
        /// <param name="trans"></param>
        /// <param name="RackName"></param>
        /// <param name="Unit"></param>
        /// <param name="View"></param>
        private void setLocation(BlockReference BRforLocation, Transaction trans, string RackName, string Unit, string View)
        {
            AttributeCollection collection = BRforLocation.AttributeCollection;
            foreach (ObjectId objectId in collection)
            {
                AttributeReference attRef = (AttributeReference)trans.GetObject(objectId, OpenMode.ForWrite);
                if (attRef.Tag.Equals("LOCATION") && SelectedBR.Count() > 1)
                {
                    if (View.Equals("SIDE"))
                        continue;
                    // Convert.ToInt16 throws if Unit is not a whole number in the Int16 range.
                    attRef.TextString = RackName + ", Unit " + (Cycle_Change + Convert.ToInt16(Unit)).ToString() + ", " + View;
                }
                if (attRef.Tag.Equals("LOCATION") && SelectedBR.Count() == 1)
                {
                    if (View.Equals("SIDE"))
                        continue;
                    attRef.TextString = RackName + ", Unit " + Unit.ToString() + ", " + View;
                }
            }
        }
    }
}
