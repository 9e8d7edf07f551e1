/*
 * Builds a project DTO from a home drawing. The header is cloned first. Then each object
 * registered in the correlations manager is dispatched by its runtime type to the matching mapper
 * and stored under its own object id.
 */
using VelviBex.IL;
using WELLERO.Model;

namespace VelviBex.Model.ILMappers {
    public static class HomerProjectMapper {
        public static HomerProjectDTO HomeDrawingToHomerProjectDTO(HomeDrawing homeDrawing, CorrelationsManager correlations) {
            var projectDTO = new HomerProjectDTO { HeaderDTO = homeDrawing.HomeDrawingRomHeader.CloneAsHomerRomHeaderDTO() };

            // Entries are keyed by the ROM object's ObjectId, not by the key the object was found
            // under. Two objects with the same ObjectId, or one object that matches two of the
            // type checks below, lead to a second Add with the same key.
            foreach (int objectId in correlations.IdsToReferences.Keys) {
                IRomObject rom = correlations.IdsToReferences[objectId];
                int rId = rom.StandardROMObjectProperties.ObjectId;
                // The checks are independent ifs rather than else-ifs. An object that matches none
                // of them is skipped and adds nothing to the DTO.
                if (rom is Floor)
                    projectDTO.RomElementDTOs.Add(rId, FloorMapper.ToDTO((Floor)rom));
                if (rom is Room)
                    projectDTO.RomElementDTOs.Add(rId, RoomMapper.ToDTO((Room)rom));
                if (rom is MemCellInVEProperties)
                    projectDTO.RomElementDTOs.Add(rId, MemCellInVEPropertiesMapper.ToDTO((MemCellInVEProperties)rom));
                if (rom is UserSettingsDisplayVEProperties)
                    projectDTO.RomElementDTOs.Add(rId, UserSettingsDisplayMapper.ToDTO((UserSettingsDisplayVEProperties)rom));
                if (rom is VEDescriptionDisplayVEProperties)
                    projectDTO.RomElementDTOs.Add(rId, VEDescriptionDisplayMapper.ToDTO((VEDescriptionDisplayVEProperties)rom));
                if (rom is MobileDisplayProperties)
                    projectDTO.RomElementDTOs.Add(rId, MobileDisplayPropertiesMapper.ToDTO((MobileDisplayProperties)rom));
                // Vector elements also receive the correlations manager so that their connections
                // can be resolved to cell names.
                if (rom is VEInVDProperties)
                    projectDTO.RomElementDTOs.Add(rId, VectorElementMapper.ToDTO((VEInVDProperties)rom, correlations));
            }
            return projectDTO;
        }
    }
}
