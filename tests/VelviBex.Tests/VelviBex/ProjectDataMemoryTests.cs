using System.Linq;
using System.Text;
using System.Xml.Linq;
using SevenZip.Compression.LZMA;
using VelviBex.IL;
using VelviBex.Model;
using VelviBex.Model.HomerFileSystem;
using VelviBex.Utils;
using WELLERO.Helpers;
using WELLERO.Model;
using Xunit;

namespace VelviBex.Tests.VelviBex
{
    /// <summary>
    /// What goes to the controller: index tables, the RAM header, RAM write data, the 512-byte
    /// blocks and the LZMA-packed project XML. HomerProjectBinarySerializer and the
    /// CorrelationsManager tables are not run here: a CorrelationsManager builds the RF id
    /// generator, whose range start is read from Consts, and Consts holds WPF brushes.
    /// </summary>
    public class ProjectDataMemoryTests
    {
        [Fact]
        public void IndexTablesLayWritableElementsOutFrom1024InIdOrder()
        {
            var project = new HomerProjectDTO();
            project.RomElementDTOs.Add(5, new HomerFloorDTO());
            project.RomElementDTOs.Add(2, new HomerFloorDTO());
            project.RomElementDTOs.Add(9, new HomerMobileDisplayDTO());
            project.RomElementDTOs.Add(12, new HomerUserSettingsDisplayDTO());

            int[] rom = HomerProjectUtils.GenerateROMIndexTable(project);
            int[] ram = HomerProjectUtils.GenerateRamIndexTable(project);

            Assert.Equal((1024, 1044, 1064, 0), (rom[2], rom[5], rom[9], rom[12]));
            Assert.Equal(1064 + 24, HomerProjectUtils.CalcRomVectorRealSize(project));
            Assert.Equal((1024, 1032, 0), (ram[2], ram[5], ram[9]));
            RamCellMapping mapping = HomerProjectUtils.CalcRamCellMapping(1035, ram);
            Assert.Equal((5, 3), (mapping.TargetObjectId, mapping.RamCellOffset));
        }

        [Fact]
        public void RamHeaderIsWrittenAndReadBackInItsFixedLayout()
        {
            var header = new HomeDrawingRamHeader { Year = 2024, Month = 5, Day = 6, Hour = 7, Minute = 8, Second = 9, BatteryStatus = 1, BatteryLevel = 80 };
            var memory = new MemoryVectorCellDescriptor[1024];

            Assert.Equal(0x400, header.FillRam(memory, 0));
            byte[] ram = memory.Select(c => c == null ? (byte)0 : c.Value).ToArray();
            Assert.Equal(new byte[] { 1, 80, 0, 0, 0, 0, 24, 5, 6, 7, 8, 9 }, ram.Take(12).ToArray());

            var read = new HomeDrawingRamHeader();
            read.ReadFromRam(ram);
            Assert.Equal((2024, 5, 6, 7, 8, 9, 80), (read.Year, read.Month, read.Day, read.Hour, read.Minute, read.Second, read.BatteryLevel));
        }

        [Fact]
        public void RamWritesGroupContiguousCellsBehindAddressAndLength()
        {
            string word = MemCellHelper.MemCellValueToString(new MEMCellData(MEMCellSize.Word) { Value = new byte[] { 0x34, 0x12 } });
            string one = MemCellHelper.MemCellValueToString(new MEMCellData(MEMCellSize.Byte) { Value = new byte[] { 7 } });
            var blocks = new[]
            {
                new RamWriteBlockData { StartAddress = 0x0400, CellSize = MEMCellSize.Word, Value = word },
                new RamWriteBlockData { StartAddress = 0x0402, CellSize = MEMCellSize.Byte, Value = one },
                new RamWriteBlockData { StartAddress = 0x0500, CellSize = MEMCellSize.Byte, Value = one }
            };

            byte[] bytes = RamOperationsHelper.RamWriteBlocksToRamWriteBytes(blocks);

            Assert.Equal(new byte[] { 0x00, 0x04, 3, 0, 0x34, 0x12, 7, 0x00, 0x05, 1, 0, 7 }, bytes);
        }

        [Fact]
        public void ProjectFileIsCutInto512ByteBlocks()
        {
            var partitioner = new StandardArrayPartitioner();
            byte[] data = Enumerable.Range(0, 1300).Select(i => (byte)i).ToArray();

            PartitionedArray parts = partitioner.DoPartitioning(data);

            Assert.Equal(new[] { 512, 512, 276 }, parts.Partitions.Select(p => p.Length).ToArray());
            Assert.Equal(data, parts.Partitions.SelectMany(p => p).ToArray());
            Assert.Equal(0, partitioner.DoPartitioning(new byte[0]).PartitionsCount);
            Assert.Equal(2, partitioner.CalcPartitionCount(1024));
        }

        [Fact]
        public void ProjectXmlSurvivesTheLzmaRoundTrip()
        {
            XDocument doc = new HomerProjectXmlSerializer().SerializeHomerProject(ProjectDataXmlTests.SampleProject("Lzma"));
            byte[] xml = Encoding.UTF8.GetBytes(doc.ToString());

            byte[] packed = SevenZipHelper.Compress(xml);

            Assert.True(packed.Length < xml.Length);
            Assert.Equal(xml, SevenZipHelper.Decompress(packed));
        }
    }
}
