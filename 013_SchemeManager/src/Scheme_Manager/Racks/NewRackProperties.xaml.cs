/*
 * Lets the user change the unit count, depth and width of an existing rack drawn in the active
 * ZwCAD drawing. The constructor finds every block reference whose RACKNAME attribute equals the
 * given name and fills the form from the first one. On confirm, the typed depth is checked,
 * converted to millimetres and scaled by a tenth. The old references are then erased, and each
 * found FRONT, REAR or SIDE view is redrawn at a shifted point through RackFront, RackRear or
 * RackSide. The rack's views are looked up again at confirm time, so the erase and redraw act on
 * what the drawing holds then, while key filters limit what the depth and quantity boxes accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using DocumentCollection = ZwSoft.ZwCAD.ApplicationServices.DocumentCollection;
using DocumentLock = ZwSoft.ZwCAD.ApplicationServices.DocumentLock;
using DatabaseServices = ZwSoft.ZwCAD.DatabaseServices;
using EditorInput = ZwSoft.ZwCAD.EditorInput;
using System.Windows.Controls.Primitives;
using System.Linq.Expressions;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace Scheme_Manager.Racks
{
    /// <summary>
    /// Interaction logic for NewRackProperties.xaml
    /// </summary>
    public partial class NewRackProperties : Window
    {
        /// <summary>
        /// Name given at construction; used both to look up the rack's views and as the name passed
        /// to the classes that redraw them.
        /// </summary>
        string _rackName = "";
        double _depth = 0;

        /// <summary>
        /// Picks the first signed decimal number out of a text, and Groups[0] is the whole match,
        /// so a depth label "23.6\"" yields "23.6" and "600" yields "600".
        /// </summary>
        Regex inchesOrMM = new Regex(@"-?\d+(?:\.\d+)?");
        /// <summary>
        /// Applied to each piece of typed depth text; it succeeds when that text holds a digit or a
        /// dot.
        /// </summary>
        Regex canBeEntered = new Regex("([0-9.])");
        /// <summary>
        /// Whole-box check on confirm, anchored at both ends: digits, then at most one further
        /// character, then optional digits, so "600" and "23.6" pass while an empty box or "abc"
        /// fails.
        /// </summary>
        Regex checkEntered = new Regex(@"^(\d+)(.){0,1}(\d+){0,1}$");
        public NewRackProperties(string rackName)
        {
            InitializeComponent();
            _rackName = rackName;
            List<Rack> rackVersions = FindRackVersions(_rackName);
            RackName_TextBox.Text = _rackName;
            // The list must not be empty, or ElementAt throws; that needs at least one reference
            // with this RACKNAME that also has a DEPTH attribute, and the form shows only the
            // first match.
            var matches = inchesOrMM.Match(rackVersions.ElementAt(0).Depth);
            string whole = matches.Groups[1].Value;
            string dot = matches.Groups[2].Value;
            string after = matches.Groups[3].Value;
            string metrica = matches.Groups[4].Value;
            Depth_TextBox.Text = matches.Groups[0].Value;
            Quantity_TextBox.Text = rackVersions.ElementAt(0).Size;
            // The unit button follows the stored label: a trailing inch mark, which RackFront
            // writes for inch depths, selects inches, and anything else selects millimetres.
            if (rackVersions.ElementAt(0).Depth.EndsWith("\"")) inches_RBTN.IsChecked =true;
            else MM_RBTN.IsChecked = true;
        }

        private void ChangeRack_BTN_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and the cast expects it to hold a definite value.
            bool inches = (bool)inches_RBTN.IsChecked;
            var matches = checkEntered.Match(Depth_TextBox.Text);

            // A failed check only shows a message, so nothing in the drawing is touched.
            if (!matches.Success)
            {
                MessageBox.Show("You entered invalid Depth.", "Information", MessageBoxButton.OK);
            }
            else
            {
                // Looked up again rather than kept from the constructor, so the object ids match
                // the drawing at the moment of the click.
                List<Rack> rackVersions = FindRackVersions(_rackName);
                matches = inchesOrMM.Match(Depth_TextBox.Text);
                double NumberOfUnits = Convert.ToDouble(Quantity_TextBox.Text);
                string depthText = matches.Groups[0].Value;//depth remained the same m or " but milimeters are changed
                string mm = inchesToMm(matches.Groups[0].Value);
                // Drawing units are a tenth of the millimetre value, on the same scale as the 4.4
                // unit height: 23.6 inches gives 599.44 mm and a depth of 59.944.
                double DepthOfRack = Convert.ToDouble(mm) / 10;
                // Old views are erased before redrawing, once the typed values have been
                // converted, so a value that can't be leaves the rack as it was.
                RemoveExistingRacks(rackVersions);
                double UnitSize = 4.4;
                double RackWidth = 0;
                if ((bool)_19I_RBTN.IsChecked == true)
                {
                    RackWidth = 48.3;
                }
                else
                {
                    RackWidth = 25.4;
                }

                foreach (Rack rr in rackVersions)
                {
                    double yPos = 0;
                    // Raises the insertion point by the change in height, so the bottom edge stays
                    // put, since a rack is drawn downward from its insertion point: old size 10,
                    // new 12 and Y 100 give 108.8, and the bottom stays at 56 (100 − 44 and 108.8
                    // − 52.8).
                    yPos = yPos = rr.InsertPoint.Y + (NumberOfUnits - Convert.ToDouble(rr.Size)) * UnitSize;
                    ZwSoft.ZwCAD.Geometry.Point3d translateFromPoint = new ZwSoft.ZwCAD.Geometry.Point3d(rr.InsertPoint.X, yPos, rr.InsertPoint.Z);
                    
                    // Each view is redrawn by constructing its class, which creates and inserts a
                    // new block; the screen is then updated and regenerated so the new geometry
                    // shows.
                    if (rr.View == "FRONT") {
                        RackFront rfrh = new RackFront(NumberOfUnits, _rackName, UnitSize, RackWidth, DepthOfRack, inches, depthText, translateFromPoint);                                      
                        Application.UpdateScreen();
                        Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
                        Application.DocumentManager.MdiActiveDocument.Editor.Regen();
                    }
                    if (rr.View == "REAR")
                    {
                        RackRear rfrb = new RackRear(NumberOfUnits, _rackName, UnitSize,RackWidth, DepthOfRack, inches, depthText, translateFromPoint);
                        Application.UpdateScreen();
                        Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
                        Application.DocumentManager.MdiActiveDocument.Editor.Regen();
                    }
                    if (rr.View == "SIDE")
                    {
                        string notStringDepth = rr.Depth;
                        if (rr.Depth.EndsWith("\""))
                        {
                            notStringDepth = rr.Depth.Remove(rr.Depth.Length - 1);
                        }
                        // The old label's own unit decides the conversion: an inch label is
                        // turned into millimetres, a millimetre label is kept.
                        if (rr.Depth.EndsWith("\""))
                        {
                            notStringDepth = (Convert.ToDouble(notStringDepth) * 25.4).ToString();                            
                        }                        
                        // Shifts the side view sideways by half the change in depth, rounded to
                        // one decimal: an old "600" (60 units), a new depth of 80 and X 0 give
                        // 10.0.
                        double xx = Math.Round(rr.InsertPoint.X + ((DepthOfRack - Convert.ToDouble(notStringDepth)/10) / 2), 1);
                        translateFromPoint = new ZwSoft.ZwCAD.Geometry.Point3d(xx, translateFromPoint.Y, translateFromPoint.Z);
                        RackSide rbrh = new RackSide(NumberOfUnits, _rackName, UnitSize, DepthOfRack, DepthOfRack, inches, depthText, translateFromPoint);
                        Application.UpdateScreen();
                        Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
                        Application.DocumentManager.MdiActiveDocument.Editor.Regen();
                    }
                }

                MessageBox.Show("Properties changed");
            }
        }

        /// <summary>
        /// Returns the depth text in millimetres. With inches selected it parses with the invariant
        /// culture and multiplies by 25.4, so "10" gives "254"; otherwise the text comes back
        /// unchanged.
        /// </summary>
        private string inchesToMm(string depth)
        {
            string myString = "";
            if ((bool)inches_RBTN.IsChecked)
            {
                myString = (Convert.ToDouble(depth, System.Globalization.CultureInfo.InvariantCulture) * 25.4).ToString();
            }
            else
            {
                myString = depth;
            }
            return myString;
        }
        /// <summary>
        /// Erases each block reference in the list inside one transaction on the locked active
        /// document; the commit is what keeps the erasures, as disposing an uncommitted transaction
        /// undoes them.
        /// </summary>
        private void RemoveExistingRacks(List<Rack> listOfRacks)
        {
            List<DatabaseServices.ObjectId> listOfIds = listOfRacks.Select(x => x.ObjId).ToList();
            DocumentCollection documents = Application.DocumentManager;
            DatabaseServices.Database acCurDb = documents.MdiActiveDocument.Database;
            using (DocumentLock docLock = documents.MdiActiveDocument.LockDocument())
            {
                // Start the transaction.
                using (DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read.
                    DatabaseServices.BlockTable acBlkTbl;
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                    DatabaseServices.OpenMode.ForRead)
                                    as DatabaseServices.BlockTable;

                    // Open the Block table record Model space for read.
                    DatabaseServices.BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans.GetObject(acBlkTbl[DatabaseServices.BlockTableRecord.ModelSpace],
                                                DatabaseServices.OpenMode.ForRead) as DatabaseServices.BlockTableRecord;

                    foreach (DatabaseServices.ObjectId id in listOfIds)
                    {
                        // The cast holds because FindRackVersions collects only block references;
                        // each one is opened for read and upgraded to write before Erase.
                        DatabaseServices.BlockReference blk = (DatabaseServices.BlockReference)acTrans.GetObject(id, DatabaseServices.OpenMode.ForRead);
                        blk.UpgradeOpen();
                        blk.Erase(true);
                    }
                    // Save the changes to the database.
                    acTrans.Commit();
                }
            }
        }
        /// <summary>
        /// Scans model space for block references whose RACKNAME attribute equals the given name
        /// and returns one Rack per match, with id and position from the reference and view, size
        /// and depth from its attributes.
        /// </summary>
        private List<Rack> FindRackVersions(string RackName)
        {
            List<Rack> myList = new List<Rack>();
            DocumentCollection documents = Application.DocumentManager;
            DatabaseServices.Database acCurDb = documents.MdiActiveDocument.Database;
            using (DocumentLock docLock = documents.MdiActiveDocument.LockDocument())
            {
                using (DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    DatabaseServices.BlockTable acBlkTbl;
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                    DatabaseServices.OpenMode.ForRead)
                                    as DatabaseServices.BlockTable;
                    DatabaseServices.BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans.GetObject(acBlkTbl[DatabaseServices.BlockTableRecord.ModelSpace],
                                                DatabaseServices.OpenMode.ForRead) as DatabaseServices.BlockTableRecord;
                    foreach (DatabaseServices.ObjectId id in acBlkTblRec)
                    {
                        // Filters by class name before opening, so only block references are read.
                        if (id.ObjectClass.Name != "AcDbBlockReference") continue;

                        DatabaseServices.BlockReference acBlkRef;
                        acBlkRef = (DatabaseServices.BlockReference)acTrans.GetObject(id, DatabaseServices.OpenMode.ForRead);
                        DatabaseServices.AttributeCollection acAttRefColl = acBlkRef.AttributeCollection;
                        Rack rackTemp = new Rack();
                        // The other tags are recorded only after RACKNAME has matched earlier in
                        // the same attribute collection, so any tag met before RACKNAME is
                        // ignored.
                        bool nameMatched = false;
                        foreach (DatabaseServices.ObjectId acObjId in acAttRefColl)
                        {
                            DatabaseServices.AttributeReference acAttRef = (DatabaseServices.AttributeReference)acTrans.GetObject(acObjId, DatabaseServices.OpenMode.ForWrite);
                            switch (acAttRef.Tag)
                            {
                                case "RACKNAME":
                                    {
                                        if (acAttRef.TextString.Equals(RackName))
                                        {
                                            rackTemp.Name = RackName;
                                            rackTemp.ObjId = acBlkRef.ObjectId;
                                            rackTemp.InsertPoint = acBlkRef.Position;
                                            nameMatched = true;
                                        }
                                        break;
                                    }
                                case "RACKVIEW":
                                    {
                                        if (nameMatched) rackTemp.View = acAttRef.TextString;
                                        break;
                                    }
                                case "SIZE":
                                    {
                                        if (nameMatched) rackTemp.Size = acAttRef.TextString;
                                        break;
                                    }
                                case "DEPTH":
                                    {
                                        if (nameMatched)
                                        {
                                            rackTemp.Depth = acAttRef.TextString;
                                            // The Rack is added only when DEPTH is met, so a
                                            // reference with a matching name but no DEPTH
                                            // attribute stays out of the list.
                                            myList.Add(rackTemp);
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        // Moves on to the next attribute of the same reference.
                                        continue;
                                    }
                            }
                        }
                    }
                    acTrans.Commit();
                }
            }
            return myList;
        }

        /// <summary>
        /// Cancels a keystroke whose text holds no digit or dot; marking the event handled keeps
        /// that text out of the box.
        /// </summary>
        private void Depth_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var matches = canBeEntered.Match(e.Text);
            if (!matches.Success)
                e.Handled = true;
        }

        private void Quantity_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The change button can be used only while the quantity box holds text.
            if (Quantity_TextBox.Text.Length == 0) ChangeRack_BTN.IsEnabled = false;
            else ChangeRack_BTN.IsEnabled = true;
        }

        private void Quantity_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // This local pattern hides the field of the same name: quantity keystrokes must
            // contain a digit, and a dot is refused, unlike in the depth box.
            Regex canBeEntered = new Regex("([0-9])");
            var matches = canBeEntered.Match(e.Text);
            if (!matches.Success)
                e.Handled = true;
        }
    }
}
