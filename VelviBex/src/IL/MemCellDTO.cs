using System.Collections.Generic;

namespace VelviBex.IL
{
    /// <summary>
    /// One memory cell value, keyed by the cell's default-phrase name.
    /// </summary>
    public class MemCellDTO
    {
        public string CellName { get; set; }
        public string CellValue { get; set; }
    }

    /// <summary>
    /// A connection from a ROM cell of the owning element to a RAM cell of the target element.
    /// </summary>
    public class ConnectionDTO
    {
        public string SourceCellName { get; set; }
        public int TargetObjectId { get; set; }
        public string TargetCellName { get; set; }
    }

    /// <summary>
    /// The user settings of a project: the editable RAM cells of each element.
    /// </summary>
    public class UserSettingsDTO
    {
        private List<UserSettingDTO> userSettings = new List<UserSettingDTO>();
        public List<UserSettingDTO> UserSettings
        {
            get { return userSettings; }
            set { userSettings = value; }
        }

        /// <summary>
        /// The local settings with the values read from the controller put in: a cell of a local
        /// element takes the remote value of the cell with the same name of the remote element with
        /// the same object id and element name. Local elements and cells with no remote match keep
        /// their local values; remote elements not in the local settings are left out.
        /// </summary>
        public static UserSettingsDTO MergeUserSettings(UserSettingsDTO remote, UserSettingsDTO local)
        {
            UserSettingsDTO result = new UserSettingsDTO();
            foreach (UserSettingDTO localSetting in local.UserSettings)
            {
                UserSettingDTO remoteSetting = remote.UserSettings.Find(r => r.ObjectId == localSetting.ObjectId && r.VectorElementName == localSetting.VectorElementName);
                UserSettingDTO merged = new UserSettingDTO { ObjectId = localSetting.ObjectId, VectorElementName = localSetting.VectorElementName };
                foreach (MemCellDTO localCell in localSetting.Settings)
                {
                    MemCellDTO remoteCell = remoteSetting == null ? null : remoteSetting.Settings.Find(c => c.CellName == localCell.CellName);
                    merged.Settings.Add(new MemCellDTO { CellName = localCell.CellName, CellValue = (remoteCell ?? localCell).CellValue });
                }
                result.UserSettings.Add(merged);
            }
            return result;
        }
    }

    /// <summary>
    /// The settings of one element.
    /// </summary>
    public class UserSettingDTO
    {
        public int ObjectId { get; set; }
        public string VectorElementName { get; set; }

        private List<MemCellDTO> settings = new List<MemCellDTO>();
        public List<MemCellDTO> Settings
        {
            get { return settings; }
            set { settings = value; }
        }
    }

    /// <summary>
    /// An element the importer dropped because its definition is missing or retired.
    /// </summary>
    public class RemovedVectorElements
    {
        public string ElementName { get; set; }
        public int ObjectId { get; set; }
        public int TypeNumber { get; set; }
    }
}
