namespace DrawRack.Properties
{
    /// <summary>
    /// The user's settings of DrawRack: the card text size and width factor that TextPropertiesWPF
    /// offers and saves.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double TextSize
        {
            get { return ((double)(this["TextSize"])); }
            set { this["TextSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double WidthFactor
        {
            get { return ((double)(this["WidthFactor"])); }
            set { this["WidthFactor"] = value; }
        }
    }
}
