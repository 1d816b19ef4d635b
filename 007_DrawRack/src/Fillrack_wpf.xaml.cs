/*
 * Lets the user pick a rack and its views from the active drawing before placing content. The
 * constructor scans every block reference in the drawing twice. The first scan collects RACKNAME
 * values for the list box. The second collects RACKNAME/RACKVIEW pairs that decide which view
 * boxes can be ticked. Selection, check-box and text events all route through SetButton, which
 * gates Add. Add closes the window with DialogResult true, after which the caller reads
 * getSelectedRack, getSelectedUnit and getChecked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.EditorInput;

using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;

using ZwSoft.ZwCAD.ApplicationServices;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace DrawRack
{
    /// <summary>
    /// Lógica de interacción para Fillrack_wpf.xaml
    /// </summary>
    public partial class FR : System.Windows.Window

    {
        /// <summary>
        /// Holds one RACKNAME value per block reference found, duplicates included; the constructor
        /// removes duplicates before binding.
        /// </summary>
        List<String> RackList = new List<string>();
        /// <summary>
        /// Holds only references carrying both RACKNAME and RACKVIEW, one entry per rack view
        /// placed in the drawing; Check_Allviews reads it.
        /// </summary>
        List<CheckRack> CheckRackList = new List<CheckRack>();
        public FR()
        {
            // Both scans run before InitializeComponent, so the lists are already filled when the
            // controls are created.
            getListOfRacks();
            getListOfRacksViews();
            InitializeComponent();
            // Side stays disabled until a selection finds a SIDE view, and Add stays disabled
            // until SetButton's conditions hold.
            SideOfRack.IsEnabled = false;
            Add.IsEnabled = false;
            // Example: references named R2, R1, R2 give R1, R2 after Distinct and Sort.
            List<string> selectedNodes = RackList.Distinct().ToList();
            selectedNodes.Sort();

            // When no rack names were found, the loop body never runs and the list box gets no
            // items source.
            for (int i = 0; i < selectedNodes.Count(); i++)
            {
                ListOfRacks_Listbox.ItemsSource = selectedNodes;
            }
        }


        /// <summary>
        /// Walks every block table record (model space, layouts and block definitions alike) and
        /// every entity inside each, reading attributes of block references only.
        /// </summary>
        private void getListOfRacks()
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            HostApplicationServices dbserv = HostApplicationServices.Current;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl;
                acBlkTbl = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
               
              
                foreach (ObjectId btrId in acBlkTbl)
                {
                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = trans.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId entId in acBlkTblRec)
                    {
                        DBObject obj = trans.GetObject(entId, OpenMode.ForRead);
                        if (obj is BlockReference)
                        {
                            // A ZwCAD exception while reading one reference's attributes is
                            // swallowed, so the scan carries on with the next entity.
                            try
                            {
                                BlockReference br = (BlockReference)obj;
                                ObjectId btrID = br.ObjectId;
                                AttributeCollection attCol = br.AttributeCollection;
                                foreach (ObjectId atrId in attCol)
                                {
                                    AttributeReference acAttRef = (AttributeReference)trans.GetObject(atrId, OpenMode.ForRead);
                                    

                                    // The tag match is exact and case-sensitive.
                                    if (acAttRef.Tag.Equals("RACKNAME"))
                                    {
                                        RackList.Add(acAttRef.TextString);


                                    }
                                }
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception e)
                            {
                            }
                        }
                    }
                }
                // Only reads were done here; Commit just ends the transaction.
                trans.Commit();
            }
        }


        /// <summary>
        /// Same walk as getListOfRacks, but it pairs each reference's name and view into one
        /// CheckRack.
        /// </summary>
        private void getListOfRacksViews()
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;
            HostApplicationServices dbserv = HostApplicationServices.Current;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl;
                acBlkTbl = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;


                foreach (ObjectId btrId in acBlkTbl)
                {
                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = trans.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId entId in acBlkTblRec)
                    {
                        DBObject obj = trans.GetObject(entId, OpenMode.ForRead);
                        if (obj is BlockReference)
                        {
                            // A fresh CheckRack is made per reference, so values never carry over
                            // from an earlier reference.
                            CheckRack Rk = new CheckRack();
                            try
                            {
                                BlockReference br = (BlockReference)obj;
                                ObjectId btrID = br.ObjectId;
                                AttributeCollection attCol = br.AttributeCollection;



                                foreach (ObjectId atrId in attCol)
                                {
                                    AttributeReference acAttRef = (AttributeReference)trans.GetObject(atrId, OpenMode.ForRead);


                                    if (acAttRef.Tag.Equals("RACKNAME"))
                                    {
                                        Rk.Check_RackName = acAttRef.TextString;
                                    }

                                    if (acAttRef.Tag.Equals("RACKVIEW"))
                                    {
                                        Rk.Check_RackView = acAttRef.TextString;
                                    }
                                }
                            }
                            catch (ZwSoft.ZwCAD.Runtime.Exception e)
                            {
                            }
                            // References missing either attribute are dropped; for example, a
                            // block with RACKNAME R1 but no RACKVIEW adds nothing.
                            if (Rk.Check_RackName != null && Rk.Check_RackView != null) { CheckRackList.Add(Rk); }
                        }
                    }
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// Throws if nothing is selected; Add is enabled only with a selection, so callers read
        /// this after DialogResult is true.
        /// </summary>
        public string getSelectedRack()
        {
           
            string returnValue = ListOfRacks_Listbox.SelectedItem.ToString();

            return returnValue;
        }   
        public int getSelectedUnit()
        {
           
             // The input filters leave only digits and Add needs non-empty text, yet a digit
             // string beyond the int range makes Convert.ToInt32 throw OverflowException.
             int returnValue = Convert.ToInt32(StartUnit.Text);
            return returnValue;
        }

        private void ListOfRacks_Listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            // Refreshes which views can be picked before SetButton re-evaluates Add, because
            // Check_Allviews unchecks every box and that can disable Add.
            Check_Allviews();
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
           
            SetButton();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {

            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true to the caller.
            this.DialogResult = true;
            Close();

        }

        /// <summary>
        /// Clears and disables all three boxes, then enables each box for which CheckRackList holds
        /// an entry with the selected name and the matching view text; for example, entries (R1,
        /// FRONT) and (R1, REAR) enable only Front and Rear when R1 is selected.
        /// </summary>
        private void Check_Allviews()
        {
            FrontOfRack.IsChecked = false;
            SideOfRack.IsChecked = false;
            RearOfRack.IsChecked = false;

            FrontOfRack.IsEnabled = false;
            SideOfRack.IsEnabled = false;
            RearOfRack.IsEnabled = false;



            foreach (CheckRack ch in CheckRackList)
            {
                if (ch.Check_RackName == ListOfRacks_Listbox.SelectedItem.ToString() && ch.Check_RackView == "FRONT")
                {
                    FrontOfRack.IsEnabled = true;
                }
                if (ch.Check_RackName == ListOfRacks_Listbox.SelectedItem.ToString() && ch.Check_RackView == "SIDE")
                {
                    SideOfRack.IsEnabled = true;
                }
                if (ch.Check_RackName == ListOfRacks_Listbox.SelectedItem.ToString() && ch.Check_RackView == "REAR")
                {
                    RearOfRack.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Letters follow Front, Side, Rear order; with Front and Side checked the result is F, S.
        /// </summary>
        public List<string> getChecked()
        {
            List<string> returnValue = new List<string>();

            if (FrontOfRack.IsChecked == true) returnValue.Add("F");
            if (SideOfRack.IsChecked == true) returnValue.Add("S");
           if (RearOfRack.IsChecked == true)  returnValue.Add("R");


            return returnValue;
        }

        /// <summary>
        /// Front and Rear exclude each other; Side can be combined with either.
        /// </summary>
        private void FrontOfRack_Click(object sender, RoutedEventArgs e)
        {
            if (RearOfRack.IsChecked == true)
            {
                RearOfRack.IsChecked = false;
            }
            SetButton();
        }

        private void SetButton()
        {
            // Side alone never enables Add, because Front or Rear must be checked. The
            // non-short-circuit | evaluates both sides but gives the same result as ||.
            Add.IsEnabled =         StartUnit.Text != "" && (FrontOfRack.IsChecked == true | RearOfRack.IsChecked == true)  && ListOfRacks_Listbox.SelectedItems.Count > 0 ;

        }

        private void RearOfRack_Click(object sender, RoutedEventArgs e)
        {
           if(FrontOfRack.IsChecked == true)
            {
                FrontOfRack.IsChecked= false;
            }
            SetButton();
        }

        private void StartUnit_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetButton();
        }
        private void StartUnit_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is rejected at key level, alongside the digit-only filter in PreviewTextInput.
            if ((e.Key == Key.Space))
            {
                e.Handled = true;
            }
        }

        private void StartUnit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of each text composition is tested; control characters pass
            // so that editing input still works.
            if (!char.IsControl(e.Text, 0) && !char.IsDigit(e.Text, 0))
            {
                e.Handled = true;
            }
        }
    }


}
