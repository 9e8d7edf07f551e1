namespace VelviBex.Tests.Device
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using global::PCBConnection;
    using global::VelviBex.Model;
    using global::VelviBex.Model.HomerFileSystem;
    using global::VelviBex.Model.RamQuery;
    using Xunit;

    /// <summary>
    /// The device side of VelviBex over the project's Emulator connection (a recorded controller).
    /// ConToPcb raises every reply through the WPF dispatcher, so its receive path cannot run
    /// without WPF: the RAM readers are driven here over the emulated link as ConToPcb drives them
    /// (SendReadRam's request out, every received command into ProcessCommand).
    /// </summary>
    public class DeviceTests : IDisposable
    {
        private readonly IByteSenderReceiver link = ConnectionFactory.CreateConnection(ConnectionTypes.Emulator, new PCBConnectionConfig());
        private readonly IDefaultPCBCommandsFormatter controller;

        public DeviceTests()
        {
            controller = DefaultPCBCommandsFormatterFactory.CreateDefaultPCBCommandsFormatter(DefaultPCBCommandsFormatters.DefaultFormatter, link);
            link.Open();
        }

        public void Dispose() => link.Close();

        /// <summary>ConToPcb.SendReadRam's request: address and count little-endian, then the mask flag.</summary>
        private static byte[] ReadRequest(int count, bool masked) => new byte[] { 0, 0, (byte)count, (byte)(count >> 8), (byte)(masked ? 1 : 0) };

        private void ReadRam(int address, int count, bool masked) =>
            controller.Send(ConToPcb.MAIN, ConToPcb.MAIN_CMD_READ_RAM, ReadRequest(count, masked), 5);

        /// <summary>A RAM packet: address (2 bytes little-endian), one header byte, the RAM bytes.</summary>
        private static byte[] Packet(int address, params byte[] ram) => new byte[] { (byte)address, (byte)(address >> 8), 0 }.Concat(ram).ToArray();

        /// <summary>The controller answers the read request of count bytes with the packets.</summary>
        private void Record(int count, bool masked, params byte[][] packets) =>
            controller.RecordEmulation(
                new EmulatorExpectedSendData { Destination = ConToPcb.MAIN, Command = ConToPcb.MAIN_CMD_READ_RAM, Data = ReadRequest(count, masked), DataCount = 5 },
                packets.Select(p => new EmulatorExpectedReturnData { ReturnSource = ConToPcb.MAIN, ReturnCommand = ConToPcb.MAIN_CMD_READ_RAM, ReturnData = p, ReturnDataCount = p.Length }).ToList());

        private byte[] Run(IRamQuery query)
        {
            var received = new BlockingCollection<byte[]>();
            query.RamReceived += ram => received.Add((byte[])ram.Clone());
            controller.CommandReceived += (sender, command, data, count) => query.ProcessCommand(command, data, count);
            query.Start();
            Assert.True(received.TryTake(out var result, 5000));
            query.Stop();
            return result;
        }

        [Fact]
        public void FullRamQueryCollectsThePacketsFromAddressZeroToTheEndOfRam()
        {
            // A packet left over from an earlier read (not at address 0) comes first and is ignored.
            Record(8, false, Packet(6, 0xE6, 0xE7), Packet(0, 1, 2, 3, 4, 5, 6), Packet(6, 7, 8));

            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, Run(new FullRamQuery(ReadRam, 8)));
        }

        [Fact]
        public void QuickRamQueryPutsThePackedBytesIntoTheMaskedCellsOnly()
        {
            // Cells 1 and 3 are masked; the mask's top bit alone (cell 4) does not count.
            var mask = new byte[] { 0, 0x81, 0, 0x01, 0x80 };
            Record(5, true, Packet(0, 0xAA, 0xBB));

            var ram = Run(new QuickRamQuery(ReadRam, new byte[] { 10, 11, 12, 13, 14 }, 5, mask));

            Assert.Equal(new byte[] { 10, 0xAA, 12, 0xBB, 14 }, ram);
        }

        [Fact]
        public void FileSystemWritesIn512ByteBlocksOfA4ByteNameAndTimesOutWithoutAnAnswer()
        {
            var data = Enumerable.Range(0, 1300).Select(i => (byte)i).ToArray();
            var blocks = new StandardArrayPartitioner().DoPartitioning(data).Partitions;
            Assert.Equal(new[] { 512, 512, 276 }, blocks.Select(b => b.Length));
            Assert.Equal(data, blocks.SelectMany(b => b));

            // With no controller answering, the first block ends the write with OperationTimeout.
            int progress = 0;
            var files = new HomerFileSystem("prjx");
            var write = Assert.Throws<HomerFileSystemOperationException>(() => files.Write(data, new StandardArrayPartitioner(), i => progress++));
            var read = Assert.Throws<HomerFileSystemOperationException>(() => files.Read(new byte[600], new StandardArrayPartitioner(), i => progress++));
            Assert.Equal(HomerFileSystemOperationResultCode.OperationTimeout, write.Result);
            Assert.Equal(HomerFileSystemOperationResultCode.OperationTimeout, read.Result);
            Assert.False(string.IsNullOrEmpty(write.ErrorMessage));
            Assert.Equal(0, progress);

            // A file name is exactly 4 bytes: longer and shorter names fail before anything is sent.
            Assert.Throws<ArgumentException>(() => new HomerFileSystem("prjx1").Write(data, new StandardArrayPartitioner(), null));
            Assert.Throws<Exception>(() => new HomerFileSystem("prj").Write(data, new StandardArrayPartitioner(), null));
        }
    }
}
