namespace Prototype.Properties
{
    /// <summary>
    /// Titles and messages of the system administration window.
    /// </summary>
    internal static class Resources
    {
        internal static string Prototype_SysAdminWindow_tle_00 { get { return " :: System Administration"; } }
        // Marks of the path button: tle_01 while the path is locked, tle_02 while it is edited.
        internal static string Prototype_SysAdminWindow_tle_01 { get { return "Locked"; } }
        internal static string Prototype_SysAdminWindow_tle_02 { get { return "Editing"; } }
        internal static string Prototype_SysAdminWindow_tle_03 { get { return "Select the data store folder."; } }
        internal static string Prototype_SysAdminWindow_tle_04 { get { return "Edit"; } }
        internal static string Prototype_SysAdminWindow_tle_05 { get { return "Cancel"; } }
        internal static string Prototype_SysAdminWindow_tle_06 { get { return "Please enter the host."; } }
        internal static string Prototype_SysAdminWindow_tle_07 { get { return "Please enter the path."; } }
        internal static string Prototype_SysAdminWindow_tle_08 { get { return "Please enter the port."; } }
        internal static string Prototype_SysAdminWindow_tle_09 { get { return "Please enter the user."; } }
        internal static string Prototype_SysAdminWindow_tle_10 { get { return "The user must be a number."; } }
        internal static string Prototype_SysAdminWindow_tle_11 { get { return "Please enter the secret."; } }
        internal static string Prototype_SysAdminWindow_tle_12 { get { return "Please enter the domain."; } }
        internal static string Prototype_SysAdminWindow_tle_13 { get { return "Administrator credentials"; } }
        internal static string Prototype_SysAdminWindow_tle_14 { get { return "The settings have been saved."; } }
        internal static string Prototype_SysAdminWindow_msg_00 { get { return "Please enter the first name."; } }
        internal static string Prototype_SysAdminWindow_msg_01 { get { return "Please enter the last name."; } }
        internal static string Prototype_SysAdminWindow_msg_02 { get { return "Please enter the user name."; } }
        internal static string Prototype_SysAdminWindow_msg_04 { get { return "Please enter the password."; } }
    }
}
