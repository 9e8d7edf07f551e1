using System.Windows;

namespace WiHomeViewer.Classes
{
    /// <summary>
    /// Helpers for the program's windows
    /// </summary>
    public static class SystemWindows
    {
        /// <summary>
        /// Brings the window in front of all other programs' windows, restoring it when minimized
        /// </summary>
        public static void GlobalActivate(Window window)
        {
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Show();
            window.Activate();
            // Toggling Topmost lifts the window above other programs' windows, which Activate
            // alone does not when another program has the focus.
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }
    }
}
