/*
 * Adds a right-aligned attribute definition to a block record and attaches a matching attribute
 * reference to an existing insert, inside the caller's transaction.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

using System.Windows;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.ApplicationServices;

namespace BELDAVIO.Visio
{
    public class AttributeAddFront
    {
        /// <summary>
        /// The reference is built from the configured definition using the insert's BlockTransform,
        /// so its text lands at the transformed position in the drawing. Both new objects are
        /// registered with tr.
        /// </summary>
        public AttributeAddFront(AttributeDefinition comm, double Height, string Tag, string textString, string Layer, Point3d position, bool Invisible, BlockTableRecord btr, Transaction tr, BlockReference insert)
        {
            comm.Tag = Tag;
            comm.Layer = Layer;
            Point3d pos = position;
            comm.HorizontalMode = TextHorizontalMode.TextRight;
            // With a right horizontal mode, the alignment point rather than Position fixes where
            // the text ends.
            comm.AlignmentPoint = pos;
            comm.TextString = textString;
            comm.Invisible = Invisible;
            comm.LockPositionInBlock = true;
            comm.Height = Height;
            btr.AppendEntity(comm);
            tr.AddNewlyCreatedDBObject(comm, true);
            AttributeReference atrn = new AttributeReference();
            atrn.SetAttributeFromBlock(comm, insert.BlockTransform);
            insert.AttributeCollection.AppendAttribute(atrn);
            tr.AddNewlyCreatedDBObject(atrn, true);
        }
    }
}
