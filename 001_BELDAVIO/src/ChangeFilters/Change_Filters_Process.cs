/*
 * Lets the user pick block references in the active ZwCAD drawing and rebuilds each one as a
 * device block limited to the signal types ticked on the form. The constructor prompts for a
 * selection, keeps only block references, and orders their ids by the SYSNAME attribute before the
 * form is built. On OK, Save_Click reads each block's attributes through attrBR into shared
 * fields, splits the MODEL text into manufacturer and model, looks the device up through
 * SQLite.GetInfoSQLite, merges hard-option inputs and outputs, and hands a Device to BlockCreator.
 * Devices not found in the database are collected and listed in a NotExistedDevices dialog at the
 * end, and then the drawing is regenerated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;
using System.IO;
using ZwSoft.ZwCAD.Runtime;
using System.Data.SqlClient;
using System.Security.Cryptography;
using ZwSoft.ZwCAD.Windows;
using System.Security.Principal;
using BELDAVIO.Additional;

namespace ChangeFilters
{
    /// <summary>
    /// Pairs a block's SYSNAME text with its object id so SortBlockReferences can order the ids by
    /// that name.
    /// </summary>
    public class SelectedBlockReference
    {
        public string Sysname { get; set; }

        public ObjectId ObjectId { get; set; }
    }

    public partial class ChangeFiltersInterface : System.Windows.Forms.Form
    {
        // Global Variables
        private string Sysname;
        /// <summary>
        /// Whole MODEL attribute text, manufacturer first; Save_Click resets it to null before each
        /// block, so a block without a MODEL attribute is skipped.
        /// </summary>
        private string FullModel;
        /// <summary>
        /// Inputs and outputs of the current hard option, rewritten for each option in Save_Click;
        /// static like the other static fields here, so they are shared by every instance of the
        /// form.
        /// </summary>
        private static string HO_Ins = "";
        private static string HO_Outs = "";
        /// <summary>
        /// Name given to the Device, built as HSPart + Type + "_1".
        /// </summary>
        private static string BlockName = "";
        private string Location;
        private string IP_Addr;
        private static string User = ""; // Filled in attrBR method
        /// <summary>
        /// Input and output strings from Full_Table, where "No" means none; hard-option values are
        /// appended to them with a backslash separator.
        /// </summary>
        private static string Ins;
        private static string Outs;
        /// <summary>
        /// Text of the last attribute whose tag contains POWER, as read by attrBR.
        /// </summary>
        private static string Power;
        /// <summary>
        /// Signal codes of the ticked boxes, filled by getSelectedTypes; when it is empty, the full
        /// block is built.
        /// </summary>
        private List<string> TypeOfSignal = new List<string>();
        /// <summary>
        /// Block references picked in the constructor; they are read only while the constructor's
        /// transaction is open.
        /// </summary>
        private List<BlockReference> SelectedBR = new List<BlockReference>();
        /// <summary>
        /// Ids of the selected blocks that carry a SYSNAME attribute, ordered by that text;
        /// Save_Click walks this list.
        /// </summary>
        private List<ObjectId> SelectedBR_ID = new List<ObjectId>();
        /// <summary>
        /// Entries of the form "Sysname - Manufacturer Model" for devices not found in the
        /// database; they are shown and cleared at the end of Save_Click.
        /// </summary>
        private List<string> NotExistedDevices_spisok = new List<string>();
        /// <summary>
        /// Texts of the current block's attributes whose tag contains HARD; SoftOptions holds those
        /// whose tag contains OPTION but not HARD.
        /// </summary>
        private List<string> HardOptions = new List<string>();
        private List<string> SoftOptions = new List<string>();
        private int test;
        /// <summary>
        /// Sysnames already handled in the current Save_Click run; a later block with the same
        /// SYSNAME is skipped.
        /// </summary>
        private List<string> Sysnames = new List<string>();
        /// <summary>
        /// Holds four string properties of a drive, all null until they are set.
        /// </summary>
        private class HardDrive
        {
            private string model;
            private string name;
            private string type;
            private string serialNo;

            public string Model { get { return model; } set { model = value; } }
            public string Name { get { return name; } set { name = value; } }
            public string Type { get { return type; } set { type = value; } }
            public string SerialNo { get { return serialNo; } set { serialNo = value; } }

            public HardDrive()
            {
                model = null;
                name = null;
                type = null;
                serialNo = null;
            }
        }
        /// <summary>
        /// The selection prompt runs inside the constructor, before InitializeComponent, so the
        /// user picks objects in the drawing before the form appears.
        /// </summary>
        public ChangeFiltersInterface()
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // GetSelection waits for the user to pick objects; on cancel the lists stay empty
                // and Save_Click then builds nothing.
                PromptSelectionResult ssPrompt = doc.Editor.GetSelection();
                if (ssPrompt.Status == PromptStatus.OK)
                {
                    SelectionSet ss = ssPrompt.Value;
                    foreach (SelectedObject item in ss)
                    {
                        if (item != null)
                        {
                            Entity ent = tr.GetObject(item.ObjectId, OpenMode.ForWrite) as Entity;
                            if (ent != null)
                            {
                                try
                                {
                                    // The direct cast throws for any entity that is not a block
                                    // reference, and the empty catch skips it, so lines, text and
                                    // similar entities are dropped without notice.
                                    BlockReference bref = (BlockReference)ent;

                                    SelectedBR_ID.Add(bref.ObjectId);
                                    SelectedBR.Add(bref);
                                }
                                catch (System.Exception)
                                {
                                }

                            }
                        }
                    }
                }

                // OrderBy in SortBlockReferences is stable, so blocks with equal SYSNAME keep this
                // id-text order; the first of them is processed and later ones are skipped as
                // duplicates.
                SelectedBR = SelectedBR.OrderBy(x => x.ObjectId.ToString()).ToList();
                // Must run before Commit because it opens each attribute through tr. Blocks
                // without a SYSNAME attribute get no id here and are never processed.
                SelectedBR_ID = SortBlockReferences(tr);

                tr.Commit();
            }

            InitializeComponent();
        }

        /// <summary>
        /// Builds one entry per block from its first attribute tagged exactly SYSNAME, then returns
        /// the ids ordered by that text with the default string comparison; SYSNAMEs "B2", "A10",
        /// "A9" come out as A10, A9, B2, because characters are compared, not numbers.
        /// </summary>
        private List<ObjectId> SortBlockReferences(Transaction tr)
        {
            List<SelectedBlockReference> SB = new List<SelectedBlockReference>();

            foreach (BlockReference BR in SelectedBR)
            {
                ZwSoft.ZwCAD.DatabaseServices.AttributeCollection attColl = BR.AttributeCollection;
                foreach (ObjectId objId in attColl)
                {

                    AttributeReference attRef = (AttributeReference)tr.GetObject(objId, OpenMode.ForRead);

                    if (attRef.Tag == "SYSNAME")
                    {
                        SelectedBlockReference item = new SelectedBlockReference();
                        item.Sysname = attRef.TextString;
                        item.ObjectId = BR.ObjectId;

                        SB.Add(item);
                        break;
                    }
                }
            };

            List<ObjectId> br = SB.OrderBy(x => x.Sysname).Select(x => x.ObjectId).ToList();


            return br;
        }



        /// <summary>
        /// The form is closed first, but the handler still runs to its end; the checkbox states are
        /// read afterwards by getSelectedTypes.
        /// </summary>
        private void Save_Click(object sender, EventArgs e)
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Close();
            TypeOfSignal.Clear();
            HardOptions.Clear();
            SoftOptions.Clear();
            getSelectedTypes(); // Writes TypeOfSignal List  

            for (int i = 0; i < SelectedBR_ID.Count(); i++)
            {
                HardOptions.Clear();
                SoftOptions.Clear();
                FullModel = null;
                // attrBR only overwrites the fields whose tags it finds. A field with no matching
                // attribute on this block keeps the previous block's value, except FullModel,
                // which is reset just above. The option lists are
                // cleared just above because attrBR appends to them.
                attrBR(SelectedBR_ID.ElementAt(i));

                // Skips a repeated SYSNAME, whether it was already built or already reported
                // missing, so each name is handled once per click.
                if (Sysnames.Contains(Sysname))
                    continue;
                if (FullModel == null)
                    continue;

                // The first space-separated token is the manufacturer, and the rest, rejoined with
                // single spaces, is the model: "Acme PX 200" gives "Acme" and "PX 200". A one-word
                // MODEL leaves Model empty, and two spaces in a row leave an empty token, so "Acme
                // PX" gives Model " PX".
                string[] List = FullModel.Split(' ');
                string Manufacturer = List[0];
                string Model = "";
                for (int j = 1; j < List.Count(); j++)
                {
                    Model += List[j];
                    if (j == (List.Count() - 1))
                        break;
                    Model += " ";
                }

                // Keys are upper-cased to match the upper() comparisons in the queries, and single
                // quotes are doubled because the values are pasted into SQL string literals:
                // O'Neil becomes O''NEIL.
                string ManufacturerKey = Manufacturer.ToUpper().Replace("'", "''");
                string ModelKey = Model.ToUpper().Replace("'", "''");

                string HSPart = SQLite.GetInfoSQLite(Manufacturer, "select Manuf from Full_Table WHERE upper(Manufacturer) =  '" + ManufacturerKey + "' AND upper(Model) = '" + ModelKey + "'");

                // An empty result is taken as no matching row; the device is listed as missing and
                // its SYSNAME is recorded so that duplicates are skipped too.
                if (HSPart.Equals(""))
                {
                    NotExistedDevices_spisok.Add(Sysname + " - " + Manufacturer + " " + Model);
                    Sysnames.Add(Sysname);
                    continue;
                }

                string Type = SQLite.GetInfoSQLite(Manufacturer, "select Mod from Full_Table WHERE upper(Manufacturer) =  '" + ManufacturerKey + "' AND upper(Model) = '" + ModelKey + "'");
                // When Full_Table has "No" for Mod, the hard options are tried in attribute order
                // against Options_Hard, and the first one whose Mod is not "No" sets Type; if none
                // does, Type ends as "No".
                if (Type.Equals("No")) //If without Type
                {
                    for (int k = 0; k < HardOptions.Count; k++)
                    {
                        Type = SQLite.GetInfoSQLite(Manufacturer, "select Mod from Options_Hard WHERE upper(Manufacturer) =  '" + ManufacturerKey + "' AND upper(Model) = '" + ModelKey + "' AND upper(OptName) = '" + HardOptions.ElementAt(k).ToUpper().Replace("'", "''") + "'");
                        if (Type.Equals("No"))
                        {
                            continue;  // Mod is connected to the option
                        }
                        break; // In case  option has MOD
                    }
                }

                // With HSPart "AB" and Type "C", the block name is "ABC_1".
                BlockName = HSPart + Type + "_1";

                Ins = SQLite.GetInfoSQLite(Manufacturer, "select INs from Full_Table WHERE upper(Manufacturer) =  '" + ManufacturerKey + "' AND upper(Model) = '" + ModelKey + "'");
                Outs = SQLite.GetInfoSQLite(Manufacturer, "select OUTs from Full_Table WHERE upper(Manufacturer) =  '" + ManufacturerKey + "' AND upper(Model) = '" + ModelKey + "'");

                string HardOpts = SQLite.GetInfoSQLite(Manufacturer, "select Options_Hard from Full_Table WHERE upper(Manufacturer) =  '" + ManufacturerKey + "' AND upper(Model) = '" + ModelKey + "'");
                // The hard options' ports are merged only when the Options_Hard column of
                // Full_Table contains "Yes".
                if (HardOpts.Contains("Yes"))
                {
                    for (int j = 0; j < HardOptions.Count; j++)
                    {
                        string OptionKey = HardOptions.ElementAt(j).ToUpper().Replace("'", "''");
                        HO_Ins = SQLite.GetInfoSQLite(Manufacturer, "select INs from Options_Hard WHERE upper(Manufacturer) =  '" + ManufacturerKey + "' AND upper(Model) = '" + ModelKey + "' AND upper(OptName) = '" + OptionKey + "'");
                        HO_Outs = SQLite.GetInfoSQLite(Manufacturer, "select OUTs from Options_Hard WHERE upper(Manufacturer) =  '" + ManufacturerKey + "' AND upper(Model) = '" + ModelKey + "' AND upper(OptName) = '" + OptionKey + "'");

                        // Ins "No" with options giving "2" and then "4" ends as "2\4", and Ins "8"
                        // with one option giving "2" ends as "8\2"; an option value of "No" adds
                        // nothing.
                        if (!HO_Ins.Equals("No"))
                        {
                            if (Ins.Equals("No"))
                                Ins = HO_Ins;
                            else
                                Ins = Ins + "\\" + HO_Ins;
                        }
                        if (!HO_Outs.Equals("No"))
                        {
                            if (Outs.Equals("No"))
                                Outs = HO_Outs;
                            else
                                Outs = Outs + "\\" + HO_Outs;
                        }
                    }
                }

                Device dev = new Device();
                dev.Manufacturer = Manufacturer;
                dev.Model = Model;
                dev.Sysname = Sysname;
                dev.INs = Ins;
                dev.OUTs = Outs;
                dev.PowerString = Power;
                dev.SoftOptionsList = SoftOptions;
                dev.HardOptionsList = HardOptions;
                dev.BlockName = BlockName;
                dev.User = User;
                dev.IP = IP_Addr;
                dev.Location = Location;

                // When no filter is ticked, the "Full" mode is used; otherwise "Chosen" is used
                // with the ticked codes. Both calls pass the same list, which is empty in the Full
                // case.
                if (TypeOfSignal.Count() == 0)
                {
                    BlockCreator BC = new BlockCreator();
                    BC.CreateBlock(TypeOfSignal, dev, "Full", HSPart);
                }
                else
                {
                    BlockCreator BC = new BlockCreator();
                    BC.CreateBlock(TypeOfSignal, dev, "Chosen", HSPart);
                }


                HardOptions.Clear();
                SoftOptions.Clear();

                // Recorded only after a successful build, so any later block with this SYSNAME is
                // skipped.
                Sysnames.Add(Sysname);
            }

            // Missing devices are sorted by their "Sysname - ..." text and shown in a modal dialog
            // once all blocks are done.
            if (NotExistedDevices_spisok.Count > 0)
            {
                NotExistedDevices_spisok.Sort();
                NotExistedDevices dialog = new NotExistedDevices(NotExistedDevices_spisok);
                dialog.ShowDialog();
            }
            // The per-run lists are emptied so that the next click starts fresh, and Regen then
            // redraws the drawing.
            NotExistedDevices_spisok.Clear();
            Sysnames.Clear();
            TypeOfSignal.Clear();
            Editor ed = doc.Editor;
            ed.Regen();
        }

        /// <summary>
        /// Reads one block's attributes into the form's fields inside its own transaction. SYSNAME
        /// and MODEL need an exact tag match, while the other tags match by substring, so HARD_OPT1
        /// counts only as a hard option and OPTION2 as a soft option. When several tags match a
        /// single-value field, the last one in the collection wins.
        /// </summary>
        private void attrBR(ObjectId br_ObId)
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {

                BlockReference br = (BlockReference)tr.GetObject(br_ObId, OpenMode.ForRead);

                ZwSoft.ZwCAD.DatabaseServices.AttributeCollection attCol = br.AttributeCollection;
                foreach (ObjectId attId in attCol)
                {

                    AttributeReference attRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                    if (attRef.Tag.Equals("SYSNAME"))
                    {
                        Sysname = attRef.TextString;
                    }
                    if (attRef.Tag.Equals("MODEL"))
                    {
                        FullModel = attRef.TextString;
                    }
                    if (attRef.Tag.Contains("HARD"))
                    {
                        HardOptions.Add(attRef.TextString);

                    }
                    if (attRef.Tag.Contains("OPTION") && !attRef.Tag.Contains("HARD"))
                    {
                        SoftOptions.Add(attRef.TextString);
                    }
                    if (attRef.Tag.Contains("POWER"))
                    {
                        Power = attRef.TextString;
                    }
                    if (attRef.Tag.Contains("LOCATION"))
                    {
                        Location = attRef.TextString;
                    }
                    if (attRef.Tag.Contains("IP"))
                    {
                        IP_Addr = attRef.TextString;
                    }
                    if (attRef.Tag.Contains("USER"))
                    {
                        User = attRef.TextString;
                    }

                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Appends one short code per ticked box in a fixed order; Video Digital and Network, for
        /// example, give "VideoD" and "LAN". It only appends, so the caller clears TypeOfSignal
        /// first.
        /// </summary>
        private void getSelectedTypes()
        {
            if (Video.Checked)
            {
                TypeOfSignal.Add("VideoD");
            }

            if (Audio.Checked)
            {
                TypeOfSignal.Add("AudioD");
            }

            if (VideoAnalog.Checked)
            {
                TypeOfSignal.Add("VideoA");
            }

            if (AudioAnalog.Checked)
            {
                TypeOfSignal.Add("AudioA");
            }

            if (Network.Checked)
            {
                TypeOfSignal.Add("LAN");
            }

            if (Control.Checked)
            {
                TypeOfSignal.Add("CTRL");
            }

            if (Sync.Checked)
            {
                TypeOfSignal.Add("Sync");
            }

            if (Fibre.Checked)
            {
                TypeOfSignal.Add("Fibre");
            }

            if (PowerSupply.Checked)
            {
                TypeOfSignal.Add("PWR");
            }

            if (Data.Checked)
            {
                TypeOfSignal.Add("Data");
            }
            if (PoE.Checked)
            {
                TypeOfSignal.Add("PoE");
            }
            if (RF.Checked)
            {
                TypeOfSignal.Add("RF");
            }
            if (Hybrid.Checked)
            {
                TypeOfSignal.Add("Hybrid");
            }
            if (Intercom.Checked)
            {
                TypeOfSignal.Add("Intercom");
            }
        }

        /// <summary>
        /// No load-time setup; every box starts unchecked, which is the CheckBox default since the
        /// designer sets no Checked value.
        /// </summary>
        private void Change_Filters_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Creates the directory when it is missing and marks it hidden; an existing directory's
        /// attributes are left unchanged.
        /// </summary>
        private void CheckFolderExist(string Path)
        {
            if (!Directory.Exists(Path))
            {
                DirectoryInfo di = Directory.CreateDirectory(Path);
                di.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            }
        }

        // Replace SERIAL Code for A-Z BLETTERS

        private string ChangeSerialCode(string SerialNumber)
        {
            // Each digit is kept, a space becomes 0, and any other character becomes its
            // upper-case character code minus 64, so A or a gives 1 and Z gives 26; "A1 c" gives
            // "1103". Other symbols give codes outside 1 to 26, such as "-19" for a hyphen.
            string NewSerial = "";
            for (int i = 0; i < SerialNumber.Length; i++)
            {
                char[] tempchar = SerialNumber.ToCharArray(i, 1);
                int x;
                bool result = (int.TryParse(tempchar[0].ToString(), out x)); // 'false' means that given char is not a digit
                if (result == false)
                {
                    char ch = tempchar[0];
                    int digit;
                    if (ch.Equals(' '))
                    {
                        digit = 0;
                    }
                    else
                    {
                        digit = (int)(char.ToUpper(ch)) - 64;
                    }
                    NewSerial += digit.ToString();
                }
                else
                {
                    // Means that this is a digit
                    NewSerial += x.ToString();
                }
            }
            return NewSerial;

        }

        /// <summary>
        /// Ticking Select All ticks all fourteen filter boxes, and unticking it clears all of them,
        /// including boxes ticked by hand.
        /// </summary>
        private void ChB_All_CheckedChanged(object sender, EventArgs e)
        {
            if (ChB_All.Checked)
            {
                Video.Checked = true;
                VideoAnalog.Checked = true;
                Audio.Checked = true;
                AudioAnalog.Checked = true;
                Network.Checked = true;
                Control.Checked = true;
                Sync.Checked = true;
                Fibre.Checked = true;
                Data.Checked = true;
                PowerSupply.Checked = true;
                PoE.Checked = true;
                RF.Checked = true;
                Hybrid.Checked = true;
                Intercom.Checked = true;
            }
            else
            {
                Video.Checked = false;
                VideoAnalog.Checked = false;
                Audio.Checked = false;
                AudioAnalog.Checked = false;
                Network.Checked = false;
                Control.Checked = false;
                Sync.Checked = false;
                Fibre.Checked = false;
                Data.Checked = false;
                PowerSupply.Checked = false;
                PoE.Checked = false;
                RF.Checked = false;
                Hybrid.Checked = false;
                Intercom.Checked = false;
            }
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {


        }

        /// <summary>
        /// Closes the form without building any blocks.
        /// </summary>
        private void Cancel_Btn_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void VideoAnalog_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
