using System.Windows.Threading;

namespace VelviBex.Model
{
    /// <summary>
    /// A window that shows the progress of work running on another thread.
    /// </summary>
    public interface IProgressContext
    {
        void UpdateProgress(double progress);
        void UpdateStatus(string status);
        void Finish();
        bool Canceled { get; }
    }

    /// <summary>
    /// Work reporting to a progress window; uiDispatcher is the dispatcher of the window's thread.
    /// </summary>
    public delegate void ProgressWorkerDelegate(IProgressContext progressContext, Dispatcher uiDispatcher);
}
