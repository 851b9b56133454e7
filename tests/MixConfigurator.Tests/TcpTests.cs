/*
 * Tests the TCP link class directly against one in-process Modbus TCP server holding an 8U-IP at
 * address 1 and an 8U at address 2. TcpStandIn starts the server once for the class. Each test
 * calls Open to get a new connected TCP object, and a failed open fails the test with that
 * object's tcpStatus text. The tests cover identification on open, function 3 reads and function
 * 16 writes, the reset and defaults commands, console get and set, and the file commands. Each one
 * checks the effect on the Unit the server holds.
 */
using System;
using System.Net;
using System.Net.Sockets;
using DeviceStandIn;
using MixConfigurator.Communication;
using Xunit;

namespace MixConfigurator.Tests
{
    public sealed class TcpStandIn : IDisposable
    {
        public readonly DeviceSet Devices = DeviceSet.Parse(new[] { "1:8U-IP", "2:8U" });
        public readonly ModbusTcpServer Server;

        public TcpStandIn()
        {
            Server = new ModbusTcpServer(Devices, new IPEndPoint(IPAddress.Loopback, 0));
            Server.Start();
        }

        public TCP Open()
        {
            var tcp = new TCP();
            // The status text serves as the assert's message, so a failed open reports its reason.
            Assert.True(tcp.Open("127.0.0.1", Server.Port), tcp.tcpStatus);
            return tcp;
        }

        public void Dispose() => Server.Dispose();
    }

    public class TcpTests : IClassFixture<TcpStandIn>
    {
        private readonly TcpStandIn standIn;

        public TcpTests(TcpStandIn standIn) => this.standIn = standIn;

        [Fact]
        public void OpenIdentifiesBridgeAndReadsRegisters()
        {
            standIn.Devices.Find(2).Registers[10] = 0xABCD;
            var tcp = standIn.Open();
            var values = new short[2];
            // Open must set moduleType to 94, the same type value ModuleTests seeds in register 0
            // for an 8U-IP.
            Assert.Equal((byte)94, tcp.moduleType);
            // Reading 2 registers from address 9 returns registers 9 and 10; 0xABCD read as a
            // signed short is -21555.
            Assert.True(tcp.SendFc3(2, 9, 2, ref values), tcp.tcpStatus);
            Assert.Equal(new short[] { 0, unchecked((short)0xABCD) }, values);
        }

        [Fact]
        public void WriteStoresValuesOnDevice()
        {
            var tcp = standIn.Open();
            var back = new short[2];
            Assert.True(tcp.SendFc16(1, 300, 2, new short[] { -2, 1234 }), tcp.tcpStatus);
            // -2 is stored as 0xFFFE, the same bits held in an unsigned register.
            Assert.Equal(0xFFFE, standIn.Devices.Find(1).Registers[300]);
            Assert.True(tcp.SendFc3(1, 300, 2, ref back), tcp.tcpStatus);
            Assert.Equal(new short[] { -2, 1234 }, back);
        }

        [Fact]
        public void OpenFailsForSilentOrAbsentPeer()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // The listener accepts the connection but never answers, so Open must fail for lack of
            // a reply.
            silent.BeginAcceptTcpClient(null, null);
            int port = ((IPEndPoint)silent.LocalEndpoint).Port;
            var tcp = new TCP();
            Assert.False(tcp.Open("127.0.0.1", port));
            Assert.StartsWith("Error opening", tcp.tcpStatus);
            silent.Stop();
            // After Stop nothing is listening, so even the call with false as its third argument
            // must fail.
            Assert.False(new TCP().Open("127.0.0.1", port, false));
        }

        [Fact]
        public void ResetAndDefaultsReachDevice()
        {
            var tcp = standIn.Open();
            var unit = standIn.Devices.Find(2);
            Assert.True(tcp.SendFc100_Reset(2), tcp.tcpStatus);
            Assert.True(tcp.SendFc90(2), tcp.tcpStatus);
            Assert.True(tcp.SendFc100_DefSet(2), tcp.tcpStatus);
            // The expected counts are three resets, one for each of the three commands, and one
            // restore of defaults.
            Assert.Equal(3, unit.Resets);
            Assert.Equal(1, unit.DefaultsRestored);
        }

        [Fact]
        public void ConsoleSetAndGetReachDevice()
        {
            var tcp = standIn.Open();
            // SET must answer with the value plus a newline and store the value in the unit's
            // console table.
            Assert.Equal("10.0.0.2\n", tcp.FC_SFAR_CMD_CONSOLE_SET(1, "IP", "10.0.0.2"));
            Assert.Equal("10.0.0.2", standIn.Devices.Find(1).Console["IP"]);
            standIn.Devices.Find(1).Console["SN"] = "A17";
            Assert.Equal("A17\n", tcp.FC_SFAR_CMD_CONSOLE_GET(1, "SN"));
        }

        [Fact]
        public void FileCommandsStoreFileAndKeepLinkInStep()
        {
            var tcp = standIn.Open();
            var values = new short[1];
            Assert.True(tcp.FC_SFAR_CMD_OpenFile(1, "fw.bin", 2), tcp.tcpStatus);
            Assert.True(tcp.FC_SFAR_CMD_WriteFile(1, 0, 3, new byte[] { 7, 8, 9 }), tcp.tcpStatus);
            Assert.True(tcp.FC_SFAR_CMD_CloseFile(1), tcp.tcpStatus);
            Assert.Equal(new byte[] { 7, 8, 9 }, standIn.Devices.Find(1).Files["fw.bin"]);
            Assert.True(tcp.SendFc3(1, 0, 1, ref values), tcp.tcpStatus);
            // After the file commands, a plain read must still return type 94 in the low byte of
            // register 0, showing the link is still in step.
            Assert.Equal(94, values[0] & 0xFF);
        }
    }
}
