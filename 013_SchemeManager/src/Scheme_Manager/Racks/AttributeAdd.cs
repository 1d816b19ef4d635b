/*
 * Adds a centred attribute definition, locked in place, to a block table record. It then attaches
 * a matching attribute reference to the given block reference, all inside the caller's
 * transaction.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace Scheme_Manager.Racks
{
    public class AttributeAdd
    {
        public AttributeAdd(AttributeDefinition comm, double Height, string Tag, string textString, string Layer,
                            Point3d position, bool Invisible, BlockTableRecord btr, Transaction tr, BlockReference insert)
        {
            comm.Tag = Tag;
            comm.Layer = Layer;
            Point3d acPt3dPos = position;
            comm.HorizontalMode = TextHorizontalMode.TextCenter;
            // With TextCenter alignment, the text is placed by AlignmentPoint rather than by
            // Position.
            comm.AlignmentPoint = acPt3dPos;
            comm.TextString = textString;
            comm.Invisible = Invisible;
            comm.LockPositionInBlock = true;
            comm.Height = Height;

            // The definition is appended and registered with the transaction first, so the
            // reference below copies an attribute already in the database.
            btr.AppendEntity(comm);
            tr.AddNewlyCreatedDBObject(comm, true);

            AttributeReference attRef = new AttributeReference();
            // BlockTransform maps the definition's block-space position onto where the insert is
            // placed.
            attRef.SetAttributeFromBlock(comm, insert.BlockTransform);
            insert.AttributeCollection.AppendAttribute(attRef);

            tr.AddNewlyCreatedDBObject(attRef, true);
        }
    }
}
