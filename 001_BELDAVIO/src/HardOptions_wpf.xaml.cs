using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BELDAVIO.Additional;

namespace BELDAVIO
{
    /// <summary>
    /// Lists the device's hard options (the Options_Hard rows of its model). The chosen ones go
    /// where the block code reads them: their names to ToList (HARD OPTION n), their connectors
    /// joined to the device's through Change_In_Out, their power added up in ChangeVariable, and
    /// there the first Mod among them, the model name of a device whose own Mod is "No".
    /// Closed without a choice, the device keeps its own connectors and no extra power.
    /// </summary>
    public partial class HardOptions_wpf : Window
    {
        private string _ins;
        private string _outs;

        public HardOptions_wpf(string manufacturer, string model, string database, string ins, string outs)
        {
            InitializeComponent();
            _ins = ins;
            _outs = outs;
            ToList.purgeList();
            Change_In_Out.setConn(ins, outs, "No", "No");
            ChangeVariable.setValueDouble(0);
            ChangeVariable.purgeValueString();
            OptionsListBox.ItemsSource = SQLite.GetHardOptions(database, model);
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            string ins = _ins;
            string outs = _outs;
            double power = 0;
            foreach (HardOption option in OptionsListBox.SelectedItems)
            {
                Change_In_Out.setConn(ins, outs, option.INs, option.OUTs);
                ins = Change_In_Out.getConn_In();
                outs = Change_In_Out.getConn_Out();
                power += SQLite.GetDouble(option.Power, 0);
                ToList.getList().Add(option.OptName);
                if (ChangeVariable.getValueString() == "No")
                    ChangeVariable.setValueString(option.Mod);
            }
            ChangeVariable.setValueDouble(power);
            DialogResult = true;
        }
    }
}
