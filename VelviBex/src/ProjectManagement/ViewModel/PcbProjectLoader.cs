/*
 * Fetches a project from a connected board as a series of steps, each returning a
 * StepExecutionStatus and raising its own event when a handler is attached. LoadXml runs Prepare,
 * ReadProjectInfo, ReadProject and DecompressXml in that order on one shared FlashLoadingViewModel
 * and stops at the first failure. The connect path uses Connect, Authenticate, GetPcbProjectModel
 * and LoadProject against the ConToPcb singleton and the Connector. Authenticate does nothing
 * unless the connection is already open, so Connect has to run first. Steps catch exceptions and
 * report them in the status, and the Thread.Sleep calls block the calling thread between steps.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Threading;
using System.Xml.Linq;
using LEL.Commands;
using LEL.Dialogs;
using LEL.Localization;

using VelviBex.Model;
using VelviBex.IL;
using VelviBex.Model.Xml;
using VelviBex.ViewModel.FrontPanel;
using VelviBex.ViewModel.Xml;
using VelviBex.ViewModel.Dialogs;
using VelviBex.ViewModel.Actions;
using VelviBex.ProjectManagement.Model;
using VelviBex.ViewModel;
using HmXml = VelviBex.Model.Xml;


namespace VelviBex.ProjectManagement.ViewModel
{
    class PcbProjectLoader
    {

        /// <summary>
        /// Shared by every XML step and by LoadProject, VerifyVersions and XML(), so whatever state
        /// one call leaves on it carries into the next.
        /// </summary>
        VelviBex.ViewModel.Dialogs.FlashLoadingViewModel flashLoadingViewModel;
        Connector connector;

        /// <summary>
        /// Passed by Authenticate as the auth key; because it is public and static, a change here
        /// affects every loader.
        /// </summary>
        public static string DefaultPassword = "<default-password>";
        public static int AuthenticationRetryCount = 3;

        public delegate void UpdateStatus(StepExecutionStatus s);

        /// <summary>
        /// Both callbacks are handed unchanged to the FlashLoadingViewModel (loading to LoadProject
        /// or LoadProjectToRemote, reading to ReadProject), so set them before those steps run.
        /// </summary>
        public Action<double> LoadingProgressCallback;
        public Action<int> ReadingProgressCallback;


        public PcbProjectLoader(ApplicationMainViewModel application)
        {
            flashLoadingViewModel = new FlashLoadingViewModel(application);
            connector = new Connector(application);
        }

        /// <summary>
        /// Returns the status of the first step that fails, or of DecompressXml when all succeed. A
        /// one-second sleep follows each of the last three steps that runs, success or not, so a
        /// full run blocks for at least three seconds.
        /// </summary>
        public StepExecutionStatus LoadXml()
        {
            StepExecutionStatus s;
            s = Prepare();
            if (s.Success)
            {
                s = this.ReadProjectInfo();
                Thread.Sleep(1000);
                if (s.Success)
                {
                    s = this.ReadProject();
                    Thread.Sleep(1000);
                    if (s.Success)
                    {
                        s = this.DecompressXml();
                        Thread.Sleep(1000);
                    }
                }
            }
            return s;
        }
        #region Xml
        public event UpdateStatus PrepareStatus;
        public event UpdateStatus ReadProjectInfoStatus;
        public event UpdateStatus ReadProjectStatus;
        public event UpdateStatus DecompressXmlStatus;
        StepExecutionStatus Prepare()
        {
            // The message starts with the localized step name and any exception text is appended
            // straight after it.
            StepExecutionStatus stepStatus = new StepExecutionStatus() { Success = true, Message = ProjectManagement_Res.Prepare };
            try
            {
                flashLoadingViewModel.Prepare();
            }
            catch (Exception ex)
            {
                stepStatus.Message += ex.Message;
                stepStatus.Success = false;
            }
            if (this.PrepareStatus != null)
            {
                this.PrepareStatus(stepStatus);
            }
            return stepStatus;
        }
        StepExecutionStatus ReadProjectInfo()
        {
            StepExecutionStatus stepStatus = new StepExecutionStatus() { Success = true, Message = ProjectManagement_Res.ReadProjectInfo};
            try
            {
                flashLoadingViewModel.GetFlashInfo();
                flashLoadingViewModel.ProcessAndVerifyFlashInfo();
            }
            catch (Exception ex)
            {
                stepStatus.Message += ex.Message;
                stepStatus.Success = false;
                // Any failure while reading or verifying the flash info is classed as
                // projectEmpty, whatever the exception type.
                stepStatus.Status = StepExecutionStatus.ErrorStatus.projectEmpty;
            }
            if (this.ReadProjectInfoStatus != null)
            {
                // ProgressMax is filled only when a subscriber exists; without one the returned
                // status keeps its default maximum.
                stepStatus.ProgressMax = flashLoadingViewModel.CalcPartitionsCount();
                this.ReadProjectInfoStatus(stepStatus);
            }
            return stepStatus;
        }
        StepExecutionStatus ReadProject()
        {
            // This step starts its message with a single space instead of a resource string.
            StepExecutionStatus stepStatus = new StepExecutionStatus() { Success = true, Message = " " };
            try
            {
                flashLoadingViewModel.ReadProject(ReadingProgressCallback);
            }
            catch (VelviBex.Model.HomerFileSystem.HomerFileSystemOperationException ex)
            {
                stepStatus.Message += ex.ErrorMessage;
                stepStatus.Success = false;
                stepStatus.Status = StepExecutionStatus.ErrorStatus.projectErrorLoading;
            }
            catch (Exception ex)
            {
                stepStatus.Message += ex.Message;
                stepStatus.Success = false;
            }
            if (this.ReadProjectStatus != null)
	        {
                this.ReadProjectStatus(stepStatus);
	        }
            return stepStatus;
        }
        StepExecutionStatus DecompressXml()
        {
            StepExecutionStatus stepStatus = new StepExecutionStatus() { Success = true, Message = ProjectManagement_Res.DecompressXml };
            try
            {
                flashLoadingViewModel.DecompressILAndLoadToXml();
            }
            catch (Exception ex)
            {
                stepStatus.Message += ex.Message;
                stepStatus.Success = false;
            }
            if (this.DecompressXmlStatus != null)
            {
                this.DecompressXmlStatus(stepStatus);
            }
            return stepStatus;
        }
        #endregion
        #region Connect
        public event UpdateStatus GetPcbProjectModelStatus;
        public event UpdateStatus LoadProjectStatus;
        /// <summary>
        /// Any exception from PcbProjectModel, including its own "Empty pcbModel", is reported as
        /// projectEmpty.
        /// </summary>
        public StepExecutionStatus GetPcbProjectModel(ref ProjectModel pcbProjectModel)
        {
            StepExecutionStatus projectModelStatus = new StepExecutionStatus() { Success = true, Message = ProjectManagement_Res.GetPcbProjectModel};
            try
            {
                PcbProjectModel(ref pcbProjectModel);
            }
            catch (Exception ex)
            {
                projectModelStatus.Message += ex.Message;
                projectModelStatus.Success = false;
                projectModelStatus.Status = StepExecutionStatus.ErrorStatus.projectEmpty;
            }
            if (this.GetPcbProjectModelStatus != null)
            {
                this.GetPcbProjectModelStatus(projectModelStatus);
            }
            return projectModelStatus;
        }

        public StepExecutionStatus LoadProject(bool loadToEditor)
        {
            StepExecutionStatus projectLoadStatus = new StepExecutionStatus() { Success = true, Message = ProjectManagement_Res.LoadProject };
            
            // When EnableRC is false, nothing is loaded and the status stays successful.
            if (flashLoadingViewModel.EnableRC)
            {
                try
                {
                    // loadToEditor chooses between loading into the local editor and loading to
                    // the remote side.
                    if (loadToEditor)
                    {
                        flashLoadingViewModel.LoadProject(false, LoadingProgressCallback);
                    }
                    else
                    {
                        flashLoadingViewModel.LoadProjectToRemote(LoadingProgressCallback);
                    }
                    // The 300 ms pause runs only when the load returned without throwing.
                    Thread.Sleep(300);
                }
                catch (Exception ex)
                {
                    projectLoadStatus.Message += ex.Message;
                    projectLoadStatus.Success = false;
                }
            }
            if (this.LoadProjectStatus != null)
            {
                this.LoadProjectStatus(projectLoadStatus);
            }
            
            return projectLoadStatus;
        }
        /// <summary>
        /// Requests project info, waits up to 10 s for the reply, then parses it as three
        /// length-prefixed fields: one length byte followed by that many bytes. The fields are the
        /// name, the checksum and the timestamp.
        /// </summary>
        void PcbProjectModel(ref ProjectModel p)
        {
            var conn = ConToPcb.Singleton;
            conn.SendProjectInfo();
            Thread.Sleep(100);
            byte[] res;
            bool projectInfoResult = conn.WaitForEvent(RecCommandsEvents.ProjectInfo, TimeSpan.FromSeconds(10), out res);

            // The name is UTF-16, so its length byte counts bytes: 4 bytes give 2 characters.
            // Padding NULs become spaces and are then trimmed away.
            byte[] projectName = new byte[res[0]];
            Array.Copy(res, 1, projectName, 0, res[0]);
            string projectNameStr = Encoding.Unicode.GetString(projectName);
            projectNameStr = projectNameStr.Replace('\0', ' ').Trim();

            int start = res[0] + 1;

            //chksum
            byte[] b_prjChkSum = new byte[res[start]];
            Array.Copy(res, start + 1, b_prjChkSum, 0, res[start]);
            string str_prjChkSum = Encoding.ASCII.GetString(b_prjChkSum);
            // Skip the checksum's length byte and body: with start 5 and a length of 3, the
            // timestamp's length byte is at 9.
            start = start + res[start] + 1;

            //timestamp
            byte[] b_date = new byte[res[start]];
            Array.Copy(res, start + 1, b_date, 0, res[start]);
            string str_date = Encoding.ASCII.GetString(b_date);


            // The timestamp is ASCII decimal seconds since 1970-01-01. The DateTime has
            // Unspecified kind, which ToLocalTime treats as UTC. An empty field leaves the epoch
            // date itself.
            DateTime pcbCompileDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            if (!String.IsNullOrEmpty(str_date))
            {
                pcbCompileDate = pcbCompileDate.AddSeconds(Convert.ToInt64(str_date)).ToLocalTime();
            }

            p.Name = projectNameStr;
            p.DateTime = pcbCompileDate;

            // A checksum that is non-numeric or empty yields 0. Name, date and No ("00000") are
            // still written before the throw, so the caller's model is partly filled even on
            // failure.
            int prjChkSum = 0;
            bool empty = false;
            if (!int.TryParse(str_prjChkSum, out prjChkSum))
            {
                empty = true;
            }
            // D5 pads to five digits, so 42 becomes "00042"; longer values are kept in full.
            p.No = prjChkSum.ToString("D5");

            if (empty)
                throw new Exception("Empty pcbModel");
        }


        internal VelviBex.ViewModel.Dialogs.FlashLoadingViewModel.FlashAndVersionCheckResult VerifyVersions()
        {
            return flashLoadingViewModel.VerifyVersions();
        }

        internal XDocument XML()
        {
            return flashLoadingViewModel.XML;
        }
        #endregion


        public event UpdateStatus ConnectStatus;
        public event UpdateStatus AuthenticateStatus;


        public StepExecutionStatus Connect(object connDelegate)
        {
            // Success starts as the current open state, so an already open connection reports
            // success without reopening.
            StepExecutionStatus stepStatus = new StepExecutionStatus() { Success = ConToPcb.Singleton.IsOpened, Message = ProjectManagement_Res.Connect };
            
            try
            {
                // The cast throws InvalidCastException for anything that is not a PcbModel; the
                // catch below appends the whole exception, including its ToString text, to the
                // message.
                connector.ConnectionModel = (PcbModel)connDelegate;
                if (ConToPcb.Singleton.IsOpened == false)
                {
                    Thread.Sleep(300);
                    connector.OpenByIP();
                    stepStatus.Success = ConToPcb.Singleton.IsOpened;
                }
            }
            catch (Exception ex)
            {
                stepStatus.Message += ex;
            }
            
            if (this.ConnectStatus != null)
            {
                this.ConnectStatus(stepStatus);
            }
            
            return stepStatus;
        }

        public StepExecutionStatus Authenticate(object connDelegate)
        {
            // If the connection is closed, the body is skipped and Success stays false from this
            // initializer.
            StepExecutionStatus stepStatus = new StepExecutionStatus() { Success = ConToPcb.Singleton.IsOpened, Message = ProjectManagement_Res.Authenticate };

            try
            {
                connector.ConnectionModel = (PcbModel)connDelegate;
                if (ConToPcb.Singleton.IsOpened == true)
                {
                    Thread.Sleep(300);
                    // The Connector writes the authentication result into stepStatus; flash info
                    // is read only when that result is success.
                    connector.AuthenticateConnectionByAuthKey(stepStatus, DefaultPassword);
                    if (stepStatus.Success == true)
                    {
                        connector.ReadFlashInfoData();
                    }
                    else
                    {
                        stepStatus.Status = StepExecutionStatus.ErrorStatus.projectErrorLoading;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception marks the step as failed with projectErrorLoading; the exception
                // text is not added to the message.
                stepStatus.Status = StepExecutionStatus.ErrorStatus.projectErrorLoading;
                stepStatus.Success = false;
            }
            
            if (this.AuthenticateStatus != null)
            {
                this.AuthenticateStatus(stepStatus);
            }
            
            return stepStatus;
        }
        /// <summary>
        /// Provjerava da li je instalirani firmware isti kao i lokalni firmware
        /// zbog toga je potrebno provjeriti verziju root aplikacije koja je instalirana
        /// </summary>
        public bool IsFirmwareTheSame()
        {
            return connector.IsFirmwareTheSame();
        }
        public string GetHCVersion()
        {
            return connector.GetHCVersion();
        }
        public string GetMainVersion()
        {
            return connector.GetMainVersion();
        }
        private string GetComVersion()
        {
            return connector.GetComVersion();
        } 
        public string GetRouterVersion()
        {
            return connector.GetRouterVersion();
        }

        internal PcbModel GetServerInfo()
        {
            return connector.GetServerInfo();
        }
    }

}
