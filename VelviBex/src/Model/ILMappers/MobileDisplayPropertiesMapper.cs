/*
 * Converts mobile display properties to and from HomerMobileDisplayDTO. ToDTO copies the standard
 * ROM object properties, the description and the grid size. It stores only non-empty cell
 * descriptions, keyed by cell index, and stores attached elements as their ROM object ids.
 * ToRealObject writes back into an existing object.
 */
using System.Collections.Generic;
using VelviBex.IL;
using WELLERO.Model;

namespace VelviBex.Model.ILMappers
{
    public static class MobileDisplayPropertiesMapper
    {
        public static HomerMobileDisplayDTO ToDTO(MobileDisplayProperties mobileDisplayProperties)
        {
            var mobileDisplayDTO = new HomerMobileDisplayDTO()
            {
                StandardRomObjectPropertiesDTO = StandardRomObjectPropertiesMapper.ToDTO(mobileDisplayProperties.StandardROMObjectProperties),
                DescriptionText = mobileDisplayProperties.Description,
                RowCount = mobileDisplayProperties.RowCount,
                ColumnCount = mobileDisplayProperties.ColumnCount
            };

            mobileDisplayDTO.CellDescriptions = new Dictionary<int, string>();
            // Indexes run from 0 to CellCount - 1. Cells with a null or empty description are left
            // out, so the dictionary is sparse.
            for (int i = 0; i < mobileDisplayProperties.CellCount; i++)
            {
                string originaldescription = mobileDisplayProperties.GetCellDescription(i);
                if (!string.IsNullOrEmpty(originaldescription))
                {
                    mobileDisplayDTO.CellDescriptions.Add(i, originaldescription);
                }
            }

            mobileDisplayDTO.AttachedVeObjectIds = new Dictionary<int, int>();
            foreach (var entry in mobileDisplayProperties.AttachedVeProperties)
            {
                // The indexer, not Add, is used here, so a repeated key overwrites the earlier
                // entry instead of throwing.
                mobileDisplayDTO.AttachedVeObjectIds[entry.Key] = entry.Value.StandardROMObjectProperties.ObjectId;
            }

            return mobileDisplayDTO;
        }

        public static void ToRealObject(MobileDisplayProperties mobileDisplayProperties, HomerMobileDisplayDTO mobileDisplayDto)
        {
            StandardRomObjectPropertiesMapper.ToRealObject(mobileDisplayProperties.StandardROMObjectProperties, mobileDisplayDto.StandardRomObjectPropertiesDTO);
            mobileDisplayProperties.Description = mobileDisplayDto.DescriptionText;
            mobileDisplayProperties.RowCount = mobileDisplayDto.RowCount;
            mobileDisplayProperties.ColumnCount = mobileDisplayDto.ColumnCount;
            
            // Only cells present in the DTO are updated. A cell missing from the dictionary keeps
            // its current description. AttachedVeObjectIds is not read here. A null
            // CellDescriptions throws NullReferenceException.
            foreach (var index in mobileDisplayDto.CellDescriptions.Keys)
            {
                mobileDisplayProperties.UpdateCellDescription(index, mobileDisplayDto.CellDescriptions[index]);
            }
        }
    }
}
