/*
 * Exposes the drawing's cable traces to a data-bound view. Both construction and CableTraceUpdate
 * load a fresh collection from CableTracesMethods.GetCableTraces, and assigning it through the
 * property raises PropertyChanged so bound lists show the new items.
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

public class CableTraceViewModel : INotifyPropertyChanged
{
    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
    {
        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
    }
    #endregion

    #region Attributes
    private ObservableCollection<CableTrace> cableTraceItems = new ObservableCollection<CableTrace>();
    #endregion

    #region Properties

    public ObservableCollection<CableTrace> CableTraceItems
    {
        get { return cableTraceItems; }
        // Bindings follow the new collection only because this setter raises the notice; changes
        // inside the old collection are not tracked here.
        set
        {
            cableTraceItems = value;
            OnPropertyChanged("CableTraceItems");
        }
    }

    #endregion

    /// <summary>
    /// GetCableTraces reads the active drawing, so one must be open when the view model is created.
    /// </summary>
    public CableTraceViewModel()
    {
        CableTraceItems = CableTracesMethods.GetCableTraces();
    }
    
    public void CableTraceUpdate()
    {
        CableTraceItems = CableTracesMethods.GetCableTraces();
    }
}
