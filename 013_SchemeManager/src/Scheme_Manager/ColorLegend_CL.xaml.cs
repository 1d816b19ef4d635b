/*
 * Code-behind for a second legend view, whose constructor only loads its XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace Scheme_Manager
{
    /// <summary>
    /// Interaction logic for ColorLegend_CL.xaml
    /// </summary>
    public partial class ColorLegend_CL
    {
        public ColorLegend_CL()
        {
           
            InitializeComponent();
        }

    }
}
