/*
 * Two plain property bags. CableRoute holds one route's drawing object id and its text fields, and
 * PeriodicComponentClass holds model, period and quantity strings.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace Scheme_Manager.Floorplans
{
    public class CableRoute
    {
        public ObjectId ObjectId { get; set; }
        public string UniqueId { get; set; }
        public string Model { get; set; }
        public string Length { get; set; }
        public string File { get; set; }
    }

    public class PeriodicComponentClass
    {
        public string Model { get; set; }
        public string Period { get; set; }
        public string Quantity { get; set; }
    }
}
