/*
 * A bindable list of comparisons between schematic items and floorplan symbols. The constructor
 * and SmSymbolUpdate both call SymbolMethods.GetSymbols, which opens every listed DWG file, so
 * each call can be slow. Each call assigns a new collection, so bound grids refresh through the
 * SmSymbolItems notification and existing items are never edited in place.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EquipmentItems = raldadex.Classes.EquipmentItems;

namespace Scheme_Manager.Symbol
{
    public class SmSymbolViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        private ObservableCollection<SmSymbol> smSymbolItems = new ObservableCollection<SmSymbol>();
        public ObservableCollection<SmSymbol> SmSymbolItems
        {
            get { return smSymbolItems; }
            set
            {
                smSymbolItems = value;
                OnPropertyChanged("SmSymbolItems");
            }
        }

        public SmSymbolViewModel(List<EquipmentItems> equipmentList, List<string> files)
        {
            SmSymbolItems = SymbolMethods.GetSymbols(equipmentList, files);
        }
        public void SmSymbolUpdate(List<EquipmentItems> equipmentList, List<string> files)
        {
            SmSymbolItems = SymbolMethods.GetSymbols(equipmentList, files);
        }

    }
}
