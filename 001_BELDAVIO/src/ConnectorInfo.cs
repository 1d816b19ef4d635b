/*
 * Holds the values read for one connector of a drawing block. Every property starts null, and
 * GetConnectorInfo fills only those that its block type uses.
 */
using System.Collections.Generic;

namespace BELDAVIO
{
    public class ConnectorInfo
    {
        public string Sysname { get; set; }
        public string Location { get; set; }
        public string Connector { get; set; }
        public string Description { get; set; }
        public string FullModel { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Quantity { get; set; }
        public string Layer { get; set; }
        public string Power { get; set; }
        public string IP { get; set; }
        /// <summary>
        /// SoftOptions and HardOptions are filled only for device blocks.
        /// </summary>
        public List<string> SoftOptions { get; set; }
        public List<string> HardOptions { get; set; }
        public ConnectorInfo()
        {

        }
    }
}
