namespace HWMU
{
    /// <summary>
    /// Base class of the settings an application keeps in its settings file
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Window state info of the application's main window
        /// </summary>
        public WindowStateInfo MainWindowStateInfo { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Settings()
        {
            MainWindowStateInfo = new WindowStateInfo();
        }
    }
}
