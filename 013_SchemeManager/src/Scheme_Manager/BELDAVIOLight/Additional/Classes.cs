/*
 * Plain data holders with no behavior: a device record, a connector, soft and hard option rows,
 * and a set of replacement values with the object ids they apply to.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;

namespace Scheme_Manager.BELDAVIOLight.Additional
{
    /// <summary>
    /// SQLite.GetDeviceInfo fills the fields from Manufacturer to Comment. It stores the Power
    /// column parsed as a number, the Type column in BlockForm and the Options_Hard column in
    /// HardOptions.
    /// </summary>
    public class Device
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Sysname { get; set; }
        public string INs { get; set; }
        public string OUTs { get; set; }
        public double Power { get; set; }
        public string PowerString { get; set; }
        public string SoftOptions { get; set; }
        public List<string> SoftOptionsList { get; set; }
        public string BlockForm { get; set; }
        public string HardOptions { get; set; }
        public List<string> HardOptionsList { get; set; }
        /// <summary>
        /// GetDeviceInfo builds FullName from the manufacturer and model that were requested, and
        /// BlockName from the values read back; each gets the suffix _1.
        /// </summary>
        public string FullName { get; set; }
        public string BlockName{ get; set; }
        public string User { get; set; }
        public string Location { get; set; }
        public string IP { get; set; }
        public string Comment { get; set; }
    }

    public class Connector
    {
        public string Layer { get; set; }
        public string Quantity { get; set; }
        public string ConnectorInfo { get; set; }
        public string Description { get; set; }
    }

    public class SoftOption
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OptName { get; set; }
        public string Comment { get; set; }
    }

    public class HardOption
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OptName { get; set; }
        public string Comment { get; set; }
        public string INs { get; set; }
        public string OUTs { get; set; }
        public string Power { get; set; }
    }

    public class SIforReplace
    {
        public string siSysname;
        public string siLocation;
        public string siIP;
        public List<ObjectId> ids;
        public Dictionary<ObjectId, string> siDic;
    }
}
