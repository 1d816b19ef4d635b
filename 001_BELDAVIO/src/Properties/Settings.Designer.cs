namespace BELDAVIO.Properties
{
    /// <summary>
    /// The user's settings of BELDAVIO: the order of the comment attributes on a device block
    /// (codes "sys", "pow", "loc", "ip") and which of them are shown ("1") or hidden ("0"), the
    /// block align distance and units, and the preview state of the older WinForms window.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Show")]
        public string BlockPreview
        {
            get { return ((string)(this["BlockPreview"])); }
            set { this["BlockPreview"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>sys</string>\r\n  <string>pow</string>\r\n  <string>loc</string>\r\n  <string>ip</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection GalririoBlockConfiguration
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["GalririoBlockConfiguration"])); }
            set { this["GalririoBlockConfiguration"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>1</string>\r\n  <string>1</string>\r\n  <string>1</string>\r\n  <string>1</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection GalririoBlockHidden
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["GalririoBlockHidden"])); }
            set { this["GalririoBlockHidden"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double GalririoAlignDistance
        {
            get { return ((double)(this["GalririoAlignDistance"])); }
            set { this["GalririoAlignDistance"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GalririoAlignUnitsInches
        {
            get { return ((bool)(this["GalririoAlignUnitsInches"])); }
            set { this["GalririoAlignUnitsInches"] = value; }
        }
    }
}
