namespace Scheme_Manager.CableList
{
    /// <summary>
    /// One cable of the cable list, as CableListModel reads it from the report labels: its number,
    /// both ends and its type and length. CableColor is "Yellow" when a connector is used twice.
    /// </summary>
    public class CableListItem
    {
        public string CableNumber { get; set; }
        public string SysnameOut { get; set; }
        public string ConnectorOut { get; set; }
        public string PortOut { get; set; }
        public string LocationOut { get; set; }
        public string ModelOut { get; set; }
        public string SysnameIn { get; set; }
        public string ConnectorIn { get; set; }
        public string PortIn { get; set; }
        public string LocationIn { get; set; }
        public string ModelIn { get; set; }
        public string CableType { get; set; }
        public string CableLength { get; set; }
        public string CableColor { get; set; }
    }
}
