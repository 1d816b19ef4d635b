/*
 * Dialog that collects the spacing, layout direction and units for block alignment, restoring the
 * last spacing and unit choice from saved settings. On submit it saves them and runs the
 * alignment. The distance box accepts only typed digits and control characters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BELDAVIO.Properties;

namespace BELDAVIO.BlocksAlign
{
    public partial class GALRIRIOBlockAlign : Window
    {
        public GALRIRIOBlockAlign()
        {
            InitializeComponent();
            DistanceTextBox.Text = Settings.Default.GalririoAlignDistance.ToString();

            if (Settings.Default.GalririoAlignUnitsInches)
            {
                InchesRadiobox.IsChecked = true;
            }
            else
            {
                MMRadiobox.IsChecked = true;
            }

        }

        /// <summary>
        /// A distance that fails to parse leaves the dialog open and does nothing. The window
        /// closes before the alignment starts its editor prompts.
        /// </summary>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (!double.TryParse(DistanceTextBox.Text, out double distance))
            {
                return;
            }
            this.Close();
            string alignmentType;
            if (InchesRadiobox.IsChecked == true)
            {
                Settings.Default.GalririoAlignUnitsInches = true;
            }
            else
            {
                Settings.Default.GalririoAlignUnitsInches = false;
            }

            Settings.Default.GalririoAlignDistance = distance;
            // The units and distance are saved before the alignment runs, even if the user then
            // cancels at the prompts.
            Settings.Default.Save();
            if (VerticalAlignmentRadiobox.IsChecked == true)
            {
                alignmentType = "Vertical";
            }
            else
            {
                alignmentType = "Horizontal";
            }

            string units;

            if (InchesRadiobox.IsChecked == true)
            {
                units = "inches";

            }
            else
            {
                units = "mm";
            }

            BlocksAlign.BlockAlignVertically(alignmentType, distance, units);
        }

        /// <summary>
        /// Only the first character of each input is checked, so a decimal point or minus sign is
        /// rejected and only whole, non-negative values can be typed.
        /// </summary>
        private void DistanceTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsControl(e.Text, 0) && !char.IsDigit(e.Text, 0))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Space is also blocked here, at key level.
        /// </summary>
        private void DistanceTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
    }
}
