namespace Scheme_Manager.Properties
{
    /// <summary>
    /// The user's settings of SchemeManager: the floor-plan drawings the window syncs with.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection floor_plans
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["floor_plans"])); }
            set { this["floor_plans"] = value; }
        }
    }
}
