/*
 * Lets the user choose a top-to-bottom order for the SYSNAME, POWER, LOCATION and IP attributes of
 * a set of block references, previews that order, and then rewrites the attributes to match it.
 * The window is built with the object ids to process. Three rows of radio buttons pick the
 * attributes for slots 0, 1 and 2, and each pick disables and re-checks the later rows so that no
 * attribute is picked twice; slot 3 gets the one left over. OrderOfComments copies the current
 * picks into four preview text boxes, and the Hidden check boxes dim a preview box and later mark
 * the matching attribute invisible. When the move button is clicked, each block is scanned for its
 * tags, the four existing attribute Y positions are sorted, and SetNewComm hands them out from the
 * top down in the chosen order, all inside one transaction.
 */
using System;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;

using System.Windows;

namespace BELDAVIO
{
    /// <summary>
    /// Логика взаимодействия для MoveCommGUI.xaml
    /// </summary>
    public partial class MoveCommGUI : System.Windows.Window
    {
        /// <summary>
        /// Only stores the ids; nothing is opened or read from them until the move button is
        /// clicked.
        /// </summary>
        public MoveCommGUI(ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection acObjIdColl)
        {
            InitializeComponent();
            _acObjIdColl = acObjIdColl;
        }
        /// <summary>
        /// Ids of the objects to rewrite; BTN_Move_Comments_Click opens each one as a block
        /// reference inside its transaction.
        /// </summary>
        private ObjectIdCollection _acObjIdColl;

       
        /// <summary>
        /// These are preview labels only, shown in the TB_COMM boxes; the tags matched in the
        /// drawing are the string literals in BTN_Move_Comments_Click.
        /// </summary>
        private string _sys = "SYSNAME";
        private string _pow = "POWER";
        private string _loc = "LOCATION";
        private string _ip = "IP-address";

        /// <summary>
        /// Per-block scan flags, in order: POWER found, LOCATION found, IP found, RACK found.
        /// </summary>
        private bool rvs1_temp;
        private bool rvs2_temp;
        private bool rvs3_temp;
        private bool rvs4_temp;

        /// <summary>
        /// Opacity given to a preview box whose Hidden check box is ticked; unticking sets it back
        /// to 1.
        /// </summary>
        private double _opacity = 0.4;

        /// <summary>
        /// References to the current block's attributes, filled during the tag scan and then passed
        /// to SetNewComm in the chosen slot order.
        /// </summary>
        AttributeReference attRef_SYS;
        AttributeReference attRef_POW;
        AttributeReference attRef_LOC;
        AttributeReference attRef_IP;

        /// <summary>
        /// Y positions of the current block's four attributes, first stored by tag and then sorted
        /// ascending, so SetNewComm reads them by rank rather than by tag.
        /// </summary>
        private double[] _Ytemp = new double[4];
        /// <summary>
        /// X of the current block's insertion point, used as the common X for all four attributes.
        /// </summary>
        private double _Xtemp;

        /// <summary>
        /// Picking SYSNAME for slot 0 rules it out of slots 1 and 2. Slot 1 moves to POWER, the
        /// first free option, and slot 2 to LOCATION, the first option free of both earlier picks.
        /// </summary>
        private void RB_Comm0_Sysname_click(object sender, RoutedEventArgs e)
        {
            RB_Comm1_Sysname.IsEnabled = false;
            RB_Comm1_Power.IsEnabled = true;
            RB_Comm1_Location.IsEnabled = true;
            RB_Comm1_IP.IsEnabled = true;
            RB_Comm1_Power.IsChecked = true;

            RB_Comm2_Sysname.IsEnabled = false;
            RB_Comm2_Power.IsEnabled = false;
            RB_Comm2_Location.IsEnabled = true;
            RB_Comm2_IP.IsEnabled = true;
            RB_Comm2_Location.IsChecked = true;
            // Checking RB_Comm1_Power and RB_Comm2_Location from code does not raise their Click
            // handlers, so the preview is refreshed here directly.
            OrderOfComments();
        }

        /// <summary>
        /// POWER in slot 0: slot 1 falls back to SYSNAME, and slot 2 excludes SYSNAME and POWER and
        /// lands on LOCATION.
        /// </summary>
        private void RB_Comm0_Power_click(object sender, RoutedEventArgs e)
        {
            RB_Comm1_Sysname.IsEnabled = true;
            RB_Comm1_Power.IsEnabled = false;
            RB_Comm1_Location.IsEnabled = true;
            RB_Comm1_IP.IsEnabled = true;
            RB_Comm1_Sysname.IsChecked = true;

            RB_Comm2_Sysname.IsEnabled = false;
            RB_Comm2_Power.IsEnabled = false;
            RB_Comm2_Location.IsEnabled = true;
            RB_Comm2_IP.IsEnabled = true;
            RB_Comm2_Location.IsChecked = true;
            OrderOfComments();
        }

        /// <summary>
        /// LOCATION in slot 0: slot 1 falls back to SYSNAME, and slot 2 excludes SYSNAME and
        /// LOCATION and lands on POWER.
        /// </summary>
        private void RB_Comm0_Location_click(object sender, RoutedEventArgs e)
        {
            RB_Comm1_Sysname.IsEnabled = true;
            RB_Comm1_Power.IsEnabled = true;
            RB_Comm1_Location.IsEnabled = false;
            RB_Comm1_IP.IsEnabled = true;
            RB_Comm1_Sysname.IsChecked = true;

            RB_Comm2_Sysname.IsEnabled = false;
            RB_Comm2_Power.IsEnabled = true;
            RB_Comm2_Location.IsEnabled = false;
            RB_Comm2_IP.IsEnabled = true;
            RB_Comm2_Power.IsChecked = true;
            OrderOfComments();
        }

        /// <summary>
        /// IP in slot 0: slot 1 falls back to SYSNAME, and slot 2 excludes SYSNAME and IP and lands
        /// on POWER.
        /// </summary>
        private void RB_Comm0_IP_click(object sender, RoutedEventArgs e)
        {
            RB_Comm1_Sysname.IsEnabled = true;
            RB_Comm1_Power.IsEnabled = true;
            RB_Comm1_Location.IsEnabled = true;
            RB_Comm1_IP.IsEnabled = false;
            RB_Comm1_Sysname.IsChecked = true;

            RB_Comm2_Sysname.IsEnabled = false;
            RB_Comm2_Power.IsEnabled = true;
            RB_Comm2_Location.IsEnabled = true;
            RB_Comm2_IP.IsEnabled = false;
            RB_Comm2_Power.IsChecked = true;
            OrderOfComments();
        }
        /// <summary>
        /// Only dims the slot-0 preview box. SetNewComm reads the check box state again when it
        /// decides whether the attribute is invisible.
        /// </summary>
        private void ChB_Comm0_Hidden_click(object sender, RoutedEventArgs e)
        {
            if (ChB_Comm0_Hidden.IsChecked == true)
            {
                TB_COMM0.Opacity = _opacity;
            }
            else TB_COMM0.Opacity = 1;
        }

        /// <summary>
        /// Slot 1 changed to SYSNAME, so slot 2 is rebuilt to exclude SYSNAME and whatever slot 0
        /// holds, and it checks the first remaining option in SYSNAME, POWER, LOCATION, IP order.
        /// There is no branch for slot 0 being SYSNAME, because RB_Comm0_Sysname_click disables
        /// this button.
        /// </summary>
        private void RB_Comm1_Sysname_click(object sender, RoutedEventArgs e)
        {
            if (RB_Comm0_Power.IsChecked == true)
            {
                RB_Comm2_Location.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = true;
                OrderOfComments();
            }
            if (RB_Comm0_Location.IsChecked == true)
            {
                RB_Comm2_Power.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = true;
                OrderOfComments();
            }
            if (RB_Comm0_IP.IsChecked == true)
            {
                RB_Comm2_Power.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = false;
                OrderOfComments();
            }
        }

        /// <summary>
        /// Slot 1 changed to POWER. For example, with LOCATION in slot 0, slot 2 can only be
        /// SYSNAME or IP, and SYSNAME is checked as the first of those.
        /// </summary>
        private void RB_Comm1_Power_click(object sender, RoutedEventArgs e)
        {
            if (RB_Comm0_Sysname.IsChecked == true)
            {
                RB_Comm2_Location.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = true;
                OrderOfComments();
            }
            if (RB_Comm0_Location.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = true;
                OrderOfComments();
            }
            if (RB_Comm0_IP.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = false;
                OrderOfComments();
            }
        }

        /// <summary>
        /// Slot 1 changed to LOCATION; slot 2 is left with the two options not held by slot 0 or
        /// slot 1, and the first of them is checked.
        /// </summary>
        private void RB_Comm1_Location_click(object sender, RoutedEventArgs e)
        {
            if (RB_Comm0_Sysname.IsChecked == true)
            {
                RB_Comm2_Power.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = true;
                OrderOfComments();
            }
            if (RB_Comm0_Power.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = true;
                OrderOfComments();
            }
            if (RB_Comm0_IP.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = false;
                OrderOfComments();
            }
        }

        /// <summary>
        /// Slot 1 changed to IP; as above, slot 2 keeps only the two options not used by slots 0
        /// and 1, and the first of them is checked.
        /// </summary>
        private void RB_Comm1_IP_click(object sender, RoutedEventArgs e)
        {
            if (RB_Comm0_Sysname.IsChecked == true)
            {
                RB_Comm2_Power.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = false;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = false;
                OrderOfComments();
            }
            if (RB_Comm0_Power.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = false;
                RB_Comm2_Location.IsEnabled = true;
                RB_Comm2_IP.IsEnabled = false;
                OrderOfComments();
            }
            if (RB_Comm0_Location.IsChecked == true)
            {
                RB_Comm2_Sysname.IsChecked = true;
                RB_Comm2_Sysname.IsEnabled = true;
                RB_Comm2_Power.IsEnabled = true;
                RB_Comm2_Location.IsEnabled = false;
                RB_Comm2_IP.IsEnabled = false;
                OrderOfComments();
            }
        }

        /// <summary>
        /// Same dimming as for slot 0, applied to the slot-1 preview box.
        /// </summary>
        private void ChB_Comm1_Hidden_click(object sender, RoutedEventArgs e)
        {
            if (ChB_Comm1_Hidden.IsChecked == true)
            {
                TB_COMM1.Opacity = _opacity;
            }
            else TB_COMM1.Opacity = 1;
        }


        /// <summary>
        /// Slot 2 is the last explicit pick, so changing it only needs a refresh; slot 3 is worked
        /// out inside OrderOfComments.
        /// </summary>
        private void RB_Comm2_Sysname_click(object sender, RoutedEventArgs e)
        {
            OrderOfComments();
        }

        private void RB_Comm2_Power_click(object sender, RoutedEventArgs e)
        {
            OrderOfComments();
        }

        private void RB_Comm2_Location_click(object sender, RoutedEventArgs e)
        {
            OrderOfComments();
        }

        private void RB_Comm2_IP_click(object sender, RoutedEventArgs e)
        {
            OrderOfComments();
        }
        /// <summary>
        /// Same dimming, applied to the slot-2 preview box.
        /// </summary>
        private void ChB_Comm2_Hidden_click(object sender, RoutedEventArgs e)
        {
            if (ChB_Comm2_Hidden.IsChecked == true)
            {
                TB_COMM2.Opacity = _opacity;
            }
            else TB_COMM2.Opacity = 1;
        }
        /// <summary>
        /// Slot 3 has no radio buttons, but its attribute can still be hidden through this check
        /// box.
        /// </summary>
        private void ChB_Comm3_Hidden_click(object sender, RoutedEventArgs e)
        {
            if (ChB_Comm3_Hidden.IsChecked == true)
            {
                TB_COMM3.Opacity = _opacity;
            }
            else TB_COMM3.Opacity = 1;
        }
        /// <summary>
        /// Maps the three picked slots onto the four preview boxes through 24 explicit cases, one
        /// for each ordering of the four attributes. In each case TB_COMM3 gets the attribute not
        /// picked in slots 0 to 2; for example, POWER, SYSNAME, IP shows POWER, SYSNAME,
        /// IP-address, LOCATION. If no case matches, for instance while a row has nothing checked,
        /// the boxes keep their old text. BTN_Move_Comments_Click repeats the same 24 cases, so any
        /// new option has to be added in both places.
        /// </summary>
        private void OrderOfComments()
        {
            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _ip;
            }
            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _loc;
            }
            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _ip;
            }
            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _pow;
            }
            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _loc;
            }
            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _sys;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _pow;
            }

            // Cases with POWER in slot 0; the slot-3 box gets whichever of SYSNAME, LOCATION and
            // IP slots 1 and 2 leave out.
            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _ip;
            }
            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _loc;
            }
            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _ip;
            }
            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _sys;
            }
            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _loc;
            }
            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _pow;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _sys;
            }

            // Cases with LOCATION in slot 0.
            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _ip;
            }
            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _pow;
            }
            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _ip;
            }
            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_IP.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _ip;
                TB_COMM3.Text = _sys;
            }
            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _pow;
            }
            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _loc;
                TB_COMM1.Text = _ip;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _sys;
            }
            // Cases with IP in slot 0.
            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _loc;
            }
            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _sys;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _pow;
            }
            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _loc;
            }
            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_Location.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _pow;
                TB_COMM2.Text = _loc;
                TB_COMM3.Text = _sys;
            }
            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _sys;
                TB_COMM3.Text = _pow;
            }
            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_Power.IsChecked == true)
            {
                TB_COMM0.Text = _ip;
                TB_COMM1.Text = _loc;
                TB_COMM2.Text = _pow;
                TB_COMM3.Text = _sys;
            }
        }

        /// <summary>
        /// Applies the chosen order to every block in _acObjIdColl that has the four tags and no
        /// RACK tag. SetNewComm reads _Xtemp and _Ytemp from fields instead of taking them as
        /// arguments, so both must be filled for the current block before it is called.
        /// </summary>
        private void BTN_Move_Comments_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden before any drawing work starts and is closed only after the
            // commit below.
            this.Hide();
            Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // With no active drawing, nothing is changed and the method returns with the window
            // still hidden.
            if (acDoc == null) return;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            // The document stays locked for the whole edit, and the lock is released only after
            // the window has been closed.
            using (DocumentLock acLckDoc = acDoc.LockDocument())
            {
                // All blocks are edited in one transaction. Nothing is written until Commit, and a
                // transaction disposed without Commit rolls back the edits to every block.
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId acObjId in _acObjIdColl)
                    {
                        // The block itself is opened for read only, because only its insertion
                        // point and attribute ids are needed.
                        BlockReference acBlkRef = acTrans.GetObject(acObjId, OpenMode.ForRead) as BlockReference;
                        // All four attributes are later moved to this X, so they end up in one
                        // column at the block's insertion X.
                        _Xtemp = acBlkRef.Position.X;
                        AttributeCollection acAttColl = acBlkRef.AttributeCollection;

                        // The flags are cleared for each block so that a tag found on an earlier
                        // block cannot let this one pass the check below.
                        rvs1_temp = false;
                        rvs2_temp = false;
                        rvs3_temp = false;
                        rvs4_temp = false;
                        // attRef_SYS is cleared for each block and its null check below acts as
                        // the SYSNAME flag. The POWER, LOCATION and IP references are not cleared,
                        // but their flags show they were set for this block whenever the check
                        // passes.
                        attRef_SYS = null;
                        foreach (ObjectId acObjIdAtt in acAttColl)
                        {
                            // Attributes are opened for write because SetNewComm changes the
                            // position, height and visibility of these same objects within this
                            // transaction.
                            DBObject acObjAtt = acTrans.GetObject(acObjIdAtt, OpenMode.ForWrite);
                            AttributeReference acAtt = acObjAtt as AttributeReference;
                            // Tags are matched by exact, case-sensitive comparison. Each tag has a
                            // fixed slot in _Ytemp (SYSNAME 0, POWER 1, LOCATION 2, IP 3), which
                            // matters only until the sort. If a tag occurs twice, the last one
                            // read wins.
                            if (acAtt.Tag.Equals("POWER"))
                            {
                                rvs1_temp = true;
                                _Ytemp[1] = acAtt.AlignmentPoint.Y;
                                attRef_POW = acAtt;
                            }
                            if (acAtt.Tag.Equals("LOCATION"))
                            {
                                rvs2_temp = true;
                                _Ytemp[2] = acAtt.AlignmentPoint.Y;
                                attRef_LOC = acAtt;
                            }
                            // The tag in the drawing is IP; IP-address in _ip is only the preview
                            // label.
                            if (acAtt.Tag.Equals("IP"))
                            {
                                rvs3_temp = true;
                                _Ytemp[3] = acAtt.AlignmentPoint.Y;
                                attRef_IP = acAtt;
                            }
                            if (acAtt.Tag.Equals("SYSNAME"))
                            {
                                _Ytemp[0] = acAtt.AlignmentPoint.Y;
                                attRef_SYS = acAtt;
                            }
                            // A RACK tag only sets a flag, and that flag keeps the block out of
                            // the change.
                            if (acAtt.Tag.Equals("RACK"))
                            {
                                rvs4_temp = true;
                            }
                        }

                        // The symbol is changed only if it has SYSNAME, POWER, LOCATION and IP tags
                        // and no RACK tag. Any other symbol is left as it was.
                        if (rvs1_temp && rvs2_temp && rvs3_temp && !rvs4_temp && attRef_SYS != null)
                        {
                            // Sorting turns the four tag-based Y values into ascending ranks, so
                            // _Ytemp[3] is the highest and _Ytemp[0] the lowest, whichever tags
                            // held them. Example: SYSNAME 10, POWER 20, LOCATION 5, IP 15 becomes
                            // 5, 10, 15, 20.
                            Array.Sort(_Ytemp);
                            // These are the same 24 cases as OrderOfComments, and the references
                            // are passed in slot order, so the attribute shown in TB_COMMn arrives
                            // as commREFn.
                            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_Location.IsChecked == true)
                            {
                                SetNewComm(attRef_SYS, attRef_POW, attRef_LOC, attRef_IP);
                            }
                            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_IP.IsChecked == true)
                            {
                                SetNewComm(attRef_SYS, attRef_POW, attRef_IP, attRef_LOC);
                            }
                            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_Power.IsChecked == true)
                            {
                                SetNewComm(attRef_SYS, attRef_LOC, attRef_POW, attRef_IP);
                            }
                            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_IP.IsChecked == true)
                            {
                                SetNewComm(attRef_SYS, attRef_LOC, attRef_IP, attRef_POW);
                            }
                            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Power.IsChecked == true)
                            {
                                SetNewComm(attRef_SYS, attRef_IP, attRef_POW, attRef_LOC);
                            }
                            if (RB_Comm0_Sysname.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Location.IsChecked == true)
                            {
                                SetNewComm(attRef_SYS, attRef_IP, attRef_LOC, attRef_POW);
                            }

                            // POWER in slot 0; the fourth argument is always the attribute that
                            // slots 1 and 2 leave out.
                            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_Location.IsChecked == true)
                            {
                                SetNewComm(attRef_POW, attRef_SYS, attRef_LOC, attRef_IP);
                            }
                            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_IP.IsChecked == true)
                            {
                                SetNewComm(attRef_POW, attRef_SYS, attRef_IP, attRef_LOC);
                            }
                            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
                            {
                                SetNewComm(attRef_POW, attRef_LOC, attRef_SYS, attRef_IP);
                            }
                            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_IP.IsChecked == true)
                            {
                                SetNewComm(attRef_POW, attRef_LOC, attRef_IP, attRef_SYS);
                            }
                            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
                            {
                                SetNewComm(attRef_POW, attRef_IP, attRef_SYS, attRef_LOC);
                            }
                            if (RB_Comm0_Power.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Location.IsChecked == true)
                            {
                                SetNewComm(attRef_POW, attRef_IP, attRef_LOC, attRef_SYS);
                            }

                            // LOCATION in slot 0.
                            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_Power.IsChecked == true)
                            {
                                SetNewComm(attRef_LOC, attRef_SYS, attRef_POW, attRef_IP);
                            }
                            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_IP.IsChecked == true)
                            {
                                SetNewComm(attRef_LOC, attRef_SYS, attRef_IP, attRef_POW);
                            }
                            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
                            {
                                SetNewComm(attRef_LOC, attRef_POW, attRef_SYS, attRef_IP);
                            }
                            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_IP.IsChecked == true)
                            {
                                SetNewComm(attRef_LOC, attRef_POW, attRef_IP, attRef_SYS);
                            }
                            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
                            {
                                SetNewComm(attRef_LOC, attRef_IP, attRef_SYS, attRef_POW);
                            }
                            if (RB_Comm0_Location.IsChecked == true && RB_Comm1_IP.IsChecked == true && RB_Comm2_Power.IsChecked == true)
                            {
                                SetNewComm(attRef_LOC, attRef_IP, attRef_POW, attRef_SYS);
                            }

                            // IP in slot 0.
                            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_Power.IsChecked == true)
                            {
                                SetNewComm(attRef_IP, attRef_SYS, attRef_POW, attRef_LOC);
                            }
                            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Sysname.IsChecked == true && RB_Comm2_Location.IsChecked == true)
                            {
                                SetNewComm(attRef_IP, attRef_SYS, attRef_LOC, attRef_POW);
                            }
                            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
                            {
                                SetNewComm(attRef_IP, attRef_POW, attRef_SYS, attRef_LOC);
                            }
                            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Power.IsChecked == true && RB_Comm2_Location.IsChecked == true)
                            {
                                SetNewComm(attRef_IP, attRef_POW, attRef_LOC, attRef_SYS);
                            }
                            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_Sysname.IsChecked == true)
                            {
                                SetNewComm(attRef_IP, attRef_LOC, attRef_SYS, attRef_POW);
                            }
                            if (RB_Comm0_IP.IsChecked == true && RB_Comm1_Location.IsChecked == true && RB_Comm2_Power.IsChecked == true)
                            {
                                SetNewComm(attRef_IP, attRef_LOC, attRef_POW, attRef_SYS);
                            }
                        }
                    }
                    // A single Commit after the loop writes the changes for all matching blocks
                    // together.
                    acTrans.Commit();
                }
                // The window is closed here, after the commit and while the document lock is still
                // held.
                this.Close();
            }
        }
        /// <summary>
        /// Stacks the four given attributes from the top down using the sorted _Ytemp values and
        /// _Xtemp, so the block keeps its existing set of row heights and only which attribute sits
        /// on which row changes. Continuing the example above with the order POWER, SYSNAME, IP,
        /// LOCATION: POWER moves to Y 20, SYSNAME to 15, IP to 10 and LOCATION to 5, all at the
        /// block's X and at Z 0.
        /// </summary>
        private void SetNewComm(AttributeReference commREF0, AttributeReference commREF1, AttributeReference commREF2, AttributeReference commREF3)
        {
            commREF0.AlignmentPoint = new Point3d(_Xtemp, _Ytemp[3], 0);
            // The slot-0 attribute gets the larger text height, 2.5 against 2 for the other three.
            commREF0.Height = 2.5;
            commREF1.AlignmentPoint = new Point3d(_Xtemp, _Ytemp[2], 0);
            commREF1.Height = 2;
            commREF2.AlignmentPoint = new Point3d(_Xtemp, _Ytemp[1], 0);
            commREF2.Height = 2;
            commREF3.AlignmentPoint = new Point3d(_Xtemp, _Ytemp[0], 0);
            commREF3.Height = 2;
            // Visibility is set in both directions, so an attribute made invisible by an earlier
            // run becomes visible again when its check box is left unticked.
            if (ChB_Comm0_Hidden.IsChecked == true)
            {
                commREF0.Invisible = true;
            }
            else commREF0.Invisible = false;
            if (ChB_Comm1_Hidden.IsChecked == true)
            {
                commREF1.Invisible = true;
            }
            else commREF1.Invisible = false;
            if (ChB_Comm2_Hidden.IsChecked == true)
            {
                commREF2.Invisible = true;
            }
            else commREF2.Invisible = false;
            if (ChB_Comm3_Hidden.IsChecked == true)
            {
                commREF3.Invisible = true;
            }
            else commREF3.Invisible = false;
        }
    }
}
