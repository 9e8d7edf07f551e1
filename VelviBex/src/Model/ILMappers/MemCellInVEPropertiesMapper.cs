/*
 * Maps the properties of a memory cell shown in a vector element to and from a DTO. Alongside the
 * shared ROM properties, it carries the cell name, cell type, font size and the text shown before
 * and after the value.
 */
using VelviBex.IL;
using WELLERO.Model;

namespace VelviBex.Model.ILMappers {
    public static class MemCellInVEPropertiesMapper {
        public static HomerMemCellInVEPropertiesDTO ToDTO(MemCellInVEProperties mcinve) {
            var dto = new HomerMemCellInVEPropertiesDTO {
                StandardRomObjectPropertiesDTO = StandardRomObjectPropertiesMapper.ToDTO(mcinve.StandardROMObjectProperties),
                MemCellName = mcinve.MemCell.Name.DefaultPhrase,
                MemCellType = mcinve.MemCellType,
                TextFontSize = mcinve.TextFontSize,
                TextBeforeValue = mcinve.TextBeforeValue,
                TextAfterValue = mcinve.TextAfterValue
            };
            return dto;
        }

        public static void ToRealObject(
            MemCellInVEProperties usd,
            HomerMemCellInVEPropertiesDTO usdDTO
            ) {
            StandardRomObjectPropertiesMapper.ToRealObject(usd.StandardROMObjectProperties, usdDTO.StandardRomObjectPropertiesDTO);
            usd.MemCellType = usdDTO.MemCellType;
            usd.TextFontSize = usdDTO.TextFontSize;
            usd.TextAfterValue = usdDTO.TextAfterValue;
            usd.TextBeforeValue = usdDTO.TextBeforeValue;
            // The reverse direction sets MemCellName on the properties object itself instead of
            // going through the MemCell object that ToDTO reads.
            usd.MemCellName = usdDTO.MemCellName;
        }
    }
}
