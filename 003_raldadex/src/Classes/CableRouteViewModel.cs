/*
 * Exposes the drawing's cable routes to a data-bound view. The constructor and CableRouteUpdate
 * each rebuild the list from the active drawing through CableRoutesMethods.GetCableRoutes, and the
 * property setter raises PropertyChanged so bindings switch to the new collection.
 */
using raldadex.XData;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Runtime;
using System.ComponentModel;
using System.Windows;

namespace raldadex.Classes;

public class CableRouteViewModel : INotifyPropertyChanged
{
    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
    {
        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
    }
    #endregion

    #region Attributes
    private ObservableCollection<CableRoute> cableRouteItems = new ObservableCollection<CableRoute>();
    #endregion

    #region Properties

    public ObservableCollection<CableRoute> CableRouteItems
    {
        get { return cableRouteItems; }
        // The whole collection is replaced rather than edited, so a binding sees the new routes
        // only because this setter raises the change notice.
        set
        {
            cableRouteItems = value;
            OnPropertyChanged("CableRouteItems");
        }
    }

    #endregion

    public CableRouteViewModel()
    {
        CableRouteItems = CableRoutesMethods.GetCableRoutes();
    }

    public void CableRouteUpdate()
    {
        CableRouteItems = CableRoutesMethods.GetCableRoutes();
    }
}
