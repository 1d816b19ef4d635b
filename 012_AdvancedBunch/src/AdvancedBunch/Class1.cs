/*
 * Plain property bags that hold AutoCAD object ids, a circle's center and layer, and a line with a
 * distance value; they carry no logic of their own.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace AdvancedBunch
{
    public class MyCircle
    {
        public Point3d Center { get; set; }
        public ObjectId ObjId { get; set; }
        public string Layer { get; set; }
    }

    public class MyLine
    {
        public Line LN { get; set; }
        public double Distance { get; set; }
    }

    public class AllObjectIds
    {
        public ObjectId ObjId { get; set; }
        public MyCircle MyCircle { get; set; }
        public ObjectId BR { get; set; }
    }
}
