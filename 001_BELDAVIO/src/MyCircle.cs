/*
 * Plain record of a circle's center point, its drawing object id and its layer name.
 */
using System;
 using ZwSoft.ZwCAD.Geometry;
 using ZwSoft.ZwCAD.DatabaseServices;

namespace BELDAVIO
{
    public class MyCircle
    {
        public Point3d Center { get; set; }
        public ObjectId ObjId { get; set; }
        public String Layer { get; set; }
    }
}
