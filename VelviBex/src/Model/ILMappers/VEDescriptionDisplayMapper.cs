/*
 * Maps a vector-element description display between its model object and
 * HomerVEDescriptionDisplayDTO. The mapped fields are the standard ROM object properties, the
 * description text and the user-visibility flag. ToDTO creates a new DTO. ToRealObject writes into
 * the existing model object and creates nothing.
 */
using VelviBex.IL;
using WELLERO.Model;

namespace VelviBex.Model.ILMappers
{
    public static class VEDescriptionDisplayMapper
    {
        public static HomerVEDescriptionDisplayDTO ToDTO(VEDescriptionDisplayVEProperties vedesc)
        {
            var veDTO = new HomerVEDescriptionDisplayDTO()
            {
                StandardRomObjectPropertiesDTO = StandardRomObjectPropertiesMapper.ToDTO(vedesc.StandardROMObjectProperties),
                DescriptionText = vedesc.DescriptionText,
                VisibleForUser = vedesc.VisibleForUser
            };

            return veDTO;
        }

        public static void ToRealObject(VEDescriptionDisplayVEProperties veDesc, HomerVEDescriptionDisplayDTO veDescDTO)
        {
            StandardRomObjectPropertiesMapper.ToRealObject(veDesc.StandardROMObjectProperties, veDescDTO.StandardRomObjectPropertiesDTO);
            veDesc.DescriptionText = veDescDTO.DescriptionText;
            veDesc.VisibleForUser = veDescDTO.VisibleForUser;
        }
    }
}
