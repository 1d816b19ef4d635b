/*
 * Holds one drawing symbol as text fields plus the ObjectId of the drawing object it stands for.
 */
using System.Runtime.CompilerServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace raldadex.Classes;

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
}
