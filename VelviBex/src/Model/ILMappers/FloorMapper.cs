/*
 * Copies a floor's shared ROM properties, name and remote-control visibility into a DTO and back
 * again. The shared properties go through StandardRomObjectPropertiesMapper in both directions, so
 * the floor-specific mapping covers only two fields.
 */
using VelviBex.IL;

namespace VelviBex.Model.ILMappers {
    public static class FloorMapper {
        public static HomerFloorDTO ToDTO(Floor floor) {
            var dto = new HomerFloorDTO {
                StandardRomObjectPropertiesDTO = StandardRomObjectPropertiesMapper.ToDTO(floor.StandardROMObjectProperties),
                Name = floor.Name,
                IsVisibleOnRemoteControl = floor.IsVisibleOnRemoteControl
            };
            return dto;
        }

        public static void ToRealObject(
            Floor floor,
            HomerFloorDTO floorDTO
            ) {
            // ToRealObject writes into the existing floor and its existing properties object
            // rather than creating new ones.
            StandardRomObjectPropertiesMapper.ToRealObject(floor.StandardROMObjectProperties, floorDTO.StandardRomObjectPropertiesDTO);
            floor.Name = floorDTO.Name;
            floor.IsVisibleOnRemoteControl = floorDTO.IsVisibleOnRemoteControl;
        }
    }
}
