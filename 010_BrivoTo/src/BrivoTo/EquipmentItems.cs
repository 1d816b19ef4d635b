/*
 * Holds one equipment row as text fields, compares rows by value and lets a datagrid read any
 * property by name through the indexer. Equality and hashing use the same seven fields (Type,
 * Sysname, Manufacturer, Model, Power, Location, IP), so hash-based collections agree with Equals.
 * Number, Description and Quantity play no part: two rows that differ only in these count as
 * equal.
 */
using System;
using raldadex.Interfaces;

namespace BrivoTo
{
    /// <summary>
    /// Класс оборудований (устройств, компонентов, etc)
    /// </summary>
    public class EquipmentItems : IEquatable<EquipmentItems>, IDatagridItem
    {
        /// <summary>
        /// Тип устройства
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Номер устройства на стойке
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Системное имя устройства
        /// </summary>
        public string Sysname { get; set; }

        /// <summary>
        /// Поставщик устройства
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// Модель устройства
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Описание устройства
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Количество устройств
        /// </summary>
        public string Quantity { get; set; }

        /// <summary>
        /// Мощность устройства
        /// </summary>
        public string Power { get; set; }

        /// <summary>
        /// Местоположение устройства
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// IP-адрес устройства
        /// </summary>
        public string IP { get; set; }

        //Реализация интерфейса IEquatable
        public bool Equals(EquipmentItems other)
        {
            // A null argument yields false instead of throwing.
            if (other == null)
                return false;

            // Same instance needs no field-by-field comparison.
            if (Object.ReferenceEquals(this, other))
                return true;

            // Static string.Equals compares ordinally and case-sensitively, and two nulls count as
            // equal, so rows with matching missing fields still match.
            return
                string.Equals(this.Type, other.Type) &&
                string.Equals(this.Sysname, other.Sysname) &&
                string.Equals(this.Manufacturer, other.Manufacturer) &&
                string.Equals(this.Model, other.Model) &&
                string.Equals(this.Power, other.Power) &&
                string.Equals(this.Location, other.Location) &&
                string.Equals(this.IP, other.IP);
        }

        //Реализация IEquatable
        public override int GetHashCode()
        {
            // A null field contributes 0, matching how Equals treats two nulls as equal.
            int hashType = Type == null ? 0 : Type.GetHashCode();
            int hashSysname = Sysname == null ? 0 : Sysname.GetHashCode();
            int hashManufacturer = Manufacturer == null ? 0 : Manufacturer.GetHashCode();
            int hashModel = Model == null ? 0 : Model.GetHashCode();
            int hashPower = Power == null ? 0 : Power.GetHashCode();
            int hashLocation = Location == null ? 0 : Location.GetHashCode();
            int hashIP = IP == null ? 0 : IP.GetHashCode();

            // XOR is order-insensitive, so rows with swapped values, for example Type "A" and
            // Model "B" against Type "B" and Model "A", share a hash; Equals still tells them
            // apart.
            return hashType ^ hashSysname ^ hashManufacturer ^ hashModel ^ hashPower ^ hashLocation ^ hashIP;
        }

        public object this[string propertyName]
        {
            get
            {
                Type type = typeof(EquipmentItems);
                // GetProperty matches the public property name exactly; an unknown name returns
                // null, and the next line then throws.
                System.Reflection.PropertyInfo property = type.GetProperty(propertyName);
                return property.GetValue(this, null);
            }
        }
    }
}
