// CAD host stand-in: the drawing interface a DrawJig draws through, and block thumbnails. The
// stand-in has no screen, so drawing only answers that it was done.
#if AUTOCAD
namespace Autodesk.AutoCAD.GraphicsInterface
#else
namespace ZwSoft.ZwCAD.GraphicsInterface
#endif
{
    public class Geometry : RXObject
    {
        public bool PushModelTransform(Matrix3d matrix) => true;
        public bool PopModelTransform() => true;
        public bool Draw(Drawable value) => true;
    }
    public class WorldGeometry : Geometry { }
    public class WorldDraw : RXObject
    {
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }
}

#if AUTOCAD
namespace Autodesk.AutoCAD.Windows.Data
#else
namespace ZwSoft.ZwCAD.Windows.Data
#endif
{
    public static class CMLContentSearchPreviews
    {
        /// <summary>A blank picture of the block's size (one pixel a drawing unit, at most 256).</summary>
        public static System.Windows.Media.Imaging.BitmapSource GetBlockTRThumbnail(BlockTableRecord btr)
        {
            var points = btr.Entities.Where(e => !e.IsErased).SelectMany(e => e.ExtentPoints()).ToList();
            int Side(Func<Point3d, double> axis) => points.Count == 0 ? 1 : (int)Math.Min(256, Math.Max(1, Math.Ceiling(points.Max(axis) - points.Min(axis))));
            int w = Side(p => p.X), h = Side(p => p.Y);
            return System.Windows.Media.Imaging.BitmapSource.Create(w, h, 96, 96, System.Windows.Media.PixelFormats.Gray8, null, new byte[w * h], w);
        }
    }
}
