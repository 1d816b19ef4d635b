/*
 * Code-behind for a XAML view with no logic of its own; the constructor only calls
 * InitializeComponent to build the markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwSoft.ZwCAD.EditorInput;

namespace Scheme_Manager
{
    /// <summary>
    /// Interaction logic for ColorLegend.xaml
    /// </summary>
    public partial class ColorLegend
    {
        public ColorLegend()
        {
           
            InitializeComponent();
        }

    }
}
