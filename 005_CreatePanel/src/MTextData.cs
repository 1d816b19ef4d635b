namespace CreatePanel
{
    /// <summary>
    /// These are text values with coordinates. FlippedTerm reads entries 0 to 2 by position.
    /// </summary>
    public class MTextData//class for the MText information
    {
        public string Text { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }
}
