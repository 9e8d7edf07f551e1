/*
 * Runs the dialog through which the user picks a project and loads it, in two phases. In the first
 * phase, a UPnP search runs on a background thread and its reported count chooses a one, many or
 * no installation view; the user can also open the manage dialog or load the last project. In the
 * second phase, a load walks a chain of steps: connect, authenticate, firmware check, server info
 * and folder, reading from the PCB, version comparison, and finally HandleLoad. Most steps are
 * started by pcbProjectLoader events hooked up in RegisterEvents, and each step's result updates
 * that step's icon and progress bar. The shared loadingProcess flag gates almost every step, so
 * once an error, a cancel or the close timer clears it, later callbacks do nothing. The Status of
 * projectModel chooses the load path, and closing the window while shutdownApp is true shuts the
 * application down.
 */
namespace VelviBex.ProjectManagement.View
{
    using System;
    using System.Threading;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Divelements.SandRibbon;
    using ALDADEX.Visuals;
    using VelviBex.Model;
    using VelviBex.Properties;
    using VelviBex.View.Dialogs;
    using VelviBex.ViewModel;
    using VelviBex.ProjectManagement.Model;
    using VelviBex.ProjectManagement.ViewModel;
    using HWMU;
    using HEL;
    using Settings = VelviBex.Properties.Settings;
    
    /// <summary>
    /// Interaction logic for LoadProject.xaml
    /// </summary>
    public partial class LoadProject : RibbonWindow
    {
        #region INNER-TYPES

        /// <summary>
        /// Chooses which panels SwitchView shows. The searching, installation and manage values use
        /// the 280-high first-phase layout, and loading, loadingDisc and loadStatus use the
        /// 350-high loading layout.
        /// </summary>
        public enum DialogMode
        {
            searching = 0,
            loading,
            loadingDisc,
            loadStatus,
            manage,
            oneInstalation,
            manyInstalation,
            noInstalation,
        }

        /// <summary>
        /// Records where a load was started, so that Cancel can return to that view. The default,
        /// undefined, makes Cancel close the window instead.
        /// </summary>
        private enum LoadingFrom
        {
            undefined = 0,
            searching,
            manage,
        }

        #endregion INNER-TYPES

        #region FIELDS

        #region PRIVATE

        /// <summary>
        /// Signature of the empty delegate that Refresh pushes through the dispatcher.
        /// </summary>
        private delegate void NoArgDelegate();

        /// <summary>
        /// Current view, written through Mode by SwitchView. At Loaded, whatever mode was set
        /// beforehand is shown; if none was set, that is searching (0).
        /// </summary>
        DialogMode mode;
        LoadingFrom loadingFrom;
        /// <summary>
        /// Project being loaded; its Status selects the load path in HandleLoad and ManageProjects.
        /// It is DefaultPcbSolution unless the second constructor supplies one, and ManageProjects
        /// replaces it with the manage dialog's model.
        /// </summary>
        ProjectModel projectModel;
        /// <summary>
        /// Filled by CheckProjectVersion as a copy of projectModel, overwritten with the project
        /// read from the PCB. HandleLoad's installation paths save and load this model rather than
        /// projectModel.
        /// </summary>
        ProjectModel pcbProjectModel;
        PcbProjectLoader pcbProjectLoader;
        PcbProjectRunner pcbProjectRunner;
        /// <summary>
        /// Set from ProjectLoader.Instance.LastProject at Loaded; when it is null, the last-project
        /// button, checkbox and label stay hidden.
        /// </summary>
        ProjectModel lastProjectModel;
        /// <summary>
        /// Set only when the UPnP search reports exactly one installation, and it must be set
        /// before SwitchView(oneInstalation), which reads its Description and DisplayDir.
        /// </summary>
        ProjectModel instalationProjectModel;
        /// <summary>
        /// Both URIs are assigned in the Loaded handler and then used for every success and error
        /// icon the step methods build.
        /// </summary>
        Uri iSuccessBitmapURI32 = null;
        Uri iErrorBitmapURI32 = null;

        /// <summary>
        /// Value shown on the step-3 bar; ReadingProgress raises it by one per call.
        /// </summary>
        int Progress = 0;

        #endregion PRIVATE
        #region INTERNAL

        /// <summary>
        /// Determines whether app must be ShutDown after the window is closed.
        /// </summary>
        bool shutdownApp = true;

        /// <summary>
        /// Counts authentication results within one load attempt. It is reset to zero on success,
        /// after giving up, and by the repeat button.
        /// </summary>
        int authenticateRetryCounter = 0;

        ApplicationMainViewModel applicationMainViewModel = null;

        #endregion INTERNAL
        #endregion FIELDS

        #region CONSTRUCTOR & DESTRUCTOR

        /// <summary>
        /// Both loaders share the main view model. The rest of the setup, namely icons, event
        /// hookup, the initial view and the last-project check, waits for the Loaded handler.
        /// </summary>
        public LoadProject(ApplicationMainViewModel a)
        {
            applicationMainViewModel = a;
            pcbProjectLoader = new PcbProjectLoader(a);
            pcbProjectRunner = new PcbProjectRunner(a);
            projectModel = ProjectModel.DefaultPcbSolution;
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Black);
            Loaded += new RoutedEventHandler(LoadProject_Loaded);
        }

        /// <summary>
        /// Runs the first constructor and then replaces its default project with the given one.
        /// </summary>
        public LoadProject(ProjectModel pm, ApplicationMainViewModel a)
            : this(a)
        {
            projectModel = pm;
        }

        #endregion CONSTRUCTOR & DESTRUCTOR

        #region PROPERTIES

        /// <summary>
        /// Backed by the user setting LoadLastProject, and every set saves the settings at once, so
        /// the choice carries over to the next start. When it is true at Loaded and a last project
        /// exists, that project loads without a click. ManageProjects sets it to false.
        /// </summary>
        public bool LoadLast
        {
            set
            {
                Settings.Default.LoadLastProject = value;
                Settings.Default.Save();
            }
            get
            {
                return Settings.Default.LoadLastProject;
            }
        }

        #endregion PROPERTIES

        #region PUBLIC METHODS

        /// <summary>
        /// Starts the loading phase. Any open PCB connection is closed first, so that every load
        /// starts from a fresh connection. Template projects skip the network and load from disk
        /// alone. All other projects queue ConnectAndLoad with BeginInvoke, so the connection
        /// starts only after the current handler returns.
        /// </summary>
        public void Load()
        {
            // SwitchView runs before StartLoading. If loadingProcess was false, the RefreshLoading
            // calls inside SwitchView are skipped.
            SwitchView(LoadProject.DialogMode.loading);
            StartLoading();
            if (ConToPcb.Singleton.IsOpened) ConToPcb.Singleton.Close();
            // A template gets status loadFromDiscAlone, and the loadingDisc view hides steps 1 to
            // 3 because only the final load step applies.
            if (projectModel.IsTemplate())
            {
                projectModel.Status = ProjectModel.EStatus.loadFromDiscAlone;
                SwitchView(LoadProject.DialogMode.loadingDisc);
                HandleLoad();
            }
            else
            {
                Dispatcher.BeginInvoke(new ThreadStart(ConnectAndLoad));
            }
        }

        public DialogMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        #endregion PUBLIC METHODS

        #region DIALOG METHODS

        /// <summary>
        /// Wires pcbProjectLoader's events to the step updaters: connect to ConnectionStatus,
        /// authenticate to AuthenticateStatus, project info to the step-3 maximum, and project read
        /// to Step3Status. It also routes both loaders' progress callbacks to the step-3 and step-4
        /// bars. Called once, from Loaded; loader events raised before that never reach this
        /// window.
        /// </summary>
        void RegisterEvents()
        {
            ProjectLoader.Instance.uPnPcompleted+=new ProjectLoader.UPnPCompleted(Instance_uPnPcompleted);
            pcbProjectLoader.ConnectStatus += new PcbProjectLoader.UpdateStatus(ConnectionStatus);
            pcbProjectLoader.AuthenticateStatus += new PcbProjectLoader.UpdateStatus(AuthenticateStatus);
            pcbProjectLoader.ReadProjectInfoStatus += new PcbProjectLoader.UpdateStatus(ReadProjectInfoStatus);
            pcbProjectLoader.ReadProjectStatus += new PcbProjectLoader.UpdateStatus(Step3Status);
            pcbProjectLoader.ReadingProgressCallback = ReadingProgress;
            pcbProjectLoader.LoadingProgressCallback = LoadingProgress;
            VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.LoadingProgressCallback = LoadingProgress;
        }

        /// <summary>
        /// Only the handler on the shared ProjectLoader.Instance is removed. The pcbProjectLoader
        /// subscriptions belong to a loader this window created.
        /// </summary>
        void UregisterEvents()
        {
            ProjectLoader.Instance.uPnPcompleted -= Instance_uPnPcompleted;
        }

        /// <summary>
        /// Prepares the window after layout. It decides whether closing it ends the application,
        /// builds the icon URIs, shows the initial mode, hooks up events, and offers the last
        /// project if there is one.
        /// </summary>
        void LoadProject_Loaded(object sender, RoutedEventArgs e)
        {
            // The comparison is written as != true, so any value other than true counts as no
            // project being loaded. In that case closing this window shuts the application down;
            // when it is opened over a loaded project, closing it does not.
            shutdownApp = ProjectLoader.Instance.ProjectLoaded != true;
            lastProject.Visibility = Visibility.Collapsed;
            lastCheckbox.Visibility = Visibility.Collapsed;
            lastLabel.Visibility = Visibility.Collapsed;
            iSuccessBitmapURI32 = new Uri("pack://application:,,,/Resources/Icons/32/OKIcon.png");
            iErrorBitmapURI32 = new Uri("pack://application:,,,/Resources/Icons/32/ErrorExclamationIcon.png");

            SwitchView(mode);
            RegisterEvents();

            // The checkbox binds to this window, so its check state reads and writes LoadLast.
            lastCheckbox.DataContext = this;
            lastProjectModel = ProjectLoader.Instance.LastProject;
            if (lastProjectModel != null)
            {
                lastProject.Visibility = Visibility.Visible;
                lastCheckbox.Visibility = Visibility.Visible;
                lastLabel.Visibility = Visibility.Visible;
                lastProject.Content = lastProjectModel.Display;
                lastProject.ToolTip = lastProjectModel.Description;
                // Auto-load starts the whole connect-and-load chain through LoadLastProject
                // without any user input.
                if (LoadLast) LoadLastProject();
            }
        }

        /// <summary>
        /// Builds the first-phase layout at a fixed 280 pixels high. It shows the search panel and
        /// hides every installation, progress, loading and status panel; callers then make visible
        /// the one panel they need.
        /// </summary>
        void Phase1ViewType()
        {
            MaxHeight = 280;
            MinHeight = 280;
            Height = 280;

            Title = ResourceReader.GetLocalizedString("titleSearch", ResourceReader.Type.LoadProject);
            stackPanelSearching.Visibility = Visibility.Visible;
            lastProject.IsEnabled = true;

            exit.Visibility = Visibility.Visible;
            // The exit button reads Cancel over a loaded project and Exit otherwise, which matches
            // what Exit() does in each case: close only, or close and shut down.
            if (ProjectLoader.Instance.ProjectLoaded == true) exit.Content = ResourceReader.GetLocalizedString("cancelButton", ResourceReader.Type.LoadProject);
            else exit.Content = ResourceReader.GetLocalizedString("exitButton", ResourceReader.Type.LoadProject);
            additionalOperation.Visibility = Visibility.Visible;
            additionalOperation.Content = ResourceReader.GetLocalizedString("advancedButton", ResourceReader.Type.LoadProject);

            stackPanelInstalationOne.Visibility = Visibility.Collapsed;
            stackPanelInstalationNo.Visibility = Visibility.Collapsed;
            stackPanelInstalations.Visibility = Visibility.Collapsed;
            stackPanelProgress.Visibility = Visibility.Collapsed;
            stackPanelLoading.Visibility = Visibility.Collapsed;
            stackPanelStatus.Visibility = Visibility.Collapsed;
            RefreshLoading();
        }

        /// <summary>
        /// Builds the loading layout at a fixed 350 pixels high. It swaps the search panel for the
        /// loading panel and stops any UPnP search still running.
        /// </summary>
        void Phase2ViewType()
        {
            MaxHeight = 350;
            MinHeight = 350;
            Height = 350;

            Title = ResourceReader.GetLocalizedString("titleLoad", ResourceReader.Type.LoadProject);
            stackPanelSearching.Visibility = Visibility.Collapsed;
            Refresh(stackPanelSearching);
            stackPanelLoading.Visibility = Visibility.Visible;
            ProjectLoader.Instance.StopUPnPSearch();
        }


        /// <summary>
        /// Central view switch. It stores the new mode and stops any UPnP search before branching,
        /// so the searching branch is the only one that runs a search afterwards. For example, Load
        /// calls this with loading, which takes the phase-2 layout, refreshes the step panels and
        /// hides the status panel.
        /// </summary>
        void SwitchView(DialogMode newMode)
        {
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType).Debug("Begin");
            Mode = newMode;
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType).Debug("stopping UPNP");
            ProjectLoader.Instance.StopUPnPSearch();
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType).Debug(mode.ToString());

            if (mode == LoadProject.DialogMode.searching)
            {
                Mouse.OverrideCursor = null;
                Phase1ViewType();
                // When UPnP is disabled, the search view appears without a progress panel, and no
                // completion event follows; the user then moves on with the advanced button or the
                // last-project button.
                if (!Settings.Default.DisableUPnP)
                {
                    stackPanelProgress.Visibility = Visibility.Visible;
                    progressPanel.Visibility = Visibility.Visible;
                    Refresh(stackPanelProgress);
                    Refresh(progressPanel);
                    log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType).Debug("Running thread");
                    // The search runs on its own thread so the dialog stays responsive. Its result
                    // comes back through Instance_uPnPcompleted, which marshals it to the UI
                    // thread.
                    System.Threading.Thread newThread = new System.Threading.Thread(StartUPnPSearch);
                    newThread.Start();
                }
            }
            else if (mode == LoadProject.DialogMode.oneInstalation)
            {
                // This branch dereferences instalationProjectModel, so it depends on
                // internaluPnpCompleted having stored the single installation first.
                Phase1ViewType();
                stackPanelInstalationOne.Visibility = Visibility.Visible;
                oneInstalation.ToolTip = instalationProjectModel.Description;
                oneInstalation.Content = instalationProjectModel.DisplayDir;
            }
            else if (mode == LoadProject.DialogMode.manyInstalation)
            {
                Phase1ViewType();
                stackPanelInstalations.Visibility = Visibility.Visible;
                manyInstalation.Content = ResourceReader.GetLocalizedString("manyInstalationsText", ResourceReader.Type.LoadProject);
            }
            else if (mode == LoadProject.DialogMode.noInstalation)
            {
                Phase1ViewType();
                stackPanelInstalationNo.Visibility = Visibility.Visible;
                noInstalation.Content = ResourceReader.GetLocalizedString("noInstalationsText", ResourceReader.Type.LoadProject);
            }
            else if (mode == LoadProject.DialogMode.loading)
            {
                // Plain network load: the step panels stay as they are, and the status panel is
                // hidden until a result arrives.
                Phase2ViewType();
                RefreshLoading();
                stackPanelStatus.Visibility = Visibility.Collapsed;
                Refresh(stackPanelStatus);
            }
            else if (mode == LoadProject.DialogMode.loadingDisc)
            {
                // Disc-only load: steps 1 to 3 (connect, authenticate, read) are hidden, because
                // only the final load step is reported.
                Phase2ViewType();
                stackPanelStep1.Visibility = Visibility.Collapsed;
                stackPanelStep2.Visibility = Visibility.Collapsed;
                stackPanelStep3.Visibility = Visibility.Collapsed;
                RefreshLoading();
                stackPanelStatus.Visibility = Visibility.Collapsed;
                Refresh(stackPanelStatus);
            }
            else if (mode == LoadProject.DialogMode.loadStatus)
            {
                // Result view: the status panel, holding the message and icon set by
                // SetErrorStatus or SetSuccessStatusAndCloseWindow, is made visible.
                Phase2ViewType();
                RefreshLoading();
                stackPanelStatus.Visibility = Visibility.Visible;
                Refresh(stackPanelStatus);
            }
            else if (mode == LoadProject.DialogMode.manage)
            {
                // The manage view reuses the first-phase layout without the search panel, then
                // opens the modal manage dialog through ManageProjects and acts on its result.
                Phase1ViewType();
                stackPanelSearching.Visibility = Visibility.Collapsed;
                Title = ResourceReader.GetLocalizedString("titleManage", ResourceReader.Type.LoadProject);
                Refresh(stackPanelSearching);
                ManageProjects();
            }
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType).Debug("end");
        }

        /// <summary>
        /// Thread entry point for the background UPnP search started by SwitchView.
        /// </summary>
        private void StartUPnPSearch()
        {
            ProjectLoader.Instance.StartUPnPSearch();
        }

        /// <summary>
        /// Minimizing this dialog also minimizes its owner, so an Owner must be set before the
        /// window can be minimized.
        /// </summary>
        private void RibbonWindow_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
                Owner.WindowState = WindowState.Minimized;
        }

        private void lastProject_Click(object sender, RoutedEventArgs e)
        {
            LoadLastProject();
        }

        /// <summary>
        /// Copies the last project into the existing projectModel object and marks it loadFromDisc.
        /// Setting loadingFrom to searching makes Cancel return to the search view. A non-template
        /// project still goes through the full connect chain, and CheckProjectVersion later decides
        /// the final Status.
        /// </summary>
        void LoadLastProject()
        {
            projectModel.Copy(lastProjectModel);
            projectModel.Status = ProjectModel.EStatus.loadFromDisc;
            loadingFrom = LoadingFrom.searching;       
            Load();
        }

        private void additionalOperation_Click(object sender, RoutedEventArgs e)
        {
            SwitchView(LoadProject.DialogMode.manage);
        }

        /// <summary>
        /// Takes the first entry of the found-installations list, which is the single installation
        /// when this button is shown, and loads it with status loadFromInstallation.
        /// </summary>
        private void oneInstalation_Click(object sender, RoutedEventArgs e)
        {
            Projects projects = ProjectLoader.Instance.FoundInstallationsList();
            projectModel.Copy(projects[0]);
            projectModel.Status = ProjectModel.EStatus.loadFromInstallation;
            loadingFrom = LoadingFrom.searching;
            Load();
        }

        /// <summary>
        /// Pressing the no-installation message restarts the search view, which starts a new UPnP
        /// search.
        /// </summary>
        private void noInstalation_Click(object sender, RoutedEventArgs e)
        {
            SwitchView(LoadProject.DialogMode.searching);
        }

        private void manyInstalation_Click(object sender, RoutedEventArgs e)
        {
            SwitchView(LoadProject.DialogMode.manage);
        }

        /// <summary>
        /// Re-arms loading with a fresh retry count. A disc-only project repeats just the final
        /// load step, while every other project repeats the full Load, including reconnection.
        /// </summary>
        private void repeat_Click(object sender, RoutedEventArgs e)
        {
            authenticateRetryCounter = 0;
            StartLoading();            
            
            if (projectModel.Status == ProjectModel.EStatus.loadFromDiscAlone)            
                HandleLoad();            
            else
                Load();            
        }

        /// <summary>
        /// StopLoading clears loadingProcess first, so pending loader callbacks are ignored before
        /// the view changes back to where the load started. With no recorded origin, the window
        /// closes.
        /// </summary>
        private void Cancel()
        {
            StopLoading();
            if (loadingFrom == LoadingFrom.searching)
                SwitchView(LoadProject.DialogMode.searching);
            else if (loadingFrom == LoadingFrom.manage)
                SwitchView(LoadProject.DialogMode.manage);
            else
                Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void exit_Click(object sender, RoutedEventArgs e)
        {
            Exit();
        }

        /// <summary>
        /// On close, the reconnect flag is copied into the loader settings and the UPnP handler is
        /// detached; NotImplementedException from these calls is ignored. When shutdownApp is set,
        /// the search is stopped and the application shuts down.
        /// </summary>
        void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // avoid server reset security key because of req-part changed back to orginal due to connection string overwrite (app.config)
                ProjectLoader.Instance.userSettingsOverwrite = ProjectLoader.Instance.reconnectedSameServer;

                UregisterEvents();
            }
            catch (NotImplementedException) { }

            // shutdownApp is true when no project was loaded as the window opened, so closing the
            // window directly then ends the application. CloseOnly keeps the application running.
            if (shutdownApp)
            {
                try
                {
                    VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.StopUPnPSearch();
                }
                catch (NotImplementedException){}
                Application.Current.Shutdown();
            }
        }

        #endregion DIALOG METHODS

        #region UPnP METHODS

        /// <summary>
        /// The count arrives as an object because it is passed through ParameterizedThreadStart. A
        /// count of 1 stores that installation and shows it, 0 shows the no-installation view, and
        /// any other value, for example 3, shows the many-installations view.
        /// </summary>
        private void internaluPnpCompleted(object oCount)
        {
            int count = (int)oCount;
            if (count == 1)
            {
                Projects iProjects = ProjectLoader.Instance.FoundInstallationsList();
                instalationProjectModel = iProjects[0];
                SwitchView(LoadProject.DialogMode.oneInstalation);
            }
            else if (count == 0)
            {                
                SwitchView(LoadProject.DialogMode.noInstalation);
            }
            else
            {
                SwitchView(LoadProject.DialogMode.manyInstalation);
            }
        }

        /// <summary>
        /// Raised by the search on its own thread. BeginInvoke moves the boxed count to the UI
        /// thread before any control is touched.
        /// </summary>
        void Instance_uPnPcompleted(int count)
        {
            Dispatcher.BeginInvoke(new ParameterizedThreadStart(internaluPnpCompleted), count);
        }

        #endregion UPnP METHODS

        #region LOAD METHODS

        /// <summary>
        /// True while a load chain is active. Every step and status method checks it and returns
        /// without effect when it is false, which is how cancel, errors, a firmware mismatch and
        /// the close timer stop the chain at its next step.
        /// </summary>
        bool loadingProcess = false;

        /// <summary>
        /// Besides arming the chain, this disables the cancel and repeat buttons for as long as the
        /// load runs.
        /// </summary>
        private void StartLoading()
        {
            loadingProcess = true;
            cancel.IsEnabled = false;
            repeat.IsEnabled = false;
        }

        /// <summary>
        /// Clearing the flag also re-enables the cancel and repeat buttons.
        /// </summary>
        private void StopLoading()
        {
            loadingProcess = false;
            cancel.IsEnabled = true;
            repeat.IsEnabled = true;
        }

        /// <summary>
        /// Clears LoadLast and shows the modal manage dialog, then takes the dialog's project model
        /// and acts on its Status. Local statuses go straight to HandleLoad, network statuses go
        /// through Load, and save, create, close, exit, search and error each have their own
        /// action. Any other status leaves the manage view as it is.
        /// </summary>
        private void ManageProjects()
        {
            LoadLast = false;
            ManageProjects mp = new ManageProjects(0);
            mp.Owner = this;
            mp.ShowDialog();
            projectModel = mp.ProjectModel;

            switch (projectModel.Status)
            {
                case ProjectModel.EStatus.loadFromPath:
                    // StartLoading must come before HandleLoad, because HandleLoad does nothing
                    // while loadingProcess is false.
                    SwitchView(LoadProject.DialogMode.loadingDisc);
                    StartLoading();
                    loadingFrom = LoadingFrom.manage;
                    HandleLoad();
                    break;
                case ProjectModel.EStatus.save:
                    // After a save, the dialog stays in the manage layout with nothing further
                    // started.
                    ProjectLoader.Instance.SaveProject(projectModel, false);
                    break;
                case ProjectModel.EStatus.loadFromInstallation:
                case ProjectModel.EStatus.loadFromLastConnections:
                case ProjectModel.EStatus.loadFromDisc:
                case ProjectModel.EStatus.loadFromIp:
                    loadingFrom = LoadingFrom.manage;
                    Load();
                    break;
                case ProjectModel.EStatus.loadFromDiscAlone:
                    // Same as the path load, except that any open PCB connection is closed first,
                    // because this status loads without the network.
                    SwitchView(LoadProject.DialogMode.loadingDisc);
                    if (ConToPcb.Singleton.IsOpened)ConToPcb.Singleton.Close();
                    StartLoading();
                    loadingFrom = LoadingFrom.manage;
                    HandleLoad();
                    break;
                case ProjectModel.EStatus.exit:
                    // Exit from the manage dialog always shuts the application down, even over a
                    // loaded project.
                    CloseAndShutdown();
                    break;
                case ProjectModel.EStatus.create:
                    // Creating a project closes only this window and keeps the application
                    // running.
                    ProjectLoader.Instance.CreateProject(projectModel);
                    CloseOnly();
                    break;
                case ProjectModel.EStatus.close:
                    CloseOnly();
                    break;
                case ProjectModel.EStatus.search:
                    SwitchView(LoadProject.DialogMode.searching);
                    break;
                case ProjectModel.EStatus.error:
                    // The error status shows the status panel with whatever message and icon it
                    // already holds.
                    SwitchView(LoadProject.DialogMode.loadStatus);
                    break;
            }
        }

        /// <summary>
        /// Set property ShutdownApp to true and close dialog with Shutdown
        /// </summary>
        void CloseAndShutdown()
        {
            // RibbonWindow_Closing reads this flag when Close runs.
            shutdownApp = true;
            Close();
        }

        /// <summary>
        /// Set property ShutdownApp to false and close dialog without Shutdown
        /// </summary>
        void CloseOnly()
        {
            // Clearing the flag before Close keeps the Closing handler from shutting the
            // application down.
            shutdownApp = false;
            Close();
        }

        /// <summary>
        /// If project loaded - CloseOnly(), else - CloseAndShutdown()
        /// </summary>
        void Exit()
        {
            // Whether the application keeps running depends only on whether a project is already
            // loaded.
            if (VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.ProjectLoaded == true) CloseOnly();
            else CloseAndShutdown();
        }

        /// <summary>
        /// Runs from the dispatcher queue after Load. It checks loadingProcess again because a
        /// cancel may have happened in between. It shows the step-1 spinner and gives the
        /// connection the UI dispatcher, then starts the connection, whose result comes back
        /// through ConnectionStatus.
        /// </summary>
        public void ConnectAndLoad()
        {
            if (loadingProcess)
            {
                Step0Status();
                ConToPcb.Singleton.AttachGUIDispatcher(this.Dispatcher);
                pcbProjectLoader.Connect(projectModel.PcbModel);
            }
        }

        /// <summary>
        /// On success, marks step 1 done, pauses 300 ms, announces the open connection and starts
        /// authentication, whose result arrives through AuthenticateStatus. On failure, it asks the
        /// user for a new address in RunIPAddress.
        /// </summary>
        private void ConnectionStatus(StepExecutionStatus status)
        {
            if (loadingProcess)
            {
                if (status.Success)
                {
                    Step1Status(status);
                    System.Threading.Thread.Sleep(300);
                    ConToPcb.Singleton.FireConnectionOpened();
                    status = pcbProjectLoader.Authenticate(projectModel.PcbModel);
                }
                else
                {
                    RunIPAddress();
                }
            }
        }

        /// <summary>
        /// Lets the user edit the connection in the IPAddress dialog. OK with status search returns
        /// to the search view; any other OK reconnects, which comes back into ConnectionStatus. On
        /// cancel, an existing local project file is loaded from disk alone; otherwise step 1 is
        /// marked as cancelled on user request.
        /// </summary>
        private void RunIPAddress()
        {
            if (loadingProcess)
            {
                Mouse.OverrideCursor = null;
                IPAddress ipAddress = new VelviBex.ProjectManagement.View.IPAddress(projectModel);
                ipAddress.Owner = this;
                if (ipAddress.ShowDialog() == true)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    if (projectModel.Status == ProjectModel.EStatus.search)
                    {
                        SwitchView(LoadProject.DialogMode.searching);
                    }
                    else
                    {
                        pcbProjectLoader.Connect(projectModel.PcbModel);
                    }
                }
                else
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    if (VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.FileExist(projectModel.Path))
                    {
                        projectModel.Status = ProjectModel.EStatus.loadFromDiscAlone;
                        SwitchView(LoadProject.DialogMode.loadingDisc);
                        HandleLoad();
                    }
                    else
                    {
                        Step1Status(new StepExecutionStatus() { Success = false, Message = VelviBex.ProjectManagement.ViewModel.ResourceReader.GetLocalizedString("cancelOnUserRequest",VelviBex.ProjectManagement.ViewModel.ResourceReader.Type.LoadProject) });
                    }
                }
            }

        }

        /// <summary>
        /// Each result increments the counter, and results are handled only while the counter is
        /// below AuthenticationRetryCount + 2. For example, with a retry count of 1, results 1 and
        /// 2 are handled and the third gives up. Success moves on to the firmware check. A failure
        /// with the connection still open asks for a password; a failure after the connection
        /// dropped reconnects from step 0.
        /// </summary>
        private void AuthenticateStatus(StepExecutionStatus status)
        {
            if (loadingProcess)
            {
                authenticateRetryCounter = authenticateRetryCounter + 1;                

                if (authenticateRetryCounter < PcbProjectLoader.AuthenticationRetryCount + 2)
                {
                    if (status.Success)
                    {
                        authenticateRetryCounter = 0;
                        Step2Status(status);
                        System.Threading.Thread.Sleep(200);
                        CheckFirmvareVersion();
                    }
                    else
                    {
                        if (ConToPcb.Singleton.IsOpened)
                        {
                            RunPassword();
                        }
                        else
                        {
                            Step0Status();
                            System.Threading.Thread.Sleep(300);
                            // A reconnect comes back through ConnectionStatus, which authenticates
                            // again; the counter is not reset here, so the reconnect counts toward
                            // the limit.
                            pcbProjectLoader.Connect(  projectModel.PcbModel );
                        }
                    }
                }
                else
                {
                    // On giving up, the connection is closed, the counter is reset for the next
                    // attempt, and step 2 shows the formatted failure message.
                    if (ConToPcb.Singleton.IsOpened)
                        ConToPcb.Singleton.Close();

                    authenticateRetryCounter = 0;
                    Step2Status(new StepExecutionStatus() { Success = false, Message = string.Format(LoadProject_Res.After3retries, status.Message) });
                }
            }
        }

        /// <summary>
        /// Matching firmware continues the chain with the server info; any mismatch hands over to
        /// the firmware dialog.
        /// </summary>
        private void CheckFirmvareVersion()
        {
            if( pcbProjectLoader.IsFirmwareTheSame() )
            {
                CheckServerInfo();
            }
            else
            {
                RunFirmvareVersionNotMatched();
            }
        }

        /// <summary>
        /// Ends the load: loadingProcess is cleared first so no later step runs, and the connection
        /// is closed before the modal firmware dialog. OK in that dialog goes to the manage view;
        /// any other result goes back to the search view.
        /// </summary>
        private void RunFirmvareVersionNotMatched()
        {
            loadingProcess = false;
            Mouse.OverrideCursor = null;
            FirmwareVersion firmwareWindow = new FirmwareVersion( pcbProjectLoader.GetMainVersion(), pcbProjectLoader.GetHCVersion() );
            firmwareWindow.Owner = this;
            firmwareWindow.Mode = FirmwareVersion.DialogMode.load;
            ConToPcb.Singleton.Close();
            if( firmwareWindow.ShowDialog() == true )
            {
                SwitchView(LoadProject.DialogMode.manage);
            }
            else
            {
                SwitchView(LoadProject.DialogMode.searching);
            }
        }

        /// <summary>
        /// OK in the password dialog authenticates again, and the result returns to
        /// AuthenticateStatus with the counter still counting. On cancel, the connection is closed
        /// and an existing local file is loaded from disk alone; otherwise step 2 is marked as
        /// cancelled on user request.
        /// </summary>
        private void RunPassword()
        {
            if (loadingProcess)
            {
                Mouse.OverrideCursor = null;
                Password password = new Password(projectModel);
                password.Owner = this;
                if (password.ShowDialog() == true)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    StepExecutionStatus status = pcbProjectLoader.Authenticate(projectModel.PcbModel);
                }
                else
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    ConToPcb.Singleton.Close();
                    if (VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.FileExist(projectModel.Path))
                    {
                        projectModel.Status = ProjectModel.EStatus.loadFromDiscAlone;
                        SwitchView(LoadProject.DialogMode.loadingDisc);
                        HandleLoad();
                    }
                    else
                    {
                        Step2Status(new StepExecutionStatus() { Success = false, Message = VelviBex.ProjectManagement.ViewModel.ResourceReader.GetLocalizedString("cancelOnUserRequest", VelviBex.ProjectManagement.ViewModel.ResourceReader.Type.LoadProject) });
                    }
                }
            }
        }

        /// <summary>
        /// Works on the projectModel field: it marks it to keep its original file, creates the
        /// project through ProjectLoader, and then updates protocols and gateways.
        /// </summary>
        void CreateNewProject(ProjectModel pm)
        {
            projectModel.SaveOrginalFile = true;
            ProjectLoader.Instance.CreateProject(projectModel);
            UpdateProtocolsAndGateways();
        }

        /// <summary>
        /// Reads the project model from the PCB by ref, so projectModel may be replaced. If that
        /// read fails, the project is loaded locally with an arrow cursor, a new project is created
        /// when that load sets status error, and the load is reported as a success. If it succeeds,
        /// the XML is loaded, the HC version is checked, and then the project version.
        /// </summary>
        private void LoadFromPcb()
        {
            if (loadingProcess)
            {
                StepExecutionStatus status = pcbProjectLoader.GetPcbProjectModel(ref projectModel);
                if (!status.Success)
                {
                    Cursor oldCursor = this.Cursor;
                    this.Cursor = Cursors.Arrow;
                    VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.LoadProject(projectModel);
                    this.Cursor = oldCursor;
                    if( projectModel.Status == ProjectModel.EStatus.error )             
                        CreateNewProject(projectModel);
                    UpdateProtocolsAndGateways();
                    SetSuccessStatusAndCloseWindow();
                }
                else
                {
                    if (status.Success == true)
                    {
                        status = pcbProjectLoader.LoadXml();
                        if (status.Success == true)
                        {
                            System.Threading.Thread.Sleep(100);
                            // CheckHCVersion fails only for a newer PCB version, and its message
                            // box is then the only feedback, because no further step runs. A PCB
                            // with no program still passes here.
                            if (CheckHCVersion().Success)
                            {
                                System.Threading.Thread.Sleep(100);
                                CheckProjectVersion();
                            }
                        }
                        else if (status.Status == StepExecutionStatus.ErrorStatus.projectEmpty)
                        {
                            CreateNewProject(projectModel);
                            SetSuccessStatusAndCloseWindow();
                        }
                        else
                        {
                            SetErrorStatus( imageStep3, status.Message );
                        }
                    }
                    else
                    {
                        SetErrorStatus(imageStep3, status.Message);
                    }
                }
            }
        }

        /// <summary>
        /// A server without a name is first set up in the ManageServer dialog in new-server mode
        /// for its IP. It returns false unless that dialog reports success; a server that already
        /// has a name passes straight through.
        /// </summary>
        private bool ConfigureServer()
        {
            if (string.IsNullOrEmpty(projectModel.PcbModel.ConnectionData.Name))            
            {
                VelviBex.ServerManagement.View.ManageServer manageServer = new VelviBex.ServerManagement.View.ManageServer(VelviBex.ServerManagement.View.ManageServer.ServerSetupMode.newServer, projectModel.PcbModel.ConnectionData.IP);
                manageServer.Owner = this;
                manageServer.ShowDialog();
                if (manageServer.ProgramingStatus != VelviBex.ServerManagement.View.ManageServer.ServerProgramingStatus.success)
                    return false;
            }

            return true;            
        }

        /// <summary>
        /// Reads the server info and records whether this is the same server as the current
        /// connection; the Closing handler later copies that into userSettingsOverwrite. After
        /// ConfigureServer, the info is read again so changes made in the server dialog are picked
        /// up. It then prepares the folder, saves the status file and reads the project from the
        /// PCB. A failed configuration cancels the load.
        /// </summary>
        private void CheckServerInfo()
        {
            if (loadingProcess)
            {
                projectModel.PcbModel = pcbProjectLoader.GetServerInfo();
                ProjectLoader.Instance.reconnectedSameServer = ProjectLoader.Instance.IsCurrentConnection(projectModel.PcbModel.ConnectionData);
                if (ConfigureServer())
                {
                    projectModel.PcbModel = pcbProjectLoader.GetServerInfo();
                    RunServerFolder();
                    ProjectLoader.Instance.SaveStatusBin(projectModel);
                    System.Threading.Thread.Sleep(200);
                    LoadFromPcb();
                }
                else
                {
                    Cancel();
                }                
            }
        }

        /// <summary>
        /// Turns a server name into a directory name that does not exist yet. The name is trimmed,
        /// and every character other than an ASCII letter, a digit, '_' or '-' becomes '_'. Then
        /// "-1", "-2" and so on are appended until ProjectLoader finds no such directory. For
        /// example, " Main Hall " gives "Main_Hall", or "Main_Hall-1" if that exists. Null or
        /// whitespace input throws.
        /// </summary>
        public static string GenerateFolderForServer(string baseName)
        {
            if (string.IsNullOrWhiteSpace(baseName))
                throw new Exception( "Invalid server name provided to folder creation method!" );

            string result = "";
            baseName = baseName.Trim();
            // Filter unwanted characters:
            for( int i = 0; i < baseName.Length; i++ )
                result += (baseName[i] == '_' || baseName[i] == '-' || (baseName[i] >= 'a' && baseName[i] <= 'z') || (baseName[i] >= 'A' && baseName[i] <= 'Z') || (baseName[i] >= '0' && baseName[i] <= '9')) ? baseName[i] : '_';
            string dir = result;
            int count = 0;
            // The suffix is always added to the filtered base name, not to the previous candidate,
            // so the candidates run Main_Hall, Main_Hall-1, Main_Hall-2.
            while( ProjectLoader.Instance.DirectoryExist( dir ) )
            {
                count++;
                dir = result + "-" + count;
            }
            return dir;
        }

        /// <summary>
        /// Assigns the PCB model a folder name derived from the server name, and creates the
        /// project directory if ProjectLoader reports that it is missing.
        /// </summary>
        private void RunServerFolder()
        {
            if (loadingProcess)
            {
                projectModel.PcbModel.FolderName = GenerateFolderForServer(projectModel.PcbModel.ConnectionData.Name );
                if (!ProjectLoader.Instance.DirectoryExist(projectModel))
                {
                    ProjectLoader.Instance.CreateDirectory(projectModel);
                }
            }
        }

        /// <summary>
        /// Checks the versions and warns with a message box for a newer PCB version, an older PCB
        /// version, or a PCB without a program. Only the newer case returns Success false. The
        /// no-program case returns success with status projectEmpty. When loading has stopped, it
        /// returns a failure without checking.
        /// </summary>
        private StepExecutionStatus CheckHCVersion()
        {
            if (loadingProcess)
            {
                StepExecutionStatus step = new StepExecutionStatus() { Success = true };

                var versionResult = pcbProjectLoader.VerifyVersions();

                if( versionResult == VelviBex.ViewModel.Dialogs.FlashLoadingViewModel.FlashAndVersionCheckResult.NewerInPcb )
                {
                    string msg = VelviBex.View.Dialogs.FlashLoadingDialog_Res.ProjectFromNewerVersionVelviBexCannotBeLoaded;

                    VelviBex.View.Dialogs.MessageBox.Show(msg, VelviBex.View.Dialogs.FlashLoadingDialog_Res.LoadingErrorMessage, VelviBex.View.Dialogs.MessageBoxButton.OK, MessageBoxImage.Hand, false);
                    step.Message = VelviBex.View.Dialogs.FlashLoadingDialog_Res.InvalidProjectVersionCaption;
                    step.Success = false;
                }
                if( versionResult == VelviBex.ViewModel.Dialogs.FlashLoadingViewModel.FlashAndVersionCheckResult.OlderInPcb )
                {
                    string msg = VelviBex.View.Dialogs.FlashLoadingDialog_Res.ProjectFromDifferentVersionVelviBexProjectWillBeConvertedToCurrentVersionRemoteControlWillBeDisabled;

                    VelviBex.View.Dialogs.MessageBox.Show(msg, VelviBex.View.Dialogs.FlashLoadingDialog_Res.DifferentVersionMessage, VelviBex.View.Dialogs.MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                }
                if( versionResult == VelviBex.ViewModel.Dialogs.FlashLoadingViewModel.FlashAndVersionCheckResult.PcbHasNoProgram )
                {
                    string msg = VelviBex.View.Dialogs.FlashLoadingDialog_Res.PcbHasNoProgram_ErrorMessage;

                    VelviBex.View.Dialogs.MessageBox.Show(msg, VelviBex.View.Dialogs.FlashLoadingDialog_Res.PcbHasNoProgram_ErrorCaption, VelviBex.View.Dialogs.MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                    step.Status = StepExecutionStatus.ErrorStatus.projectEmpty;
                }

                return step;
            }

            return new StepExecutionStatus() { Success = false };
        }

        /// <summary>
        /// Makes a fresh copy of projectModel, fills it from the PCB, and compares the versions. If
        /// the local project has version zero, a new project is offered; if the PCB project has
        /// version zero, it loads from installation, or from installation alone when read-only.
        /// Equal versions load from disc, and different versions let the user choose. A failed read
        /// is reported on step 4.
        /// </summary>
        private void CheckProjectVersion()
        {
            if (loadingProcess)
            {
                pcbProjectModel = ProjectModel.DefaultPcbSolution;
                pcbProjectModel.Copy(projectModel);
                StepExecutionStatus status = pcbProjectLoader.GetPcbProjectModel(ref pcbProjectModel);
                if (status.Success)
                {
                    switch (projectModel.CompareVersion(pcbProjectModel))
                    {
                        case ProjectModel.EVersion.otherZero:
                            RunNewProject();
                            break;
                        case ProjectModel.EVersion.thisZero:
                            if (ProjectLoader.Instance.IsReadOnly(projectModel))
                                projectModel.Status = ProjectModel.EStatus.loadFromInstallationAlone;
                            else
                                projectModel.Status = ProjectModel.EStatus.loadFromInstallation;
                            HandleLoad();
                            break;
                        case ProjectModel.EVersion.same:
                            projectModel.Status = ProjectModel.EStatus.loadFromDisc;
                            HandleLoad();
                            break;
                        case ProjectModel.EVersion.different:
                            // The working folder is searched for a work file; only the first match
                            // is used. When one exists, its number and date are offered against
                            // the PCB's, and choosing it copies that work file's model into
                            // projectModel.
                            string[] files = System.IO.Directory.GetFiles(System.IO.Path.Combine(ProjectLoader.Instance.WorkingFolder, projectModel.FolderName), "*" + ProjectModel.WorkProjectFileNamePart);
                            if (files.Length > 0)
                            {
                                ProjectModel localWorkCopy = ProjectLoader.CreateProjectModelFromPath(files[0], false);
                                ChoiceProjectVersion choice = new ChoiceProjectVersion();
                                choice.DiscVersionDateText = localWorkCopy.DateTime;
                                choice.DiscVersionText = localWorkCopy.No;
                                choice.IsWorkFile = true;
                                choice.InstalationVersionDateText = pcbProjectModel.DateTime;
                                choice.InstalationVersionText = pcbProjectModel.No;
                                if (choice.ShowDialog() == true)
                                {
                                    if (choice.SelectedVersion == ChoiceProjectVersion.Selected.fromInstalation)
                                        projectModel.Status = ProjectModel.EStatus.loadFromInstallation;
                                    else
                                    {
                                        projectModel.Copy(localWorkCopy);
                                        projectModel.Status = ProjectModel.EStatus.loadFromDisc;
                                    }
                                    HandleLoad();
                                }
                                else
                                {
                                    // Closing the choice dialog without confirming falls back to
                                    // the disc version.
                                    projectModel.Status = ProjectModel.EStatus.loadFromDisc;
                                    HandleLoad();
                                }
                            }
                            else
                            {
                                // With no work file, the dialog offers projectModel's own number
                                // and date as the disc version.
                                ChoiceProjectVersion choice = new ChoiceProjectVersion();
                                choice.DiscVersionDateText = projectModel.DateTime;
                                choice.DiscVersionText = projectModel.No;
                                choice.IsWorkFile = true;
                                choice.InstalationVersionDateText = pcbProjectModel.DateTime;
                                choice.InstalationVersionText = pcbProjectModel.No;
                                if (choice.ShowDialog() == true)
                                {
                                    if (choice.SelectedVersion == ChoiceProjectVersion.Selected.fromInstalation)
                                        projectModel.Status = ProjectModel.EStatus.loadFromInstallation;
                                    else
                                        projectModel.Status = ProjectModel.EStatus.loadFromDisc;
                                    HandleLoad();
                                }
                                else
                                {
                                    projectModel.Status = ProjectModel.EStatus.loadFromDisc;
                                    HandleLoad();
                                }
                            }
                            break;
                        default: break;
                    }

                }
                else
                    Step4Status(status);
            }
        }

        /// <summary>
        /// Every outcome of the NewProject dialog ends in the success status and close timer.
        /// Cancelling when no project was loaded also shuts the application down straight after.
        /// </summary>
        private void RunNewProject()
        {
            if (loadingProcess)
            {
                Mouse.OverrideCursor = null;
                NewProject newProject = new NewProject(projectModel);
                newProject.Owner = this;
                if (newProject.ShowDialog() == true)
                {
                    SetSuccessStatusAndCloseWindow();
                }
                else
                {
                    if (ProjectLoader.Instance.ProjectLoaded == true) SetSuccessStatusAndCloseWindow();
                    else
                    {
                        SetSuccessStatusAndCloseWindow();
                        Application.Current.Shutdown();
                    }
                }
            }
        }

        /// <summary>
        /// Final load step; the Status chosen earlier selects the path. The step-4 bar is reset to
        /// the range 0 to 1 so that LoadingProgress fractions fill it. Every path reports through
        /// Step4Status, and only a success starts the close timer.
        /// </summary>
        private void HandleLoad()
        {
            if (loadingProcess)
            {
                // A maximum of 1 lets LoadingProgress treat the bar as a fraction.
                progressBarStep4.Maximum = 1;
                progressBarStep4.Value = 0;
                StepExecutionStatus status = new StepExecutionStatus() { Success = true };

                switch (projectModel.Status)
                {
                    // Loads from disk with no PCB involved; ProjectLoader signals failure by
                    // setting the model's status to error.
                    case ProjectModel.EStatus.loadFromDiscAlone:
                        VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.LoadProject(projectModel);
                        if (projectModel.Status == ProjectModel.EStatus.error)
                        {
                            status.Success = false;
                            status.Message = projectModel.ErrorMessage;
                        }
                        break;
                    case ProjectModel.EStatus.loadFromDisc:
                        // If the project file is missing from the working directory, the PCB XML
                        // is saved first so there is a local copy to load.
                        if (!System.IO.File.Exists(System.IO.Path.Combine(Settings.Default.WorkingDirectory, projectModel.Path)))
                            VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.SaveProjectFromXml(pcbProjectModel, pcbProjectLoader.XML() );
                        VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.AddToLastConnections(projectModel);

                        status = pcbProjectLoader.LoadProject( false );
                        if (status.Success == true)
                        {
                            VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.LoadProject(projectModel);
                            if (projectModel.Status == ProjectModel.EStatus.error)
                            {
                                status.Success = false;
                                status.Message = projectModel.ErrorMessage;
                            }
                            else
                            {
                                UpdateProtocolsAndGateways();
                            }
                        }
                        break;
                    // A read-only installation is loaded directly from the PCB with
                    // LoadProject(true); nothing is saved locally and ProjectLoader does not load
                    // it again.
                    case ProjectModel.EStatus.loadFromInstallationAlone:
                        VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.AddToLastConnections(pcbProjectModel);
                        Mouse.OverrideCursor = Cursors.Wait;

                        status = pcbProjectLoader.LoadProject( true );
                        if (status.Success == true)
                        {
                            UpdateProtocolsAndGateways();
                        }
                        break;
                    case ProjectModel.EStatus.loadFromInstallation:
                    case ProjectModel.EStatus.loadFromLastConnections:
                    case ProjectModel.EStatus.loadFromIp:
                        // The PCB's XML is saved as pcbProjectModel and recorded as a recent
                        // connection before the PCB load runs.
                        VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.SaveProjectFromXml(pcbProjectModel, pcbProjectLoader.XML() );
                        VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.AddToLastConnections(pcbProjectModel);
                        Mouse.OverrideCursor = Cursors.Wait;

                        status = pcbProjectLoader.LoadProject( false );
                        if (status.Success == true)
                        {
                            VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.LoadProject(pcbProjectModel);
                            // This case loads pcbProjectModel and checks it for an error.
                            if (pcbProjectModel.Status == ProjectModel.EStatus.error)
                            {
                                status.Success = false;
                                status.Message = pcbProjectModel.ErrorMessage;
                            }
                            else
                            {
                                UpdateProtocolsAndGateways();
                            }
                        }
                        break;
                    // Exceptions from the path load become a failed status with the exception
                    // message, and a model status of error overrides that message.
                    case ProjectModel.EStatus.loadFromPath:
                        Mouse.OverrideCursor = Cursors.Wait;
                        try
                        {
                            VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.LoadProject(projectModel);
                        }
                        catch (Exception ex)
                        {
                            Mouse.OverrideCursor = null;
                            status.Success = false;
                            status.Message = ex.Message;
                        }
                        if (projectModel.Status == ProjectModel.EStatus.error)
                        {
                            status.Success = false;
                            status.Message = projectModel.ErrorMessage;
                        }
                        break;
                    // Statuses without a load path here, such as save or search, fail with the
                    // undefined load type message.
                    default:
                        status.Success = false;
                        status.Message = LoadProject_Res.undefinedLoadType;
                        break;
                }
                Step4Status(status);
                if (status.Success == true)
                {
                    SetSuccessStatusAndCloseWindow();
                }
            }
        }

        #endregion LOAD METHODS

        #region STATUS INFO METHODS

        /// <summary>
        /// Resets the step display for a fresh connection: a spinner on step 1, plain icons on
        /// steps 2 to 4, and the wait cursor.
        /// </summary>
        private void Step0Status()
        {
            if (loadingProcess)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                imageStep1.Visibility = System.Windows.Visibility.Collapsed;
                progressBarStep1.Visibility = System.Windows.Visibility.Visible;
                imageStep2.Visibility = System.Windows.Visibility.Visible;
                progressBarStep2.Visibility = System.Windows.Visibility.Collapsed;
                imageStep3.Visibility = System.Windows.Visibility.Visible;
                progressBarStep3.Visibility = System.Windows.Visibility.Collapsed;
                imageStep4.Visibility = System.Windows.Visibility.Visible;
                progressBarStep4.Visibility = System.Windows.Visibility.Collapsed;
                RefreshLoading();
            }
        }

        /// <summary>
        /// Success puts the OK icon on step 1 and moves the spinner to step 2; failure shows the
        /// error on step 1. Steps 2 and 3 follow the same pattern, one step further on.
        /// </summary>
        private void Step1Status(StepExecutionStatus status)
        {
            if (loadingProcess)
            {
                progressBarStep1.Visibility = System.Windows.Visibility.Collapsed;
                imageStep1.Visibility = System.Windows.Visibility.Visible;
                if (status.Success)
                {
                    SetStepSuccessStatus(imageStep1);
                    imageStep2.Visibility = System.Windows.Visibility.Collapsed;
                    progressBarStep2.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    SetErrorStatus(imageStep1, status.Message);
                }
                RefreshLoading();
            }
        }

        /// <summary>
        /// Sizes the step-3 bar to the reported item count and queues a refresh at Send priority,
        /// the highest.
        /// </summary>
        private void ReadProjectInfoStatus(StepExecutionStatus status)
        {
            if (loadingProcess)
            {
                progressBarStep3.Maximum = status.ProgressMax;
                progressBarStep3.Value = 0;
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(RefreshLoading));
            }
        }

        private void Step2Status(StepExecutionStatus status)
        {
            if (loadingProcess)
            {
                progressBarStep2.Visibility = System.Windows.Visibility.Collapsed;
                imageStep2.Visibility = System.Windows.Visibility.Visible;
                if (status.Success)
                {
                    SetStepSuccessStatus(imageStep2);
                    imageStep3.Visibility = System.Windows.Visibility.Collapsed;
                    progressBarStep3.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    SetErrorStatus(imageStep2, status.Message);
                }
                RefreshLoading();
            }
        }

        private void Step3Status(StepExecutionStatus status)
        {
            if (loadingProcess)
            {
                progressBarStep3.Visibility = System.Windows.Visibility.Collapsed;
                imageStep3.Visibility = System.Windows.Visibility.Visible;
                if (status.Success)
                {
                    SetStepSuccessStatus(imageStep3);
                    imageStep4.Visibility = System.Windows.Visibility.Collapsed;
                    progressBarStep4.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    SetErrorStatus(imageStep3, status.Message);
                }
                RefreshLoading();
            }
        }

        /// <summary>
        /// A failure on the last step hides the repeat button. Earlier step failures leave it
        /// visible.
        /// </summary>
        private void Step4Status(StepExecutionStatus status)
        {
            if (loadingProcess)
            {
                progressBarStep4.Visibility = System.Windows.Visibility.Collapsed;
                imageStep4.Visibility = System.Windows.Visibility.Visible;
                if (status.Success)
                {
                    SetStepSuccessStatus(imageStep4);
                }
                else
                {
                    SetErrorStatus(imageStep4, status.Message);
                    repeat.Visibility = Visibility.Hidden;
                }
                RefreshLoading();
            }
        }

        /// <summary>
        /// The argument is not used: each call moves the step-3 bar up by one, so it fills after as
        /// many calls as the ProgressMax set by ReadProjectInfoStatus.
        /// </summary>
        private void ReadingProgress(int progressValue)
        {
            if (loadingProcess)
            {
                progressBarStep3.Value = ++(Progress);
                RefreshLoading();
            }
        }

        /// <summary>
        /// Each call closes a fraction of the remaining gap. With a maximum of 1, two calls of 0.5
        /// give 0.5 and then 0.75, and a call of 1 fills the bar. Fractions from 0 to 1 never push
        /// the bar past its maximum.
        /// </summary>
        private void LoadingProgress(double progressValue)
        {
            if (loadingProcess)
            {
                progressBarStep4.Value += (progressBarStep4.Maximum - progressBarStep4.Value) * progressValue;
                RefreshLoading();
            }
        }

        /// <summary>
        /// Saves the project, switches to the status view with the success text and icon, and
        /// clears any fixed widths so the text sizes to fit. The window is not closed here: a
        /// one-second timer closes it so the success status stays visible.
        /// </summary>
        private void SetSuccessStatusAndCloseWindow()
        {
            if (loadingProcess)
            {
                VelviBex.ProjectManagement.ViewModel.ProjectLoader.Instance.SaveProject();
                SwitchView(LoadProject.DialogMode.loadStatus);
                RefreshLoading();
                statusText.Text = VelviBex.ProjectManagement.ViewModel.ResourceReader.GetLocalizedString("Success_Text", VelviBex.ProjectManagement.ViewModel.ResourceReader.Type.LoadProject);
                Refresh(statusText);
                BitmapImage bmpImg = new BitmapImage();
                bmpImg.BeginInit();
                bmpImg.UriSource = iSuccessBitmapURI32;
                bmpImg.EndInit();
                imageStatus.Source = bmpImg;
                Refresh(imageStatus);
                statusText.ClearValue(FrameworkElement.WidthProperty);
                statusText.ClearValue(FrameworkElement.MaxWidthProperty);
                statusText.ClearValue(FrameworkElement.MinWidthProperty);
                stackPanelStatus.Visibility = System.Windows.Visibility.Visible;
                Refresh(stackPanelStatus);
                iCloseWindowTimer = new DispatcherTimer();
                iCloseWindowTimer.Interval = TimeSpan.FromSeconds(1);
                iCloseWindowTimer.Tick += new EventHandler(iCloseWindowTimer_Tick);
                iCloseWindowTimer.Start();
                VelviBex.Utils.Media.PlaySuccessSound();
                Mouse.OverrideCursor = null;
            }
        }

        DispatcherTimer iCloseWindowTimer;

        /// <summary>
        /// Acts only while loading is still marked active. Clearing the flag, stopping the timer
        /// and closing without shutdown make this happen once.
        /// </summary>
        void iCloseWindowTimer_Tick(object sender, EventArgs e)
        {
            if (loadingProcess)
            {
                loadingProcess = false;
                iCloseWindowTimer.Stop();
                iCloseWindowTimer.IsEnabled = false;
                CloseOnly();
            }
        }

        /// <summary>
        /// Builds a new bitmap from the success URI for each call and sets it on the given step
        /// icon.
        /// </summary>
        private void SetStepSuccessStatus(Image image)
        {
            if (loadingProcess)
            {
                BitmapImage bmpImg = new BitmapImage();
                bmpImg.BeginInit();
                bmpImg.UriSource = iSuccessBitmapURI32;
                bmpImg.EndInit();
                image.Source = bmpImg;
            }
        }

        /// <summary>
        /// Switches to the status view, puts the error icon on the failing step and on the status
        /// panel, shows the message, closes the PCB connection and plays the error sound.
        /// StopLoading runs even if loading had already stopped, so cancel and repeat are enabled
        /// again.
        /// </summary>
        private void SetErrorStatus(Image image, string errorMessage)
        {
            if (loadingProcess)
            {
                SwitchView(LoadProject.DialogMode.loadStatus);
                BitmapImage bmpImg = new BitmapImage();
                bmpImg.BeginInit();
                bmpImg.UriSource = iErrorBitmapURI32;
                bmpImg.EndInit();
                image.Source = bmpImg;
                statusText.Text = errorMessage;
                bmpImg = new BitmapImage();
                bmpImg.BeginInit();
                bmpImg.UriSource = iErrorBitmapURI32;
                bmpImg.EndInit();
                imageStatus.Source = bmpImg;
                ConToPcb.Singleton.Close();
                Mouse.OverrideCursor = null;
                VelviBex.Utils.Media.PlayErrorSound();
            }
            StopLoading();
        }

        /// <summary>
        /// Forces every step panel, bar and icon to redraw, but only while a load is active.
        /// </summary>
        private void RefreshLoading()
        {
            if (loadingProcess)
            {
                Refresh(stackPanelLoading);
                Refresh(stackPanelStep1);
                Refresh(stackPanelStep2);
                Refresh(stackPanelStep3);
                Refresh(stackPanelStep4);
                Refresh(progressBarStep1);
                Refresh(progressBarStep2);
                Refresh(progressBarStep3);
                Refresh(progressBarStep4);
                Refresh(imageStep1);
                Refresh(imageStep2);
                Refresh(imageStep3);
                Refresh(imageStep4);
            }
        }

        /// <summary>
        /// Calls an empty delegate synchronously at Loaded priority. The call returns only after
        /// the dispatcher has handled the queued higher-priority work, such as layout and
        /// rendering, so UI changes become visible during long-running work on the UI thread.
        /// </summary>
        public static void Refresh(DependencyObject obj)
        {
            obj.Dispatcher.Invoke(DispatcherPriority.Loaded, new NoArgDelegate(delegate { }));
        }

        /// <summary>
        /// Runs after each successful network or project load. It builds an add-module model on the
        /// main view model's project view model and has it update protocols and gateways.
        /// </summary>
        private void UpdateProtocolsAndGateways()
        {
            VelviBex.AddModule.Model.BaseAddModuleModel mm = new VelviBex.AddModule.Model.BaseAddModuleModel(applicationMainViewModel.ProjectViewModel);
            mm.UpdateProtocolsAndGateways();
        }

        #endregion STATUS INFO METHODS
    }
}
