/*
 * Computes how many bytes each project element takes in a ROM vector, and lays elements out in
 * 2048-slot index tables for ROM and RAM. Each table walks element ids in ascending order from
 * 1024 and gives each writable element a start address next to the previous one, so 0 means "no
 * storage". GetElementRealByteCount picks the per-type ROM size, and the RAM table uses fixed
 * per-type sizes or the vector element's RAMSize. CalcRamCellMapping and CalcRomVectorRealSize
 * read these tables back, turning an absolute RAM address into an element id plus offset, or
 * giving the end of the ROM vector.
 */
using System;
using WELLERO.Model;
using WELLERO.Helpers;
using VelviBex.Utils;

namespace VelviBex.IL
{
    public static class HomerProjectUtils
    {
        public static int GetStandardRomObjectPropertiesByteCount(int nodeIdLength)
        {
            // A fixed 16-byte block plus the node id bytes; every caller here passes 2, which
            // gives 18.
            return 16 + nodeIdLength;
        }
        public static int GetFloorRealByteCount(HomerFloorDTO floorDTO)
        {
            // The result is rounded up to a multiple of 4 (18 becomes 20), so elements laid out
            // one after another by GenerateROMIndexTable stay 4-byte aligned.
            int size = GetFloorByteCount(floorDTO);
            if ((size % 2) != 0)
            {
                size = size + 1;
            }
            if ((size % 4) != 0)
            {
                size = size + (4 - (size % 4));
            }
            return size;
        }
        public static int GetFloorByteCount(HomerFloorDTO floorDTO)
        {
            return GetStandardRomObjectPropertiesByteCount(2);
        }
        public static int GetRoomRealByteCount(HomerRoomDTO roomDTO)
        {
            int size = GetRoomByteCount(roomDTO);
            if ((size % 2) != 0)
            {
                size = size + 1;
            }
            if ((size % 4) != 0)
            {
                size = size + (4 - (size % 4));
            }
            return size;
        }
        public static int GetRoomByteCount(HomerRoomDTO roomDTO)
        {
            return GetStandardRomObjectPropertiesByteCount(2);
        }
        public static int GetMobileGridRealByteCount(HomerMobileDisplayDTO homerMobileDisplayDTO)
        {
            // Starts from the 18-byte standard block, then adds one memory cell per grid field.
            // Sizes come from MemCellHelper, so the total depends on its Word, Byte and Array8
            // sizes.
            int size = GetStandardRomObjectPropertiesByteCount(2);
            size = size + MemCellHelper.CalcMemCellSizeInBytes(MEMCellSize.Word);  //st status page 
            size = size + MemCellHelper.CalcMemCellSizeInBytes(MEMCellSize.Word);  //num of items in list 
            size = size + MemCellHelper.CalcMemCellSizeInBytes(MEMCellSize.Byte);   //display start index
            size = size + MemCellHelper.CalcMemCellSizeInBytes(MEMCellSize.Byte);   //disable for user
            if (homerMobileDisplayDTO.DescriptionText != null)
                size = size + MemCellHelper.CalcMemCellSizeInBytes(MEMCellSize.Array8);   //description text;
            // Unlike the other Real counts, there is no separate even-rounding step here; padding
            // to a multiple of 4 alone sets the final size.
            if ((size % 4) != 0)
            {
                size = size + (4 - (size % 4));
            }
            return size;
        }
        public static int GetMemCellInVEPropertiesRealByteCount(HomerMemCellInVEPropertiesDTO mcinveDTO)
        {
            int size = GetMemCellInVEPropertiesByteCount(mcinveDTO);
            if ((size % 2) != 0)
            {
                size = size + 1;
            }
            if ((size % 4) != 0)
            {
                size = size + (4 - (size % 4));
            }
            return size;
        }
        public static int GetMemCellInVEPropertiesByteCount(HomerMemCellInVEPropertiesDTO mcinveDTO)
        {
            return GetStandardRomObjectPropertiesByteCount(2);
        }

        public static int GetUserSettingsDisplayRealByteCount(HomerUserSettingsDisplayDTO usdDTO)
        {
            int size = GetUserSettingsDisplayByteCount(usdDTO);
            if ((size % 2) != 0)
            {
                size = size + 1;
            }
            if ((size % 4) != 0)
            {
                size = size + (4 - (size % 4));
            }
            return size;
        }
        public static int GetUserSettingsDisplayByteCount(HomerUserSettingsDisplayDTO usdDTO)
        {
            return GetStandardRomObjectPropertiesByteCount(2);
        }

        public static int GetVEDescriptionDisplayRealByteCount(HomerVEDescriptionDisplayDTO veDescDto)
        {
            int size = GetVEDescriptionDisplayByteCount(veDescDto);
            if ((size % 2) != 0)
            {
                size = size + 1;
            }
            if ((size % 4) != 0)
            {
                size = size + (4 - (size % 4));
            }
            return size;
        }
        public static int GetVEDescriptionDisplayByteCount(HomerVEDescriptionDisplayDTO veDescDto)
        {
            return GetStandardRomObjectPropertiesByteCount(2);
        }

        /// <summary>
        /// Only ROM cells are counted, in list order. An element with no ROM cells gives 0, and
        /// GenerateROMIndexTable then treats it as having no storage.
        /// </summary>
        public static int GetVectorElementByteCount(VEProperties ve)
        {
            int size = 0;
            foreach (MEMCellData md in ve.ROMCells)
            {
                size = size + MemCellHelper.CalcMemCellSizeInBytes(md.CellSize);
            }
            //make 4 bytes padding
            if ((size % 4) != 0)
            {
                size = size + (4 - (size % 4));
            }
            return size;
        }
        public static int GetElementRealByteCount(HomerRomElementDTOBase elementDTO)
        {
            // Type tests run in this order and the first match wins, so a DTO deriving from more
            // than one listed type is sized by the earliest branch.
            if (elementDTO is HomerRoomDTO)
            {
                return GetRoomRealByteCount((HomerRoomDTO)elementDTO);
            }
            else if (elementDTO is HomerFloorDTO)
            {
                //it's floor
                return GetFloorRealByteCount((HomerFloorDTO)elementDTO);
            }
            else if (elementDTO is HomerMemCellInVEPropertiesDTO)
            {
                return GetMemCellInVEPropertiesRealByteCount((HomerMemCellInVEPropertiesDTO)elementDTO);
            }
            else if (elementDTO is HomerUserSettingsDisplayDTO)
            {
                return GetUserSettingsDisplayRealByteCount((HomerUserSettingsDisplayDTO)elementDTO);
            }
            else if (elementDTO is HomerVEDescriptionDisplayDTO)
            {
                return GetVEDescriptionDisplayRealByteCount((HomerVEDescriptionDisplayDTO)elementDTO);
            }
            else if (elementDTO is HomerMobileDisplayDTO)
            {
                return GetMobileGridRealByteCount((HomerMobileDisplayDTO)elementDTO);
            }
            else if (elementDTO is HomerVectorElementDTO)
            {
                HomerVectorElementDTO veDTO = (HomerVectorElementDTO)elementDTO;
                // A vector element's layout is not on the DTO; it is looked up by its class and
                // protocol pair.
                VEProperties veData = Model.VectorElementsManager.GetDirectVEPropertiesReferenceForTypeNumber(new Model.VectorElementsManager.Key(veDTO.StandardRomObjectPropertiesDTO.Class, veDTO.StandardRomObjectPropertiesDTO.Protocol));
                return GetVectorElementByteCount(veData);
            }
            else throw (new Exception("GetElementRealByteCount:Should not be here."));
        }
        public static int[] GenerateRamIndexTable(HomerProjectDTO projectDTO)
        {
            // Slot i holds the RAM start address of element id i, or 0 when that element has no
            // RAM.
            int[] q_Result = new int[2048];

            //create standard header
            int ramIndexBegin = 1024;
            for (int i = 0; i < 2048; i++)
            {
                if (projectDTO.RomElementDTOs.ContainsKey(i))
                {
                    int romIndex = 0;
                    HomerRomElementDTOBase romObjectDTO = projectDTO.RomElementDTOs[i];
                    
                    // Elements that fail this check keep romIndex 0 and get no RAM, whatever their
                    // type.
                    if (Model.CorrelationsManager.IsWritableToRomObject(romObjectDTO))
                    {
                        // Floors and rooms take 8 RAM bytes each. Memory-cell, user-settings and
                        // description displays take 0, so they get no address.
                        if (romObjectDTO is HomerFloorDTO)
                            romIndex = 8;
                        if (romObjectDTO is HomerRoomDTO)
                            romIndex = 8;
                        if (romObjectDTO is HomerMemCellInVEPropertiesDTO)
                            romIndex = 0;
                        if (romObjectDTO is HomerUserSettingsDisplayDTO)
                            romIndex = 0;
                        if (romObjectDTO is HomerVEDescriptionDisplayDTO)
                            romIndex = 0;
                        if (romObjectDTO is HomerVectorElementDTO)
                        {
                            VEProperties veData = Model.VectorElementsManager.GetDirectVEPropertiesReferenceForTypeNumber(new Model.VectorElementsManager.Key(romObjectDTO.StandardRomObjectPropertiesDTO.Class, romObjectDTO.StandardRomObjectPropertiesDTO.Protocol));
                            romIndex = (int)veData.RAMSize;
                        }
                    }
                    // Worked example: a floor at id 3 and a room at id 5 get 1024 and 1032, and
                    // the next element starts at 1040. Mobile displays match no branch and also
                    // stay at 0.
                    if (romIndex != 0)
                    {
                        q_Result[i] = ramIndexBegin;
                        ramIndexBegin = ramIndexBegin + romIndex;
                    }
                    else
                    {
                        q_Result[i] = 0;
                    }

                }
                else
                    q_Result[i] = 0;
            }
            return q_Result;
        }
        public static RamCellMapping CalcRamCellMapping(int ramIndex, int[] ramIndexTable)
        {
            int idx;

            int prevIdx = 0;
            // The scan relies on nonzero entries rising with the index. It stops at an exact start
            // match or at the first start above ramIndex; otherwise it remembers the last nonzero
            // slot seen.
            for (idx = 0; idx < ramIndexTable.Length; idx ++)
            {
                int val = ramIndexTable[idx];
                if (val == ramIndex)
                {
                    prevIdx = idx;
                    break;
                }
                // Zero entries never exceed a non-negative ramIndex, so empty slots are skipped
                // rather than ending the scan.
                if (val > ramIndex) break;
                if (val != 0) prevIdx = idx;
            }
            int resultVEId = prevIdx;
            // Example: with starts 1024 at id 3 and 1032 at id 5, address 1035 maps to id 5,
            // offset 3. If no slot qualifies, the id is 0 and the offset is taken from
            // ramIndexTable[0].
            int romIndexInVE = ramIndex - ramIndexTable[prevIdx];

            return new RamCellMapping()
            {
                TargetObjectId = resultVEId,
                RamCellOffset = romIndexInVE
            };
        }
        public static int[] GenerateROMIndexTable(HomerProjectDTO projectDTO)
        {
            int[] q_Result = new int[2048];

            //create standard header
            int romVectorIndexBegin = 1024;
            for (int i = 0; i < 2048;i++)
            {
                if (projectDTO.RomElementDTOs.ContainsKey(i))
                {
                    int romIndex = 0;
                    HomerRomElementDTOBase romObjectDTO = projectDTO.RomElementDTOs[i];

                    if (Model.CorrelationsManager.IsWritableToRomObject(romObjectDTO))
                    {
                        // Only writable elements take ROM space; the others keep 0 and are skipped
                        // when addresses are handed out.
                        romIndex = GetElementRealByteCount(romObjectDTO);
                    }
                    if (romIndex != 0)
                    {
                        q_Result[i] = romVectorIndexBegin;
                        romVectorIndexBegin = romVectorIndexBegin + romIndex;
                    }
                    else
                        q_Result[i] = 0;
                }else
                    q_Result[i] = 0;
            }
            return q_Result;
        }

        public static int CalcRomVectorRealSize(HomerProjectDTO projectDTO)
        {
            int[] romIndexTable = GenerateROMIndexTable(projectDTO);
            int lastElementIndex = 0;
            // Scanning from the top finds the highest id that has a ROM address, which is the last
            // element in the layout because addresses are given in id order.
            for (int i = romIndexTable.Length - 1;i >= 0;i--)
            {
                if (romIndexTable[i] != 0)
                {
                    lastElementIndex = i;
                    break;
                }
            }
            // End address = last start + its padded size, so the result includes the 1024-byte
            // header offset. Example: a last start of 1044 plus a 20-byte floor gives 1064.
            return romIndexTable[lastElementIndex] + GetElementRealByteCount(projectDTO.RomElementDTOs[lastElementIndex]);
        }
    }

    /// <summary>
    /// The output of CalcRamCellMapping. TargetObjectId is the element id, meaning the slot index
    /// in the RAM index table, and RamCellOffset is the byte distance from that element's RAM
    /// start.
    /// </summary>
    public class RamCellMapping
    {
        public int TargetObjectId { get; set; }
        public int RamCellOffset { get; set; }
    }
}
