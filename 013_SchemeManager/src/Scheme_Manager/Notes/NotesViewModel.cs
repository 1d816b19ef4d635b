/*
 * Holds the notes list for binding. The constructor and NotesViewModelUpdate both rebuild it from
 * the equipment list through NoteModel.GetNotes, which reads the active drawing. Each call assigns
 * a whole new collection, so bound views rebind through the NotesItems notification.
 */
using EquipmentItems = raldadex.Classes.EquipmentItems;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Scheme_Manager.Notes
{
    public class NotesViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        private ObservableCollection<Note> notesItems = new ObservableCollection<Note>();
        public ObservableCollection<Note> NotesItems
        {
            get { return notesItems; }
            set 
            { 
                notesItems = value;
                // The name is passed explicitly, so renaming the property also requires changing
                // this string.
                OnPropertyChanged("NotesItems");
            }
        }

        public NotesViewModel(List<EquipmentItems> equipmentList)
        {
            NotesItems = NoteModel.GetNotes(equipmentList);
        }
        public void NotesViewModelUpdate(List<EquipmentItems> equipmentList)
        {
            NotesItems = NoteModel.GetNotes(equipmentList);
        }

    }
}
