/*
 * Builds small Homer projects and checks the memory layout sent to the controller. The ROM and RAM
 * index tables give element addresses from 1024, and the RAM header fills the memory below that.
 */
using System.Linq;
using VelviBex.IL;
using VelviBex.Model;
using WELLERO.Model;
using Xunit;

namespace VelviBex.Tests.VelviBex
{
    /// <summary>
    /// What goes to the controller: index tables and the RAM header. HomerProjectBinarySerializer and the
    /// CorrelationsManager tables are not run here: a CorrelationsManager builds the RF id
    /// generator, whose range start is read from Consts, and Consts holds WPF brushes.
    /// </summary>
    public class ProjectDataMemoryTests
    {
        [Fact]
        public void IndexTablesLayWritableElementsOutFrom1024InIdOrder()
        {
            var project = new HomerProjectDTO();
            // Ids are added out of order (5 before 2), so the table addresses show that layout
            // follows id order.
            project.RomElementDTOs.Add(5, new HomerFloorDTO());
            project.RomElementDTOs.Add(2, new HomerFloorDTO());
            project.RomElementDTOs.Add(9, new HomerMobileDisplayDTO());
            project.RomElementDTOs.Add(12, new HomerUserSettingsDisplayDTO());

            int[] rom = HomerProjectUtils.GenerateROMIndexTable(project);
            int[] ram = HomerProjectUtils.GenerateRamIndexTable(project);

            // Floors take 20 ROM bytes each, so ids 2, 5 and 9 land at 1024, 1044 and 1064. Id 12
            // gets 0, meaning it has no ROM entry.
            Assert.Equal((1024, 1044, 1064, 0), (rom[2], rom[5], rom[9], rom[12]));
            // The mobile display at 1064 takes 24 bytes and ends the vector.
            Assert.Equal(1064 + 24, HomerProjectUtils.CalcRomVectorRealSize(project));
            Assert.Equal((1024, 1032, 0), (ram[2], ram[5], ram[9]));
            // Address 1035 lies in element 5's RAM, which starts at 1032, so its offset is 3.
            RamCellMapping mapping = HomerProjectUtils.CalcRamCellMapping(1035, ram);
            Assert.Equal((5, 3), (mapping.TargetObjectId, mapping.RamCellOffset));
        }

        [Fact]
        public void RamHeaderIsWrittenAndReadBackInItsFixedLayout()
        {
            var header = new HomeDrawingRamHeader { Year = 2024, Month = 5, Day = 6, Hour = 7, Minute = 8, Second = 9, BatteryStatus = 1, BatteryLevel = 80 };
            var memory = new MemoryVectorCellDescriptor[1024];

            // FillRam returns 0x400, the same address where the index tables place the first
            // element.
            Assert.Equal(0x400, header.FillRam(memory, 0));
            byte[] ram = memory.Select(c => c == null ? (byte)0 : c.Value).ToArray();
            // Battery status and level come first, then four zero bytes, then the year as 24
            // followed by month, day, hour, minute and second.
            Assert.Equal(new byte[] { 1, 80, 0, 0, 0, 0, 24, 5, 6, 7, 8, 9 }, ram.Take(12).ToArray());

            var read = new HomeDrawingRamHeader();
            read.ReadFromRam(ram);
            Assert.Equal((2024, 5, 6, 7, 8, 9, 80), (read.Year, read.Month, read.Day, read.Hour, read.Minute, read.Second, read.BatteryLevel));
        }
    }
}
