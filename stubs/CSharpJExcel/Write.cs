// Stand-in for the CSharpJExcel library (CSharpJExcel.Jxl.Write): writable workbooks and sheets,
// text cells (Label) and their formats. Only the members 012 calls; Write.Biff holds the NPOI-backed
// workbook and sheet.
using CSharpJExcel.Jxl.Format;

namespace CSharpJExcel.Jxl.Write
{
    public abstract class WritableWorkbook
    {
        public abstract WritableSheet createSheet(string name, int index);
        public abstract WritableSheet getSheet(int index);
        /// <summary>Saves the workbook to its file.</summary>
        public abstract void write();
        public abstract void close();
    }

    public abstract class WritableSheet
    {
        public abstract void addCell(Label cell);
        /// <summary>The number of rows, up to the last one that holds a cell.</summary>
        public abstract int getRows();
        /// <summary>Removes the row; the rows below it move up one.</summary>
        public abstract void removeRow(int row);
        public abstract CellView getColumnView(int col);
        public abstract void setColumnView(int col, CellView view);
    }

    /// <summary>A text cell at column c, row r (both from 0).</summary>
    public class Label
    {
        internal readonly int Column, Row;
        internal readonly string Contents;
        internal readonly WritableCellFormat Format;
        public Label(int c, int r, string cont, WritableCellFormat st) { Column = c; Row = r; Contents = cont; Format = st; }
    }

    public class WritableCellFormat
    {
        internal BorderLineStyle BorderStyle;
        internal Colour Background;
        internal bool ShrinkToFit;
        public void setBorder(Border b, BorderLineStyle ls) => BorderStyle = ls;
        public void setBackground(Colour c) => Background = c;
        public void setShrinkToFit(bool s) => ShrinkToFit = s;
    }
}
