/*
 * Holds plain data: DrawingDevice pairs a block's SYSNAME and MODEL values, and Symbol carries one
 * floor-plan block's attributes with its source file, object id, block name and the State set by
 * the floor-plan check.
 */
using System.Windows;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using static BELDAVIO.BELDAVIO.Floorplans.Floorplans;

namespace BELDAVIO.BELDAVIO
{
    public class DrawingDevice
    {
        public string Sysname { get; set; }
        public string Model { get; set; }
    }
    public class Symbol
    {
        public string File { get; set; }
        public ObjectId ObjectId { get; set; }
        public string Model { get; set; }
        public string Sysname { get; set; }
        public string Location { get; set; }
        public string Note { get; set; }
        public string Scale { get; set; }
        public string State { get; set; }
        public string DWGName { get; set; }
    }
}
