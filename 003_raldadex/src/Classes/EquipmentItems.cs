/*
 * Represents one equipment row for a data grid, with equality based on seven identifying fields
 * and a by-name indexer for reading any property. Equals and GetHashCode use the same seven
 * properties, so the type behaves consistently as a key in hash-based sets and dictionaries.
 */
using System;
using System.Reflection;
using raldadex.Interfaces;

namespace raldadex.Classes
{
    public class EquipmentItems : IEquatable<EquipmentItems>, IDatagridItem
    {
        public string Type
        {
            get;
            set;
        }

        public string Number
        {
            get;
            set;
        }
        
        public string Sysname
        {
            get;
            set;
        }

        public string Manufacturer
        {
            get;
            set;
        }

        public string Model
        {
            get;
            set;
        }
        
        public string Description
        {
            get;
            set;
        }
        
        public string Quantity
        {
            get;
            set;
        }
        
        public string Power
        {
            get;
            set;
        }
        
        public string Location
        {
            get;
            set;
        }
        
        public string IP
        {
            get;
            set;
        }

        /// <summary>
        /// Number, Description and Quantity are left out, so two rows differing only there count as
        /// equal; string comparisons are ordinal and case-sensitive, and two nulls match.
        /// </summary>
        public bool Equals(EquipmentItems other)
        {
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;

            return string.Equals(Type, other.Type) && string.Equals(Sysname, other.Sysname) && string.Equals(Manufacturer, other.Manufacturer) && string.Equals(Model, other.Model)
                                           && string.Equals(Power, other.Power) && string.Equals(Location, other.Location) &&
                                           string.Equals(IP, other.IP);
        }

        public override int GetHashCode()
        {
            int hashType = Type == null ? 0 : Type.GetHashCode();
            int hashSysname = Sysname == null ? 0 : Sysname.GetHashCode();
            int hashManufacturer = Manufacturer == null ? 0 : Manufacturer.GetHashCode();
            int hashModel = Model == null ? 0 : Model.GetHashCode();
            int hashPower = Power == null ? 0 : Power.GetHashCode();
            int hashLocation = Location == null ? 0 : Location.GetHashCode();
            int hashIp = IP == null ? 0 : IP.GetHashCode();
            // Null fields hash to 0; XOR ignores order, so rows that swap values between two
            // fields share a hash and Equals then tells them apart.
            return hashType ^ hashSysname ^ hashManufacturer ^ hashModel ^ hashPower ^ hashLocation ^ hashIp;
        }

        /// <summary>
        /// Looks up the public property by exact name through reflection; an unknown name leaves pr
        /// null and the GetValue call throws NullReferenceException.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                var myClass = typeof(EquipmentItems);
                var pr = myClass.GetProperty(propertyName);
                return pr.GetValue(this, null);
            }
        }
    }
}
