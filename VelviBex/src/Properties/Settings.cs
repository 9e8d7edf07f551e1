using System.Collections.Specialized;
using System.Configuration;

namespace VelviBex.Properties
{
    /// <summary>
    /// User settings of VelviBex, kept per user and program version in user.config. Upgrade copies
    /// the values of the previous version over when a new version starts for the first time.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The settings instance the program uses
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Folder holding the user's projects
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string WorkingDirectory
        {
            get { return (string)this["WorkingDirectory"]; }
            set { this["WorkingDirectory"] = value; }
        }

        /// <summary>
        /// Path of the project opened last
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastProject
        {
            get { return (string)this["LastProject"]; }
            set { this["LastProject"] = value; }
        }

        /// <summary>
        /// Whether the project opened last is loaded again at start
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LoadLastProject
        {
            get { return (bool)this["LoadLastProject"]; }
            set { this["LoadLastProject"] = value; }
        }

        /// <summary>
        /// Serialized connection data of the controllers connected last, newest first
        /// </summary>
        [UserScopedSetting]
        public StringCollection LastConnectedProjects
        {
            get { return (StringCollection)this["LastConnectedProjects"]; }
            set { this["LastConnectedProjects"] = value; }
        }

        /// <summary>
        /// Turns the UPnP search for controllers off
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DisableUPnP
        {
            get { return (bool)this["DisableUPnP"]; }
            set { this["DisableUPnP"] = value; }
        }

        /// <summary>
        /// Version of the program that saved these settings last
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastApplicationVersion
        {
            get { return (string)this["LastApplicationVersion"]; }
            set { this["LastApplicationVersion"] = value; }
        }

        /// <summary>
        /// Address of the last LAN connection, "a.b.c.d:port"
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastPCBConnectionIP
        {
            get { return (string)this["LastPCBConnectionIP"]; }
            set { this["LastPCBConnectionIP"] = value; }
        }

        /// <summary>
        /// MAC address of the last connection by MAC, "AA-BB-CC-DD-EE-FF:port"
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastPCBConnectionMAC
        {
            get { return (string)this["LastPCBConnectionMAC"]; }
            set { this["LastPCBConnectionMAC"] = value; }
        }

        /// <summary>
        /// Whether the connection authorization key is remembered
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LastRememberMeForAuthKey
        {
            get { return (bool)this["LastRememberMeForAuthKey"]; }
            set { this["LastRememberMeForAuthKey"] = value; }
        }

        /// <summary>
        /// The remembered connection authorization key (Base64)
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastConnectionAuthorizationKey
        {
            get { return (string)this["LastConnectionAuthorizationKey"]; }
            set { this["LastConnectionAuthorizationKey"] = value; }
        }

        /// <summary>
        /// Protocols chosen in the add-module dialog
        /// </summary>
        [UserScopedSetting]
        public StringCollection Protocols
        {
            get { return (StringCollection)this["Protocols"]; }
            set { this["Protocols"] = value; }
        }
    }
}
