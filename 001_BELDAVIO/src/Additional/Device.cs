/*
 * Carries one device's catalogue data between the SQLite lookup and the drawing code.
 * SQLite.GetDeviceInfo fills most properties from one table row. INs and OUTs hold the raw
 * connector strings that BlockCalculations.GetConnectors parses, and Power holds the parsed
 * wattage that CanvasDraw prints with " W".
 */
using System.Collections.Generic;

namespace BELDAVIO.Additional
{
   /// <summary>
   /// Класс, представляющий устройство
   /// </summary>
   public class Device
   {
      public string Manufacturer { get; set; }
      public string Model { get; set; }
      public string Sysname { get; set; }
      public string INs { get; set; }
      public string OUTs { get; set; }
      public double Power { get; set; }
      public string PowerString { get; set; }
      public string SoftOptions { get; set; }
      public List<string> SoftOptionsList { get; set; }
      public string BlockForm { get; set; }
      public string HardOptions { get; set; }
      public List<string> HardOptionsList { get; set; }
      public string FullName { get; set; }
      public string BlockName { get; set; }
      public string User { get; set; }
      public string Location { get; set; }
      public string IP { get; set; }
      public string Comment { get; set; }
   }
}
