/*
 * Small geometry helpers: a 2D point-in-box test, a layer lookup, an MText factory and two
 * builders of extents from line or polyline end points.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows;

namespace AdvancedBunch
{
    static partial class StaticGeometry
    {
        /// <summary>
        /// Inclusive test on X and Y only; Z is ignored, so (5,5,100) lies inside a box from
        /// (0,0,0) to (10,10,0).
        /// </summary>
        public static bool IsPointInsideExtends2d (Point3d point, Extents3d extBox)
        {
            return (point.X >= extBox.MinPoint.X &&
               point.X <= extBox.MaxPoint.X &&
               point.Y >= extBox.MinPoint.Y &&
               point.Y <= extBox.MaxPoint.Y);
        }

        /// <summary>
        /// Looks the name up through the SymbolTable indexer on a layer table opened for write.
        /// </summary>
        public static ObjectId GetLayer(string layer, Transaction tr, Database db)
        {
            LayerTable layerTable = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
            return ((SymbolTable)layerTable)[layer];
        }

        /// <summary>
        /// Creates a 2-unit-high MText at closestPoint in btr and returns its id; a colorIndex of 0
        /// or less leaves the default color.
        /// </summary>
        public static ObjectId AddMText(Point3d closestPoint, string label, Transaction tr, BlockTableRecord btr, short colorIndex = 0)
        {
            using (MText mText = new MText())
            {
                mText.Contents = label;
                if (colorIndex > 0) { mText.ColorIndex = colorIndex; }
                mText.Location = closestPoint;
                mText.TextHeight = 2;
                btr.AppendEntity(mText);
                tr.AddNewlyCreatedDBObject(mText, true);
                return mText.ObjectId;
            }

        }

        /// <summary>
        /// Only an open polyline gets its first and last vertex added; a closed one returns the
        /// extents with no points added.
        /// </summary>
        public static Extents3d GetExtends(Polyline polyline)
        {
            Extents3d extents = new Extents3d();
            if (!(polyline.Closed))
            {
                extents.AddPoint(polyline.GetPoint3dAt(0));
                extents.AddPoint(polyline.GetPoint3dAt(polyline.NumberOfVertices - 1));
            }
            return extents;
        }

        /// <summary>
        /// The box spans the two end points, whatever their order.
        /// </summary>
        public static Extents3d GetExtentsFromLine(Line line)
        {
            Extents3d extents = new Extents3d();
                extents.AddPoint(line.StartPoint);
                extents.AddPoint(line.EndPoint);
            return extents;
        }

    }
}
