/*
 * Runs a modal window that connects to the remote server held in projectModel.PcbModel,
 * authenticates, saves the server's current project locally, writes the local project to the
 * server, and shows each step's outcome as an icon or progress bar. Work starts when Loaded fires:
 * the handler subscribes the step handlers to the loader and runner events and queues
 * ConnectAndRun. From there each status callback leads into the next phase: connect, authenticate,
 * firmware and server checks, then Write. A failed step shows an error icon and message, switches
 * to loadStatus so repeat and cancel become usable, and usually closes the connection. On success
 * a status panel appears and a one-second timer closes the window.
 */
#region Using directives
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using VelviBex.ViewModel;
using VelviBex.ProjectManagement.ViewModel;
using VelviBex.ProjectManagement.Model;
using VelviBex.ServerManagement.View;
using VelviBex.Utils;
using System.Threading;
using VelviBex.Model;
using VelviBex.IL;
using System.Windows.Threading;
using System.IO;
using Divelements.SandRibbon;
#endregion

namespace VelviBex.ProjectManagement.View
{
  public partial class RunProject : RibbonWindow
  {
    #region Local definitions 
    /// <summary>
    /// In run mode, repeat and cancel are disabled and the status panel is hidden. In loadStatus
    /// mode they are enabled and the panel is shown. SetErrorStatus always switches to loadStatus.
    /// </summary>
    public enum DialogMode
    {
      run,
      loadStatus
    }

    /// <summary>
    /// Refresh uses this type to queue an empty callback on a control's dispatcher.
    /// </summary>
    private delegate void NoArgDelegate();
    #endregion
    #region Constructors
    /// <summary>
    /// Stores the model, builds the loader and runner from the main view model, and localizes the
    /// two buttons. Nothing runs against the server yet, because the event subscriptions and icon
    /// URIs are only set up in RunProject_Loaded.
    /// </summary>
    public RunProject(ApplicationMainViewModel a, ProjectModel pm, RunProject.DialogMode newMode, Boolean isTemplate = false)
    {
      projectModel = pm;
      this.isTemplate = isTemplate;
      Mode = newMode;
      pcbProjectLoader = new PcbProjectLoader(a);
      pcbProjectRunner = new PcbProjectRunner(a);
      InitializeComponent();
      Ribbon.SetColorScheme(this, RibbonColorScheme.Silver);
      cancel.Content = ResourceReader.GetLocalizedString("cancelButton", ResourceReader.Type.LoadProject);
      repeat.Content = ResourceReader.GetLocalizedString("repeatButton", ResourceReader.Type.LoadProject);

      // Deferring the work to Loaded means the step images and progress bars already exist when
      // the first status handler touches them.
      this.Loaded += new RoutedEventHandler(RunProject_Loaded);
    }
    #endregion
    #region Properties
    public DialogMode Mode
    {
      get { return mode; }
      set { mode = value; }
    }    
    #endregion
    #region Methods

    /// <summary>
    /// The icon URIs are assigned before any subscription, because SetStepSuccessStatus and
    /// SetErrorStatus read them. BeginInvoke queues ConnectAndRun, so the connection starts after
    /// this handler returns rather than inside it.
    /// </summary>
    private void RunProject_Loaded(Object sender, RoutedEventArgs e)
    {
      SwitchView(mode);
      iSuccessBitmapURI32 = new Uri("pack://application:,,,/Resources/Icons/32/OKIcon.png");
      iErrorBitmapURI32 = new Uri("pack://application:,,,/Resources/Icons/32/ErrorExclamationIcon.png");
      pcbProjectLoader.ConnectStatus += new PcbProjectLoader.UpdateStatus(ConnectionStatus);
      pcbProjectLoader.AuthenticateStatus += new PcbProjectLoader.UpdateStatus(AuthenticateStatus);
      pcbProjectLoader.ReadProjectInfoStatus += new PcbProjectLoader.UpdateStatus(ReadProjectInfoStatus);
      pcbProjectLoader.ReadProjectStatus += new PcbProjectLoader.UpdateStatus(Step3Status);
      pcbProjectLoader.ReadingProgressCallback = LoadingProgress;
      pcbProjectRunner.StartFlashProgrammingStatus += new PcbProjectRunner.UpdateStatus(StartFlashProgrammingStatus);
      pcbProjectRunner.WriteRamRomStatus += new PcbProjectRunner.UpdateStatus(Step4Status);
      pcbProjectRunner.PrepareProcessProgress += new System.Action<double>(PrepareProgress);
      pcbProjectRunner.WriteProcessProgress = WrittingProgress;
      pcbProjectRunner.EndFlashProgrammingStatus += new PcbProjectRunner.UpdateStatus(Step5Status);
      Dispatcher.BeginInvoke(new ThreadStart(ConnectAndRun));
    }

    /// <summary>
    /// Restarts the whole sequence from step 0. Step0Status resets the icons of steps 1 to 4 but
    /// not step 5.
    /// </summary>
    private void repeat_Click(object sender, RoutedEventArgs e)
    {
      Dispatcher.BeginInvoke(new ThreadStart(ConnectAndRun));
    }

    private void SwitchView(DialogMode newMode)
    {
      Mode = newMode;
      if (mode == DialogMode.run)
      {
        repeat.IsEnabled = false;
        cancel.IsEnabled = false;
        stackPanelStatus.Visibility = Visibility.Hidden;
      }
      else if (mode == DialogMode.loadStatus)
      {
        repeat.IsEnabled = true;
        cancel.IsEnabled = true;
        stackPanelStatus.Visibility = Visibility.Visible;        
      }
    }

    /// <summary>
    /// AuthenticateStatus sets reconnectedSameServer to false before writing, so after a run that
    /// reached Write, userSettingsOverwrite also ends up false.
    /// </summary>
    private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      ProjectLoader.Instance.userSettingsOverwrite = ProjectLoader.Instance.reconnectedSameServer;
    }

    /// <summary>
    /// Minimizing this window also minimizes its owner. This needs Owner to be set, or the access
    /// throws.
    /// </summary>
    private void RibbonWindow_StateChanged(object sender, EventArgs e)
    {
      if (this.WindowState == System.Windows.WindowState.Minimized)
      {
        this.Owner.WindowState = System.Windows.WindowState.Minimized;
      }
    }

    private void cancel_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }
    #endregion
    #region Connecting to Server Phase
      /// <summary>
      /// If the connection is already open, step 1 is marked successful without reconnecting and
      /// authentication starts at once. Otherwise this window's dispatcher is passed to the
      /// connection before Connect, and the result arrives through ConnectionStatus.
      /// </summary>
      public void ConnectAndRun()
      {
          Step0Status();
          if (ConToPcb.Singleton.IsOpened)
          {
              StepExecutionStatus s = new StepExecutionStatus() { Success = true };
              Step1Status(s);
              pcbProjectLoader.Authenticate(projectModel.PcbModel);
          }
          else
          {
              ConToPcb.Singleton.AttachGUIDispatcher(this.Dispatcher);
              pcbProjectLoader.Connect(projectModel.PcbModel);
          }
      }
    /// <summary>
    /// On success, marks step 1, fires the connection-opened notification and moves on to
    /// authentication. On failure, asks the user for an address instead of showing an error.
    /// </summary>
    private void ConnectionStatus(StepExecutionStatus status)
    {
      if (status.Success)
      {
        Step1Status(status);
        ConToPcb.Singleton.FireConnectionOpened();
        pcbProjectLoader.Authenticate(projectModel.PcbModel);
      }
      else
      {
        RunIPAddress();
      }
    }

    /// <summary>
    /// The wait cursor is cleared so the dialog is usable. The IPAddress dialog receives
    /// projectModel, so OK retries Connect with whatever it holds. On cancel, the window closes
    /// with a false result when the project file already exists locally; otherwise step 1 is marked
    /// failed, which also closes the connection.
    /// </summary>
    private void RunIPAddress()
    {
      Mouse.OverrideCursor = null;
      IPAddress a = new IPAddress(projectModel) { Owner = this };
      if ((bool)a.ShowDialog())
      {
        Mouse.OverrideCursor = Cursors.Wait;
        pcbProjectLoader.Connect(projectModel.PcbModel);
      }
      else
      {
        if (ProjectLoader.Instance.FileExist(projectModel.Path))
        {
          DialogResult = false;
          Close();
        }
        else
        {
          Step1Status(new StepExecutionStatus() { Success = false, Message = ResourceReader.GetLocalizedString("cancelOnUserRequest", ResourceReader.Type.LoadProject) });
        }
      }
    }
    #endregion
    #region Authenticating Phase
    /// <summary>
    /// On success the order matters: the firmware must match, then the server must be configured,
    /// and only then are the status file saved and Write started. A firmware mismatch closes the
    /// window inside RunFirmvareVersionNotMatched. An unconfigured server closes it with a false
    /// result. On failure, an open connection means the credentials were refused, so a password is
    /// asked for; a closed one means the server stopped answering.
    /// </summary>
    private void AuthenticateStatus(StepExecutionStatus status)
    {
      if (status.Success)
      {
        Step2Status(status);
        if (CheckFirmvareVersion())
        {
          if (CheckIfServerConfigured())
          {
            saveStatusBin();
            ProjectLoader.Instance.reconnectedSameServer = false;
            Write();
          }
          else
          {
            DialogResult = false;
            Close();
          }
        }
      }
      else
      {
        if (ConToPcb.Singleton.IsOpened)
        {
          RunPassword();
        }
        else
        {
          // Repeat and cancel are collapsed, so they stay invisible even after SetErrorStatus
          // enables them. Step0Status then Step1Status redraw the panel with step 1 as the failed
          // one.
          status.Message = RunProject_Res.NotResponding;
          cancel.Visibility = System.Windows.Visibility.Collapsed;
          repeat.Visibility = System.Windows.Visibility.Collapsed;
          Step0Status();
          Step1Status(status);
        }
        
      }
    }

    /// <summary>
    /// Re-reads the server info into the model. An empty server name counts as unconfigured. The
    /// user is then offered ManageServer set up for the server's IP, and the result counts as
    /// configured only when programming reports success, after which the info is read again.
    /// </summary>
    private bool CheckIfServerConfigured()
    {
      projectModel.PcbModel = pcbProjectLoader.GetServerInfo();
      if (string.IsNullOrEmpty(projectModel.PcbModel.ConnectionData.Name))
      {
        Mouse.OverrideCursor = null;
        YesNo q = new YesNo(YesNo.DialogMode.newServer) { Owner = this };
        if ((bool)q.ShowDialog())
        {
          ManageServer m = new ManageServer(ManageServer.ServerSetupMode.newServer, projectModel.PcbModel.ConnectionData.IP) { Owner = this };
          m.ShowDialog();
          if (m.ProgramingStatus != ManageServer.ServerProgramingStatus.success)
          {
            return false;
          }
          else
          {
            projectModel.PcbModel = pcbProjectLoader.GetServerInfo();
            return true;
          }
        }
        else
          return false;
      }
      return true;
    }

    /// <summary>
    /// Returns false after the mismatch dialog has already closed the connection and the window, so
    /// the caller must not continue.
    /// </summary>
    private Boolean CheckFirmvareVersion()
    {
      if (!pcbProjectLoader.IsFirmwareTheSame())
      {
        RunFirmvareVersionNotMatched();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Shows the main and HC versions, then closes the connection and this window without setting
    /// DialogResult.
    /// </summary>
    private void RunFirmvareVersionNotMatched()
    {
      Mouse.OverrideCursor = null;
      FirmwareVersion f = new FirmwareVersion(pcbProjectLoader.GetMainVersion(), pcbProjectLoader.GetHCVersion()) { Owner = this, Mode = FirmwareVersion.DialogMode.save };
      f.ShowDialog();
      ConToPcb.Singleton.Close();
      this.Close();
    }

    /// <summary>
    /// Same flow as RunIPAddress but for step 2: OK retries Authenticate with the possibly updated
    /// model, and cancel either closes the window or marks step 2 failed.
    /// </summary>
    private void RunPassword()
    {
      Mouse.OverrideCursor = null;
      Password a = new Password(projectModel) { Owner = this };
      if ((bool)a.ShowDialog())
      {
        Mouse.OverrideCursor = Cursors.Wait;
        pcbProjectLoader.Authenticate(projectModel.PcbModel);
      }
      else
      {
        if (ProjectLoader.Instance.FileExist(projectModel.Path))
        {
          DialogResult = false;
          Close();
        }
        else
        {
          Step2Status(new StepExecutionStatus() { Success = false, Message = ResourceReader.GetLocalizedString("cancelOnUserRequest", ResourceReader.Type.LoadProject) });
        }
      }
    }

    /// <summary>
    /// RunServerFolder runs before saving, so the model carries the folder name and the directory
    /// exists when SaveStatusBin is called.
    /// </summary>
    private void saveStatusBin()
    {
      projectModel.PcbModel = pcbProjectLoader.GetServerInfo();
      RunServerFolder();
      ProjectLoader.Instance.SaveStatusBin(projectModel);
    }

    private void RunServerFolder()
    {
      // The folder name is derived from the server's name.
      projectModel.PcbModel.FolderName = LoadProject.GenerateFolderForServer(projectModel.PcbModel.ConnectionData.Name);
      if (!ProjectLoader.Instance.DirectoryExist(projectModel))
      {
        ProjectLoader.Instance.CreateDirectory(projectModel);
      }
    }
    #endregion
    #region Writting Phase
    /// <summary>
    /// Step 3 shows the result of SaveServerVersion. The user settings are read before RunProject
    /// and pushed back one second after it succeeds, before the loaded project is saved. A size
    /// failure goes to CheckProjectSizeStatus, which leaves the connection open. If RunProject
    /// fails, this method does nothing further.
    /// </summary>
    private void Write()
    {
      StepExecutionStatus status = SaveServerVersion();
      Step3Status(status);
      if (status.Success)
      {
        status = pcbProjectRunner.CheckRamRomSize();
        if (status.Success)
        {
          UserSettingsDTO userSettings = pcbProjectRunner.GetUserSettingsDTO();
          status = pcbProjectRunner.RunProject();
          if (status.Success)
          {
            Thread.Sleep(1000);
            pcbProjectRunner.RestoreUserSettingsOnRemote(userSettings);
            SaveLoadedProject();
          }
        }
        else
        {
          CheckProjectSizeStatus(status);
        }
      }
    }

    /// <summary>
    /// The local projectModel shadows the field: server data is read into the local copy, and
    /// this.projectModel is only compared against it. The server's XML is downloaded and saved when
    /// the versions differ or no local file exists. An empty project on the server counts as
    /// success with nothing to save. Any exception becomes a failed status carrying the exception
    /// message.
    /// </summary>
    private StepExecutionStatus SaveServerVersion()
    {
      StepExecutionStatus status = new StepExecutionStatus() { Success = false };

      try
      {
        ProjectModel projectModel;        
        projectModel = ProjectModel.DefaultPcbSolution;
        projectModel.Copy(this.projectModel);
        status = pcbProjectLoader.GetPcbProjectModel(ref projectModel);
        if (status.Success)
        {
          if ((projectModel.CompareVersion(this.projectModel) != ProjectModel.EVersion.same) ||
            (!ProjectLoader.Instance.FileExist(this.projectModel.Path)))
          {
            status = pcbProjectLoader.LoadXml();
            if (status.Success)
            {
              ProjectLoader.Instance.SaveProjectFromXml(projectModel, pcbProjectLoader.XML());
            }
          }
        }
        else
        {
          if (status.Status == StepExecutionStatus.ErrorStatus.projectEmpty)
          {
            status.Success = true;
          }
        }
      }
      catch (Exception e)
      {
        status.Success = false;
        status.Message = e.Message;
      }

      return status;
    }

    /// <summary>
    /// PathTmp is read before GetPcbProjectModel refills projectModel by reference. If that read
    /// fails, the method returns without showing success, so the window stays open.
    /// </summary>
    private void SaveLoadedProject()
    {
      String afterPath = projectModel.PathTmp;
      if (!pcbProjectLoader.GetPcbProjectModel(ref projectModel).Success)
        return;
      ProjectLoader.Instance.SaveProjectAfterRun(projectModel, afterPath);
      ProjectLoader.Instance.AddToLastConnections(projectModel);
      SetSuccessStatusAndCloseWindow();
    }
    #endregion
    #region Loading Panel
    /// <summary>
    /// Sets the wait cursor, shows step 1's progress bar and shows the icons of steps 2 to 4, which
    /// resets a previous run's results. Step 5 is left as it was.
    /// </summary>
    private void Step0Status()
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

    /// <summary>
    /// Each StepN handler hides its own bar and shows its icon. On success it also hands the
    /// progress bar to the next step, so only one step looks active at a time.
    /// </summary>
    private void Step1Status(StepExecutionStatus status)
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
        SetErrorStatus(imageStep1, status.Message, true);
      }
      RefreshLoading();
    }

    /// <summary>
    /// The refresh is queued at Send priority, ahead of other pending dispatcher work.
    /// </summary>
    private void CheckProjectSizeStatus(StepExecutionStatus status)
    {
      ProjectSizeError(status.Message);
      Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(RefreshLoading));
    }

    /// <summary>
    /// Marks step 4 as failed with closeConnection false, so a size error keeps the connection
    /// open.
    /// </summary>
    private void ProjectSizeError(String message)
    {
      progressBarStep4.Value = 0;
      progressBarStep4.Visibility = System.Windows.Visibility.Collapsed;
      imageStep4.Visibility = System.Windows.Visibility.Visible;
      SetErrorStatus(imageStep4, message, false);
    }
    
    /// <summary>
    /// The bar's maximum comes from ProgressMax, and each WrittingProgress callback adds one toward
    /// it.
    /// </summary>
    private void StartFlashProgrammingStatus(StepExecutionStatus status)
    {
      progressBarStep4.Value = 0;
      if (status.Success)
      {        
        progressBarStep4.Maximum = status.ProgressMax;       
      }
      else
      {
        ProjectSizeError(status.Message);
      }
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(RefreshLoading));
    }

    /// <summary>
    /// Step 3's bar is sized from ProgressMax, and each LoadingProgress callback adds one toward
    /// it.
    /// </summary>
    private void ReadProjectInfoStatus(StepExecutionStatus status)
    {
      progressBarStep3.Maximum = status.ProgressMax;
      progressBarStep3.Value = 0;
      Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(RefreshLoading));
    }

    private void Step2Status(StepExecutionStatus status)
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
        SetErrorStatus(imageStep2, status.Message, true);
      }
      RefreshLoading();
    }

    private void Step3Status(StepExecutionStatus status)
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
        SetErrorStatus(imageStep3, status.Message, true);
      }      
      RefreshLoading();
    }

    /// <summary>
    /// Hidden rather than Collapsed keeps the bar's layout space. There is no next step to hand
    /// over to.
    /// </summary>
    private void Step4Status(StepExecutionStatus status)
    {
      progressBarStep4.Visibility = System.Windows.Visibility.Hidden;
      imageStep4.Visibility = System.Windows.Visibility.Visible;
      if (status.Success)
      {
        SetStepSuccessStatus(imageStep4);
      }
      else
      {
        SetErrorStatus(imageStep4, status.Message, true);
      }
      RefreshLoading();
    }

    /// <summary>
    /// Same as Step4Status but for step 5.
    /// </summary>
    private void Step5Status(StepExecutionStatus status)
    {
      progressBarStep5.Visibility = System.Windows.Visibility.Hidden;
      imageStep5.Visibility = System.Windows.Visibility.Visible;
      if (status.Success)
      {
        SetStepSuccessStatus(imageStep5);
      }
      else
      {
        SetErrorStatus(imageStep5, status.Message, true);
      }
      RefreshLoading();
    }

    /// <summary>
    /// progressValue is ignored; each callback advances the bar by one. With Maximum 200, the bar
    /// fills after 200 callbacks. checked makes an int overflow throw instead of wrapping.
    /// </summary>
    private void LoadingProgress(int progressValue)
    {
      progressBarStep3.Value = ProgressL = checked(ProgressL + 1);
      RefreshLoading();
    }

    /// <summary>
    /// This counter is shared with PrepareProgress. For example, PrepareProgress(2.5) followed by
    /// two write callbacks leaves the bar at 4.5.
    /// </summary>
    private void WrittingProgress(int progressValue)
    {
      progressBarStep4.Value = ProgressW = ProgressW + 1;
      RefreshLoading();
    }

    private void PrepareProgress(double progressValue)
    {
      ProgressW = ProgressW + progressValue;
      progressBarStep4.Value = ProgressW;
      RefreshLoading();
    }

    /// <summary>
    /// Clearing the width constraints lets the success text size itself. The one-second timer
    /// closes the window after the panel and sound have been shown. DialogResult is not set here.
    /// </summary>
    private void SetSuccessStatusAndCloseWindow()
    {
      statusText.Text = RunProject_Res.Succes_Text;
      Refresh(statusText);
      BitmapImage successBitmapImg = new BitmapImage();
      successBitmapImg.BeginInit();
      successBitmapImg.UriSource = iSuccessBitmapURI32;
      successBitmapImg.EndInit();
      imageStatus.Source = successBitmapImg;
      Refresh(imageStatus);
      statusText.ClearValue(TextBlock.WidthProperty);
      statusText.ClearValue(TextBlock.MaxWidthProperty);
      statusText.ClearValue(TextBlock.MinWidthProperty);
      stackPanelStatus.Visibility = System.Windows.Visibility.Visible;
      Refresh(stackPanelStatus);
      iCloseWindowTimer = new System.Windows.Threading.DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
      iCloseWindowTimer.Tick += new EventHandler(iCloseWindowTimer_Tick);
      iCloseWindowTimer.Start();
      Media.PlaySuccessSound();
      Mouse.OverrideCursor = null;
    }

    /// <summary>
    /// Stopping the timer first makes Close run only once.
    /// </summary>
    private void iCloseWindowTimer_Tick(object sender, EventArgs e)
    {
      this.iCloseWindowTimer.Stop();
      this.iCloseWindowTimer.IsEnabled = false;
      this.Close();
    }

    /// <summary>
    /// A new BitmapImage is built on each call from the URI set in RunProject_Loaded.
    /// </summary>
    private void SetStepSuccessStatus(Image image)
    {
      BitmapImage successBitmapImg = new BitmapImage();
      successBitmapImg.BeginInit();
      successBitmapImg.UriSource = iSuccessBitmapURI32;
      successBitmapImg.EndInit();
      image.Source = successBitmapImg;
    }

    /// <summary>
    /// Switching to loadStatus enables repeat and cancel. The step image and the status image each
    /// get their own BitmapImage instance. closeConnection is false only for project size errors.
    /// </summary>
    private void SetErrorStatus(Image image, string errorMessage, bool closeConnection = true)
    {
      SwitchView(DialogMode.loadStatus);
      BitmapImage errorBitmapImg = new BitmapImage();
      errorBitmapImg.BeginInit();
      errorBitmapImg.UriSource = iErrorBitmapURI32;
      errorBitmapImg.EndInit();
      image.Source = errorBitmapImg;
      statusText.Text = errorMessage;
      errorBitmapImg = new BitmapImage();
      errorBitmapImg.BeginInit();
      errorBitmapImg.UriSource = iErrorBitmapURI32;
      errorBitmapImg.EndInit();
      imageStatus.Source = errorBitmapImg;
      if (closeConnection)
      {
        ConToPcb.Singleton.Close();
      }
      Mouse.OverrideCursor = null;
      Media.PlayErrorSound();
    }

    /// <summary>
    /// Refresh flushes the dispatcher that every element shares, so each call repeats the same
    /// flush rather than targeting one control.
    /// </summary>
    private void RefreshLoading()
    {
      Refresh(stackPanelRunning);
      Refresh(stackPanelStep1);
      Refresh(stackPanelStep2);
      Refresh(stackPanelStep3);
      Refresh(stackPanelStep4);
      Refresh(stackPanelStep5);
      Refresh(progressBarStep1);
      Refresh(progressBarStep2);
      Refresh(progressBarStep3);
      Refresh(progressBarStep4);
      Refresh(progressBarStep5);
      Refresh(imageStep1);
      Refresh(imageStep2);
      Refresh(imageStep3);
      Refresh(imageStep4);
      Refresh(imageStep5);
    }

    /// <summary>
    /// Invoke blocks until the empty delegate runs at Loaded priority. Work of higher priority
    /// queued on that dispatcher, including rendering, runs first, so pending visual changes show
    /// before the caller continues.
    /// </summary>
    public static void Refresh(DependencyObject obj)
    {
      obj.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Loaded, new NoArgDelegate(() => { }));
    }
    #endregion
    #region Members
    private DialogMode mode;
    private bool isTemplate;
    private ProjectModel projectModel;
    private PcbProjectLoader pcbProjectLoader;
    private PcbProjectRunner pcbProjectRunner;
    /// <summary>
    /// Created in SetSuccessStatusAndCloseWindow and stopped by its own tick.
    /// </summary>
    private System.Windows.Threading.DispatcherTimer iCloseWindowTimer;
    /// <summary>
    /// Stay null until RunProject_Loaded assigns them.
    /// </summary>
    Uri iSuccessBitmapURI32;
    Uri iErrorBitmapURI32;

    /// <summary>
    /// ProgressL counts loading callbacks one at a time. ProgressW is a double because
    /// PrepareProgress adds fractional amounts. Neither is reset between runs.
    /// </summary>
    int ProgressL;
    double ProgressW;
    #endregion
  }
}
