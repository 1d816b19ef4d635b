/*
 * A dialog that lists trace names for multiple selection. Submit joins the selected names with
 * commas into one string, which the caller reads back through GetRouteTitle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.CodeDom;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using Scheme_Manager.Floorplans;

namespace Scheme_Manager.GUI
{
    public partial class SelectCableTrace : Window
    {
        string _routeName;

        public SelectCableTrace(List<string> traces)
        {
            InitializeComponent();
            CableRoutesListBox.ItemsSource = traces;
        }
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            List<string> returnList = new List<string>();
            foreach (string item in CableRoutesListBox.SelectedItems)
            {
                returnList.Add(item);
            }
            // For example, selecting A and B gives "A,B", and with nothing selected the result is
            // an empty string.
            _routeName = String.Join(",", returnList);
            DialogResult = true;
            Close();
        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves the route name null.
            Close();
        }

        public string GetRouteTitle()
        {
            return _routeName;
        }
    }
}
