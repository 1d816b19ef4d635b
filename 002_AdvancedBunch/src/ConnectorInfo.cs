/*
 * Plain data holder for a connector's system name, location, connector label, description and
 * model.
 */
namespace AdvancedBunch
{
    public class ConnectorInfo
    {
        public string Sysname { get; set; }
        public string Location { get; set; }
        public string Connector { get; set; }
        public string Description { get; set; }
        public string Model { get; set; }
    }
}
