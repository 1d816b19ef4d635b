using ZwSoft.ZwCAD.DatabaseServices;

namespace BrivoTo
{
    /// <summary>
    /// Класс Назначение (Противоположность класса Объект назначения, EquipmentAssignmentClass)
    /// </summary>
    public class Assignment
    {
        public string Family { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Quantity is kept as text here, unlike EquipmentAssignmentQuantity, where it is an int.
        /// </summary>
        public string Quantity { get; set; }

        /// <summary>
        /// ObjectId of the related drawing object.
        /// </summary>
        public ObjectId ID { get; set; }
    }
}
