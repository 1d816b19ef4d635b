using System;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace Scheme_Manager
{
    /// <summary>
    /// Reading helpers for the blocks of the schematic: attribute values, the kind of block and a
    /// patch row's connector number.
    /// </summary>
    public static class StaticGeometry
    {
        /// <summary>
        /// The text of the block's first attribute with exactly this tag; "" when it has none.
        /// </summary>
        public static string GetAttributeReferenceValue(BlockReference br, string tag)
        {
            string value = "";
            using (Transaction tr = br.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in br.AttributeCollection)
                {
                    AttributeReference ar = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;
                    if (ar.Tag == tag)
                    {
                        value = ar.TextString;
                        break;
                    }
                }
                tr.Commit();
            }
            return value;
        }

        /// <summary>
        /// "Device", "PP" (patch panel), "TP" (termination panel) or "Rack", from the first name
        /// attribute of the block; "" for any other block.
        /// </summary>
        public static string CheckTypeOfBlockReference(BlockReference br)
        {
            string value = "";
            using (Transaction tr = br.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in br.AttributeCollection)
                {
                    AttributeReference ar = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;
                    if (ar.Tag == "SYSNAME") value = "Device";
                    else if (ar.Tag == "PATCHNAME") value = "PP";
                    else if (ar.Tag == "TERMNAME") value = "TP";
                    else if (ar.Tag == "RACKNAME") value = "Rack";
                    if (value != "") break;
                }
                tr.Commit();
            }
            return value;
        }

        /// <summary>
        /// The number a panel row shows on its "PatchNumber" (or "TermNumber") text, so that rows of
        /// one panel tell apart; "" when the block has no such text.
        /// </summary>
        public static string GetConnectorNumber(ObjectId blockId)
        {
            string value = "";
            using (Transaction tr = blockId.Database.TransactionManager.StartTransaction())
            {
                BlockReference br = (BlockReference)tr.GetObject(blockId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                foreach (ObjectId id in btr)
                {
                    if (tr.GetObject(id, OpenMode.ForRead) is MText mt && (mt.Layer == "PatchNumber" || mt.Layer == "TermNumber"))
                    {
                        value = mt.Text;
                        break;
                    }
                }
                tr.Commit();
            }
            return value;
        }

        /// <summary>
        /// Whether the point lies within the extents in plan (X and Y, edges included).
        /// </summary>
        public static bool IsPointInsideExtends3d(Point3d point, Extents3d ext)
        {
            return point.X >= ext.MinPoint.X && point.X <= ext.MaxPoint.X && point.Y >= ext.MinPoint.Y && point.Y <= ext.MaxPoint.Y;
        }
    }
}
