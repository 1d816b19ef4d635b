/*
 * Configures an attribute definition whose text is centred on a given point, appends it to a block
 * table record, and attaches a matching attribute reference to a block reference, all within the
 * caller's transaction. Both constructors do their work as a side effect, and the constructed
 * object holds no state. The second overload can also turn the text and narrows its characters.
 * The btr and insert arguments must be open for write, and the caller commits tr.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace DrawRack
{
    public class Attribute_Add
    {
        #region Attribute_Add 默认方法

        /// <summary>
        /// Attribute_Add 创建
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="Height"></param>
        /// <param name="Tag"></param>
        /// <param name="textString"></param>
        /// <param name="Layer"></param>
        /// <param name="position"></param>
        /// <param name="Invisible"></param>
        /// <param name="btr"></param>
        /// <param name="tr"></param>
        /// <param name="insert"></param>
        public Attribute_Add(AttributeDefinition comm, double Height, string Tag,
            string textString, string Layer, Point3d position, bool Invisible,
            BlockTableRecord btr, Transaction tr, BlockReference insert)
        {
            comm.Tag = Tag;
            comm.Layer = Layer;
            Point3d point = position;
            // With a centred horizontal mode the text is placed by AlignmentPoint rather than
            // Position, so the passed point becomes the text's centre.
            comm.HorizontalMode = TextHorizontalMode.TextCenter;
            comm.AlignmentPoint = point;
            // If setting the text fails, the exception is swallowed and the definition keeps its
            // earlier text.
            try
            {
                comm.TextString = textString;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
            comm.Invisible = Invisible;//属性是否可见
            comm.LockPositionInBlock = true;
            comm.Height = Height;//字符高宽  

            //6 保存属性定义  
            btr.AppendEntity(comm);
            // Registering the new definition with the transaction lets it commit or roll back
            // together with the caller's other changes.
            tr.AddNewlyCreatedDBObject(comm, true);
            //设置属性参照  
            AttributeReference attReference = new AttributeReference();
            //关联到属性定义,但修改属性参照的时候并不会影响属性定义  
            attReference.SetAttributeFromBlock(comm, insert.BlockTransform);
            insert.AttributeCollection.AppendAttribute(attReference);
            tr.AddNewlyCreatedDBObject(attReference, true);
        }

        /// <summary>
        /// Attribute_Add 旋转
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="Height"></param>
        /// <param name="Tag"></param>
        /// <param name="textString"></param>
        /// <param name="Layer"></param>
        /// <param name="position"></param>
        /// <param name="Invisible"></param>
        /// <param name="btr"></param>
        /// <param name="tr"></param>
        /// <param name="insert"></param>
        /// <param name="rotation"></param>
        public Attribute_Add(AttributeDefinition comm, double Height, string Tag,
            string textString, string Layer, Point3d position, bool Invisible,
            BlockTableRecord btr, Transaction tr, BlockReference insert, bool rotation)
        {
            comm.Tag = Tag;
            comm.Layer = Layer;
            Point3d point = position;
            comm.HorizontalMode = TextHorizontalMode.TextCenter;
            comm.AlignmentPoint = point;

            if (rotation)
            {
                // 1.57 radians is just under a quarter turn (pi/2 is about 1.5708), so the text
                // runs nearly vertically.
                comm.Rotation = 1.57;
            }

            try
            {
                comm.TextString = textString;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
            comm.Invisible = Invisible;//属性是否可见
            comm.LockPositionInBlock = true;
            comm.Height = Height;//字符高宽  
            // Only this overload narrows characters, so text of height 2.5 gets glyphs at three
            // quarters of their normal width.
            comm.WidthFactor = 0.75; //字符宽比例0.75倍
            //6 保存属性定义  
            btr.AppendEntity(comm);
            tr.AddNewlyCreatedDBObject(comm, true);
            //设置属性参照  
            AttributeReference attReference = new AttributeReference();
            //关联到属性定义,但修改属性参照的时候并不会影响属性定义  
            attReference.SetAttributeFromBlock(comm, insert.BlockTransform);
            insert.AttributeCollection.AppendAttribute(attReference);
            tr.AddNewlyCreatedDBObject(attReference, true);
        }
        #endregion
    }
}
