/*
 * Holds the placement and the attribute texts FindRackVersions reads from one rack block
 * reference, keeping Depth and Size as the stored strings.
 */
using DatabaseServices = ZwSoft.ZwCAD.DatabaseServices;
using Geometry = ZwSoft.ZwCAD.Geometry;

namespace Scheme_Manager.Racks
{
    public class Rack
    {
        public string Name { get; set; }
        public string Depth { get; set; }
        public string Width { get; set; }
        public string View { get; set; }
        public string Size { get; set; }
        public DatabaseServices.ObjectId ObjId { get; set; }
        public Geometry.Point3d InsertPoint { get; set; }
    }
}
