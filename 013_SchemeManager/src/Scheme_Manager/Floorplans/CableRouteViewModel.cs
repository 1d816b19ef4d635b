/*
 * Keeps a bindable collection of cable routes built from a list of files. The constructor and
 * CableRouteUpdate both call CableRoutesMethods.GetCableRoutes and assign a new collection, so
 * bound views refresh through the CableRouteItems change notification and items are never edited
 * in place.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Scheme_Manager.Floorplans
{
    public class CableRouteViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        private ObservableCollection<CableRoute> cableRouteItems = new ObservableCollection<CableRoute>();
        public ObservableCollection<CableRoute> CableRouteItems
        {
            get { return cableRouteItems; }
            set
            {
                cableRouteItems = value;
                // The setter passes the name explicitly, so the CallerMemberName default is not
                // used here and this string must be changed if the property is renamed.
                OnPropertyChanged("CableRouteItems");
            }
        }

        public CableRouteViewModel(List<string> files) 
        {
            CableRouteItems = CableRoutesMethods.GetCableRoutes(files);
        }
        public void CableRouteUpdate(List<string> files)
        {
            CableRouteItems = CableRoutesMethods.GetCableRoutes(files);
        }
    }
}
