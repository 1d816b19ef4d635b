// Stand-in for the ITCC ItemsFilter FilterDataGrid WPF control (not served by any package registry):
// a plain DataGrid, without the column filter pop-ups; the window uses only DataGrid members of it.
using System.Windows.Controls;

namespace ITCC.ItemsFilter
{
    public class FilterDataGrid : DataGrid
    {
    }
}
