/*
 * Shows a dialog inside AutoCAD for picking a rack from the active drawing, which of its views to
 * fill and a start unit, and also holds a serial-key and demo-period licensing routine. The
 * constructor scans every block reference in the drawing twice: once to collect rack and frame
 * names for the list box, and once to pair rack names with their view attribute. It then builds
 * the controls and binds the sorted, de-duplicated names. Picking a rack enables only the view
 * check boxes that the drawing has for that rack, and the Add button turns on once a unit and a
 * front or rear view are set. The public getters expose these choices once the dialog closes with
 * OK. The licensing part derives keys from the first physical disk's serial, keeps encrypted text
 * in hidden files and a registry subkey, and counts the demo period in day-of-year numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using System.Security.Cryptography;
using System.IO;
using Microsoft.Win32;
using System.Management;
using System.Net;
using System.Net.Sockets;

using System.Linq;
using Autodesk.AutoCAD.Runtime;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace FillRack
{
    public class FillRackForm : Form
    {
        private System.Windows.Forms.ListBox ListOfRacks_Listbox;
        private System.Windows.Forms.CheckBox FrontOfRack;
        private System.Windows.Forms.CheckBox SideOfRack;
        private System.Windows.Forms.CheckBox RearOfRack;
        /// <summary>
        /// Takes digits only, through StartUnit_KeyPress, and at most two characters, through
        /// MaxLength, so a value that parses lies between 0 and 99.
        /// </summary>
        private System.Windows.Forms.TextBox StartUnit;
        private System.Windows.Forms.Button Add;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;

        // Variables
        List<string> RackList = new List<string>();
        /// <summary>
        /// Holds one entry per block reference that carries both a RACKNAME and a RACKVIEW
        /// attribute. Check_Allviews reads it to decide which view check boxes a selected rack may
        /// use.
        /// </summary>
        List<CheckRack> CheckRackList = new List<CheckRack>();
        private System.ComponentModel.IContainer components = null;

        public FillRackForm()
        {
            // Both scans only fill the two lists and touch no controls, so they can run before
            // InitializeComponent creates the controls.
            getListOfRacks();
            getListOfRacksViews();
            InitializeComponent();
            // The form starts with Add and Side disabled. SetButton and Check_Allviews turn them
            // on later, once the user has made choices.
            Add.Enabled = false;
            SideOfRack.Enabled = false;

            // RackList gets one entry per matching attribute, so a rack drawn in several views
            // appears several times. Distinct and Sort reduce, for example, [B, A, B] to [A, B]
            // before binding.
            List<string> Sorted_rackList = RackList.Distinct().ToList();
            Sorted_rackList.Sort();
            for (int i = 0; i < Sorted_rackList.Count(); i++)
            {
                // Binding replaces the list box items with the sorted names. Assigning the same
                // list again on later passes leaves the items unchanged.
                ListOfRacks_Listbox.DataSource = Sorted_rackList;
            }
        }

        // Get methods START
        public string getSelectedRack()
        {
            // Throws a NullReferenceException when nothing is selected. The Add button stays
            // disabled while the list is empty, so a dialog closed through Add always has a
            // selection.
            string SelectedRack = ListOfRacks_Listbox.SelectedItem.ToString();
            return SelectedRack;
        }
        public int getSelectedUnit()
        {
            // Convert.ToInt32 throws a FormatException on empty text. SetButton only enables Add
            // when the text is non-empty, and the KeyPress filter keeps typed input to digits.
            int SelectedUnit = Convert.ToInt32(StartUnit.Text);
            return SelectedUnit;
        }
        // Get methods END

        // Check change START
        private void ListOfRack_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each change of selection resets the view check boxes to match the newly selected
            // rack.
            Check_Allviews();
        } // Check change END

        /* Function that looks through entire drawing from model space and all layout spaces looking for Frames and Cabinets.
         * It reads their attribute value RACKNAME or FRAMENAME and whenever it finds something not yet in list, it adds it. */
        private void getListOfRacks()
        {
            //Active document
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // This method reads MdiActiveDocument without a null check. It assumes a drawing is
            // open when the form is built.
            Database db = doc.Database;
            HostApplicationServices hs = HostApplicationServices.Current;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //BlockTable gets all block tables. Block tables gets all block table records in the drawing (*Model_space and all *Paper_space)
                BlockTable bt;
                // The block table holds model space, each layout's paper space and every block
                // definition, so the loop below also walks entities nested inside block
                // definitions.
                bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                //Browsing through each block table record (Spaces)
                //bt could be used as foreach (ObjectId Id in bt)
                //This means same as writing foreach(ObjectId Id in bt.GetAllSymbols())
                foreach (ObjectId spaceId in bt)
                {
                    //Then the spaces will be read into ObjectId tables as ObjectIds
                    BlockTableRecord btr;
                    btr = tr.GetObject(spaceId, OpenMode.ForRead) as BlockTableRecord;
                    //Reading in through object ids
                    foreach (ObjectId objectId in btr)
                    {
                        // Every entity is opened, but only block references are inspected further.
                        DBObject dbObject = tr.GetObject(objectId, OpenMode.ForRead);
                        if (dbObject is BlockReference)
                        {
                            // An AutoCAD runtime error while reading one reference skips that
                            // reference's remaining attributes and moves on to the next entity, so
                            // the scan never aborts part way.
                            try
                            {
                                //reading the block reference for attributes
                                BlockReference blockReference = (BlockReference)dbObject;
                                ObjectId attachedblockReference = blockReference.ObjectId;
                                AttributeCollection attcol = blockReference.AttributeCollection;
                                //Reading through each attribute
                                foreach (ObjectId attId in attcol)
                                {
                                    AttributeReference attReference = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                                    // The tag comparison is exact and case-sensitive. A block with
                                    // both tags adds two names.
                                    if (attReference.Tag.Equals("RACKNAME") || attReference.Tag.Equals("FRAMENAME"))
                                    {
                                        RackList.Add(attReference.TextString);
                                    }
                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception)
                            { }
                        }
                    }
                }
                // Committing a read-only transaction ends it without changing the drawing.
                tr.Commit();
            }
        }

        private void getListOfRacksViews()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // With no active drawing this scan leaves CheckRackList empty, so no view check box
            // can become enabled.
            if (doc == null) return;
            Database db = doc.Database;
            HostApplicationServices hs = HostApplicationServices.Current;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //All block tables _Model_space, _Layouts
                BlockTable bt;
                bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                //All block table records, space one per as for example Model_Space or Layout1
                foreach (ObjectId btrId in bt)
                {
                    BlockTableRecord btr;
                    btr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                    //Reading all entities in space
                    foreach (ObjectId objectId in btr)
                    {
                        DBObject dbObject = tr.GetObject(objectId, OpenMode.ForRead);
                        if (dbObject is BlockReference)
                        {
                            // A fresh CheckRack for each reference keeps attribute values from one
                            // block from leaking into the next.
                            CheckRack check = new CheckRack();
                            try
                            {
                                //Getting object ids of block and block's attributes
                                BlockReference blockReference = (BlockReference)dbObject;
                                ObjectId attachedblockReference = blockReference.ObjectId;
                                AttributeCollection attcol = blockReference.AttributeCollection;
                                foreach (ObjectId attId in attcol)
                                {
                                    AttributeReference attReference = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                                    // Only RACKNAME is paired here; FRAMENAME is not. A frame
                                    // named only through FRAMENAME appears in the list but never
                                    // enables a view check box. If a tag repeats on one block, the
                                    // last value wins.
                                    if (attReference.Tag.Equals("RACKNAME"))
                                    {
                                        check.Check_RackName = attReference.TextString;
                                    }
                                    if (attReference.Tag.Equals("RACKVIEW"))
                                    {
                                        check.Check_RackView = attReference.TextString;
                                    }
                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception)
                            { }

                            //Check if it is not null and add it to list
                            if (check.Check_RackName != null && check.Check_RackView != null)
                            {
                                // A reference missing either attribute is dropped. Several
                                // references with the same name but different views each add their
                                // own entry.
                                CheckRackList.Add(check);
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }


        // Button functions START

        private void Add_Click(object sender, EventArgs e)
        {
            // Setting DialogResult to OK after Close lets the code that showed the form read OK as
            // the result.
            Close();
            DialogResult = DialogResult.OK;
        }

        private void SetButton()
        {
            // Side is ignored here: Add needs a start unit, either Front or Rear checked, and at
            // least one rack in the list.
            Add.Enabled = ((StartUnit.Text != "") && (FrontOfRack.Checked || RearOfRack.Checked)) && (ListOfRacks_Listbox.Items.Count > 0) ? true : false;
        }
        private void SetButtonFront()
        {
            // Front stays enabled only while Rear is unchecked. The Add state is then
            // re-evaluated.
            FrontOfRack.Enabled = (RearOfRack.Checked == true) ? false : true;
            SetButton();
        }
        private void SetButtonRear()
        {
            RearOfRack.Enabled = (FrontOfRack.Checked == true) ? false : true;
            SetButton();
        }
        private void SetButtonSide()
        {
            // Side is meaningful only alongside Front or Rear, so it is cleared and disabled when
            // both are off.
            if (FrontOfRack.Checked == false && RearOfRack.Checked == false) { SideOfRack.Checked = false; }
            SideOfRack.Enabled = (FrontOfRack.Checked || RearOfRack.Checked) ? true : false;
        }

        // Button functions END

        // Check changed START
        private void FrontOfRack_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking Rear here raises Rear's own CheckedChanged handler before SetButton below
            // runs.
            if (RearOfRack.Checked == true) { RearOfRack.Checked = false; }
            SetButton();
        }

        // Check changed END

        public List<string> getChecked()
        {
            List<string> Views = new List<string>();

            // The letters come back in the fixed order F, S, R, and the list is empty when nothing
            // is checked.
            if (FrontOfRack.Checked == true) Views.Add("F");
            if (SideOfRack.Checked == true) Views.Add("S");
            if (RearOfRack.Checked == true) Views.Add("R");

            return Views;
        }

        private void StartUnit_TextChanged(object sender, EventArgs e)
        {
            // Clearing or typing in the unit box immediately re-evaluates whether Add may be
            // enabled.
            SetButton();
        }

        private void checkDate()
        {
            // The file is only written when absent, so the first call fixes the stored day and
            // later calls leave it unchanged.
            if (!File.Exists("C:\\Users\\Public\\SharedLibrary\\second.dbt"))
            {
                FileStream objfilestream = new FileStream("C:\\Users\\Public\\SharedLibrary\\second.dbt", FileMode.OpenOrCreate, FileAccess.Write);
                DESCryptoServiceProvider objdescryptoprovider = new DESCryptoServiceProvider();
                objdescryptoprovider.Key = Encoding.ASCII.GetBytes("CHANGEME");
                objdescryptoprovider.IV = Encoding.ASCII.GetBytes("CHANGEME");
                CryptoStream objcryptostream = new CryptoStream(objfilestream, objdescryptoprovider.CreateEncryptor(), CryptoStreamMode.Write);
                // The day of the year is stored as ASCII decimal text, for example 45 for mid
                // February. The demo checks compare it with the registry Date value.
                byte[] temp = Encoding.ASCII.GetBytes(DateTime.Now.DayOfYear.ToString());
                objcryptostream.Write(temp, 0, temp.Length);
                objcryptostream.Close();
                objfilestream.Close();
                // The hidden attribute is set only after both streams are closed and the file is
                // complete.
                File.SetAttributes("C:\\Users\\Public\\SharedLibrary\\second.dbt", FileAttributes.Hidden);
            }
        }

        private string getSerialNumber()
        {
            string SerialNumber = "";
            ArrayList alDrives = new ArrayList();
            // Each disk drive reported by WMI is recorded with its model and interface type. Only
            // the first one is used below.
            ManagementObjectSearcher thisDriveSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject thisDrive in thisDriveSearcher.Get())
            {
                HardDrive hardDrive = new HardDrive();
                hardDrive.Model = thisDrive["Model"].ToString();
                hardDrive.Type = thisDrive["InterfaceType"].ToString();
                alDrives.Add(hardDrive);
            }

            thisDriveSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            foreach (ManagementObject diskRetrieve in thisDriveSearcher.Get())
            {
                // The first physical-media serial is copied onto the first disk-drive record, and
                // the break means only this one media entry is read.
                HardDrive hardDrive = (HardDrive)alDrives[0];
                if (diskRetrieve["SerialNumber"] == null)
                    hardDrive.SerialNo = "None";
                else
                    hardDrive.SerialNo = diskRetrieve["SerialNumber"].ToString();

                // A missing serial becomes the text "None", which ChangeSerialCode turns into
                // 1415145. With no physical media at all, the method returns an empty string.
                SerialNumber = ChangeSerialCode(hardDrive.SerialNo);
                break;
            }

            return SerialNumber;
        }

        private void CheckFolderExist(string Path)
        {
            //Create a folder if not exists
            if (!Directory.Exists(Path))
            {
                // The new folder is marked hidden. Directory is kept in the attributes so the
                // entry is still treated as a folder.
                DirectoryInfo di = Directory.CreateDirectory(Path);
                di.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            }
        }
        private string CheckLicenseFileExist(string Path, string SerialNumberFromClient)
        {
            //CheckLicenseFileExist
            if (!File.Exists(Path))
            {

                // Only when the file is missing is the user asked for a serial through the
                // EnterSerial dialog. That text replaces the passed-in value and is the one
                // returned.
                EnterSerial getSerial = new EnterSerial();
                getSerial.ShowDialog();
                SerialNumberFromClient = getSerial.getEnteredSerial();

                FileStream objfilestream = new FileStream(Path, FileMode.OpenOrCreate, FileAccess.Write);
                DESCryptoServiceProvider objdescryptoprovider = new DESCryptoServiceProvider();
                objdescryptoprovider.Key = Encoding.ASCII.GetBytes("CHANGEME");
                objdescryptoprovider.IV = Encoding.ASCII.GetBytes("CHANGEME");
                CryptoStream objcryptostream = new CryptoStream(objfilestream, objdescryptoprovider.CreateEncryptor(), CryptoStreamMode.Write);
                // The entered serial is DES-encrypted with the fixed key and IV, so
                // GetDecryptedSerial can read it back with the same settings.
                byte[] temp = Encoding.ASCII.GetBytes(SerialNumberFromClient);
                objcryptostream.Write(temp, 0, temp.Length);
                objcryptostream.Close();
                objfilestream.Close();
                File.SetAttributes(Path, FileAttributes.Hidden);

                RegistryKey Key;
                // The nested subkeys under HKCU\Software are created when missing and then
                // reopened for writing. The raw ASCII bytes of the serial are stored as a binary
                // value named Temporary.
                Key = Registry.CurrentUser.OpenSubKey("Software", true);
                Key.CreateSubKey("BELDAVIO");
                Key = Key.OpenSubKey("BELDAVIO", true);
                Key.CreateSubKey("1.0");
                Key = Key.OpenSubKey("1.0", true);
                Key.SetValue("Temporary", temp);
            }

            // When the file already exists, nothing is written and the caller's value comes back
            // unchanged.
            return SerialNumberFromClient;
        }
        private string CreateLicenseFileExist(string Path, string SerialNumberFromClient)
        {
            //CheckLicenseFileExist
            if (!File.Exists(Path))
            {

                FileStream objfilestream = new FileStream(Path, FileMode.OpenOrCreate, FileAccess.Write);
                DESCryptoServiceProvider objdescryptoprovider = new DESCryptoServiceProvider();
                objdescryptoprovider.Key = Encoding.ASCII.GetBytes("CHANGEME");
                objdescryptoprovider.IV = Encoding.ASCII.GetBytes("CHANGEME");
                CryptoStream objcryptostream = new CryptoStream(objfilestream, objdescryptoprovider.CreateEncryptor(), CryptoStreamMode.Write);
                byte[] temp = Encoding.ASCII.GetBytes(SerialNumberFromClient);
                objcryptostream.Write(temp, 0, temp.Length);
                objcryptostream.Close();
                objfilestream.Close();
            }
            return SerialNumberFromClient;
        }

        private string GetDecryptedSerial(string Path)
        {
            // Throws if the file is missing. The whole decrypted content is read as text, with no
            // trimming.
            FileStream srcFile = new FileStream(Path, FileMode.Open, FileAccess.Read);
            DESCryptoServiceProvider objdescryptoprovider = new DESCryptoServiceProvider();
            objdescryptoprovider.Key = Encoding.ASCII.GetBytes("CHANGEME");
            objdescryptoprovider.IV = Encoding.ASCII.GetBytes("CHANGEME");
            // The key and IV must match the ones used when writing, or decryption fails or yields
            // different text.
            CryptoStream cryptostream = new CryptoStream(srcFile, objdescryptoprovider.CreateDecryptor(), CryptoStreamMode.Read);
            StreamReader reader = new StreamReader(cryptostream);
            string readContents = reader.ReadToEnd();
            string x = readContents;
            reader.Close();
            srcFile.Close();
            return x;
        }
        //CheckKey
        private void CheckKey(string EnteredSerial, string Cryptic_Text, string FullKey, string DemoKey)
        {
            string Temp = "";
            // The incoming Cryptic_Text, FullKey and DemoKey values are overwritten below before
            // they are read, so only EnteredSerial steers the checks.
            string SerialNumber = getSerialNumber();

            if (File.Exists("C:\\Users\\Public\\SharedLibrary\\first.dbt") == false)
            {
                // On a first run this prompts for a serial and writes it encrypted, so the decrypt
                // further down has a file to read.
                CheckLicenseFileExist("C:\\Users\\Public\\SharedLibrary\\first.dbt", Temp);
            }

            string Date = getRegistyValue("Software\\BELDAVIO\\1.0", "Date");

            // On the first run the demo start day is recorded. Network time is used when the HTTP
            // probe succeeds, and the local clock otherwise.
            if (Date == null)
            {
                RegistryKey Key;
                Key = Registry.CurrentUser.OpenSubKey("Software", true);
                Key.CreateSubKey("BELDAVIO");
                Key = Key.OpenSubKey("BELDAVIO", true);
                Key.CreateSubKey("1.0");
                Key = Key.OpenSubKey("1.0", true);

                bool error = ConnectionAvailable("http://www.google.com");
                if (error == true)
                {
                    // GetNetworkTime returns UTC, while the fallback uses local time, so near
                    // midnight the two sources can give different day numbers.
                    DateTime Datum = GetNetworkTime();
                    Key.SetValue("Date", Datum.DayOfYear.ToString());
                    Date = Datum.DayOfYear.ToString();
                }
                if (error == false)
                {
                    Key.SetValue("Date", DateTime.Now.DayOfYear.ToString());
                    Date = DateTime.Now.DayOfYear.ToString();
                }
            }

            Cryptic_Text = GetDecryptedSerial("C:\\Users\\Public\\SharedLibrary\\first.dbt");

            // Only the last eight digits are used. A code shorter than eight characters makes
            // Substring throw, and a non-digit tail makes Convert.ToInt32 throw.
            SerialNumber = SerialNumber.Substring(SerialNumber.Length - 8, 8);
            // Eight decimal digits are at most 99999999, which fits in an int.
            int SN_int = Convert.ToInt32(SerialNumber);

            ///FULL VERRSION
            FullKey = (Math.Abs(SN_int / 23 - 18643)).ToString();

            ///DEMO VERSION
            DemoKey = (Math.Abs(SN_int / 18 + 182739)).ToString();

            ///CHECK IF ENTERED KEY IS FULL KEY
            if (FullKey.Equals(Cryptic_Text) == false)
            {
                // An entered full key replaces the stored text, so later runs find the full key in
                // the file.
                if (FullKey.Equals(EnteredSerial))
                {
                    System.IO.File.Delete("C:\\Users\\Public\\SharedLibrary\\first.dbt");
                    Temp = CreateLicenseFileExist("C:\\Users\\Public\\SharedLibrary\\first.dbt", EnteredSerial);
                }
            }

            ///CHECK IF ENTERED KEY IS DEMO KEY
            if (DemoKey.Equals(Cryptic_Text))
            {
                Error Expired = new Error("This is Demo Version of BELDAVIO");
                Expired.ShowDialog();
                // Ensures the second file exists. If it is created now, it holds today's day of
                // year.
                checkDate();

                // The day stored in the second file must equal the day stored in the registry.
                // Otherwise the license is reported as inconsistent and the active form is closed.
                int Date_Check = Convert.ToInt32(GetDecryptedSerial("C:\\Users\\Public\\SharedLibrary\\second.dbt"));
                int UserDate = Convert.ToInt32(Date);

                int NewDate;
                bool error = ConnectionAvailable("http://www.google.com");
                if (error == true)
                {
                    NewDate = Convert.ToInt32(GetNetworkTime().DayOfYear.ToString());
                }
                else
                {
                    NewDate = Convert.ToInt32(DateTime.Now.DayOfYear.ToString());
                }

                ///CHANGING THE DAYS
                if (Date_Check != UserDate)
                {
                    Error ErrorDemo = new Error("Something is wrong with your license");
                    ErrorDemo.ShowDialog();
                    Form.ActiveForm.Close();
                }

                // Days left is 7 minus the days elapsed. With UserDate 100 and NewDate 103, that
                // is 7 − 3 = 4. A negative result is shown as 0.
                if (7 - (NewDate - UserDate) >= 0)
                {
                    Error ErrorDemo = new Error("There are " + (7 - (NewDate - UserDate)).ToString() + " days left to use BELDAVIO");
                    ErrorDemo.ShowDialog();
                }
                else
                {
                    Error ErrorDemo = new Error("There are " + (0).ToString() + " days left to use BELDAVIO");
                    ErrorDemo.ShowDialog();
                }


                ///CHECK IF IT IS EXPIRED FOR DEMO
                if (NewDate - UserDate >= 7)
                {

                    Error ErrorDemo = new Error("You can not use DEMO");
                    ErrorDemo.ShowDialog();

                    EnterSerial getSerial = new EnterSerial();
                    getSerial.ShowDialog();
                    SerialNumber = getSerial.getEnteredSerial();
                    if (SerialNumber.Equals(FullKey))
                    {
                        string NewCryptic_Text = GetDecryptedSerial("C:\\Users\\Public\\SharedLibrary\\first.dbt");
                        CheckKey(SerialNumber, NewCryptic_Text, FullKey, DemoKey);
                    }
                    else
                    {
                        Form.ActiveForm.Close();
                    }
                }
            }

            ///IF user enters demo key
            if (DemoKey.Equals(Cryptic_Text) == false)
            {
                // An entered demo key replaces the stored text and then runs the same day checks
                // as the stored-demo branch above.
                if (DemoKey.Equals(EnteredSerial))
                {
                    System.IO.File.Delete("C:\\Users\\Public\\SharedLibrary\\first.dbt");
                    Temp = CreateLicenseFileExist("C:\\Users\\Public\\SharedLibrary\\first.dbt", EnteredSerial);

                    Error ErrorDemo = new Error("This is Demo Version of BELDAVIO");
                    ErrorDemo.ShowDialog();
                    checkDate();

                    int Date_Check = Convert.ToInt32(GetDecryptedSerial("C:\\Users\\Public\\SharedLibrary\\second.dbt"));
                    int UserDate = Convert.ToInt32(Date);

                    int NewDate;
                    bool error = ConnectionAvailable("http://www.google.com");
                    if (error == true)
                    {
                        NewDate = Convert.ToInt32(GetNetworkTime().DayOfYear.ToString());
                    }
                    else
                    {
                        NewDate = Convert.ToInt32(DateTime.Now.DayOfYear.ToString());
                    }


                    ///CHANGING THE DAYS
                    if (Date_Check != UserDate)
                    {
                        Error ErrorDemoDate = new Error("Something is wrong with your license");
                        ErrorDemoDate.ShowDialog();
                        Form.ActiveForm.Close();
                    }

                    if (7 - (NewDate - UserDate) >= 0)
                    {
                        Error ErrorDays = new Error("There are " + (7 - (NewDate - UserDate)).ToString() + " days left to use BELDAVIO");
                        ErrorDays.ShowDialog();
                    }
                    else
                    {
                        Error ErrorDemoZero = new Error("There are " + (0).ToString() + " days left to use BELDAVIO");
                        ErrorDemoZero.ShowDialog();
                    }



                    ///CHECK IF IT IS EXPIRED FOR DEMO
                    if (NewDate - UserDate >= 7)
                    {

                        Error ErrorDemoDays = new Error("You can not use DEMO");
                        ErrorDemoDays.ShowDialog();


                        EnterSerial getSerial = new EnterSerial();
                        getSerial.ShowDialog();
                        SerialNumber = getSerial.getEnteredSerial();

                        // After expiry the entered text is checked again recursively, whether it
                        // is a full key, a demo key or neither.
                        Cryptic_Text = GetDecryptedSerial("C:\\Users\\Public\\SharedLibrary\\first.dbt");
                        CheckKey(SerialNumber, Cryptic_Text, FullKey, DemoKey);
                    }
                }
            }

            ///If it is random serial
            if ((FullKey.Equals(EnteredSerial) == false) && (DemoKey.Equals(EnteredSerial) == false))
            {

                Error Incorrect = new Error("Your serial number is incorrect.");
                Incorrect.ShowDialog();

                EnterSerial getSerial = new EnterSerial();
                getSerial.ShowDialog();
                SerialNumber = getSerial.getEnteredSerial();

                Cryptic_Text = GetDecryptedSerial("C:\\Users\\Public\\SharedLibrary\\first.dbt");

                CheckKey(SerialNumber, Cryptic_Text, FullKey, DemoKey);

            }
        }

        private string getRegistyValue(string Path, string Temp)
        {
            RegistryKey WrongKey;
            // Opened read-only. A missing subkey gives null, and so does a missing value name,
            // through GetValue.
            WrongKey = Registry.CurrentUser.OpenSubKey(Path, false);
            if (WrongKey == null) return null;
            // The cast expects a string value. CheckKey stores Date as a string through SetValue.
            string Reg_Value = (string)WrongKey.GetValue(Temp);
            return Reg_Value;
        }

        public static DateTime GetNetworkTime()
        {
            byte[] ntpData = new byte[48];
            ntpData[0] = 0x1B; //LeapIndicator = 0 (no warning), VersionNum = 3 (IPv4 only), Mode = 3 (Client Mode)
            // The first address resolved for the time host is queried on UDP port 123, the NTP
            // port.
            IPAddress[] addresses = Dns.GetHostEntry("time.windows.com").AddressList;
            IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], 123);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Connect(ipEndPoint);
            socket.Send(ntpData);
            // The 48-byte buffer is reused for the reply. Receive blocks until a datagram arrives.
            socket.Receive(ntpData);
            socket.Close();
            // Bytes 40 to 43 of the reply are the transmit timestamp's whole seconds since 1
            // January 1900, in big-endian order.
            ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | (ulong)ntpData[43];
            // Bytes 44 to 47 are the fraction of a second in units of 1/2^32. For example,
            // 0x80000000 is half a second.
            ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | (ulong)ntpData[47];
            // Dividing fraction × 1000 by 2^32 turns it into milliseconds, so 0x80000000 adds 500
            // ms to intPart × 1000.
            ulong milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
            // The NTP epoch is 1900-01-01, and the result is UTC time.
            DateTime networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);
            return networkDateTime;
        }

        public Boolean ConnectionAvailable(string strServer)
        {
            try
            {
                HttpWebRequest reqFP = (HttpWebRequest)HttpWebRequest.Create(strServer);

                // GetResponse follows redirects and throws a WebException for error statuses. The
                // catch below turns those failures, including no network, into false.
                HttpWebResponse rspFP = (HttpWebResponse)reqFP.GetResponse();
                // Only a final status of 200 counts as available.
                if (HttpStatusCode.OK == rspFP.StatusCode)
                {
                    // HTTP = 200 - Internet connection available, server online
                    rspFP.Close();
                    return true;
                }
                else
                {
                    // Other status - Server or connection not available
                    rspFP.Close();
                    return false;
                }
            }
            catch (WebException)
            {
                // Exception - connection not available
                return false;
            }
        }

        /// <summary>
        /// Builds a digit string from a disk serial. Digits are copied as they are, a space becomes
        /// 0, and any other character becomes its upper-case code minus 64. For example, "A1 B"
        /// becomes "1" + "1" + "0" + "2", giving "1102".
        /// </summary>
        private string ChangeSerialCode(string SerialNumber)
        {
            string Code = "";
            for (int i = 0; i < SerialNumber.Length; i++)
            {
                char[] Letter = SerialNumber.ToCharArray(i, 1);
                int localInt;
                bool isNumber = Int32.TryParse(Letter[0].ToString(), out localInt);
                if (isNumber == false)
                {
                    char c = Letter[0];
                    int nr;
                    if (c.Equals(' '))
                    {
                        nr = 0;
                    }
                    else
                    {
                        // Letters map to their alphabet position, A=1 to Z=26. Other symbols can
                        // map to zero or negative numbers, such as '-' giving -19.
                        nr = (Char.ToUpper(c) - 64);
                    }
                    Code = Code + nr.ToString();
                }
                else
                {
                    Code = Code + localInt.ToString();
                }
            }

            return Code;
        }

        private void StartUnit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // For not being able to enter non-number value
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void RearOfRack_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors FrontOfRack_CheckedChanged. Unchecking Front raises Front's handler, and
            // then SetButton recomputes Add.
            if (FrontOfRack.Checked == true) { FrontOfRack.Checked = false; }
            SetButton();
        }

        private void FillRackForm_Load(object sender, EventArgs e)
        {

        }

        private void SideOfRack_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void Check_Allviews()
        {
            // Unchecking raises each box's CheckedChanged handler, which calls SetButton, so Add
            // is disabled again on every new selection.
            FrontOfRack.Checked = false;
            SideOfRack.Checked = false;
            RearOfRack.Checked = false;

            FrontOfRack.Enabled = false;
            SideOfRack.Enabled = false;
            RearOfRack.Enabled = false;

            foreach (CheckRack check in CheckRackList)
            {
                // Throws a NullReferenceException if no item is selected. Rack names are compared
                // exactly.
                if (check.Check_RackName == ListOfRacks_Listbox.SelectedItem.ToString())
                {
                    // View values must be exactly FRONT, SIDE or REAR in upper case. Any other
                    // RACKVIEW text enables nothing.
                    if (check.Check_RackView == "FRONT")
                    {
                        FrontOfRack.Enabled = true;
                    }
                    if (check.Check_RackView == "SIDE")
                    {
                        SideOfRack.Enabled = true;
                    }
                    if (check.Check_RackView == "REAR")
                    {
                        RearOfRack.Enabled = true;
                    } }}
        }

        protected override void Dispose(bool disposing)
        {
            // Standard designer disposal: components is disposed only when disposing is true, and
            // the base form then releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires every event handler named above. Setting
        /// MinimumSize equal to MaximumSize keeps the dialog at a fixed size.
        /// </summary>
        private void InitializeComponent()
        {
            this.ListOfRacks_Listbox = new System.Windows.Forms.ListBox();
            this.FrontOfRack = new System.Windows.Forms.CheckBox();
            this.SideOfRack = new System.Windows.Forms.CheckBox();
            this.RearOfRack = new System.Windows.Forms.CheckBox();
            this.StartUnit = new System.Windows.Forms.TextBox();
            this.Add = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // ListOfRacks_Listbox
            // 
            this.ListOfRacks_Listbox.FormattingEnabled = true;
            this.ListOfRacks_Listbox.Location = new System.Drawing.Point(13, 30);
            this.ListOfRacks_Listbox.Name = "ListOfRacks_Listbox";
            this.ListOfRacks_Listbox.Size = new System.Drawing.Size(247, 277);
            this.ListOfRacks_Listbox.TabIndex = 0;
            this.ListOfRacks_Listbox.SelectedIndexChanged += new System.EventHandler(this.ListOfRack_SelectedIndexChanged);
            // 
            // FrontOfRack
            // 
            this.FrontOfRack.AutoSize = true;
            this.FrontOfRack.Location = new System.Drawing.Point(13, 42);
            this.FrontOfRack.Name = "FrontOfRack";
            this.FrontOfRack.Size = new System.Drawing.Size(50, 17);
            this.FrontOfRack.TabIndex = 1;
            this.FrontOfRack.Text = "Front";
            this.FrontOfRack.UseVisualStyleBackColor = true;
            this.FrontOfRack.CheckedChanged += new System.EventHandler(this.FrontOfRack_CheckedChanged);
            // 
            // SideOfRack
            // 
            this.SideOfRack.AutoSize = true;
            this.SideOfRack.Location = new System.Drawing.Point(69, 42);
            this.SideOfRack.Name = "SideOfRack";
            this.SideOfRack.Size = new System.Drawing.Size(47, 17);
            this.SideOfRack.TabIndex = 2;
            this.SideOfRack.Text = "Side";
            this.SideOfRack.UseVisualStyleBackColor = true;
            this.SideOfRack.CheckedChanged += new System.EventHandler(this.SideOfRack_CheckedChanged);
            // 
            // RearOfRack
            // 
            this.RearOfRack.AutoSize = true;
            this.RearOfRack.Location = new System.Drawing.Point(122, 42);
            this.RearOfRack.Name = "RearOfRack";
            this.RearOfRack.Size = new System.Drawing.Size(49, 17);
            this.RearOfRack.TabIndex = 3;
            this.RearOfRack.Text = "Rear";
            this.RearOfRack.UseVisualStyleBackColor = true;
            this.RearOfRack.CheckedChanged += new System.EventHandler(this.RearOfRack_CheckedChanged);
            // 
            // StartUnit
            // 
            this.StartUnit.BackColor = System.Drawing.SystemColors.Window;
            this.StartUnit.ForeColor = System.Drawing.SystemColors.InfoText;
            this.StartUnit.Location = new System.Drawing.Point(9, 40);
            this.StartUnit.MaxLength = 2;
            this.StartUnit.Name = "StartUnit";
            this.StartUnit.Size = new System.Drawing.Size(66, 20);
            this.StartUnit.TabIndex = 4;
            this.StartUnit.TextChanged += new System.EventHandler(this.StartUnit_TextChanged);
            this.StartUnit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.StartUnit_KeyPress);
            // 
            // Add
            // 
            this.Add.Location = new System.Drawing.Point(75, 444);
            this.Add.Name = "Add";
            this.Add.Size = new System.Drawing.Size(149, 28);
            this.Add.TabIndex = 6;
            this.Add.Text = "Add to rack";
            this.Add.UseVisualStyleBackColor = true;
            this.Add.Click += new System.EventHandler(this.Add_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ListOfRacks_Listbox);
            this.groupBox1.Location = new System.Drawing.Point(15, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(271, 324);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Choose rack";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.FrontOfRack);
            this.groupBox2.Controls.Add(this.SideOfRack);
            this.groupBox2.Controls.Add(this.RearOfRack);
            this.groupBox2.Location = new System.Drawing.Point(15, 348);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(179, 84);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Choose rack views";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.StartUnit);
            this.groupBox3.Location = new System.Drawing.Point(200, 348);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(86, 84);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Set start unit";
            // 
            // FillRackForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(297, 484);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.Add);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(313, 523);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(313, 523);
            this.Name = "FillRackForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FillRack";
            this.Load += new System.EventHandler(this.FillRackForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Plain holder for one WMI disk record. getSerialNumber fills Model and Type from
        /// Win32_DiskDrive and SerialNo from Win32_PhysicalMedia.
        /// </summary>
        private class HardDrive
        {
            public string Model
            {
                get { return model; }
                set { model = value; }
            }
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            public string Type
            {
                get { return type; }
                set { type = value; }
            }
            public string SerialNo
            {
                get { return serialNo; }
                set { serialNo = value; }
            }

            //Initialize them as null
            private string model = null;
            private string name = null;
            private string type = null;
            private string serialNo = null;
        }
    }
}
