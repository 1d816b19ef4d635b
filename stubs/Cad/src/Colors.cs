// CAD host stand-in: colours. The plug-ins name these types in using lines.
#if AUTOCAD
namespace Autodesk.AutoCAD.Colors
#else
namespace ZwSoft.ZwCAD.Colors
#endif
{
    /// <summary>Named in an alias (007) and used nowhere, so it holds no values.</summary>
    public enum ColorMethod { }
    public class Color : RXObject
    {
        Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public static Color FromRgb(byte red, byte green, byte blue) => new Color(red, green, blue);
        internal byte Red { get; }
        internal byte Green { get; }
        internal byte Blue { get; }
    }
}
