// Stand-in for the CefSharp browser handler interfaces and load event types (no NuGet package serves the old API).
namespace CefSharp
{
    /// <summary>
    /// Decides on navigations of the browser
    /// </summary>
    public interface IRequestHandler
    {
        /// <summary>
        /// Called before the browser navigates to url; true cancels the navigation
        /// </summary>
        bool OnBeforeBrowse(string url);
    }

    /// <summary>
    /// Told about pages that failed to load
    /// </summary>
    public interface ILoadHandler
    {
        /// <summary>
        /// Called when url could not be loaded; true when the handler dealt with the error
        /// </summary>
        bool OnLoadError(string url, string errorText);
    }

    /// <summary>
    /// Decides on pop-up windows the page opens
    /// </summary>
    public interface ILifeSpanHandler
    {
        /// <summary>
        /// Called before a pop-up window for targetUrl opens; true cancels the pop-up
        /// </summary>
        bool OnBeforePopup(string sourceUrl, string targetUrl);
    }

    /// <summary>
    /// Handler of the LoadCompleted event
    /// </summary>
    public delegate void LoadCompletedEventHandler(object sender, LoadCompletedEventArgs url);

    /// <summary>
    /// Arguments of the LoadCompleted event
    /// </summary>
    public class LoadCompletedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LoadCompletedEventArgs(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Address of the page that finished loading
        /// </summary>
        public string Url { get; private set; }
    }
}
