/*
 * Sets up an attribute definition with its tag, layer, text, height and visibility, adds it to a
 * block table record and the transaction, then builds a matching attribute reference on a block
 * reference and registers that too.
 */
using System;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using Exception = System.Exception;

namespace DrawFree
{
    public class AttributeAdd
    {
        public AttributeAdd(AttributeDefinition comm, double Height, string Tag, string textString, string Layer, Point3d position, bool Invisible, BlockTableRecord btr, Transaction tr, BlockReference insert)
        {
            //设置属性定义的属性值
            comm.Tag = Tag;//属性名称
            comm.Layer = Layer;//图层名称
            Point3d position1 = position;
            // With centered horizontal mode, the alignment point rather than Position places the
            // text.
            comm.HorizontalMode = TextHorizontalMode.TextCenter;//水平对其
            comm.AlignmentPoint = position1;//设置其位置

            comm.TextString = textString;//属性的默认值
            comm.Invisible = Invisible;//是否可见
            comm.LockPositionInBlock = true;//是否在块锁定模式下锁定位置
            comm.Height = Height;//文本高度
            //添加到块表记录
            btr.AppendEntity(comm);
            //添加到数据库
            tr.AddNewlyCreatedDBObject(comm, true);

            AttributeReference attr = new AttributeReference();

            //从属性定义获得属性参照的对象特性	
            attr.SetAttributeFromBlock(comm, insert.BlockTransform);

            //将该属性参照添加到属性集

            insert.AttributeCollection.AppendAttribute(attr);
            tr.AddNewlyCreatedDBObject(attr, true);
        }
    }
}
