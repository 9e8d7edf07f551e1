// Stand-in for the CefSharp.Wpf WebView browser control: a ContentControl hosting WPF's own WebBrowser (which is sealed).
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace CefSharp.Wpf
{
    /// <summary>
    /// Browser control with the WebView members WiHomeViewer uses. Pages are shown by a WPF
    /// WebBrowser; ClearHistory replaces it with a fresh one, which has no history.
    /// </summary>
    public class WebView : ContentControl, INotifyPropertyChanged
    {
        private WebBrowser browser;
        private bool isBrowserInitialized;
        private string pendingUrl;
        private object scriptObject;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when a page has finished loading
        /// </summary>
        public event LoadCompletedEventHandler LoadCompleted;

        public WebView()
        {
            CreateBrowser();
        }

        /// <summary>
        /// Asked before each navigation; true from it cancels the navigation
        /// </summary>
        public IRequestHandler RequestHandler { get; set; }

        /// <summary>
        /// Told when a page cannot be loaded
        /// </summary>
        public ILoadHandler LoadHandler { get; set; }

        /// <summary>
        /// Kept for pop-up windows; the hosted WPF WebBrowser reports none, so it is not called
        /// </summary>
        public ILifeSpanHandler LifeSpanHandler { get; set; }

        /// <summary>
        /// True once the browser has been created on screen and can load pages
        /// </summary>
        public bool IsBrowserInitialized
        {
            get { return isBrowserInitialized; }
        }

        public bool CanGoBack
        {
            get { return browser.CanGoBack; }
        }

        public bool CanGoForward
        {
            get { return browser.CanGoForward; }
        }

        /// <summary>
        /// Loads url; before the browser is on screen the address waits until it is
        /// </summary>
        public void Load(string url)
        {
            if (browser.IsLoaded)
                browser.Navigate(url);
            else
                pendingUrl = url;
        }

        public void Back()
        {
            if (browser.CanGoBack)
                browser.GoBack();
        }

        public void Forward()
        {
            if (browser.CanGoForward)
                browser.GoForward();
        }

        /// <summary>
        /// Opens the print dialog of the page shown; does nothing before a page has loaded
        /// </summary>
        public void Print()
        {
            if (browser.Document != null)
                browser.InvokeScript("print");
        }

        /// <summary>
        /// Drops the navigation history by putting a new browser in place of the old one
        /// </summary>
        public void ClearHistory()
        {
            browser.Dispose();
            CreateBrowser();
            OnPropertyChanged("CanGoBack");
            OnPropertyChanged("CanGoForward");
        }

        /// <summary>
        /// Makes obj reachable from page script (as window.external in the hosted WebBrowser, so
        /// the object last registered is the one reachable; its class must be COM-visible)
        /// </summary>
        public void RegisterJsObject(string name, object obj)
        {
            scriptObject = obj;
            browser.ObjectForScripting = obj;
        }

        private void CreateBrowser()
        {
            browser = new WebBrowser();
            if (scriptObject != null)
                browser.ObjectForScripting = scriptObject;
            browser.Loaded += new RoutedEventHandler(browser_Loaded);
            browser.Navigating += new NavigatingCancelEventHandler(browser_Navigating);
            browser.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(browser_LoadCompleted);
            Content = browser;
        }

        private void browser_Loaded(object sender, RoutedEventArgs e)
        {
            if (pendingUrl != null)
            {
                string url = pendingUrl;
                pendingUrl = null;
                browser.Navigate(url);
            }
            if (!isBrowserInitialized)
            {
                isBrowserInitialized = true;
                OnPropertyChanged("IsBrowserInitialized");
            }
        }

        private void browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (RequestHandler != null && e.Uri != null && RequestHandler.OnBeforeBrowse(e.Uri.AbsoluteUri))
                e.Cancel = true;
        }

        private void browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            string url = e.Uri != null ? e.Uri.AbsoluteUri : null;
            // The hosted browser shows its own error page (res: scheme) for a page it cannot load.
            if (e.Uri != null && e.Uri.Scheme == "res" && LoadHandler != null)
                LoadHandler.OnLoadError(url, e.Uri.Fragment.TrimStart('#'));

            OnPropertyChanged("CanGoBack");
            OnPropertyChanged("CanGoForward");
            if (LoadCompleted != null)
                LoadCompleted(this, new CefSharp.LoadCompletedEventArgs(url));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
