/*
 * Three classes do all their work in their constructors. Each sets up a caller-supplied attribute
 * definition, adds it to a block definition inside the caller's transaction, then creates a
 * matching attribute reference on a block insert. They differ in anchoring: centred and
 * right-aligned text is placed through the alignment point, while the third class uses the plain
 * insertion position. The constructed objects keep no state, so they are useful only for these
 * side effects.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace CreatePanel
{
    public class AttributeAdd
    {
        public AttributeAdd(AttributeDefinition comm, double Height, string Tag, string textString, string Layer, Point3d position, bool Invisible, BlockTableRecord btr, Transaction tr, BlockReference insert)
        {
            // Input Text
            comm.Tag = Tag;
            comm.Layer = Layer;
            Point3d textPosition = position;
            // With a non-left horizontal mode, the alignment point anchors the text rather than
            // Position, so the text centres on the given point.
            comm.HorizontalMode = TextHorizontalMode.TextCenter;
            comm.AlignmentPoint = textPosition;
            comm.TextString = textString;
            comm.Invisible = Invisible;
            comm.LockPositionInBlock = true;
            comm.Height = Height;
            // The definition is appended to the block record before the transaction registers it,
            // and the record must already be open for writing.
            btr.AppendEntity(comm);
            tr.AddNewlyCreatedDBObject(comm, true);

            // Attribute
            AttributeReference attr = new AttributeReference();
            // Copies the definition's text and properties into the reference and transforms them
            // by the insert's block transform. This places the text where the definition sits
            // inside the inserted block.
            attr.SetAttributeFromBlock(comm, insert.BlockTransform);
            insert.AttributeCollection.AppendAttribute(attr);
            tr.AddNewlyCreatedDBObject(attr, true);
        }
    }

    public class AttributeAddFront
    {
        public AttributeAddFront(AttributeDefinition comm, double Height, string Tag, string textString, string Layer, Point3d position, bool Invisible, BlockTableRecord btr, Transaction tr, BlockReference insert)
        {
            // Input Text

            comm.Tag = Tag;
            comm.Layer = Layer;
            Point3d textPosition = position;
            // Right alignment makes the given point the right end of the text.
            comm.HorizontalMode = TextHorizontalMode.TextRight;
            comm.AlignmentPoint = textPosition;
            comm.TextString = textString;
            comm.Invisible = Invisible;
            comm.LockPositionInBlock = true;
            comm.Height = Height;
            btr.AppendEntity(comm);
            tr.AddNewlyCreatedDBObject(comm, true);

            // Attribute
            AttributeReference attr = new AttributeReference();
            attr.SetAttributeFromBlock(comm, insert.BlockTransform);
            insert.AttributeCollection.AppendAttribute(attr);
            tr.AddNewlyCreatedDBObject(attr, true);
        }
    }
    
    public class AttributeAddRear
    {
        public AttributeAddRear(AttributeDefinition comm, double Height, string Tag, string textString, string Layer, Point3d position, bool Invisible, BlockTableRecord btr, Transaction tr, BlockReference insert)
        {
            // Input Text

            comm.Tag = Tag;
            comm.Height = Height;
            comm.Layer = Layer;
            // The horizontal mode is left at its default here, so Position alone places the start
            // of the text.
            comm.Position = position;
            comm.TextString = textString;
            comm.Invisible = Invisible;
            comm.LockPositionInBlock = true;
            comm.Height = Height;
            btr.AppendEntity(comm);
            tr.AddNewlyCreatedDBObject(comm, true);

            // Attribute
            AttributeReference attr = new AttributeReference();
            attr.SetAttributeFromBlock(comm, insert.BlockTransform);
            insert.AttributeCollection.AppendAttribute(attr);
            tr.AddNewlyCreatedDBObject(attr, true);
        }
    }
}
