/*
 * Converts a placed vector element to a DTO holding its shared properties, its file name, its
 * translation as position, the memory-cell values from index 9 onward, and its outgoing
 * connections named by cell. ToRealObject writes the properties, translation, preset and cell
 * values back.
 */
using System;
using VelviBex.IL;
using WELLERO.Helpers;
using WELLERO.Model;
using System.Diagnostics.CodeAnalysis;

namespace VelviBex.Model.ILMappers {
    public static class VectorElementMapper {
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Not an issue")]
        public static HomerVectorElementDTO ToDTO(
            VEInVDProperties ve,
            CorrelationsManager correlations
            ) {
            var dto = new HomerVectorElementDTO {
                StandardRomObjectPropertiesDTO = StandardRomObjectPropertiesMapper.ToDTO(ve.StandardROMObjectProperties),
                VEFileName = ve.VE.VectorElementFileName
            };
            // The translation values, cast to short, overwrite the PosX and PosY that were just
            // copied from the standard properties.
            dto.StandardRomObjectPropertiesDTO.PosX = (short)ve.TranslateX;
            dto.StandardRomObjectPropertiesDTO.PosY = (short)ve.TranslateY;

            // The first nine ROM cells (indices 0 to 8) are skipped. For a list of 12 cells, cells
            // 9, 10 and 11 are exported; with 9 or fewer cells, none are.
            for (int i = 9; i < ve.VE.ROMCells.Count; i++) {
                MEMCellData memCell = ve.VE.ROMCells[i];
                var memCellDto = new MemCellDTO {
                    CellName = memCell.Name.DefaultPhrase,
                    CellValue = MemCellHelper.MemCellValueToString(memCell)
                };
                dto.MemCells.Add(memCellDto);
            }

            // Without a correlations manager, or without an entry for this element's ObjectId, the
            // DTO has no connections.
            if (correlations != null) {
                int vEid = ve.StandardROMObjectProperties.ObjectId;
                if (correlations.Connections.ContainsKey(vEid) &&
                    correlations.Connections[vEid].InputToOutputConnections != null) {
                    foreach (MemCellsConnection con in correlations.Connections[vEid].InputToOutputConnections) {
                        var conDto = new ConnectionDTO { TargetObjectId = con.TargetId };
                        // The cast expects every connection target to be a VEInVDProperties. The
                        // target cell name is looked up among the target's RAM cells, and the
                        // source cell name among this element's ROM cells.
                        var targetVE = (VEInVDProperties)correlations.IdsToReferences[con.TargetId];
                        conDto.TargetCellName = targetVE.VE.GetRAMCell(con.TargetMemCellId).Name.DefaultPhrase;
                        conDto.SourceCellName = ve.VE.GetROMCell(con.SourceMemCellId).Name.DefaultPhrase;
                        dto.Connections.Add(conDto);
                    }
                }
            }
            return dto;
        }

        public static void ToRealObject(
            VEInVDProperties ve,
            HomerVectorElementDTO veDTO
            ) {
            StandardRomObjectPropertiesMapper.ToRealObject(ve.StandardROMObjectProperties, veDTO.StandardRomObjectPropertiesDTO);
            // Translation is taken from the properties just written, mirroring how ToDTO put the
            // translation into PosX and PosY.
            ve.TranslateX = ve.StandardROMObjectProperties.PosX;
            ve.TranslateY = ve.StandardROMObjectProperties.PosY;
            // The preset is converted by name: the string form of Preset is parsed as a
            // ComposePreset member. Enum.Parse throws if no member matches that text.
            ve.VE.Preset = (ComposePreset)Enum.Parse(typeof(ComposePreset), ve.StandardROMObjectProperties.Preset.ToString());
            foreach (MemCellDTO memCellDto in veDTO.MemCells) {
                // Each cell is found by name through GetROMCell, and its string value is parsed
                // into that cell in place.
                MEMCellData memCell = ve.VE.GetROMCell(memCellDto.CellName);
                MemCellHelper.ParseMemCellValueFromString(memCellDto.CellValue, memCell);
            }
        }
    }
}
