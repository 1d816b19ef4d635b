/*
 * Plain data holders with public settable properties and no logic. GalririoItem keeps every field
 * as a string, quantity and IP included. GalririoItemHeader pairs a column position and header
 * text with a usage flag, all set through its constructor.
 */
using System;

namespace raldadex.Classes
{
    public class GalririoItem
    {
        public string Type { get; set; }
        public string Sysname { get; set; }
        public string Description { get; set; }
        public string Model { get; set; }
        public string Location { get; set; }
        public string Quantity { get; set; }
        public string IP { get; set; }
        public string Power { get; set; }
    }
    public class GalririoItemHeader
    {

        public GalririoItemHeader(int position, string header,bool usage)
        {
            HeaderPosition = position;
            HeaderText = header;
            HeaderUsage = usage;
        }
        public int HeaderPosition { get; set; }
        public string HeaderText { get; set; }

        public bool HeaderUsage { get; set; }
    }
}
