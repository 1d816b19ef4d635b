/*
 * Exposes the cable list to a bound view. The constructor and CableListUpdate both replace
 * CableListsItems with a fresh collection from CableListModel.SetSourceToCableList. The setter
 * then raises PropertyChanged so the view rebinds to the new instance.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Scheme_Manager.CableList
{
    public class CableListViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        private ObservableCollection<CableListItem> cableListItems = new ObservableCollection<CableListItem>();

        public ObservableCollection<CableListItem> CableListsItems
        {
            get { return cableListItems; }
            // CallerMemberName reports the name CableListsItems, which bindings must use exactly.
            set { cableListItems = value; OnPropertyChanged(); }
        }

        public CableListViewModel()
        {
            CableListsItems = CableListModel.SetSourceToCableList();
        }

        public void CableListUpdate()
        {
            CableListsItems = CableListModel.SetSourceToCableList();
        }

    }
}
