/*
 * Holds one equipment row read from a drawing block, with every text field a string. BlockId keeps
 * the block reference's object id so the row can be tied back to the drawing.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace Scheme_Manager
{
    public class GalririoItem
    {
        public string Type { get; set; }
        public string Sysname { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Description { get; set; }
        public string Quantity { get; set; }
        public string Power { get; set; }
        public string IP { get; set; }
        public string Location { get; set; }
        public string Note { get; set; }
        public string Rack { get; set; }
        public ZwSoft.ZwCAD.DatabaseServices.ObjectId BlockId { get; set; }
    }
}
