/*
 * Plain property bag pairing a start address and cell size with a string value.
 */
using System;
using WELLERO.Model;

namespace VelviBex.Utils
{
    public class RamWriteBlockData
    {
        public int StartAddress { get; set; }
        public MEMCellSize CellSize{ get; set; }
        public String Value { get; set; }
    }
}
