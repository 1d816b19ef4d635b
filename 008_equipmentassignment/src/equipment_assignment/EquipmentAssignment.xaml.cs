/*
 * Window code-behind for assigning equipment rows to drawing entities. On construction it makes
 * sure the configured folder and XML file exist, then binds the grid to a view model read from
 * that file and lists "No Filter" plus the distinct families. Changing the family or the search
 * text reruns UpdateWithFilter with both values. Assign closes the window, prompts for entities,
 * and stores the selected rows as XData on each picked entity other than MText and hatches. Add
 * and Remove edit the file and then reload the rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data;
using System.Data.OleDb;
using System.ComponentModel;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using System.Data.SqlClient;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.IO;
using equipment_assignment.GUI;

namespace equipment_assignment
{
    public partial class EquipmentAssignment : Window
    {
        EquipmentAssignmentViewModel EAVM;
        private string _assignmentsFolder = equipment_assignment.Properties.Settings.Default.AssignmentFolder;
        private string _assignmentsFile = equipment_assignment.Properties.Settings.Default.AssignmentFile;
        Document AcDoc;
        public EquipmentAssignment()
        {
            // The named controls exist only after this call, so it has to come before the code
            // that uses them.
            InitializeComponent();

            // The folder has to exist before a file can be created in it.
            if (!System.IO.Directory.Exists(_assignmentsFolder))
            {
                System.IO.Directory.CreateDirectory(_assignmentsFolder);
            }

            if (!System.IO.File.Exists(_assignmentsFile))
            {
                // The template name and the configured folder path are passed here.
                XML.CreateXML("Assignments.xml", _assignmentsFolder);
            }

            EAVM = new EquipmentAssignmentViewModel();
            EquipmentDataGrid.DataContext = EAVM;
            List<string> distinctFamily = EAVM.EquipAssigns.Select(x => x.Family).Distinct().ToList();
            // The first entry is the sentinel that UpdateWithFilter compares by exact text to mean
            // no family filter.
            distinctFamily.Insert(0, "No Filter");

            FamilyComboBox.ItemsSource = distinctFamily;
            FamilyComboBox.SelectedIndex = 0;
        }

        private void AssignBTN_Click(object sender, RoutedEventArgs e)
        {
            Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Nothing happens when no drawing is active, and the window stays open.
            if (acDoc == null)
                return;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            // The window closes before the drawing prompt; the selected rows are still collected
            // afterwards.
            Close();

            var selected = EquipmentDataGrid.SelectedItems;
            List<EquipmentAssignmentClass> equipAssigns = new List<EquipmentAssignmentClass>();
            foreach(EquipmentAssignmentClass item in selected)
            {
                equipAssigns.Add(item);
            }
            var havingText = false;
            // A lock is required because the drawing is changed from a window event rather than
            // from inside a command.
            using (acDoc.LockDocument())
            {
                using (var tr = acDoc.TransactionManager.StartTransaction())
                {
                    var blockTable = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var modelSpaceRecord = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    var opts = new PromptSelectionOptions();
                    opts.MessageForAdding = "Choose entities";
                    // A cancelled or failed pick leaves every entity unchanged, and the empty
                    // transaction still commits.
                    var result = acDoc.Editor.GetSelection(opts);
                    if (result.Status==PromptStatus.OK)
                    {
                        SelectionSet set = result.Value;
                        foreach (SelectedObject sO in set)
                        {
                            // MText and hatches are detected by DXF class name and only raise the
                            // warning. Every other entity receives the full list of selected rows,
                            // three strings per row.
                            if(sO.ObjectId.ObjectClass.Name == "AcDbMText" || sO.ObjectId.ObjectClass.Name == "AcDbHatch")
                            {
                                havingText = true;
                            }
                            else
                            {
                                XData xData = new XData();
                                // The XData writer runs its own transaction nested inside this
                                // one; the outer commit below makes it final.
                                xData.SetXData("GALRIRIOEquipmentAssignment", equipAssigns, sO.ObjectId);
                            }
                        }
                    }
                    tr.Commit();
                }

            }

            // The warning appears once, after the drawing is unlocked.
            if (havingText)
            {
                System.Windows.MessageBox.Show("You selected MText and Hatches. They will not have assignments");
            }
        }

        private void FamilyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Either control's change reapplies both the family filter and the text filter.
            EAVM.UpdateWithFilter(FamilyComboBox.SelectedItem as string, DescriptionSearchTextBox.Text);
        }

        private void DescriptionSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            EAVM.UpdateWithFilter(FamilyComboBox.SelectedItem as string, DescriptionSearchTextBox.Text);
        }

        private void AddBTN_Click(object sender, RoutedEventArgs e)
        {
            xmlEntityCreator frm = new xmlEntityCreator();
            frm.ShowDialog();

            // A false result returns without reloading; true or no result reloads the rows but
            // keeps the current family choices.
            if (frm.DialogResult==false)
            {
                return;
            }
            else
            {
                EAVM.ViewModelUpdate();
            }
        }

        private void RemoveBTN_Click(object sender, RoutedEventArgs e)
        {
            var selected = EquipmentDataGrid.SelectedItems;
            List<EquipmentAssignmentClass> equipAssigns = new List<EquipmentAssignmentClass>();
            foreach (EquipmentAssignmentClass item in selected)
            {
                // Rows are removed from the file one by one, and the view model is reloaded once
                // afterwards.
                XML.RemoveFromXML(_assignmentsFile, item);
            }
            EAVM.ViewModelUpdate();
            List<string> distinctFamily = EAVM.EquipAssigns.Select(x => x.Family).Distinct().ToList();
            distinctFamily.Insert(0, "No Filter");

            FamilyComboBox.ItemsSource = distinctFamily;
            // The family list is rebuilt from the reloaded rows, and the selection returns to "No
            // Filter".
            FamilyComboBox.SelectedIndex = 0;
        }
    }
}
