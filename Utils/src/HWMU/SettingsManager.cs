using System;
using System.IO;
using System.Xml.Serialization;

namespace HWMU
{
    /// <summary>
    /// Loads the settings of an application from its settings file when it starts and saves them
    /// when it exits. The file lies in ApplicationDirectory under the user's application-data
    /// folder; a rooted ApplicationDirectory is used as it is.
    /// </summary>
    public static class SettingsManager<T> where T : Settings, new()
    {
        /// <summary>
        /// Name of the settings file inside the application directory
        /// </summary>
        public const string SettingsFileName = "Settings.xml";

        /// <summary>
        /// Directory of the application below the application-data folder, e.g. "Homer\VelviBex"
        /// </summary>
        public static string ApplicationDirectory { get; set; }

        /// <summary>
        /// The settings in use: the default instance until OnStartup has loaded the file
        /// </summary>
        public static T ApplicationSettings { get; set; }

        /// <summary>
        /// Full path of the settings file
        /// </summary>
        public static string SettingsFilePath
        {
            get
            {
                string directory = (ApplicationDirectory ?? "").Replace('\\', Path.DirectorySeparatorChar);
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), directory, SettingsFileName);
            }
        }

        /// <summary>
        /// Loads the settings file. When it is missing or cannot be read, the current (default)
        /// settings stay in use.
        /// </summary>
        public static void OnStartup()
        {
            if (ApplicationSettings == null)
                ApplicationSettings = new T();

            string path = SettingsFilePath;
            if (!File.Exists(path))
                return;

            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    T loaded = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                    if (loaded != null)
                        ApplicationSettings = loaded;
                }
            }
            catch (Exception)
            {
                // An unreadable file leaves the defaults; OnExit writes a fresh one.
            }
        }

        /// <summary>
        /// Saves the current settings into the settings file, creating its directory
        /// </summary>
        public static void OnExit()
        {
            if (ApplicationSettings == null)
                return;

            string path = SettingsFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, ApplicationSettings);
            }
        }
    }
}
