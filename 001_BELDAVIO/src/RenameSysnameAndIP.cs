/*
 * Renames ZwCAD block references one pick at a time, writing a generated sysname and IPv4 address
 * into their SYSNAME and IP attributes. The form collects a prefix, index and suffix for the name,
 * the four parts of the first address, and a step. Either button validates the index, then hands
 * over to RenameBlocks, which hides the form and loops: it builds the next name and address, asks
 * the user to pick a block, checks the values against every block in model space, writes them and
 * advances the counters. Cancelling the pick, or the last address part passing 255, ends the loop
 * and shows the form again. The second button also copies each change onto other model-space
 * blocks whose SYSNAME matched the picked block's old name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using HTU = ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;


namespace BELDAVIO
{
    public partial class RenameSysnameAndIP : Form
    {
        /// <summary>
        /// Set while reading the picked block's attributes, before they are overwritten;
        /// RenameBlocks passes them to ChangeParametresOtherBlocks as the values to search for.
        /// </summary>
        static string ex_sysname;
        static string ex_ip;
        /// <summary>
        /// Starts with both the sysname and IP parts switched off and both buttons disabled, so
        /// nothing can run until a check box is ticked and SetButton finds the needed fields
        /// filled.
        /// </summary>
        public RenameSysnameAndIP()
        {
            InitializeComponent();
            UniqueSysnameCheckBox.Checked = true;
            Sysname_Prefix.Enabled = false;
            Sysname_Index.Enabled = false;
            Sysname_Suffix.Enabled = false;
            IP_Mask1.Enabled = false;
            IP_Mask2.Enabled = false;
            IP_Mask3.Enabled = false;
            IP_Mask4.Enabled = false;
            Iterator.Text = "1";
            button1.Enabled = false;
            button2.Enabled = false;
        }

        /// <summary>
        /// Checks that the index can be turned into a name before the picking loop starts, then
        /// renames picked blocks only. An index that starts with a letter always passes. Otherwise
        /// the whole text must parse as a whole number, or a message is shown and no block is
        /// touched.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            bool letters = false;
            bool digits = false;
            string currentSLetter = "";
            string final_Sysname = "";
            int temp = 0;
            if (Sysname.Checked)
            {
                // SetButton keeps this button disabled while the index is empty, so the first
                // character read here always exists.
                string test = Sysname_Index.Text;
                char[] cTest = test.ToCharArray(0, 1);
                char x = cTest[0];
                if (Char.IsLetter(x))
                {
                    letters = true;
                    if (currentSLetter != "")
                    {
                        final_Sysname = Sysname_Prefix.Text + currentSLetter + Sysname_Suffix.Text;
                    }
                    else
                    {
                        string temp_x = Convert.ToString(x);
                        currentSLetter = temp_x;
                        final_Sysname = Sysname_Prefix.Text + temp_x + Sysname_Suffix.Text;
                    }
                }
                else
                {
                    try
                    {
                        // Adds the offset and pads to the typed length: "007" gives "007", and
                        // "99" with an offset of 1 gives "100", because the padding sets a minimum
                        // width and never cuts digits.
                        string temp_S = (Convert.ToInt64(Sysname_Index.Text) + temp).ToString("D" + Sysname_Index.Text.Length);
                        final_Sysname = Sysname_Prefix.Text + temp_S + Sysname_Suffix.Text;
                    }
                    catch (System.Exception)
                    {
                        MessageBox.Show("Please, check the Index. It can be only digits or only letters.");
                        return;
                    }
                }
            }
            RenameBlocks(false);
        }

        /// <summary>
        /// Runs the same index check as button1_Click, then starts the loop with propagation to
        /// other blocks switched on.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            bool letters = false;
            bool digits = false;
            string currentSLetter = "";
            string final_Sysname = "";
            int temp = 0;
            if (Sysname.Checked)
            {
                string test = Sysname_Index.Text;
                char[] cTest = test.ToCharArray(0, 1);
                char x = cTest[0];
                if (Char.IsLetter(x))
                {
                    letters = true;
                    if (currentSLetter != "")
                    {
                        final_Sysname = Sysname_Prefix.Text + currentSLetter + Sysname_Suffix.Text;
                    }
                    else
                    {
                        string temp_x = Convert.ToString(x);
                        currentSLetter = temp_x;
                        final_Sysname = Sysname_Prefix.Text + temp_x + Sysname_Suffix.Text;
                    }
                }
                else
                {
                    try
                    {
                        string temp_S = (Convert.ToInt64(Sysname_Index.Text) + temp).ToString("D" + Sysname_Index.Text.Length);
                        final_Sysname = Sysname_Prefix.Text + temp_S + Sysname_Suffix.Text;
                    }
                    catch (System.Exception)
                    {
                        MessageBox.Show("Please, check the Index. It can be only digits or only letters.");
                        return;
                    }
                }
            }
            RenameBlocks(true);
        }

        /// <summary>
        /// Drives the pick-and-rename loop until the user cancels, the IP passes 255, or a numeric
        /// index fails to parse. temp and temp2 are the running offsets added to the numeric index
        /// and to the last IP part, and currentSLetter holds the current letter index. When
        /// renameOther is true, each accepted change is also applied to matching blocks elsewhere
        /// in model space.
        /// </summary>
        private void RenameBlocks(bool renameOther)
        {
            Document doc = HTU.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // The form is hidden so the user can pick in the drawing; every early return inside
            // the loop shows it again.
            this.Hide();

            int temp = 0;
            int temp2 = 0;

            string currentSLetter = "";
            bool letters = false;
            // Letter indexes follow this order: a to z, aa to zz, A to Z, then AA to ZZ, which is
            // 1404 entries. Only the first character of the typed index is used as the starting
            // point, so "c" goes on to "d", "z" goes on to "aa", and "zz" goes on to "A".
            List<string> sLetters = new List<string>();
            for (char c = 'a'; c <= 'z'; c++)
                sLetters.Add(c.ToString());
            for (char c = 'a'; c <= 'z'; c++)
                for (char c2 = 'a'; c2 <= 'z'; c2++)
                    sLetters.Add(c.ToString() + c2.ToString());
            for (char c = 'A'; c <= 'Z'; c++)
                sLetters.Add(c.ToString());
            for (char c = 'A'; c <= 'Z'; c++)
                for (char c2 = 'A'; c2 <= 'Z'; c2++)
                    sLetters.Add(c.ToString() + c2.ToString());
            bool whilebreak = false;
            // One pass per picked block; the name and IP are rebuilt on every pass from the typed
            // fields and the current offsets.
            while (true)
            {
                bool checkSysname = false;
                bool checkIP = false;
                string final_Sysname = "";
                string final_IP = "";

                bool sysname_check = false;
                bool ip_check = false;
                if (Sysname.Checked)
                {
                    string test = Sysname_Index.Text;
                    char[] cTest = test.ToCharArray(0, 1);
                    char x = cTest[0];
                    if (Char.IsLetter(x))
                    {
                        letters = true;
                        // currentSLetter is empty only on the first pass; after that it holds the
                        // letter chosen by the advance step below.
                        if (currentSLetter != "")
                        {
                            final_Sysname = Sysname_Prefix.Text + currentSLetter + Sysname_Suffix.Text;
                        }
                        else
                        {
                            string temp_x = Convert.ToString(x);
                            currentSLetter = temp_x;
                            final_Sysname = Sysname_Prefix.Text + temp_x + Sysname_Suffix.Text;
                        }
                    }
                    else
                    {
                        try
                        {
                            // A parse failure sets whilebreak so the message is shown after the
                            // loop ends.
                            string temp_S = (Convert.ToInt64(Sysname_Index.Text) + temp).ToString("D" + Sysname_Index.Text.Length);
                            final_Sysname = Sysname_Prefix.Text + temp_S + Sysname_Suffix.Text;
                        }
                        catch (System.Exception)
                        {
                            whilebreak = true;
                            break;
                        }
                    }
                }
                if (IP.Checked)
                {
                    int temp_IPm = Convert.ToInt16(IP_Mask4.Text) + temp2;
                    // An address past .255 is no address: the renaming stops before it is given.
                    if (temp_IPm > 255)
                    {
                        MessageBox.Show("The IP's last number would pass 255. Renaming stops here.", "Information", MessageBoxButtons.OK);
                        this.Show();
                        return;
                    }
                    // The first three parts are used exactly as typed.
                    final_IP = IP_Mask1.Text + "." + IP_Mask2.Text + "." + IP_Mask3.Text + "." + temp_IPm;
                }

                // Only block references can be picked, including ones on locked layers.
                PromptEntityOptions peo = new PromptEntityOptions("Select BELDAVIO block\n");
                peo.SetRejectMessage("You should choose BELDAVIO block");
                peo.AddAllowedClass(typeof(BlockReference), true);
                peo.AllowObjectOnLockedLayer = true;
                PromptEntityResult per = ed.GetEntity(peo);

                // Cancelling the pick is the normal way to end the loop.
                if (per.Status != PromptStatus.OK)
                {
                    ed.WriteMessage("Operation was cancelled by User");
                    this.Show();
                    return;
                }

                using (DocumentLock locker = doc.LockDocument())
                {
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        // Opened for write even on a locked layer, so its attributes can be
                        // changed.
                        BlockReference br = (BlockReference)tr.GetObject(per.ObjectId, OpenMode.ForWrite, false, true);
                        AttributeCollection attributeCollection = br.AttributeCollection;
                        foreach (ObjectId attributeObjectId in attributeCollection)
                        {
                            AttributeReference attRef = (AttributeReference)tr.GetObject(attributeObjectId, OpenMode.ForWrite, false, true);
                            // Tags are compared exactly, so the case must match. Finding the tag
                            // marks the block as one that can be renamed, even if the sysname part
                            // is switched off.
                            if (attRef.Tag.Equals("SYSNAME"))
                            {
                                sysname_check = true;
                                ex_sysname = attRef.TextString;
                                if (Sysname.Checked)
                                {
                                    // The picked block is itself part of the search, so giving it
                                    // the name it already has counts as a duplicate.
                                    if (CheckIfNameExists(final_Sysname, true) == false)
                                    {
                                        attRef.TextString = final_Sysname;
                                    }
                                    else
                                    {
                                        // With Unique cleared, a duplicate sysname is written
                                        // anyway; with Unique ticked it is refused and flagged in
                                        // checkSysname.
                                        if (UniqueSysnameCheckBox.Checked != true)
                                        {
                                            attRef.TextString = final_Sysname;
                                        }
                                        else
                                        {
                                            MessageBox.Show(String.Format("{0} already exists.Sysname will not be changed.", final_Sysname), "Information", MessageBoxButtons.OK);
                                            checkSysname = true;
                                        }
                                    }
                                }
                            }
                            if (attRef.Tag.Equals("IP"))
                            {
                                ip_check = true;
                                ex_ip = attRef.TextString;
                                if (IP.Checked)
                                {
                                    // A duplicate IP is always refused; there is no override like
                                    // the Unique box for names.
                                    if (CheckIfNameExists(final_IP, false) == false)
                                    {
                                        attRef.TextString = final_IP;
                                    }
                                    else
                                    {
                                        MessageBox.Show(String.Format("{0} already exists. IP will not be changed.", final_IP), "Information", MessageBoxButtons.OK);
                                        checkIP = true;
                                    }
                                }
                            }
                        }
                        // Committed before any propagation, so ChangeParametresOtherBlocks sees
                        // the picked block's new values.
                        tr.Commit();
                    }
                    // Counters move only when the picked block had both attributes. If it lacks
                    // either one, the same name and IP are offered again for the next pick. They
                    // still move when a duplicate was refused, so that value is skipped.
                    if (sysname_check && ip_check)
                    {
                        if (letters)
                        {
                            // Letter indexes always move one step along sLetters; the iterator
                            // step applies only to numeric indexes.
                            int index = sLetters.IndexOf(currentSLetter);
                            currentSLetter = sLetters.ElementAt(index + 1);
                        }
                        else
                        {
                            temp += Convert.ToInt16(Iterator.Text);
                        }
                        // The IP offset grows by the step after each accepted block: with a step
                        // of 1, the last part goes 10, 11, 12.
                        temp2 += Convert.ToInt16(Iterator.Text);
                    }
                    else
                    {
                        MessageBox.Show("This is not a BELDAVIO device", "Information", MessageBoxButtons.OK);
                    }
                    // checkSysname and checkIP end up true for any part that is switched off or
                    // was refused as a duplicate, and such a part is not propagated.
                    if (renameOther)
                    {
                        if (!Sysname.Checked)
                            checkSysname = true;
                        if (!IP.Checked)
                            checkIP = true;

                        // When both parts changed, this call renames the matching blocks first.
                        // The next two calls then search for the old sysname, which those blocks
                        // no longer carry.
                        if (!checkSysname && !checkIP)
                            ChangeParametresOtherBlocks(ex_sysname, ex_ip, final_Sysname, final_IP);
                        // Only the name changed, so matching blocks get the new name and their IP
                        // is set to the picked block's previous IP.
                        if (!checkSysname)
                            ChangeParametresOtherBlocks(ex_sysname, ex_ip, final_Sysname, ex_ip);
                        // Only the IP changed, so matching blocks keep the old name and get the
                        // new IP.
                        if (!checkIP)
                            ChangeParametresOtherBlocks(ex_sysname, ex_ip, ex_sysname, final_IP);
                    }
                }
            }
            // Reached only through the parse-failure break; every other way out of the loop
            // returns.
            if (whilebreak)
            {
                MessageBox.Show("Please, check the Index. It can be only digits or only letters.");
            }
        }
        /// <summary>
        /// Switches the name fields on or off together with the check box, then re-evaluates the
        /// buttons.
        /// </summary>
        private void Sysname_CheckedChanged(object sender, EventArgs e)
        {
            if (Sysname.Checked)
            {
                Sysname_Prefix.Enabled = true;
                Sysname_Index.Enabled = true;
                Sysname_Suffix.Enabled = true;
            }
            else
            {
                Sysname_Prefix.Enabled = false;
                Sysname_Index.Enabled = false;
                Sysname_Suffix.Enabled = false;
            }
            SetButton();
        }

        /// <summary>
        /// Switches the four IP part fields on or off together with the check box, then
        /// re-evaluates the buttons.
        /// </summary>
        private void IP_CheckedChanged(object sender, EventArgs e)
        {
            if (IP.Checked)
            {
                IP_Mask1.Enabled = true;
                IP_Mask2.Enabled = true;
                IP_Mask3.Enabled = true;
                IP_Mask4.Enabled = true;
            }
            else
            {
                IP_Mask1.Enabled = false;
                IP_Mask2.Enabled = false;
                IP_Mask3.Enabled = false;
                IP_Mask4.Enabled = false;
            }
            SetButton();
        }

        /// <summary>
        /// Typed characters are limited to letters, digits and control keys such as Backspace,
        /// because the index is read either as a letter sequence or as a number.
        /// </summary>
        private void Sysname_Index_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && !Char.IsLetter(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each IP part accepts only digits and control keys. MaxLength in the designer limits each
        /// part to three characters.
        /// </summary>
        private void IP_Mask1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void IP_Mask2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void IP_Mask3_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void IP_Mask4_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Both buttons share one rule: every field of each enabled part must be non-empty. When
        /// neither part is enabled, the last branch gives false because IP.Checked is false, so
        /// both buttons stay disabled.
        /// </summary>
        private void SetButton()
        {
            bool enabled = false;
            if (IP.Checked == true && Sysname.Checked == true)
            {
                enabled = (!string.IsNullOrEmpty(IP_Mask1.Text) && !string.IsNullOrEmpty(IP_Mask2.Text) && !string.IsNullOrEmpty(IP_Mask3.Text) && !string.IsNullOrEmpty(IP_Mask4.Text) && !string.IsNullOrEmpty(Sysname_Index.Text) && Sysname.Checked==true && IP.Checked==true);
            }
            else if (Sysname.Checked == true)
            {
                enabled = (!string.IsNullOrEmpty(Sysname_Index.Text) && Sysname.Checked == true);
            }
            else
                enabled = (!string.IsNullOrEmpty(IP_Mask1.Text) && !string.IsNullOrEmpty(IP_Mask2.Text) && !string.IsNullOrEmpty(IP_Mask3.Text) && !string.IsNullOrEmpty(IP_Mask4.Text) && IP.Checked==true);
            button1.Enabled = enabled;
            button2.Enabled = enabled;
        }

        /// <summary>
        /// Every change to the index or an IP part re-runs SetButton, so the buttons follow the
        /// fields as the user types.
        /// </summary>
        private void Sysname_Index_TextChanged(object sender, EventArgs e)
        {
            SetButton();
        }

        private void IP_Mask1_TextChanged(object sender, EventArgs e)
        {
            SetButton();
        }

        private void IP_Mask2_TextChanged(object sender, EventArgs e)
        {
            SetButton();
        }

        private void IP_Mask3_TextChanged(object sender, EventArgs e)
        {
            SetButton();
        }

        private void IP_Mask4_TextChanged(object sender, EventArgs e)
        {
            SetButton();
        }

        /// <summary>
        /// Walks every block reference in model space. In each one whose SYSNAME text equals
        /// ex_sysname, it sets that attribute to current_sysname and the IP attribute to
        /// current_ip. Nested blocks and paper space are not searched.
        /// </summary>
        private void ChangeParametresOtherBlocks(string ex_sysname, string ex_ip, string current_sysname, string current_ip)
        {
            Document doc = HTU.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (DocumentLock locker = doc.LockDocument())
            {
                Transaction acTrans = db.TransactionManager.StartTransaction();

                using (acTrans)
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    // Entities that are not block references are skipped; only block references
                    // carry the attributes searched here.
                    foreach (ObjectId acObjId in acBlkTblRec)
                    {
                        Entity ent = null;
                        ent = acTrans.GetObject(acObjId, OpenMode.ForRead) as Entity;
                        if (ent is BlockReference)
                        {
                            BlockReference blkRef;
                            blkRef = (BlockReference)acTrans.GetObject(acObjId, OpenMode.ForRead);
                            AttributeCollection attributeCollection = blkRef.AttributeCollection;
                            bool sysname_check = false;
                            foreach (ObjectId attributeObjectId in attributeCollection)
                            {
                                DBObject dbObject = acTrans.GetObject(attributeObjectId, OpenMode.ForWrite, false, true);
                                AttributeReference attRef = dbObject as AttributeReference;
                                // Matching is exact and case-sensitive, so "SW01" does not match
                                // "sw01".
                                if (attRef.Tag.Equals("SYSNAME") && (attRef.TextString.Equals(ex_sysname)))
                                {
                                    attRef.TextString = current_sysname;
                                    sysname_check = true;
                                }
                                // The IP attribute is changed only when it comes after the
                                // matching SYSNAME in the block's attribute order, because
                                // sysname_check is set as the loop reaches SYSNAME.
                                if (attRef.Tag.Equals("IP") &&sysname_check)
                                {
                                    attRef.TextString = current_ip;                                
                                }
                            }
                        }
                    }
                    acTrans.Commit();
                }
            }
        }
        /// <summary>
        /// Returns true if any block reference in model space has a SYSNAME attribute (when sysname
        /// is true) or an IP attribute (when false) whose text equals sysnameLocal exactly. The
        /// scan goes on after the first match, but the result is the same. The transaction only
        /// reads.
        /// </summary>
        private bool CheckIfNameExists(string sysnameLocal, bool sysname)
        {
            bool ret = false;
            Document doc = HTU.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (DocumentLock locker = doc.LockDocument())
            {
                Transaction acTrans = db.TransactionManager.StartTransaction();

                using (acTrans)
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    foreach (ObjectId acObjId in acBlkTblRec)
                    {
                        Entity ent = null;
                        ent = acTrans.GetObject(acObjId, OpenMode.ForRead) as Entity;
                        if (ent is BlockReference)
                        {
                            BlockReference blkRef;
                            blkRef = (BlockReference)acTrans.GetObject(acObjId, OpenMode.ForRead);
                            AttributeCollection attributeCollection = blkRef.AttributeCollection;
                            foreach (ObjectId attributeObjectId in attributeCollection)
                            {
                                DBObject dbObject = acTrans.GetObject(attributeObjectId, OpenMode.ForRead);
                                AttributeReference attRef = dbObject as AttributeReference;
                                if(sysname==true)
                                {
                                    // The single & evaluates both comparisons, but the result is
                                    // the same as with &&.
                                    if (attRef.Tag.Equals("SYSNAME") & attRef.TextString.Equals(sysnameLocal))
                                    {
                                        ret = true;
                                    }
                                }
                                else
                                {
                                    if (attRef.Tag.Equals("IP") & attRef.TextString.Equals(sysnameLocal))
                                    {
                                        ret = true;
                                    }
                                }
                                
                            }
                        }
                    }
                    acTrans.Commit();
                }
            }
            return ret;
        }
        /// <summary>
        /// Wired to the form's Load event in the designer; it does nothing, since all setup is in
        /// the constructor.
        /// </summary>
        private void Rename_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired to a click on the first dot label between the IP parts; it does nothing.
        /// </summary>
        private void label7_Click(object sender, EventArgs e)
        {

        }
    }
}
