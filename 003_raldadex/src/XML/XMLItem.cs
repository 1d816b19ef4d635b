namespace raldadex.XML
{
    /// <summary>
    /// One conduit model of the catalogue file, as XML.AddNodeToXML writes it and GetXMLItem reads
    /// it back: the model name, its type and system, and its cross-section.
    /// </summary>
    public class XMLItem
    {
        public string Model { get; set; }
        public string Type { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public string System { get; set; }
    }
}
