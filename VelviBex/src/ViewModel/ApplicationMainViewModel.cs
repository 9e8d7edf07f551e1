/*
 * Backs the main window: it owns lazily created project, remote-control and notification-sink view
 * models, exposes the zoom, file, dialog and settings commands, and tracks the PCB connection.
 * Handlers attached to ConToPcb.Singleton in the constructor send open, close and loss events into
 * ConnectionOpenedOperations or ConnectionClosedOperations. Those two methods recompute the flash
 * icon visibility and either enable or tear down the remote-control view. FlashInfo is the shared
 * firmware record: setting it recomputes the icons and rewrites the three version strings. Zoom
 * holds the current scale and pushes it into whichever work area is selected, and the +/- commands
 * and ProcessKey step it through ZoomConverter.
 */
using System;
using System.IO;
using System.Windows.Input;
using VelviBex.Command;
using VelviBex.ViewModel.MainWorkArea;
using VelviBex.ViewModel.Dialogs;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.ServiceProcess;
using VelviBex.IL;
using VelviBex.ProjectManagement.ViewModel;
using VelviBex.ProjectManagement.Model;
using VelviBex.Model;
using log4net;
using VelviBex.View;
using VelviBex.View.Dialogs;
using VelviBex.ProjectManagement.View;
using VelviBex.ProjectManagement;

namespace VelviBex.ViewModel
{
    #region ApplicationMainViewModel
    /// <summary>
    /// The view model for the application's main window.
    /// </summary>
    public class ApplicationMainViewModel : ViewModelBase
    {
        /// <summary>
        /// This class contain event arguments for the event that is raised when projecty is loaded
        /// </summary>
        public class ProjectLoadedEventArgs : EventArgs
        {
            /// <summary>
            /// Set once in the constructor from the flag passed to OnProjectLoaded, and exposed
            /// read-only through IsTemplate so ProjectLoaded subscribers can read it.
            /// </summary>
            private readonly bool template = false;

            public ProjectLoadedEventArgs(bool template)
            {
                this.template = template;
            }

            public bool IsTemplate
            {
                get { return template; }
            }
        }

        /// <summary>
        /// Signature of the ProjectLoaded delegate field; OnProjectLoaded builds the arguments and
        /// invokes it.
        /// </summary>
        public delegate void ProjectLoadedEventHandler(object sender, ProjectLoadedEventArgs e);

        //--------------------------Members-------------------------------------------------
        #region Members
        public static int Counter = 0;

        /// <summary>
        /// Logger named after this class, found by reflection on the declaring type of the running
        /// method; used for the connection-loss and firmware-version messages.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Separate named logger for application flow steps such as new, load and save of projects.
        /// </summary>
        private static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");

        /// <summary>
        /// The private field for <see cref="ApplicationTitle"/>
        /// property.
        /// </summary>
        private string fApplicationTitle;

        /// <summary>
        /// The private field for <see cref="SelectedMainWorkAreaViewModel"/>
        /// property.
        /// </summary>
        private ViewModelBase fSelectedMainWorkAreaViewModel;

        /// <summary>
        /// The private field for <see cref="ProjectViewModel"/>
        /// property.
        /// </summary>
        private ProjectViewModel fProjectViewModel;

        /// <summary>
        /// The private field for <see cref="RemoteControlViewModel"/>
        /// property.
        /// </summary>
        private RemoteControlViewModel fRemoteControlViewModel;

        /// <summary>
        /// The private field for <see cref="NotificationSinkViewModel"/>
        /// property.
        /// </summary>
        private NotificationSinkViewModel fNotificationSinkViewModel;

        /// <summary>
        /// The private field for LoadSchematicImageCommand.
        /// </summary>
        private RelayCommand fLoadSchematicImageCommand;

        /// <summary>
        /// The private field for <see cref="IncreaseZoomCommand"/>
        /// property.
        /// </summary>
        private ICommand fIncreaseZoomCommand;

        /// <summary>
        /// The private field for <see cref="DecreaseZoomCommand"/>
        /// property.
        /// </summary>
        private ICommand fDecreaseZoomCommand;

        /// <summary>
        /// The private field for <see cref="ZoomTo1_2Command"/>
        /// property.
        /// </summary>
        private ICommand fZoomTo1_2Command;

        /// <summary>
        /// The private field for <see cref="ZoomTo1_1Command"/>
        /// property.
        /// </summary>
        private ICommand fZoomTo1_1Command;

        /// <summary>
        /// The private field for <see cref="ZoomTo2_1Command"/>
        /// property.
        /// </summary>
        private ICommand fZoomTo2_1Command;

        /// <summary>
        /// Both flash icons start collapsed and change only through SetFlashIconsVisibility, which
        /// the connection handlers and the FlashInfo setter call.
        /// </summary>
        private Visibility fPcbFlashProgrammingIconVisible = Visibility.Collapsed;

        private Visibility fPcbFlashLoadingIconVisible = Visibility.Collapsed;

        private RelayCommand showLicenceCommand;

        /// <summary>
        /// Last firmware record read from the board. Null means no record is known, which collapses
        /// both flash icons and leaves the version strings at "?.?.?".
        /// </summary>
        private FlashOperationsBaseViewModel.GetFlashInfoData fFlashInfo;

        /// <summary>
        /// Starts at 1.0, so the constructor's Zoom = 1.0 hits the setter's equality check and
        /// returns early. It therefore neither raises a change nor touches any drawing scale.
        /// </summary>
        private double fZoom = 1.0;

        private ICommand fSaveAsHomeDrawingCommand;

        private ICommand fSaveHomeDrawingCommand;

        private RelayCommand fLoadHomeDrawingCommand;

        private RelayCommand fNewHomeDrawingCommand;

        private RelayCommand fEditUserSettingsCommand;

        /// <summary>
        /// Chooses between the two dialogs of EditUserSettingsCommand_Executed: false shows the ROM
        /// header editor and true shows the server management window. It is static, so one value is
        /// shared by every instance.
        /// </summary>
        private static bool newDialog = true;

        private RelayCommand fChangeConnectionAuthorizationKeyCommand;

        private RelayCommand fShowMemoryVectorsCommand;

        /// <summary>
        /// Raised when project is loaded
        /// </summary>
        public ProjectLoadedEventHandler ProjectLoaded;

        #endregion

        //-------------------------Constructor----------------------------------------------
        #region Constructor

        /// <summary>
        /// Constructs an ApplicationMainViewModel.
        /// </summary>
        /// <param name="guiDispatcher">
        /// The dispatcher of the command this view model targets for.
        /// </param>
        public ApplicationMainViewModel(Dispatcher guiDispatcher) : base(guiDispatcher)
        {
            // Counts constructed instances. The value at the moment the remote-control view model
            // is first created is handed to it as ParentCounter.
            Counter++;
            // These three handlers drive the flash icons and the remote-control state. A lost
            // connection is handled like a closed one plus a log line.
            ConToPcb.Singleton.ConnectionOpened += ConToPcb_ConnectionOpened;
            ConToPcb.Singleton.ConnectionClosed += ConToPcb_ConnectionClosed;
            ConToPcb.Singleton.ConnectionLost += ConToPcb_ConnectionLost;

            ApplicationTitle = ApplicationNameTitlePrefix;
            // Reading ProjectViewModel here creates it, so the project work area is selected and
            // non-null from construction on.
            SelectedMainWorkAreaViewModel = ProjectViewModel;

            Zoom = 1.0;
        }
        #endregion
        //-----------------------Properties-------------------------------------------------
        #region Properties

        /// <summary>
        /// The ribbon title for the application.
        /// </summary>
        private string ApplicationNameTitlePrefix
        {
            // Resource text that every title starts with; ApplyProjectDataToAppTitle appends the
            // owner and city to it.
            get { return ApplicationMainViewModel_Res.VelviBexApplicationTitlePrefix; }
        }

        /// <summary>
        /// The application's title.
        /// </summary>
        public string ApplicationTitle
        {
            get
            {
                return fApplicationTitle;
            }

            set
            {
                // Returning on an equal value keeps bindings from being notified when nothing
                // changed; SelectedMainWorkAreaViewModel and both icon properties use the same
                // guard.
                if (value == fApplicationTitle) return;
                fApplicationTitle = value;
                OnPropertyChanged("ApplicationTitle");
            }
        }

        /// <summary>
        /// The selected main work area view model.
        /// </summary>
        public ViewModelBase SelectedMainWorkAreaViewModel
        {
            get
            {
                return fSelectedMainWorkAreaViewModel;
            }
            set
            {
                if (fSelectedMainWorkAreaViewModel == value) return;
                fSelectedMainWorkAreaViewModel = value;
                OnPropertyChanged("SelectedMainWorkAreaViewModel");
            }
        }

        public ProjectViewModel ProjectViewModel
        {
            get
            {
                // Created on first read and kept for the lifetime of this instance.
                // ParentViewModel links it back here.
                if (fProjectViewModel == null) CreateProjectViewModel();
                return fProjectViewModel;
            }
        }

        private void CreateProjectViewModel()
        {
            fProjectViewModel = new ProjectViewModel { ParentViewModel = this };
        }

        public RemoteControlViewModel RemoteControlViewModel
        {
            get
            {
                // Created on first read. The connection handlers, the Zoom setter and the
                // user-settings methods all read this property, so any of them may be the one that
                // creates it.
                if (fRemoteControlViewModel == null) CreateRemoteControlViewModel();
                return fRemoteControlViewModel;
            }
        }

        private void CreateRemoteControlViewModel()
        {
            // Gets the GUI dispatcher of this view model and a back link through ParentViewModel.
            fRemoteControlViewModel = new RemoteControlViewModel(GUIDispatcher) { ParentViewModel = this };
            // Copies the Counter value current at creation; later increments of the static counter
            // are not passed on.
            fRemoteControlViewModel.ParentCounter = Counter;
        }

        public NotificationSinkViewModel NotificationSinkViewModel
        {
            get
            {
                // Created on first read with no link back to this instance, unlike the other two
                // child view models.
                if (fNotificationSinkViewModel == null) CreateNotificationSinkViewModel();
                return fNotificationSinkViewModel;
            }
        }

        private void CreateNotificationSinkViewModel()
        {
            fNotificationSinkViewModel = new NotificationSinkViewModel();
        }

        /// <summary>
        /// ProjectFlashIcon visibility.
        /// </summary>
        public Visibility PcbFlashProgrammingIconVisible
        {
            get
            {
                return fPcbFlashProgrammingIconVisible;
            }
            set
            {
                if (fPcbFlashProgrammingIconVisible == value) return;
                fPcbFlashProgrammingIconVisible = value;
                OnPropertyChanged("PcbFlashProgrammingIconVisible");
            }
        }

        /// <summary>
        /// ProjectFlashIcon visibility.
        /// </summary>
        public Visibility PcbFlashLoadingIconVisible
        {
            get
            {
                return fPcbFlashLoadingIconVisible;
            }
            set
            {
                if (fPcbFlashLoadingIconVisible == value) return;
                fPcbFlashLoadingIconVisible = value;
                OnPropertyChanged("PcbFlashLoadingIconVisible");
            }
        }

        /// <summary>
        /// Current connection status
        /// </summary>
        public bool IsConnectionOpened { get; private set;  }
        #endregion
        //-----------------------Event handling---------------------------------------------
        #region Event handling

        //-----------------------Connection-------------------------------
        #region Connection


        /// <summary>
        /// Event Handler for Connection open event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConToPcb_ConnectionOpened(object sender, EventArgs e)
        {
            // Opening only changes state here; all work is in ConnectionOpenedOperations.
            ConnectionOpenedOperations();
        }

        private void ConToPcb_ConnectionClosed(object sender, EventArgs e)
        {
            ConnectionClosedOperations();
        }

        private void ConToPcb_ConnectionLost(object sender, EventArgs e)
        {
            // Shares the closed path, so a lost connection grays and clears the remote control the
            // same way; only the log entry differs.
            ConnectionClosedOperations();
            Log.Info("Connection Lost!");
        }

        private void ConnectionOpenedOperations()
        {
            // Icon visibility is computed from ConToPcb.Singleton.IsOpened and FlashInfo, not from
            // IsConnectionOpened, so setting the flag afterwards does not affect the result.
            SetFlashIconsVisibility();

            IsConnectionOpened = true;
            // IsConnectionOpened is an auto-property without a notifying setter, so the change is
            // announced by hand after each assignment.
            OnPropertyChanged("IsConnectionOpened");

            // RAM querying restarts only if remote control is still enabled. When
            // ConnectionClosedOperations ran through its enabled branch it cleared that flag, so
            // after such a close a reconnect does not resume querying until remote control is
            // enabled again, as LoadToRemoteControl does.
            if (RemoteControlViewModel.IsRemoteControlEnabled)
            {
                RemoteControlViewModel.IsRemoteControlGrayed = false;
                RemoteControlViewModel.StartRamQuerying();
            }
        }

        private void SetFlashIconsVisibility()
        {
            // Set FlashIcon visibility
            PcbFlashProgrammingIconVisible = CalcFlashProgrammingIconVisibility();
            // Both values come from the same three checks, so the two icons always end up in the
            // same state.
            PcbFlashLoadingIconVisible = CalcFlashLoadingIconVisibility();
        }

        private void ConnectionClosedOperations()
        {
            SetFlashIconsVisibility();

            IsConnectionOpened = false;
            OnPropertyChanged("IsConnectionOpened");

            // Remote-control teardown and the FlashInfo reset happen only when remote control was
            // enabled. Otherwise the old FlashInfo and version strings stay, though both icons
            // still collapse while the connection reports closed.
            if (RemoteControlViewModel.IsRemoteControlEnabled)
            {
                RemoteControlViewModel.IsRemoteControlGrayed = true;
                RemoteControlViewModel.IsRemoteControlEnabled = false;
                RemoteControlViewModel.Clear();

                // Going through the FlashInfo setter recomputes the icons and sets all three
                // version strings to "?.?.?".
                FlashInfo = null;
            }
        }


        #endregion

        //-----------------------Schematic image-------------------------------
        #region Schematic image

        #region LoadSchematicImageCommand

        /// <summary>
        /// Gets the LoadSchematicImageCommand command.
        /// </summary>
        /// <returns></returns>
        public RelayCommand LoadSchematicImageCommand
        {
            get
            {
                // Built on first read; the command has no can-execute predicate, so it is always
                // enabled.
                if (fLoadSchematicImageCommand == null)
                    fLoadSchematicImageCommand = new RelayCommand(LoadSchematicImageCommand_Executed);
                return fLoadSchematicImageCommand;
            }
        }

        /// <summary>
        /// Executes the LoadSchematicImageCommand command.
        /// </summary>
        private void LoadSchematicImageCommand_Executed()
        {
            // Offers *.jpg first and an all-files entry second; RestoreDirectory makes the dialog
            // put the current directory back after it closes.
            var openDialog = new OpenFileDialog
            {
                Filter = ApplicationMainViewModel_Res.FilterImageFiles + " (*.jpg)|*.jpg|" +
                ApplicationMainViewModel_Res.FilterAllFiles + "|*.*",
                DefaultExt = "jpg",
                RestoreDirectory = true
            };

            // ShowDialog returns bool?, so a cancel (false) or a null result ends the command
            // before any file is opened.
            if (openDialog.ShowDialog() != true)
                return;

            var imageSource = new BitmapImage();
            imageSource.BeginInit();
            // The bitmap reads from a FileStream opened read-only with FileShare.Read, so other
            // processes can still read the file while it is open.
            imageSource.StreamSource = new System.IO.FileStream(openDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            imageSource.EndInit();

            // The image goes to the floor selected in the project's drawing, so a selected floor
            // must exist when the command runs.
            ProjectViewModel.HomeDrawingViewModel.SelectedFloorViewModel.AttachSchematicImageSource(imageSource);
        }
        #endregion

        #endregion

        //-----------------------Zoom-------------------------------------
        #region Zoom

        /// <summary>
        /// The zoom used for viewing.
        /// </summary>
        public double Zoom
        {
            get
            {
                return fZoom;
            }
            set
            {
                // Exact double comparison. An equal value returns before notification and before
                // any drawing gets the scale.
                if (fZoom == value) return;
                fZoom = value;
                OnPropertyChanged("Zoom");

                // Only the drawing of the selected work area gets the new scale, and the other
                // keeps its old DTP.Scale. If the selection is neither view model, only the change
                // notification is raised. Reading either getter here can create that view model.
                if (Object.ReferenceEquals(SelectedMainWorkAreaViewModel, ProjectViewModel))
                {
                    ProjectViewModel.HomeDrawingViewModel.DTP.Scale = fZoom;
                }
                else if (Object.ReferenceEquals(SelectedMainWorkAreaViewModel, RemoteControlViewModel))
                { 
                    RemoteControlViewModel.HomeDrawingViewModel.DTP.Scale = fZoom;
                }
            }
        }

        #region IncreaseZoomCommand

        /// <summary>
        /// The command to increase zoom.
        /// </summary>
        public ICommand IncreaseZoomCommand
        {
            get
            {
                if (fIncreaseZoomCommand == null)
                    CreateIncreaseZoomCommand();
                return fIncreaseZoomCommand;
            }
        }

        /// <summary>
        /// Creates the increase zoom command;
        /// </summary>
        private void CreateIncreaseZoomCommand()
        {
            // The predicate is evaluated on its own by RelayCommand; ProcessKey also calls it
            // directly before stepping.
            fIncreaseZoomCommand = new RelayCommand(IncreaseZoomCommandExecuted, CanExecuteIncreaseZoomCommand);
        }

        /// <summary>
        /// Executes the "+" command.
        /// </summary>
        private void IncreaseZoomCommandExecuted()
        {
            // Maps Zoom to a step value with ZoomConverter, adds 0.55555 and truncates to int, so
            // a step of 3.5 becomes 4 and a step of 3.4 becomes 3. The rounded step is then
            // increased by one and converted back into a zoom.
            double scale = (int)((double)new Converters.ZoomConverter().Convert(Zoom, typeof(double), null, null) + 0.55555);
            scale++;

            Zoom = (double)new Converters.ZoomConverter().ConvertBack(scale, typeof(double), null, null);
        }

        /// <summary>
        /// Decides if the increase zoom command can be executed.
        /// </summary>
        /// <returns>
        /// True if the command can be executed, false otherwise.
        /// </returns>
        private bool CanExecuteIncreaseZoomCommand()
        {
            var scale = (double)new Converters.ZoomConverter().Convert(Zoom, typeof(double), null, null);

            // Tests the unrounded step, so the command is disabled from step 19 upward. A step of
            // 18.6 is still allowed; the execute method rounds it to 19 (18.6 + 0.55555 truncates
            // to 19) and raises it to 20.
            if (scale >= 19) return false;

            return true;
        }
        #endregion
        #region DecreaseZoomCommand

        /// <summary>
        /// The command to decrease zoom.
        /// </summary>
        public ICommand DecreaseZoomCommand
        {
            get
            {
                if (fDecreaseZoomCommand == null)
                    CreateDecreaseZoomCommand();
                return fDecreaseZoomCommand;
            }
        }

        /// <summary>
        /// Creates the decrease zoom command;
        /// </summary>
        private void CreateDecreaseZoomCommand()
        {
            fDecreaseZoomCommand = new RelayCommand(DecreaseZoomCommandExecuted, CanExecuteDecreaseZoomCommand);
        }

        /// <summary>
        /// Executes the "-" command.
        /// </summary>
        private void DecreaseZoomCommandExecuted()
        {
            // Same rounding as the increase path: a step of 2.5 gives 3.05555, which truncates to
            // 3 and is lowered to 2 before ConvertBack.
            double scale = (int)((double)new Converters.ZoomConverter().Convert(Zoom, typeof(double), null, null) + 0.55555);
            scale--;

            Zoom = (double)new Converters.ZoomConverter().ConvertBack(scale, typeof(double), null, null);
        }

        /// <summary>
        /// Decides if the decrease zoom command can be executed.
        /// </summary>
        /// <returns>
        /// True if the command can be executed, false otherwise.
        /// </returns>
        private bool CanExecuteDecreaseZoomCommand()
        {
            var scale = (double)new Converters.ZoomConverter().Convert(Zoom, typeof(double), null, null);

            // Disabled at or below step 1. A step of 1.4 is still allowed; 1.4 + 0.55555 truncates
            // to 1, which is lowered to 0 before ConvertBack.
            if (scale <= 1) return false;

            return true;
        }
        #endregion

        #region ZoomTo1_2Command

        /// <summary>
        /// The command to put ZoomTo 1:2.
        /// </summary>
        public ICommand ZoomTo1_2Command
        {
            get
            {
                if (fZoomTo1_2Command == null)
                    CreateZoomTo1_2Command();
                return fZoomTo1_2Command;
            }
        }

        /// <summary>
        /// Creates the ZoomTo1_2 command;
        /// </summary>
        private void CreateZoomTo1_2Command()
        {
            fZoomTo1_2Command = new RelayCommand(ZoomTo1_2CommandExecuted, CanExecuteZoomTo1_2Command);
        }

        /// <summary>
        /// Executes the ZoomTo1_2 command.
        /// </summary>
        private void ZoomTo1_2CommandExecuted()
        {
            // Sets the zoom directly without the step mapping; with its predicate always true, the
            // command is always enabled.
            Zoom = 0.5;
        }

        /// <summary>
        /// Decides if the ZoomTo1_2 command can be executed.
        /// </summary>
        /// <returns>
        /// True if the command can be executed, false otherwise.
        /// </returns>
        private bool CanExecuteZoomTo1_2Command()
        {
            return true;
        }
        #endregion
        #region ZoomTo1_1Command

        /// <summary>
        /// The command to put ZoomTo 1:1.
        /// </summary>
        public ICommand ZoomTo1_1Command
        {
            get
            {
                if (fZoomTo1_1Command == null)
                    CreateZoomTo1_1Command();
                return fZoomTo1_1Command;
            }
        }

        /// <summary>
        /// Creates the ZoomTo1_1 command;
        /// </summary>
        private void CreateZoomTo1_1Command()
        {
            fZoomTo1_1Command = new RelayCommand(ZoomTo1_1CommandExecuted, CanExecuteZoomTo1_1Command);
        }

        /// <summary>
        /// Executes the ZoomTo1_1 command.
        /// </summary>
        private void ZoomTo1_1CommandExecuted()
        {
            // Direct 1:1 zoom; it goes through the same setter, so only the selected drawing is
            // rescaled.
            Zoom = 1;
        }

        /// <summary>
        /// Decides if the ZoomTo1_1 command can be executed.
        /// </summary>
        /// <returns>
        /// True if the command can be executed, false otherwise.
        /// </returns>
        private bool CanExecuteZoomTo1_1Command()
        {
            return true;
        }
        #endregion

        #region ZoomTo2_1Command

        /// <summary>
        /// The command to put ZoomTo 2:1.
        /// </summary>
        public ICommand ZoomTo2_1Command
        {
            get
            {
                if (fZoomTo2_1Command == null)
                    CreateZoomTo2_1Command();
                return fZoomTo2_1Command;
            }
        }

        /// <summary>
        /// Creates the ZoomTo2_1 command;
        /// </summary>
        private void CreateZoomTo2_1Command()
        {
            fZoomTo2_1Command = new RelayCommand(ZoomTo2_1CommandExecuted, CanExecuteZoomTo2_1Command);
        }

        /// <summary>
        /// Executes the ZoomTo2_1 command.
        /// </summary>
        private void ZoomTo2_1CommandExecuted()
        {
            // Direct 2:1 zoom, also applied only to the selected work area's drawing.
            Zoom = 2;
        }

        /// <summary>
        /// Decides if the ZoomTo2_1 command can be executed.
        /// </summary>
        /// <returns>
        /// True if the command can be executed, false otherwise.
        /// </returns>
        private bool CanExecuteZoomTo2_1Command()
        {
            return true;
        }
        #endregion
        #endregion


        #region ShowLicenceCommand
        public RelayCommand ShowLicenceCommand
        {
            get { return showLicenceCommand ?? (showLicenceCommand = new RelayCommand(() => {
                // Built on first read and reused. The license dialog is modal and owned by the
                // application's main window.
                var dlg = new LicenseView(Visibility.Collapsed) { Owner = Application.Current.MainWindow };
                dlg.ShowDialog();
            })); }
        }
        #endregion

        #region ShowInformationCommand
        private RelayCommand showInformationCommand;
        public RelayCommand ShowInformationCommand
        {
            get
            {
                return showInformationCommand ?? (showInformationCommand = new RelayCommand(() =>
                {
                    // Modal and owned by the main window, like the license dialog.
                    var dlg = new AboutDialog { Owner = Application.Current.MainWindow };

                    dlg.ShowDialog();
                }));
            }
        }
        #endregion ShowInformationCommand
        #region ShowHelpCommand
        private RelayCommand showHelpCommand;

        public RelayCommand ShowHelpCommand
        {
            get
            {
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() =>
                {
                    // Help is handed to the main window itself, which must be an
                    // ApplicationMainView for the call to reach ShowContextMenu.
                    var mainWindow = Application.Current.MainWindow as ApplicationMainView;
                    mainWindow.ShowContextMenu();
                })); 
            }

        }

        #endregion

        #region Keys

        internal void ProcessKey(System.Windows.Input.Key key)
        {
            bool handled = false;
            // Numeric-keypad and main-keyboard plus and minus both zoom, but only when the
            // matching CanExecute method allows it.
            if ((key == System.Windows.Input.Key.Add || key == System.Windows.Input.Key.OemPlus) && CanExecuteIncreaseZoomCommand())
            {
                IncreaseZoomCommandExecuted();
                handled = true;
            }
            else if ((key == System.Windows.Input.Key.Subtract || key == System.Windows.Input.Key.OemMinus) && CanExecuteDecreaseZoomCommand())
            {
                DecreaseZoomCommandExecuted();
                handled = true;
            }
            // Any key not used for zooming is forwarded to the project drawing, but only when the
            // project work area is selected; otherwise it is dropped. This includes + at step 19
            // or above and - at step 1 or below.
            if (!handled)
            {
                if (Object.ReferenceEquals(SelectedMainWorkAreaViewModel, ProjectViewModel)) ProjectViewModel.HomeDrawingViewModel.ProcessKey(key);
            }
        }

        #endregion Keys

        public bool IsFirmwarePresent
        {
            get
            {
                // Firmware counts as present whenever a FlashInfo record is set, whatever its
                // contents.
                return !(FlashInfo == null);
            }
        }

        public bool IsFirmwareInPCBNewer
        {
            get
            {
                if (!IsFirmwarePresent) return false;
                // Passes the board's major, minor and build numbers to HomerVersioning, and gives
                // false while no record is known.
                return HomerVersioning.Version.IsNewer(FlashInfo.FirmwareMajorVersion, FlashInfo.FirmwareMinorVersion, FlashInfo.FirmwareBuildVersion);
            }
        }

        public bool IsFirmwareVersionMatch
        {
            get
            {
                if (!IsFirmwarePresent) return false;
                // Only major and minor numbers are compared here; the build number is not passed.
                return HomerVersioning.Version.IsMatch(FlashInfo.FirmwareMajorVersion, FlashInfo.FirmwareMinorVersion);
            }
        }

        private Visibility CalcFlashProgrammingIconVisibility()
        {
            // Visible only when the connection is open, a firmware record is known and its version
            // matches. CalcFlashLoadingIconVisibility uses the same three checks.
            if (!ConToPcb.Singleton.IsOpened || !IsFirmwarePresent || !IsFirmwareVersionMatch) return Visibility.Collapsed;
            return Visibility.Visible;
        }

        private Visibility CalcFlashLoadingIconVisibility()
        {
            if (!ConToPcb.Singleton.IsOpened || !IsFirmwarePresent || !IsFirmwareVersionMatch) return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public FlashOperationsBaseViewModel.GetFlashInfoData FlashInfo
        {
            get { return fFlashInfo; }
            // No equality check: every assignment, even of the same record, recomputes the icons
            // and rewrites the version strings.
            set
            {
                fFlashInfo = value;
                // Runs after the field is stored, so the icon checks already see the new record.
                SetFlashIconsVisibility();    

                if (value != null)
                {
                    // Joins the three numbers with dots; for example major 2, minor 5 and build 13
                    // give "2.5.13". Only the firmware string is logged.
                    FWVersion = value.FirmwareMajorVersion + "." + value.FirmwareMinorVersion + "." + value.FirmwareBuildVersion;
                    Log.Info("Get FirmwareVersion: " + FWVersion);

                    ComVersion = value.ComMajorVersion + "." + value.ComMinorVersion + "." + value.ComBuildVersion;

                    RouterVersion = value.RouterMajorVersion + "." + value.RouterMinorVersion + "." + value.RouterBuildVersion;
                        
                }
                else
                {
                    // A null record resets all three strings to the same placeholder they start
                    // with.
                    FWVersion = "?.?.?";
                    ComVersion = "?.?.?";
                    RouterVersion = "?.?.?";
                  
                }
            }
        }

        public void VEManagerReinitialized()
        {
            // Passes the notice on to the VE picker inside the project view model, creating the
            // project view model first if needed.
            ProjectViewModel.VEPickerViewModel.FireVEManagerReinitialized();
        }

        #region SaveAsHomeDrawingCommand
        public ICommand SaveAsHomeDrawingCommand
        {
            get
            {
                // Created on first read and cached with ??. It has no predicate, so the command is
                // always enabled.
                return fSaveAsHomeDrawingCommand ?? (fSaveAsHomeDrawingCommand = new RelayCommand(SaveAsHomeDrawingCommand_Executed));
            }
        }
        #endregion

        #region SaveHomeDrawingCommand
        public ICommand SaveHomeDrawingCommand
        {
            get
            {
                return fSaveHomeDrawingCommand ?? (fSaveHomeDrawingCommand = new RelayCommand(SaveHomeDrawingCommand_Executed));
            }
        }

        public void SaveProjectWithUserSettings(ProjectModel projectModel)
        {
            // With no open connection, the project's SaveOrginalFile flag is set and SaveProject
            // gets false. When connected, the flag is left as it is and SaveProject gets true.
            if (!ConToPcb.Singleton.IsOpened)
            {
                projectModel.SaveOrginalFile = true;
                ProjectLoader.Instance.SaveProject(projectModel, false);
            }
            else ProjectLoader.Instance.SaveProject(projectModel, true);
        }

        private void SaveHomeDrawingCommand_Executed()
        {
            // Saves whatever project ProjectLoader currently holds, through the same
            // connection-dependent path.
            SaveProjectWithUserSettings(ProjectLoader.Instance.CurrentProject);
        }
        #endregion

        #region LoadHomeDrawingCommand

        #region SaveAsHomeDrawingCommand

        /// <summary>
        /// Executes the SaveAsHomeDrawingCommand command.
        /// </summary>
        private void SaveAsHomeDrawingCommand_Executed()
        {
            // Logged before the dialog opens, so the entry appears even when the user cancels.
            AppFlowLog.Debug("Saving project to disk.");
            var saveDialog = new SaveFileDialog
            {
                Filter = ApplicationMainViewModel_Res.FilterVelviBexProjectFIles + " (*.hcp)|*.hcp|" +
                ApplicationMainViewModel_Res.FilterAllFiles + "|*.*",
                OverwritePrompt = true,
                DefaultExt = "hcp",
                RestoreDirectory = true
            };

            // Only a confirmed dialog exports. OverwritePrompt makes the dialog ask before an
            // existing file is chosen.
            if (saveDialog.ShowDialog() == true)
            {
                var projectModel = ProjectLoader.Instance.CurrentProject;
                // The chosen path is stored on the project model itself, so it stays set after the
                // export.
                projectModel.ExportPath = saveDialog.FileName;

                ProjectLoader.Instance.ExportProject(projectModel);
            }
        }
        #endregion

        #region LoadHomeDrawingCommand

        /// <summary>
        /// Gets the LoadHomeDrawingCommand command.
        /// </summary>
        /// <returns></returns>
        public RelayCommand LoadHomeDrawingCommand
        {
            get
            {
                if (fLoadHomeDrawingCommand == null)
                    fLoadHomeDrawingCommand = new RelayCommand(LoadHomeDrawingCommand_Executed);
                return fLoadHomeDrawingCommand;
            }
        }

        /// <summary>
        /// Executes the LoadHomeDrawingCommand command.
        /// </summary>
        private void LoadHomeDrawingCommand_Executed()
        {
            AppFlowLog.Debug("Loading project from disk.");
        }

        private void LoadToRemoteControl(HomerProjectDTO projectDto)
        {
            // Clears first, then loads with validations skipped, un-grays and enables the remote
            // control, and switches its drawing to the user view. Enabling it here is what lets
            // ConnectionOpenedOperations restart RAM querying and lets
            // GenerateRemoteUserSettingsDTO return settings.
            RemoteControlViewModel.Clear();

            // Load the project and neglect validations
            RemoteControlViewModel.HomeDrawingViewModel.LoadHomerProject(projectDto, true);
            RemoteControlViewModel.IsRemoteControlGrayed = false;
            RemoteControlViewModel.IsRemoteControlEnabled = true;
            RemoteControlViewModel.HomeDrawingViewModel.ViewUserCommand.Execute(null);
        }
        #endregion

        #endregion
        #region NewHomeDrawingCommand
        public RelayCommand NewHomeDrawingCommand
        {
            get
            {
                if (fNewHomeDrawingCommand == null)
                    fNewHomeDrawingCommand = new RelayCommand(NewHomeDrawingCommand_Executed);
                return fNewHomeDrawingCommand;
            }
        }

        private void NewHomeDrawingCommand_Executed()
        {
            AppFlowLog.Debug("New project executed.");
            // The ROM header dialog edits the header of the current drawing; a new drawing is
            // built only when the dialog returns true.
            var rom = new HomeDrawingRomHeaderViewModel(ProjectViewModel.HomeDrawingViewModel);
            var window = new HomeDrawingRomHeaderView(rom) { Owner = Application.Current.MainWindow };
            var dialogResult = window.ShowDialog();
            // A closed or cancelled dialog gives null or false, and the current project is left
            // untouched.
            if (dialogResult.HasValue == true && dialogResult.Value == true)
            {
                CreateNewHomeDrawing();
            }
        }

        public void CreateNewHomeDrawing()
        {
            // The header is cloned before ProjectViewModel.Clear() and written back at the end, so
            // the new drawing carries the header as it was when this method started, such as the
            // one just confirmed in the dialog.
            var projectDetails = ProjectViewModel.HomeDrawingViewModel.HomeDrawing.HomeDrawingRomHeader.CloneAsHomeDrawingRomHeader();

            ProjectViewModel.Clear();

            // Adds one floor with the default name from resources, then checks and refreshes the
            // system floor.
            ProjectViewModel.HomeDrawingViewModel.CreateAndAddFloorViewModel(ApplicationMainViewModel_Res.DefaultFlorVieModelName);
            ProjectViewModel.HomeDrawingViewModel.CheckSystemFloor();
            ProjectViewModel.HomeDrawingViewModel.RefreshSystemFloor();
            // Indexes the first entry of Floors, which needs the floor added above to exist.
            ProjectViewModel.HomeDrawingViewModel.SelectedFloorViewModel = ProjectViewModel.HomeDrawingViewModel.Floors[0];
            ProjectViewModel.HomeDrawingViewModel.ViewAllCommand.Execute(null);
            ProjectViewModel.HomeDrawingViewModel.HomeDrawing.HomeDrawingRomHeader = projectDetails;

            // Rebuilds the window title from the restored header.
            ApplyProjectDataToAppTitle(projectDetails.FirstName, projectDetails.LastName, projectDetails.City);
        }
        #endregion

        #region EditUserSettingsCommand
        public RelayCommand EditUserSettingsCommand
        {
            get
            {
                if (fEditUserSettingsCommand == null)
                    fEditUserSettingsCommand = new RelayCommand(EditUserSettingsCommand_Executed);
                return fEditUserSettingsCommand;
            }
        }

        private void EditUserSettingsCommand_Executed()
        {
            if (!newDialog)
            {
                var rom = new HomeDrawingRomHeaderViewModel(ProjectViewModel.HomeDrawingViewModel);
                var window = new HomeDrawingRomHeaderView(rom) { Owner = Application.Current.MainWindow };
                // The ROM header editor is shown modally, and the title is rebuilt from the header
                // afterwards whatever the dialog result.
                window.ShowDialog();

                var homeDrawingRomHeader = ProjectViewModel.HomeDrawingViewModel.HomeDrawing.HomeDrawingRomHeader;
                ApplyProjectDataToAppTitle(homeDrawingRomHeader.FirstName, homeDrawingRomHeader.LastName, homeDrawingRomHeader.City);
            }
            else
            {
                try
                {
                    // Opens the server window in managed mode for the IP in the current project's
                    // PCB connection data, owned by the main window.
                    var win = new VelviBex.ServerManagement.View.ManageServer(VelviBex.ServerManagement.View.ManageServer.ServerSetupMode.managedServer, ProjectLoader.Instance.CurrentProject.PcbModel.ConnectionData.IP) { Owner = Application.Current.MainWindow };
                    win.ShowDialog();
                }
                catch (Exception)
                {
                }

            }
        }

        internal void ApplyProjectDataToAppTitle(string firstName, string lastName, string city)
        {
            var result = ApplicationNameTitlePrefix;
            // The name part is added when either name is non-empty. With first name "A", last name
            // null and city "C", the title becomes prefix + " : A " + ", C". With only a city, it
            // is prefix + ", C".
            if (!string.IsNullOrEmpty(firstName) || !string.IsNullOrEmpty(lastName)) result += " : " + firstName + " " + lastName;
            if (!string.IsNullOrEmpty(city)) result += ", " + city;
            ApplicationTitle = result;
        }
        #endregion EditUserSettingsCommand

        #region ChangeConnectionAuthorizationKeyCommand

        /// <summary>
        /// The command that requests a change of the connection authorization key.
        /// </summary>
        public RelayCommand ChangeConnectionAuthorizationKeyCommand
        {
            get
            {
                // CanExecute follows ConToPcb.Singleton.IsOpened, so the command is disabled while
                // no connection is open.
                if (fChangeConnectionAuthorizationKeyCommand == null) fChangeConnectionAuthorizationKeyCommand = new RelayCommand(ChangeConnectionAuthorizationKeyCommand_Executed, ChangeConnectionAuthorizationKeyCommand_CanExecute);
                return fChangeConnectionAuthorizationKeyCommand;
            }
        }

        private void ChangeConnectionAuthorizationKeyCommand_Executed()
        {
            // The command does no work itself: it raises ChangeConnectionAuthorizationKeyRequested
            // for whichever subscriber handles the key change, and nothing happens if none is
            // attached.
            OnChangeConnectionAuthorizationKeyRequested();
        }

        public event EventHandler ChangeConnectionAuthorizationKeyRequested;
        protected void OnChangeConnectionAuthorizationKeyRequested()
        {
            if (ChangeConnectionAuthorizationKeyRequested != null) ChangeConnectionAuthorizationKeyRequested(this, EventArgs.Empty);
        }

        private bool ChangeConnectionAuthorizationKeyCommand_CanExecute()
        {
            return ConToPcb.Singleton.IsOpened;
        }

        #endregion

        public string HCVersion
        {
            get 
            {
                // Version of the application itself, read from HomerVersioning rather than from an
                // assembly.
                return HomerVersioning.Version.VersionString;
            }
        }
        
        public string LibVersion
        {
            get
            {
                Assembly assembly = Assembly.GetAssembly(typeof(HEL.LibraryDirectories));
                var major = assembly.GetName().Version.Major.ToString();
                var minor = assembly.GetName().Version.Minor.ToString();
                var build = assembly.GetName().Version.Build.ToString();
                return major + '.' + minor + '.' + build;
            }
        }

        private string fFWVersion = "?.?.?";
        public string FWVersion
        {
            get { return fFWVersion; }
            set
            {
                // No equality guard: every assignment raises a change, even of the same text;
                // ComVersion and RouterVersion behave the same.
                fFWVersion = value;
                OnPropertyChanged("FWVersion");
            }
        }

        public string HC_FWVersion 
        { 
            get 
            {
                // Starting with a string literal makes each + a string concatenation, so the three
                // fields are joined with dots.
                return "" + HomerFirmware.majnor + '.' + HomerFirmware.minor + '.' + HomerFirmware.build;
            }
        }

        string comVersion = "?.?.?";
        public string ComVersion
        {
            get { return comVersion; }
            set
            {
                comVersion = value;
                OnPropertyChanged("ComVersion");
            }
        }

        string routerVersion = "?.?.?";
        public string RouterVersion
        {
            get { return routerVersion; }
            set
            {
                routerVersion = value;
                OnPropertyChanged("RouterVersion");
            }
        }

        #region ShowMemoryVectorsCommand
        public RelayCommand ShowMemoryVectorsCommand
        {
            get
            {
                if (fShowMemoryVectorsCommand == null)
                    fShowMemoryVectorsCommand = new RelayCommand(ShowMemoryVectorsCommand_Executed);
                return fShowMemoryVectorsCommand;
            }
        }

        private void ShowMemoryVectorsCommand_Executed()
        {
            // Shown modally with the project's drawing view model as DataContext; no Owner is set
            // here, unlike the other dialogs.
            var dlg = new MemoryVectorsView();
            dlg.DataContext = ProjectViewModel.HomeDrawingViewModel;
            dlg.ShowDialog();
        }
        #endregion

        #region Call Backs
        public void OnProjectLoaded(bool template)
        {
            // Raise the event by using the () operator.
            if (ProjectLoaded != null)
            {
                // ProjectLoaded is a public delegate field, not an event. The null check means
                // raising it with no subscriber does nothing.
                ProjectLoaded(this, new ProjectLoadedEventArgs(template));
            }
        }
        #endregion

        #region Remote usersettings

        public UserSettingsDTO GenerateRemoteUserSettingsDTO(UserSettingsDTO userSettings)
        {
            // Only an enabled remote control contributes: the local settings are first passed to
            // RefreshCorelations, then remote settings are generated. Null tells the caller there
            // are none.
            if (RemoteControlViewModel.IsRemoteControlEnabled)
            {
                RemoteControlViewModel.RefreshCorelations(userSettings);
                return RemoteControlViewModel.GenerateUserSettings();
            }
            else
            {
                return null;
            }
        }

        public void RestoreUserSettingsOnRemote(UserSettingsDTO userSettings)
        {
            // Delegates without checking IsRemoteControlEnabled, unlike
            // GenerateRemoteUserSettingsDTO.
            RemoteControlViewModel.RestoreUserSettings(userSettings);
        }

        public UserSettingsDTO GetUserSettingsDTO()
        {
            UserSettingsDTO usLocal = ProjectViewModel.GenerateUserSettings();
            // Remote settings are gathered only when the local set has at least one entry; an
            // empty local set is returned as it is.
            if (usLocal.UserSettings.Count > 0)
            {
                UserSettingsDTO usRemote = GenerateRemoteUserSettingsDTO(usLocal);
                if (usRemote != null)
                {
                    // The remote set goes in as the first argument and the local set as the
                    // second, and the merged result replaces the local one.
                    usLocal = UserSettingsDTO.MergeUserSettings(usRemote, usLocal);
                }
            }
            return usLocal;
        }
        #endregion

        #endregion
    }

    #endregion //ApplicationMainViewModel
}
