using System;
using System.ComponentModel;
using System.Windows;

namespace HWMU
{
    /// <summary>
    /// Restores a window's position, size and state from a WindowStateInfo when it is created
    /// and records them back into it when the window closes.
    /// </summary>
    public class WindowStateManager
    {
        private readonly WindowStateInfo stateInfo;
        private readonly Window window;

        /// <summary>
        /// Constructor: applies the recorded state to the window and records it again on closing
        /// </summary>
        public WindowStateManager(WindowStateInfo stateInfo, Window window)
        {
            this.stateInfo = stateInfo;
            this.window = window;

            Restore();
            window.Closing += new CancelEventHandler(window_Closing);
        }

        /// <summary>
        /// Applies the recorded position and size, only when they lie on the current screens, and
        /// the maximized state. A minimized window is never restored as minimized.
        /// </summary>
        protected virtual void Restore()
        {
            if (stateInfo == null || !stateInfo.IsRecorded)
                return;

            Rect screen = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            if (screen.IntersectsWith(new Rect(stateInfo.Left, stateInfo.Top, stateInfo.Width, stateInfo.Height)))
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = stateInfo.Left;
                window.Top = stateInfo.Top;
            }
            window.Width = stateInfo.Width;
            window.Height = stateInfo.Height;

            if (stateInfo.Maximized)
                window.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Records the normal bounds (RestoreBounds when maximized or minimized) and the state
        /// </summary>
        protected virtual void Record()
        {
            if (stateInfo == null)
                return;

            Rect bounds = window.WindowState == WindowState.Normal
                ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
                : window.RestoreBounds;
            if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
                return;

            stateInfo.Left = bounds.Left;
            stateInfo.Top = bounds.Top;
            stateInfo.Width = bounds.Width;
            stateInfo.Height = bounds.Height;
            stateInfo.Maximized = window.WindowState == WindowState.Maximized;
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            if (!e.Cancel)
                Record();
        }
    }

    /// <summary>
    /// Window state manager used by VelviBex for its ribbon windows (a ribbon window is a Window)
    /// </summary>
    public class DivElementsRibbonWindowStateManager : WindowStateManager
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DivElementsRibbonWindowStateManager(WindowStateInfo stateInfo, Window window)
            : base(stateInfo, window)
        {
        }
    }
}
