using System.Xml.Linq;

namespace VelviBex.IL
{
    /// <summary>
    /// Writes user settings as a backup file, in the same UserSettings layout as the project XML:
    /// one UserSetting per element (ObjectId and VectorElementName attributes) with a MemCell
    /// (Name, Value) per cell.
    /// </summary>
    public class UserSettingsXmlSerializer
    {
        public XDocument SerializeUserSettings(UserSettingsDTO userSettings)
        {
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            XElement root = new XElement("UserSettings");
            foreach (UserSettingDTO setting in userSettings.UserSettings)
            {
                XElement settingEl = new XElement("UserSetting",
                    new XAttribute("ObjectId", setting.ObjectId.ToString()),
                    new XAttribute("VectorElementName", setting.VectorElementName ?? string.Empty));
                foreach (MemCellDTO memCell in setting.Settings)
                {
                    settingEl.Add(new XElement("MemCell",
                        new XElement("Name", memCell.CellName),
                        new XElement("Value", memCell.CellValue)));
                }
                root.Add(settingEl);
            }
            doc.Add(root);
            return doc;
        }
    }

    /// <summary>
    /// Reads a file written by UserSettingsXmlSerializer. Settings without cells are dropped.
    /// </summary>
    public class UserSettingsXmlDeserializer
    {
        public UserSettingsDTO DeserializeUserSettings(XDocument xDoc)
        {
            // The project reader's user-settings part reads the same layout.
            HomerProjectDTO project = new HomerProjectDTO();
            new HomerProjectXmlDeserializer().DeserializeUserSettings(xDoc, project);
            return project.UserSettingsDto;
        }
    }
}
