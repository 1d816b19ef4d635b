/*
 * One equipment row: family, description and quantity, all kept as strings.
 */
namespace equipment_assignment
{
    public class EquipmentAssignmentClass
    {
        public string Family { get; set; }
        public string Description { get; set; }
        public string Quantity { get; set; }
    }
}
