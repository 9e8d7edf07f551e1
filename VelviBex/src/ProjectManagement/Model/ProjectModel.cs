/*
 * Models one project entry in a list or tree of projects. Its display strings and disk paths come
 * from its PcbModel (a folder name plus optional connection data) and from its number and name.
 * The disk file name is the connection's GUIDString, an underscore, the number and ".hcp". Without
 * connection data it is the name plus ".hcp". The temp file adds ".tmp". Folders named "Drafts"
 * are treated as templates. NoteModel stamps notes with the current time. PcbModel copies
 * connection data into its own instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using Utils;
using System.Windows;
using AvalonWrapper;
using VelviBex.Utils;

namespace VelviBex.ProjectManagement.Model
{
    public class ProjectModel
    {

        /// <summary>
        /// Looked up once, when the type is initialized. ListDisplay puts it in front of the IP
        /// when a connection has no name.
        /// </summary>
        private static readonly string NO_NAME = EnumLocalization.GetLocalizedString("ServerNotConfigured");

        string errorMessage;
        public string ErrorMessage { 
            get { return errorMessage; } 
            set { errorMessage = value; } 
        }

        /// <summary>
        /// Every constructor calls this first, so PcbModel, NotesCollection and Users are never
        /// null right after construction. RestoreTemp starts as true.
        /// </summary>
        private void init()
        {
            PcbModel = new PcbModel();
            NotesCollection = new System.Collections.ObjectModel.ObservableCollection<Model.NoteModel>();
            Users = new UsersModel();
            RestoreTemp = true;
        }

        public enum EStatus
        {
            undefined = 0,
            loadFromInstallation,
            loadFromLastConnections,
            loadFromDisc,
            loadFromDiscAlone,
            loadFromIp,
            exit,
            close,
            search,
            error,
            save,
            create,
            loadFromInstallationAlone,
            loadFromPath
        }

        public enum EVersion
        {
            thisZero = 0,
            otherZero,
            same,
            different
        }

        private ProjectModel() 
        {
            init();
        }

        public ProjectModel(ProjectModel other)
        {
            init();
            Copy(other);
        }

        public ProjectModel(string ipA, string ipB, string ipC, string ipD)
        {
            init();
            // Joins the four parts with dots. The PcbModel created by init is then replaced with
            // one holding this IP.
            string ip = String.Format("{0}.{1}.{2}.{3}", ipA, ipB, ipC, ipD);
            PcbModel = new PcbModel()
            {
                ConnectionData = new PcbConnectionData(ip)
            };
            Name = ip;
            Status = EStatus.loadFromIp;
        }
        
        public ProjectModel(PcbConnectionData connectionData)
        {
            init();
            // Calls Copy on a fresh PcbConnectionData instead of keeping the caller's object. Name
            // and Status are left unset.
            PcbModel.ConnectionData = new PcbConnectionData();
            PcbModel.ConnectionData.Copy(connectionData);
        }

        #region draft

        public static ProjectModel DefaultPcbSolution
        {
            get
            {
                // The object initializer runs after init, so the PcbModel set up by init is
                // replaced by one whose folder is "Drafts" and whose connection data is null.
                return new ProjectModel()
                {
                    PcbModel = new PcbModel()
                    {
                        FolderName = DefaultPCBSolutionName                        
                    }
                };
            }
        }

        private static readonly string defaultPCBSolutionName = "Drafts";
        private static readonly string previouslyUsedDefaultPCBSolutionName = "Templates";
        public static string DefaultPCBSolutionName { get { return defaultPCBSolutionName; } }

        public static string PreviouslyUsedDefaultPCBSolutionName { get { return previouslyUsedDefaultPCBSolutionName; } }

        public static string DefaultPCBSolutionNameWithExtension { get { return defaultPCBSolutionName + SolutionExtenstion; } }


        private static readonly string projectFileExtension = ".hcp";
        public static string ProjectFileExtension { get { return projectFileExtension; } }

        private static readonly string tempProjectFileNamePart = ".tmp";
        public static string TempProjectFileNamePart { get { return tempProjectFileNamePart; } }

        private static readonly string workProjectFileNamePart = ".work";
        public static string WorkProjectFileNamePart { get { return workProjectFileNamePart; } }

        private static readonly string solutionExtenstion = String.Empty;
        public static string SolutionExtenstion { get { return solutionExtenstion; } }
        #endregion

        EStatus status = EStatus.undefined;
        bool restoreTemp;
        public bool RestoreTemp { get { return restoreTemp; } set { restoreTemp = value; } }
        private DateTime dateTime;
        public DateTime DateTime { get { return dateTime; } set { dateTime = value; } }

        public EStatus Status { get { return status; } set { status = value; } }
        string name;
        public string Name { get { return name; } set { name = value; } }
        public string Description
        {
            get
            {
                // Shows the IP when there is a non-blank one. Otherwise it shows the folder name.
                if (PcbModel.ConnectionData != null && 
                    !String.IsNullOrWhiteSpace(PcbModel.ConnectionData.IP))
                    return PcbModel.ConnectionData.IP;
                else return DisplayDir;
            }
        }

        public string ListDisplay
        {
            get
            {
                // Order of fallbacks: connection name, then NO_NAME followed by the IP, then the
                // folder name.
                if (PcbModel.ConnectionData != null)
                {
                    if (!String.IsNullOrWhiteSpace(PcbModel.ConnectionData.Name))
                    {
                        return PcbModel.ConnectionData.Name;
                    }
                    else if( !String.IsNullOrWhiteSpace(PcbModel.ConnectionData.IP))
                    {
                        return NO_NAME + PcbModel.ConnectionData.IP;
                    }
                }
                return DisplayDir;
            }
        }

        public string TreeDisplay
        {
            get
            {
                // A null ProjectsList marks a leaf, which shows only its file part. An expanded
                // node, or one with an empty child list, shows its folder. A collapsed node with
                // children shows "folder: file".
                if (IsExpanded || (ProjectsList != null && ProjectsList.Count == 0))
                {
                    return DisplayDir;
                }
                else if (ProjectsList != null)
                {
                    return Display;
                }
                else return DisplayFile;
            }
        }

        public string DisplayDir
        {
            get 
            {
                return FolderName;
            }
        }
        private string DisplayFile
        {
            get
            {
                // Starts from the full Path. A template with a non-blank Name shows that Name. Any
                // other entry with a non-blank number shows the number instead.
                string ret = Path;
                if (IsTemplate() && !String.IsNullOrWhiteSpace(Name))
                    ret = Name;
                else if (!String.IsNullOrWhiteSpace(No))
                    ret = No;
                return ret;
            }
        }
        public string Display
        {
            get
            {
                return DisplayDir + ": " + DisplayFile;
            }
        }

        string no;
        public string No { get { return no; } set { no = value; } }

        /// <summary>
        /// Date and Time use the short formats of the current culture.
        /// </summary>
        public string Date { get { return dateTime.ToShortDateString(); } }
        public string Time { get { return dateTime.ToShortTimeString(); } }
        public UsersModel Users;

        bool isRoot;
        public bool IsRoot { get { return isRoot; } set { isRoot = value; } }

        private string ConstructPathString(string fileName)
        {
            // An import path overrides everything, and fileName is ignored.
            if (IsImported)
                return ImportPath;

            string baseValue = FolderNameWithExtension;
            // The folder name alone is returned only for a root entry without children. Otherwise
            // the file name is appended after a directory separator, as in "Drafts/x.hcp".
            if (!IsRoot ||
                (ProjectsList != null && ProjectsList.Count > 0))
                baseValue += System.IO.Path.DirectorySeparatorChar + fileName;

            return baseValue;
        }

        public bool IsImported
        {
            get { return !String.IsNullOrWhiteSpace(ImportPath); }
        }

        string importPath;
        public string ImportPath
        {
            get { return importPath; }
            set { importPath = value; }
        }

        string exportPath;
        public string ExportPath
        {
            get { return exportPath; }
            set { exportPath = value; }
        }

        public string Path 
        { 
            get 
            { 
                return ConstructPathString(CreateDiskProjectName()); 
            } 
        }

        public string PathTmp 
        { 
            get 
            {
                // Templates have no separate temp file, so they reuse Path.
                if (IsTemplate())
                    return Path;
                else
                    return ConstructPathString(CreateTempDiskProjectName()); 
            } 
        }


        public string FolderName
        {
            get { return PcbModel.FolderName; }
            set { PcbModel.FolderName = value; }
        }

        public string FolderNameWithExtension
        { 
            get
            {
                return FolderName + SolutionExtenstion; 
            }
        }

        #region explicit names
        public static string CreateDiskProjectName(string no, string name, ProjectModel source)
        {
            // With no connection data, the name plus ".hcp" is used. Otherwise the result is the
            // GUIDString, an underscore, the number and ".hcp". For example, GUIDString "G" and
            // number "12" give "G_12.hcp".
            if (source.PcbModel.ConnectionData == null)
                return name + ProjectFileExtension;
            else
                return source.PcbModel.ConnectionData.GUIDString +
                   '_' + no + ProjectFileExtension;

        }

        #endregion

        public string CreateDiskProjectName()
        {
            return CreateDiskProjectName(No, Name, this);
        }

        public string CreateTempDiskProjectName()
        {
            // Appends ".tmp" after ".hcp", so "G_12.hcp" becomes "G_12.hcp.tmp".
            return CreateDiskProjectName(No, Name, this) + TempProjectFileNamePart;
        }

        public bool IsTemplate()
        {
            // Template status depends only on the folder name matching DefaultPCBSolutionName.
            return FolderName == ProjectModel.DefaultPCBSolutionName;
        }

        public static bool IsTemp(string fileName)
        {
            // A null file name returns false.
            return fileName != null && fileName.EndsWith(TempProjectFileNamePart);
        }
        

        bool saveOrginalFile;
        public bool SaveOrginalFile
        {
            get { return saveOrginalFile; }
            set { saveOrginalFile = value; }
        }

        /// <summary>
        /// The project number is taken from the file name like the friendly name, without the
        /// project file extension.
        /// </summary>
        public static string GetProjectNo(string filePath)
        {
            // Trace for "G_12.hcp.tmp": GetFriendlyName gives "12.hcp", and removing ".hcp" leaves
            // "12".
            string no = GetFriendlyName(filePath);
            if (no.EndsWith(ProjectFileExtension))
                no = no.Substring(0, no.Length - ProjectFileExtension.Length);
            return no;
        }

        public static string GetFriendlyName(string filePath)
        {

            // Keeps only the text after the last underscore, or the whole string if there is none.
            // For a temp name it then drops the final ".tmp" extension. A null filePath throws
            // NullReferenceException.
            int index = filePath.LastIndexOf('_');
            string CleanName = filePath;
            if (index >= 0)
            {
                CleanName = filePath.Substring(index + 1);
            }
            if (ProjectModel.IsTemp(CleanName))
                CleanName = System.IO.Path.GetFileNameWithoutExtension(CleanName);
            return CleanName;
        }

        internal void Copy(ProjectModel p)
        {
            // Copies only these members. IsRoot, ProjectsList, ImportPath, ExportPath and the UI
            // flags keep their own values. NotesCollection is shared by reference, so both objects
            // see the same notes. Users and PcbModel go through their own Copy methods.
            RestoreTemp = p.RestoreTemp;
            DateTime = p.DateTime;
            Name = p.Name;
            No = p.No;
            Status = p.Status;
            NotesCollection = p.NotesCollection;
            Users.Copy(p.Users);
            PcbModel.Copy(p.PcbModel);

        }

        public ProjectModel Copy()
        {
            ProjectModel result = new ProjectModel();
            result.Copy(this);
            return result;
        }

        public ProjectModel CopyAsTemplate()
        {
            // Copy gives a separate PcbModel, so clearing its connection data leaves the source
            // untouched. With connection data and number removed, the disk name falls back to the
            // project name plus ".hcp".
            ProjectModel result = Copy();
            result.FolderName = ProjectModel.defaultPCBSolutionName;
            result.PcbModel.ConnectionData = null;
            result.No = null;
            return result;
        }

        PcbModel pcbModel;
        public PcbModel PcbModel
        {
            get { return pcbModel; }
            set { pcbModel = value; }
        }

        internal void CopyInfo(ProjectModel p)
        {
            No = p.No;
            Name = p.Name;
            DateTime = p.DateTime;
        }

        internal EVersion CompareVersion(ProjectModel other)
        {
            // A number that is null, empty or only zeros counts as zero. This side is checked
            // first, so when both are zero the result is thisZero. The comparison is on strings:
            // "012" and "12" are different.
            if(No == null || No.Length == 0 || No.Replace("0", "").Length == 0)
                return ProjectModel.EVersion.thisZero;
            if(other.No == null || other.No.Length == 0  || other.No.Replace("0", "").Length == 0)
                return ProjectModel.EVersion.otherZero;
            if (No.Equals(other.No))
                return ProjectModel.EVersion.same;
            return ProjectModel.EVersion.different;
        }

        public List<ProjectModel> ProjectsList { get; set; }

        bool isExpanded = false;
        public bool IsExpanded { get { return isExpanded; } set { isExpanded = value; } }

        bool isSelected = false;
        public bool IsSelected { get { return isSelected; } set { isSelected = value; } }

        public Visibility VisibleConnected
        {
            get { 
                // Maps IsConnected to Visible or Collapsed.
                if(IsConnected)
                    return Visibility.Visible;
                else return Visibility.Collapsed;
                }
        }

        bool isConnected;
        public bool IsConnected { get { return isConnected; } set { isConnected = value; } }

        private ObservableCollection<NoteModel> notesCollection;
        public ObservableCollection<NoteModel> NotesCollection
        {
            get
            {
                return notesCollection;
            }
            set
            {
                notesCollection = value;
            }
        }
    }

    public class NoteModel
    {
        #region Public Properties
        
        public string Date { get; set; }
        public string Text { get;   set; }
        #endregion

        /// <summary>
        /// The bracketed number goes before the local date and time, as in "[12] " followed by the
        /// short date and time.
        /// </summary>
        public NoteModel(string no)
        {
            DateTime dt = DateTime.Now;
            Date = "[" + no + "] " + dt.ToShortDateString() + " " + dt.ToShortTimeString();
        }

        public NoteModel()
        {
            DateTime dt = DateTime.Now;
            Date = dt.ToShortDateString() + " " + dt.ToShortTimeString();
        }
    }

    public class PcbModel
    {
        private PcbConnectionData connectionData;
        private string folderName;

        #region Public Properties

        public PcbConnectionData ConnectionData
        {
            get { return connectionData; }
            set { connectionData = value; }
        }

        public string FolderName
        {
            get { return folderName; }
            set { folderName = value; }
        }   
        #endregion

        #region Internal Methods

        /// <summary>
        /// Reuses the existing ConnectionData object when there is one, and creates it only when
        /// null. A null source clears the connection data. The folder name is always copied.
        /// </summary>
        internal void Copy(PcbModel pcb)
        {
            if (pcb.ConnectionData != null)
            {
                if (ConnectionData == null)
                {
                    ConnectionData = new PcbConnectionData();
                }
                ConnectionData.Copy(pcb.ConnectionData);
            }
            else
            {
                connectionData = null;
            }
            FolderName = pcb.FolderName;
        }
        #endregion
    }

    public class Projects : ObservableCollection<ProjectModel>
    {
        public Projects()
        {

        }
    }
}
