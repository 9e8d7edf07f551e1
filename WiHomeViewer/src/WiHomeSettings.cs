namespace WiHomeViewer
{
    /// <summary>
    /// Settings of WiHomeViewer, kept in "Homer\WiHomeViewer" under the user's application-data
    /// folder
    /// </summary>
    public class WiHomeSettings : HWMU.Settings
    {
        /// <summary>
        /// Static constructor: sets the directory and the default settings before first use
        /// </summary>
        static WiHomeSettings()
        {
            HWMU.SettingsManager<WiHomeSettings>.ApplicationDirectory = @"Homer\WiHomeViewer";
            HWMU.SettingsManager<WiHomeSettings>.ApplicationSettings = new WiHomeSettings();
        }

        /// <summary>
        /// The settings in use
        /// </summary>
        public static WiHomeSettings ApplicationSettings
        {
            get { return HWMU.SettingsManager<WiHomeSettings>.ApplicationSettings; }
        }

        /// <summary>
        /// Loads the settings; to be called when the program starts
        /// </summary>
        public static void OnStartup()
        {
            HWMU.SettingsManager<WiHomeSettings>.OnStartup();
        }

        /// <summary>
        /// Saves the settings; to be called when the program exits
        /// </summary>
        public static void OnExit()
        {
            HWMU.SettingsManager<WiHomeSettings>.OnExit();
        }
    }
}
