using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;

namespace BELDAVIO
{
    public class AttributeAdd
    {
        /// <summary>
        /// Adds comm to btr and gives only this insert a matching attribute reference; other
        /// references of btr are left unchanged. comm must be new and not yet in a database.
        /// </summary>
        public AttributeAdd(AttributeDefinition comm, double Height, string Tag, string textString,string Layer, Point3d position, bool Invisible,  BlockTableRecord btr, Transaction tr, BlockReference insert)
        {
            comm.Tag = Tag;
            comm.Layer = Layer;
            comm.HorizontalMode = TextHorizontalMode.TextCenter;
            // With centred horizontal alignment the text is placed by AlignmentPoint, not
            // Position.
            comm.AlignmentPoint = position;
            comm.TextString = textString;
            comm.Invisible = Invisible;
            comm.LockPositionInBlock = true;
            comm.Height = Height;
            // The definition joins the block first, so the reference below copies it, mapped
            // through the insert's transform.
            btr.AppendEntity(comm);
            tr.AddNewlyCreatedDBObject(comm, true);

            // Create our new attribute reference
            AttributeReference acAttRef = new AttributeReference();

            // Set the properties of the attribute reference using the
            // attribute definition
            acAttRef.SetAttributeFromBlock(comm, insert.BlockTransform);

            // Add the attribute reference to the block reference
            insert.AttributeCollection.AppendAttribute(acAttRef);

            // And add it to the transaction
            tr.AddNewlyCreatedDBObject(acAttRef, true);
        }

    }
}
