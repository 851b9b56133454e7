/*
 * Drives module panels over four links: Modbus RTU across a pseudo-terminal pair, Modbus TCP,
 * BACnet/IP, and a USB device whose path lies in a temporary directory. Each test checks that a
 * read fills the panel and that an edit reaches the device's registers. ModulePanel does the UI
 * work: its calls go through Ui onto the UI thread, and Click waits on the moduleStatus label to
 * learn that the module's worker has finished. The RTU and TCP servers start once per test class
 * through fixtures. ModuleBacnetTests and ModuleUsbTests build their servers in the constructor
 * and tear them down in Dispose, so that happens around every test.
 */
using System;
using System.IO;
using System.IO.BACnet;
using System.IO.Ports;
using System.Net;
using System.Linq;
using System.Reflection;
using Module = MixConfigurator.Modules.Module;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using MixConfigurator.Communication;
using MixConfigurator.Modules;
using Xunit;

namespace MixConfigurator.Tests
{
    /// <summary>
    /// Drives a module's panel as the user does, on the test run's UI thread: shown in a form,
    /// buttons clicked, fields entered and left; waits for the worker by the panel's status text.
    /// </summary>
    static class ModulePanel
    {
        /// <summary>Shows the panel in a form; disposing the result closes the form.</summary>
        public static IDisposable Show(Module module)
        {
            // The form is built and shown on the UI thread, with the module's whole control tree
            // added to it.
            Form form = Ui.Do(() =>
            {
                var f = new Form();
                f.Controls.Add(module.getControls());
                f.Show();
                return f;
            });
            // The using block that holds the Closer disposes the form on the UI thread, which
            // closes it along with its child controls.
            return new Closer(form);
        }

        sealed class Closer : IDisposable
        {
            readonly Form form;
            public Closer(Form form) => this.form = form;
            public void Dispose() => Ui.Do(form.Dispose);
        }

        public static T Find<T>(Module module, string name) where T : Control
        {
            // Controls.Find with true searches all nested controls. A missing name throws on [0]
            // and a control of another type throws on the cast, so a renamed control fails the
            // test at once.
            return Ui.Do(() => (T)module.getControls().Controls.Find(name, true)[0]);
        }

        /// <summary>Text of the named control, read on the UI thread.</summary>
        public static string Text(Module module, string name) => Ui.Do(() => Find<Control>(module, name).Text);

        /// <summary>Clicks a toolbar button and waits until the status reads <paramref name="expected"/>.</summary>
        public static void Click(Module module, string button, string expected)
        {
            var status = Find<Label>(module, "moduleStatus");
            Ui.Do(() =>
            {
                // Clearing the status first means any non-empty text after the click comes from
                // this click, not from an earlier one.
                status.Text = "";
                Find<Button>(module, button).PerformClick();
            });
            // Ui.Wait polls until the worker sets a status. The assert then compares that first
            // status with the expected one, so an error status fails here.
            Ui.Wait(() => status.Text != "");
            Assert.Equal(expected, Ui.Do(() => status.Text));
        }

        /// <summary>Waits for the message box the panel opens and answers it.</summary>
        public static void Answer(DialogResult answer)
        {
            // The message box is found by its runtime type name, MessageBoxForm, among the visible
            // open forms.
            Func<Form> box = () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
            Assert.True(Ui.Wait(() => box() != null));
            // Setting DialogResult on a modal form closes it and hands that value back to the code
            // that showed the box.
            Ui.Start(() => box().DialogResult = answer);
        }

        /// <summary>Raises Enter or Leave on a control, as focus moving in and out does.</summary>
        public static void Focus(Control control, bool enter)
        {
            // OnEnter and OnLeave are protected members of Control, so they are reached by
            // reflection with NonPublic | Instance. This raises the events even when the test form
            // has no real keyboard focus.
            Ui.Do(() => typeof(Control).GetMethod(enter ? "OnEnter" : "OnLeave", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { EventArgs.Empty }));
        }

        /// <summary>Types a value into a field: Enter, new text, Leave.</summary>
        public static void Edit(Module module, string name, string text)
        {
            var box = Find<TextBox>(module, name);
            Focus(box, true);
            Ui.Do(() => box.Text = text);
            Focus(box, false);
        }

        /// <summary>Selects the tab holding the named control, so online polling reads that page.</summary>
        public static void ShowPageOf(Module module, string name)
        {
            Ui.Do(() =>
            {
                // The walk climbs Parent until it meets a TabPage, so the named control must lie
                // inside one.
                Control c = Find<Control>(module, name);
                while (!(c is TabPage)) c = c.Parent;
                var tabs = (TabControl)c.Parent;
                tabs.SelectedTab = (TabPage)c;
            });
        }
    }

    /// <summary>
    /// Serves one 2D at Modbus address 2 on the B end of a pseudo-terminal pair. The configurator's
    /// Modbus object opens the A end at 115200 baud, 8 data bits, even parity and one stop bit.
    /// </summary>
    public sealed class RtuModules : IDisposable
    {
        public readonly PtyPair Pty = new PtyPair();
        public readonly DeviceSet Devices = DeviceSet.Parse(new[] { "2:2D" });
        public readonly ModbusRtuServer Server;
        public readonly Modbus Mb = new Modbus();

        public RtuModules()
        {
            Server = new ModbusRtuServer(Devices, Pty.B);
            Server.Start();
            Mb.SetPortParams(Pty.A, 115200, 8, Parity.Even, StopBits.One);
        }

        public void Dispose()
        {
            // The client port is closed first, then the server is stopped, and last the pair both
            // used is released.
            Mb.Close();
            Server.Dispose();
            Pty.Dispose();
        }
    }

    public class ModuleRtuTests : IClassFixture<RtuModules>
    {
        readonly RtuModules link;

        public ModuleRtuTests(RtuModules link)
        {
            this.link = link;
        }

        [Fact]
        public void PollingLeavesAFieldBeingEditedAlone()
        {
            Unit unit = link.Devices.Find(2);
            // 3 is the value the first full read puts into LLC_OFFSET_ZONE_2.
            unit.Registers[477] = 3;
            var module = Ui.Do(() => new Module2D(2, link.Mb));
            using (ModulePanel.Show(module))
            {
                ModulePanel.Click(module, "readFromDevice", "Read from device");
                var offset = ModulePanel.Find<TextBox>(module, "LLC_OFFSET_ZONE_2");
                ModulePanel.ShowPageOf(module, "LLC_OFFSET_ZONE_2");
                // Enter is raised and the text changed, but Leave never is, so the field stays in
                // the middle of an edit while polling runs.
                ModulePanel.Focus(offset, true);
                Ui.Do(() => offset.Text = "4");
                // The device now disagrees with both fields: 9 for the edited offset and 21 for
                // the untouched setpoint.
                unit.Registers[477] = 9;
                unit.Registers[488] = 21;                // LLC_SETPOINT_ZONE_1, same page, not edited
                var setpoint = ModulePanel.Find<TextBox>(module, "LLC_SETPOINT_ZONE_1");
                Ui.Do(() => ModulePanel.Find<CheckBox>(module, "onlineSwitch").Checked = true);
                // Seeing 21 in the setpoint shows that at least one poll of this page has run;
                // only then is the worker stopped.
                Ui.Wait(() => setpoint.Text == "21");
                Ui.Do(module.forceStopWorker);
                Assert.True(Ui.Wait(() => ModulePanel.Text(module, "moduleStatus") == "Offline: polling stopped"));
                Assert.Equal("21", Ui.Do(() => setpoint.Text));
                // The offset must keep the typed 4 rather than the device's 9.
                Assert.Equal("4", Ui.Do(() => offset.Text));
            }
        }
    }

    /// <summary>
    /// Six units sit behind one Modbus TCP server on a free loopback port. Tcp is a single TCP
    /// object that every test in ModuleTcpTests passes to its modules.
    /// </summary>
    public sealed class TcpModules : IDisposable
    {
        /// <summary>
        /// Units 2 and 3 are the source and target of the settings test, 4, 5 and 6 serve the LP,
        /// FCU and 8U-IP tests, and unit 1 is used by two tests.
        /// </summary>
        public readonly DeviceSet Devices = DeviceSet.Parse(new[] { "1:8U", "2:8U", "3:8U", "4:LP", "5:FCU", "6:8U-IP" });
        public readonly ModbusTcpServer Server;
        public readonly TCP Tcp = new TCP();

        public TcpModules()
        {
            Server = new ModbusTcpServer(Devices, new IPEndPoint(IPAddress.Loopback, 0));
            Server.Start();
            Tcp.IpAddress = "127.0.0.1";
            Tcp.Port = Server.Port;
        }

        public void Dispose() => Server.Dispose();
    }

    public class ModuleTcpTests : IClassFixture<TcpModules>
    {
        readonly TcpModules link;

        public ModuleTcpTests(TcpModules link)
        {
            this.link = link;
        }

        [Fact]
        public void FullReadFillsThePanelAndAnEditIsWritten()
        {
            Unit unit = link.Devices.Find(1);
            // -55 tenths is stored as its two's-complement pattern 0xFFC9 (65481) and must show as
            // -5.5 °C.
            unit.Registers[0x5E] = unchecked((ushort)-55);  // UI0_TEMP, s16, tenths
            // 70000 is 0x11170: the low word 0x1170 (4464) goes in register 3 and the high word 1
            // in register 4.
            unit.Registers[3] = 70000 & 0xFFFF;             // RECEIVED_FRAMES_COUNTER, u32, low word first
            unit.Registers[4] = 70000 >> 16;
            var module = Ui.Do(() => new Module8U(1, link.Tcp));
            using (ModulePanel.Show(module))
            {
                ModulePanel.Click(module, "readFromDevice", "Read from device");
                Assert.Equal("-5.5 °C", ModulePanel.Text(module, "UI0Temperature"));
                Assert.Equal("70000", ModulePanel.Text(module, "RECEIVED_FRAMES_COUNTER"));

                ModulePanel.Edit(module, "response", "25");
                ModulePanel.Click(module, "writeToDevice", "Written to device");
                Assert.Equal(25, unit.Registers[0x8B]);

                // Offline, Reload Settings writes the pending edit first and reloads after it.
                var statuses = new System.Collections.Generic.List<string>();
                Label status = ModulePanel.Find<Label>(module, "moduleStatus");
                Ui.Do(() =>
                {
                    // The status is cleared before the handler is attached, so the list holds only
                    // what the reload sequence sets.
                    status.Text = "";
                    status.TextChanged += (s, e) => statuses.Add(status.Text);
                });
                ModulePanel.Edit(module, "response", "30");
                ModulePanel.ShowPageOf(module, "reloadSettings");
                // The click runs through Ui.Start because it opens a confirmation message box,
                // which ModulePanel.Answer must find and answer.
                Ui.Start(() => ModulePanel.Find<Button>(module, "reloadSettings").PerformClick());
                ModulePanel.Answer(DialogResult.Yes);
                // The test waits for both statuses, then checks their exact order: the pending
                // edit is written before the reload.
                Assert.True(Ui.Wait(() => statuses.Contains("Settings reloaded") && statuses.Contains("Written to device")));
                Assert.Equal(new[] { "Written to device", "Settings reloaded" }, statuses);
                Assert.Equal(30, unit.Registers[0x8B]);
            }
        }

        [Fact]
        public void SettingsSavedFromOneModuleLoadIntoAFreshOne()
        {
            // The GUID makes the file name unique, and the file is deleted once it has been
            // loaded.
            string file = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N") + ".xml");
            link.Devices.Find(2).Registers[0x8B] = 40;      // RESPONSE_DELAY
            link.Devices.Find(2).Registers[0x9E] = 7;       // UI1_FILTER_CFG
            var source = Ui.Do(() => new Module8U(2, link.Tcp));
            var target = Ui.Do(() => new Module8U(3, link.Tcp));
            using (ModulePanel.Show(source))
            using (ModulePanel.Show(target))
            {
                ModulePanel.Click(source, "readFromDevice", "Read from device");
                Ui.Do(() =>
                {
                    // The values read from unit 2 go to the file and come back into the target,
                    // which has never read its own unit 3.
                    source.saveSettingsToFile(file);
                    target.loadSettingsFromFile(file);
                });
                File.Delete(file);
                Assert.Equal("40", ModulePanel.Text(target, "response"));
                // The write must carry both loaded values into unit 3, including UI1_FILTER_CFG,
                // whose panel text is not checked here.
                ModulePanel.Click(target, "writeToDevice", "Written to device");
                Assert.Equal(40, link.Devices.Find(3).Registers[0x8B]);
                Assert.Equal(7, link.Devices.Find(3).Registers[0x9E]);
            }
        }

        [Fact]
        public void BiasingTickedOnAnIpModuleIsWritten()
        {
            Unit unit = link.Devices.Find(6);
            unit.Registers[0] = 94 | 60 << 8;               // 8U-IP, firmware 6.0
            unit.Registers[0x88] = 2;                       // STOP_BITS: two, biasing off
            var module = Ui.Do(() => new Module8UIP(6, link.Tcp));
            using (ModulePanel.Show(module))
            {
                ModulePanel.Click(module, "readFromDevice", "Read from device");
                var biasing = ModulePanel.Find<CheckBox>(module, "RS485_BIASING");
                // Ticking, unticking and ticking again ends on ticked, and that final state is
                // what must be written.
                Ui.Do(() => biasing.Checked = true);
                Ui.Do(() => biasing.Checked = false);
                Ui.Do(() => biasing.Checked = true);
                ModulePanel.Click(module, "writeToDevice", "Written to device");
                // 0x102 is the stop-bit value 2 kept, with bit 8 (0x100) added for biasing.
                Assert.Equal(0x102, unit.Registers[0x88]);
            }
        }

        [Fact]
        public void LpReadsItsNamesWritesAnEditAndSavesIt()
        {
            Unit unit = link.Devices.Find(4);
            // Each register holds two characters, high byte first: 'H' << 8 | 'A' is 0x4841.
            unit.Registers[0x135] = 'H' << 8 | 'A';        // TEMPERATURE_NAME "HALL", each register high byte first
            unit.Registers[0x136] = 'L' << 8 | 'L';
            unit.Registers[0x10] = 960;                     // BOUD_RATE, baud / 10
            var module = Ui.Do(() => new ModuleLP(4, link.Tcp));
            using (ModulePanel.Show(module))
            {
                ModulePanel.Click(module, "readFromDevice", "Read from device");
                Assert.Equal("HALL", ModulePanel.Text(module, "TEMPERATURE_NAME"));

                // The name is typed in lower case and is three letters long.
                ModulePanel.Edit(module, "TEMPERATURE_NAME", "hal");
                ModulePanel.Edit(module, "baudrate", "9600x");   // not a number: the old text stays, nothing is written
                ModulePanel.Click(module, "writeToDevice", "Written to device");
                // The device must receive "HAL" upper-cased: 0x135 keeps 'H' and 'A', and 0x136
                // holds 'L' with a zero low byte, 0x4C00.
                Assert.Equal('H' << 8 | 'A', unit.Registers[0x135]);
                Assert.Equal('L' << 8, unit.Registers[0x136]);
                // The rejected text is replaced by the 960 from the last read, and the register
                // keeps 960, which is 9600 baud.
                Assert.Equal("960", ModulePanel.Text(module, "baudrate"));
                Assert.Equal(960, unit.Registers[0x10]);

                // Saved and loaded again, the edited name is the same.
                string file = Path.Combine(Path.GetTempPath(), "lp-" + Guid.NewGuid().ToString("N") + ".xml");
                Ui.Do(() =>
                {
                    module.saveSettingsToFile(file);
                    module.loadSettingsFromFile(file);
                });
                File.Delete(file);
                // After the round trip through the file, the name comes back as "HAL", not as the
                // typed "hal".
                Assert.Equal("HAL", ModulePanel.Text(module, "TEMPERATURE_NAME"));
            }
        }

        [Fact]
        public void FcuReadsAndWritesTheValueLoadedFromAFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "fcu-" + Guid.NewGuid().ToString("N") + ".xml");
            Unit unit = link.Devices.Find(5);
            unit.Registers[20] = 55;                        // REPLY_DELAY
            var module = Ui.Do(() => new ModuleFCU(5, link.Tcp));
            using (ModulePanel.Show(module))
            {
                ModulePanel.Click(module, "readFromDevice", "Read from device");
                Ui.Do(() => module.saveSettingsToFile(file));
                // The saved XML is edited by a plain string replace on the REPLY_DELAY value
                // element. If the saved format differs, nothing matches and the 77 asserted below
                // fails.
                File.WriteAllText(file, File.ReadAllText(file).Replace("<Value Key=\"REPLY_DELAY\">55<", "<Value Key=\"REPLY_DELAY\">77<"));
                Ui.Do(() => module.loadSettingsFromFile(file));
                File.Delete(file);
                Assert.Equal("77", ModulePanel.Text(module, "response"));
                ModulePanel.Click(module, "writeToDevice", "Written to device");
                // Register 20 receiving 77 shows that Write sends the loaded value, not the 55
                // that was read.
                Assert.Equal(77, unit.Registers[20]);
            }
        }

        [Fact]
        public void SensorChosenInTheConfigureDialogIsWritten()
        {
            Unit unit = link.Devices.Find(1);
            var module = Ui.Do(() => new Module8U(1, link.Tcp));
            using (ModulePanel.Show(module))
            {
                ModulePanel.Click(module, "readFromDevice", "Read from device");
                // The click runs through Ui.Start because UI0Cfg opens the UIConfig dialog, and
                // the test must reach that dialog while it is shown.
                Ui.Start(() => ((Button)module.getControls().Controls.Find("UI0Cfg", true)[0]).PerformClick());
                Assert.True(Ui.Wait(() => Application.OpenForms.OfType<UIConfig>().Any(f => f.Visible)));
                UIConfig dialog = Ui.Do(() => Application.OpenForms.OfType<UIConfig>().Single());
                Ui.Do(() =>
                {
                    // PT1000 with the ticked checkbox must end up as 16 | 0x80 = 144 in register
                    // 0x96.
                    dialog.comboBox1.SelectedItem = "PT1000";
                    dialog.checkBox1.Checked = true;
                });
                Ui.Start(() => dialog.AcceptButton.PerformClick());
                // The label showing PT1000 proves the dialog's choice was applied to the panel
                // before Write is clicked.
                Assert.True(Ui.Wait(() => ModulePanel.Text(module, "UI0CfgLbl") == "PT1000"));
                ModulePanel.Click(module, "writeToDevice", "Written to device");
                Assert.Equal(16 | 0x80, unit.Registers[0x96]);    // UI1_TEMP_CFG: PT1000 with bit 7
            }
        }
    }

    /// <summary>
    /// There is no class fixture here: xUnit builds a new instance for each test, so each test gets
    /// its own server, client and port.
    /// </summary>
    public class ModuleBacnetTests : IDisposable
    {
        readonly BacnetIpServer server;
        readonly BacnetClient client;
        readonly BacnetAddress address;

        /// <summary>An 8U-IP with firmware 5.6 (the network properties' version) at 127.0.0.2.</summary>
        public ModuleBacnetTests()
        {
            // The free UDP port is found the same way as in FamilyStandIns.
            int port;
            using (var probe = new System.Net.Sockets.UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            DeviceSet devices = DeviceSet.Parse(new[] { "1:8U-IP" });
            // TypeId | 56 << 8 keeps the unit's own type in the low byte and sets firmware 5.6 in
            // the high byte.
            devices.First.Registers[0] = (ushort)(devices.First.TypeId | 56 << 8);
            server = new BacnetIpServer(devices, new IPEndPoint(IPAddress.Parse("127.0.0.2"), port));
            server.Start();
            client = new BacnetClient(new BacnetIpUdpProtocolTransport(port, false, false, 1472, "127.0.0.1"), 1000, 3);
            client.Start();
            address = new BacnetAddress(BacnetAddressTypes.IP, 0, new byte[] { 127, 0, 0, 2, (byte)(port >> 8), (byte)port });
        }

        public void Dispose()
        {
            client.Dispose();
            server.Dispose();
        }

        [Fact]
        public void FullReadFillsThePanelAndAnEditIsWritten()
        {
            var module = Ui.Do(() => new Module8UIP(new BacNode(address, 1), client));
            using (ModulePanel.Show(module))
            {
                ModulePanel.Click(module, "readFromDevice", "Read from device");
                // 80 is the port the device reports before any edit.
                Assert.Equal("80", ModulePanel.Text(module, "HTTP_PORT"));
                ModulePanel.Edit(module, "HTTP_PORT", "8080");
                ModulePanel.Click(module, "writeToDevice", "Written to device");
            }
            // A fresh module must read 8080 back, so the value was stored by the server and not
            // only kept in the first panel.
            var fresh = Ui.Do(() => new Module8UIP(new BacNode(address, 1), client));
            using (ModulePanel.Show(fresh))
            {
                ModulePanel.Click(fresh, "readFromDevice", "Read from device");
                Assert.Equal("8080", ModulePanel.Text(fresh, "HTTP_PORT"));
            }
        }
    }

    public class ModuleUsbTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own temporary directory, which Dispose removes along with its
        /// contents.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "usb-" + Guid.NewGuid().ToString("N"));
        readonly USB usb = new USB();
        readonly UsbDevice device;

        public ModuleUsbTests()
        {
            Directory.CreateDirectory(dir);
            // The device path is a file name inside that directory, and the UsbDevice serves a 2D
            // at address 1 on that path.
            usb.usbHidPort.DevicePath = Path.Combine(dir, "device");
            device = new UsbDevice(new Unit(1, "2D"), usb.usbHidPort.DevicePath);
            device.Start();
            // CheckDevicePresent is called only after the device has been started on the path.
            usb.CheckDevicePresent();
        }

        public void Dispose()
        {
            device.Dispose();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FullReadFillsThePanelAndAnEditIsWritten()
        {
            // 61 s is 0 h, 1 min and 1 s, shown as 00:01:01.
            device.Unit.Registers[11] = 61;                          // LIVE_TIME, u32
            // -1 is stored as 0xFFFF and must read back as -1, so the field is treated as signed.
            device.Unit.Registers[477] = unchecked((ushort)-1);      // LLC_OFFSET_ZONE_2, s16
            var module = Ui.Do(() => new Module2D(usb));
            using (ModulePanel.Show(module))
            {
                ModulePanel.Click(module, "readFromDevice", "Read from device");
                Assert.Equal("00:01:01", ModulePanel.Text(module, "LIVE_TIME"));
                Assert.Equal("-1", ModulePanel.Text(module, "LLC_OFFSET_ZONE_2"));
                ModulePanel.Edit(module, "LLC_OFFSET_ZONE_2", "6");
                ModulePanel.Click(module, "writeToDevice", "Written to device");
                Assert.Equal(6, device.Unit.Registers[477]);
            }
        }
    }
}
