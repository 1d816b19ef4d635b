using System.Collections.Generic;
using System.Linq;
using System.Windows;
using raldadex.Classes;
using raldadex.JIG;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace raldadex.GUI
{
    /// <summary>
    /// Lists the drawing's symbols and places them in the drawing as a table, dragged into place
    /// with TableJig: a header row, then one row per symbol with the columns of the symbols grid.
    /// </summary>
    public partial class Table : Window
    {
        private readonly List<Symbol> _symbols;

        public Table()
        {
            InitializeComponent();
            _symbols = SymbolsMethods.GetSymbols().ToList();
            SymbolsDataGrid.ItemsSource = _symbols;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // Hiding ends the modal dialog (no DialogResult can be set after it) and frees the
            // drawing for the drag.
            Hide();
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            string[] header = { "Block Name", "Sysname", "Model", "Note", "Location", "Scale" };
            var tb = new ZwSoft.ZwCAD.DatabaseServices.Table();
            tb.NumRows = _symbols.Count + 1;
            tb.NumColumns = header.Length;
            for (int j = 0; j < header.Length; j++)
                tb.SetTextString(0, j, header[j]);
            for (int i = 0; i < _symbols.Count; i++)
            {
                Symbol s = _symbols[i];
                string[] row = { s.DWGName, s.Sysname, s.Model, s.Note, s.Location, s.Scale };
                for (int j = 0; j < row.Length; j++)
                    tb.SetTextString(i + 1, j, row[j]);
            }

            // The table is added to model space only when a point is picked; a cancel discards it.
            using (doc.LockDocument())
            {
                TableJig jig = new TableJig(tb);
                if (doc.Editor.Drag(jig).Status == PromptStatus.OK)
                {
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        ms.AppendEntity(jig.GetEntity());
                        tr.AddNewlyCreatedDBObject(jig.GetEntity(), true);
                        tr.Commit();
                    }
                }
            }
            Close();
        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
