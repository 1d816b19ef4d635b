/*
 * Describes a placed drawing symbol: its CAD entity's ObjectId, drawing name, device, location and
 * note, plus scale, rotation, file and state kept as strings.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace BELDAVIO.BELDAVIO.Floorplans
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
      public string State { get; set; }
   }
}
