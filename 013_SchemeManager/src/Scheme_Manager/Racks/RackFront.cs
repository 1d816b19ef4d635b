/*
 * Builds one drawn view of a rack as a new block and inserts it into the active drawing. The
 * constructor runs inside a document lock and a single transaction. It picks an unused block name
 * and fills the definition with a border rectangle and caption, unit tick marks and constant unit
 * numbers. It then places a reference at the given point in model space and adds RACKNAME,
 * RACKVIEW, SIZE and DEPTH attributes through AttributeAdd, which are the tags FindRackVersions
 * reads back when a rack is edited. The public constructor draws the FRONT view, and the protected
 * one takes the view name for the caption and RACKVIEW.
 */
using DatabaseServices = ZwSoft.ZwCAD.DatabaseServices;
using Geometry = ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using EditorInput = ZwSoft.ZwCAD.EditorInput;
using System;
using Scheme_Manager.BELDAVIOLight.Additional;

namespace Scheme_Manager.Racks
{
    class RackFront
    {
        /// <summary>
        /// Fixes the view to FRONT and passes every other argument through unchanged.
        /// </summary>
        public RackFront(double NumberOfUnits, string NameOfRack, double UnitSize,double RackWidth, double DepthOfRack,bool inches, string tempInches, Geometry.Point3d locationPoint)
            : this("FRONT", NumberOfUnits, NameOfRack, UnitSize, RackWidth, DepthOfRack, inches, tempInches, locationPoint)
        {
        }

        /// <summary>
        /// The same block for another view ("REAR", "SIDE"), named in its caption and RACKVIEW.
        /// </summary>
        protected RackFront(string view, double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, double DepthOfRack, bool inches, string tempInches, Geometry.Point3d locationPoint)
        {
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // Height is the unit count times the unit size, so 12 units of 4.4 give 52.8.
                double RackHeight = NumberOfUnits * UnitSize;
                // Names start with a _1 suffix so that the loop below can read a number from the
                // last segment.
                string RackName = NameOfRack+"_1";
                ZwSoft.ZwCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                DatabaseServices.Database db = doc.Database;
                EditorInput.Editor ed = doc.Editor;
                DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction();
        
                using (acTrans)
                {                   
                    DatabaseServices.BlockTable bt;
                    bt = (DatabaseServices.BlockTable)acTrans.GetObject(db.BlockTableId,DatabaseServices.OpenMode.ForRead);
                    
                    string finalName = "";
                    // Repeats until the block table has no entry with the name, cleaning the name
                    // through NamesAndSymbols.RemoveSpecialCharacters on each pass; a taken "R_1"
                    // is split on '_' and its last part raised by one, giving "R_2", and so on.
                    do
                    {
                        RackName = NamesAndSymbols.RemoveSpecialCharacters(RackName);
                        if (bt.Has(RackName))
                        {
                            // Split
                            string[] split = RackName.Split('_');
                            // The text after the last underscore must be a whole number, or
                            // Convert.ToInt32 throws.
                            int j = Convert.ToInt32(split[split.Length - 1]);
                            j += 1;
                            RackName = split[0] + "_" + j;
                            finalName = RackName;
                        }
                        else finalName = RackName;
                    } while (bt.Has(RackName));
                    //Create block
                    DatabaseServices.BlockTableRecord block = new DatabaseServices.BlockTableRecord();
                    block.Name = finalName;
                    // The block table was opened for read, so it is upgraded to write before Add.
                    bt.UpgradeOpen();
                    Application.UpdateScreen();
                    DatabaseServices.ObjectId blkRecId = bt.Add(block);
                    acTrans.AddNewlyCreatedDBObject(block, true);
                    DatabaseServices.DBObjectCollection frontRack = new DatabaseServices.DBObjectCollection();
                    // Geometry is collected first and then appended to the new definition, with
                    // each entity also registered with the transaction.
                    FrontRack(view, RackHeight, RackWidth, frontRack); //Front of Rack
                    Lines_Square_Ins(frontRack, NumberOfUnits, RackWidth); //Surrounding Lines                  
                    Numbers(frontRack, NumberOfUnits, RackWidth); //Numbering and Attributes
                    foreach (DatabaseServices.Entity ent in frontRack)
                    {
                        block.AppendEntity(ent);
                        block.Explodable = true;
                        acTrans.AddNewlyCreatedDBObject(ent, true);
                    }
                    DatabaseServices.BlockTableRecord space = (DatabaseServices.BlockTableRecord)acTrans.GetObject(bt[DatabaseServices.BlockTableRecord.ModelSpace], DatabaseServices.OpenMode.ForWrite);
                    // The reference sits in model space before AttributeAdd runs, and AttributeAdd
                    // receives both the definition and this reference.
                    DatabaseServices.BlockReference blockReferenceToModelSpace = new DatabaseServices.BlockReference(locationPoint, blkRecId);
                    space.AppendEntity(blockReferenceToModelSpace);
                    blockReferenceToModelSpace.BlockUnit = DatabaseServices.UnitsValue.Millimeters;
                    acTrans.AddNewlyCreatedDBObject(blockReferenceToModelSpace, true);

                    DatabaseServices.AttributeDefinition attDef = new DatabaseServices.AttributeDefinition();
                    #region AttributeDefinitions 
                    var attRackName = new AttributeAdd(attDef, 3.5, "RACKNAME", NameOfRack, "RackName", new Geometry.Point3d(0, 3, 0), false, block, acTrans, blockReferenceToModelSpace);
                    DatabaseServices.AttributeDefinition attDef2 = new DatabaseServices.AttributeDefinition();
                    var rackView = new AttributeAdd(attDef2, 2, "RACKVIEW", view, "RackProperties", new Geometry.Point3d(0, -RackHeight - 2, 0), true, block, acTrans, blockReferenceToModelSpace);
                    DatabaseServices.AttributeDefinition attDef3 = new DatabaseServices.AttributeDefinition();
                    var sizeOfRack = new AttributeAdd(attDef3, 2, "SIZE", NumberOfUnits.ToString(), "RackProperties", new Geometry.Point3d(0, -RackHeight - 2, 0), true, block, acTrans, blockReferenceToModelSpace);
                    DatabaseServices.AttributeDefinition attDef4 = new DatabaseServices.AttributeDefinition();
                    // Inch depths get a trailing double quote, which NewRackProperties checks to
                    // tell inches from millimetres; millimetre depths are stored as typed.
                    if (inches)
                    {
                        var rackDepth = new AttributeAdd(attDef4, 2, "DEPTH", tempInches + "\"", "RackProperties", new Geometry.Point3d(0, -RackHeight - 2, 0), true, block, acTrans, blockReferenceToModelSpace);
                    }
                    else
                    {
                        var rackDepth = new AttributeAdd(attDef4, 2, "DEPTH", tempInches, "RackProperties", new Geometry.Point3d(0, -RackHeight - 2, 0), true, block, acTrans, blockReferenceToModelSpace);
                    }
                    #endregion
                   
                    acTrans.Commit();
                }               
            }          
        }
                
        //Method making Rack Front Shape
        private DatabaseServices.DBObjectCollection FrontRack(string view, double RackHeight,double RackWidth, DatabaseServices.DBObjectCollection ents)
        {//RackBorder perimeter lines construction
            // Adds the border as four separate lines, with the top edge on the insertion point's y
            // and the shape centred on x: width 48.3 and height 52.8 give corners from (-24.15,
            // -52.8) to (24.15, 0). The "<view> VIEW" caption goes just under the bottom edge.
            Geometry.Point3d[] pts;
            //Constructs point collection of rack block shape
            pts = new Geometry.Point3d[4] { new Geometry.Point3d(-RackWidth / 2, -RackHeight, 0), new Geometry.Point3d(RackWidth / 2, -RackHeight, 0), new Geometry.Point3d(RackWidth / 2, 0, 0), new Geometry.Point3d(-RackWidth / 2, 0, 0) };
            var n = pts.GetUpperBound(0);
            for (var i = 0; i <= n; i++)
            {
                var next = i == n ? 0 : i + 1; // last pt joins with first
                DatabaseServices.Line l;
                l = new DatabaseServices.Line(pts[i], pts[next]);
                l.LineWeight = DatabaseServices.LineWeight.LineWeight030;
                l.Layer = "RackBorder";
                ents.Add(l);
            }
            DatabaseServices.MText mt = new DatabaseServices.MText();
            mt.Location = new Geometry.Point3d(-5,-RackHeight-1,0);
            mt.TextHeight = 1.8;
            mt.Layer = "RackProperties";
            mt.Contents = view + " VIEW";
            ents.Add(mt);
            return ents;
        }
        /// <summary>
        /// Draws one short tick per unit boundary, counting from the unit count down to zero
        /// inclusive, so 12 units give 13 ticks; each runs 2 to the left of the left edge at y = -l
        /// * 4.4.
        /// </summary>
        private DatabaseServices.DBObjectCollection Lines_Square_Ins(DatabaseServices.DBObjectCollection ents, double NumberOfUnits, double RackWidth)
        {
            //Inserts lines in unit seperator with stepRange 4.4 inserted additional to RackBorder
            int l = (int)NumberOfUnits;
            while (l >= 0)
            {
                Geometry.Point3d[] pts2;
                pts2 = new Geometry.Point3d[2] { new Geometry.Point3d(-RackWidth / 2, -l * 4.4, 0), new Geometry.Point3d(-RackWidth / 2 - 2, -l * 4.4, 0) };
                DatabaseServices.Line line;
                line = new DatabaseServices.Line(pts2[0], pts2[1]);
                line.Layer = "RackLines";
                ents.Add(line);
                --l;
            }
            return ents;
        }
        /// <summary>
        /// Labels each unit slot with a constant attribute counting down from the top: for 12 units
        /// the top slot (i = 0) reads 12 and the bottom reads 1. Each number is right-aligned 2
        /// left of the border and 3.2 below its slot's upper boundary.
        /// </summary>
        private DatabaseServices.DBObjectCollection Numbers(DatabaseServices.DBObjectCollection ents, double NumberOfUnits, double RackWidth)
        {
            for (int i = 0; i < (int)NumberOfUnits; i++)
            {
                DatabaseServices.AttributeDefinition attText = new DatabaseServices.AttributeDefinition();
                attText.Tag = "Units";
                attText.Layer = "RackUnits";
                attText.TextString = (NumberOfUnits - i).ToString();
                attText.Height = 2;
                Geometry.Point3d myAlignmentPt = new Geometry.Point3d(-RackWidth / 2 - 2, -i * 4.4 - 3.2, 0);// Alignment point need to add to every text
                attText.HorizontalMode = DatabaseServices.TextHorizontalMode.TextRight;
                attText.AlignmentPoint = myAlignmentPt;
                // A constant attribute keeps its value in the block definition, so references do
                // not carry their own copy.
                attText.Constant = true;
                attText.Verifiable = true;
                ents.Add(attText);
            }
            return ents;
        }
    }
    
}
