using System;
using System.Collections.ObjectModel;

namespace VelviBex.ProjectManagement.Model
{
    public class NoteModel
    {
        #region Public Properties
        
        public string Date { get; set; }
        public string Text { get;   set; }
        #endregion

        /// <summary>
        /// Date is a display string like "[no] " followed by the current local date and time in the
        /// current culture's short formats.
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
        /// An existing ConnectionData instance is reused and updated in place rather than replaced.
        /// A null source connection clears it.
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

    /// <summary>
    /// Observable, so bound WPF views update when projects are added or removed.
    /// </summary>
    public class Projects : ObservableCollection<ProjectModel>
    {
        public Projects()
        {

        }
    }
}
