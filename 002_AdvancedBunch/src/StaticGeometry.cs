using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows;

namespace AdvancedBunch
{
    partial class StaticGeometry
    {
        public static bool IsPointInsideExtends2d (Point3d point, Extents3d extBox)
        {
            return (point.X >= extBox.MinPoint.X &&
               point.X <= extBox.MaxPoint.X &&
               point.Y >= extBox.MinPoint.Y &&
               point.Y <= extBox.MaxPoint.Y);
        }

        /// <summary>
        /// Orders the two corners by X only and swaps whole points, so Y is not sorted. A window
        /// dragged from lower left to upper right has MaxPoint.Y above MinPoint.Y, while one
        /// dragged from upper left to lower right keeps the higher Y in MinPoint.
        /// </summary>
        public static Extents3d GetExtents(Point3d minPoint, Point3d maxPoint)
        {
            Extents3d ext = new Extents3d();
            if (minPoint.X <= maxPoint.X)
            {
                ext.MinPoint = new Point3d(minPoint.X, minPoint.Y, minPoint.Z);
                ext.MaxPoint = new Point3d(maxPoint.X, maxPoint.Y, maxPoint.Z);
            }
            else
            {
                ext.MinPoint = new Point3d(maxPoint.X, maxPoint.Y, maxPoint.Z);
                ext.MaxPoint = new Point3d(minPoint.X, minPoint.Y, minPoint.Z);
            }
            return ext;
        }

        /// <summary>
        /// The indexer on the layer table fails when the named layer does not exist.
        /// </summary>
        public static ObjectId GetLayer(string layer, Transaction tr, Database db)
        {
            LayerTable layerTable = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
            return ((SymbolTable)layerTable)[layer];
        }

        /// <summary>
        /// A colorIndex of 0 or below leaves the text with its default color. Height is fixed at 2
        /// drawing units.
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
        /// Every text field is returned empty and only Center is set, so the cable data written
        /// from it carries the position alone.
        /// </summary>
        public static ConnectorInfo GetConnectorInfo(BlockReference blockReference, Point3d closestPoint)
        {
            ConnectorInfo connInfo = new ConnectorInfo();
            connInfo.Sysname = "";
            connInfo.Connector = "";
            connInfo.Description = "";
            connInfo.Location = "";
            connInfo.Model = "";
               connInfo.Center = closestPoint;
            return connInfo;
        }

        /// <summary>
        /// Uses only the first and last vertices of an open polyline. A closed polyline returns
        /// empty extents.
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

        public static Extents3d GetExtentsFromLine(Line line)
        {
            Extents3d extents = new Extents3d();
                extents.AddPoint(line.StartPoint);
                extents.AddPoint(line.EndPoint);
            return extents;
        }

        public static bool IsPointInsideExtends3d(Point3d point, Extents3d extBox)
        {
            return (point.X >= extBox.MinPoint.X &&
               point.X <= extBox.MaxPoint.X &&
               point.Y >= extBox.MinPoint.Y &&
               point.Y <= extBox.MaxPoint.Y);
        }

        /// <summary>
        /// Builds each label the run would create and returns the first one CheckLabel reports, or
        /// an empty string when none is reported. The caller stops the whole run on any non-empty
        /// result.
        /// </summary>
        public static string GetDuplicates(string firstChars, double startNumber, string lastChars, int amount)
        {
            string label;
            for (int i = 0; i < amount; i++)
            {
                // Numbers 0 to 9 get a leading zero, so a start of 7 with 4 labels gives 07, 08,
                // 09, 10. This must match the padding used when the labels are drawn, or the check
                // tests names that never get written.
                if (startNumber + i > 9)
                { 
                label = string.Format("{0}{1}{2}", firstChars, (startNumber + i).ToString(), lastChars); ;
                }
                else
                {
                  label = string.Format("{0}{1}{2}{3}", firstChars, "0", (startNumber + i).ToString(), lastChars);
                }

                bool connInfo = CheckLabel(label);
                if (connInfo == true)
                    return label;
            }
            return "";
        }
    }
}
