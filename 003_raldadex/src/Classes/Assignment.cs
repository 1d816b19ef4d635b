/*
 * Holds one assignment entry as text fields for family, description and quantity, plus the
 * ObjectId of the drawing object it refers to.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace raldadex.Classes
{
    public class Assignment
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
        
        public ObjectId ID
        {
            get;
            set;
        }
    }
}
