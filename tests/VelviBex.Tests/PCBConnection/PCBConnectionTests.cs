/*
 * Drives the PCBConnection library through its factories. The connections under test are an
 * emulator, a LAN link to a loopback TcpListener that plays the device, and a TEA-encryption
 * decorator over such a link. Open builds a formatter on a connection and feeds every
 * CommandReceived into a BlockingCollection, so each test can wait for replies with a timeout.
 * Every connection opened is kept in a list, and xUnit calls Dispose after each test to close them
 * all. Frame builds the exact wire bytes, either to compare with what the device read or to feed
 * through the emulator.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using PCBConnection;
using Xunit;

namespace VelviBex.Tests.PCBConnection
{
    public class PCBConnectionTests : IDisposable
    {
        /// <summary>
        /// PC is the address of this side and MAIN the board it talks to. Frames sent go to MAIN
        /// from PC, and replies come back to PC from MAIN.
        /// </summary>
        private const int PC = 31, MAIN = 2;
        private readonly List<IByteSenderReceiver> opened = new List<IByteSenderReceiver>();

        public void Dispose() => opened.ForEach(c => c.Close());

        /// <summary>Wire layout: 7E | destination | source | command | count (1 or 2 bytes LE) | data | checksum.</summary>
        private static byte[] Frame(int dest, int src, int cmd, byte[] data, bool wide)
        {
            // The count byte keeps only the low 8 bits of the length. When wide is set, the high
            // byte follows, so 300 is written as 2C 01.
            var f = new List<byte> { 0x7E, (byte)dest, (byte)src, (byte)cmd, (byte)data.Length };
            if (wide) f.Add((byte)(data.Length >> 8));
            f.AddRange(data);
            // The checksum is the low byte of the sum of all bytes after 7E. Frame(MAIN, PC, 0x10,
            // no data, wide) gives 7E 02 1F 10 00 00, and 2+31+16 = 49 makes the checksum 0x31, 7
            // bytes in all.
            f.Add((byte)f.Skip(1).Sum(b => b));
            return f.ToArray();
        }

        private (IDefaultPCBCommandsFormatter f, BlockingCollection<(int s, int c, byte[] d)> got) Open(
            IByteSenderReceiver con, DefaultPCBCommandsFormatters kind = DefaultPCBCommandsFormatters.DefaultFormatter)
        {
            var f = DefaultPCBCommandsFormatterFactory.CreateDefaultPCBCommandsFormatter(kind, con);
            var got = new BlockingCollection<(int, int, byte[])>();
            // Only the first n bytes of the delivered buffer are copied into the stored payload.
            f.CommandReceived += (s, c, d, n) => got.Add((s, c, d.Take(n).ToArray()));
            // The handler is attached before Open, so a reply that arrives right after opening is
            // not lost.
            con.Open();
            opened.Add(con);
            return (f, got);
        }

        private static IByteSenderReceiver Emulator() => ConnectionFactory.CreateConnection(ConnectionTypes.Emulator, new PCBConnectionConfig());

        /// <summary>
        /// The port is the one the system gave the listener, which was started on port 0.
        /// </summary>
        private static IByteSenderReceiver Lan(TcpListener l) => ConnectionFactory.CreateConnection(ConnectionTypes.LAN,
            new PCBConnectionConfig { { "IP", "127.0.0.1" }, { "Port", ((IPEndPoint)l.LocalEndpoint).Port.ToString() } });

        /// <summary>A device on 127.0.0.1: reads length bytes, writes reply(them) and returns them.</summary>
        private static Task<byte[]> Device(TcpListener l, int length, Func<byte[], byte[]> reply) => Task.Run(() =>
        {
            using var client = l.AcceptTcpClient();
            var s = client.GetStream();
            var buf = new byte[length];
            // Read can return fewer bytes than asked for, so the loop runs until exactly length
            // bytes have arrived.
            for (int n = 0; n < length; ) n += s.Read(buf, n, length - n);
            var r = reply(buf);
            s.Write(r, 0, r.Length);
            return buf;
        });

        [Fact]
        public void XPortSearchWithItsPortTakenReportsTheSocketError()
        {
            // Holding UDP port 43282 means the XPort search finds its port taken. The
            // SocketException must reach the caller rather than end the search quietly.
            using var taken = new UdpClient(43282);
            Assert.Throws<SocketException>(() => XPortUtils.AutoLocateXPortDevices());
        }

        [Fact]
        public void EmulatorAnswersTheRecordedCommandOnly()
        {
            var (f, got) = Open(Emulator());
            f.RecordEmulation(new EmulatorExpectedSendData { Destination = MAIN, Command = 0x1A, Data = new byte[] { 1 }, DataCount = 1 },
                new EmulatorExpectedReturnData { ReturnSource = MAIN, ReturnCommand = 0x1A, ReturnData = new byte[] { 7, 8 }, ReturnDataCount = 2 });

            // No reply is recorded for 0x1B, so only the 0x1A send gets an answer. The 400 ms wait
            // below checks that nothing else arrives.
            f.Send(MAIN, 0x1B, new byte[] { 1 }, 1);
            f.Send(MAIN, 0x1A, new byte[] { 1 }, 1);

            Assert.True(got.TryTake(out var r, 3000));
            Assert.Equal((MAIN, 0x1A), (r.s, r.c));
            Assert.Equal(new byte[] { 7, 8 }, r.d);
            Assert.False(got.TryTake(out _, 400));
        }

        [Fact]
        public void TcpLinkCarriesFramesBothWays()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // The device waits for 7 bytes, the size of a data-less frame with the default
            // formatter's 2-byte count, as the assertion on device.Result confirms.
            var device = Device(l, 7, _ => Frame(PC, MAIN, 0x10, new byte[] { 5 }, true));
            var con = Lan(l);
            var (f, got) = Open(con);

            f.Send(MAIN, 0x10);

            Assert.True(got.TryTake(out var r, 5000));
            Assert.Equal((MAIN, 0x10), (r.s, r.c));
            Assert.Equal(new byte[] { 5 }, r.d);
            Assert.Equal(Frame(MAIN, PC, 0x10, new byte[0], true), device.Result);
            Assert.Equal("127.0.0.1", con.ConnectionDescription());
            // The link is already open through con, so opening the underlying connection a second
            // time throws.
            Assert.Throws<ConnectionAlreadyOpenedException>(() => ((Connection)con).GetUnderlyingConnection().Open());
            l.Stop();
        }

        [Fact]
        public void TeaDecoratorEncryptsTheWireAndDecryptsReplies()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // The device reads 20 bytes and echoes them back unchanged. The decorator must
            // therefore put exactly 20 bytes on the wire for 20 plain bytes, and decrypt the
            // echoed ciphertext back to plain.
            var device = Device(l, 20, wire => wire);
            var tea = ConnectionFactory.CreateConnection(ConnectionDecorators.TEA_Encryption, Lan(l));
            var got = new BlockingCollection<byte>();
            // Received may deliver the bytes in several chunks, so they are queued one at a time.
            tea.Received += (b, n) => { for (int i = 0; i < n; i++) got.Add(b[i]); };
            tea.Open();
            opened.Add(tea);
            var plain = Enumerable.Range(0, 20).Select(i => (byte)i).ToArray();

            tea.SendBuf(plain, plain.Length);

            var back = new byte[20];
            for (int i = 0; i < back.Length; i++) Assert.True(got.TryTake(out back[i], 5000));
            Assert.Equal(plain, back);
            Assert.NotEqual(plain, device.Result);
            l.Stop();
        }

        [Theory]
        [InlineData(DefaultPCBCommandsFormatters.ExtendedAddressing_8BitsCount, false)]
        [InlineData(DefaultPCBCommandsFormatters.ExtendedAddressing_16BitsCount, true)]
        public void ParserJoinsSplitFramesAndSkipsNoiseAndBadChecksums(DefaultPCBCommandsFormatters kind, bool wide)
        {
            var (f, got) = Open(Emulator(), kind);
            var bad = Frame(PC, MAIN, 0x2C, new byte[] { 4 }, wide);
            // Flipping every bit of the last byte spoils this frame's checksum, so the parser must
            // drop it.
            bad[bad.Length - 1] ^= 0xFF;
            // The stream is two noise bytes before the first 7E, then the bad frame, then a good
            // 0x2B frame.
            var bytes = new byte[] { 0x00, 0x13 }.Concat(bad).Concat(Frame(PC, MAIN, 0x2B, new byte[] { 1, 2, 3 }, wide)).ToArray();
            // Cutting 3 bytes before the end splits the good frame across two buffers, so the
            // parser must keep its partial data between them.
            int cut = bytes.Length - 3;

            // With no expected send, the emulator hands these two buffers to the parser, and only
            // the good frame should come out.
            f.RecordEmulation((byte[])null, new List<EmulatorExpectedReturnBuffer> {
                new EmulatorExpectedReturnBuffer { Buffer = bytes.Take(cut).ToArray() },
                new EmulatorExpectedReturnBuffer { Buffer = bytes.Skip(cut).ToArray() } });

            Assert.True(got.TryTake(out var r, 3000));
            Assert.Equal((MAIN, 0x2B), (r.s, r.c));
            Assert.Equal(new byte[] { 1, 2, 3 }, r.d);
            Assert.False(got.TryTake(out _, 400));
        }

        [Fact]
        public void CountFieldWidthLimitsThePayload()
        {
            var data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            var (f8, _) = Open(Emulator(), DefaultPCBCommandsFormatters.ExtendedAddressing_8BitsCount);
            // 300 does not fit an 8-bit count (at most 255), so the formatter rejects the send.
            Assert.Throws<ArgumentException>(() => f8.Send(MAIN, 0x3D, data, 300));

            var (f16, got) = Open(Emulator(), DefaultPCBCommandsFormatters.ExtendedAddressing_16BitsCount);
            // A 16-bit count carries 300 as 0x012C, so the same payload is sent and echoed whole.
            f16.RecordEmulation(new EmulatorExpectedSendData { Destination = MAIN, Command = 0x3D, Data = data, DataCount = 300 },
                new EmulatorExpectedReturnData { ReturnSource = MAIN, ReturnCommand = 0x3D, ReturnData = data, ReturnDataCount = 300 });
            f16.Send(MAIN, 0x3D, data, 300);

            Assert.True(got.TryTake(out var r, 3000));
            Assert.Equal(data, r.d);
        }
    }
}
