using System;
using VelviBex.IL;
using VelviBex.Model;
using VelviBex.Utils;
using VelviBex.ViewModel;
using WELLERO.Model;
using Xunit;

namespace VelviBex.Tests.VelviBex
{
    /// <summary>
    /// Remote control parts that load no WPF assembly: the local time shown from the RAM header,
    /// the user-settings cache and the RAM write bytes a restored user setting is sent as.
    /// RemoteControlViewModel, the validation rules (ValidationRule), the click tool, the dialogs
    /// and ConToPcb (Dispatcher) are WPF and are not run here.
    /// </summary>
    public class RemoteControlTests
    {
        [Fact]
        public void LocalTimeFollowsTheClockInTheRamHeader()
        {
            var header = new HomeDrawingRamHeader();
            var localTime = new LocalTimeViewModel(header);
            Assert.Equal(new DateTime(2000, 1, 1), localTime.LocalTime);

            header.ReadFromRam(new byte[] { 1, 80, 0, 0, 0, 0, 26, 12, 14, 4, 5, 59 });

            Assert.Equal(new DateTime(2026, 12, 14, 4, 5, 0), localTime.LocalTime);
        }

        [Fact]
        public void RestoredCellsAreSentAsAddressLengthGroupsOfAdjacentCells()
        {
            // Two adjacent cells of one element and a cell elsewhere, as CreateRamWriteBlocksForVE
            // gives them for a restored user setting.
            var blocks = new[]
            {
                new RamWriteBlockData { StartAddress = 1030, CellSize = MEMCellSize.Byte, Value = "7" },
                new RamWriteBlockData { StartAddress = 1031, CellSize = MEMCellSize.Word, Value = "16,39" },
                new RamWriteBlockData { StartAddress = 1100, CellSize = MEMCellSize.Byte, Value = "1" },
            };

            byte[] bytes = RamOperationsHelper.RamWriteBlocksToRamWriteBytes(blocks);

            Assert.Equal(new byte[] { 0x06, 0x04, 3, 0, 7, 16, 39, 0x4C, 0x04, 1, 0, 1 }, bytes);
        }

        [Fact]
        public void AGroupIsClosedOnceItHolds2000Bytes()
        {
            var blocks = new RamWriteBlockData[3];
            for (int i = 0; i < 3; i++)
                blocks[i] = new RamWriteBlockData { StartAddress = 1024 + i * 1026, CellSize = MEMCellSize.Array1024, Value = "1" };

            byte[] bytes = RamOperationsHelper.RamWriteBlocksToRamWriteBytes(blocks);

            // An Array1024 cell is 1026 bytes: two adjacent cells (2052 bytes) from 1024, then a
            // new group for the third at 3076.
            Assert.Equal(4 + 2052 + 4 + 1026, bytes.Length);
            Assert.Equal(new byte[] { 0x00, 0x04, 0x04, 0x08 }, bytes[..4]);
            Assert.Equal(new byte[] { 0x04, 0x0C, 0x02, 0x04 }, bytes[2056..2060]);
        }
    }
}
