/*
 * Sets up the given attribute definition, adds it to the block record through the transaction,
 * then creates a matching attribute reference on the given block reference.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace FillRack
{
    public class Attribute_Add
    {
        public Attribute_Add(AttributeDefinition comm, double Height, string Tag, 
            string textString, string Layer, Point3d position,
            bool Invisible, BlockTableRecord btr, Transaction tr, BlockReference insert)
        {
            comm.Tag = Tag;
            comm.Layer = Layer;
            Point3d point = position;
            comm.HorizontalMode = TextHorizontalMode.TextCenter;
            // With centered text, AutoCAD places the text by its alignment point, so the position
            // goes here.
            comm.AlignmentPoint = point;
            try
            {
                // An AutoCAD error here is swallowed, and the attribute is still added with its
                // previous text.
                comm.TextString = textString;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
            comm.Invisible = Invisible;
            comm.LockPositionInBlock = true;
            comm.Height = Height;
            btr.AppendEntity(comm);
            tr.AddNewlyCreatedDBObject(comm, true);
            AttributeReference ar = new AttributeReference();
            // The definition's properties are copied and mapped through the insert's block
            // transform into drawing space.
            ar.SetAttributeFromBlock(comm, insert.BlockTransform);
            insert.AttributeCollection.AppendAttribute(ar);
            tr.AddNewlyCreatedDBObject(ar, true);
        }
    }
}
