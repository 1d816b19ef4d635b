using System.Collections.Generic;
using System.Windows;

namespace ChangeFilters
{
    /// <summary>
    /// Lists the devices ("Sysname - Manufacturer Model") that Change filters found in no
    /// catalogue and left as they were.
    /// </summary>
    public partial class NotExistedDevices : Window
    {
        public NotExistedDevices(List<string> devices)
        {
            InitializeComponent();
            DevicesListBox.ItemsSource = new List<string>(devices);
        }
    }
}
