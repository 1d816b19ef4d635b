/*
 * Exposes a list of symbols to a data-bound view, loading it from SymbolsMethods.GetSymbols when
 * created and again on each SymbolUpdate call.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Runtime;
using System.Windows;

namespace raldadex.Classes;

public class SymbolViewModel : INotifyPropertyChanged
{
    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills prop with the calling member's name when no argument is passed; the
    /// setter still passes the name explicitly.
    /// </summary>
    public void OnPropertyChanged([CallerMemberName] string prop = "")
    {
        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
    }
    #endregion

    #region Attributes
    private ObservableCollection<Symbol> symbolItems = new ObservableCollection<Symbol>();
    #endregion

    #region Properties

    public ObservableCollection<Symbol> SymbolItems
    {
        get { return symbolItems; }
        // Replacing the collection, not its contents, relies on this PropertyChanged call for
        // bound views to pick up the new list.
        set
        {
            symbolItems = value;
            OnPropertyChanged("SymbolItems");
        }
    }

    #endregion

    public SymbolViewModel()
    {
        SymbolItems = SymbolsMethods.GetSymbols();
    }
    
    public void SymbolUpdate()
    {
        SymbolItems = SymbolsMethods.GetSymbols();
    }
}
