/*
 * Turns changed RAM cells of a vector element into write blocks, then packs those blocks into a
 * byte stream made of address-prefixed, length-prefixed groups. It also copies changed values into
 * the element's own cells and pushes the element's whole RAM image to a RamQueryManager at its
 * address from the RAM index table. Cells are always matched to the element's RAMCells by Id, and
 * Single throws when a match is missing or duplicated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELLERO.Model;
using WELLERO.Helpers;

namespace VelviBex.Utils
{
    public static class RamOperationsHelper
    {
        public static RamWriteBlockData[] CreateRamWriteBlocksForVE(IEnumerable<MEMCellData> cells,
            VEInVDProperties ve, VelviBex.Model.CorrelationsManager correlations, int[] ramIndexTable)
        {
            // The input is enumerated twice, once for Count and once in the loop, and the blocks
            // come out in input order.
            RamWriteBlockData[] result = new RamWriteBlockData[cells.Count()];
            int resultIndex = 0;
            foreach (MEMCellData changedCell in cells)
            {
                MEMCellData memCell = ve.VE.RAMCells.Where(
                    delegate (MEMCellData cell)
                    {
                        return cell.Id.Equals(changedCell.Id);
                    }
                ).Single();

                RamWriteBlockData writeBlock = new RamWriteBlockData();
                result[resultIndex++] = writeBlock;
                
                // The address is absolute in the RAM vector, worked out from the element's slot in
                // ramIndexTable.
                writeBlock.StartAddress = correlations.CalcRamVectorIndex(ve, memCell, ramIndexTable);
                writeBlock.Value = MemCellHelper.MemCellValueToString(memCell);
                writeBlock.CellSize = memCell.CellSize;
            }
            return result;
        }

        public static void UpdateVERamCellValues(IEnumerable<MEMCellData> cells, VEInVDProperties ve)
        {
            foreach (MEMCellData changedCell in cells)
            {
                MEMCellData memCell = ve.VE.RAMCells.Where(
                    delegate (MEMCellData cell)
                    {
                        return cell.Id.Equals(changedCell.Id);
                    }
                ).Single();

                // When lengths differ, the stored array keeps its own length. For example, 4
                // stored bytes and 2 incoming leave the first 2 copied and the last 2 zeroed, with
                // any extra incoming bytes dropped.
                if (memCell.Value.Length != changedCell.Value.Length)
                {
                    Array.Clear(memCell.Value, 0, memCell.Value.Length);
                    int sizeToCopy = System.Math.Min(memCell.Value.Length, changedCell.Value.Length);
                    Array.Copy(changedCell.Value, memCell.Value, sizeToCopy);
                }
                else
                {
                    // With equal lengths the array reference is shared with changedCell rather
                    // than copied, so later changes through either object show in both.
                    memCell.Value = changedCell.Value;
                }
            }
        }

        public static byte[] RamWriteBlocksToRamWriteBytes(RamWriteBlockData[] ramBlocks)
        {
            // The buffer is twice the 65536 checked below, so one block can still be appended
            // after the last passing check.
            byte[] bytes = new byte[65536 * 2];
            int resultTopIndex = 0;
            int prevStartAddress = -1;
            int prevCellSize = -1;
            int currentDataSize = 0;
            int groupSizeIndex = 0;
            for (int i = 0; i < ramBlocks.Length;i++ )
            {
                if (!(resultTopIndex < 65536))
                    throw new Exception(RamOperationsHelper_Res.Exception_QuantityOfGeneratedIIsOverLimit);
                // A new group opens when a block does not directly follow the previous one, or
                // when the current group already holds 2000 or more bytes. On the first block,
                // prev -1 plus -1 never matches a real address.
                if ((ramBlocks[i].StartAddress != prevStartAddress + prevCellSize) || (currentDataSize >= 2000))
                {
                    // This closes the previous group by writing its byte count, low byte first,
                    // into the reserved slot. On the first group it writes to bytes 0 and 1, which
                    // the address below overwrites.
                    bytes[groupSizeIndex++] = (byte)(currentDataSize & 0xff);
                    bytes[groupSizeIndex++] = (byte)((currentDataSize >> 8) & 0xff);
                    // Each group header is the start address, low byte first, followed by 2
                    // reserved length bytes. Example: blocks at 100 (2 bytes), 102 (1 byte) and
                    // 200 give [100][len 3][3 bytes] and then [200][len …].
                    bytes[resultTopIndex++] = (byte)(ramBlocks[i].StartAddress & 0xff);
                    bytes[resultTopIndex++] = (byte)((ramBlocks[i].StartAddress >> 8) & 0xff);
                    groupSizeIndex = resultTopIndex;
                    resultTopIndex = resultTopIndex + 2;

                    currentDataSize = 0;
                }
                prevStartAddress = ramBlocks[i].StartAddress;
                prevCellSize = MemCellHelper.CalcMemCellSizeInBytes(ramBlocks[i].CellSize);

                //now fill the array
                byte[] valueBytes = MemCellHelper.MemCellStringRepresentationAsByteArray(ramBlocks[i].Value, ramBlocks[i].CellSize);
                for (int j = 0; j < valueBytes.Length; j++)
                {
                    bytes[resultTopIndex++] = valueBytes[j];
                }
                int size = MemCellHelper.CalcMemCellSizeInBytes(ramBlocks[i].CellSize);
                currentDataSize = currentDataSize + size;
            }
            //there some data remaining
            bytes[groupSizeIndex++] = (byte)(currentDataSize & 0xff);
            bytes[groupSizeIndex++] = (byte)((currentDataSize >> 8) & 0xff);
            //truncate bytes
            byte[] result = new byte[resultTopIndex];
            for (int k = 0; k < resultTopIndex; k++)
                result[k] = bytes[k];
            return result;
        }
        public static void UpdateCurrentlyHoldRamVectorWithVECells(VEInVDProperties ve, 
            Model.CorrelationsManager correlations, int[] ramIndexTable, 
            Model.RamQuery.RamQueryManager ramQueryManager)
        {
            // There is one descriptor per RAM byte; after FillRam, any slot left null is sent as
            // byte 0.
            MemoryVectorCellDescriptor[] changedCells = new MemoryVectorCellDescriptor[ve.DesiredRAMSize];
            // The push address is where the element's RAM cell 0 sits in the RAM vector, so the
            // bytes replace its whole span in the held image.
            int originVEStartRamIndex = correlations.CalcRamVectorIndex(ve, ve.VE.GetRAMCell(0), ramIndexTable);
            
            //get cells ram
            ve.FillRam(changedCells, 0);

            byte[] changedBytes = new byte[changedCells.Length];
            for (int idx = 0; idx < changedBytes.Length; idx ++)
            {
                if (changedCells[idx] != null)
                {
                    changedBytes[idx] = changedCells[idx].Value;
                }
            }
            ramQueryManager.UpdateCurrentRamVector(originVEStartRamIndex, changedBytes);
        }
        public static byte QuickMaskValue(byte ramMask)
        {
            // Clears bit 7 and keeps the low 7 bits, for example 0xC5 becomes 0x45.
            return (byte)(ramMask & 0x7F);
        }
    }
}
