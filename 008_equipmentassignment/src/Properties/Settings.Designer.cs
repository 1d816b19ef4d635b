namespace equipment_assignment.Properties
{
    /// <summary>
    /// The user's settings of EquipmentAssignment: the folder of the assignment catalogue and the
    /// catalogue file in it, which the window creates when missing.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Users\\Public\\SharedLibrary")]
        public string AssignmentFolder
        {
            get { return ((string)(this["AssignmentFolder"])); }
            set { this["AssignmentFolder"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Users\\Public\\SharedLibrary\\Assignments.xml")]
        public string AssignmentFile
        {
            get { return ((string)(this["AssignmentFile"])); }
            set { this["AssignmentFile"] = value; }
        }
    }
}
