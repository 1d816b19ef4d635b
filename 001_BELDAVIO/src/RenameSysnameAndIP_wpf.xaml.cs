/*
 * Renames ZwCAD block references one pick at a time. It rewrites each picked block's SYSNAME or
 * FRAMENAME attribute and its IP attribute from counters set in a WPF dialog. Both buttons first
 * check the index text and then call RenameBlocks, which hides the dialog, builds the next name
 * and address, asks for a block, writes the attributes in a transaction and advances the counters.
 * The loop repeats until the pick is cancelled, the last octet passes 255, or the index stops
 * parsing. CheckIfNameExists finds values already used in model space, and a new sysname is
 * carried into matching LOCATION attributes and, with the second button, into other blocks.
 * Keyboard and text handlers filter the entry boxes and enable the buttons only when the needed
 * fields are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

using System.Windows;
using System.Windows.Input;
using ZwSoft.ZwCAD.ApplicationServices;

namespace BELDAVIO
{
    public partial class RenameSysnameAndIP_wpf : Window
    {
        /// <summary>
        /// Attribute texts the last picked block held before renaming: its SYSNAME or FRAMENAME
        /// value and its IP value. RenameBlocks sets them and passes them to
        /// ChangeParametresOtherBlocks as the values to match. Being static, they keep their last
        /// values across instances of the dialog.
        /// </summary>
        private static string ex_sysname;
        private static string ex_ip;
        /// <summary>
        /// Starts with duplicate sysnames refused and a counter step of 1.
        /// </summary>
        public RenameSysnameAndIP_wpf()
        {
            InitializeComponent();
            UniqueSysnameCheckBox.IsChecked = true;
            Iterator.Text = "1";
        }

        /// <summary>
        /// Renames only the picked blocks. When Sysname is checked, the index is first checked the
        /// way RenameBlocks reads it: a first character that is a letter passes, otherwise the
        /// whole text must parse as a whole number, such as '007'. On failure a message is shown
        /// and RenameBlocks is not called; the loop builds its own names, so the name built here is
        /// not passed on.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            bool isLetter = false;
            bool isNumber = false;
            string charName = "";
            string name = "";

            int i = 0;
            if (Sysname.IsChecked == true)
            {
                // Only the first character decides the mode, so 'a7' counts as a letter index. The
                // buttons are enabled only with a non-empty index, so a first character exists.
                char[] test = Sysname_Index.Text.ToCharArray(0, 1);
                char sss = test[0];
                if (Char.IsLetter(sss))
                {
                    isLetter = true;
                    if (charName != "")
                    {
                        name = Sysname_Prefix.Text + charName + Sysname_Suffix.Text;
                    }
                    else
                    {
                        charName = sss.ToString();
                        name = Sysname_Prefix.Text + sss + Sysname_Suffix.Text;
                    }

                }
                else
                {
                    try
                    {
                        string digit = Convert.ToInt64(Sysname_Index.Text) + i + "";
                        // The D format pads to the index's own width: index '007' with i = 0 gives
                        // '007', with i = 5 gives '012'. A value wider than the index just grows,
                        // so '9' plus 1 gives '10'.
                        digit = (Convert.ToInt64(Sysname_Index.Text) + i).ToString("D" + Sysname_Index.Text.Length.ToString());

                        name = Sysname_Prefix.Text + digit + Sysname_Suffix.Text;
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("Please, check the Index. It can be only digits or only letters.");
                        return;
                    }

                }
            }


            RenameBlocks(false);
        }

        /// <summary>
        /// Same index check as button1_Click, then RenameBlocks(true), which also carries each new
        /// sysname and IP to other model-space blocks that held the picked block's old sysname.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            bool isLetter = false;
            bool isNumber = false;
            string charName = "";
            string name = "";

            int i = 0;
            if (Sysname.IsChecked == true)
            {
                char[] test = Sysname_Index.Text.ToCharArray(0, 1);
                char sss = test[0];
                if (Char.IsLetter(sss))
                {
                    isLetter = true;
                    if (charName != "")
                    {
                        name = Sysname_Prefix.Text + charName + Sysname_Suffix.Text;
                    }
                    else
                    {
                        charName = sss.ToString();
                        name = Sysname_Prefix.Text + sss + Sysname_Suffix.Text;
                    }

                }
                else
                {
                    try
                    {
                        string digit = Convert.ToInt64(Sysname_Index.Text) + i + "";
                        digit = (Convert.ToInt64(Sysname_Index.Text) + i).ToString("D" + Sysname_Index.Text.Length.ToString());

                        name = Sysname_Prefix.Text + digit + Sysname_Suffix.Text;
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("Please, check the Index. It can be only digits or only letters.");
                        return;
                    }

                }
            }

            RenameBlocks(true);
        }

        /// <summary>
        /// Runs inside the caller's transaction, so its edits are committed or dropped together
        /// with the picked block's rename. It scans model space only and rewrites a LOCATION
        /// attribute whose text has the form 'place, Row N, rest' when the place part equals
        /// oldLocation.
        /// </summary>
        private void ChangeFrameCardsLocation(Transaction tr, string oldLocation, string newLocation)
        {
            Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            Database acCurDb = acDoc.Database;

            //get blocktable record
            BlockTable acBlkTbl = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord acBlkTblRec = acBlkTbl[BlockTableRecord.ModelSpace].
            GetObject(OpenMode.ForRead) as BlockTableRecord;


            //cycle through blocktable record
            foreach (ObjectId objId in acBlkTblRec)
            {
                // Testing the runtime class name avoids opening entities that are not block
                // references.
                if (objId.ObjectClass.Name == "AcDbBlockReference")
                {
                    // Every block reference in ModelSpace is opened for read; only a LOCATION that
                    // changes is upgraded to write.
                    BlockReference objBlkRef =
                    tr.GetObject(objId, OpenMode.ForRead) as BlockReference;

                    //get the attributes of the block reference
                    AttributeCollection test = objBlkRef.AttributeCollection;

                    foreach (ObjectId objAttId in test)
                    {
                        AttributeReference attRef =
                        tr.GetObject(objAttId, OpenMode.ForRead) as AttributeReference;
                        if (attRef.Tag == "LOCATION")
                        {
                            // A failure on one attribute is ignored and the scan moves on to the
                            // next.
                            try
                            {
                                // The greedy first group takes everything before the last ', Row
                                // <digits>, ': 'SW01, Row 3, Rack A' gives 'SW01'.
                                Regex orderRegex = new Regex(@"(.+)(, )(Row )(\d+)(, )(.+)");
                                if (orderRegex.Match(attRef.TextString).Success)
                                {
                                    // Only an exact match of the whole place part counts, so
                                    // oldLocation 'SW01' does not match 'SW010, Row 3, A'.
                                    if (orderRegex.Match(attRef.TextString).Groups[1].Value == oldLocation)
                                    {
                                        attRef.UpgradeOpen();
                                        // UpgradeOpen is needed because the attribute was opened
                                        // for read. Replace changes every occurrence of
                                        // oldLocation in the text, not only the place part.
                                        attRef.TextString = attRef.TextString.Replace(oldLocation, newLocation);
                                    }
                                }

                            }
                            catch (System.Exception ex)
                            {
                            }
                        }

                    }



                }
            }

        }

        /// <summary>
        /// Pick-and-rename loop. Here i is the sysname number offset and j the IP offset, both
        /// growing by Iterator after each block that has both tags, and charName holds the current
        /// letter name. Cancelling the pick or an octet past 255 ends the method and shows the
        /// dialog again; an index that does not parse ends the loop with a message. renameOther
        /// decides whether other blocks sharing the old sysname are updated too.
        /// </summary>
        private void RenameBlocks(bool renameOther)
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The dialog is hidden while blocks are picked; the returns after a cancel or an octet
            // past 255 call Show to bring it back.
            Hide();

            int i = 0;
            int j = 0;
            string charName = "";
            bool isLetter = false;

            #region
            // Letter names in order a..z, aa..zz, A..Z, AA..ZZ, giving 1404 entries (26 + 676 + 26
            // + 676). The next letter name is the entry after the current one, so 'z' is followed
            // by 'aa' and 'zz' by 'A'.
            List<string> charArray = new List<string>();
            for (char a = 'a'; a <= 'z'; a++)
            {
                charArray.Add(a.ToString());
            }
            for (char b = 'a'; b <= 'z'; b++)
            {
                for (char g = 'a'; g <= 'z'; g++)
                {
                    charArray.Add(b.ToString() + g.ToString());

                }
            }

            for (char z = 'A'; z <= 'Z'; z++)
            {
                charArray.Add(z.ToString());
            }
            for (char e = 'A'; e <= 'Z'; e++)
            {
                for (char p = 'A'; p <= 'Z'; p++)
                {
                    charArray.Add(e.ToString() + p.ToString());

                }
            }
            #endregion

            bool run = true;

            while (run)
            {
                bool skipSysname = false;
                bool skipIP = false;

                string name = "";
                string useip = "";

                bool sysnameFlag = false;
                bool ipFlag = false;
                #region Input

                if (Sysname.IsChecked == true)
                {
                    char[] test = Sysname_Index.Text.ToCharArray(0, 1);
                    char sss = test[0];

                    if (Char.IsLetter(sss))
                    {
                        isLetter = true;
                        // charName is empty only on the first pass, when it takes the index's
                        // first letter; later passes use the advanced value. Index 'c' gives names
                        // with c, d, e, one list entry per block whatever the Iterator value.
                        if (charName != "")
                        {
                            name = Sysname_Prefix.Text + charName + Sysname_Suffix.Text;
                        }
                        else
                        {
                            charName = sss.ToString();
                            name = Sysname_Prefix.Text + sss + Sysname_Suffix.Text;
                        }

                    }
                    else
                    {
                        // Number mode adds offset i to the index: index '010' with Iterator 2
                        // gives 010, 012, 014. A parse failure ends the loop and the message below
                        // is shown.
                        try
                        {
                            string digit = Convert.ToInt64(Sysname_Index.Text) + i + "";
                            digit = (Convert.ToInt64(Sysname_Index.Text) + i).ToString("D" + Sysname_Index.Text.Length.ToString());

                            name = Sysname_Prefix.Text + digit + Sysname_Suffix.Text;
                        }
                        catch (System.Exception ex)
                        {
                            run = false;
                            break;
                        }

                    }
                }

                // The IP counter j steps by the Iterator for every renamed block, in letter mode
                // too.
                if (IP.IsChecked == true)
                {

                    // Only the fourth box is counted on: '10' with step 5 gives .10, .15, .20 on
                    // successive blocks.
                    int lastOctet = Convert.ToInt16(IP_Mask4.Text) + j;
                    // An address past .255 is no address: the renaming stops before it is given.
                    if (lastOctet > 255)
                    {
                        MessageBox.Show("The IP's last number would pass 255. Renaming stops here.", "Information");
                        Show();
                        return;
                    }
                    // The first three octets are copied as typed.
                    useip = IP_Mask1.Text + "." + IP_Mask2.Text + "." + IP_Mask3.Text + "." + lastOctet;
                }
                #endregion

                // Passing true to AddAllowedClass accepts BlockReference itself and not classes
                // derived from it.
                PromptEntityOptions opts = new PromptEntityOptions("Select BELDAVIO block\n");
                opts.SetRejectMessage("You should choose BELDAVIO block");
                opts.AddAllowedClass(typeof(BlockReference), true);
                opts.AllowObjectOnLockedLayer = true;
                // Because picks on locked layers are allowed, the block and its attributes are
                // opened below with forceOpenOnLockedLayer set.
                PromptEntityResult entity = ed.GetEntity(opts);
                // Cancel is the normal way out; Enter or an error ends the same way. The dialog is
                // shown again so the user can change parameters and continue.
                if (entity.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("Operation was cancelled by User");
                    Show();

                    return;
                }

                // The lock allows writing from the dialog. The transaction covers the picked
                // block, its attributes and any LOCATION edits made through
                // ChangeFrameCardsLocation.
                using (doc.LockDocument())
                {
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        //open the selected entity for write
                        BlockReference acBlkRef =
                             (BlockReference)tr.GetObject(entity.ObjectId, OpenMode.ForWrite, false, true);


                        //get the attributes
                        AttributeCollection attCol = acBlkRef.AttributeCollection;

                        foreach (ObjectId attID in attCol)
                        {
                            AttributeReference acAttRef =
                            (AttributeReference)tr.GetObject(attID, OpenMode.ForWrite, false, true);


                            if (acAttRef.Tag.Equals("SYSNAME") || acAttRef.Tag.Equals("FRAMENAME"))
                            {

                                sysnameFlag = true;
                                // Recorded before any change, so ex_sysname keeps the old name
                                // even when the rename is refused.
                                ex_sysname = acAttRef.TextString;
                                if (Sysname.IsChecked == true)
                                {
                                    // CheckIfNameExists scans all of model space, the picked block
                                    // included, so a block that already holds the new name counts
                                    // as a duplicate.
                                    if (!CheckIfNameExists(name, true))
                                    {
                                        // Called before the attribute is overwritten, because the
                                        // old text is what LOCATION values are matched against.
                                        ChangeFrameCardsLocation(tr, acAttRef.TextString, name);

                                        acAttRef.TextString = name;

                                    }
                                    else if (UniqueSysnameCheckBox.IsChecked == false)
                                    {
                                        // With the unique box cleared, a duplicate name is written
                                        // anyway.
                                        ChangeFrameCardsLocation(tr, acAttRef.TextString, name);

                                        acAttRef.TextString = name;
                                    }
                                    else
                                    {
                                        // A refused sysname also stops it from being spread to
                                        // other blocks, through skipSysname.
                                        MessageBox.Show(String.Format("{0} already exists.Sysname will not be changed.", name), "Information");
                                        skipSysname = true;
                                    }

                                }

                            }
                            if (acAttRef.Tag.Equals("IP"))
                            {
                                ipFlag = true;
                                ex_ip = acAttRef.TextString;
                                if (IP.IsChecked == true)
                                {
                                    // IP duplicates are always refused; the unique box applies
                                    // only to sysnames.
                                    if (!CheckIfNameExists(useip, false))
                                    {
                                        acAttRef.TextString = useip;
                                    }
                                    else
                                    {
                                        MessageBox.Show(String.Format("{0} already exists. IP will not be changed.", useip), "Information");
                                        skipIP = true;
                                    }

                                }

                            }
                        }


                        // Committed before the tag check below, so a block with only one of the
                        // tags keeps the edit made to it.
                        tr.Commit();
                    }


                    // The counters advance whenever both tags were found, even if a value was
                    // refused as a duplicate, so a refused value is passed over rather than
                    // offered again. A block lacking a tag leaves the counters unchanged, so the
                    // next pick gets the same values.
                    if (sysnameFlag && ipFlag)
                    {
                        if (isLetter)
                        {
                            // The current letter name is found in the list and the following entry
                            // becomes the next name.
                            int index = charArray.IndexOf(charName);
                            charName = charArray.ElementAt(index + 1);
                        }
                        else
                        {
                            // The buttons are enabled only while Iterator is non-empty and not
                            // '0'.
                            i = i + Convert.ToInt16(Iterator.Text);
                        }
                        j = j + Convert.ToInt16(Iterator.Text);
                    }
                    else
                    {
                        MessageBox.Show("This is not a BELDAVIO device", "Information");
                    }





                    // An option that is off counts as skipped, so only the values actually applied
                    // are carried to other blocks.
                    if (renameOther)
                    {
                        if (Sysname.IsChecked == false)
                        {
                            skipSysname = true;
                        }
                        if (IP.IsChecked == false)
                        {
                            skipIP = true;
                        }


                        // Each call matches blocks on ex_sysname. With only the sysname applied,
                        // matching blocks get the new name and the IP ex_ip, the picked block's
                        // former address. With only the IP applied, the name is written back as it
                        // was and the IP becomes useip. When both apply, the first call renames
                        // every match, so the two calls after it still reach those blocks only if
                        // the new name equals the old.
                        if (!skipSysname && !skipIP)
                        {
                            ChangeParametresOtherBlocks(ex_sysname, ex_ip, name, useip);
                        }

                        if (!skipSysname)
                        {
                            ChangeParametresOtherBlocks(ex_sysname, ex_ip, name, ex_ip);
                        }

                        if (!skipIP)
                        {
                            ChangeParametresOtherBlocks(ex_sysname, ex_ip, ex_sysname, useip);
                        }
                    }
                }



            }

            // run is false only after the break on an index that does not parse.
            if (run == false)
            {
                MessageBox.Show("Please, check the Index. It can be only digits or only letters.");
                return;
            }
        }

        /// <summary>
        /// Returns true when any block reference in model space has a matching attribute equal to
        /// sysnameLocal, by exact, case-sensitive comparison. The sysname flag picks the tags:
        /// SYSNAME or FRAMENAME when true, IP when false. It reads in its own transaction, nested
        /// in RenameBlocks' open one when called from there, and changes nothing.
        /// </summary>
        private bool CheckIfNameExists(string sysnameLocal, bool sysname)
        {

            bool hasSameNameLocal = false;

            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (doc.LockDocument())
            {
                Transaction tr = db.TransactionManager.StartTransaction();
                using (tr)
                {
                    //get blocktable record
                    BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord objTmpBlkRec = tr.GetObject(blockTable[BlockTableRecord.ModelSpace],
                    OpenMode.ForRead) as BlockTableRecord;

                    //iterate over block table instances
                    foreach (ObjectId objectID in objTmpBlkRec)
                    {
                        Entity ent = null;
                        ent = tr.GetObject(objectID, OpenMode.ForRead) as Entity;

                        //if it is a block reference
                        if (ent is BlockReference)
                        {
                            //get block reference (what the block looks like to the user)
                            BlockReference blkRef = (BlockReference)tr.GetObject(objectID, OpenMode.ForRead);

                            //get the attributes
                            AttributeCollection attCol = blkRef.AttributeCollection;

                            // The scan does not stop at the first match; every attribute is read.
                            foreach (ObjectId anAttrRefID in attCol)
                            {
                                DBObject obj = tr.GetObject(anAttrRefID, OpenMode.ForRead);

                                AttributeReference anAttrRef = obj as AttributeReference;

                                if (sysname)
                                {
                                    if ((anAttrRef.Tag.Equals("SYSNAME") || anAttrRef.Tag.Equals("FRAMENAME")) && anAttrRef.TextString.Equals(sysnameLocal))
                                    {
                                        hasSameNameLocal = true;
                                    }

                                }
                                else
                                {
                                    if (anAttrRef.Tag.Equals("IP") && anAttrRef.TextString.Equals(sysnameLocal))
                                    {
                                        hasSameNameLocal = true;
                                    }

                                }


                            }

                        }
                    }
                    tr.Commit();
                }
            }

            return hasSameNameLocal;

        }

        /// <summary>
        /// Rewrites, in each model-space block reference whose SYSNAME or FRAMENAME equals
        /// ex_sysname, that attribute to current_sysname and its IP to current_ip. The ex_ip
        /// parameter takes no part in the matching. It works in its own transaction under a
        /// document lock and commits it.
        /// </summary>
        private void ChangeParametresOtherBlocks(string ex_sysname, string ex_ip, string current_sysname, string current_ip)
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;
            Editor ed = doc.Editor;


            using (doc.LockDocument())
            {


                Transaction tr = db.TransactionManager.StartTransaction();
                using (tr)
                {
                    //get blocktable record
                    BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId,
                        OpenMode.ForRead);
                    BlockTableRecord objTmpBlkRec = tr.GetObject(blockTable[BlockTableRecord.ModelSpace],
                    OpenMode.ForRead) as BlockTableRecord;

                    //iterate over block table instances
                    foreach (ObjectId objectID in objTmpBlkRec)
                    {
                        Entity ent = null;
                        ent = tr.GetObject(objectID, OpenMode.ForRead) as Entity;

                        //if it is a block reference
                        if (ent is BlockReference)
                        {
                            //get block reference (what the block looks like to the user)
                            BlockReference blkRef =
                            (BlockReference)tr.GetObject(objectID, OpenMode.ForRead);

                            //get the attributes
                            AttributeCollection attCol = blkRef.AttributeCollection;
                            // Reset for each block, so an IP is changed only in a block whose name
                            // matched, and only when its IP attribute comes after the name
                            // attribute in the collection.
                            bool hasCorrectSysname = false;
                            foreach (ObjectId anAttrRefID in attCol)
                            {
                                // Every attribute is opened for write, forced on locked layers,
                                // whether or not it changes.
                                DBObject obj = tr.GetObject(anAttrRefID, OpenMode.ForWrite, false, true);

                                AttributeReference anAttrRef = obj as AttributeReference;

                                if ((anAttrRef.Tag.Equals("SYSNAME") || anAttrRef.Tag.Equals("FRAMENAME")) && anAttrRef.TextString.Equals(ex_sysname))
                                {
                                    anAttrRef.TextString = current_sysname;
                                    hasCorrectSysname = true;
                                }
                                if (anAttrRef.Tag.Equals("IP") && hasCorrectSysname)
                                {
                                    anAttrRef.TextString = current_ip;
                                }

                            }
                        }
                    }
                    tr.Commit();
                }
            }

        }

        /// <summary>
        /// A space does not raise PreviewTextInput in a WPF TextBox, so it is stopped here instead.
        /// </summary>
        private void Sysname_Index_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Each octet box pairs this space block with the digit filter that follows it.
        /// </summary>
        private void IP_Mask1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Only the first character of the composed text is tested; control characters and digits
        /// pass.
        /// </summary>
        private void IP_Mask1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            if (!char.IsControl(e.Text, 0) && !char.IsDigit(e.Text, 0))
            {
                // Mark event as handled, so TextBox's native Text 
                // property is not affected.
                e.Handled = true;
            }
        }

        private void IP_Mask2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void IP_Mask2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsControl(e.Text, 0) && !char.IsDigit(e.Text, 0))
            {
                // Mark event as handled, so TextBox's native Text 
                // property is not affected.
                e.Handled = true;
            }
        }

        private void IP_Mask3_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void IP_Mask3_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsControl(e.Text, 0) && !char.IsDigit(e.Text, 0))
            {
                // Mark event as handled, so TextBox's native Text 
                // property is not affected.
                e.Handled = true;
            }
        }

        private void IP_Mask4_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void IP_Mask4_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsControl(e.Text, 0) && !char.IsDigit(e.Text, 0))
            {
                // Mark event as handled, so TextBox's native Text 
                // property is not affected.
                e.Handled = true;
            }
        }

        /// <summary>
        /// The Iterator box gets the same space and digit filters as the octet boxes, since
        /// RenameBlocks reads it with Convert.ToInt16.
        /// </summary>
        private void Iterator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void Iterator_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsControl(e.Text, 0) && !char.IsDigit(e.Text, 0))
            {
                // Mark event as handled, so TextBox's native Text 
                // property is not affected.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Every text and checkbox handler reruns the button check, so the buttons follow the
        /// current inputs.
        /// </summary>
        private void Sysname_Prefix_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            CheckRenameSysnameAndIP_Buttons();
        }

        private void Sysname_Index_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            CheckRenameSysnameAndIP_Buttons();
        }

        private void IP_Click(object sender, RoutedEventArgs e)
        {
            CheckRenameSysnameAndIP_Buttons();
        }

        private void Sysname_Click(object sender, RoutedEventArgs e)
        {
            CheckRenameSysnameAndIP_Buttons();
        }

        /// <summary>
        /// Enables both buttons together, only when Sysname or IP is checked, Iterator is non-empty
        /// and not '0', and the required fields are filled. Sysname needs the prefix and index, and
        /// IP needs all four octets; the suffix may stay empty. This is what lets RenameBlocks and
        /// the click handlers read the first index character and parse the octet without an
        /// empty-text check.
        /// </summary>
        private void CheckRenameSysnameAndIP_Buttons()
        {

            if (((Sysname.IsChecked == true && IP.IsChecked == true) &&
                                    (Iterator.Text.Length > 0) && (Iterator.Text != "0")))
            {
                if (Sysname_Prefix.Text.Length > 0 && Sysname_Index.Text.Length > 0
                    && IP_Mask1.Text.Length > 0 && IP_Mask2.Text.Length > 0 && IP_Mask3.Text.Length > 0 && IP_Mask4.Text.Length > 0)
                {
                    button1.IsEnabled = true;
                    button2.IsEnabled = true;
                }
                else
                {
                    button1.IsEnabled = false;
                    button2.IsEnabled = false;
                }
            }
            else if ((Sysname.IsChecked == true && IP.IsChecked == false) &&
                                    (Iterator.Text.Length > 0) && (Iterator.Text != "0"))
            {
                if (Sysname_Prefix.Text.Length > 0 && Sysname_Index.Text.Length > 0)
                {
                    button1.IsEnabled = true;
                    button2.IsEnabled = true;
                }
                else
                {
                    button1.IsEnabled = false;
                    button2.IsEnabled = false;
                }
            }
            else if ((Sysname.IsChecked == false && IP.IsChecked == true) &&
                                    (Iterator.Text.Length > 0) && (Iterator.Text != "0"))
            {
                if (IP_Mask1.Text.Length > 0 && IP_Mask2.Text.Length > 0 && IP_Mask3.Text.Length > 0 && IP_Mask4.Text.Length > 0)
                {
                    button1.IsEnabled = true;
                    button2.IsEnabled = true;
                }
                else
                {
                    button1.IsEnabled = false;
                    button2.IsEnabled = false;
                }
            }
            else
            {
                // Reached when neither option is checked or the Iterator is empty or '0'.
                button1.IsEnabled = false;
                button2.IsEnabled = false;
            }
        }

        /// <summary>
        /// Octet edits recheck the buttons as well.
        /// </summary>
        private void IP_Mask1_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            CheckRenameSysnameAndIP_Buttons();
        }

        private void IP_Mask2_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            CheckRenameSysnameAndIP_Buttons();
        }

        private void IP_Mask3_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            CheckRenameSysnameAndIP_Buttons();
        }

        private void IP_Mask4_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            CheckRenameSysnameAndIP_Buttons();
        }

        private void Iterator_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            CheckRenameSysnameAndIP_Buttons();
        }
    }
}
