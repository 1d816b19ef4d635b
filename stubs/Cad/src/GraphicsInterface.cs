// CAD host stand-in: the drawing interface a DrawJig draws through. The stand-in has no screen,
// so drawing only answers that it was done.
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
