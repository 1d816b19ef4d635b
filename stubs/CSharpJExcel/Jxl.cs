// Stand-in for the CSharpJExcel library (CSharpJExcel.Jxl): a workbook read from an .xls file and
// the column view of a sheet. Only the members 012 calls; NPOI's HSSF workbook does the work.
using System.IO;
using CSharpJExcel.Jxl.Write;
using CSharpJExcel.Jxl.Write.Biff;
using NPOI.HSSF.UserModel;

namespace CSharpJExcel.Jxl
{
    public class Workbook
    {
        internal readonly HSSFWorkbook Book;
        Workbook(HSSFWorkbook book) { Book = book; }

        public static Workbook getWorkbook(FileInfo file)
        {
            using (FileStream stream = file.OpenRead())
                return new Workbook(new HSSFWorkbook(stream));
        }

        /// <summary>A new, empty workbook that write() saves as file.</summary>
        public static WritableWorkbook createWorkbook(FileInfo file) => new WritableWorkbookImpl(file, new HSSFWorkbook());

        /// <summary>A writable copy of in, its sheets and cells included, that write() saves as file.</summary>
        public static WritableWorkbook createWorkbook(FileInfo file, Workbook @in)
        {
            var copy = new MemoryStream();
            @in.Book.Write(copy);
            return new WritableWorkbookImpl(file, new HSSFWorkbook(new MemoryStream(copy.ToArray())));
        }

        public void close() { }
    }

    /// <summary>How a column is shown; autosize fits its width to its cells.</summary>
    public class CellView
    {
        internal bool Autosize;
        public void setAutosize(bool b) => Autosize = b;
    }
}
