using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.IO.IsolatedStorage;

namespace equipment_assignment
{
    /// <summary>
    /// Source for the grid. Every update replaces the whole collection and raises EquipAssigns so
    /// the binding picks up the new instance.
    /// </summary>
    public class EquipmentAssignmentViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "") { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop)); }

        private ObservableCollection<EquipmentAssignmentClass> equipAssigns = new ObservableCollection<EquipmentAssignmentClass>();
        public ObservableCollection<EquipmentAssignmentClass> EquipAssigns
        {
            get { return equipAssigns; }

            set
            {
                equipAssigns = value;
                OnPropertyChanged("EquipAssigns");
            }
        }

        public EquipmentAssignmentViewModel()
        {
            EquipAssigns = XML.ReadEverythingFrom(equipment_assignment.Properties.Settings.Default.AssignmentFile);
        }
        public void ViewModelUpdate()
        {
            EquipAssigns = XML.ReadEverythingFrom(equipment_assignment.Properties.Settings.Default.AssignmentFile);
        }

        /// <summary>
        /// Always rereads the file, then filters. A filter of "No Filter" means any family; null or
        /// empty text means any description. Family must match exactly. Description matches as a
        /// case-insensitive substring, e.g. "pump" matches "Water Pump 2".
        /// </summary>
        public void UpdateWithFilter(string filter, string text)
        {
            if(filter=="No Filter" && string.IsNullOrEmpty(text))
            {
                EquipAssigns = XML.ReadEverythingFrom(equipment_assignment.Properties.Settings.Default.AssignmentFile);
            }
            else if (filter!="No Filter" && string.IsNullOrEmpty(text))
            {
                EquipAssigns = XML.ReadEverythingFrom(equipment_assignment.Properties.Settings.Default.AssignmentFile);

                // Filters the freshly read list, so the grid is given the full list first and then
                // the filtered copy.
                List<EquipmentAssignmentClass> allequipments = EquipAssigns.Where(x => x.Family == filter).ToList();
                ObservableCollection<EquipmentAssignmentClass> newEquipAssigns = new ObservableCollection<EquipmentAssignmentClass>();
                foreach (EquipmentAssignmentClass ass in allequipments)
                    newEquipAssigns.Add(ass);
                EquipAssigns = newEquipAssigns;

            }
            else if (filter=="No Filter" && !string.IsNullOrEmpty(text))
            {
                EquipAssigns = XML.ReadEverythingFrom(equipment_assignment.Properties.Settings.Default.AssignmentFile);

                List<EquipmentAssignmentClass> allequipments = EquipAssigns.Where(x => x.Description.ToLower().Contains(text.ToLower())).ToList();
                ObservableCollection<EquipmentAssignmentClass> newEquipAssigns = new ObservableCollection<EquipmentAssignmentClass>();
                foreach (EquipmentAssignmentClass ass in allequipments)
                    newEquipAssigns.Add(ass);
                EquipAssigns = newEquipAssigns;

            }
            else
            {
                EquipAssigns = XML.ReadEverythingFrom(equipment_assignment.Properties.Settings.Default.AssignmentFile);

                // Both conditions must hold: the exact family and the description text.
                List<EquipmentAssignmentClass> allequipments = EquipAssigns.Where(x => x.Description.ToLower().Contains(text.ToLower()) && x.Family == filter).ToList();
                ObservableCollection<EquipmentAssignmentClass> newEquipAssigns = new ObservableCollection<EquipmentAssignmentClass>();
                foreach (EquipmentAssignmentClass ass in allequipments)
                    newEquipAssigns.Add(ass);
                EquipAssigns = newEquipAssigns;
            }
        }
    }
}
