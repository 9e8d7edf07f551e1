/*
 * Maps a user-settings display element that has no fields beyond the shared ROM properties, so
 * both directions just delegate to StandardRomObjectPropertiesMapper.
 */
using VelviBex.IL;
using WELLERO.Model;

namespace VelviBex.Model.ILMappers {
    public static class UserSettingsDisplayMapper {
        public static HomerUserSettingsDisplayDTO ToDTO(UserSettingsDisplayVEProperties usd) {
            var dto = new HomerUserSettingsDisplayDTO {
                StandardRomObjectPropertiesDTO = StandardRomObjectPropertiesMapper.ToDTO(usd.StandardROMObjectProperties)
            };
            return dto;
        }

        public static void ToRealObject(
            UserSettingsDisplayVEProperties usd,
            HomerUserSettingsDisplayDTO usdDTO
            ) {
            // Reading back changes only the shared properties. Anything else on the element is
            // left as it is.
            StandardRomObjectPropertiesMapper.ToRealObject(usd.StandardROMObjectProperties, usdDTO.StandardRomObjectPropertiesDTO);
        }
    }
}
