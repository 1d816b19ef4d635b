using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace DrawRack
{
    /// <summary>
    /// Draws one view (FRONT, SIDE or REAR) of a device, patch or termination panel into the rack
    /// view of that name: its outline, width (depth in the SIDE view) by height, centred on the
    /// rack with its bottom in rack unit (unit + currentUnit), units counted from 1 at the rack's
    /// bottom, so the devices FillRack draws one after the other stack upwards from the start
    /// unit. The block carries the name under SYSNAME, PATCHNAME or TERMNAME, then RACK, MODEL,
    /// IP, USER, POWER, LOCATION and the options; every block with that name gets the LOCATION
    /// "&lt;rack&gt;, Unit N, &lt;view&gt;" (a SIDE view names its paired view). The constructor
    /// does the work.
    /// </summary>
    public class BlockItself
    {
        /// <summary>One rack unit, 44 mm drawn at 1:10, as the rack views are drawn.</summary>
        const double UnitHeight = 4.4;

        public BlockItself(double height, double width, double depth, string model, string sysname, string ip, string power, string view, string rackName, string location, double currentUnit, int unit, string otherView, string typeOfDevice, bool inchesPanels, List<string> options, List<string> hard_option)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            using (doc.LockDocument())
            {
                Rack rack = FindRacks(doc.Database).FirstOrDefault(x => x.RackName == rackName && x.View == view);
                if (rack == null)
                {
                    doc.Editor.WriteMessage("\nRack " + rackName + " has no " + view + " view.");
                    return;
                }
                double firstUnit = unit + currentUnit;
                location = rackName + ", Unit " + firstUnit + ", " + (view == "SIDE" ? otherView : view);
                string nameTag = typeOfDevice == "Patch" ? "PATCHNAME" : typeOfDevice == "Term" ? "TERMNAME" : "SYSNAME";
                double drawnWidth = view == "SIDE" ? depth : width;

                var properties = new List<(string, string)> { ("RACK", rackName), ("MODEL", model), ("IP", ip), ("USER", "Yes"), ("POWER", power), ("LOCATION", location) };
                properties.AddRange(hard_option.Select((text, i) => ("HARD OPTION " + (i + 1), text)));
                properties.AddRange(options.Select((text, i) => ("OPTION " + (i + 1), text)));

                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    BlockReference rackView = (BlockReference)tr.GetObject(rack.Obj, OpenMode.ForRead);
                    Point3d position = new Point3d(rackView.Position.X - drawnWidth / 2, rackView.Position.Y - (rack.Size - firstUnit + 1) * UnitHeight + height, 0);
                    DrawFree.DrawFree.DrawDevice(tr, doc.Database, drawnWidth, height, model, nameTag, sysname, properties, position);
                    tr.Commit();
                }
                ChangeLocationOfBlock(doc.Database, nameTag, sysname, location);
            }
        }

        /// <summary>
        /// The form 001's schematic import calls for an item of the coordinates export: the item
        /// gives the model, name, IP, power and location; side ("Front", "Rear") names the view,
        /// unit the item's first unit and typeOfDevice its export type ("Device", "Patch Panel",
        /// "Termination Panel").
        /// </summary>
        public BlockItself(double height, double width, double depth, GalririoItemCoordinates item, string row, double unit, string side, string typeOfDevice, List<string> options, List<string> hard_option)
            : this(height, width, depth, (item.Manufacturer + " " + item.Model).Trim(), item.Sysname, item.IP, item.Power, side.ToUpper(), row, item.Location, unit, 0, "SIDE",
                  typeOfDevice == "Patch Panel" ? "Patch" : typeOfDevice == "Termination Panel" ? "Term" : typeOfDevice, false, options, hard_option)
        {
        }

        /// <summary>The rack views in model space: blocks with a RACKNAME, their RACKVIEW and SIZE in units.</summary>
        static List<Rack> FindRacks(Database db)
        {
            List<Rack> racks = new List<Rack>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                {
                    if (id.ObjectClass.Name != "AcDbBlockReference")
                        continue;
                    Rack rack = new Rack { Obj = id };
                    foreach (ObjectId attId in ((BlockReference)tr.GetObject(id, OpenMode.ForRead)).AttributeCollection)
                    {
                        AttributeReference attRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                        if (attRef.Tag == "RACKNAME") rack.RackName = attRef.TextString;
                        if (attRef.Tag == "RACKVIEW") rack.View = attRef.TextString;
                        if (attRef.Tag == "SIZE" && int.TryParse(attRef.TextString, out int size)) rack.Size = size;
                    }
                    if (rack.RackName != null)
                        racks.Add(rack);
                }
                tr.Commit();
            }
            return racks;
        }

        /// <summary>Sets LOCATION on every block in model space whose nameTag attribute holds name.</summary>
        static void ChangeLocationOfBlock(Database db, string nameTag, string name, string location)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                {
                    if (id.ObjectClass.Name != "AcDbBlockReference")
                        continue;
                    List<AttributeReference> attributes = ((BlockReference)tr.GetObject(id, OpenMode.ForRead)).AttributeCollection.Cast<ObjectId>()
                        .Select(attId => (AttributeReference)tr.GetObject(attId, OpenMode.ForWrite)).ToList();
                    if (attributes.Any(a => a.Tag == nameTag && a.TextString == name))
                        foreach (AttributeReference attRef in attributes.Where(a => a.Tag == "LOCATION"))
                            attRef.TextString = location;
                }
                tr.Commit();
            }
        }
    }
}
