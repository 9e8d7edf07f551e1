/*
 * Code-behind for the ribbon main window: it builds an ApplicationMainViewModel, makes it the
 * DataContext and wires view-model, connection and collection events to ribbon controls. On Loaded
 * it runs a fixed startup chain of license check, library version check, settings upgrade, element
 * initialization, library validation and project selection, and the license, library-version and
 * working-folder steps can each end the application. Connection events from ConToPcb.Singleton
 * swap the LED icon, refresh the project ribbon texts and show a balloon adorner that a 4-second
 * timer removes. Help content is resolved through SetContextHelpUri and handed to an external
 * viewer executable by writing a file in the temp folder. Many ribbon handlers open modal dialogs
 * owned by this window.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Divelements.SandRibbon;
using ALDADEX;
using ALDADEX.Adorners;
using HWMU;
using VelviBex.Mediator;
using VelviBex.Model;
using VelviBex.ProjectManagement.Model;
using VelviBex.ProjectManagement.View;
using VelviBex.ProjectManagement.ViewModel;
using VelviBex.ServerManagement.View;
using VelviBex.Utils;
using VelviBex.View.Dialogs;
using VelviBex.ViewModel;
using VelviBex.ViewModel.Dialogs;
using VelviBex.ViewModel.MainWorkArea;
using HomerVersioning;
using HEL;
using ComboBox = Divelements.SandRibbon.ComboBox;
using ComboBoxItem = Divelements.SandRibbon.ComboBoxItem;
using MessageBox = VelviBex.View.Dialogs.MessageBox;
using MessageBoxButton = VelviBex.View.Dialogs.MessageBoxButton;
using MessageBoxResult = VelviBex.View.Dialogs.MessageBoxResult;

namespace VelviBex.View
{
	public partial class ApplicationMainView : RibbonWindow, IColleague
	{
        #region Private fields
       
        /// <summary>
        /// Numeric suffix for the default name offered by btnNewFloor_Activate; it starts at 2 and
        /// grows only when a floor is actually created, so a cancelled dialog offers the same name
        /// again. Being static, it is shared by all instances of the window.
        /// </summary>
        private static int floorCounter = 2;

        /// <summary>
        /// One-shot timer that removes the connection balloon: each handler that adds a balloon
        /// starts it, and iBalloonTimer_Tick disables it again after the first tick, 4 seconds
        /// later.
        /// </summary>
        private readonly DispatcherTimer iBalloonTimer;

        /// <summary>
        /// Pack URIs for the 16-pixel connection LED images; the closed icon is also the fallback
        /// when the connection type is not USB, LAN or Internet.
        /// </summary>
        private readonly Uri  iConnectionClosedIcon16;
        private readonly Uri  iConnectionOpenedByInternetIcon16;
        private readonly Uri  iConnectionOpenedByLANIcon16;
        private readonly Uri iConnectionOpenedByUSBIcon16;
        
        /// <summary>
        /// Created once in the constructor and also used as DataContext; the handlers reach the
        /// project and remote-control view models through it.
        /// </summary>
        private readonly ApplicationMainViewModel iViewModel;

        /// <summary>
        /// Result of the last SetContextHelpUri call; ShowContextMenu passes ContextHelpUri on only
        /// when this is Ok, and None means no help context is set.
        /// </summary>
        HelpPathValidationResult helpPathValidationResult= HelpPathValidationResult.None;
        /// <summary>
        /// The viewer process last started by ExecuteHelpCommandPipe.
        /// </summary>
        private Process helpProcess;
        
        // Private members to handle the adorner
        private Adorner iAdornerForConnectionLed;
        /// <summary>
        /// The balloon adorner and its layer are set and cleared as a pair: both are null when no
        /// balloon is shown, which is what the handlers test before removing an old balloon.
        /// </summary>
        private AdornerLayer iAdornerLayerForConnectionLed;

        /// <summary>
        /// Set just before cmbIdsOfRFMVEs_SelectionChanged clears the combo selection itself; the
        /// next null selection then keeps RfmIdToSearch instead of clearing it, and resets the
        /// flag.
        /// </summary>
        private bool iForcedSearchRFMNull;

        /// <summary>
        /// log4net logger named after the declaring type, obtained by reflection on the current
        /// method.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// The order matters: named controls exist only after InitializeComponent, and iViewModel
        /// must be created before anything subscribes to it or uses it as DataContext. The
        /// remaining startup work, which shows dialogs owned by this window, is left to
        /// ApplicationMainView_Loaded.
        /// </summary>
        public ApplicationMainView()
		{
            Log.Info("Creating ApplicationMainView.");

            InitializeComponent();
            
            // The manager is given the saved main-window state and this window; no reference to it
            // is kept here.
            new DivElementsRibbonWindowStateManager(
                SettingsManager.ApplicationSettings.MainWindowStateInfo,
                this);

            // Subscribes this window to the two message names that MessageNotification handles.
            Mediator.Mediator.Register(this, "UIMessageSend", "ContextHelpContent");

            Ribbon.SetColorScheme(this, RibbonColorScheme.Silver);
            Ribbon.ShowHelp = false;

            this.mainRibbon.LanguageStrings = new RibbonLanguageStrings()
            {
                ShowBelowTheRibbon = ApplicationMainView_Res.mainRibbon_LanguageStrings_ShowBelowTheRibbon_Show,
            };

          
            // Create the MainViewModel...
            iViewModel = new ApplicationMainViewModel(this.Dispatcher);

            ApplyHRCChangesIfEnabled();
            
            // Answered by iViewModel_ChangeConnectionAuthorizationKeyRequested, which opens the
            // dialog for changing the key.
            iViewModel.ChangeConnectionAuthorizationKeyRequested += iViewModel_ChangeConnectionAuthorizationKeyRequested;

            // Managing multiple RF_Masters
            iViewModel.RemoteControlViewModel.RfmsWithoutConnectionViewModel.IdentifiersOfVEWithoutConnection.CollectionChanged += IdentifiersOfVEWithoutConnection_CollectionChanged;
            iViewModel.RemoteControlViewModel.RfmsWithLowBatteryLevelViewModel.IdentifiersOfVEWithLowBatteryLevel.CollectionChanged += IdentifiersOfVEWithLowBatteryLevel_CollectionChanged;
            
            // A newly loaded project refreshes the project ribbon texts.
            iViewModel.ProjectLoaded += ProjectLoaded;

            // Set the viewmodel as datacontext
            DataContext = iViewModel;

            // Subscribe to Events
            SubscribeToEvents();
            
            // Initialize the balloon timer
            iBalloonTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };
            iBalloonTimer.Tick += iBalloonTimer_Tick;

            // These three handlers update the LED icon, the balloon and the project ribbon
            // whenever the PCB connection changes state.
            ConToPcb.Singleton.ConnectionOpened += ConToPcb_ConnectionOpened;
            ConToPcb.Singleton.ConnectionClosed += ConToPcb_ConnectionClosed;
            ConToPcb.Singleton.ConnectionLost += ConToPcb_ConnectionLost;

            // Uri of the icons
            iConnectionClosedIcon16 = new Uri("pack://application:,,,/Resources/Icons/16/PCBConnectionOn.png");
            iConnectionOpenedByUSBIcon16 = new Uri("pack://application:,,,/Resources/Icons/16/ConnectionUSB.png");
            iConnectionOpenedByLANIcon16 = new Uri("pack://application:,,,/Resources/Icons/16/ConnectionLAN.png");
            iConnectionOpenedByInternetIcon16 = new Uri("pack://application:,,,/Resources/Icons/16/ConnectionInternet.png");

          
            // Two handlers listen to this same view model: this one recomputes the floor, room and
            // grid button enablement on every change, and the one added in SubscribeToEvents syncs
            // the view toggle buttons.
            iViewModel.ProjectViewModel.HomeDrawingViewModel.PropertyChanged += HomeDrawingViewModel_PropertyChanged;

            // The tab captions are set from the same properties that
            // mainRibbon_Forced_MouseLeftButtonDown compares against, because tab switches are
            // recognized by the clicked text.
            ribbonTabProject.Text = ProjectTabCaption;
            ribbonTabRemoteControl.Text = RemoteControlTabCaption;

            // Any change of the RFM id pool rebuilds the list in cmbIdsOfRFMVEs.
            iViewModel.ProjectViewModel.HomeDrawingViewModel.Correlations.GetRFMObjectIdGenerator().IdsInUsePool.CollectionChanged += RFMIdsInUsePool_CollectionChanged;
            this.Loaded += ApplicationMainView_Loaded;
        }

        /// <summary>
        /// Also used to recognize clicks on the tab headers, so the displayed caption and this
        /// value must stay identical.
        /// </summary>
        public string ProjectTabCaption { get { return  ApplicationMainView_Res.ProjectTabCaption; } }
        public string RemoteControlTabCaption { get { return  ApplicationMainView_Res.RemoteControlTabCaption; } }

        /// <summary>
        /// Cleared by ContextFrameDialog_Closed; ContextFrameDialog_KeyDown closes the dialog on
        /// Escape.
        /// </summary>
        private ContextHelpFrameDialog ContextFrameDialog
        {
            get;
            set;
            
        }

        /// <summary>
        /// Relative help path with a lang query appended, or null when no help context is set or
        /// validation failed; ShowContextMenu falls back to the help index when it is null.
        /// </summary>
        private string ContextHelpUri
        {
            get;
            set;
        }

        #region IColleague implementation

        /// <summary>
        /// Mediator callback: a UIMessageSend payload must be a UIMessage or the cast throws; a
        /// ContextHelpContent payload is a ContextHelpPath or null, and null resets the help
        /// context. Other message names are ignored.
        /// </summary>
        public virtual void MessageNotification (string message, object args)
        {
            switch (message)
            {
                case "UIMessageSend":
                    UIMessage msg = (UIMessage)args;
                    MessageBox.ShowUIMessage(msg);
                    break;

                case "ContextHelpContent":
                    if (args != null)
                    {
                        SetContextHelpUri((ContextHelpPath)args);
                    }else{
                        SetContextHelpUri(null);
                    }
                    break;
            }
        }

        #endregion
               
       
        /// <summary>
        /// F1 opens help for the current context and is not forwarded; every other key goes to the
        /// view model's ProcessKey. ContextFrameDialog_KeyDown also routes keys here.
        /// </summary>
        private void ApplicationMainView_KeyDown(object sender, KeyEventArgs e)
        {
          
            var viewModel = (ApplicationMainViewModel)DataContext;
            bool handled = false;
            
            if (e.Key == Key.F1){
                ShowContextMenu();
                   handled = true;
            }

            if (!handled){
                viewModel.ProcessKey(e.Key);
            }
        }

        /// <summary>
        /// Runs on Loaded. A declined license kills the process and a library assembly version that
        /// does not match the application version exits it; otherwise it migrates settings,
        /// initializes the element library under a progress dialog, validates the library, checks
        /// all project-view toggles and finally opens project selection.
        /// </summary>
        private void ApplicationMainView_Loaded(object sender, RoutedEventArgs e)
        {
            ValidateLicense();
            
            Log.Info("HC Version: " + iViewModel.HCVersion);
            Log.Info("Lib Version: " + iViewModel.LibVersion);
            Log.Info("FW Version: " + iViewModel.FWVersion);

            // Check Library version in the assembly
            Assembly assemblyAssembly = Assembly.GetAssembly(typeof(LibraryDirectories));
            // Major, minor and build of the library assembly are turned into strings for the
            // message and parsed back for IsMatch; for version 3.2.15 that is IsMatch(3, 2, 15)
            // and the message shows "3.2.15". The revision part is not compared.
            string major = assemblyAssembly.GetName().Version.Major.ToString();
            string minor = assemblyAssembly.GetName().Version.Minor.ToString();
            string build = assemblyAssembly.GetName().Version.Build.ToString();
            if (!HomerVersioning.Version.IsMatch(Int32.Parse(major), Int32.Parse(minor), Int32.Parse(build))){
                var errorMessage = string.Format(ApplicationMainView_Res.LibraryVersionDoesNotMatchCurrentHCVersion, major + "." + minor + "." + build, HomerVersioning.Version.VersionString);
                MessageBox.Show(errorMessage, ApplicationMainView_Res.Error, MessageBoxButton.OK, MessageBoxImage.Error,false);
                // Exits with code 0 after the user acknowledges the message.
                Environment.Exit(0);
            }

            string currentVersion = HomerVersioning.Version.VersionString;
            // ApplicationSettingsBase.Upgrade copies user settings stored by the previous
            // application version; recording the current version afterwards makes this run only on
            // the first start after a version change.
            if (Properties.Settings.Default.LastApplicationVersion != currentVersion)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.LastApplicationVersion = currentVersion;
                Properties.Settings.Default.Save();
            }
            
            iViewModel.ApplyProjectDataToAppTitle(null, null, null);

            //setup main icon in Ribbon system
            SetupRibbonMainIcon();

            // Everything in the block, including the modal initialization dialog, runs under the
            // cursor override that the using statement disposes at the end.
            using (new ALDADEX.Cursors.OverrideCursor(System.Windows.Input.Cursors.Wait))
            {
                // Show the VE initialization dialog...
                var initView = new VEManagerInitalizationView(new ProgressWorkerDelegate(VectorElementsManager.Initialize), true)
                {
                    Owner = this
                };
                // The dialog maximum is a tenth of the resource element count by integer division:
                // 125 elements give 12, and fewer than 10 give 0.
                var progressVal = LibraryDirectories.VectorElementsFlatListForResourcesOnly.Count;
                initView.SetMaximum(progressVal / 10);
                initView.ShowDialog();

                // Called only after the initialization dialog has closed.
                iViewModel.VEManagerReinitialized();
            }

            ValidateLibrary();
            CheckAllProjectViewButtons();
            // RunManageProject shuts the application down if no working folder is chosen.
            RunManageProject();
        }

        void ApplicationMainView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Mediator.Mediator.ContextHelpNoContentSend();
        }

        private void ApplyHRCChangesIfEnabled ()
        {
        }

        private void Button_Activate(object sender, RoutedEventArgs e)
        {
            ShowFirmwareProgrammingDialog();
        }

        /// <summary>
        /// All five project-view toggles start checked; afterwards
        /// Project_HomeDrawingViewModel_PropertyChanged keeps them in step with the view model.
        /// </summary>
        private void CheckAllProjectViewButtons()
        {
            btnProjectViewRooms.IsChecked = true;
            btnProjectViewDisplays.IsChecked = true;
            btnProjectViewRFUnits.IsChecked = true;
            btnProjectViewDrivers.IsChecked = true;
            btnProjectViewConnections.IsChecked = true;
        }

        /// <summary>
        /// Replaces any balloon still shown with a 196x32 closed-connection balloon and restarts
        /// the 4-second timer, then sets the closed LED icon and refreshes the project ribbon.
        /// </summary>
        private void ConToPcb_ConnectionClosed(object sender, EventArgs e)
        {
            if (iAdornerLayerForConnectionLed != null && iAdornerForConnectionLed != null)
            {
                iAdornerLayerForConnectionLed.Remove(iAdornerForConnectionLed);
                iBalloonTimer.Stop();
                iBalloonTimer.IsEnabled = false;
            }
            iAdornerLayerForConnectionLed = AdornerLayer.GetAdornerLayer(connectionLed);
            iAdornerForConnectionLed = new BalloonAdorner(
                connectionLed, new Size(196, 32),
                ApplicationMainView_Res.iAdornerForConnectionLed_ConnectionClosed);
            iAdornerLayerForConnectionLed.Add(iAdornerForConnectionLed);
            iBalloonTimer.IsEnabled = true;
            iBalloonTimer.Start();

            SetConnectionButtonIcon(iConnectionClosedIcon16);
            RefreshPorjectManagemetRibbon();
        }

        /// <summary>
        /// Same steps as ConToPcb_ConnectionClosed, differing only in the connection-lost text.
        /// </summary>
        private void ConToPcb_ConnectionLost(object sender, EventArgs e)
        {
            if (iAdornerLayerForConnectionLed != null && iAdornerForConnectionLed != null){
                iAdornerLayerForConnectionLed.Remove(iAdornerForConnectionLed);
                iBalloonTimer.Stop();
                iBalloonTimer.IsEnabled = false;
            }
            iAdornerLayerForConnectionLed = AdornerLayer.GetAdornerLayer(connectionLed);
            iAdornerForConnectionLed = new BalloonAdorner(
                connectionLed, new Size(196, 32),
                ApplicationMainView_Res.iAdornerForConnectionLed_ConnectionLost);
            iAdornerLayerForConnectionLed.Add(iAdornerForConnectionLed);
            iBalloonTimer.IsEnabled = true;
            iBalloonTimer.Start();
            
            SetConnectionButtonIcon(iConnectionClosedIcon16);
            RefreshPorjectManagemetRibbon();
        }

        /// <summary>
        /// Shows the opened text with the connection description on a second line, then picks the
        /// LED icon from the connection type.
        /// </summary>
        private void ConToPcb_ConnectionOpened(object sender, EventArgs e)
        {
            
            DisplayConnectionAdorner(ApplicationMainView_Res.iAdornerForConnectionLed_ConnectionOpened + "\n" + ConToPcb.Singleton.ConnectionDescription);
            
            Uri iconUri;
            switch (ConToPcb.Singleton.ConnectedByType)
            {
                case ConnectedByType.USB:
                    iconUri = iConnectionOpenedByUSBIcon16;
                    break;
                case ConnectedByType.LAN:
                    iconUri = iConnectionOpenedByLANIcon16;
                    break;
                case ConnectedByType.Internet:
                    iconUri = iConnectionOpenedByInternetIcon16;
                    break;
                default:
                    iconUri = iConnectionClosedIcon16;
                    break;
            }
            
            SetConnectionButtonIcon(iconUri);
            RefreshPorjectManagemetRibbon();
        }

        /// <summary>
        /// Only one balloon is shown at a time: an existing one is removed and the timer stopped
        /// before the new one is added. The 246x42 size, larger than in the closed and lost
        /// handlers, leaves room for a second line of connection description.
        /// </summary>
        private void DisplayConnectionAdorner(string adornerText){
            if (iAdornerLayerForConnectionLed != null && iAdornerForConnectionLed != null){
                iAdornerLayerForConnectionLed.Remove(iAdornerForConnectionLed);
                iBalloonTimer.Stop();
                iBalloonTimer.IsEnabled = false;
            }
            iAdornerLayerForConnectionLed = AdornerLayer.GetAdornerLayer(connectionLed);
            iAdornerForConnectionLed = new BalloonAdorner(
                connectionLed, new Size(246, 42),
                adornerText);
            iAdornerLayerForConnectionLed.Add(iAdornerForConnectionLed);
            // Starting again after the stop gives the new balloon the full 4 seconds.
            iBalloonTimer.IsEnabled = true;
            iBalloonTimer.Start();
        }

        /// <summary>
        /// Clears the reference once the help frame dialog is closed.
        /// </summary>
        private void ContextFrameDialog_Closed(object sender, EventArgs e)
        {
            ContextFrameDialog = null;
        }

        /// <summary>
        /// Escape closes the help frame dialog; other keys are handled as if pressed in the main
        /// window, so F1 and view-model shortcuts still work while it has focus.
        /// </summary>
        private void ContextFrameDialog_KeyDown (object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                ContextFrameDialog.Close();
            }
            else
            {
                ApplicationMainView_KeyDown(sender, e);
            }
        }

        /// <summary>
        /// Pauses the remote-control RAM query while the project editor is shown;
        /// DisplayRemoteControlView resumes it. In both methods the zoom follows the scale of the
        /// drawing that becomes visible.
        /// </summary>
        private void DisplayProjectView ()
        {
            iViewModel.RemoteControlViewModel.SuspendRamQuery();
            iViewModel.SelectedMainWorkAreaViewModel = iViewModel.ProjectViewModel;
            remoteControlView.Visibility = Visibility.Hidden;
            projectView.Visibility = Visibility.Visible;

            iViewModel.Zoom = iViewModel.ProjectViewModel.HomeDrawingViewModel.DTP.Scale;
        }

        private void DisplayRemoteControlView ()
        {
            iViewModel.RemoteControlViewModel.ContinueRamQuery();
            iViewModel.SelectedMainWorkAreaViewModel = iViewModel.RemoteControlViewModel;
            projectView.Visibility = Visibility.Hidden;
            remoteControlView.Visibility = Visibility.Visible;
            iViewModel.Zoom = iViewModel.RemoteControlViewModel.HomeDrawingViewModel.DTP.Scale;
        }

        /// <summary>
        /// Runs on any property change of the project drawing. All eight buttons share one
        /// condition: more than one floor, a selected floor, and that floor not a system floor.
        /// With a single floor, or with a system floor selected, all are disabled.
        /// </summary>
        private void HomeDrawingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            btnDeleteFloor.IsEnabled =
                iViewModel.ProjectViewModel.HomeDrawingViewModel.Floors.Count > 1 &&
                iViewModel.ProjectViewModel.HomeDrawingViewModel.SelectedFloorViewModel != null &&
                !iViewModel.ProjectViewModel.HomeDrawingViewModel.SelectedFloorViewModel.IsSystem;
            btnLoadImageForFloor.IsEnabled = btnDeleteFloor.IsEnabled;
            btnNewRoom.IsEnabled = btnDeleteFloor.IsEnabled;
            btnEditRoom.IsEnabled = btnDeleteFloor.IsEnabled;
            btnDeleteRoom.IsEnabled = btnDeleteFloor.IsEnabled;
            btnNewGrid.IsEnabled = btnDeleteFloor.IsEnabled;
            btnEditGrid.IsEnabled = btnDeleteFloor.IsEnabled;
            btnDeleteGrid.IsEnabled = btnDeleteFloor.IsEnabled;
        }

        private void IdentifiersOfVEWithLowBatteryLevel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateComboWithProblems(cmbIdentifiersOfVEWithBatteryProblems, e);
        }

        private void IdentifiersOfVEWithoutConnection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateComboWithProblems(cmbIdentifiersOfVEWithConnectionProblems, e);
        }

        private void ProjectLoaded(object sender, ApplicationMainViewModel.ProjectLoadedEventArgs e)
        {
            RefreshPorjectManagemetRibbon();
        }

        /// <summary>
        /// Sets the project ribbon from the connection state: while closed, the SaveDraft and
        /// Connect strings with Test Grid disabled; while open, SaveProject with RunProject, or
        /// RunOverwriteProject when ProjectLoader reports a reconnect to the same server, and Test
        /// Grid enabled.
        /// </summary>
        private void RefreshPorjectManagemetRibbon()
        {
            changeProject.Text = ApplicationMainView_Res.ribbonTabProject_ChangeProject;
            exportProject.Text = ApplicationMainView_Res.ribbonTabProject_ExportProject;
            if (!VelviBex.Model.ConToPcb.Singleton.IsOpened)
            {
                saveProject.Text = ApplicationMainView_Res.ribbonTabProject_SaveDraft;
                runProject.Text = ApplicationMainView_Res.ribbonTabProject_Connect;
                // The image URI comes from a resource string and may be relative or absolute.
                runProject.Image = new BitmapImage(new Uri(ApplicationMainView_Res.ribbonTabProject_Connect_Icon, UriKind.RelativeOrAbsolute));

                btnTestGrid.IsEnabled = false;
            }
            else
            {
                if (ProjectLoader.Instance.reconnectedSameServer)
                {
                    saveProject.Text = ApplicationMainView_Res.ribbonTabProject_SaveProject;
                    runProject.Text = ApplicationMainView_Res.ribbonTabProject_RunOverwriteProject;
                    runProject.Image = new BitmapImage(new Uri(ApplicationMainView_Res.ribbonTabProject_RunOverwriteProject_Icon, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    saveProject.Text = ApplicationMainView_Res.ribbonTabProject_SaveProject;
                    runProject.Text = ApplicationMainView_Res.ribbonTabProject_RunProject;
                    runProject.Image = new BitmapImage(new Uri(ApplicationMainView_Res.ribbonTabProject_RunProject_Icon, UriKind.RelativeOrAbsolute));
                }

                btnTestGrid.IsEnabled = true;
            }
            // The project group is made visible on every refresh.
            ribbonGroupProject.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Mirrors five view flags of the project drawing onto their toggle buttons; other property
        /// names are ignored.
        /// </summary>
        private void Project_HomeDrawingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewModel = (HomeDrawingViewModel)sender;

            switch (e.PropertyName)
            {
                case "IsShowRooms":
                    btnProjectViewRooms.IsChecked = viewModel.IsShowRooms;
                    break;

                case "IsShowConnections":
                    btnProjectViewConnections.IsChecked = viewModel.IsShowConnections;
                    break;

                case "IsShowDrivers":
                    btnProjectViewDrivers.IsChecked = viewModel.IsShowDrivers;
                    break;

                case "IsShowRFUnits":
                    btnProjectViewRFUnits.IsChecked = viewModel.IsShowRFUnits;
                    break;

                case "IsShowDisplays":
                    btnProjectViewDisplays.IsChecked = viewModel.IsShowDisplays;
                    break;
            }

        }
        /// <summary>
        /// Rebuilds cmbIdsOfRFMVEs from the RFM id pool in ascending order, then keeps
        /// RfmIdToSearch only if it still names an id in the pool.
        /// </summary>
        private void RFMIdsInUsePool_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            cmbIdsOfRFMVEs.Text = string.Empty;

            // Saved and restored around Items.Clear, since clearing can lead to
            // cmbIdsOfRFMVEs_SelectionChanged with a null selection, which sets RfmIdToSearch to
            // null.
            int? AuxRfmIdToSearch = this.iViewModel.ProjectViewModel.RfmIdToSearch;

            cmbIdsOfRFMVEs.Items.Clear();

            this.iViewModel.ProjectViewModel.RfmIdToSearch = AuxRfmIdToSearch;
           
            var orderedList = from a in this.iViewModel.ProjectViewModel.HomeDrawingViewModel.Correlations.GetRFMObjectIdGenerator().IdsInUsePool
                              orderby a
                              select a;

            foreach (int actIdFound in orderedList)
            {
                var newOption = new ComboBoxItem(actIdFound.ToString());
                cmbIdsOfRFMVEs.Items.Add(newOption);
            }

           // The search id survives only if the list is not empty and the id is null or still in
           // the pool: with pool {3, 7}, 7 is kept and its item reselected, 5 is reset to null,
           // and an empty pool always resets it.
           var bAuxValue = cmbIdsOfRFMVEs.Items.Count > 0 && (this.iViewModel.ProjectViewModel.RfmIdToSearch == null || this.iViewModel.ProjectViewModel.HomeDrawingViewModel.Correlations.GetRFMObjectIdGenerator().IdsInUsePool.Contains(this.iViewModel.ProjectViewModel.RfmIdToSearch.Value));

            if ( !bAuxValue)
            {
                this.iViewModel.ProjectViewModel.RfmIdToSearch = null;
            }

            if (this.iViewModel.ProjectViewModel.RfmIdToSearch != null)
            {
                foreach (GalleryButton item in cmbIdsOfRFMVEs.Items)
                {
                    // Items are matched by their text, the decimal form of the id.
                    if (item.Text.Equals(this.iViewModel.ProjectViewModel.RfmIdToSearch.Value.ToString()))
                    {
                        cmbIdsOfRFMVEs.SelectedItem = item;
                        break;
                    }
                }
            }

            // Makes WPF re-evaluate the CanExecute state of commands, since the search id and the
            // pool may have changed.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// A process named WiHomeViewer.vshost is looked for first; plain WiHomeViewer processes
        /// are killed only if none is found.
        /// </summary>
        private void RibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            var helpProcesses = Process.GetProcessesByName("WiHomeViewer.vshost");
            if (helpProcesses.Length == 0)
            {
                helpProcesses = Process.GetProcessesByName("WiHomeViewer");
            }

            // Every viewer process found is killed before the save prompt appears.
            foreach (var process in helpProcesses)
            {
                process.Kill();
            }

            // Asks about saving only for projects that are not read-only; a template goes through
            // SaveProjectAsTemplate, any other project through SaveProject with false.
            ProjectModel project = ProjectLoader.Instance.CurrentProject;
            if (!ProjectLoader.Instance.IsReadOnly(project))
            {
                var notificationWindow = new NotificationWindow(project.IsTemplate());
                if (notificationWindow.ShowDialog() == true)
                {
                    if (project.IsTemplate())
                    {
                        ProjectLoader.Instance.SaveProjectAsTemplate(project);
                    }
                    else
                    {
                        ProjectLoader.Instance.SaveProject(project, false);
                    }
                }

                // For non-template projects the temporary file in the working folder is deleted
                // whether or not the user chose to save.
                if (!project.IsTemplate() && File.Exists(Path.Combine(ProjectLoader.Instance.WorkingFolder, project.PathTmp)))
                {
                    File.Delete(Path.Combine(ProjectLoader.Instance.WorkingFolder, project.PathTmp));
                }
            }
            // After the save handling the connection is closed, the UI thread waits one second and
            // the project loader is finished; e.Cancel is never set here.
            ConToPcb.Singleton.Close();
            Thread.Sleep(1000);
            ProjectLoader.FinishInstance();
        }

        /// <summary>
        /// Creates the ProjectLoader instance for this view model, then requires a working folder:
        /// if none is stored or it no longer exists, the WorkingFolder dialog asks for one, and
        /// cancelling it shuts the application down. With a folder, the default PCB solution is
        /// created and LoadProject opens in searching mode.
        /// </summary>
        private void RunManageProject()
        {
            ProjectLoader.CreateInstance(iViewModel);
            var hasWorkingFolder = true;
            if (string.IsNullOrWhiteSpace(ProjectLoader.Instance.WorkingFolder) || !Directory.Exists(ProjectLoader.Instance.WorkingFolder))
            {
                var workingFolderForm = new WorkingFolder()
                {
                    Owner = this,
                };
                hasWorkingFolder = workingFolderForm.ShowDialog() == true;
            }

            if (hasWorkingFolder)
            {
                ProjectLoader.Instance.CreateDefaultPcbSolution(false);

                var loadProject = new LoadProject(iViewModel)
                {
                    Mode = LoadProject.DialogMode.searching,
                    Owner = this,
                };
                loadProject.ShowDialog();
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// BitmapImage properties such as UriSource can only be set between BeginInit and EndInit,
        /// which is why the image is built this way before going to the LED.
        /// </summary>
        private void SetConnectionButtonIcon(Uri iconUri){
            BitmapImage connectionImage = new BitmapImage();
            connectionImage.BeginInit();
            connectionImage.UriSource = iconUri;
            connectionImage.EndInit();
            connectionLed.Source = connectionImage;
        }

        /// <summary>
        /// Builds the help URI and checks it against the folder of the executing assembly. For
        /// RootDir "Help", ElementName "index.html" and culture de-DE, ContextHelpUri becomes
        /// Help\index.html?lang=de_DE. A missing folder gives MissingDir and a missing file
        /// MissigFile, both with a null URI; null input gives None. The existence checks use the
        /// path without the query.
        /// </summary>
        private void SetContextHelpUri(ContextHelpPath contextHelpPath)
        {
            
            if (contextHelpPath == null)
            {
                ContextHelpUri = null;
                helpPathValidationResult = HelpPathValidationResult.None;
            }else{
                var exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var relativeUri = Path.Combine(contextHelpPath.RootDir, contextHelpPath.ElementName);
                var language = Thread.CurrentThread.CurrentCulture.ToString();
                ContextHelpUri = relativeUri +  string.Format("?lang={0}", language.Replace('-', '_' )) ;

                 if (!Directory.Exists(Path.GetDirectoryName(Path.Combine(exeDir, relativeUri))))
                {
                    ContextHelpUri = null;
                    helpPathValidationResult = HelpPathValidationResult.MissingDir;
                }
                else if (!File.Exists(Path.Combine(exeDir, relativeUri)))
                {
                    ContextHelpUri = null;
                    helpPathValidationResult = HelpPathValidationResult.MissigFile;
                }else{
                    helpPathValidationResult = HelpPathValidationResult.Ok;
                }  
            }   
        }

        /// <summary>
        /// Sets the icon on the applcation button.
        /// </summary>
        private void SetupRibbonMainIcon()
        {
            BitmapImage ribbonMainIconEligible = new BitmapImage();
            ribbonMainIconEligible.BeginInit();
            ribbonMainIconEligible.UriSource = new Uri("pack://application:,,,/Resources/Icons/icon.png", UriKind.Absolute);
            ribbonMainIconEligible.EndInit();
            
            this.Ribbon.ApplicationButtonImage = ribbonMainIconEligible;           
        }

        /// <summary>
        /// Writes the content to a fixed file in the temp folder, replacing any earlier content,
        /// and starts the viewer executable from the application folder only when no viewer process
        /// is running; a running viewer is not started a second time.
        /// </summary>
        private void ExecuteHelpCommandPipe(string content)
        {
            var helpProcesses = Process.GetProcessesByName("WiHomeViewer.vshost");
            if (helpProcesses.Length == 0)
            {
                helpProcesses = Process.GetProcessesByName("WiHomeViewer");
            }
              
            // The file is written before any launch, so it already holds the content when a new
            // viewer starts.
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "WiHomeViewer.pipe"), content);
            if (helpProcesses == null || helpProcesses.Length == 0)
            {
                var exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                helpProcess = new Process() { StartInfo = new ProcessStartInfo() { FileName = Path.Combine(exeDir, "WiHomeViewer.exe") } };
                helpProcess.Start();
             }
        }
        
        /// <summary>
        /// F1 handler: with no help context set it falls back to Help/index.html, validated like
        /// any other path, and passes the URI on only when validation succeeded. Exceptions from
        /// the path checks, the file write or the process start are caught and dropped, so pressing
        /// F1 never raises out of the key handler.
        /// </summary>
        public void ShowContextMenu()
        {
            try
            {
                if (ContextHelpUri == null)
                {
                    ContextHelpPath contextHelpPath = new ContextHelpPath();
                    contextHelpPath.ElementName = "index.html";
                    contextHelpPath.RootDir = "Help";
                    SetContextHelpUri(contextHelpPath);
                }

                if (this.helpPathValidationResult == HelpPathValidationResult.Ok)
                {
                    this.ExecuteHelpCommandPipe(this.ContextHelpUri);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// After a successful programming run the stored flash info is cleared and the connection
        /// wizard runs again, whose firmware checks can lead back here if the firmware still does
        /// not fit.
        /// </summary>
        private void ShowFirmwareProgrammingDialog(){            
            var model = new FirmwareProgrammingViewModel(iViewModel);
            var dialog = new FirmwareProgrammingDialog(model)
            {
                Owner = Application.Current.MainWindow
            };
            dialog.ShowDialog();

            if (model.SuccessfullyProgrammed){
                iViewModel.FlashInfo = null;
                btnConnWizard_Click(null, null);
            }
        }

        private void SubscribeToEvents()
        {
            this.KeyDown += ApplicationMainView_KeyDown;
            this.PreviewMouseMove += ApplicationMainView_PreviewMouseMove;
            // forced bindings
            this.mainRibbon.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(mainRibbon_Forced_MouseLeftButtonDown), true);

            // Second listener on the project drawing, next to HomeDrawingViewModel_PropertyChanged
            // added in the constructor.
            iViewModel.ProjectViewModel.HomeDrawingViewModel.PropertyChanged += Project_HomeDrawingViewModel_PropertyChanged;
        }
    
        /// <summary>
        /// Applies a collection change to a problem combo. Add appends one item per id with the id
        /// as Tag. Remove walks the items from the end so RemoveAt does not shift indices still to
        /// visit, and drops every item whose Tag equals any removed id: for items 4, 9, 4 and
        /// removed id 4, both 4s go. Reset empties the combo; Replace and Move are ignored. The ids
        /// must be ints or the foreach cast throws.
        /// </summary>
        private void UpdateComboWithProblems(ComboBox cmbWithProblems, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (int actItem in e.NewItems)
                {

                    var newOption = new ComboBoxItem(actItem.ToString()){Tag = actItem };
                    cmbWithProblems.Items.Add(newOption);
                }
            }

            if ( e.Action == NotifyCollectionChangedAction.Remove)
            {
                for (var i = cmbWithProblems.Items.Count - 1; i >= 0; i--)
                {
                    foreach (int actItem in e.OldItems)
                    {
                        if (actItem.ToString().Equals(cmbWithProblems.Items[i].Tag.ToString()))
                        {
                            cmbWithProblems.Items.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                cmbWithProblems.Items.Clear();
            }
        }

        /// <summary>
        /// The validation report is shown only when it is not empty, and is passed to the dialog as
        /// its DataContext.
        /// </summary>
        private void ValidateLibrary()
        {
            var viewModel = new LibraryValidationViewModel();
            string result = viewModel.ValidateCurrentLibrary();
           
            if (!String.IsNullOrEmpty(result))
            {
                var dialog = new LibraryValidationView()
                {
                    Owner = this,
                    DataContext = result
                };
                dialog.ShowDialog();
            }
        }


        /// <summary>
        /// A missing registry value counts as not accepted; a stored value must parse as a bool, or
        /// bool.Parse throws FormatException. The dialog result is written back either way, and
        /// declining kills the process at once.
        /// </summary>
        private void ValidateLicense()
        {
            var licenseAcceptance = RegistryManager.Instance.Read("LicenseAcceptance");
            bool hasLicense=false;

            if (licenseAcceptance!= null){
                hasLicense = bool.Parse(licenseAcceptance.ToString());
            }

            if (!hasLicense)
            {
                var licenseView = new LicenseView(Visibility.Visible)
                {
                    Owner = Application.Current.MainWindow
                };
                hasLicense = licenseView.ShowDialog() == true;
                RegistryManager.Instance.Write("LicenseAcceptance", hasLicense);
                if (!hasLicense)
                {
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// A null dialog result cancels the change; true saves the project with true and shows a
        /// confirmation; false skips saving but still opens LoadProject in manage mode.
        /// </summary>
        private void btnChangeProject_Click(object sender, RoutedEventArgs e)
        {
            var chosenProject = ProjectLoader.Instance.CurrentProject;
            var notificationWindow = new NotificationWindow(chosenProject.IsTemplate());
            notificationWindow.ShowDialog();
            bool? saveProject = notificationWindow.Result;
            if (saveProject != null)
            {
                if (saveProject == true)
                {
                    ProjectLoader.Instance.SaveProject(chosenProject, true);
                    var messageWindow = new SimpleText(ApplicationMainView_Res.SaveConfirmationTitle, ApplicationMainView_Res.SaveConfirmationContent, this);
                    messageWindow.ShowDialog();
                }
                var loadProject = new LoadProject(iViewModel)
                {
                    Mode = LoadProject.DialogMode.manage,
                    Owner = this,
                };
                loadProject.ShowDialog();
            }
        }

        /// <summary>
        /// Firmware checks run only when the wizard returned true and a connection is open;
        /// otherwise the flash info is cleared. The checks are ordered: no firmware offers
        /// programming, newer firmware on the PCB warns and closes the connection, and a version
        /// mismatch offers programming. A matching version leaves everything as is.
        /// </summary>
        void btnConnWizard_Click(object sender, RoutedEventArgs e){
            var dialog = new ConnectionWizardDialog()
            {
                Owner = this
            };

            var dialogResult = dialog.ShowDialog().Value;


            
            if (iViewModel.IsConnectionOpened && dialogResult){
                iViewModel.FlashInfo = dialog.ViewModel.ReceivedFlashInfo;

                if (!iViewModel.IsFirmwarePresent){
                    var messageNoFirmware = ApplicationMainView_Res.noFirmwareMessage;
                    if (MessageBox.Show(messageNoFirmware, ApplicationMainView_Res.NoFirmwareCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning,false) == MessageBoxResult.Yes){
                        ShowFirmwareProgrammingDialog();
                    }
                }
                else if (iViewModel.IsFirmwareInPCBNewer)
                {
                    string messageFirmwareNewer = ApplicationMainView_Res.firmwareVersionNewerMessage;
                    MessageBox.Show(messageFirmwareNewer, ApplicationMainView_Res.firmwareVersionNewerCaption, MessageBoxButton.OK, MessageBoxImage.Warning,false);
                    iViewModel.FlashInfo = null;
                    ConToPcb.Singleton.Close();
                }
                else if (!iViewModel.IsFirmwareVersionMatch)
                {
                    string messageFirmwareMismatch = ApplicationMainView_Res.firmwareVersionMismatch;
                    if (MessageBox.Show(messageFirmwareMismatch, ApplicationMainView_Res.firmwareVersionMismatchCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning,false) == MessageBoxResult.Yes){
                        ShowFirmwareProgrammingDialog();
                    }
                }
            }else{
                iViewModel.FlashInfo = null;
            }
        }

        /// <summary>
        /// The selected floor is removed only after the user answers Yes.
        /// </summary>
        private void btnDeleteFloor_Activate(object sender, RoutedEventArgs e)
        {
            var message = ApplicationMainView_Res.CurrentlyFloorDeletedMessage;
            var result = MessageBox.Show(message, ApplicationMainView_Res.ConfirmFloorDeleteCaption, MessageBoxButton.YesNo, MessageBoxImage.Question,false);
            
            if (result == MessageBoxResult.Yes)
            {
                iViewModel.ProjectViewModel.HomeDrawingViewModel.RemoveCurrentlySelectedFloor();
            }
        }

        /// <summary>
        /// The chosen file name becomes the project's ExportPath before ExportProject runs;
        /// cancelling leaves the project unchanged.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            var saveDialog = new Microsoft.Win32.SaveFileDialog();
            saveDialog.DefaultExt = ProjectModel.ProjectFileExtension;
            saveDialog.InitialDirectory = ProjectLoader.Instance.WorkingFolder;

            if (saveDialog.ShowDialog(this) == true)
            {
                var exportProject = ProjectLoader.Instance.CurrentProject;
                exportProject.ExportPath = saveDialog.FileName;
                ProjectLoader.Instance.ExportProject(exportProject);
            }
        }

        /// <summary>
        /// The dialog is owned by the application's main window rather than by this instance.
        /// </summary>
        private void btnLoadFromFlash_Click(object sender, RoutedEventArgs e)
        {
            var loadFlashDialog = new FlashLoadingDialog(iViewModel)
            {
                Owner = Application.Current.MainWindow
            };
            loadFlashDialog.ShowDialog();
        }

        /// <summary>
        /// The default name is the resource prefix followed by floorCounter, the prefix plus "2" on
        /// first use.
        /// </summary>
        private void btnNewFloor_Activate(object sender, RoutedEventArgs e)
        {
            var setTextDialog = new SetTextDialog(ApplicationMainView_Res.FloorNameCaption, ApplicationMainView_Res.FloorNameMessage, ViewModel.ApplicationMainViewModel_Res.NewFloorDefaultName + floorCounter, false)
            {
                Owner = Application.Current.MainWindow
            };

            setTextDialog.ShowDialog();

            if (setTextDialog.Result == MessageBoxResult.OK)
            {
                floorCounter++;
                iViewModel.ProjectViewModel.HomeDrawingViewModel.CreateAndAddFloorViewModel(setTextDialog.Text);
            }
        }

        void btnNotes_Click(object sender, RoutedEventArgs e)
        {
            var project = ProjectLoader.Instance.CurrentProject;
            var ttdia = new Notes(project)
            {
                Owner = this
            };
            ttdia.ShowDialog();
        }

        /// <summary>
        /// Toggles the schematic image of the selected floor and switches back to the pointer tool;
        /// a floor must be selected.
        /// </summary>
        private void btnOverlayON_Activate(object sender, RoutedEventArgs e)
        {
            var cur = iViewModel.ProjectViewModel.HomeDrawingViewModel.SelectedFloorViewModel.SchematicImageVisible;
            iViewModel.ProjectViewModel.HomeDrawingViewModel.SelectedFloorViewModel.SchematicImageVisible = !cur;
            iViewModel.ProjectViewModel.HomeDrawingViewModel.SelectPointerTool();
        }

        private void btnProgrammingToFlash_Click(object sender, RoutedEventArgs e)
        {
            var flashDialog = new FlashProgrammingDialog(iViewModel)
            {
                Owner = Application.Current.MainWindow
            };
            flashDialog.ShowDialog();
        }

        /// <summary>
        /// A template gets fresh connection data and runs only after ConnectWindow returns true;
        /// other projects go straight to RunProject. The last RunProject argument is true only on
        /// the template path. An exception thrown while the dialog is shown closes it and is not
        /// rethrown.
        /// </summary>
        void btnSaveAndRunProject_Click(object sender, RoutedEventArgs e)
        {
            var project = ProjectLoader.Instance.CurrentProject;
            if (project.IsTemplate())
            {
                project.PcbModel.ConnectionData = new PcbConnectionData();
                var connectWindow = new ConnectWindow(project);

                if(connectWindow.ShowDialog() == true)
                {
                    var runProject = new RunProject(iViewModel, project, RunProject.DialogMode.run, true)
                    {
                        Owner = this
                    }; 
                    try
                    {
                        runProject.ShowDialog();
                    }
                    catch (Exception exception)
                    {
                        runProject.Close();
                    }
                }
            }
            else
            {
                var runProject = new RunProject(iViewModel, project, RunProject.DialogMode.run, false)
                {
                    Owner = this
                };
                try
                {
                    runProject.ShowDialog();
                }
                catch (Exception exception)
                {
                    runProject.Close();
                }
            }
        }

        /// <summary>
        /// Templates are exported under the Templates subfolder of the working folder with
        /// extension hcp, starting from the project name and prompting before overwrite. Other
        /// projects get their folder name from the connection name, the folder is created when
        /// missing, and the view model saves the project.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var project = ProjectLoader.Instance.CurrentProject;
            if(project.IsTemplate())
            {
                var saveDialog = new Microsoft.Win32.SaveFileDialog();
                saveDialog.OverwritePrompt = true;
                saveDialog.FileName = project.Name;
                saveDialog.DefaultExt = "hcp";
                saveDialog.InitialDirectory = Path.Combine(ProjectLoader.Instance.WorkingFolder, "Templates");

                if (saveDialog.ShowDialog() == true)
                {
                     project.ExportPath = saveDialog.FileName;
                     ProjectLoader.Instance.ExportProject(project);
                }
            }
            else
            {
                project.PcbModel.FolderName = LoadProject.GenerateFolderForServer(project.PcbModel.ConnectionData.Name);
                if(!ProjectLoader.Instance.DirectoryExist(project))
                {
                    ProjectLoader.Instance.CreateDirectory(project);
                }

                iViewModel.SaveProjectWithUserSettings(project);
            }
        }

        /// <summary>
        /// Opened without an owner, unlike btnProgrammingToFlash_Click.
        /// </summary>
        private void btnTest2_Activate(object sender, RoutedEventArgs e)
        {
            var dialog = new FlashProgrammingDialog(iViewModel);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Opened without an owner, unlike btnLoadFromFlash_Click.
        /// </summary>
        private void btnTest_Activate(object sender, RoutedEventArgs e)
        {
            var dialog = new FlashLoadingDialog(iViewModel);
            dialog.ShowDialog();
        }

        private void btnUsers_Click(object sender, RoutedEventArgs e)
        {
            var project = ProjectLoader.Instance.CurrentProject;
            var users = new Users(project)
            {
                Owner = this
            };
            users.ShowDialog();
        }

        /// <summary>
        /// Each pick forwards the Tag id to the view model behind the combo that raised it and
        /// clears the selection at once, so the same id can be picked again; a null selection
        /// returns early.
        /// </summary>
        private void cmbIdentifiersOfVEWithProblems_SelectionChanged(object sender, EventArgs e)
        {
            var dropDownList = (ComboBox) sender;
            if (dropDownList.SelectedItem == null){
                return;
            }
            var selectedIdentifier = int.Parse(((ComboBoxItem)(dropDownList.SelectedItem)).Tag.ToString());
            dropDownList.SelectedItem = null;

            if (ReferenceEquals(dropDownList, cmbIdentifiersOfVEWithConnectionProblems)){
                iViewModel.RemoteControlViewModel.RfmsWithoutConnectionViewModel.SelectedIdentifier = selectedIdentifier;
            }
            else if (ReferenceEquals(dropDownList, cmbIdentifiersOfVEWithBatteryProblems)){
                iViewModel.RemoteControlViewModel.RfmsWithLowBatteryLevelViewModel.SelectedIdentifier = selectedIdentifier;
            }
        }

        /// <summary>
        /// Picking an id stores it, runs SearchRfmByIdCommand, then clears the selection so the
        /// same id can be picked again while the text still shows it. The flag keeps the following
        /// null-selection pass from clearing RfmIdToSearch; any other null selection clears it.
        /// </summary>
        private void cmbIdsOfRFMVEs_SelectionChanged(object sender, EventArgs e)
        {
            if (cmbIdsOfRFMVEs.SelectedItem != null)
            {
                this.iViewModel.ProjectViewModel.RfmIdToSearch = int.Parse(((ComboBoxItem)(cmbIdsOfRFMVEs.SelectedItem)).Text);
                this.iViewModel.ProjectViewModel.SearchRfmByIdCommand.Execute(null);

                var selectedValue = this.iViewModel.ProjectViewModel.RfmIdToSearch.Value;

                this.iForcedSearchRFMNull = true;
                cmbIdsOfRFMVEs.SelectedItem = null;
                cmbIdsOfRFMVEs.Text = selectedValue.ToString();
            }
            else{
                if (!this.iForcedSearchRFMNull)
                {
                    this.iViewModel.ProjectViewModel.RfmIdToSearch = null;
                }

                this.iForcedSearchRFMNull = false;
            }
        }

        private void editor_Click(object sender, RoutedEventArgs e)
        {
            DisplayProjectView();
        }

        /// <summary>
        /// Removes the balloon and clears both references, so the next connection handler skips its
        /// removal step; disabling makes the timer fire only once per start.
        /// </summary>
        private void iBalloonTimer_Tick(object sender, EventArgs e)
        {
            iBalloonTimer.IsEnabled = false;
            iAdornerLayerForConnectionLed.Remove(iAdornerForConnectionLed);
            iAdornerForConnectionLed = null;
            iAdornerLayerForConnectionLed = null;
        }

        /// <summary>
        /// Over a LAN connection the user first confirms a warning, and No cancels; other
        /// connection types open the dialog directly.
        /// </summary>
        private void iViewModel_ChangeConnectionAuthorizationKeyRequested(object sender, EventArgs e)
        {
            var viewModel = new ChangeConnAuthKeyViewModel();
            if (ConToPcb.Singleton.ConnectedByType == ConnectedByType.LAN) {
                var result = MessageBox.Show(ApplicationMainView_Res.CurrentConnectionNotSecuredCaption, ApplicationMainView_Res.WarningCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning, false);
                if (result == MessageBoxResult.No) {
                    return;
                }
            }
            var dialog = new ChangeConnAuthKeyDialog(viewModel)
            {
                Owner = this
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Tab clicks are recognized by text: the source is either a TextBlock or tab chrome whose
        /// child is a TextBlock. Any such text equal to a tab caption switches the work area; other
        /// clicks are ignored.
        /// </summary>
        private void mainRibbon_Forced_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock ribbonTabTextBlock = null;
            if (e.OriginalSource is TextBlock)
            {
                ribbonTabTextBlock = (TextBlock)e.OriginalSource;
            }
            if (e.OriginalSource is Divelements.SandRibbon.Primitives.RibbonTabStripTabChrome)
            {
                Divelements.SandRibbon.Primitives.RibbonTabStripTabChrome ribbonTabRibbonTabStripTabChrome =
                    (Divelements.SandRibbon.Primitives.RibbonTabStripTabChrome)e.OriginalSource;

                if (ribbonTabRibbonTabStripTabChrome.Child != null && ribbonTabRibbonTabStripTabChrome.Child is TextBlock)
                {
                    ribbonTabTextBlock = (TextBlock)ribbonTabRibbonTabStripTabChrome.Child;
                   
                }
            }
            if (ribbonTabTextBlock==null)
            {
                return;
            }

            if (ribbonTabTextBlock.Text.Equals(ProjectTabCaption))
            {
                DisplayProjectView();
            }
            else if (ribbonTabTextBlock.Text.Equals(RemoteControlTabCaption))
            {
                DisplayRemoteControlView();
            }
        }

        /// <summary>
        /// The dialog is prefilled with the current local time to the minute.
        /// </summary>
        private void pnlLocalTime_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //pnlLocalTime - sets local time
            var timeForLocalTime = DateTime.Now;

            var localTimeViewModel = new SetLocalTimeViewModel(timeForLocalTime.Year, timeForLocalTime.Month, timeForLocalTime.Day, timeForLocalTime.Hour, timeForLocalTime.Minute);
            var localTimeDialog = new SetLocalTimeDialog(localTimeViewModel)
            {
                Owner = Application.Current.MainWindow
            };
            localTimeDialog.ShowDialog();

        }

        void remote_Click(object sender, RoutedEventArgs e)
        {
            DisplayRemoteControlView();
        }

        /// <summary>
        /// These toggle handlers only run the view-model commands; for the five flags with a toggle
        /// button, the new state comes back through Project_HomeDrawingViewModel_PropertyChanged.
        /// </summary>
        private void textBlockViewConnections_MouseUp(object sender, MouseButtonEventArgs e)
        {
            iViewModel.ProjectViewModel.HomeDrawingViewModel.ViewConnectionsToggleCommand.Execute(null);
        }

        private void textBlockViewDisplays_MouseUp(object sender, MouseButtonEventArgs e)
        {
            iViewModel.ProjectViewModel.HomeDrawingViewModel.ViewDisplaysToggleCommand.Execute(null);
        }

        private void textBlockViewDrivers_MouseUp(object sender, MouseButtonEventArgs e)
        {
            iViewModel.ProjectViewModel.HomeDrawingViewModel.ViewDriversToggleCommand.Execute(null);
        }

        private void textBlockViewRFUnits_MouseUp(object sender, MouseButtonEventArgs e)
        {
            iViewModel.ProjectViewModel.HomeDrawingViewModel.ViewRFUnitsToggleCommand.Execute(null);
        }

        private void textBlockViewRooms_MouseUp(object sender, MouseButtonEventArgs e)
        {
            iViewModel.ProjectViewModel.HomeDrawingViewModel.ViewRoomsToggleCommand.Execute(null);
        }
        private void textBlockViewShapes_MouseUp(object sender, MouseButtonEventArgs e)
        {
            iViewModel.ProjectViewModel.HomeDrawingViewModel.ViewShapesToggleCommand.Execute(null);
        }

        /// <summary>
        /// Works only when the connection address is four dot-separated digit runs; anything else
        /// does nothing. The project's encrypted password is used when present and non-empty, else
        /// PcbProjectLoader.DefaultPassword, and both go to the viewer through
        /// ExecuteHelpCommandPipe.
        /// </summary>
        private void btnTestGrid_Activate(object sender, RoutedEventArgs e)
        {
            //TO GET HEAD SERVER IP ADDRESS
            string ConnectionToPcbIpAddress = ConToPcb.Singleton.ConnectionAddressForMobilePanel();
            //TO CHECK ConnectionAddress VALIDITY
            if (Regex.IsMatch(ConnectionToPcbIpAddress, "^[0-9]+\\.[0-9]+\\.[0-9]+\\.[0-9]+$"))
            {
                string pass = (ProjectLoader.Instance != null && ProjectLoader.Instance.CurrentProject != null
                   && ProjectLoader.Instance.CurrentProject.PcbModel != null && ProjectLoader.Instance.CurrentProject.PcbModel.ConnectionData != null
                   && ProjectLoader.Instance.CurrentProject.PcbModel.ConnectionData.PasswordEncrypted != null && ProjectLoader.Instance.CurrentProject.PcbModel.ConnectionData.PasswordEncrypted != "")
                   ? ProjectLoader.Instance.CurrentProject.PcbModel.ConnectionData.PasswordEncrypted : PcbProjectLoader.DefaultPassword;      


                // The culture is passed unchanged here, for example de-DE, while SetContextHelpUri
                // turns it into de_DE.
                ExecuteHelpCommandPipe(string.Format("{0}?lang={1}&password={2}", ConnectionToPcbIpAddress, Thread.CurrentThread.CurrentCulture.ToString(), pass));

            }
        }
    }
}
