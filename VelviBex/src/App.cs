using System;
using System.Configuration;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Reflection;

using log4net;

using VelviBex.Properties;
using VelviBex.Mediator;
using VelviBex.View;
using VelviBex.View.Dialogs;
using HEL;
using System.Globalization;
using System.Windows.Markup;
using Utils.Localisation;
using System.ServiceProcess;
using VelviBex.Utils;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace VelviBex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The logger takes the name of the declaring type, App.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");

        private Mutex mutex;

        public App()
        {
            Thread.CurrentThread.Name = "MainThread";
            Log.Info("===###=== Application Startup ===###===");
            AppFlowLog.Debug("===###=== Application Startup ===###===");

            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnCurrentDomainUnhandledException);

            // The exception handler is attached before InitializeComponent so failures while
            // loading the XAML are reported too.
            InitializeComponent();


            // Register the them
            this.Resources.MergedDictionaries.Add(WPF.Themes.ThemeManager.GetThemeResourceDictionary("ExpressionDark"));
        }

        /// <summary>
        /// Runs for failures on any thread, so it must work without any window of its own.
        /// </summary>
        private void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // BindingBase.StringFormat exists only from .NET 3.5 SP1, so its absence marks a
            // framework too old to run the views, and a short notice replaces the detailed report.
            bool stringFormatSupported = (typeof(BindingBase).GetProperty("StringFormat") != null);
            if (!stringFormatSupported)
            {
                Log.Error("###### Caught unhandled exception ###### VelviBex requires the .NET 3.5 Framework with Service Pack 1 to be installed.");
                System.Windows.MessageBox.Show(App_Res.VelviBexRequires_Message, 
                    App_Res.CannotRun_Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                Log.Error("###### Caught unhandled exception ###### ");

                // Preparing the basic message to show to the user.
                string basicMessage = App_Res.VelviBexEncounteredAnError + Environment.NewLine;
                // ExceptionObject may be any object, or null, so the type name falls back to a
                // resource text.
                var type = e.ExceptionObject == null ? App_Res.Unknow : e.ExceptionObject.GetType().ToString();
                basicMessage += App_Res.TypeOfError + type + Environment.NewLine;

                // Preparing the message to be stored as in the log
                string hiddenMessage = e.ExceptionObject == null ? App_Res.NoDataAvailable : e.ExceptionObject.ToString();

                // Cut the message just below the basic error, typically the output parameters of the command.
                basicMessage += App_Res.ErrorHeader;
                // Only the displayed copy is capped at 700 characters plus "..."; HiddenText and
                // the log keep the full ExceptionObject.ToString().
                if (hiddenMessage.Length > 700)
                {
                  hiddenMessage = hiddenMessage.Substring(0, 700);
                  hiddenMessage += "...";
                }
                basicMessage += hiddenMessage;

                UIMessage uiMessage = new UIMessage();
                uiMessage.DisplayText = basicMessage;
                uiMessage.HiddenText = e.ExceptionObject == null ? App_Res.NoDataAvailableMessage : e.ExceptionObject.ToString();
                Log.Error(uiMessage.HiddenText); //We store the original error into the log.

                uiMessage.MessageType = UIMessageTypes.Error;
                View.Dialogs.MessageBox.ShowUIMessage(uiMessage);
            }

            // Debugger.Break is reached on every unhandled exception, after the user has closed
            // the report; Kill then ends the process at once, so OnExit and SettingsManager.OnExit
            // do not run.
            System.Diagnostics.Debugger.Break();
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            currentProcess.Kill();
        }


        protected override void OnStartup(StartupEventArgs e)
        {
            bool CreatedNew = false;
            //Make sure only one instance of Velvibex runs at a time
            mutex = new Mutex(true, "{2C653E98-B388-4DD7-97E9-7B1D6D154346}", out CreatedNew);
            if (!CreatedNew)
            {
                //Catch the second instance and immediatelly close it
                System.Windows.MessageBox.Show(App_Res.SingleInstance,
                                App_Res.SingleInstanceTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // Environment.Exit ends the process at once, before StartupUri opens the main
                // window and without running OnExit.
                Environment.Exit(0);
            }

            Log.Info("Application OnStartup starting.");
            AppFlowLog.Debug("Application OnStartup starting.");


            // Startup stops here unless SSDPSRV is running or could be started; any failure to
            // query, reconfigure or start it counts as false.
            if (!this.SSDPServiceCheck())
            {
                System.Windows.MessageBox.Show(App_Res.SSDPFailed, App_Res.SSDPFailedTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // We have to Quit the Application
                Environment.Exit(0);
            }

            DetermineHRCBuild();

            // Prepare the Global Settings
            SettingsManager.OnStartup();

            // Configuring the culture with the specified setting (if present).
            CultureInfo neutralCulture = null;
            try
            {
                // A missing "language" key passes null, which throws, and an unknown name throws
                // as well; both fall back to the current UI culture.
                neutralCulture = new CultureInfo(ConfigurationManager.AppSettings["language"]);
            }
            catch (Exception)
            {
                // There does not exist any culture with the specified "name", for this reason we are setting the Default Culture to display the messages.
                neutralCulture = Thread.CurrentThread.CurrentUICulture;
            }

            // Both cultures are set so that formatting and resource lookups follow the same
            // language.
            Thread.CurrentThread.CurrentCulture = neutralCulture;
            Thread.CurrentThread.CurrentUICulture = neutralCulture;

            // necessary for changing languages without restarting the app.
            LEL.Localization.LocalizeDictionary.Instance.Culture = neutralCulture;

            // OverrideMetadata may be called only once per type per AppDomain, so this must run
            // once at startup; it gives WPF elements the chosen language for bindings and
            // formatting.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            // Must come after the culture is fixed so the library's XML strings load in the same
            // language.
            XmlStringProvider.Initialize(typeof(LibraryDirectories).Assembly,
                                        "HEL.XmlLocalStrings",
                                        neutralCulture);

            // Calling the base last keeps the windows from appearing before the settings and
            // culture are in place.
            base.OnStartup(e);
        }

        private bool SSDPServiceCheck()
        {
            bool retValue = false;
            // Service names are looked up on the local machine.
            ServiceController ssdpServiceController = new ServiceController("SSDPSRV");
            try
            {
                if (ssdpServiceController.Status != ServiceControllerStatus.Running)
                {
                    // We need to set the StartMode on the service to Automatic
                    ServiceHelper.ChangeStartMode(ssdpServiceController, ServiceStartMode.Automatic);

                    // Now start the service
                    ssdpServiceController.Start();
                    // WaitForStatus throws System.ServiceProcess.TimeoutException after 30
                    // seconds, which the catch turns into false.
                    ssdpServiceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
                    retValue = true;    // if we've successfully started the service we want to allow us to keep runnig
                }
                else
                {
                    retValue = true;    // Running so we can keep going
                }
            }
            catch
            {
                retValue = false;
            }

            return retValue;
        }

        void DetermineHRCBuild()
        {
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Log.Info("Application OnExit starting.");
            AppFlowLog.Debug("Application OnExit starting.");

            // We want to shut down the Settings Manager first because it will shut down other objects in turn
            SettingsManager.OnExit();

            base.OnExit(e);
            Log.Info("===###=== Application Shutdown ===###===");
            AppFlowLog.Debug("===###=== Application Shutdown ===###===");
        }
    }
}
