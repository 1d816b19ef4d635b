/*
 * View model that exposes a bindable collection of file-name wrappers.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace cysaria.VM
{
    public class FilesVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        /// <summary>
        /// Replacing the whole collection raises PropertyChanged so bindings re-read it, while adds
        /// to the current one notify through ObservableCollection.
        /// </summary>
        public ObservableCollection<FileName> FilesCollection
        {
            get { return files; }
            set
            {
                files = value;
                OnPropertyChanged("FilesCollection");
            }
        }
        private ObservableCollection<FileName> files = new ObservableCollection<FileName>();

    }

    /// <summary>
    /// Wraps the string in a property so that XAML bindings can target File.
    /// </summary>
    public class FileName
    {
        public string File { get; set; }
    }
}
