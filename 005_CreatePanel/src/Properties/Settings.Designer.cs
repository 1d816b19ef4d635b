namespace CreatePanel.Properties
{
    /// <summary>
    /// The user's settings of CreatePanel: the connector library that the termination panel tab
    /// lists, searches, adds to, removes from, imports and exports.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection Connectors_collection
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["Connectors_collection"])); }
            set { this["Connectors_collection"] = value; }
        }
    }
}
