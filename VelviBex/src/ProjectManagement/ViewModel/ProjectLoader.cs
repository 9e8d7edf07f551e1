/*
 * Manages project files under a working folder kept in the application settings. It lists solution
 * directories and their project XML files, loads a chosen project into the application's view
 * models, and saves it back, either on demand or every five minutes from a timer. Loading runs
 * LoadProject, then LoadProjectFromDisk, which picks the main file or its temporary copy, then
 * LoadProjectFromPath, which parses the XML, upgrades older versions through an importer and hands
 * the result to the drawing view model; saving maps the drawing back to a DTO and always writes
 * the temporary file. Connection data for each solution folder sits in a binary status file, and
 * an older byte layout of that file is read by hand and rewritten in the current form. One
 * instance is shared: CreateInstance must run before Instance is read, and FinishInstance disposes
 * the autosave timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.Serialization;
using Utils.IO;
using VelviBex.IL;
using VelviBex.Model;
using VelviBex.Model.ILMappers;
using VelviBex.ProjectManagement.Model;
using VelviBex.ProjectManagement.View;
using VelviBex.ProjectManagement.Model.UPnP;
using VelviBex.Properties;
using VelviBex.View.Dialogs;
using VelviBex.ViewModel;
using HomerVersioning;
using log4net;

namespace VelviBex.ProjectManagement.ViewModel
{
    internal class ProjectLoader
    {
        public bool userSettingsOverwrite = false;

        /// <summary>
        /// Static, so it survives FinishInstance and applies to the next instance too; it is null
        /// until a load or CreateProject sets it to true, and nothing shown here sets it back.
        /// </summary>
        private static bool? Loaded;
        public bool? ProjectLoaded
        {
            get
            {
                return Loaded;
            }
        }

        /// <summary>
        /// When true, LoadProjectFromDisk skips the recovery dialog even if a temporary file
        /// exists, and loads the main file.
        /// </summary>
        public bool reconnectedSameServer = false;

        public string WorkingFolderWithDirectorySeparatorBegin
        {
            get
            {
                return WorkingFolderWithDirectorySeparator(true, false);
            }
        }

        public string WorkingFolderWithDirectorySeparatorEnd
        {
            get
            {
                return WorkingFolderWithDirectorySeparator(false, true);
            }
        }

        public string WorkingFolderWithDirectorySeparatorBoth
        {
            get
            {
                return WorkingFolderWithDirectorySeparator(true, true);
            }
        }

        /// <summary>
        /// Wraps the settings value in optional separators; with WorkingFolder "C:\Work", begin
        /// false and end true give "C:\Work\". Most paths here append a relative path to the End
        /// form, so those relative paths must not start with a separator; a null setting adds
        /// nothing and leaves only the separators.
        /// </summary>
        public string WorkingFolderWithDirectorySeparator(bool begin, bool end)
        {
            string s = string.Empty;
            if (begin)
            {
                s += Path.DirectorySeparatorChar;
            }
            s += WorkingFolder;
            if (end)
            {
                s += Path.DirectorySeparatorChar;
            }
            return s;
        }

        /// <summary>
        /// Read from the settings on every access with no caching, so a change made by
        /// ChangeWorkingFolder is seen at once by every path built afterwards.
        /// </summary>
        public string WorkingFolder
        {
            [DebuggerStepThrough]
            get
            {
                return Settings.Default.WorkingDirectory;
            }
        }

        /// <summary>
        /// The setting is saved before CreateDefaultPcbSolution runs because that method builds its
        /// paths from WorkingFolder, so the default solution is created under the new folder.
        /// </summary>
        public void ChangeWorkingFolder(string newFolder, bool copySamples)
        {
            Settings.Default.WorkingDirectory = newFolder;
            Settings.Default.Save();
            CreateDefaultPcbSolution(copySamples);
        }

        /// <summary>
        /// Held privately and reached only through CurrentProject, whose getter hands out copies
        /// and whose setter copies into this object, so callers never hold this reference.
        /// </summary>
        private ProjectModel currentProject;

        private System.Timers.Timer autosaveTimer;
        private ApplicationMainViewModel applicationMainViewModel;

        private UPnPDiscovery discovery;

        /// <summary>
        /// Replaced with an empty list at each search start, appended to by discovery_DeviceAdded,
        /// and reduced to one entry per IP by FoundInstallationsList.
        /// </summary>
        private Projects foundInstallations = new Projects();

        // custom event declaration
        public delegate void UPnPCompleted(int count);
        //custom event
        public event UPnPCompleted uPnPcompleted;

        /// <summary>
        /// The discovery object and its two handlers are created only on the first call, so
        /// repeated searches do not subscribe twice; each call clears the previous results before
        /// switching discovery on.
        /// </summary>
        public void StartUPnPSearch()
        {
            ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            logger.Debug("Begin");
            if (discovery == null)
            {
                logger.Debug("Creating Discovery");
                discovery = new UPnPDiscovery();
                discovery.DeviceAdded += new DeviceAddedEventHandler(discovery_DeviceAdded);
                discovery.SearchComplete += new SearchCompleteEventHandler(discovery_SearchComplete);
            }
            foundInstallations = new Projects();
            discovery.Active = true;
            logger.Debug("end");
        }

        public void StopUPnPSearch()
        {
            ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            logger.Debug("Begin");
            if (discovery != null)
            {
                App.Log.Debug("discovery != null");
                discovery.Active = false;
            }
            logger.Debug("end");
        }

        /// <summary>
        /// Returns the text between the first '[' and the next ']', so "Living [Home1]" gives
        /// "Home1" and "[]" gives an empty string; without a '[' or a closing ']' after it, the
        /// whole input comes back unchanged.
        /// </summary>
        private string GetHomerName(string s)
        {
            int i1 = s.IndexOf("[");
            if (i1 >= 0)
            {
                int i2 = s.IndexOf("]", i1);
                if (i2 > i1)
                {
                    return s.Substring(i1 + 1, i2 - i1 - 1);
                }
            }
            return s;
        }

        /// <summary>
        /// Builds a project entry from a discovered device: its serial number becomes Name and the
        /// bracketed part of its friendly name becomes FolderName. Only devices whose DocumentURL
        /// parses as an absolute URI are kept.
        /// </summary>
        private void discovery_DeviceAdded(object sender, DeviceAddedEventArgs a)
        {
            System.Threading.Thread.Sleep(300);
            ProjectModel project;
            project = ProjectModel.DefaultPcbSolution;
            project.Name = a.Device.SerialNumber;
            project.FolderName = GetHomerName(a.Device.FriendlyName);
            Uri uri;
            bool result = Uri.TryCreate(a.Device.DocumentURL, UriKind.Absolute, out uri);
            if (result)
            {
                project.PcbModel.ConnectionData = new PcbConnectionData();
                // ReadConnectionData replaces the object assigned just above with what the
                // folder's status file holds, so stored fields such as StorePassword are kept
                // while the IP, GUID and name set below come from the device.
                ReadConnectionData(project);
                project.PcbModel.ConnectionData.IP = uri.DnsSafeHost;
                project.PcbModel.ConnectionData.GUIDString = project.Name;
                project.PcbModel.ConnectionData.Name = project.FolderName;
                foundInstallations.Add(project);
            }
        }

        /// <summary>
        /// The count passed to listeners is taken before FoundInstallationsList removes duplicate
        /// IPs, so two announcements from one address report 2 here but give a list of 1.
        /// </summary>
        private void discovery_SearchComplete(object sender, SearchCompleteEventArgs a)
        {
            StopUPnPSearch();
            if (uPnPcompleted != null)
            {
                uPnPcompleted(foundInstallations.Count);
            }
        }

        /// <summary>
        /// Reached through the dispatcher set up in the constructor; the state argument is not
        /// used.
        /// </summary>
        private void timer_tick(Object state)
        {
            SaveProject();
        }

        //various file manipulations 

        private ProjectLoader(ApplicationMainViewModel applicationMainViewModel)
        {
            this.applicationMainViewModel = applicationMainViewModel;
            currentProject = ProjectModel.DefaultPcbSolution;
            // 5 * 60 * 1000 = 300000 ms, five minutes; the timer is created stopped and is first
            // started by LoadProject after a load that did not end in error.
            autosaveTimer = new System.Timers.Timer(5 * 60 /*min*/ * 1000 /*ms*/);
            // SaveProject reads the view models and sets the window title, so each tick saves on the UI thread.
            autosaveTimer.Elapsed += (sender, e) => Application.Current.Dispatcher.Invoke(new Action(() => timer_tick(null)));
        }

        private static ProjectLoader instance;

        /// <summary>
        /// When an instance already exists the argument is ignored and the existing instance, bound
        /// to the first view model it was given, is returned.
        /// </summary>
        public static ProjectLoader CreateInstance(ApplicationMainViewModel applicationMainViewModel)
        {
            if (instance == null)
            {
                instance = new ProjectLoader(applicationMainViewModel);
            }

            return instance;
        }

        /// <summary>
        /// Stops autosaving by disposing the timer; the next CreateInstance builds a fresh loader,
        /// while the static Loaded flag keeps its value.
        /// </summary>
        public static void FinishInstance()
        {
            if (instance != null)
            {
                instance.autosaveTimer.Dispose();
                instance = null;
            }
        }

        /// <summary>
        /// Throws until CreateInstance has run and again after FinishInstance.
        /// </summary>
        public static ProjectLoader Instance
        {
            get
            {
                if (instance == null)
                {
                    throw new NotImplementedException("Instance not created. Forgot call CreateInstance first ?");
                }

                return instance;
            }
        }

        /// <summary>
        /// Forces the arrow cursor while loading and then restores whatever override was set
        /// before, which may be null. The autosave timer is started only when the project did not
        /// end in error; a failed load leaves the timer as it was.
        /// </summary>
        internal void LoadProject(ProjectModel pm)
        {
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Arrow;

            LoadProjectFromDisk(pm);

            Mouse.OverrideCursor = cursor;

            if (pm.Status != ProjectModel.EStatus.error)
            {
                autosaveTimer.Start();
            }
        }

        /// <summary>
        /// Optional; ProcessProgress skips it when null, and it is also passed to LoadHomerProject
        /// so the drawing load can report its own progress.
        /// </summary>
        public Action<double> LoadingProgressCallback;

        private void ProcessProgress(double v, Action<double> progressCallback)
        {
            if (progressCallback != null)
                progressCallback(v);
        }

        /// <summary>
        /// An imported project is read from ImportPath as given, with no working-folder prefix; any
        /// other project is resolved under the working folder. A missing file sets the error status
        /// and message and returns before any view model is touched.
        /// </summary>
        internal void LoadProjectFromDisk(ProjectModel pm)
        {
            string path = null;
            if (pm.IsImported)
            {
                if (File.Exists(pm.ImportPath))
                {
                    path = pm.ImportPath;
                }
                else
                {
                    pm.Status = ProjectModel.EStatus.error;
                    pm.ErrorMessage = string.Format(ProjectManagement_Res.FileDoesNotExist, pm.ImportPath);
                    return;
                }
            }
            else
            {
                if (!FileExist(pm.Path))
                {
                    pm.Status = ProjectModel.EStatus.error;
                    pm.ErrorMessage = string.Format(ProjectManagement_Res.FileDoesNotExist, pm.Path);
                    return;
                }
                // if template file do not bother with the tmp file
                if (pm.IsTemplate())
                {
                    // Touching the access time makes this template sort first in QueryFiles, which
                    // orders files by LastAccessTime, newest first.
                    File.SetLastAccessTime(WorkingFolderWithDirectorySeparatorEnd + pm.Path, DateTime.Now);
                    path = WorkingFolderWithDirectorySeparatorEnd + pm.Path;
                }
                else
                {
                    string loadPath = pm.Path;

                    // A temporary file left by an earlier save offers recovery; if the user
                    // accepts, the temporary copy is loaded and RestoreTemp marks that it is in
                    // use.
                    if (File.Exists(Path.Combine(ProjectLoader.Instance.WorkingFolder, pm.PathTmp)) && !ProjectLoader.Instance.reconnectedSameServer)
                    {
                        // ask user if import from temp
                        FileRecovery fileRecovery = new FileRecovery(pm);
                        if (fileRecovery.ShowDialog() == true)
                        {
                            loadPath = pm.PathTmp;
                            pm.RestoreTemp = true;
                        }
                        else
                        {
                            loadPath = pm.Path;
                            pm.RestoreTemp = false;
                        }
                    }

                    // Does nothing when RestoreTemp is false; when the user accepted recovery the
                    // temporary file exists, so this only refreshes its access time.
                    RestoreTmpFile(pm);

                    path = WorkingFolderWithDirectorySeparatorEnd + loadPath;
                }
            }
            // Any parse or load failure is reported as a wrong project file; LoadProjectFromPath
            // may already have cleared the view models by then.
            try
            {
                LoadProjectFromPath(path, pm.IsTemplate());
            }
            catch (Exception)
            {
                pm.ErrorMessage = ProjectManagement_Res.ProjectFileIsWrong;
                pm.Status = ProjectModel.EStatus.error;
                return;
            }
            // After loading, the header from the file is the source for the project's phone
            // entries and notes. pm.No must parse as an integer for non-template projects, and
            // int.Parse here lies outside the try above.
            HomeDrawingRomHeader header = applicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.HomeDrawing.HomeDrawingRomHeader;
            header.ProjectName = pm.Name;
            if (!pm.IsImported)
            {
                if (!pm.IsTemplate() && !String.IsNullOrWhiteSpace(pm.No))
                {
                    header.ProjectVersion = int.Parse(pm.No);
                }

                pm.Users.user0Name = header.SecurityPhone.Name;
                pm.Users.user0Number = header.SecurityPhone.Number;

                pm.Users.user1Name = header.User1Phone.Name;
                pm.Users.user1Number = header.User1Phone.Number;

                pm.Users.user2Name = header.User2Phone.Name;
                pm.Users.user2Number = header.User2Phone.Number;

                pm.Users.user3Name = header.User3Phone.Name;
                pm.Users.user3Number = header.User3Phone.Number;

                pm.Users.user4Name = header.User4Phone.Name;
                pm.Users.user4Number = header.User4Phone.Number;



                // Notes are appended without clearing pm.NotesCollection first, so notes already
                // on pm remain.
                foreach (HomerNoteDTO n in header.Notes)
                {
                    pm.NotesCollection.Add(new NoteModel() { Date = n.Date, Text = n.Text });
                }

                // Imported projects skip this block, so the current project, the remembered last
                // project and the window title stay as they were.
                CurrentProject = pm;
                LastProject = pm;
                applicationMainViewModel.ApplyProjectDataToAppTitle(pm.Display, null, null);
            }
            // Set for imported projects as well, once the file has loaded without an exception.
            Loaded = true;
            applicationMainViewModel.OnProjectLoaded(pm.IsTemplate());
        }

        /// <summary>
        /// Each ProcessProgress call passes the same constant 0.15 eight times in all, apart from
        /// what LoadHomerProject reports through the callback.
        /// </summary>
        private void LoadProjectFromPath(String path, bool template)
        {
            double progressEvents = 0.15;

            ProcessProgress(progressEvents, LoadingProgressCallback);

            XDocument x = XDocument.Load(path);
            int xMajor = HomerProjectXmlDeserializer.GetVersionMajor(x);
            int xMinor = HomerProjectXmlDeserializer.GetVersionMinor(x);
            int xBuild = HomerProjectXmlDeserializer.GetVersionBuild(x);
            int xRevision = HomerProjectXmlDeserializer.GetVersionRevision(x);
            HomerProjectXmlDeserializer deserializer = new HomerProjectXmlDeserializer();

            // Flags the older format only when the file's major.minor differs from the running
            // version and its major is below 2; a 1.5 file sets it, a 2.1 file never does.
            if (!HomerVersioning.Version.IsMatch(xMajor, xMinor) && xMajor < 2)
            {
                deserializer.Before2Version = true;
            }            

            ProcessProgress(progressEvents, LoadingProgressCallback);

            HomerProjectDTO homerProjectDTO = deserializer.DeserializeHomerProject(x);

            ProcessProgress(progressEvents, LoadingProgressCallback);

            HomerProjectImporter importer = new HomerProjectImporter();
            // The importer runs only when major.minor.build differ from the running version;
            // otherwise it does nothing, and RemovedVectorElements is checked for null further
            // down.
            if (!HomerVersioning.Version.IsMatch(xMajor, xMinor, xBuild))
            {
                importer.ImportProject(homerProjectDTO);
            }

            ProcessProgress(progressEvents, LoadingProgressCallback);

            // The current project is cleared before the new drawing is loaded into the same view
            // models.
            applicationMainViewModel.ProjectViewModel.Clear();

            ProcessProgress(progressEvents, LoadingProgressCallback);

            // In templates every vector element gets Tag 0 before loading; other element types
            // keep their tags.
            if (template)
            {
                foreach (HomerRomElementDTOBase item in homerProjectDTO.RomElementDTOs.Values)
                {
                    if (item is HomerVectorElementDTO)
                    {
                        item.StandardRomObjectPropertiesDTO.Tag = 0;
                    }
                }
            }

            ProcessProgress(progressEvents, LoadingProgressCallback);

            applicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.LoadHomerProject(homerProjectDTO, false, LoadingProgressCallback);

            ProcessProgress(progressEvents, LoadingProgressCallback);

            // User settings are applied after the drawing, and the remote control cache is cleared
            // only after the new settings are in place.
            applicationMainViewModel.ProjectViewModel.PopulateUserSettings(homerProjectDTO.UserSettingsDto);
            applicationMainViewModel.RemoteControlViewModel.ClearUserSettingsCache();

            ProcessProgress(progressEvents, LoadingProgressCallback);

            // Shown only when the importer removed vector elements; the dialog is owned by the
            // second-to-last open window when more than one exists, otherwise by the main window.
            if (importer.RemovedVectorElements != null && importer.RemovedVectorElements.Count > 0)
            {
                RemovedDuringImportView replaceOptions = new RemovedDuringImportView(importer.RemovedVectorElements);
                if (Application.Current.Windows.Count > 1)
                {
                    replaceOptions.Owner = Application.Current.Windows[Application.Current.Windows.Count - 2];
                }
                else
                {
                    replaceOptions.Owner = Application.Current.MainWindow;
                }
                replaceOptions.ShowDialog();
            }
        }

        /// <summary>
        /// Copies into the default solution folder as destFileName plus the project extension.
        /// File.Copy does not overwrite, and every exception, including an existing target, is
        /// swallowed with nothing reported.
        /// </summary>
        public void ImportProjectToTemplate(string srcFile, string destFileName)
        {
            try
            {
                string path = WorkingFolderWithDirectorySeparatorEnd + ProjectModel.DefaultPCBSolutionNameWithExtension + Path.DirectorySeparatorChar + destFileName + ProjectModel.ProjectFileExtension;
                File.Copy(srcFile, path);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilt from the stored path on each read, which re-reads that folder's status file; an
        /// empty or non-string setting gives null. The private setter stores only the path and
        /// saves the settings.
        /// </summary>
        public ProjectModel LastProject
        {
            get
            {
                ProjectModel pm = null;
                if (Settings.Default.LastProject is string)
                {
                    string path = Settings.Default.LastProject;
                    if (!string.IsNullOrEmpty(path))
                    {
                        pm = CreateProjectModel(Settings.Default.LastProject);
                    }
                }
                return pm;
            }
            private set
            {
                Settings.Default.LastProject = value.Path;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Malformed XML is written to the console and gives null; LastConnectionsList then drops
        /// that entry because its connection data is null.
        /// </summary>
        private PcbConnectionData DeserializeConnectionDataFromString(string data)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(PcbConnectionData));
            using (StringReader sr = new StringReader(data))
            {
                try
                {
                    return (PcbConnectionData)xmlSerializer.Deserialize(sr);
                }
                catch (Exception ex)
                {
                    Console.Write("DeserializeConnectionDataFromString exception " + ex.ToString());
                }
                return null;
            }
        }

        /// <summary>
        /// Carriage returns are removed, so the stored XML uses only line feeds.
        /// </summary>
        private string SerializeConnectionDataToString(PcbConnectionData data)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(data.GetType());
            using (StringWriter sw = new StringWriter())
            {
                xmlSerializer.Serialize(sw, data);
                return sw.ToString().Replace("\r", "");
            }
        }

        /// <summary>
        /// Keeps the settings list as most-recent-first: any entry whose text contains this GUID
        /// string is dropped, then the new entry goes to the front, so [A, B, C] plus a new B gives
        /// [B', A, C]. The list has no size limit.
        /// </summary>
        public void AddToLastConnections(ProjectModel pm)
        {
            string s;
            StringCollection stringCollection = Settings.Default.LastConnectedProjects;
            StringCollection stringCollectionNew = new StringCollection();
            if (stringCollection != null)
            {
                for (int i = 0; i < stringCollection.Count; i++)
                {
                    s = stringCollection[i];
                    if (!s.Contains(pm.PcbModel.ConnectionData.GUIDString))
                    {
                        stringCollectionNew.Add(s);
                    }
                }
            }
            string data = SerializeConnectionDataToString(pm.PcbModel.ConnectionData);
            stringCollectionNew.Insert(0, data);
            Settings.Default.LastConnectedProjects = stringCollectionNew;
            Settings.Default.Save();
        }

        /// <summary>
        /// The extension is checked again after the wildcard enumeration so that only exact
        /// extension matches pass. A negative limit keeps all files. Errors are written to the
        /// console, and the projects built before the failure are still returned.
        /// </summary>
        private List<ProjectModel> QueryFiles(string path, Func<string, bool> condition, int limit)
        {
            List<ProjectModel> projects = new List<ProjectModel>();
            try
            {
                IEnumerable<string> files = Directory.EnumerateFiles(path, "*" + ProjectModel.ProjectFileExtension)
                    .Where(file => condition == null ? (Path.GetExtension(file) == ProjectModel.ProjectFileExtension) : (condition(file) && (Path.GetExtension(file) == ProjectModel.ProjectFileExtension)))
                    .OrderByDescending(file => new FileInfo(file).LastAccessTime);
                if (limit >= 0)
                {
                    files = files.Take(limit);
                }
                foreach (string p in files)
                {
                    projects.Add(CreateProjectModel(p));
                    Console.WriteLine("{0}", p);
                }
                // Count() enumerates the directory again just to print the total.
                Console.WriteLine("{0} files found.", files.Count().ToString());
            }
            catch (UnauthorizedAccessException UAEx)
            {
                Console.WriteLine(UAEx.Message);
            }
            catch (PathTooLongException PathEx)
            {
                Console.WriteLine(PathEx.Message);
            }
            catch (DirectoryNotFoundException PathEx)
            {
                Console.WriteLine(PathEx.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return projects;
        }

        /// <summary>
        /// Accepts every path, so QueryFiles filters by extension alone.
        /// </summary>
        private bool IsHomerProject(string filePath)
        {
            return true;
        }

        /// <summary>
        /// Keeps the first entry found for each IP, drops later ones, and replaces
        /// foundInstallations with the reduced list.
        /// </summary>
        public Projects FoundInstallationsList()
        {
            List<string> ipList = new List<string>();
            Projects result = new Projects();
            foreach (ProjectModel pm in foundInstallations)
            {
                if (!ipList.Contains(pm.PcbModel.ConnectionData.IP))
                {
                    ipList.Add(pm.PcbModel.ConnectionData.IP);
                    result.Add(pm);
                }
            }
            foundInstallations = result;
            return foundInstallations;
        }

        /// <summary>
        /// Each stored XML string becomes a project; DirectoryExist fills in the local folder name
        /// when a solution folder holds a status file with the same GUID, and the entry is marked
        /// connected when the open connection matches the current project's.
        /// </summary>
        public Projects LastConnectionsList()
        {
            Projects lastConnectionsModels = new Projects();

            StringCollection stringCollection = Settings.Default.LastConnectedProjects;
            if (stringCollection != null)
            {
                ProjectModel p;
                foreach (string s in stringCollection)
                {
                    p = new ProjectModel(DeserializeConnectionDataFromString(s));
                    if (p.PcbModel.ConnectionData != null)
                    {
                        DirectoryExist(p);
                        if (ConToPcb.Singleton.IsOpened && IsCurrentConnection(p.PcbModel.ConnectionData))
                        {
                            p.IsConnected = true;
                        }
                        lastConnectionsModels.Add(p);
                    }
                }
            }

            return lastConnectionsModels;
        }

        /// <summary>
        /// Each solution directory becomes one root entry carrying its projects. Only access and
        /// path-length errors are caught here, so others, such as a missing working folder, reach
        /// the caller.
        /// </summary>
        public Projects ProjectsOnDiskList()
        {
            Projects installationsModels = new Projects();

            try
            {
                IEnumerable<string> installations = Directory.EnumerateDirectories(WorkingFolder, "*" + ProjectModel.SolutionExtenstion).Select(dir => dir);
                foreach (string path in installations)
                {
                    List<ProjectModel> projectsList = QueryFiles(path, IsHomerProject, -1);
                    CreateProjectModelRoot(projectsList, installationsModels, path);
                }
            }
            catch (UnauthorizedAccessException UAEx)
            {
                Console.WriteLine(UAEx.Message);
            }
            catch (PathTooLongException PathEx)
            {
                Console.WriteLine(PathEx.Message);
            }
            return installationsModels;
        }

        /// <summary>
        /// Lists the projects in the default solution folder, newest access first, as plain project
        /// entries.
        /// </summary>
        public Projects TemplatesList()
        {
            var Projects = QueryFiles(WorkingFolderWithDirectorySeparatorEnd + ProjectModel.DefaultPCBSolutionNameWithExtension, IsHomerProject, -1);
            Projects projectsModel = new Projects();
            Projects.ForEach(x => projectsModel.Add(x));
            return projectsModel;
        }

        /// <summary>
        /// A folder with projects is represented by its newest project (the first after the
        /// descending sort), built as a non-root model; an empty folder is built from its own
        /// directory path with root set.
        /// </summary>
        private void CreateProjectModelRoot(List<ProjectModel> projectsList, Projects list, string dirPath)
        {
            if (projectsList.Count > 0)
            {
                dirPath = projectsList[0].Path;
            }
            ProjectModel projectModel = CreateProjectModel(dirPath, projectsList.Count == 0);
            projectModel.ProjectsList = projectsList;
            list.Add(projectModel);
        }

        /// <summary>
        /// With root the path is the folder itself; otherwise its directory is used. Files in the
        /// default solution keep their bare file name as display name, while others go through
        /// GetFriendlyName.
        /// </summary>
        public static ProjectModel CreateProjectModelFromPath(string filePath, bool root)
        {
            string dirPath = root ? filePath : Path.GetDirectoryName(filePath);

            string fn = Path.GetFileNameWithoutExtension(filePath);
            string friendlyName = null;
            if (ProjectModel.DefaultPCBSolutionName == dirPath.Split(Path.DirectorySeparatorChar).Last())
            {
                friendlyName = fn;
            }
            else
            {
                friendlyName = ProjectModel.GetFriendlyName(fn);
            }
            FileInfo fileInfo = new FileInfo(filePath);
            ProjectModel projectModel;
            projectModel = ProjectModel.DefaultPcbSolution;
            projectModel.Name = friendlyName;
            projectModel.No = ProjectModel.GetProjectNo(fn);
            projectModel.DateTime = fileInfo.LastAccessTime;
            // Adding a separator lets GetDirectoryName return dirPath itself; the last segment
            // with its extension removed is the folder name, so "C:\Work\House.abc" gives "House".
            projectModel.FolderName = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(dirPath + Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar).Last());
            projectModel.IsRoot = root;
            return projectModel;
        }

        /// <summary>
        /// Also loads the folder's status file into the model, which for a non-template gives fresh
        /// connection data when no file can be read.
        /// </summary>
        private ProjectModel CreateProjectModel(String filePath, bool root = false)
        {
            ProjectModel projectModel = CreateProjectModelFromPath(filePath, root);
            ReadConnectionData(projectModel);
            return projectModel;
        }

        public void SaveProjectAsTemplate(ProjectModel project)
        {
            ProjectModel template = project.CopyAsTemplate();
            SaveProject(template);
        }

        /// <summary>
        /// Entry point for the autosave timer; nothing is saved while the current project's status
        /// is undefined.
        /// </summary>
        public void SaveProject()
        {
            if (currentProject.Status != ProjectModel.EStatus.undefined)
            {
                SaveProject(currentProject);
            }
        }

        /// <summary>
        /// A missing solution folder counts as read-only and the call returns with nothing written.
        /// Otherwise the phone entries and notes flow from pm into the drawing header, the reverse
        /// of loading, before the drawing is mapped and serialized.
        /// </summary>
        public void SaveProject(ProjectModel pm, bool isWorkFile = false)
        {
            if (IsReadOnly(pm))
            {
                return;
            }
            UserSettingsDTO userSettingsDTO = applicationMainViewModel.GetUserSettingsDTO();
            
            HomeDrawing homeDrawing = applicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.HomeDrawing;
            homeDrawing.HomeDrawingRomHeader.SecurityPhone.Number = pm.Users.user0Number;
            homeDrawing.HomeDrawingRomHeader.User1Phone.Number = pm.Users.user1Number;
            homeDrawing.HomeDrawingRomHeader.User2Phone.Number = pm.Users.user2Number;
            homeDrawing.HomeDrawingRomHeader.User3Phone.Number = pm.Users.user3Number;
            homeDrawing.HomeDrawingRomHeader.User4Phone.Number = pm.Users.user4Number;
            homeDrawing.HomeDrawingRomHeader.SecurityPhone.Name = pm.Users.user0Name;
            homeDrawing.HomeDrawingRomHeader.User1Phone.Name = pm.Users.user1Name;
            homeDrawing.HomeDrawingRomHeader.User2Phone.Name = pm.Users.user2Name;
            homeDrawing.HomeDrawingRomHeader.User3Phone.Name = pm.Users.user3Name;
            homeDrawing.HomeDrawingRomHeader.User4Phone.Name = pm.Users.user4Name;

            homeDrawing.HomeDrawingRomHeader.Notes.Clear();
            foreach (NoteModel item in pm.NotesCollection)
            {
                homeDrawing.HomeDrawingRomHeader.Notes.Add(new HomerNoteDTO() { Date = item.Date, Text = item.Text });
            }

            CorrelationsManager correlations = applicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.HomeDrawing.Correlations;

            HomerProjectDTO dto = HomerProjectMapper.HomeDrawingToHomerProjectDTO(homeDrawing, correlations);
            dto.UserSettingsDto = userSettingsDTO;

            HomerProjectXmlSerializer serializer = new HomerProjectXmlSerializer();
            XDocument xProductionProjectDocument = serializer.SerializeHomerProject(dto);

            //save as tmp file when connected to PCB
            xProductionProjectDocument.Save(WorkingFolderWithDirectorySeparatorEnd + pm.PathTmp);

            if (pm.SaveOrginalFile)
            {
                // Reset at once, so the next save, such as an autosave, writes only the temporary
                // file until a caller sets the flag again.
                pm.SaveOrginalFile = false;
                if (isWorkFile)
                {
                    // remove all existing work files
                    String[] fileNames = Directory.GetFiles(Path.GetDirectoryName(WorkingFolderWithDirectorySeparatorEnd + pm.Path), "*" + ProjectModel.WorkProjectFileNamePart);
                    foreach (string fileName in fileNames)
                    {
                        File.Delete(fileName);
                    }
                    // create new work file name
                    xProductionProjectDocument.Save(WorkingFolderWithDirectorySeparatorEnd + pm.Path + ProjectModel.WorkProjectFileNamePart);
                }
                else
                {
                    xProductionProjectDocument.Save(WorkingFolderWithDirectorySeparatorEnd + pm.Path);
                }
            }

            // Templates get no status file and no temporary-file handling.
            if (!pm.IsTemplate())
            {
                WriteConnectionData(pm);
                RestoreTmpFile(pm);                
            }

            // The saved project becomes the current and last project, and the title and loaded
            // handlers are refreshed as after a load.
            CurrentProject = pm;
            LastProject = pm;
            
            applicationMainViewModel.ApplyProjectDataToAppTitle(pm.Display, null, null);
            applicationMainViewModel.OnProjectLoaded(pm.IsTemplate());
        }

        /// <summary>
        /// Builds the same XML as SaveProject but writes only to ExportPath: no read-only check, no
        /// temporary file, and the current project is not changed. It still writes pm's phone
        /// entries and notes into the live drawing header.
        /// </summary>
        public void ExportProject(ProjectModel pm)
        {
            UserSettingsDTO userSettingsDTO = applicationMainViewModel.GetUserSettingsDTO();
            CorrelationsManager correlations = applicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.HomeDrawing.Correlations;
            HomeDrawing homeDrawing = applicationMainViewModel.ProjectViewModel.HomeDrawingViewModel.HomeDrawing;

            homeDrawing.HomeDrawingRomHeader.SecurityPhone.Number = pm.Users.user0Number;
            homeDrawing.HomeDrawingRomHeader.User1Phone.Number = pm.Users.user1Number;
            homeDrawing.HomeDrawingRomHeader.User2Phone.Number = pm.Users.user2Number;
            homeDrawing.HomeDrawingRomHeader.User3Phone.Number = pm.Users.user3Number;
            homeDrawing.HomeDrawingRomHeader.User4Phone.Number = pm.Users.user4Number;
            homeDrawing.HomeDrawingRomHeader.SecurityPhone.Name = pm.Users.user0Name;
            homeDrawing.HomeDrawingRomHeader.User1Phone.Name = pm.Users.user1Name;
            homeDrawing.HomeDrawingRomHeader.User2Phone.Name = pm.Users.user2Name;
            homeDrawing.HomeDrawingRomHeader.User3Phone.Name = pm.Users.user3Name;
            homeDrawing.HomeDrawingRomHeader.User4Phone.Name = pm.Users.user4Name;

            homeDrawing.HomeDrawingRomHeader.Notes.Clear();
            foreach (NoteModel item in pm.NotesCollection)
            {
                homeDrawing.HomeDrawingRomHeader.Notes.Add(new HomerNoteDTO() { Date = item.Date, Text = item.Text });
            }

            HomerProjectDTO dto = HomerProjectMapper.HomeDrawingToHomerProjectDTO(homeDrawing, correlations);
            dto.UserSettingsDto = userSettingsDTO;

            HomerProjectXmlSerializer serializer = new HomerProjectXmlSerializer();
            XDocument xProductionProjectDocument = serializer.SerializeHomerProject(dto);

            xProductionProjectDocument.Save(pm.ExportPath);
        }

        /// <summary>
        /// One file of this name sits in each solution folder and holds that folder's connection
        /// data.
        /// </summary>
        private static readonly String statusFileName = "status.bin";

        /// <summary>
        /// Overwrites the status file whole; the password goes to separate storage only when
        /// StorePassword is set. Any exception is swallowed.
        /// </summary>
        private void WriteConnectionData(ProjectModel pm)
        {
            if (pm.PcbModel.ConnectionData == null)
            {
                return;
            }
            String statusPath =
                WorkingFolderWithDirectorySeparatorEnd +
                pm.FolderNameWithExtension +
                Path.DirectorySeparatorChar +
                statusFileName;
            try
            {
                Stream statusFile = new FileStream(statusPath, FileMode.Create, FileAccess.Write, FileShare.None);
                BinaryFormatter b = new BinaryFormatter();
                b.Serialize(statusFile, pm.PcbModel.ConnectionData);
                statusFile.Close();
                if (pm.PcbModel.ConnectionData.StorePassword)
                {
                    Trustee.Instance.WritePassword(pm.PcbModel.ConnectionData.GUIDString, pm.PcbModel.ConnectionData.PasswordEncrypted);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When no status file can be read, a non-template gets fresh connection data while a
        /// template keeps null.
        /// </summary>
        private void ReadConnectionData(ProjectModel pm)
        {
            String statusPath =
                WorkingFolderWithDirectorySeparatorEnd +
                pm.FolderNameWithExtension +
                Path.DirectorySeparatorChar +
                statusFileName;

            pm.PcbModel.ConnectionData = ReadConnectionData(statusPath);

            if (pm.PcbModel.ConnectionData == null && !pm.IsTemplate())
            {
                pm.PcbModel.ConnectionData = new PcbConnectionData();
            }
        }

        /// <summary>
        /// The whole file is copied into memory and closed first so the old-format branch can
        /// reopen it for writing. A missing or unreadable file, or any failure during the
        /// conversion, gives null.
        /// </summary>
        private PcbConnectionData ReadConnectionData(string path)
        {
            PcbConnectionData pcbConnectionData = null;

            Stream statusFileStream = null;
            try
            {
                // open file
                statusFileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                // copy memory
                MemoryStream memStream = new MemoryStream();
                statusFileStream.CopyTo(memStream);
                statusFileStream.Close();
                // check compatime
                bool previousVersion = PreviousVersion(memStream);
                // deserialize: the file holds a PcbConnectionData and nothing else is built from it
                BinaryFormatter binaryFormatter = new BinaryFormatter() { Binder = new KnownTypesBinder(new[] { typeof(PcbConnectionData) }) };
                if (!previousVersion)
                {
                    memStream.Seek(0, SeekOrigin.Begin);
                    pcbConnectionData = (PcbConnectionData)binaryFormatter.Deserialize(memStream);
                }
                else
                {
                    // The old layout is parsed by hand and the file is rewritten in the current
                    // format, so later reads take the branch above.
                    statusFileStream = new FileStream(path, FileMode.Open);
                    pcbConnectionData = ReadPcbConnectionData(memStream);
                    binaryFormatter.Serialize(statusFileStream, pcbConnectionData);
                    statusFileStream.Close();
                }
                memStream.Close();
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception)
            {
            }
            return pcbConnectionData;
        }

        /// <summary>
        /// Reads from a fixed offset three ASCII strings, each prefixed by a one-byte length and so
        /// at most 255 bytes, with fixed gaps skipped between them, and then a boolean. A length
        /// byte of 4 followed by "Home" gives Name "Home".
        /// </summary>
        private PcbConnectionData ReadPcbConnectionData(Stream stream)
        {
            stream.Seek(273, SeekOrigin.Begin);
            PcbConnectionData pcbConnectionData = new PcbConnectionData();
            BinaryReader reader = new BinaryReader(stream);
            int count = reader.ReadByte();
            byte[] b = reader.ReadBytes(count);
            Encoding encoding = Encoding.ASCII;
            pcbConnectionData.Name = encoding.GetString(b);
            stream.Seek(5, SeekOrigin.Current);
            count = reader.ReadByte();
            b = reader.ReadBytes(count);
            pcbConnectionData.GUIDString = encoding.GetString(b);
            stream.Seek(5, SeekOrigin.Current);
            count = reader.ReadByte();
            b = reader.ReadBytes(count);
            pcbConnectionData.IP = encoding.GetString(b);
            stream.Seek(2, SeekOrigin.Current);
            pcbConnectionData.StorePassword = reader.ReadBoolean();
            return pcbConnectionData;
        }

        /// <summary>
        /// Reads a one-byte-length ASCII string at a fixed offset. A file too short to reach it
        /// makes ReadByte throw, and the caller turns that into null.
        /// </summary>
        private bool PreviousVersion(Stream stream)
        {
            stream.Seek(22, SeekOrigin.Begin);
            string s = String.Empty;
            BinaryReader reader = new BinaryReader(stream);
            int count = reader.ReadByte();
            byte[] b = reader.ReadBytes(count);
            Encoding encoding = Encoding.ASCII;
            s = encoding.GetString(b);
            // This assembly's name holds "VelviBex" too: only a file naming another such assembly is old.
            return s.Contains("VelviBex") && s.Split(',')[0] != typeof(PcbConnectionData).Assembly.GetName().Name;
        }

        /// <summary>
        /// Acts only when RestoreTemp is set. It copies the main file to the temporary path when no
        /// temporary file exists, otherwise it refreshes the temporary file's access time. Errors
        /// other than access and path-length ones, such as a missing main file, reach the caller.
        /// </summary>
        private void RestoreTmpFile(ProjectModel pm)
        {
            if (!pm.RestoreTemp)
            {
                return;
            }
            string pmPath = WorkingFolderWithDirectorySeparatorEnd + pm.Path;
            string tmpPath = WorkingFolderWithDirectorySeparatorEnd + pm.PathTmp;

            if (!FileExist(pm.PathTmp))
            {
                try
                {
                    File.Copy(pmPath, tmpPath);
                }
                catch (UnauthorizedAccessException UAEx)
                {
                    Console.WriteLine(UAEx.Message);
                }
                catch (PathTooLongException PathEx)
                {
                    Console.WriteLine(PathEx.Message);
                }
            }
            else
            {
                File.SetLastAccessTime(tmpPath, DateTime.Now);
            }
        }

        /// <summary>
        /// Acts only when the default solution folder is missing: a folder under the previously
        /// used name is renamed into place, otherwise a new one is created. Samples are copied only
        /// in this first-creation case.
        /// </summary>
        public void CreateDefaultPcbSolution(bool copySamples)
        {
            String pcbWsPath = WorkingFolderWithDirectorySeparatorEnd + ProjectModel.DefaultPCBSolutionNameWithExtension;
            String pcbWsOldPath = WorkingFolderWithDirectorySeparatorEnd + ProjectModel.PreviouslyUsedDefaultPCBSolutionName;
            if (!Directory.Exists(pcbWsPath))
            {
                if (Directory.Exists(pcbWsOldPath))
                {
                    Directory.Move(pcbWsOldPath, pcbWsPath);
                }
                else
                {
                    Directory.CreateDirectory(pcbWsPath);
                }
                if (copySamples) CopySampleToDrafts();
            }
        }

        /// <summary>
        /// Copies project files matching pattern from the folder of the same name beside the
        /// executable. With overwrite false, a file already present throws and the outer catch ends
        /// the loop, so later samples are not copied.
        /// </summary>
        public void CopySampleToDrafts(string pattern = "*", bool overwrite = false)
        {
            try
            {
                string pcbWsPath = WorkingFolderWithDirectorySeparatorEnd + ProjectModel.DefaultPCBSolutionNameWithExtension;

                string appDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                String srcPath = Path.Combine(appDir, ProjectModel.DefaultPCBSolutionName);
                try {
                    if (!Directory.Exists(pcbWsPath))
                        Directory.CreateDirectory(pcbWsPath);
                } catch { }
                if ((Directory.Exists(srcPath)) && (Directory.Exists(pcbWsPath)))
                {
                    string[] sampleFiles = Directory.GetFiles(srcPath, pattern + ProjectModel.ProjectFileExtension);
                    foreach (string sf in sampleFiles) File.Copy(sf, Path.Combine(pcbWsPath, Path.GetFileName(sf)), overwrite);
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts a blank drawing and saves it under p; unlike LoadProject this does not start the
        /// autosave timer.
        /// </summary>
        public void CreateProject(ProjectModel p)
        {
            applicationMainViewModel.CreateNewHomeDrawing();
            SaveProject(p);
            Loaded = true;
        }

        /// <summary>
        /// Each read returns a new copy, so changes to the result never reach the stored project;
        /// writes copy the value's fields into the stored object.
        /// </summary>
        public ProjectModel CurrentProject
        {
            get { 
                ProjectModel pm = new ProjectModel(currentProject);
                pm.Copy(currentProject);
                return pm; 
            }
            set { currentProject.Copy(value); }
        }

        /// <summary>
        /// Creating the solution folder is what makes IsReadOnly return false for projects in it.
        /// </summary>
        public void CreateDirectory(ProjectModel pm)
        {
            String dirPath = WorkingFolderWithDirectorySeparatorEnd + pm.FolderNameWithExtension;
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
        }

        /// <summary>
        /// Writes the given XML straight to the main project file, with no temporary file or status
        /// file, unless the folder is missing.
        /// </summary>
        internal void SaveProjectFromXml(ProjectModel pm, XDocument xDocument)
        {
            if (!IsReadOnly(pm))
            {
                xDocument.Save(WorkingFolderWithDirectorySeparatorEnd + pm.Path);
            }
        }

        internal void SaveStatusBin(ProjectModel pm)
        {
            if (!IsReadOnly(pm))
            {
                WriteConnectionData(pm);
            }
        }

        /// <summary>
        /// Case-insensitive compare of the file name with its extension, so the name passed in must
        /// include the extension to match.
        /// </summary>
        private static bool CompareNames(string nameFromDirectory, string nameToCompare)
        {
            string nameFileFromDir = Path.GetFileName(nameFromDirectory);
            return string.Compare(nameFileFromDir, nameToCompare, true) == 0;
        }

        /// <summary>
        /// Searches only the current project's solution folder; access and path-length errors give
        /// false, while other errors, such as a missing folder, reach the caller.
        /// </summary>
        internal bool NameExist(string p)
        {
            try
            {
                IEnumerable<string> files = Directory.EnumerateFiles(WorkingFolderWithDirectorySeparatorEnd + currentProject.FolderNameWithExtension, "*" + ProjectModel.ProjectFileExtension)
                    .Where(file => CompareNames(file, p));
                if (files.Count() > 0) { return true; }
            }
            catch (UnauthorizedAccessException UAEx)
            {
                Console.WriteLine(UAEx.Message);
            }
            catch (PathTooLongException PathEx)
            {
                Console.WriteLine(PathEx.Message);
            }
            return false;
        }

        internal bool FileExist(String Path)
        {
            return File.Exists(WorkingFolderWithDirectorySeparatorEnd + Path);
        }

        /// <summary>
        /// The old temporary file is deleted and the main file is forced to be written, leaving a
        /// new temporary file from this save.
        /// </summary>
        internal void SaveProjectAfterRun(ProjectModel projectModel, String oldTmpPath)
        {
            if (IsReadOnly(projectModel)) return;
            File.Delete(WorkingFolderWithDirectorySeparatorEnd + oldTmpPath);
            projectModel.SaveOrginalFile = true;
            SaveProject(projectModel);
        }

        /// <summary>
        /// False when either side has no connection data; otherwise the result comes from
        /// PcbConnectionData.Compare.
        /// </summary>
        public bool IsCurrentConnection(PcbConnectionData pcbCon)
        {
            if (pcbCon != null && CurrentProject.PcbModel.ConnectionData != null)
            {
                return CurrentProject.PcbModel.ConnectionData.Compare(pcbCon);
            }
            else
                return false;
        }

        /// <summary>
        /// A template never matches a non-template. Two templates match on exact, case-sensitive
        /// path equality; two non-templates need equal No and a matching connection.
        /// </summary>
        public bool IsCurrentProject(ProjectModel pm)
        {
            if (CurrentProject.IsTemplate() != pm.IsTemplate())
            {
                return false;
            }

            if (CurrentProject.IsTemplate() && pm.IsTemplate())
            {
                if (string.Compare(pm.Path, CurrentProject.Path) == 0)
                {
                    return true;
                }
            }
            else
            {
                if (CurrentProject.No.Equals(pm.No))
                    return IsCurrentConnection(pm.PcbModel.ConnectionData);
            }
            return false;
        }

        /// <summary>
        /// Read-only means only that the project's solution folder is missing under the working
        /// folder.
        /// </summary>
        public bool IsReadOnly(ProjectModel pm)
        {
            return !Directory.Exists(WorkingFolderWithDirectorySeparatorEnd + pm.FolderNameWithExtension);
        }

        /// <summary>
        /// Reading the status file may rewrite it in the current format when it uses the old
        /// layout.
        /// </summary>
        private bool IsGuidTheSame(String guidString, String path)
        {
            PcbConnectionData pcbConnectionData = ReadConnectionData(path + Path.DirectorySeparatorChar + statusFileName);
            if (pcbConnectionData != null && pcbConnectionData.GUIDString == guidString)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Templates pass without any check. For other projects the first solution folder whose
        /// status file holds the same GUID sets PcbModel.FolderName: "C:\Work\House.abc" minus the
        /// "C:\Work\" prefix, without extension, gives "House". The connection data must not be
        /// null here.
        /// </summary>
        internal bool DirectoryExist(ProjectModel p)
        {
            if (String.IsNullOrEmpty(WorkingFolder))
            {
                return false;
            }
            else
            {
                if(p.IsTemplate())
                {
                    return true;
                }
                else
                {
                    IEnumerable<string> directories = Directory.EnumerateDirectories(WorkingFolder, "*" + ProjectModel.SolutionExtenstion)
                        .Where(dir => IsGuidTheSame(p.PcbModel.ConnectionData.GUIDString, dir));
                    foreach (string dir in directories)
                    {
                        p.PcbModel.FolderName = Path.GetFileNameWithoutExtension(dir.Remove(0, WorkingFolderWithDirectorySeparatorEnd.Length));
                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// The path is taken relative to the working folder.
        /// </summary>
        internal bool DirectoryExist(string p)
        {
            return Directory.Exists(WorkingFolderWithDirectorySeparatorEnd + p);
        }
    }
}
