/*
 * Converts in both directions between the editable RAM cells of vector elements registered in a
 * CorrelationsManager and a UserSettingsDTO of name and value strings, keyed by ObjectId. Export
 * keeps only cells that have a value editor and renders them through MemCellHelper. Import runs
 * UserSettingsImporter first, then parses each string back into the cell of that name.
 */
using VelviBex.IL;
using WELLERO.Helpers;
using WELLERO.Model;
using Utils.Localisation;

namespace VelviBex.Model.ILMappers
{
    public static class UserSettingsMapper
    {
        public static UserSettingsDTO VectorElementsToUserSettingsDTO(CorrelationsManager correlations)
        {
            UserSettingsDTO uSettings = new UserSettingsDTO();

            // Each entry is cast to IRomObject before the type test, so an entry of any other type
            // throws InvalidCastException.
            foreach (int id in correlations.IdsToReferences.Keys)
            {
                IRomObject mObj = (IRomObject)correlations.IdsToReferences[id];
                int objectId = mObj.StandardROMObjectProperties.ObjectId;

                if (mObj is VEInVDProperties)
                {
                    VEInVDProperties ve = (VEInVDProperties)mObj;
                    string vectorElementName = ve.VE.VectorElementName.IsNullOrEmpty() ? "" : ve.VE.VectorElementName.DefaultPhrase;

                    UserSettingDTO usTemp = new UserSettingDTO() { ObjectId = objectId, VectorElementName = vectorElementName };
                    foreach (MEMCellData cell in ve.VE.RAMCells)
                    {
                        if (cell.MemCellValueEditor != MemCellValueEditorTypes.None)
                        {
                            MemCellDTO aMcE = new MemCellDTO() { CellName = cell.Name.DefaultPhrase, CellValue = MemCellHelper.MemCellValueToString(cell) };
                            usTemp.Settings.Add(aMcE);
                        }
                    }

                    // Elements without editable cells are left out entirely.
                    if (usTemp.Settings.Count > 0)
                        uSettings.UserSettings.Add(usTemp);
                }
            }

            return uSettings;
        }


        public static void UserSettingsDTOToVectorElements(UserSettingsDTO userSettings, CorrelationsManager correlations)
        {
            var usImp = new UserSettingsImporter();
            usImp.ImportProject(userSettings, correlations);

            foreach (UserSettingDTO user in userSettings.UserSettings)
            {
                int objId = user.ObjectId;
                // The cast assumes the id maps to a VEInVDProperties, as export produces.
                VEInVDProperties ve = (VEInVDProperties)correlations.IdsToReferences[objId];
                foreach (MemCellDTO memCell in user.Settings)
                {
                    MEMCellData data = ve.VE.GetRAMCell(memCell.CellName);
                    MemCellHelper.ParseMemCellValueFromString(memCell.CellValue, data);
                }
            }
        }
    }
}
