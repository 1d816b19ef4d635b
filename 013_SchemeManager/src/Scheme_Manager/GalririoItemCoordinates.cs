using System.Collections.Generic;

namespace Scheme_Manager
{
    /// <summary>
    /// An item of the coordinates export with its connector layers (Filters) and its point.
    /// </summary>
    public class GalririoItemCoordinates
    {
        public GalririoItem Item { get; set; }
        public List<string> Filters { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// An arrow or feather of a cable: its cable, its start point, the side it opens to and
    /// whether it leaves (OUT) or enters (IN) the device it starts in.
    /// </summary>
    public class FeatherArrowInfo
    {
        public string CableName { get; set; }
        public string Type { get; set; }
        public double StartX { get; set; }
        public double StartY { get; set; }
        public string Position { get; set; }
        public string Direction { get; set; }
    }
}
