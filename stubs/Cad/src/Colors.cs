// CAD host stand-in: colours. The plug-ins name these types in using lines.
#if AUTOCAD
namespace Autodesk.AutoCAD.Colors
#else
namespace ZwSoft.ZwCAD.Colors
#endif
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195 }
    public class Color : RXObject { }
}
