namespace raldadex.Interfaces
{
    /// <summary>
    /// A row of an equipment grid (EquipmentItems here and in 010): grid code reads any of its
    /// properties by name.
    /// </summary>
    public interface IDatagridItem
    {
        object this[string propertyName] { get; }
    }
}
