namespace cysaria.Properties
{
    /// <summary>
    /// The user's settings of cysaria: the picture folder, the catalogue folder whose files name the
    /// manufacturers, the last picture size typed, and whether the quick form (no labels) is on.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PathToImageFolder
        {
            get { return ((string)(this["PathToImageFolder"])); }
            set { this["PathToImageFolder"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Users\\Public\\SharedLibrary")]
        public string PathToDatabaseFolder
        {
            get { return ((string)(this["PathToDatabaseFolder"])); }
            set { this["PathToDatabaseFolder"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ImageWidth
        {
            get { return ((string)(this["ImageWidth"])); }
            set { this["ImageWidth"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ImageHeight
        {
            get { return ((string)(this["ImageHeight"])); }
            set { this["ImageHeight"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsSimple
        {
            get { return ((bool)(this["IsSimple"])); }
            set { this["IsSimple"] = value; }
        }
    }
}
