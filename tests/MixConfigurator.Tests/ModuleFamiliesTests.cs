/*
 * Runs the 4U4O, 4I4O and MIX18 panels end to end against in-process device servers.
 * FamilyStandIns is shared by every test of the class through IClassFixture. It starts a Modbus
 * TCP server holding units 1 and 2, a BACnet/IP server holding unit 5, and the BACnet client the
 * MIX18 panel talks through. Each test seeds registers or console values on a Unit, builds the
 * module on the UI thread, shows it with ModulePanel, clicks Read and checks the panel's fields.
 * It then edits a field, clicks Write and checks what reached the Unit. Because the fixture lives
 * for the whole class, register values written by one test remain on the units for the rest of the
 * run.
 */
using System;
using System.IO.BACnet;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using DeviceStandIn;
using MixConfigurator.Communication;
using MixConfigurator.Modules;
using MixConfigurator.Modules.IOModules.MIXModules;
using Xunit;

namespace MixConfigurator.Tests
{
    /// <summary>
    /// The device stand-in for the 4U4O, 4I4O and MIX18 families: a Modbus TCP gateway with a
    /// 4U4O-H (1) and a 4I4O-H-IP (2), and a MIX18-IP over BACnet/IP at 127.0.0.2 on a free port.
    /// </summary>
    public sealed class FamilyStandIns : IDisposable
    {
        /// <summary>
        /// Units are keyed by Modbus address: 1 is a 4U4O-H and 2 a 4I4O-H-IP, both behind the one
        /// TCP server.
        /// </summary>
        public readonly DeviceSet TcpDevices = DeviceSet.Parse(new[] { "1:4U4O-H", "2:4I4O-H-IP" });
        public readonly DeviceSet BacnetDevices = DeviceSet.Parse(new[] { "5:MIX18-IP" });
        public readonly ModbusTcpServer TcpServer;
        public readonly BacnetIpServer BacnetServer;
        public readonly BacnetClient Client;
        public readonly BacnetAddress Mix18Address;

        public FamilyStandIns()
        {
            // Port 0 lets the OS pick a free TCP port, and Tcp() reads the chosen one back through
            // TcpServer.Port.
            TcpServer = new ModbusTcpServer(TcpDevices, new IPEndPoint(IPAddress.Loopback, 0));
            TcpServer.Start();

            int port;
            // The probe binds a UDP socket to port 0 only to learn a free port number, and it is
            // released as soon as the using block ends; the BACnet server then takes that number
            // on 127.0.0.2.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            BacnetServer = new BacnetIpServer(BacnetDevices, new IPEndPoint(IPAddress.Parse("127.0.0.2"), port));
            BacnetServer.Start();
            Client = new BacnetClient(new BacnetIpUdpProtocolTransport(port, false, false, 1472, "127.0.0.1"), 1000, 3);
            Client.Start();
            // A BACnet/IP address is the four IPv4 bytes followed by the port, high byte first:
            // for port 47808 (0xBAC0) the last two bytes are 0xBA and 0xC0.
            Mix18Address = new BacnetAddress(BacnetAddressTypes.IP, 0, new byte[] { 127, 0, 0, 2, (byte)(port >> 8), (byte)port });
        }

        /// <summary>The shared TCP object pointed at the gateway, as MainWindow's TCP tags hold it.</summary>
        public TCP Tcp()
        {
            // Returns a new TCP object on each call, pointed at whatever port the OS gave the
            // server at start.
            return new TCP { IpAddress = "127.0.0.1", Port = TcpServer.Port };
        }

        /// <summary>
        /// The client is disposed before the servers it talks to.
        /// </summary>
        public void Dispose()
        {
            Client.Dispose();
            BacnetServer.Dispose();
            TcpServer.Dispose();
        }
    }

    public class ModuleFamiliesTests : IClassFixture<FamilyStandIns>
    {
        readonly FamilyStandIns link;

        public ModuleFamiliesTests(FamilyStandIns link)
        {
            this.link = link;
        }

        [Fact]
        public void Module4U4OOverTcpShowsInputsAndWritesTheWatchdog()
        {
            Unit unit = link.TcpDevices.Find(1);
            // Register 0 holds the type in the low byte and the firmware in the high byte: 85 | 56
            // << 8 is 0x3855, and 56 is expected to show as "5.6".
            unit.Registers[0] = 85 | 56 << 8;  // 4U4O-H, firmware 5.6
            unit.Registers[86] = 1234;         // UI0_VOLTAGE
            unit.Registers[94] = 215;          // UI0_TEMP, tenths
            // 0b0101 sets outputs 0 and 2, so DO2State must be ticked and DO1State not.
            unit.Registers[17] = 0b0101;       // DIGITAL_OUTPUT
            // LIVE_TIME is a u32 with the low word first: 24525 + 1 × 65536 = 90061 s, which is 1
            // day, 1 h, 1 min and 1 s, shown as 1.01:01:01.
            unit.Registers[11] = 24525;        // LIVE_TIME = 90061 s
            unit.Registers[12] = 1;
            var module = Ui.Do(() => new Module4U4O(1, link.Tcp()));
            using (ModulePanel.Show(module))
            {
                ModulePanel.Click(module, "readFromDevice", "Read from device");
                Assert.Equal("1234 mV", ModulePanel.Text(module, "UI0Voltage"));
                Assert.StartsWith("21.5 ", ModulePanel.Text(module, "UI0Temperature"));
                Assert.True(Ui.Do(() => ModulePanel.Find<CheckBox>(module, "DO2State").Checked));
                Assert.False(Ui.Do(() => ModulePanel.Find<CheckBox>(module, "DO1State").Checked));
                Assert.Equal("1.01:01:01", ModulePanel.Text(module, "LIVE_TIME"));
                Assert.Equal("5.6", ModulePanel.Text(module, "FirmwareVersion"));

                // The edit is committed by Enter, new text and Leave, and the write must then
                // carry 300 into register 140.
                ModulePanel.Edit(module, "watchdog", "300");
                ModulePanel.Click(module, "writeToDevice", "Written to device");
                Assert.Equal(300, unit.Registers[140]);
            }
        }

        [Fact]
        public void Module4I4OHIPOverTcpShowsItsThreePagesAndIpPageAndWritesAnOutput()
        {
            Unit unit = link.TcpDevices.Find(2);
            // Only bit 1 is set, so DI1 must be lit and DI0 dark.
            unit.Registers[15] = 0b0010;       // DIGITAL_INPUT
            // DI1_COUNTER is a u32 with the low word first: 4464 + 1 × 65536 = 70000.
            unit.Registers[22] = 4464;         // DI1_COUNTER = 70000 (u32)
            unit.Registers[23] = 1;
            unit.Registers[1] = 2;             // MODBUS_DEVICE_ADDRESS
            // The IP is held as a console value, not a register, and the read must copy it into
            // the IP field.
            unit.Console["IP"] = "127.0.0.9";
            var module = Ui.Do(() => new Module4I4OHIP(2, link.Tcp()));
            using (ModulePanel.Show(module))
            {
                var tabs = ModulePanel.Find<TabControl>(module, "TabControl");
                // The network page is the fourth tab, after the module's three other pages.
                Assert.Equal("tpNETCONFIG", tabs.TabPages[3].Name);

                ModulePanel.Click(module, "readFromDevice", "Read from device");
                Assert.True(Ui.Do(() => ModulePanel.Find<SFAR.LED.LED>(module, "DI1State").Active));
                Assert.False(Ui.Do(() => ModulePanel.Find<SFAR.LED.LED>(module, "DI0State").Active));
                Assert.Equal("70000", ModulePanel.Text(module, "DI1_COUNTER"));
                Assert.Equal("127.0.0.9", ModulePanel.Text(module, "IP"));
                Assert.Equal("2", ModulePanel.Text(module, "deviceModbusAddress"));

                Ui.Do(() => ModulePanel.Find<CheckBox>(module, "DO3State").Checked = true);
                ModulePanel.Click(module, "writeToDevice", "Written to device");
                // Only DO3 is ticked and register 17 of unit 2 was never seeded, so the output
                // word written is bit 3 alone: 0b1000 = 8.
                Assert.Equal(0b1000, unit.Registers[17]);
            }
        }

        [Fact]
        public void ModuleMIX18IPOverBacnetShowsTheDeviceAndWritesAnOutput()
        {
            // As on the Modbus units, the high byte of register 0 carries the firmware.
            link.BacnetDevices.Find(5).Registers[0] = 52 | 56 << 8;   // firmware revision "5.6"
            // The present value of analog output 1 is set through the client before the panel
            // exists, so the 7.5 the panel shows can only come from its own read.
            Assert.True(link.Client.WritePropertyRequest(link.Mix18Address, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, 1),
                BacnetPropertyIds.PROP_PRESENT_VALUE, new[] { new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_REAL, 7.5f) }));
            var module = Ui.Do(() => new ModuleMIX18IP(new BacNode(link.Mix18Address, 5), link.Client));
            using (ModulePanel.Show(module))
            {
                ModulePanel.Click(module, "readFromDevice", "Read from device");
                Assert.Equal("7.5", ModulePanel.Text(module, "AO1Value"));
                Assert.False(Ui.Do(() => ModulePanel.Find<CheckBox>(module, "DO0State").Checked));

                Ui.Do(() => ModulePanel.Find<CheckBox>(module, "DO0State").Checked = true);
                ModulePanel.Click(module, "writeToDevice", "Written to device");
            }
            // A new module reads the device again, so a ticked DO0State proves the write reached
            // the server and was not only kept in the first panel.
            var fresh = Ui.Do(() => new ModuleMIX18IP(new BacNode(link.Mix18Address, 5), link.Client));
            using (ModulePanel.Show(fresh))
            {
                ModulePanel.Click(fresh, "readFromDevice", "Read from device");
                Assert.True(Ui.Do(() => ModulePanel.Find<CheckBox>(fresh, "DO0State").Checked));
            }
        }
    }
}
