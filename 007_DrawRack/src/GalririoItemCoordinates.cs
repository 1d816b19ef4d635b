using System.Collections.Generic;

namespace DrawRack
{
    /// <summary>
    /// One row of the schematic's coordinates export (a device, option, panel, rack, cable or
    /// cable label at X, Y), as 001's schematic import reads it and places it into the rack views.
    /// </summary>
    public class GalririoItemCoordinates
    {
        public string Type { get; set; }
        public string Counter { get; set; }
        public string Sysname { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Description { get; set; }
        public List<string> Filters { get; set; } = new List<string>();
        public double X { get; set; }
        public double Y { get; set; }
        public string Location { get; set; }
        public string IP { get; set; }
        public string Power { get; set; }
    }
}
