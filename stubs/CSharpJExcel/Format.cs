// Stand-in for the CSharpJExcel library (CSharpJExcel.Jxl.Format): the border, line style and colour
// values 012 names, each holding the NPOI value it stands for.
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;

namespace CSharpJExcel.Jxl.Format
{
    public sealed class Border
    {
        public static readonly Border ALL = new Border();
    }

    public sealed class BorderLineStyle
    {
        internal readonly BorderStyle Style;
        BorderLineStyle(BorderStyle style) { Style = style; }
        public static readonly BorderLineStyle THIN = new BorderLineStyle(BorderStyle.Thin);
    }

    public sealed class Colour
    {
        internal readonly short Index;
        Colour(short index) { Index = index; }
        public static readonly Colour PALE_BLUE = new Colour(HSSFColor.PaleBlue.Index);
    }
}
