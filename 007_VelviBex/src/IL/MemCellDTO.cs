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
