using System;
using System.Windows;

namespace WiHomeViewer
{
    /// <summary>
    /// Start of WiHomeViewer: loads the settings, shows the main window until it closes and saves
    /// the settings
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            WiHomeSettings.OnStartup();
            new App().Run(new MainWindow());
            WiHomeSettings.OnExit();
        }
    }
}
