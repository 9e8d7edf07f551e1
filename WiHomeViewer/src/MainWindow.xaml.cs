/*
 * Hosts an embedded CefSharp browser that shows pages taken from a NavigationQueue, either help
 * pages or mobile panels. Queue notifications and the browser's initialization change both go
 * through the dispatcher to ExecuteQueueItems, which drains the queue only once the browser is
 * initialized. For each valid request it applies culture, an optional password object, history
 * reset, title and button visibility, then loads the request's URI. The request, load and
 * life-span handlers call back into this window. requestHandler_ValidateRequest returns false for
 * local, about: and known-panel URLs and shows the loading indicator. For any other URL it returns
 * true, and an absolute http or https URL is passed to explorer.exe.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WiHomeViewer.Classes;
using WiHomeViewer.Resources.Localization;

namespace WiHomeViewer {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Exposed through Labels for XAML bindings; ChangeCurrentCulture raises a change for
        /// "Labels" so those bindings re-read it.
        /// </summary>
        private WiHomeViewerLabels labels = new WiHomeViewerLabels();
        private NavigationQueue queue = new NavigationQueue();
        /// <summary>
        /// Starts as Unknown, so a first request of any other type clears the history.
        /// </summary>
        private RequestType lastRequestType = RequestType.Unknown;
        /// <summary>
        /// Holds the req.ToString() value of every mobile panel request processed;
        /// IsUrlOfKnownPanel matches URLs against these prefixes.
        /// </summary>
        private HashSet<string> knownPanels = new HashSet<string>();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public MainWindow() {
            InitializeComponent();

            new HWMU.WindowStateManager(WiHomeSettings.ApplicationSettings.MainWindowStateInfo, this);

            // Makes bindings such as Labels resolve against the window itself.
            this.DataContext = this;

            webView.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(webView_PropertyChanged);
            webView.LoadCompleted += new CefSharp.LoadCompletedEventHandler(webView_LoadCompleted);

            webView.RequestHandler = new RequestHandler(requestHandler_ValidateRequest);
            webView.LoadHandler = new LoadHandler(loadHandler_LoadError);
            // The life-span handler gets the same validation callback as the request handler, so
            // URLs it passes are judged by the same rules.
            webView.LifeSpanHandler = new LifeSpanHandler(requestHandler_ValidateRequest);

            queue.NewNavigationRequest += new NewNavigationRequestHandler(queue_NewNavigationRequest);
            // Subscribed before Initialize, so a notification raised during initialization already
            // reaches the handler.
            queue.Initialize();
        }

        void queue_NewNavigationRequest() {
            // Dispatched because ExecuteQueueItems touches WPF controls and the browser.
            this.Dispatcher.BeginInvoke((Action)(() => {
                ExecuteQueueItems();
            }));
        }

        private void loadHandler_LoadError() {
            this.Dispatcher.BeginInvoke((Action)(() => {
                try {
                    // Blanks the page before showing the error; any exception from either call is
                    // swallowed.
                    webView.Load("about:blank");
                    MessageBox.Show(this, WiHomeViewerLabels.BrowseError, WiHomeViewerLabels.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                catch {
                }
            }), DispatcherPriority.Send);
        }

        private bool IsUrlOfKnownPanel(string url) {
            foreach (string kp in knownPanels) {
                if (url.StartsWith("http://" + kp)) {
                    string rest = url.Substring(("http://" + kp).Length);
                    if (rest.Length == 0 || "/?#:".IndexOf(rest[0]) != -1)
                        return true;
                }
            }

            return false;
        }

        private bool requestHandler_ValidateRequest(string url) {
            // A known-panel URL containing "software" fails this test and falls to the branch
            // below like any foreign URL.
            if (url != null && (url.StartsWith("file:///") || url.StartsWith("about:") || (IsUrlOfKnownPanel(url) && url.IndexOf("software") == -1))) {
                this.Dispatcher.BeginInvoke((Action)(() => {
                    indicator.Visibility = System.Windows.Visibility.Visible;
                }));
                return false;
            } else {
                try {
                    Uri target;
                    if (url != null && Uri.TryCreate(url, UriKind.Absolute, out target) &&
                        (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)) {
                        url = "\"" + target.AbsoluteUri.Replace("\"", "%22") + "\"";
                        Process.Start(new ProcessStartInfo() { FileName = "explorer.exe", Arguments = url });
                    }
                }
                catch {
                }
            }
            // Reached for every URL not accepted above, whether or not it was opened externally.
            return true;
        }

        private void webView_LoadCompleted(object sender, CefSharp.LoadCompletedEventArgs url) {
            this.Dispatcher.BeginInvoke((Action)(() => {
                indicator.Visibility = System.Windows.Visibility.Hidden;
                // Back/Forward availability can change with each load, so the buttons are
                // refreshed here.
                ResetButtons();
                }));
        }

        public WiHomeViewerLabels Labels {
            get { return labels; }
        }

        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public void ChangeCurrentCulture(System.Globalization.CultureInfo cultureInfo) {
            WiHomeViewerLabels.Culture = cultureInfo;
            OnPropertyChanged("Labels");
        }

        private void ResetButtons() {
            Prev.IsEnabled = webView.CanGoBack;
            Next.IsEnabled = webView.CanGoForward;
        }

        /// <summary>
        /// Does nothing until the browser is initialized; webView_PropertyChanged calls this again
        /// once it is. Invalid requests are dequeued and dropped.
        /// </summary>
        protected void ExecuteQueueItems() {
            NavigationRequest req = null;
            if (webView.IsBrowserInitialized) {
                while ((req = queue.GetNextRequest()) != null) {
                    if (req.IsValid()) {
                        if (req.Culture != null)
                            ChangeCurrentCulture(req.Culture);

                        // A blank or whitespace password registers nothing; otherwise the store
                        // gets the culture name, or an empty string when there is no culture.
                        if (req.Password != null && req.Password.Trim() != "")
                            webView.RegisterJsObject("WiHome", new PasswordStore(req.Password, req.Culture != null ? req.Culture.ToString() : "", this.Dispatcher));

                        // History is cleared on every mobile panel request and whenever the
                        // request type changes, so Back cannot return to pages from an earlier
                        // request.
                        if (req.RequestType != lastRequestType || req.RequestType == RequestType.MobilePanel) {
                            webView.ClearHistory();
                            ResetButtons();
                            lastRequestType = req.RequestType;
                        }

                        buttonsPanel.Visibility = req.RequestType == Classes.RequestType.MobilePanel ? Visibility.Collapsed : Visibility.Visible;

                        this.Title = req.RequestType == RequestType.MobilePanel ? string.Format(WiHomeViewerLabels.WindowTitlePanel, req.ToString()) : WiHomeViewerLabels.WindowTitleHelp;

                        if (req.RequestType == RequestType.MobilePanel) {
                            // Duplicates are ignored by the HashSet.
                            knownPanels.Add(req.ToString());
                        }

                        // CompleteUri is evaluated three times; an empty or blank URI skips both
                        // loading and activation.
                        if (req.CompleteUri() != null && req.CompleteUri().Trim() != "") {
                            webView.Load(req.CompleteUri());
                            SystemWindows.GlobalActivate(this);
                        }
                    }
                }
            }
        }

        void webView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == "IsBrowserInitialized") {
                if (webView.IsBrowserInitialized) {
                    // Dispatches only when a request is waiting, at Send priority.
                    if (queue.PeekNextRequest() != null) {
                        this.Dispatcher.BeginInvoke((Action)(() => {
                            ExecuteQueueItems();
                        }), DispatcherPriority.Send);
                    }
                }
            }
        }

        private void Prev_Click(object sender, RoutedEventArgs e) {
            if (webView.IsBrowserInitialized)
                webView.Back();
        }

        private void Next_Click(object sender, RoutedEventArgs e) {
            if (webView.IsBrowserInitialized)
                webView.Forward();
        }

        private void Print_Click(object sender, RoutedEventArgs e) {
            if (webView.IsBrowserInitialized)
                webView.Print();
        }

        /// <summary>
        /// Only the left Ctrl key enables the shortcuts. Escape closes the window whatever
        /// modifiers are held, and the event is not marked handled.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (Keyboard.IsKeyDown(Key.LeftCtrl)) {
                if (e.Key == Key.Left && webView.IsBrowserInitialized && webView.CanGoBack) {
                    webView.Back();
                    e.Handled = true;
                }

                if (e.Key == Key.Right && webView.IsBrowserInitialized && webView.CanGoForward) {
                    webView.Forward();
                    e.Handled = true;
                }

                if (e.Key == Key.P && webView.IsBrowserInitialized) {
                    webView.Print();
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Escape) {
                this.Close();
            }
        }
    }
}
