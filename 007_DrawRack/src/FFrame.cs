/*
 * Inserts a device card into a slot of a frame drawing in ZwCAD. All the work is done by the
 * FFrame constructor. It makes sure three layers exist, then asks the user to pick a block
 * reference that carries SYSNAME and MODEL attributes. Next it shows the FF dialog to choose a
 * frame, row and slot. The frame's dimensions and the card's slot width are read from SQLite files
 * in C:\Users\Public\SharedLibrary, and the dialog repeats until the card fits. Then any drawn
 * frame copy of the device is erased and a BlockItself4 is built from the values gathered. Static
 * fields carry the selection, dimensions and attribute values between the helpers. Other helpers
 * scan every block reference by attribute to read rack size and extents, write a LOCATION
 * attribute, or strip characters from a name.
 */
namespace DrawRack
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using ZwSoft.ZwCAD.ApplicationServices;
    using ZwSoft.ZwCAD.DatabaseServices;
    using ZwSoft.ZwCAD.Colors;

    using ZwSoft.ZwCAD.Geometry;
    using ZwSoft.ZwCAD.EditorInput;
   
    using System.Windows.Forms;
    using System.Xml;
    using System.Runtime.InteropServices;
    using System.Data.SQLite;
    using System.Data;
    #pragma warning disable CA1362    

    /// <summary>
    /// The constructor performs the whole insertion and returns early on cancel or on missing
    /// database values. Many fields below are static, so every FFrame instance shares them, and a
    /// value set in one run stays set until it is overwritten or reset at the end of the
    /// constructor.
    /// </summary>
    class FFrame
    {
        private List<string> TypeOfSignal = new List<string>();
        /// <summary>
        /// setLocation uses the count of this list to choose between an offset unit number and the
        /// plain one; the constructor only empties it.
        /// </summary>
        private List<BlockReference> SelectedBR = new List<BlockReference>();
        private List<ObjectId> SelectedBR_ID = new List<ObjectId>();
        private List<String> Sysnames = new List<string>();
        private List<string> TypeOfDrawing = new List<string>();
        private static ZwSoft.ZwCAD.DatabaseServices.BlockReference br;
        private String Sysname;
        private String FullModel;
        private double currentUnit = 0.0;
        private Boolean inches = false;
        /// <summary>
        /// Set by getBRbyName from a SIZE attribute that follows a matching RACKNAME or FRAMENAME
        /// attribute on the same reference.
        /// </summary>
        private static double SizeOfRack = 0.0;
        private static String Frame;
        /// <summary>
        /// Holds "manufacturer model" text from the dialog; the first word picks the database file
        /// and the rest is the model.
        /// </summary>
        private static String FrameModel;
        private static String FrameSA;
        private static int FrameSlots;
        private static int FrameRows;
        private static int NumbersOfUnits;
        /// <summary>
        /// The fit check in the constructor treats Slot as the first slot the card occupies,
        /// counted from 1.
        /// </summary>
        private static int Slot;
        private static int Row;
        private static BlockReference BRforLocation;
        /// <summary>
        /// Number of slots the card spans, read from the device's 'Slot' parameter; the constructor
        /// rejects zero.
        /// </summary>
        private double sSQLvalue;
        /// <summary>
        /// Frame dimensions from the Full_Table row; Heigth and Width are divided by 10 when passed
        /// to BlockItself4.
        /// </summary>
        private static double Width;
        private static double Heigth;
        private static double Depth;
        /// <summary>
        /// Geometric extents of the last reference matched by getBRbyName.
        /// </summary>
        private static double MinX;
        private static double MinY;
        private static double MaxX;
        private static double MaxY;
        /// <summary>
        /// Offset added to the unit number in setLocation when more than one reference is selected.
        /// </summary>
        private static double Cycle_Change;
        private static double Cycle_temp;

        /// <summary>
        /// Attribute values collected by attrBR: tags containing "HARD OPTION" go to the first
        /// list, other tags containing "OPTION" to the second.
        /// </summary>
        private List<string> _hard_options = new List<string>();
        private List<string> _options = new List<string>();

        /// <summary>
        /// Filled by attrBR; Ip_Address is cleared there, and Power is cleared at the end of the
        /// constructor.
        /// </summary>
        private static String Ip_Address;
        private static String User;
        private static String Power;

        private static string FrameLocation;

        public FFrame()
        {
            SelectedBR_ID.Clear();

            // Names of the layers that must exist before anything else happens.
            List<String> myArrayWithLocalizedStrings = new List<string>();
            myArrayWithLocalizedStrings.Add("FrameDeviceBorder");
            myArrayWithLocalizedStrings.Add("FrameDeviceProperties");
            myArrayWithLocalizedStrings.Add("FrameDeviceSysname");

            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // Each layer is checked in its own lock and transaction.
            for (int i = 0; i < myArrayWithLocalizedStrings.Count(); i++)
            {
                using (DocumentLock dl = doc.LockDocument())
                {
                    // Start a transaction
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        // Open the Layer table for read
                        var acLyrTbl = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                        // Checking Has first means Add is never called with a name already in the
                        // table.
                        if (!acLyrTbl.Has(myArrayWithLocalizedStrings[i]))
                        {
                            LayerTableRecord acLyrTblRec = new LayerTableRecord();

                            // Assign the layer a name
                            acLyrTblRec.Name = myArrayWithLocalizedStrings[i];

                            // Upgrade the Layer table for write
                            acLyrTbl.UpgradeOpen();

                            // Append the new layer to the Layer table and the transaction
                            var LayerID = acLyrTbl.Add(acLyrTblRec);
                            trans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                            // Commit runs only when a layer was added; otherwise the transaction
                            // is disposed uncommitted, which is harmless because nothing was
                            // changed.
                            trans.Commit();
                        }
                    }
                }
            }

            ObjectId Id;
            // Repeats the pick until the user selects a block reference with both SYSNAME and
            // MODEL, or cancels.
            while (true) {

                PromptEntityOptions peo = new PromptEntityOptions("\nSelect GALRIRIO's device to insert in chassis");

                PromptEntityResult per = ed.GetEntity(peo);
                // Cancel or Esc ends the command before any dialog or drawing change.
                if (per.Status != PromptStatus.OK) { return; }
                Id = per.ObjectId;

                using (DocumentLock dl = doc.LockDocument())
                {
                    using (Transaction trans = doc.TransactionManager.StartTransaction())
                    {
                        Entity ent = (Entity)trans.GetObject(Id, OpenMode.ForRead);
                        // These flags only record that the tags are present; the values read below
                        // are discarded, and attrBR reads them again later.
                        bool isSysnameFounded = false;
                        bool isModelFounded = false;

                        if (ent is BlockReference)
                        {
                            BlockReference br = (BlockReference)trans.GetObject(ent.ObjectId, OpenMode.ForRead);

                            AttributeCollection attCol = br.AttributeCollection;
                            foreach (ObjectId attId in attCol)
                            {
                                DBObject obj = trans.GetObject(attId, OpenMode.ForRead);
                                AttributeReference attRef = obj as AttributeReference;
                                if (attRef.Tag.Equals("SYSNAME"))
                                {
                                    isSysnameFounded = true;
                                    var SystNameRead = attRef.TextString;

                                }
                                if (attRef.Tag.Equals("MODEL"))
                                {
                                    isModelFounded = true;
                                    var ModelRead = attRef.TextString;


                                }
                            }

                        }
                        else
                        {
                            // Any entity that is not a block reference shows a message, closes the
                            // transaction and prompts again.
                            System.Windows.Forms.MessageBox.Show("\nYou did not select GALRIRIO device.");
                            trans.Commit();
                            continue;

                        }
                        // Both tags are required; a reference missing either one is rejected the
                        // same way.
                        if (isSysnameFounded && isModelFounded)
                        {
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("\nYou did not select GALRIRIO device.");
                            trans.Commit();
                            continue;
                        }
                        trans.Commit();
                    }
                }
                // Leaves the loop with Id holding the accepted reference.
                break;
                }
            // Repeats the frame and slot dialog until the chosen slot fits the card; a failed
            // lookup ends the command instead.
            while (true) {

            // select frame and slot
            FF wndL = new FF();
            wndL.ShowDialog();
            // DialogResult is a nullable bool, so anything other than true, including null, ends
            // the command.
            if (wndL.DialogResult != true)
            {   // If the user clicked Cancel or pressed Esc, exit.
                return;
            }
            Frame = wndL.getSelectedFrame();
            FrameModel = wndL.getFrameModel();
            FrameSlots = wndL.getSelectedFrameSlots();
            FrameRows = wndL.getSelectedFrameRows();
            FrameSA = wndL.getSelectedFrameSA();
            Slot = wndL.getSelectedSlot();
            Row = wndL.getSelectedRow();


            // Cleared on every pass because attrBR appends to these lists and this loop can run
            // more than once.
            _hard_options.Clear();
            _options.Clear();

            // Fills Sysname, FullModel, Ip_Address, User, Power and the option lists; it must run
            // before FullModel is split below.
            attrBR(Id);
                // Example: "Acme Frame 3U" gives manufacturer "Acme" and model "Frame 3U". A
                // one-word value gives an empty model.
                string[] ModelRead_ = FrameModel.Split(' ');
                String manufScan_ = ModelRead_[0];
                String modScan_ = "";
                for (var i = 1; i < ModelRead_.Count(); i++)
                {
                    modScan_ = modScan_ + ModelRead_[i];
                    if (i == ModelRead_.Count() - 1) break;
                    modScan_ = modScan_ + " ";

                }
                try
                {
                    // The manufacturer name is also the database file name. Width, Height and
                    // Depth are joined with '?' into one scalar. Both sides are upper-cased, so
                    // the match ignores case.
                    String dims = getInfoSQLite(manufScan_, "SELECT Width || '?' || Height || '?' || Depth from Full_Table WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model",
                        new SQLiteParameter("@manufacturer", manufScan_.ToUpper()), new SQLiteParameter("@model", modScan_.ToUpper()));
                    // A null result from getInfoSQLite makes Split throw, which the catch turns
                    // into the message below.
                    ModelRead_ = dims.Split('?');
                }
                catch (Exception exl)
                {
                    System.Windows.Forms.MessageBox.Show(FrameModel + " dimensions do not exist in your database");
                    return;
                }

                try
                {
                    // XmlConvert parses without regard to culture, with '.' as the decimal point.
                    // If any column is NULL, the joined value is NULL and reads as an empty
                    // string, so parsing throws and lands in the catch.
                    Width = XmlConvert.ToDouble(ModelRead_[0]);
                    Heigth = XmlConvert.ToDouble(ModelRead_[1]);
                    Depth = XmlConvert.ToDouble(ModelRead_[2]);
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show(FrameModel + " dimensions do not exist in your database");
                    return;
                }

                // Same first-word/rest split as above, applied to the selected device's MODEL
                // attribute.
                string[] ModelRead = FullModel.Split(' ');
                String manufScan = ModelRead[0];
                String modScan = "";
                for (var i = 1; i < ModelRead.Count(); i++)
                {
                    modScan = modScan + ModelRead[i];
                    if (i == ModelRead.Count() - 1) break;
                    modScan = modScan + " ";

                }

                try
                {
                    // Joins Devices to Parameters on the parameter id to fetch this device's value
                    // for the parameter named 'Slot' from Parameters.sqlite3.
                    String slot = getValueSQLite("Parameters", "SELECT D.value FROM Devices as D,Parameters as P where upper(manufacturer) = @manufacturer AND upper(model) = @model and D.parameter=P.id and P.parameter = 'Slot'",
                        new SQLiteParameter("@manufacturer", manufScan.ToUpper()), new SQLiteParameter("@model", modScan.ToUpper()));

                    sSQLvalue = Convert.ToDouble(slot);
                    if (sSQLvalue == 0)
                    {
                        System.Windows.Forms.MessageBox.Show("The value 'Slot' for " + FullModel + " doesn't exist in your database!\nUse Parameter 'Slot' in GALRIRIO Database Manager.");
                        return;
                    }
                }
                catch (Exception exl)
                { System.Windows.Forms.MessageBox.Show("The value 'Slot' for " + FullModel + " doesn't exist in your database!\nUse Parameter 'Slot' in GALRIRIO Database Manager."); 
                    return;
                }

            // Example: slot 3 with a 2-slot card in a 4-slot frame gives 3-1+2=4, which fits. Slot
            // 4 gives 5, so the message shows and the dialog opens again.
            if (Slot - 1 + sSQLvalue <= FrameSlots) break;
            System.Windows.Forms.MessageBox.Show("It's impossible to insert the card.\nTry another slot.");

            }

            

            // A frame whose stored depth is 0 is given a depth of 80.
            if (Depth == 0) Depth = 80;
            
            // Erases any frame copy already drawn for this SYSNAME before the new one is built.
            RemoveBRbyName(Sysname);

            BlockItself4 itself4 = new BlockItself4(Heigth / 10, Width / 10, Row, FullModel, Sysname, Ip_Address, Power, "FACE", Frame, "", sSQLvalue, Slot,"SIDE","Device",inches,_options,_hard_options,FrameRows,FrameSlots,FrameSA);


            // The reset below matters because the static fields would otherwise carry this run's
            // values into the next FFrame.
            Sysnames.Add(Sysname);
            inches = false;
            currentUnit = currentUnit + Heigth / 44;
            Depth = 0;
            currentUnit = 0;
            PurgeList(Sysnames);
            PurgeList(SelectedBR);
            PurgeList(SelectedBR_ID);
            PurgeList(_options);
            PurgeList(_hard_options);




            Depth = 0;
            // attrBR sets Power only when some tag contains "POWER", so it is cleared here for the
            // next run.
            Power = null;
            FrameLocation = null;

        }

        /// <summary>
        /// Opens "&lt;Database&gt;.xml" in SharedLibrary as a SQLite 3 file and returns the first
        /// column of the first row as text. Any exception, including no row (ExecuteScalar returns
        /// null and ToString throws), returns null, so callers must handle null.
        /// </summary>
        private String getInfoSQLite(String Database, String commandText, params SQLiteParameter[] parameters)
        {
            try
            {
                String result;

                using (SQLiteConnection m_dbConnection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3"))
                {
                    m_dbConnection.Open();
                    using (SQLiteCommand command = m_dbConnection.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.CommandType = CommandType.Text;
                        // Values are bound as named parameters rather than spliced into the SQL
                        // text.
                        command.Parameters.AddRange(parameters);
                        result = command.ExecuteScalar().ToString();
                    }
                    m_dbConnection.Close();
                }

                return result;
            }
            catch (Exception exl) { 
                return null;
            }
        }

        /// <summary>
        /// Same as getInfoSQLite, except that the file opened is "&lt;Database&gt;.sqlite3"; it
        /// returns null on any exception or when there is no row.
        /// </summary>
        private String getValueSQLite(String Database, String commandText, params SQLiteParameter[] parameters)
        {
            try
            {
                String result;

                using (SQLiteConnection m_dbConnection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".sqlite3;Version=3"))
                {
                    m_dbConnection.Open();
                    using (SQLiteCommand command = m_dbConnection.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddRange(parameters);
                        result = command.ExecuteScalar().ToString();
                    }
                    m_dbConnection.Close();
                }
                return result;
            }
            catch (Exception exl)
            {
                return null;
            }
        }
        /// <summary>
        /// Copies the attributes of the given reference into fields. Ip_Address is cleared first so
        /// a device without an IP tag does not keep the previous one. User and Power are not
        /// cleared here.
        /// </summary>
        private void attrBR(ObjectId br_ObId) {
            Ip_Address = null;
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockReference br = (BlockReference)trans.GetObject(br_ObId, OpenMode.ForRead);
                AttributeCollection attCol = br.AttributeCollection;
                foreach (ObjectId attId in attCol)
                {
                    // attId.GetObject opens the attribute through the transaction started above.
                    DBObject obj = attId.GetObject(OpenMode.ForRead);
                    AttributeReference attRef = obj as AttributeReference;
                    if (attRef.Tag.Equals("SYSNAME"))
                    {
                        Sysname = attRef.TextString;

                    }
                    if (attRef.Tag.Equals("MODEL"))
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
                    // A tag such as "HARD OPTION 1" goes only to _hard_options because the next
                    // test excludes tags containing "HARD"; "OPTION 2" goes to _options.
                    if (attRef.Tag.Contains("HARD OPTION"))
                    {
                        _hard_options.Add(attRef.TextString);

                    }
                    if (attRef.Tag.Contains("OPTION") && !attRef.Tag.Contains("HARD"))
                    {
                        _options.Add(attRef.TextString);
                    }
                    // Any tag containing "POWER" matches; if several do, the last one read wins.
                    if (attRef.Tag.Contains("POWER"))
                    {
                        Power = attRef.TextString;
                    }
                }


                trans.Commit();
            }


        }

        /// <summary>
        /// Scans every block table record, both layouts and block definitions, and walks each block
        /// reference's attributes in stored order. A RACKNAME or FRAMENAME equal to BlockName
        /// enables a following SIZE to set SizeOfRack. It also enables a following RACKVIEW equal
        /// to View to record the reference's extents.
        /// </summary>
        private void getBRbyName(String BlockName, String View)
        {
            int next = 0;
            int nextIsDevice = 0;

            int SubNumber = 0;

            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            var hostAppServices = HostApplicationServices.Current;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                var blocks = trans.GetObject(db.BlockTableId,
    OpenMode.ForRead) as BlockTable;

                foreach (var btrId in blocks)
                {
                    var block = trans.GetObject(btrId, OpenMode.ForRead)
                        as BlockTableRecord;

                    foreach (var brId in block)
                    {
                        var entity = trans.GetObject(brId, OpenMode.ForRead);

                        if (entity is BlockReference)
                        {
                            try
                            {
                                var br = (BlockReference)entity;
                                ObjectId brId_ = br.ObjectId;
                                AttributeCollection attCol = br.AttributeCollection;
                                foreach (ObjectId attId in attCol)
                                {
                                    AttributeReference attRef = (AttributeReference)trans.GetObject(attId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);

                                    if (attRef.Tag.Equals("RACKNAME") || attRef.Tag.Equals("FRAMENAME"))
                                    {
                                        if (attRef.TextString.Equals(BlockName))
                                        {
                                            next++;
                                            nextIsDevice++;
                                        }
                                    }
                                    // SIZE is used only when it comes after the matching name in
                                    // attribute order; a SIZE read earlier is ignored.
                                    if (attRef.Tag.Equals("SIZE") && next > 0)
                                    {
                                        // Text that is not a number throws FormatException, which
                                        // the catch for ZwCAD runtime exceptions below does not
                                        // handle.
                                        SizeOfRack = Convert.ToDouble(attRef.TextString);

                                        next = 0;
                                    }
                                    if (attRef.Tag.Equals("RACKVIEW"))
                                    {
                                        if (attRef.TextString.Equals(View) && nextIsDevice > 0)
                                        {
                                            // Takes the extents of the whole reference; when
                                            // several references match, the last one scanned wins.
                                            MinX = br.GeometricExtents.MinPoint.X;
                                            MinY = br.GeometricExtents.MinPoint.Y;
                                            MaxX = br.GeometricExtents.MaxPoint.X;
                                            MaxY = br.GeometricExtents.MaxPoint.Y;

                                            nextIsDevice = 0;
                                        }
                                    }

                                }

                                // Counters are reset per reference, so a name found on one
                                // reference never enables SIZE or RACKVIEW on another.
                                next = 0;
                                nextIsDevice = 0;
                                SubNumber = 0;



                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception Ex)
                            {
                            }
                        }
                    }

                }

                // Commit ends the transaction; the scan opens objects only for read.
                trans.Commit();
            }


        }

        /// <summary>
        /// Erases every block reference whose SYSNAME equals BlockName and that has a RACK or FRAME
        /// attribute stored after that SYSNAME. Writes happen under a document lock.
        /// </summary>
        private void RemoveBRbyName(String BlockName)
        {
            int next = 0;
            int nextIsDevice = 0;
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            var hostAppServices = HostApplicationServices.Current;
  using (ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (ZwSoft.ZwCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
                {
                    var blocks = trans.GetObject(db.BlockTableId,
        ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite) as BlockTable;
                    foreach (var btrId in blocks)
                    {
                        var block = trans.GetObject(btrId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite)
                            as BlockTableRecord;

                        foreach (var brId in block)
                        {
                            var entity = trans.GetObject(brId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);

                            if (entity is BlockReference)
                            {
                                try
                                {
                                    var br = (BlockReference)entity;
                                    ObjectId brId_ = br.ObjectId;
                                    AttributeCollection attCol = br.AttributeCollection;
                                    foreach (ObjectId attId in attCol)
                                    {
                                        AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForWrite);
                                        if (attRef.Tag.Equals("SYSNAME"))
                                        {
                                            if (attRef.TextString.Equals(BlockName))
                                            {
                                                next++;

                                            }
                                        }
                                        // Because next is set only once SYSNAME has been read, a
                                        // RACK or FRAME tag read before SYSNAME does not trigger
                                        // the erase.
                                        if ((attRef.Tag.Equals("RACK") && next > 0) || (attRef.Tag.Equals("FRAME") && next > 0))
                                        {
                                            try
                                            {
                                                br.UpgradeOpen();

                                                br.Erase();
                                                // Clearing next means a reference is erased at most
                                                // once, even if it has both RACK and FRAME tags.
                                                next = 0;


                                            }
                                            catch (Exception Ex)
                                            {
                                                // After the message, returning skips Commit, so the
                                                // transaction is disposed and every erase made in
                                                // this call is rolled back.
                                                System.Windows.Forms.MessageBox.Show(Ex.Message + Ex.Source + "\n");
                                                return;
                                            }
                                        }

                                    }
                                    // Reset per reference so a match on one reference cannot erase
                                    // the next.
                                    next = 0;
                                    nextIsDevice = 0;
                                }
                                catch (ZwSoft.ZwCAD.Runtime.Exception Ex)
                                {
                                }
                            }
                        }

                    }

                    // Commit makes the erasures permanent.
                    trans.Commit();
                }

            }
        }

        /// <summary>
        /// Empties the list in place; an empty list is fine because RemoveRange(0, 0) does nothing.
        /// </summary>
        private void PurgeList(List<string> list)
                { list.RemoveRange(0, list.Count); }
        private void PurgeList(List<BlockReference> list)
                { list.RemoveRange(0, list.Count); }
        private void PurgeList(List<ObjectId> list)
                { list.RemoveRange(0, list.Count); }

        /// <summary>
        /// For every block reference whose SYSNAME equals BlockName, writes LOCATION through
        /// setLocation using the static Frame and Slot. All matches are updated in one transaction
        /// committed at the end.
        /// </summary>
        private void findLocation(String BlockName, String View)
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            HostApplicationServices hostAppServices = HostApplicationServices.Current;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blocks = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                foreach (ObjectId btrId in blocks)
                {
                    BlockTableRecord block = trans.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;

                    foreach (ObjectId brId in block)
                    {
                        var entity = trans.GetObject(brId, OpenMode.ForRead);

                        if (entity is BlockReference)
                        {
                            try
                            {
                                var br = (BlockReference)entity;
                                ObjectId brId_ = br.ObjectId;
                                AttributeCollection attCol = br.AttributeCollection;
                                foreach (ObjectId attId in attCol)
                                {
                                    var attRef = (AttributeReference)trans.GetObject(attId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                                    if (attRef.Tag.Equals("SYSNAME"))
                                    {
                                        if (attRef.TextString.Equals(BlockName))
                                        {

                                            BRforLocation = br;
                                            // The same open transaction is passed in so
                                            // setLocation can open the attributes for write within
                                            // it.
                                            setLocation(BRforLocation, trans, Frame, Slot.ToString(), View);

                                        }
                                    }

                                }

                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception Ex)
                            {

                            }
                        }
                    }

                }

                trans.Commit();
            }


        }

        /// <summary>
        /// Example: RackName "R1", Unit "3", View "FACE" and one selected reference give "R1, Unit
        /// 3, FACE". With more than one selected and Cycle_Change 2 the text reads "Unit 5". With
        /// none selected, or View "SIDE", nothing is written.
        /// </summary>
        private void setLocation(BlockReference BRforLocation, Transaction trans, String RackName, String Unit, String View)
        {
            var attColl = BRforLocation.AttributeCollection;
            foreach (ObjectId attId in attColl)
            {
                var attRef = (AttributeReference)trans.GetObject(attId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);

                if (attRef.Tag.Equals("LOCATION") && SelectedBR.Count() > 1)
                {
                    // Convert.ToInt16 throws for non-numeric text or values outside the Int16
                    // range, and the catch in findLocation does not handle that exception.
                    if (!View.Equals("SIDE")) attRef.TextString = RackName + ", " + "Unit " + (Cycle_Change + Convert.ToInt16(Unit)).ToString() + ", " + View;

                }

                if (attRef.Tag.Equals("LOCATION") && SelectedBR.Count() == 1)
                {
                    if (!View.Equals("SIDE")) attRef.TextString = RackName + ", " + "Unit " + Unit.ToString() + ", " + View;
                }
            }

        }

        /// <summary>
        /// Keeps only ASCII digits, letters, '.' and '_'; for example "Rack-01 A/B.v2" becomes
        /// "Rack01AB.v2". An empty string returns empty, and null throws when enumerated.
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
#pragma warning restore CA1362  
