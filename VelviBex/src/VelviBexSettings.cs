using HWMU;

namespace VelviBex
{
    /// <summary>
    /// Class representing the VelviBex settings
    /// </summary>
    public class VelviBexSettings : Settings
    {
        /// <summary>
        /// Window state info for open/save context help window
        /// </summary>
        public WindowStateInfo ContextHelpWindowStateInfo { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public VelviBexSettings()
        {
            // Created here so the context help window state is never null, even before any stored
            // settings are loaded.
            ContextHelpWindowStateInfo = new WindowStateInfo();
        }
    }

    /// <summary>
    /// Class providing management for the application settings
    /// </summary>
    public static class SettingsManager
    {
        /// <summary>
        /// Static constructor
        /// </summary>
        static SettingsManager()
        {
            // The directory and the default instance must be set before the generic manager is
            // used, which the static constructor guarantees on first access to this class.
            HWMU.SettingsManager<VelviBexSettings>.ApplicationDirectory = @"Homer\VelviBex";
            HWMU.SettingsManager<VelviBexSettings>.ApplicationSettings = new VelviBexSettings();
        }

        /// <summary>
        /// Accessor property for the application settings
        /// </summary>
        public static VelviBexSettings ApplicationSettings
        {
            get
            {
                // Returns whatever the generic manager currently holds, which after start-up may
                // be a loaded instance rather than the default set above.
                return HWMU.SettingsManager<VelviBexSettings>.ApplicationSettings;
            }
        }

        /// <summary>
        /// This method is to be called when the application starts
        /// </summary>
        public static void OnStartup()
        {
            // Must run once when the application starts, before settings are relied on.
            HWMU.SettingsManager<VelviBexSettings>.OnStartup();
        }

        /// <summary>
        /// This method is to be called when the application exits
        /// </summary>
        public static void OnExit()
        {
            // Must run once when the application exits so changes made during the session are
            // handed to the generic manager.
            HWMU.SettingsManager<VelviBexSettings>.OnExit();
        }
    }
}
