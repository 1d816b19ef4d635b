using System;
using Autodesk.AutoCAD.Geometry;

namespace RectangleJig
{
    public class Rectangle
    {
        public Point2d Point0 { get; set; }
        public Point2d Point1 { get; set; }
        public Point2d Point2 { get; set; }
        public Point2d Point3 { get; set; }

        /// <summary>
        /// Builds a rectangle whose sides follow the axes rotated by the angle in radians. The
        /// diagonal is projected onto each axis. Example: at rotation 0, corners (0,0) and (3,2)
        /// give Point1 (3,0) and Point3 (0,2).
        /// </summary>
        public Rectangle(Point2d firstCorner, Point2d oppositeCorner, double rotation)
        {
            Vector2d vx = new Vector2d(
              Math.Cos(rotation), Math.Sin(rotation));
            Vector2d vy = new Vector2d(
              -Math.Sin(rotation), Math.Cos(rotation));
            Vector2d diag = firstCorner.GetVectorTo(oppositeCorner);
            Point0 = firstCorner;
            Point1 = firstCorner + (vx * vx.DotProduct(diag));
            Point2 = oppositeCorner;
            // Point3 is the first corner plus the diagonal's component along the rotated y axis.
            Point3 = firstCorner + (vy * vy.DotProduct(diag));
        }
    }
}
