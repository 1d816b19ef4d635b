namespace BrivoTo
{
    /// <summary>
    /// Класс получившийся в результате присоединения количества к назначению
    /// </summary>
    public class EquipmentAssignmentQuantity
    {
        /// <summary>
        /// Объект назначения
        /// </summary>
        public EquipmentAssignmentClass Class { get; set; }

        /// <summary>
        /// Количество, присоединенное к Назначению
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// Назначение
        /// </summary>
        public string Family { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        public string Description { get; set; }
    }
}
