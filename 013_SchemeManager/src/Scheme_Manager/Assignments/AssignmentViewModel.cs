using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Assignment = raldadex.Classes.Assignment;

namespace Scheme_Manager.Assignments
{
    /// <summary>
    /// The Assignments tab's data: the equipment assignments found in the drawing.
    /// </summary>
    public class AssignmentViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        private ObservableCollection<Assignment> assignmentItems = new ObservableCollection<Assignment>();

        public ObservableCollection<Assignment> AssignmentItems
        {
            get { return assignmentItems; }
            set { assignmentItems = value; OnPropertyChanged(); }
        }

        public AssignmentViewModel()
        {
            UpdateAssignments();
        }

        /// <summary>
        /// Rereads the assignments from the active drawing, replacing the collection.
        /// </summary>
        public void UpdateAssignments()
        {
            AssignmentItems = AssignmentMethods.GetAssignments("GALRIRIOEquipmentAssignment");
        }
    }
}
