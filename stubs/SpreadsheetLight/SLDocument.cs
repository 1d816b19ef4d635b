// Stand-in for the SpreadsheetLight library (not served by any package registry). It keeps the
// members the parts call: a workbook of named worksheets held in memory, cell text and cell styles
// (fill and borders), column widths fitted to the text, saved to and read from real .xlsx files
// through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SpreadsheetLight
{
    public class SLDocument : IDisposable
    {
        private class Sheet
        {
            public string Name;
            public Dictionary<(int Row, int Column), (string Text, int Style)> Cells = new Dictionary<(int, int), (string, int)>();
            public Dictionary<int, double> Widths = new Dictionary<int, double>();
        }

        private readonly List<Sheet> sheets = new List<Sheet>();
        private Sheet current;
        // Cell formats in use, each as the style's values at the time it was set; a cell's style
        // index is its place here plus one (0 is the plain format).
        private readonly List<(PatternValues, string, string, BorderStyleValues, BorderStyleValues, BorderStyleValues, BorderStyleValues)> formats
            = new List<(PatternValues, string, string, BorderStyleValues, BorderStyleValues, BorderStyleValues, BorderStyleValues)>();

        /// <summary>A new workbook with one empty worksheet, Sheet1, selected.</summary>
        public SLDocument()
        {
            AddWorksheet("Sheet1");
        }

        /// <summary>Reads an .xlsx file; the worksheet the file shows first (its active tab) is selected.</summary>
        public SLDocument(string SpreadsheetFileName)
        {
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(SpreadsheetFileName, false))
            {
                WorkbookPart wb = doc.WorkbookPart;
                List<SharedStringItem> shared = wb.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().ToList();
                foreach (DocumentFormat.OpenXml.Spreadsheet.Sheet s in wb.Workbook.Sheets.Elements<DocumentFormat.OpenXml.Spreadsheet.Sheet>())
                {
                    Sheet sheet = new Sheet { Name = s.Name };
                    sheets.Add(sheet);
                    SheetData data = ((WorksheetPart)wb.GetPartById(s.Id)).Worksheet.GetFirstChild<SheetData>();
                    foreach (Row row in data?.Elements<Row>() ?? Enumerable.Empty<Row>())
                    {
                        int column = 0;
                        foreach (Cell cell in row.Elements<Cell>())
                        {
                            (int r, int c) = cell.CellReference != null ? ParseReference(cell.CellReference) : ((int)row.RowIndex.Value, column + 1);
                            column = c;
                            string text;
                            if (cell.DataType?.Value == CellValues.SharedString)
                                text = shared[int.Parse(cell.CellValue.Text)].InnerText;
                            else if (cell.DataType?.Value == CellValues.InlineString)
                                text = cell.InlineString.InnerText;
                            else if (cell.DataType?.Value == CellValues.Boolean)
                                text = cell.CellValue?.Text == "1" ? "TRUE" : "FALSE";
                            else
                                text = cell.CellValue?.Text;
                            if (text != null)
                                sheet.Cells[(r, c)] = (text, 0);
                        }
                    }
                }
                int active = (int)(wb.Workbook.BookViews?.GetFirstChild<WorkbookView>()?.ActiveTab?.Value ?? 0);
                current = sheets[active < sheets.Count ? active : 0];
            }
        }

        /// <summary>Adds a worksheet after the others and selects it; false if the name is taken.</summary>
        public bool AddWorksheet(string WorksheetName)
        {
            if (sheets.Any(s => string.Equals(s.Name, WorksheetName, StringComparison.OrdinalIgnoreCase)))
                return false;
            current = new Sheet { Name = WorksheetName };
            sheets.Add(current);
            return true;
        }

        public SLStyle CreateStyle() => new SLStyle();

        public bool SetCellValue(int RowIndex, int ColumnIndex, string Data)
        {
            current.Cells.TryGetValue((RowIndex, ColumnIndex), out var cell);
            current.Cells[(RowIndex, ColumnIndex)] = (Data, cell.Style);
            return true;
        }

        public bool SetCellStyle(int RowIndex, int ColumnIndex, SLStyle Style)
        {
            var format = (Style.Fill.PatternType, Style.Fill.ForegroundColor, Style.Fill.BackgroundColor,
                Style.Border.LeftBorder.BorderStyle, Style.Border.RightBorder.BorderStyle,
                Style.Border.TopBorder.BorderStyle, Style.Border.BottomBorder.BorderStyle);
            int index = formats.IndexOf(format);
            if (index < 0)
            {
                formats.Add(format);
                index = formats.Count - 1;
            }
            current.Cells.TryGetValue((RowIndex, ColumnIndex), out var cell);
            current.Cells[(RowIndex, ColumnIndex)] = (cell.Text, index + 1);
            return true;
        }

        /// <summary>Sets each column's width to hold its longest text (an empty column keeps the default width).</summary>
        public void AutoFitColumn(int StartColumnIndex, int EndColumnIndex)
        {
            for (int c = StartColumnIndex; c <= EndColumnIndex; c++)
            {
                int longest = current.Cells.Where(p => p.Key.Column == c).Select(p => p.Value.Text?.Length ?? 0).DefaultIfEmpty(0).Max();
                if (longest > 0)
                    current.Widths[c] = longest + 2;
            }
        }

        public string GetCellValueAsString(int RowIndex, int ColumnIndex)
            => current.Cells.TryGetValue((RowIndex, ColumnIndex), out var cell) ? cell.Text ?? "" : "";

        /// <summary>The last row and column of the selected worksheet that hold a value (0 when it is empty).</summary>
        public SLWorksheetStatistics GetWorksheetStatistics()
        {
            var filled = current.Cells.Where(p => p.Value.Text != null).Select(p => p.Key).ToList();
            return new SLWorksheetStatistics
            {
                EndRowIndex = filled.Select(k => k.Row).DefaultIfEmpty(0).Max(),
                EndColumnIndex = filled.Select(k => k.Column).DefaultIfEmpty(0).Max()
            };
        }

        /// <summary>Writes the workbook as an .xlsx file; the selected worksheet is the one it opens on.</summary>
        public void SaveAs(string FileName)
        {
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(FileName, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart wb = doc.AddWorkbookPart();
                wb.Workbook = new Workbook(
                    new BookViews(new WorkbookView { ActiveTab = (uint)sheets.IndexOf(current) }),
                    new Sheets());
                wb.AddNewPart<WorkbookStylesPart>().Stylesheet = BuildStylesheet();
                for (int i = 0; i < sheets.Count; i++)
                {
                    Sheet sheet = sheets[i];
                    WorksheetPart part = wb.AddNewPart<WorksheetPart>();
                    Worksheet ws = new Worksheet();
                    if (sheet.Widths.Count > 0)
                        ws.Append(new Columns(sheet.Widths.OrderBy(w => w.Key).Select(w => new Column
                        { Min = (uint)w.Key, Max = (uint)w.Key, Width = w.Value, CustomWidth = true })));
                    SheetData data = new SheetData();
                    foreach (var row in sheet.Cells.GroupBy(p => p.Key.Row).OrderBy(g => g.Key))
                    {
                        Row r = new Row { RowIndex = (uint)row.Key };
                        foreach (var p in row.OrderBy(p => p.Key.Column))
                        {
                            Cell cell = new Cell { CellReference = ColumnName(p.Key.Column) + p.Key.Row };
                            if (p.Value.Style > 0)
                                cell.StyleIndex = (uint)p.Value.Style;
                            if (p.Value.Text != null)
                            {
                                cell.DataType = CellValues.InlineString;
                                cell.InlineString = new InlineString(new Text(p.Value.Text) { Space = SpaceProcessingModeValues.Preserve });
                            }
                            r.Append(cell);
                        }
                        data.Append(r);
                    }
                    ws.Append(data);
                    part.Worksheet = ws;
                    wb.Workbook.Sheets.Append(new DocumentFormat.OpenXml.Spreadsheet.Sheet
                    { Name = sheet.Name, SheetId = (uint)(i + 1), Id = wb.GetIdOfPart(part) });
                }
                wb.Workbook.Save();
            }
        }

        public void Dispose() { }

        private Stylesheet BuildStylesheet()
        {
            Fills fills = new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }),
                                    new Fill(new PatternFill { PatternType = PatternValues.Gray125 }));
            Borders borders = new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder()));
            CellFormats cellFormats = new CellFormats(new CellFormat());
            foreach (var (pattern, foreground, background, left, right, top, bottom) in formats)
            {
                uint fillId = 0;
                if (pattern != PatternValues.None)
                {
                    PatternFill fill = new PatternFill { PatternType = pattern };
                    fill.Append(new ForegroundColor { Rgb = foreground });
                    fill.Append(new BackgroundColor { Rgb = background });
                    fills.Append(new Fill(fill));
                    fillId = (uint)fills.Count() - 1;
                }
                borders.Append(new Border(
                    new LeftBorder { Style = left }, new RightBorder { Style = right },
                    new TopBorder { Style = top }, new BottomBorder { Style = bottom }, new DiagonalBorder()));
                cellFormats.Append(new CellFormat
                {
                    FillId = fillId, BorderId = (uint)borders.Count() - 1,
                    ApplyFill = fillId > 0, ApplyBorder = true
                });
            }
            return new Stylesheet(
                new Fonts(new Font(new FontSize { Val = 11 }, new FontName { Val = "Calibri" })),
                fills,
                borders,
                new CellStyleFormats(new CellFormat()),
                cellFormats);
        }

        private static string ColumnName(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        private static (int Row, int Column) ParseReference(string reference)
        {
            int column = 0, i = 0;
            for (; i < reference.Length && char.IsLetter(reference[i]); i++)
                column = column * 26 + char.ToUpperInvariant(reference[i]) - 'A' + 1;
            return (int.Parse(reference.Substring(i)), column);
        }
    }

    public class SLWorksheetStatistics
    {
        public int EndRowIndex { get; set; }
        public int EndColumnIndex { get; set; }
    }

    public class SLStyle
    {
        public SLBorder Border { get; } = new SLBorder();
        public SLFill Fill { get; } = new SLFill();
    }

    public class SLBorder
    {
        public SLBorderProperties LeftBorder { get; } = new SLBorderProperties();
        public SLBorderProperties RightBorder { get; } = new SLBorderProperties();
        public SLBorderProperties TopBorder { get; } = new SLBorderProperties();
        public SLBorderProperties BottomBorder { get; } = new SLBorderProperties();
    }

    public class SLBorderProperties
    {
        public BorderStyleValues BorderStyle { get; set; } = BorderStyleValues.None;
    }

    public class SLFill
    {
        internal PatternValues PatternType = PatternValues.None;
        internal string ForegroundColor, BackgroundColor;

        /// <summary>A pattern fill; the colours are kept as ARGB hex, as the file stores them.</summary>
        public void SetPattern(PatternValues PatternType, System.Drawing.Color ForegroundColor, System.Drawing.Color BackgroundColor)
        {
            this.PatternType = PatternType;
            this.ForegroundColor = ForegroundColor.ToArgb().ToString("X8");
            this.BackgroundColor = BackgroundColor.ToArgb().ToString("X8");
        }
    }
}
