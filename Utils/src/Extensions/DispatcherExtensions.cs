using System.Windows.Threading;

namespace Utils.Extensions
{
    /// <summary>
    /// Extension methods for the Dispatcher class.
    /// </summary>
    public static class DispatcherExtensions
    {
      
        /// <summary>
        /// Applies the WPF DoEvents trick: http://msdn.microsoft.com/en-us/library/system.windows.threading.dispatcher.pushframe.aspx
        /// </summary>
        /// <param name="dispatcher">The dispatcher.</param>
        public static void DoEvents(this Dispatcher dispatcher)
        {
            // The queued callback ends the nested frame only after every pending item above
            // Background priority has run, so input and rendering get processed first.
            DispatcherFrame frame = new DispatcherFrame();
            // This posts to the dispatcher of the calling thread, not to the one passed in.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(parameter =>
                {
                    frame.Continue = false;
                    return null;
                }), null);
            // Blocks here while running a nested message loop until the callback clears Continue.
            Dispatcher.PushFrame(frame);
        }
    }
}
