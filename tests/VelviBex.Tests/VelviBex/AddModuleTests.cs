/*
 * Drives the add-module data objects against an emulated link. Each test instance builds a
 * formatter over a fresh link and records request and reply pairs on it. Each scan request is then
 * sent, and the reply bytes are handed to ZwirDevice.Parse. The other tests call the parsing,
 * class-to-type and wizard mapping rules directly. They also run EnOcean and Homer inclusion
 * through small subclasses that reach the models' Include with no board.
 */
namespace VelviBex.Tests.AddModule
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Text;
    using global::PCBConnection;
    using global::VelviBex.AddModule;
    using global::VelviBex.AddModule.DataObjects;
    using global::VelviBex.AddModule.Model;
    using global::VelviBex.AddModule.View;
    using global::VelviBex.Model;
    using global::WELLERO.Model;
    using Xunit;

    /// <summary>
    /// The add-module data objects over the project's Emulator connection (a recorded controller).
    /// ConToPcb needs the WPF dispatcher to open, so the exchange is driven here as ZwirModel drives
    /// it through ConToPcb: its scan request out, each report into ZwirDevice.Parse.
    /// </summary>
    public class AddModuleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own emulated link with
        /// no recordings left over from another test.
        /// </summary>
        private readonly IByteSenderReceiver link = ConnectionFactory.CreateConnection(ConnectionTypes.Emulator, new PCBConnectionConfig());
        private readonly IDefaultPCBCommandsFormatter controller;

        public AddModuleTests()
        {
            // The formatter is built over the link before Open; the tests only talk to the
            // controller through this formatter.
            controller = DefaultPCBCommandsFormatterFactory.CreateDefaultPCBCommandsFormatter(DefaultPCBCommandsFormatters.DefaultFormatter, link);
            link.Open();
        }

        /// <summary>
        /// xUnit calls Dispose after each test, closing the link that the constructor opened.
        /// </summary>
        public void Dispose() => link.Close();

        /// <summary>A scan report: interface and address, each NUL-ended, then vendor, class (16-bit LE), minor, major.</summary>
        private static byte[] Report(string networkInterface, string ipv6, int vendor, int classId) =>
            Encoding.ASCII.GetBytes(networkInterface + "\0" + ipv6 + "\0")
                .Concat(new byte[] { (byte)vendor, (byte)(vendor >> 8), (byte)classId, (byte)(classId >> 8), 3, 1 }).ToArray();

        [Fact]
        public void ZwirScanReportsBecomeGatewayAndModule()
        {
            // The gateway scan carries SCANNING_TIME as two bytes in the machine's byte order.
            byte[] gatewayScan = BitConverter.GetBytes((short)ZwirModel.SCANNING_TIME);
            // The module scan carries SCANNING_TIME as one byte, then the interface and address to
            // scan, each ending in NUL.
            byte[] moduleScan = new byte[] { ZwirModel.SCANNING_TIME }.Concat(Encoding.ASCII.GetBytes("zmd0\0fd00::1\0")).ToArray();
            // Report bytes here are "eth0\0fd00::1\0" then 0x02 0x01 12 0 3 1: vendor 0x0102
            // little-endian, class 12, minor 3, major 1.
            Record(0x07, gatewayScan, 0x08, Report("eth0", "fd00::1", 0x0102, 12));
            // Class 150 lies in the range that the theory below puts at Module (101 is already
            // Module).
            Record(0x09, moduleScan, 0x0A, Report("zmd0", "fd00::2", 7, 150));
            // Replies arrive through the CommandReceived event, so the collection lets the test
            // block until one comes or the timeout runs out.
            var reports = new BlockingCollection<byte[]>();
            // Only the first count bytes of data are the reply, so they are copied out before the
            // test reads them.
            controller.CommandReceived += (sender, command, data, count) => reports.Add(data.Take(count).ToArray());

            controller.Send(ConToPcb.OTHERS, 0x07, gatewayScan, gatewayScan.Length);
            // TryTake waits at most 3000 ms, so a request the emulator does not match fails the
            // test instead of hanging it.
            Assert.True(reports.TryTake(out var gatewayReport, 3000));
            controller.Send(ConToPcb.OTHERS, 0x09, moduleScan, moduleScan.Length);
            Assert.True(reports.TryTake(out var moduleReport, 3000));

            var gateway = new ZwirDevice();
            Assert.True(gateway.Parse(gatewayReport));
            // The version reads "1.3" from minor 3 and major 1, that is major first, and vendor
            // bytes 0x02 0x01 give 0x0102.
            Assert.Equal(("eth0", "fd00::1", 0x0102, "1.3"), (gateway.NetworkInterface, gateway.IPv6Address, gateway.VendorID, gateway.Version));
            Assert.Equal(ZwirDevice.ZwirType.GatewayETH, gateway.WhichType());
            var module = new ZwirDevice();
            Assert.True(module.Parse(moduleReport));
            Assert.Equal(("zmd0", "fd00::2", 150), (module.NetworkInterface, module.IPv6Address, module.ClassID));
            Assert.Equal(ZwirDevice.ZwirType.Module, module.WhichType());
        }

        private void Record(int command, byte[] request, int replyCommand, byte[] reply) =>
            controller.RecordEmulation(
                new EmulatorExpectedSendData { Destination = ConToPcb.OTHERS, Command = command, Data = request, DataCount = request.Length },
                new EmulatorExpectedReturnData { ReturnSource = ConToPcb.OTHERS, ReturnCommand = replyCommand, ReturnData = reply, ReturnDataCount = reply.Length });

        /// <summary>
        /// Seven zero bytes give two empty strings and only five tail bytes. The third report has
        /// an empty address. The fourth holds three strings where two are expected.
        /// </summary>
        public static TheoryData<byte[]> BadReports => new TheoryData<byte[]>
        {
            null,
            new byte[7],
            Report("zmd0", "", 1, 150),
            Encoding.ASCII.GetBytes("a\0b\0c\0").Concat(new byte[6]).ToArray(),
        };

        /// <summary>A report that is too short or does not hold exactly interface and address leaves the device as it was.</summary>
        [Theory]
        [MemberData(nameof(BadReports))]
        public void ParseRejectsMalformedReports(byte[] report)
        {
            // IPv6Address starts as "kept" to show that a rejected report does not overwrite a
            // field that already has a value.
            var device = new ZwirDevice { IPv6Address = "kept" };

            Assert.False(device.Parse(report));
            Assert.Equal(("kept", null, 0), (device.IPv6Address, device.NetworkInterface, device.ClassID));
        }

        /// <summary>
        /// Neighbouring class ids split the gateway types: 11 is USB and 12 is Ethernet.
        /// </summary>
        [Theory]
        [InlineData(0, ZwirDevice.ZwirType.Undefined)]
        [InlineData(11, ZwirDevice.ZwirType.GatewayUSB)]
        [InlineData(12, ZwirDevice.ZwirType.GatewayETH)]
        [InlineData(101, ZwirDevice.ZwirType.Module)]
        [InlineData(501, ZwirDevice.ZwirType.Muticast)]
        public void ClassIdDecidesTheZwirType(int classId, ZwirDevice.ZwirType type)
        {
            Assert.Equal(type, ZwirDevice.WhichType(classId));
        }

        /// <summary>
        /// Without a board connection ConToPcb's wait gives up at once, so the models' inclusion
        /// fails with the timeout message and leaves the device as it was.
        /// </summary>
        [Fact]
        public void InclusionWithoutBoardFailsAtOnce()
        {
            // RORG is set but ID stays 0, so a failed inclusion must leave ID at 0.
            var enOcean = new EnOceanInclusion { SelectedDevice = new EnOceanDevice { RORG = 0xA5 } };
            var homer = new HomerInclusion { SelectedDevice = new HomerDevice { ClassId = 7 } };

            var enOceanStatus = enOcean.Include();
            var homerStatus = homer.Include();

            // The two models time out at different stages: EnOcean while waiting for the board's
            // confirmation, Homer while preparing the data.
            Assert.Equal((false, AddModule_Res.ErrorTimeoutDuringWaitingForPCBConfirmation, 0u), (enOceanStatus.Success, enOceanStatus.ErrorMessage, enOcean.SelectedDevice.ID));
            Assert.Equal((false, AddModule_Res.ErrorTimeoutDuringDataPreparation, (byte)7), (homerStatus.Success, homerStatus.ErrorMessage, homer.SelectedDevice.ClassId));
        }

        /// <summary>
        /// AddModuleView opens the wizard of this protocol for the context menu's Register: HomerModel
        /// programs the RF elements (ProgramRFM), ZWIR (IncludeZWIR) and EnOcean elements keep their own.
        /// </summary>
        [Theory]
        [InlineData(VEProtocol.ZWIR, VEProtocol.ZWIR)]
        [InlineData(VEProtocol.RF, VEProtocol.Homer)]
        [InlineData(VEProtocol.EnOcean, VEProtocol.EnOcean)]
        public void RegistrationOpensTheWizardWhoseModelSendsTheInclusion(VEProtocol element, VEProtocol wizard)
        {
            // RF elements map to the Homer wizard; the other protocols shown map to themselves.
            Assert.Equal(wizard, BaseAddModuleModel.WizardProtocol(element));
        }

        /// <summary>
        /// Include is reached through a subclass and runs here with both constructor arguments
        /// null.
        /// </summary>
        private class EnOceanInclusion : EnOceanModel
        {
            public EnOceanInclusion() : base(null, null) { }

            public ExecutionStatus Include() => Include(new NameValuePair(1));
        }

        private class HomerInclusion : HomerModel
        {
            public HomerInclusion() : base(null, null) { }

            public ExecutionStatus Include() => Include(new NameValuePair(1));
        }

        /// <summary>
        /// Both a nonzero ID and a nonzero RORG are needed: 0/5 and 0x0512/0 fail, and only
        /// 0x0512/5 passes.
        /// </summary>
        [Theory]
        [InlineData(0u, 5, false)]
        [InlineData(0x0512u, 0, false)]
        [InlineData(0x0512u, 5, true)]
        public void EnOceanDeviceNeedsIdAndType(uint id, byte rorg, bool valid)
        {
            Assert.Equal(valid, new EnOceanDevice { ID = id, RORG = rorg }.IsDataValid());
        }
    }
}
