using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using MixConfigurator.Communication;
using Xunit;

namespace MixConfigurator.Tests
{
    /// <summary>
    /// A socat pty pair in a unique temp dir: the program's end A and the device end B.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        /// <summary>
        /// A fresh directory for each pair, so the A and B links of pairs that exist at the same
        /// time never collide.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "pty-" + Guid.NewGuid().ToString("N"));
        readonly Process socat;
        public string A => Path.Combine(dir, "A");
        public string B => Path.Combine(dir, "B");

        public PtyPair()
        {
            Directory.CreateDirectory(dir);
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={A} pty,raw,echo=0,link={B}") { UseShellExecute = false });
            // Waits up to 100 × 50 ms = 5 s for socat to create both links, and goes on even if
            // they never appear.
            for (int i = 0; i < 100 && !(File.Exists(A) && File.Exists(B)); i++)
                Thread.Sleep(50);
        }

        public void Dispose()
        {
            // socat is stopped before the directory holding its links is deleted.
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    public sealed class RtuLink : IDisposable
    {
        public readonly PtyPair Pty = new PtyPair();
        /// <summary>
        /// Unit 1 reports type id 84 and unit 2 reports type id 115 in the low byte of register 0;
        /// the concurrency test relies on this.
        /// </summary>
        public readonly DeviceSet Devices = DeviceSet.Parse(new[] { "1:8U", "2:2D" });
        public readonly ModbusRtuServer Server;
        public readonly Modbus Mb = new Modbus();

        public RtuLink()
        {
            Server = new ModbusRtuServer(Devices, Pty.B);
            Server.Start();
            Mb.SetPortParams(Pty.A, 9600, 8, Parity.Even, StopBits.One);
            Mb.Open();
        }

        public void Dispose()
        {
            Mb.Close();
            Server.Dispose();
            Pty.Dispose();
        }
    }

    /// <summary>
    /// xUnit builds one RtuLink for all tests of this class, so they share one master and the
    /// registers of both units.
    /// </summary>
    public class ModbusRtuTests : IClassFixture<RtuLink>
    {
        readonly Modbus mb;
        readonly RtuLink link;

        public ModbusRtuTests(RtuLink link)
        {
            this.link = link;
            mb = link.Mb;
        }

        [Fact]
        public void Fc16WriteIsReadBack()
        {
            // -2 travels as 0xFFFE and must come back as the same signed value.
            Assert.True(mb.SendFc16(2, 10, 2, new short[] { 1234, -2 }));
            short[] values = new short[2];
            Assert.True(mb.SendFc3(2, 10, 2, ref values));
            Assert.Equal(new short[] { 1234, -2 }, values);
        }

        [Fact]
        public void ExceptionReplyFailsWithoutWaitingForTimeout()
        {
            short[] values = new short[2];
            var watch = Stopwatch.StartNew();
            // Two registers starting at 65535 run past the 65536-register space, and the call must
            // fail in under 500 ms instead of waiting out the master's timeout.
            Assert.False(mb.SendFc3(1, 65535, 2, ref values));
            Assert.True(watch.ElapsedMilliseconds < 500);
        }

        [Fact]
        public void ConcurrentCallersGetTheirOwnReplies()
        {
            // Discovery and the modules' polling workers share one instance.
            bool[] ok = Enumerable.Range(0, 40).AsParallel().WithDegreeOfParallelism(4).Select(i =>
            {
                short[] res = new short[1];
                // Even i asks unit 1 (8U, id 84) and odd i asks unit 2 (2D, id 115), so a reply
                // handed to the wrong caller shows the other id.
                return mb.SendFc3((byte)(1 + i % 2), 0, 1, ref res) && (res[0] & 255) == (i % 2 == 0 ? 84 : 115);
            }).ToArray();
            Assert.All(ok, Assert.True);
        }

        [Fact]
        public void ReplyWithWrongCrcFails()
        {
            // A pair of its own, so the reply can be scripted byte by byte; the master uses no
            // parity here, matching the peer port's defaults.
            using (var pty = new PtyPair())
            using (var peer = new SerialPort(pty.B) { ReadTimeout = 2000 })
            {
                var master = new Modbus();
                master.SetPortParams(pty.A, 9600, 8, Parity.None, StopBits.One);
                Assert.True(master.Open());
                peer.Open();
                var answer = Task.Run(() =>
                {
                    var request = new byte[8];
                    // Reads until all 8 request bytes have come, since one Read may return only
                    // part of them.
                    for (int n = 0; n < 8; )
                        n += peer.Read(request, n, 8 - n);
                    // Unit 1, function 3, a byte count of 2, the value 0x2A54, then two CRC bytes
                    // written low byte first; flipping bit 0 of the CRC makes sure it never
                    // matches.
                    var reply = new byte[] { 1, 3, 2, 0x2A, 0x54, 0, 0 };
                    int crc = ModbusRtuServer.Crc(reply, 5) ^ 1;
                    reply[5] = (byte)crc;
                    reply[6] = (byte)(crc >> 8);
                    peer.Write(reply, 0, reply.Length);
                });
                short[] res = new short[1];
                Assert.False(master.SendFc3(1, 0, 1, ref res));
                Assert.Equal("Response error", master.modbusStatus);
                // Rethrows here any failure of the scripted peer.
                answer.Wait();
                master.Close();
            }
        }
    }
}
