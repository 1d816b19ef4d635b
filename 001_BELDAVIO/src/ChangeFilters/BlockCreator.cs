using System;
using System.Collections.Generic;
using System.Linq;
using BELDAVIO.Additional;
using DrawFree;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace ChangeFilters
{
    /// <summary>
    /// Redraws a device for Change filters: a new definition from the catalogue's connector lists
    /// (all of them for "Full", else those on the chosen signal layers), drawn as the Devices tab
    /// draws it, replaces the block that carries the device's SYSNAME (not a rack view, which
    /// carries RACK), at its place and with its attributes. The new reference is the drawing's last entity.
    /// </summary>
    public class BlockCreator
    {
        /// <summary>Half the block width; the frame spans -16 to +16.</summary>
        private const double Length = 16;

        /// <param name="hsPart">The catalogue's Manuf of the device; dev.BlockName is hsPart, Mod and "_1".</param>
        public void CreateBlock(List<string> typeOfSignal, Device dev, string filterType, string hsPart)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;

            List<string> filters = filterType == "Full" ? new List<string>() : typeOfSignal;
            List<Connector> listIns = BlockCalculations.GetConnectors(dev.INs, filters);
            List<Connector> listOuts = BlockCalculations.GetConnectors(dev.OUTs, filters);
            double height = BlockCalculations.BlockHeight(listIns, listOuts);
            string mod = dev.BlockName.Substring(hsPart.Length, dev.BlockName.Length - hsPart.Length - "_1".Length);

            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                    BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(table[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    BlockReference old = modelSpace.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>()
                        .FirstOrDefault(br => br.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)tr.GetObject(id, OpenMode.ForRead))
                            .Any(att => att.Tag == "SYSNAME" && att.TextString == dev.Sysname)
                            && !br.AttributeCollection.Cast<ObjectId>().Any(id => ((AttributeReference)tr.GetObject(id, OpenMode.ForRead)).Tag == "RACK"));
                    if (old == null) return;
                    Point3d position = old.Position;
                    old.UpgradeOpen();
                    old.Erase();

                    BlockTableRecord btr = new BlockTableRecord();
                    btr.Name = NamesAndSymbols.RemoveSpecialCharacters(NamesAndSymbols.GetBlockNameForInserting(table, dev.BlockName));
                    ObjectId btrId = table.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);

                    DBObjectCollection ents = new DBObjectCollection();
                    LinesAndText.BordersSquare(ents, Length, height);
                    Connectors(ents, listIns, "IN");
                    Connectors(ents, listOuts, "OUT");
                    LinesAndText.ModManufAttribute(ents, db, mod, hsPart);
                    foreach (Entity ent in ents)
                    {
                        btr.AppendEntity(ent);
                        tr.AddNewlyCreatedDBObject(ent, true);
                    }

                    BlockReference insert = new BlockReference(position, btrId);
                    modelSpace.AppendEntity(insert);
                    insert.BlockUnit = UnitsValue.Centimeters;
                    tr.AddNewlyCreatedDBObject(insert, true);

                    new AttributeAdd(new AttributeDefinition(), 2.5, "SYSNAME", dev.Sysname, "Device_Sysname", new Point3d(0, 3, 0), false, btr, tr, insert);
                    new AttributeAdd(new AttributeDefinition(), 2, "LOCATION", dev.Location, "Comment", new Point3d(0, -height - 1, 0), false, btr, tr, insert);
                    new AttributeAdd(new AttributeDefinition(), 2, "IP", dev.IP, "Comment", new Point3d(0, -height - 4, 0), false, btr, tr, insert);
                    new AttributeAdd(new AttributeDefinition(), 2, "MODEL", dev.Manufacturer + " " + dev.Model, "Comment", new Point3d(0, -height - 11, 0), true, btr, tr, insert);
                    for (int i = 0; i < dev.HardOptionsList.Count; i++)
                        new AttributeAdd(new AttributeDefinition(), 2, "HARD OPTION " + (i + 1), dev.HardOptionsList[i], "Comment", new Point3d(0, -height - 11, 0), true, btr, tr, insert);
                    for (int i = 0; i < dev.SoftOptionsList.Count; i++)
                        new AttributeAdd(new AttributeDefinition(), 2, "OPTION " + (i + 1), dev.SoftOptionsList[i], "Comment", new Point3d(0, -height - 11, 0), true, btr, tr, insert);
                    new AttributeAdd(new AttributeDefinition(), 2, "POWER", dev.PowerString, "Comment", new Point3d(0, -height + 2.5, 0), false, btr, tr, insert);
                    new AttributeAdd(new AttributeDefinition(), 2, "USER", dev.User, "Comment", new Point3d(0, -height - 2, 0), true, btr, tr, insert);

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// One row a connector, 4 apart from y = -6: its type outside the frame on its signal
        /// layer, its description inside on the layer's _Note (numbered when the connector comes
        /// several times) and its stub on the layer's _Conn.
        /// </summary>
        private static void Connectors(DBObjectCollection ents, List<Connector> connectors, string side)
        {
            double x = side == "IN" ? -Length : Length;
            double inward = side == "IN" ? 1 : -1;
            int i = 0;
            foreach (Connector c in connectors)
            {
                int quantity = Convert.ToInt32(c.Quantity);
                for (int j = 0; j < quantity; j++)
                {
                    Text(ents, c.Layer, 1.6, new Point3d(x - inward, -6 - i * 4 + 0.5, 0), c.ConnectorInfo, c.ConnectorInfo, side == "IN");
                    string description = quantity > 1 ? c.Description + (j + 1) : c.Description;
                    Text(ents, c.Layer + "_Note", 1.8, new Point3d(x + inward, -6 - i * 4 - 0.6, 0), c.Description, description, side == "OUT");
                    LinesAndText.ConnectorsLines(ents, i, side, c.Layer, Length);
                    i++;
                }
            }
        }

        /// <summary>A constant text of the definition, ending at position when rightAligned.</summary>
        private static void Text(DBObjectCollection ents, string layer, double height, Point3d position, string tag, string textString, bool rightAligned)
        {
            AttributeDefinition att = new AttributeDefinition();
            att.Tag = tag;
            att.Layer = layer;
            att.TextString = textString;
            att.Height = height;
            if (rightAligned)
            {
                att.HorizontalMode = TextHorizontalMode.TextRight;
                att.AlignmentPoint = position;
            }
            else
            {
                att.Position = position;
            }
            att.Constant = true;
            att.Verifiable = true;
            ents.Add(att);
        }
    }
}
