namespace BrivoTo
{
    /// <summary>
    /// Класс, обозначающий объект назначения (Противоположность класса Назначение, Assignment)
    /// </summary>
    public class EquipmentAssignmentClass
    {
        /// <summary>
        /// Семейство
        /// </summary>
        public string Family { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Количество
        /// </summary>
        public string Quantity { get; set; }
    }
}
