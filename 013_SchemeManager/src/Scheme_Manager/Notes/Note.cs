namespace Scheme_Manager.Notes
{
    /// <summary>
    /// A device's note, as NoteModel reads it from the drawing.
    /// </summary>
    public class Note
    {
        public string Sysname { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Text { get; set; }
    }
}
