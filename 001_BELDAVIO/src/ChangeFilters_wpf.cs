/*
 * Lets the user pick blocks in the active ZwCAD drawing and, on submit, looks up each block's
 * model in a SQLite equipment database, then hands the result to BlockCreator together with the
 * chosen signal types. The constructor prompts for the selection before the window is built and
 * keeps only block references that carry a SYSNAME attribute, ordered by that text.
 * SubmitBTN_Click walks those ids in order. For each one, attrBR reads the block's attributes into
 * instance and static fields, and the model text is matched against Full_Table and Options_Hard.
 * Models not found in the database are collected and listed in a dialog at the end.
 */
using System;
 using System.Collections.Generic;
 using System.Linq;
 using ZwSoft.ZwCAD.Runtime;
 using ZwSoft.ZwCAD.DatabaseServices;
 using ZwSoft.ZwCAD.Geometry;

using ZwSoft.ZwCAD.EditorInput;
 using System.Windows.Controls;
 using System.Data.SQLite;

using ChangeFilters;
 using ZwSoft.ZwCAD.ApplicationServices;
 using BELDAVIO.Additional;

namespace BELDAVIO
{
    /// <summary>
    /// Логика взаимодействия для ChangeFilters_wpf.xaml
    /// </summary>
    public partial class ChangeFilters_wpf : System.Windows.Window
    {

        /// <summary>
        /// Per-block values that attrBR fills from the current block's attributes and
        /// SubmitBTN_Click copies into the Device.
        /// </summary>
        String Sysname;
        String FullModel;
        String Location;
        String IP_Addr;
        /// <summary>
        /// Static, so these values are shared by every instance of this window and persist between
        /// submits.
        /// </summary>
        static String HO_Ins = "";
        static String HO_Outs = "";
        static String BlockName = "";
        static String User = "";

        /// <summary>
        /// Also static; Ins and Outs start from the Full_Table row and grow as hard-option
        /// connectors are appended.
        /// </summary>
        static String Ins;
        static String Outs;
        static String Power;

        int test;
        /// <summary>
        /// Signal codes from getSelectedTypes; an empty list means no box was checked, and the
        /// block is then created in Full mode.
        /// </summary>
        List<String> TypeOfSignal = new List<string>();
        /// <summary>
        /// Block references from the constructor's selection, sorted by the text of their object
        /// ids; SortBlockReferences reads them.
        /// </summary>
        List<BlockReference> SelectedBR = new List<BlockReference>();
        /// <summary>
        /// Ids that SubmitBTN_Click processes; after construction only blocks with a SYSNAME
        /// attribute remain, ordered by that text.
        /// </summary>
        List<ObjectId> SelectedBR_ID = new List<ObjectId>();
        /// <summary>
        /// Entries of the form "Sysname - Manuf Model" for models with no Full_Table row, shown
        /// after the submit loop.
        /// </summary>
        List<String> NotExistedDevices_spisok = new List<string>();

        /// <summary>
        /// Attribute texts of the current block; attrBR appends to them, so they are cleared before
        /// each block.
        /// </summary>
        List<String> HardOptions = new List<string>();
        List<String> SoftOptions = new List<string>();

        /// <summary>
        /// Sysnames already handled in the current submit, so a second block with the same SYSNAME
        /// is skipped.
        /// </summary>
        List<String> Sysnames = new List<string>();

        /// <summary>
        /// Runs the drawing selection before InitializeComponent, so the prompt comes before the
        /// window is built; with no active document it returns at once.
        /// </summary>
        public ChangeFilters_wpf()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            {
                if (doc == null) return;
                Database db = Application.DocumentManager.MdiActiveDocument.Database;
                // Entities are opened ForWrite below, which needs the document locked when the
                // code is not running inside a command.
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    using (Transaction tr =
                        db.TransactionManager.StartTransaction())
                    {
                        PromptSelectionResult res = doc.Editor.GetSelection();
                        if (res.Status == PromptStatus.OK)
                        {
                            SelectionSet sset = res.Value;
                            foreach (SelectedObject so in sset)
                            {
                                if (so != null)
                                {
                                    Entity en =
                                     tr.GetObject(so.ObjectId,
                                                  OpenMode.ForWrite) as Entity;

                                    //Check to make sure a valid SelectedObject object was returned
                                    if (en != null)
                                    {
                                        // The cast throws for any entity that is not a block
                                        // reference, and the empty catch drops it, so lines, text
                                        // and other entities in the selection are ignored.
                                        try
                                        {
                                            BlockReference br = (BlockReference)en;
                                            SelectedBR_ID.Add(br.ObjectId);                                            
                                            SelectedBR.Add(br);
                                        }
                                        catch (System.Exception)
                                        { }
                                    }
                                }
                            }
                        }

                        // Sorting by the id's text gives SortBlockReferences a fixed input order,
                        // which the stable OrderBy keeps among blocks that share a SYSNAME.
                        SelectedBR = SelectedBR.OrderBy(x => x.ObjectId.ToString()).ToList(); 
                        // Replaces the raw id list, so a block without a SYSNAME attribute is
                        // never processed on submit.
                        SelectedBR_ID = SortBlockReferences(tr);

                        tr.Commit();
                    }
                }
            }
            InitializeComponent();
        }

        /// <summary>
        /// Pairs each selected block with the text of its first SYSNAME attribute and returns the
        /// ids ordered by that text; blocks tagged B2 and A1, plus one with no SYSNAME, give [A1's
        /// id, B2's id]. The tag match is exact and case-sensitive.
        /// </summary>
        List<ObjectId> SortBlockReferences(Transaction tr)
        {
            List<SelectedBlockReference> temp = new List<SelectedBlockReference>();
            foreach (BlockReference br in SelectedBR)
            {
                AttributeCollection attributeCollection = br.AttributeCollection;
                foreach (ObjectId attId in attributeCollection)
                {
                    AttributeReference attributeReference = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                    if (attributeReference.Tag == "SYSNAME")
                    {
                        SelectedBlockReference SBR = new SelectedBlockReference();
                        SBR.Sysname = attributeReference.TextString;
                        SBR.ObjectId = br.ObjectId;
                        temp.Add(SBR);

                        break;
                    }
                }
            }

            List<ObjectId> current = temp.OrderBy(x => x.Sysname).Select(x => x.ObjectId).ToList();

            return current;
        }

        /// <summary>
        /// Sort key pairing a SYSNAME text with its block's id.
        /// </summary>
        public class SelectedBlockReference
        {
            public String Sysname { get; set; }
            public ObjectId ObjectId { get; set; }
        }

        /// <summary>
        /// Sets all 14 signal check boxes to the select-all state; an indeterminate (null) state
        /// counts as unchecked and clears them.
        /// </summary>
        private void SelectAllCheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SelectAllCheckBox.IsChecked == true)
            {
                Video.IsChecked = true;
                VideoAnalog.IsChecked = true;
                Audio.IsChecked = true;
                AudioAnalog.IsChecked = true;
                Network.IsChecked = true;
                Control.IsChecked = true;
                Sync.IsChecked = true;
                Fibre.IsChecked = true;
                Data.IsChecked = true;
                PowerSupply.IsChecked = true;
                PoE.IsChecked = true;
                RF.IsChecked = true;
                Hybrid.IsChecked = true;
                Intercom.IsChecked = true;
            }
            else
            {
                Video.IsChecked = false;
                VideoAnalog.IsChecked = false;
                Audio.IsChecked = false;
                AudioAnalog.IsChecked = false;
                Network.IsChecked = false;
                Control.IsChecked = false;
                Sync.IsChecked = false;
                Fibre.IsChecked = false;
                Data.IsChecked = false;
                PowerSupply.IsChecked = false;
                PoE.IsChecked = false;
                RF.IsChecked = false;
                Hybrid.IsChecked = false;
                Intercom.IsChecked = false;
            }
        }

        /// <summary>
        /// Closes the window first, then processes every selected block in SYSNAME order and
        /// reports unknown models at the end; the collected lists are cleared afterwards so a later
        /// click starts fresh.
        /// </summary>
        private void SubmitBTN_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            {
                if (doc == null) return;

                var ed = doc.Editor;

                Close();
                TypeOfSignal.Clear();
                HardOptions.Clear();
                SoftOptions.Clear();
                getSelectedTypes();


                for (int i = 0; i < SelectedBR_ID.Count(); i++)
                {
                    // attrBR appends to the option lists, so each block starts them empty, and
                    // it sets FullModel only from a MODEL tag, so each block starts with none.
                    HardOptions.Clear();
                    SoftOptions.Clear();
                    FullModel = null;
                    attrBR(SelectedBR_ID.ElementAt(i));
                    // A SYSNAME already processed or reported in this submit is skipped, and so is
                    // a block that has no MODEL attribute.
                    if (Sysnames.Contains(Sysname))
                        continue;
                    if (FullModel == null)
                        continue;

                    // The first space-separated word is the manufacturer and the rest, rejoined
                    // with single spaces, is the model: "Maker Box 200" gives Manuf "Maker" and
                    // Mod "Box 200", and a one-word value leaves Mod empty.
                    string[] words = FullModel.Split(' ');
                    var Manuf = words[0];
                    String Mod = "";
                    for (int j = 1; j < words.Count(); j++)
                    {
                        Mod += words[j];
                        if (j == words.Count() - 1)
                            break;
                        Mod += " ";
                    }

                    // Upper-cased to match the upper() comparisons in the queries, with single
                    // quotes doubled so a value such as A'B stays inside the SQL string literal.
                    String ManufSql = Manuf.ToUpper().Replace("'", "''");
                    String ModSql = Mod.ToUpper().Replace("'", "''");

                    // An empty result means no Full_Table row for this manufacturer and model; the
                    // device is then reported and its Sysname recorded, so a duplicate block is
                    // not reported twice.
                    var HSPart = global::BELDAVIO.Additional.SQLite.GetInfoSQLite(Manuf, "select Manuf from Full_Table WHERE upper(Manufacturer) =  '" + ManufSql + "' AND upper(Model) = '" + ModSql + "'");
                    if (HSPart.Equals(""))
                    {
                        NotExistedDevices_spisok.Add(Sysname + " - " + Manuf + " " + Mod);
                        Sysnames.Add(Sysname);
                        continue;
                    }
                    else
                    {
                        // When Full_Table's Mod column is "No", each hard option is looked up in
                        // Options_Hard in attribute order and the first value other than "No" is
                        // used; if none matches, temp stays "No".
                        var temp = global::BELDAVIO.Additional.SQLite.GetInfoSQLite(Manuf, "select Mod from Full_Table WHERE upper(Manufacturer) =  '" + ManufSql + "' AND upper(Model) = '" + ModSql + "'");
                        
                        if (temp.Equals("No"))
                        {
                            for (int j = 0; j < HardOptions.Count(); j++)
                            {
                                temp = global::BELDAVIO.Additional.SQLite.GetInfoSQLite(Manuf, "select Mod from Options_Hard WHERE upper(Manufacturer) =  '" + ManufSql + "' AND upper(Model) = '" + ModSql + "' AND upper(OptName) = '" + HardOptions.ElementAt(j).ToUpper().Replace("'", "''") + "'");
                                if (!temp.Equals("No"))
                                    break;
                            }
                        }
                        
                      // The block name is HSPart, then temp, then "_1"; for example, HSPart "AB"
                      // and temp "12" give "AB12_1".
                      BlockName = HSPart + temp + "_1";
                      Ins = global::BELDAVIO.Additional.SQLite.GetInfoSQLite(Manuf, "select INs from Full_Table WHERE upper(Manufacturer) =  '" + ManufSql + "' AND upper(Model) = '" + ModSql + "'");
                      Outs = global::BELDAVIO.Additional.SQLite.GetInfoSQLite(Manuf, "select OUTs from Full_Table WHERE upper(Manufacturer) =  '" + ManufSql + "' AND upper(Model) = '" + ModSql + "'");

                      // When Full_Table's Options_Hard column contains "Yes", each hard option's
                      // INs and OUTs are appended with a backslash separator, and "No" means none:
                      // Ins "HDMI" plus an option giving "SDI" becomes "HDMI\SDI", while Ins "No"
                      // plus "SDI" becomes "SDI".
                      var HO = global::BELDAVIO.Additional.SQLite.GetInfoSQLite(Manuf, "select Options_Hard from Full_Table WHERE upper(Manufacturer) =  '" + ManufSql + "' AND upper(Model) = '" + ModSql + "'");
                      if (HO.Contains("Yes"))
                      {
                          for (int j = 0; j < HardOptions.Count; j++)
                          {
                              HO_Ins = global::BELDAVIO.Additional.SQLite.GetInfoSQLite(Manuf, "select INs from Options_Hard WHERE upper(Manufacturer) =  '" + ManufSql + "' AND upper(Model) = '" + ModSql + "' AND upper(OptName) = '" + HardOptions.ElementAt(j).ToUpper().Replace("'", "''") + "'");
                              HO_Outs = global::BELDAVIO.Additional.SQLite.GetInfoSQLite(Manuf, "select OUTs from Options_Hard WHERE upper(Manufacturer) =  '" + ManufSql + "' AND upper(Model) = '" + ModSql + "' AND upper(OptName) = '" + HardOptions.ElementAt(j).ToUpper().Replace("'", "''") + "'");
                              if (!HO_Ins.Equals("No"))
                              {
                                  if (Ins.Equals("No"))
                                      Ins = HO_Ins;
                                  else
                                      Ins += "\\" + HO_Ins;
                              }
                              if (!HO_Outs.Equals("No"))
                              {
                                  if (Outs.Equals("No"))
                                      Outs = HO_Outs;
                                  else
                                      Outs += "\\" + HO_Outs;
                              }
                          }
                      }

                      Device dv = new Device();
                      dv.Manufacturer = Manuf;
                      dv.Model = Mod;
                      dv.Sysname = this.Sysname;
                      dv.INs = Ins;
                      dv.OUTs = Outs;
                      dv.PowerString = Power;
                      dv.SoftOptionsList = SoftOptions;
                      dv.HardOptionsList = HardOptions;
                      dv.BlockName = BlockName;
                      dv.User = User;
                      dv.IP = IP_Addr;
                      dv.Location = this.Location;

                      // With no signal type checked the block is created in "Full" mode; otherwise
                      // it is created in "Chosen" mode with the chosen codes.
                      if (TypeOfSignal.Count() == 0)
                      {
                          BlockCreator bc = new BlockCreator();
                          bc.CreateBlock(TypeOfSignal, dv, "Full", HSPart);

                          // SelectLast returns the entity added last to the drawing, which is
                          // taken here as the block just created, and its attributes are
                          // repositioned; any failure is ignored so the loop goes on.
                          try
                          {
                              SelectionSet curSelBlock = ed.SelectLast().Value;
                              foreach (SelectedObject som in curSelBlock)
                              {
                                  if (som.ObjectId.ObjectClass.Name == "AcDbBlockReference")
                                  {
                                      AttributesProperties.AttributesPropertiesPosition(som.ObjectId);
                                  }

                              }
                          }
                          catch (System.Exception)
                          {
                              //do nothing
                          }
                      }
                      else
                      {
                          BlockCreator bc = new BlockCreator();
                          bc.CreateBlock(TypeOfSignal, dv, "Chosen", HSPart);

                          // The same repositioning of the just-created block as in Full mode.
                          try
                          {
                              SelectionSet curSelBlock = ed.SelectLast().Value;
                              foreach (SelectedObject som in curSelBlock)
                              {
                                  if (som.ObjectId.ObjectClass.Name == "AcDbBlockReference")
                                  {
                                      AttributesProperties.AttributesPropertiesPosition(som.ObjectId);
                                  }

                              }
                          }
                          catch (System.Exception)
                          {
                              //do nothing
                          }
                      }
                      // Recording the Sysname marks this block as done for the rest of the submit.
                      HardOptions.Clear();
                      SoftOptions.Clear();
                      Sysnames.Add(Sysname);
                    }
                }
                // Missing models are sorted by their text, so by Sysname first, and shown in a
                // modal dialog.
                if (NotExistedDevices_spisok.Count > 0)
                {
                    NotExistedDevices_spisok.Sort();
                    NotExistedDevices NE = new NotExistedDevices(NotExistedDevices_spisok);
                    NE.ShowDialog();
                }

                // Reset so that a later submit on this instance starts with no reports and no
                // processed names.
                NotExistedDevices_spisok.Clear();
                Sysnames.Clear();
                TypeOfSignal.Clear();
                // Regenerates the drawing so the newly created blocks are displayed.
                ed.Regen();
            }
        }

        /// <summary>
        /// Reads one block's attributes in its own read-only transaction and stores them in fields
        /// rather than returning them; HardOptions and SoftOptions are appended to, and the other
        /// fields are overwritten.
        /// </summary>
        private void attrBR(ObjectId br_ObId)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference br1; br1 = (BlockReference)tr.GetObject(br_ObId, OpenMode.ForRead);
                AttributeCollection attributeCollection = br1.AttributeCollection;
                foreach (ObjectId attId in attributeCollection)
                {
                    AttributeReference attRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                    // SYSNAME and MODEL must match exactly; the other tags match by substring. So
                    // HARD_OPT1 is a hard option only, SOFT_OPTION2 is a soft option, and any tag
                    // containing IP, POWER, LOCATION or USER sets that field, with the last such
                    // tag winning.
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
                    if ((attRef.Tag.Contains("OPTION")) && (!attRef.Tag.Contains("HARD")))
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
        /// Appends one code per checked box in this fixed order, which differs from the order in
        /// SelectAllCheckBox_Click; an unchecked or indeterminate box adds nothing.
        /// </summary>
        private void getSelectedTypes()
        {

            if (Video.IsChecked == true)
            {
                TypeOfSignal.Add("VideoD");
            }
            if (Audio.IsChecked == true)
            {
                TypeOfSignal.Add("AudioD");
            }
            if (VideoAnalog.IsChecked == true)
            {
                TypeOfSignal.Add("VideoA");
            }
            if (AudioAnalog.IsChecked == true)
            {
                TypeOfSignal.Add("AudioA");
            }
            if (Network.IsChecked == true)
            {
                TypeOfSignal.Add("LAN");
            }
            if (Control.IsChecked == true)
            {
                TypeOfSignal.Add("CTRL");
            }
            if (Sync.IsChecked == true)
            {
                TypeOfSignal.Add("Sync");
            }
            if (Fibre.IsChecked == true)
            {
                TypeOfSignal.Add("Fibre");
            }
            if (PowerSupply.IsChecked == true)
            {
                TypeOfSignal.Add("PWR");
            }
            if (Data.IsChecked == true)
            {
                TypeOfSignal.Add("Data");
            }
            if (PoE.IsChecked == true)
            {
                TypeOfSignal.Add("PoE");
            }
            if (RF.IsChecked == true)
            {
                TypeOfSignal.Add("RF");
            }
            if (Hybrid.IsChecked == true)
            {
                TypeOfSignal.Add("Hybrid");
            }
            if (Intercom.IsChecked == true)
            {
                TypeOfSignal.Add("Intercom");
            }
        }
    }
}
