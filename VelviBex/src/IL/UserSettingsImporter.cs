using System.Linq;
using Utils.Localisation;
using VelviBex.Model;
using WELLERO.Model;

namespace VelviBex.IL
{
    /// <summary>
    /// Fits user settings saved earlier to the current project, before they are applied: a
    /// setting is kept only for an element that still exists under its id with the same name,
    /// and only its cells that the element still has as editable RAM cells.
    /// </summary>
    public class UserSettingsImporter
    {
        public void ImportProject(UserSettingsDTO userSettings, CorrelationsManager correlations)
        {
            for (int i = userSettings.UserSettings.Count - 1; i >= 0; i--)
            {
                UserSettingDTO setting = userSettings.UserSettings[i];
                VEInVDProperties ve = null;
                IRomObject romObject;
                if (correlations.IdsToReferences.TryGetValue(setting.ObjectId, out romObject))
                    ve = romObject as VEInVDProperties;

                if (ve == null || !IsSameElement(ve, setting))
                {
                    userSettings.UserSettings.RemoveAt(i);
                    continue;
                }

                // Cells the element no longer has, or can no longer be edited, are dropped.
                for (int j = setting.Settings.Count - 1; j >= 0; j--)
                {
                    string cellName = setting.Settings[j].CellName;
                    MEMCellData cell = ve.VE.RAMCells.FirstOrDefault(c => c.Name != null && c.Name.DefaultPhrase == cellName);
                    if (cell == null || cell.MemCellValueEditor == MemCellValueEditorTypes.None)
                        setting.Settings.RemoveAt(j);
                }

                if (setting.Settings.Count == 0)
                    userSettings.UserSettings.RemoveAt(i);
            }
        }

        private static bool IsSameElement(VEInVDProperties ve, UserSettingDTO setting)
        {
            string vectorElementName = ve.VE.VectorElementName.IsNullOrEmpty() ? "" : ve.VE.VectorElementName.DefaultPhrase;
            return string.IsNullOrEmpty(setting.VectorElementName) || setting.VectorElementName == vectorElementName;
        }
    }
}
