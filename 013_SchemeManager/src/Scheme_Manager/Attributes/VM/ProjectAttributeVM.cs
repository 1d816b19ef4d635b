/*
 * Builds and holds the list of project attributes shown to the user, with one row per equipment
 * item that has a non-empty Sysname, copying its Sysname, Manufacturer and Model. The constructor
 * and ProjectAttributeVMUpdate both rebuild the whole collection through the static
 * GetProjectAttributes. Each assigns the result through the ProjectAttributeItems setter, which
 * raises PropertyChanged so a bound view switches to the new collection instance.
 */
using Scheme_Manager.Attributes.Classes;
using EquipmentItems = raldadex.Classes.EquipmentItems;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Scheme_Manager.Attributes.VM
{
    //Вьюмодель для атрибутов - проекта
    public class ProjectAttributeVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills prop with the calling member's name, so the setter below reports
        /// ProjectAttributeItems without passing a string.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        private ObservableCollection<ProjectAttributeItem> projectAttributeItems = new ObservableCollection<ProjectAttributeItem>();

        public ObservableCollection<ProjectAttributeItem> ProjectAttributeItems
        {
            get { return projectAttributeItems; }
            // Only replacing the whole collection raises this notification; items added to or
            // removed from the current instance are reported by the ObservableCollection itself.
            set { projectAttributeItems = value; OnPropertyChanged(); }
        }

        public ProjectAttributeVM(List<EquipmentItems> equipmentList)
        {
            ProjectAttributeItems = GetProjectAttributes(equipmentList);
        }

        /// <summary>
        /// Обновление окна
        /// </summary>
        /// <param name="equipmentList">Список оборудования - для выбора туда атрибутов</param>
        public void ProjectAttributeVMUpdate(List<EquipmentItems> equipmentList)
        {
            ProjectAttributeItems = GetProjectAttributes(equipmentList);
        }

        /// <summary>
        /// Получить атрибуты проекта
        /// </summary>
        /// <param name="equipmentList">Список оборудования - из него получим атрибуты оборудования для проекта</param>
        /// <returns></returns>
        public static ObservableCollection<ProjectAttributeItem> GetProjectAttributes(List<EquipmentItems> equipmentList)
        {
            ObservableCollection<ProjectAttributeItem> projectAttributes = new ObservableCollection<ProjectAttributeItem>();

            // Items with a null or empty Sysname are skipped. For example, three items where one
            // has an empty Sysname give two rows, and an empty list gives an empty collection.
            foreach (EquipmentItems eqItem in equipmentList)
            {
                if (!string.IsNullOrEmpty(eqItem.Sysname))
                {
                    ProjectAttributeItem item = new ProjectAttributeItem();
                    item.Sysname = eqItem.Sysname;
                    item.Manufacturer = eqItem.Manufacturer;
                    item.Model = eqItem.Model;

                    projectAttributes.Add(item);
                }
            }

            return projectAttributes;
        }

    }
}
