using System;
using System.Windows;
using BELDAVIO.Additional;
using DrawFree;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace BELDAVIO
{
    /// <summary>
    /// Lists the device's soft options (the Options rows of its model); the chosen ones become
    /// hidden OPTION n attributes of the inserted block, in the caller's transaction.
    /// </summary>
    public partial class SoftOptions_wpf : Window
    {
        private BlockTableRecord _btr;
        private Transaction _tr;
        private BlockReference _insert;
        private double _height;

        public SoftOptions_wpf(string manufacturer, string model, BlockTableRecord btr, Transaction tr, BlockReference insert, double height, string database)
        {
            InitializeComponent();
            _btr = btr;
            _tr = tr;
            _insert = insert;
            _height = height;
            OptionsListBox.ItemsSource = SQLite.GetSoftOptions(database, model);
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            foreach (SoftOption option in OptionsListBox.SelectedItems)
            {
                i++;
                new AttributeAdd(new AttributeDefinition(), 2, "OPTION " + i, option.OptName, "Comment", new Point3d(0, -_height - 11, 0), true, _btr, _tr, _insert);
            }
            DialogResult = true;
        }
    }
}
