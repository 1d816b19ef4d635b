// Stand-in for the CSharpJExcel library (CSharpJExcel.Jxl.Write.Biff): the workbook and sheet that
// write .xls (BIFF) files, through NPOI's HSSF workbook.
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace CSharpJExcel.Jxl.Write.Biff
{
    public class WritableWorkbookImpl : WritableWorkbook
    {
        readonly FileInfo file;
        internal readonly HSSFWorkbook Book;
        // A .xls file holds about 4000 cell styles: equal formats share one.
        readonly Dictionary<(BorderStyle, short, bool), ICellStyle> styles = new Dictionary<(BorderStyle, short, bool), ICellStyle>();

        internal WritableWorkbookImpl(FileInfo file, HSSFWorkbook book) { this.file = file; Book = book; }

        public override WritableSheet createSheet(string name, int index)
        {
            Book.CreateSheet(name);
            Book.SetSheetOrder(name, index);
            return getSheet(index);
        }

        public override WritableSheet getSheet(int index) => new WritableSheetImpl(this, Book.GetSheetAt(index));

        public override void write()
        {
            using (FileStream stream = new FileStream(file.FullName, FileMode.Create, FileAccess.Write))
                Book.Write(stream);
        }

        /// <summary>
        /// close does nothing in this stub, as write has already saved and closed the file; in
        /// CSharpJExcel, close is what finishes and closes the output written by write.
        /// </summary>
        public override void close() { }

        internal ICellStyle Style(WritableCellFormat format)
        {
            var key = (format?.BorderStyle?.Style ?? BorderStyle.None, format?.Background?.Index ?? (short)-1, format?.ShrinkToFit ?? false);
            if (!styles.TryGetValue(key, out ICellStyle style))
            {
                style = Book.CreateCellStyle();
                style.BorderTop = style.BorderBottom = style.BorderLeft = style.BorderRight = key.Item1;
                if (key.Item2 >= 0)
                {
                    style.FillForegroundColor = key.Item2;
                    style.FillPattern = FillPattern.SolidForeground;
                }
                style.ShrinkToFit = key.Item3;
                styles[key] = style;
            }
            return style;
        }
    }

    public class WritableSheetImpl : WritableSheet
    {
        readonly WritableWorkbookImpl workbook;
        readonly ISheet sheet;
        internal WritableSheetImpl(WritableWorkbookImpl workbook, ISheet sheet) { this.workbook = workbook; this.sheet = sheet; }

        public override void addCell(Label cell)
        {
            IRow row = sheet.GetRow(cell.Row) ?? sheet.CreateRow(cell.Row);
            ICell c = row.GetCell(cell.Column) ?? row.CreateCell(cell.Column);
            c.SetCellValue(cell.Contents);
            c.CellStyle = workbook.Style(cell.Format);
        }

        public override int getRows() => sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 1;

        public override void removeRow(int row)
        {
            IRow r = sheet.GetRow(row);
            if (r != null) sheet.RemoveRow(r);
            if (row < sheet.LastRowNum) sheet.ShiftRows(row + 1, sheet.LastRowNum, -1);
        }

        /// <summary>
        /// Always returns a new view with autosize off, whatever the column holds, unlike
        /// CSharpJExcel, which returns the column's current view.
        /// </summary>
        public override CellView getColumnView(int col) => new CellView();

        public override void setColumnView(int col, CellView view)
        {
            if (view.Autosize) sheet.AutoSizeColumn(col);
        }
    }
}
