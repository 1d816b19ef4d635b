/*
 * Holds an equipment assignment's family, description and quantity as text, and pairs such an
 * entry with a counted quantity in EquipmentAssignmentQuantity.
 */
using raldadex.Interfaces;

namespace raldadex.Classes
{
    public class EquipmentAssignmentClass
    {
        public string Family
        {
            get;
            set;
        }
        
        public string Description
        {
            get;
            set;
        }
        
        public string Quantity
        {
            get;
            set;
        }
    }

    public class EquipmentAssignmentQuantity
    {
        public EquipmentAssignmentClass Class
        {
            get;
            set;
        }

        /// <summary>
        /// An integer count, unlike the text Quantity of EquipmentAssignmentClass.
        /// </summary>
        public int Quantity
        {
            get;
            set;
        }
        
        public string Family
        {
            get;
            set;
        }
        
        public string Description
        {
            get;
            set;
        }
    }
}
