/*
 * Reads a compressed project back from the PCB's flash, decodes it to XML and loads it into the
 * application's project and remote-control views. Each step relies on state the previous one
 * leaves. Prepare halts RAM polling and disables remote control, and ProcessAndVerifyFlashInfo
 * rejects empty or oversized flash. ReadProject fills File, DecompressILAndLoadToXml turns File
 * into IlXml, and VerifyVersions compares the stored version with the application's. The flags
 * VersionInPcbIsOlder, StartImporter and EnableRC carry VerifyVersions' findings into LoadProject
 * and LoadProjectToRemote, deciding whether the importer runs and whether the remote view is
 * filled.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

using VelviBex.IL;
using VelviBex.Model;
using VelviBex.Model.ILMappers;
using VelviBex.View;
using VelviBex.View.Dialogs;

using log4net;

namespace VelviBex.ViewModel.Dialogs
{
    public class FlashLoadingViewModel : FlashOperationsBaseViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Loaded version numbers are written both to the class logger and to this named
        /// application-flow log.
        /// </summary>
        private static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");

        /// <summary>
        /// Returned by VerifyVersions. For NewerInPcb and OlderInPcb, EnableRC is not touched there
        /// and keeps the value Prepare gave it.
        /// </summary>
        public enum FlashAndVersionCheckResult
        {
            Match,
            NewerInPcb,
            OlderInPcb,
            PcbHasNoProgram
        }

        /// <summary>
        /// Raw compressed project bytes from flash, sized to FlashInfo.FileSize by ReadProject;
        /// DecompressILAndLoadToXml needs it filled first.
        /// </summary>
        private byte[] File;
        /// <summary>
        /// XML decoded from File; VerifyVersions and both load methods read it.
        /// </summary>
        private XDocument IlXml;

        #region public members

        private int fPcbVersionMajor;
        private int fPcbVersionMinor;
        private int fPcbVersionBuild;
        private int fPcbVersionRevision;
        /// <summary>
        /// Decides whether LoadProject fills the remote-control view. Prepare clears it, and only
        /// the Match path of VerifyVersions sets it, to true when ROMBytesUsed is nonzero.
        /// </summary>
        private bool fEnableRC;

        public XDocument XML
        {
            get
            {
                return IlXml;
            }
        }

        public int PcbVersionMajor
        {
            get { return fPcbVersionMajor; }
            private set { fPcbVersionMajor = value; }
        }

        public int PcbVersionMinor
        {
            get { return fPcbVersionMinor; }
            private set { fPcbVersionMinor = value; }
        }

        public int PcbVersionBuild
        {
            get { return fPcbVersionBuild; }
            private set { fPcbVersionBuild = value; }
        }

        public int PcbVersionRevision
        {
            get { return fPcbVersionRevision; }
            private set { fPcbVersionRevision = value; }
        }

        public bool EnableRC
        {
            get { return fEnableRC; }
            private set { fEnableRC = value; }
        }

        #endregion
        /// <summary>
        /// Set when the stored major.minor does not match the application's. It is passed to the
        /// deserializer as Before2Version and forces the importer to run.
        /// </summary>
        private bool fVersionInPcbIsOlder;
        private bool VersionInPcbIsOlder
        {
            get { return fVersionInPcbIsOlder; }
            set { fVersionInPcbIsOlder = value; }
        }

        /// <summary>
        /// Set when major.minor match but the build differs, which forces the importer to run.
        /// Prepare leaves it untouched, unlike VersionInPcbIsOlder.
        /// </summary>
        private bool fStartImporter;
        private bool StartImporter
        {
            get { return fStartImporter; }
            set { fStartImporter = value; }
        }

        #region c'tor

        public FlashLoadingViewModel(ApplicationMainViewModel amvm) : base(amvm)
        {    
        }

        #endregion

        #region getting data

        #region reading device data

        /// <summary>
        /// Polling is stopped and remote commands are disabled before flash is read, so nothing
        /// queries the PCB while the project is transferred.
        /// </summary>
        public void Prepare()
        {
            ApplicationMainViewModel.RemoteControlViewModel.StopRamQuerying();
            ApplicationMainViewModel.RemoteControlViewModel.IsRemoteControlEnabled = false;
            EnableRC = false;
            VersionInPcbIsOlder = false;
        }

        public void ProcessAndVerifyFlashInfo()
        {
            // A file size of zero means the flash holds no project, so there is nothing to read or
            // decompress.
            if (FlashInfo.FileSize == 0)
            {
                throw new Exception(FlashLoadingViewModel_Res.ErrorMessage_PCBDoesNotContainProjectData);
            }

            // ROM usage must fit in 16 bits: 0xFFFF bytes passes, while 0x10000 or more is
            // rejected.
            if (FlashInfo.ROMBytesUsed >= 0x10000)
            {
                throw new Exception(FlashLoadingViewModel_Res.ErrorMessage_PCBProgramIsTooLargeForCurrentConfiguration);
            }
        }

        public override int CalcPartitionsCount()
        {
            // Number of partitions for reading FileSize bytes, which sets the progress total for
            // ReadProject.
            return ArrayPartitioner.CalcPartitionCount(FlashInfo.FileSize);
        }

        /// <summary>
        /// Reads file from PCB.
        /// </summary>
        public void ReadProject(Action<int> progressCallback)
        {
            File = new byte[FlashInfo.FileSize];

            // HomerFileSystemForILFile fills the buffer partition by partition through
            // ArrayPartitioner, reporting progress via progressCallback.
            HomerFileSystemForILFile.Read(File, ArrayPartitioner, progressCallback);
        }

        
        /// <summary>
        /// Decompresses IL from project read from PCB and creates corresponing XML.
        /// </summary>
        /// <exception cref="System.IO.InvalidDataException">Thrown when the LZMA header is incorrect.</exception>
        public void DecompressILAndLoadToXml()
        {
            // Decompresses the whole buffer in memory. A bad LZMA header raises
            // InvalidDataException, so IlXml keeps its previous value.
            byte[] ILBytes = SevenZip.Compression.LZMA.SevenZipHelper.Decompress(File);

            using (MemoryStream ILMemStream = new MemoryStream(ILBytes))
            {
                using (StreamReader ILBytesReader = new StreamReader(ILMemStream))
                {
                    // StreamReader decodes the bytes to text before XDocument parses them, so
                    // malformed XML throws here.
                    IlXml = XDocument.Load(ILBytesReader);
                }
            }
        }

        public FlashAndVersionCheckResult VerifyVersions()
        {
            PcbVersionMajor = HomerProjectXmlDeserializer.GetVersionMajor(IlXml);
            PcbVersionMinor = HomerProjectXmlDeserializer.GetVersionMinor(IlXml);
            PcbVersionBuild = HomerProjectXmlDeserializer.GetVersionBuild(IlXml);
            PcbVersionRevision = HomerProjectXmlDeserializer.GetVersionRevision(IlXml);

            Log.Info("Loaded version: " + PcbVersionMajor + "." + PcbVersionMinor + "." + PcbVersionBuild + "." + PcbVersionRevision);
            AppFlowLog.Debug("Loaded version: " + PcbVersionMajor + "." + PcbVersionMinor + "." + PcbVersionBuild + "." + PcbVersionRevision);

            // A major.minor mismatch ends the check at once, so the build is never compared. For
            // example, if the application's major.minor is 2.1 and the PCB holds 1.9, the result
            // is OlderInPcb.
            if (!HomerVersioning.Version.IsMatch(PcbVersionMajor, PcbVersionMinor))
            {
                VersionInPcbIsOlder = true;
                return FlashAndVersionCheckResult.OlderInPcb;
            }

            // With major.minor equal but a different build, for example 2.1.5 against 2.1.3, the
            // project still loads, but through the importer.
            if (!HomerVersioning.Version.IsMatch(PcbVersionMajor, PcbVersionMinor, PcbVersionBuild))
            {
                StartImporter = true;
            }

            if (HomerVersioning.Version.IsNewer(PcbVersionMajor, PcbVersionMinor, PcbVersionBuild))
            {
                // Returns before EnableRC is set, so a newer project leaves the remote view
                // unfilled.
                return FlashAndVersionCheckResult.NewerInPcb;
            }

            if (FlashInfo.ROMBytesUsed == 0x0000)
            {
                // No ROM bytes used means no data reached the remote control, so only the project
                // area is loaded.
                EnableRC = false;
            }
            else
            {
                EnableRC = true;
            }            

            return FlashAndVersionCheckResult.Match;
        }

        #endregion

        #endregion

        #region setting GUI

        /// <summary>
        /// Lets every progress step be skipped when the caller passes no callback.
        /// </summary>
        private void ProcessProgress(double v, Action<double> progressCallback)
        {
            if (progressCallback != null)
            {
                progressCallback(v);
            }                
        }

        public void LoadProject(bool loadAndCacheUserSettings)
        {
            // Loads without progress reporting.
            LoadProject(loadAndCacheUserSettings, null);
        }

        /// <summary>
        /// Fills only the remote-control view, without consulting EnableRC, then clears cached user
        /// settings and restarts RAM polling.
        /// </summary>
        public void LoadProjectToRemote(Action<double> LoadingProgressCallback)
        {            
            // The same 0.1 is passed at every step rather than a running total.
            double progressCallbackIntervalIndex = 0.1;

            HomerProjectXmlDeserializer deserializer = new HomerProjectXmlDeserializer();
            deserializer.Before2Version = VersionInPcbIsOlder;

            ProcessProgress(progressCallbackIntervalIndex, LoadingProgressCallback);

            HomerProjectDTO homerProjectIL = deserializer.DeserializeHomerProject(IlXml);

            ProcessProgress(progressCallbackIntervalIndex, LoadingProgressCallback);
            HomerProjectImporter projectImporter = new HomerProjectImporter();
            // The importer is always created, but ImportProject runs only for older or
            // build-mismatched projects. Otherwise RemovedVectorElements is checked on an unused
            // importer.
            if (VersionInPcbIsOlder || StartImporter)
            {
                projectImporter.ImportProject(homerProjectIL);
            }

            ApplicationMainViewModel.RemoteControlViewModel.Clear();
            ApplicationMainViewModel.RemoteControlViewModel.HomeDrawingViewModel.LoadHomerProject(homerProjectIL, true, LoadingProgressCallback);
            ProcessProgress(progressCallbackIntervalIndex, LoadingProgressCallback);
            ApplicationMainViewModel.RemoteControlViewModel.IsRemoteControlGrayed = false;
            ApplicationMainViewModel.RemoteControlViewModel.IsRemoteControlEnabled = true;
            // Switches the remote drawing to its user view once the project is loaded and remote
            // commands are enabled again.
            ApplicationMainViewModel.RemoteControlViewModel.HomeDrawingViewModel.ViewUserCommand.Execute(null);
            ApplicationMainViewModel.FlashInfo = FlashInfo;

            ApplicationMainViewModel.RemoteControlViewModel.ClearUserSettingsCache();
            ApplicationMainViewModel.RemoteControlViewModel.StartRamQuerying();
            ProcessProgress(progressCallbackIntervalIndex, LoadingProgressCallback);

            // Elements the importer dropped are listed in a modal dialog, which blocks until the
            // user closes it.
            if (projectImporter.RemovedVectorElements != null && projectImporter.RemovedVectorElements.Count > 0)
            {
                var removedVeDlg = new RemovedDuringImportView(projectImporter.RemovedVectorElements);
                if (Application.Current.Windows.Count > 1)
                {
                    // The owner is the window before the last one in Application.Current.Windows,
                    // so the dialog sits over the window beneath the newest one.
                    removedVeDlg.Owner = Application.Current.Windows[Application.Current.Windows.Count - 2];
                }
                else
                {
                    removedVeDlg.Owner = Application.Current.MainWindow;
                }
                removedVeDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Load the project to the MainWorkArea and optionally to the RemoteControlArea.
        /// </summary>
        /// <param name="loadAndCacheUserSettings">If true, after loading the project to the project area and the remote area,
        ///     then the user settings are loaded and stored in cache. And the remote control userSettings cache is started. Else only the remote control area is loaded
        ///     with the project.</param>
        public void LoadProject(bool loadAndCacheUserSettings, Action<double> LoadingProgressCallback)
        {
            double progressCallbackIntervalIndex = 0.1;

            HomerProjectXmlDeserializer deserializer = new HomerProjectXmlDeserializer();
            deserializer.Before2Version = VersionInPcbIsOlder;


            ProcessProgress(progressCallbackIntervalIndex, LoadingProgressCallback);

            HomerProjectDTO homerProjectIL = deserializer.DeserializeHomerProject(IlXml);

            ProcessProgress(progressCallbackIntervalIndex, LoadingProgressCallback);
            
            HomerProjectImporter projectImporter = new HomerProjectImporter();
            if (VersionInPcbIsOlder || StartImporter)
            {
                projectImporter.ImportProject(homerProjectIL);
            }

            ApplicationMainViewModel.ProjectViewModel.Clear();
            ProcessProgress(progressCallbackIntervalIndex, LoadingProgressCallback);
            // The project area loads with false and the remote view with true for the same DTO, so
            // both show one deserialized project.
            ApplicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.LoadHomerProject(homerProjectIL, false, LoadingProgressCallback);
            ProcessProgress(progressCallbackIntervalIndex, LoadingProgressCallback);

            // If there has not been any data transferred to the remote control, e.g. the flash is empty,
            // the RC should not be filled with project data.            
            if (EnableRC)
            {
                ApplicationMainViewModel.RemoteControlViewModel.Clear();
                ApplicationMainViewModel.RemoteControlViewModel.HomeDrawingViewModel.LoadHomerProject(homerProjectIL, true, LoadingProgressCallback);
                ProcessProgress(progressCallbackIntervalIndex, LoadingProgressCallback);
                ApplicationMainViewModel.RemoteControlViewModel.IsRemoteControlGrayed = false;
                ApplicationMainViewModel.RemoteControlViewModel.IsRemoteControlEnabled = true;
                ApplicationMainViewModel.RemoteControlViewModel.HomeDrawingViewModel.ViewUserCommand.Execute(null);
                ApplicationMainViewModel.FlashInfo = FlashInfo;

                // With loadAndCacheUserSettings true, polling starts while storing the read user
                // settings. Otherwise the cache is emptied first, so no stale settings remain.
                if (loadAndCacheUserSettings)
                {
                    ApplicationMainViewModel.RemoteControlViewModel.StartRamQueryingWithStoringUserSettings(); 
                }
                else
                {
                    ApplicationMainViewModel.RemoteControlViewModel.ClearUserSettingsCache();
                    ApplicationMainViewModel.RemoteControlViewModel.StartRamQuerying();
                }                
            }
            ProcessProgress(progressCallbackIntervalIndex, LoadingProgressCallback);

            if (projectImporter.RemovedVectorElements != null && projectImporter.RemovedVectorElements.Count > 0)
            {
                var removedVeDlg = new RemovedDuringImportView(projectImporter.RemovedVectorElements);
                if (Application.Current.Windows.Count > 1)
                {
                    removedVeDlg.Owner = Application.Current.Windows[Application.Current.Windows.Count - 2];
                }
                else
                {
                    removedVeDlg.Owner = Application.Current.MainWindow;
                }
                removedVeDlg.ShowDialog();
            }
        }
        
        #endregion
    }
}
