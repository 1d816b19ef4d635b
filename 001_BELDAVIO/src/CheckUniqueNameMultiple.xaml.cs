using System;
using System.Linq;
using System.Windows;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace BELDAVIO
{
    /// <summary>
    /// Asks the sysname, start number and quantity of the devices to insert; the caller names them
    /// sysname + number (two digits), number + 1, ... With unique set, a sysname already used
    /// in the drawing (SYSNAME or FRAMENAME) for one of those numbers is refused.
    /// </summary>
    public partial class CheckUniqueNameMultiple : Window
    {
        private bool _unique;

        public CheckUniqueNameMultiple(string sysname, bool unique)
        {
            InitializeComponent();
            SysnameTextBox.Text = sysname;
            _unique = unique;
        }

        public CheckUniqueNameMultiple(string sysname, bool unique, string quantity) : this(sysname, unique)
        {
            QuantityTextBox.Text = quantity;
        }

        public string ReturnSysname()
        {
            return SysnameTextBox.Text;
        }

        public string ReturnQuantity()
        {
            return QuantityTextBox.Text;
        }

        public string ReturnNumber()
        {
            return NumberTextBox.Text;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(QuantityTextBox.Text, out int quantity) || quantity < 1)
            {
                MessageBox.Show("The quantity must be a whole number from 1.");
                return;
            }
            if (_unique)
            {
                // The names the caller will give: the number runs on from the start number, and
                // a start number that is no number gives one device with the bare sysname.
                var names = int.TryParse(NumberTextBox.Text, out int number)
                    ? Enumerable.Range(number, quantity).Select(n => SysnameTextBox.Text + n.ToString("D2"))
                    : new[] { SysnameTextBox.Text };
                string used = names.FirstOrDefault(SysnameExists);
                if (used != null)
                {
                    MessageBox.Show(String.Format("{0} already exists.", used), "Information");
                    return;
                }
            }
            DialogResult = true;
        }

        private static bool SysnameExists(string sysname)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                {
                    if (!(tr.GetObject(id, OpenMode.ForRead) is BlockReference br))
                        continue;
                    foreach (ObjectId attId in br.AttributeCollection)
                    {
                        AttributeReference att = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                        if ((att.Tag == "SYSNAME" || att.Tag == "FRAMENAME") && att.TextString == sysname)
                            return true;
                    }
                }
            }
            return false;
        }
    }
}
