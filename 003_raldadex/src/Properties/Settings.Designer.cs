namespace raldadex.Properties
{
    /// <summary>
    /// The user's settings of the floor-plans window: the conduit XML file and the folder of symbol
    /// drawings last chosen, kept between sessions.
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
        public string PathToXMLRoutes
        {
            get { return ((string)(this["PathToXMLRoutes"])); }
            set { this["PathToXMLRoutes"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PathToDWGFolder
        {
            get { return ((string)(this["PathToDWGFolder"])); }
            set { this["PathToDWGFolder"] = value; }
        }
    }
}
