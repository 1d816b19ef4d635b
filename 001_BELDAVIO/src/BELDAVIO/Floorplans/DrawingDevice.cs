/*
 * Holds a device's system name and model, both as plain strings.
 */
namespace BELDAVIO.BELDAVIO.Floorplans
{
   public class DrawingDevice
   { 
      public string Sysname { get; set; }
      public string Model { get; set; }
   }
}
