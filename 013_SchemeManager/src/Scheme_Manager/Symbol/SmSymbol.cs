/*
 * Data shapes for comparing symbols. Symbol holds one floorplan block's attribute texts, its
 * object id and its source file. SmSymbol pairs a schematic item's name, model and location with
 * the matching floorplan values and a Status text.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace Scheme_Manager.Symbol
{
    public class Symbol
    {
        public string DWGName { get; set; }
        public ObjectId ObjectId { get; set; }
        public string Sysname { get; set; }
        public string Model { get; set; }
        public string Location { get; set; }
        public string Note { get; set; }
        public string Scale { get; set; }
        public string RotateAngle { get; set; }
        public string File { get; set; }
    }

    public class SmSymbol
    {
        public string SchematicSysname { get; set; }
        public string SchematicFullModel { get; set; }
        public string SchematicLocation { get; set; }
        public string FloorplanSysname { get; set; }
        public string FloorplanFullModel { get; set; }
        public string FloorplanLocation { get; set; }
        public string FloorplanFile { get; set; }
        public string Status { get; set; }
    }
}
