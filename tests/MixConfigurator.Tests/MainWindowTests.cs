/*
 * Drives MainWindow end to end through WindowUnderTest: each fact opens a window on the shared UI
 * thread, clicks its toolbar buttons and context-menu items, answers the dialogs and message boxes
 * they open, and checks tree node texts, module panels and the commands the in-process device
 * servers record in their DeviceSet. The small static helpers wrap dialog sequences that repeat,
 * such as adding a module by hand or answering a discovery range. Every server is started before
 * the window talks to it, and each dialog is awaited with Dialog before it is filled. Tests that
 * change the shared Settings.Default put the old values back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using DeviceStandIn;
using MixConfigurator.Widgets;
using Xunit;

namespace MixConfigurator.Tests
{
    /// <summary>
    /// The window's jobs from its start, against the device stand-in.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Indices of the five root nodes in the tree's order, as StartsWithFiveRootsAndMenus
        /// asserts; every Tree.Nodes[root] lookup below depends on this order.
        /// </summary>
        const int RS485 = 0, TCP = 1, MSTP = 2, IP = 3, USB = 4;

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each call names a new file and
        /// tests never share one.
        /// </summary>
        static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), "window-" + Guid.NewGuid().ToString("N") + extension);

        internal static int FreePort()
        {
            // Port 0 asks the system for any free loopback port; the listener is stopped at once,
            // so the returned number is a port that was free at the time of the call.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// An RS485 root gets the RS485 add item and any other root the TCP one. The IP and port
        /// fields are only filled when an IP is given, as for the TCP root.
        /// </summary>
        static void AddModbus(WindowUnderTest ui, int root, string device, string address, string ip = null, string port = null)
        {
            ui.Menu(ui.Node(root), root == RS485 ? "Add Modbus RS485 Module" : "Add Modbus TCP Module");
            var dialog = ui.Dialog<AddModule>();
            ui.Choose(dialog, "deviceTypeCombo", device);
            ui.Fill(dialog, "moduleAddressTextBox", address);
            if (ip != null)
            {
                ui.Fill(dialog, "IPAddressTextBox", ip);
                ui.Fill(dialog, "PortTextBox", port);
            }
            // Counted before OK is pressed, because Ok returns without waiting and the node is
            // added later; the wait then knows exactly one new node has appeared.
            int before = ui.Devices(root).Length;
            ui.Ok(dialog);
            ui.WaitUntil(() => ui.Tree.Nodes[root].Nodes.Count == before + 1);
        }

        static void AddBacnet(WindowUnderTest ui, int root, string device, string id, string mac = null, string ip = null)
        {
            // An MSTP root gets the MSTP add item and any other root the IP one; the mac and ip
            // fields are filled only when given.
            ui.Menu(ui.Node(root), root == MSTP ? "Add BACnet MSTP Module" : "Add BACnet IP Module");
            var dialog = ui.Dialog<AddBacnetModule>();
            ui.Choose(dialog, "deviceTypeCombo", device);
            ui.Fill(dialog, "idTextBox", id);
            if (mac != null)
                ui.Fill(dialog, "macTextBox", mac);
            if (ip != null)
                ui.Fill(dialog, "ipTextBox", ip);
            int before = ui.Devices(root).Length;
            ui.Ok(dialog);
            ui.WaitUntil(() => ui.Tree.Nodes[root].Nodes.Count == before + 1);
        }

        [Fact]
        public void StartsWithFiveRootsAndMenus()
        {
            using (var ui = new WindowUnderTest())
            {
                Assert.Equal(new[] { "Modbus RS485", "Modbus TCP", "BACnet MSTP", "BACnet IP", "USB" }, ui.Do(() => ui.Tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                // MenuItems opens the menu with no item to click, so only the texts are read, in
                // menu order.
                Assert.Equal(new[] { "Discover Modbus RS485 Modules", "Add Modbus RS485 Module", "Configure Connection" }, ui.MenuItems(ui.Node(RS485)));
                Assert.Equal(new[] { "Start BACnet IP Transmission", "Discover BACnet IP Devices", "Add BACnet IP Module", "Stop BACnet IP Transmission", "Configure Connection" }, ui.MenuItems(ui.Node(IP)));
            }
        }

        [Fact]
        public void ModulesAddedByHandSaveAndReloadIntoTheSameTree()
        {
            string file = TempFile(".cfg");
            using (var ui = new WindowUnderTest())
            {
                AddModbus(ui, RS485, "8U", "5");
                AddModbus(ui, TCP, "8U-IP", "1", "127.0.0.1", "1502");
                AddBacnet(ui, MSTP, "8U-IP", "826005", mac: "5");
                AddBacnet(ui, IP, "4TO-H-IP", "826001", ip: "127.0.0.2");
                // SelectMany over roots 0 to 3 flattens the devices of the four non-USB roots in
                // root order. The expected texts show each format: RS485 "type (address)", TCP
                // "type (ip:port, address)", BACnet "type (id:mac or ip)".
                var tree = Enumerable.Range(0, 4).SelectMany(ui.Devices).ToArray();
                Assert.Equal(new[] { "8U (5)", "8U-IP (127.0.0.1:1502, 1)", "8U-IP (826005:5)", "4TO-H-IP (826001:127.0.0.2)" }, tree);

                // Save opens a file dialog; FileDialog types the path into its editable combo and
                // clicks Save.
                ui.Click("saveConfigurationButton");
                ui.FileDialog(file);
                // The length is checked as well as existence, since the file can exist before its
                // content is written.
                ui.WaitUntil(() => File.Exists(file) && new FileInfo(file).Length > 0);

                ui.Click("newConfigurationButton");
                // New asks for confirmation first; answering Yes lets it clear all four roots.
                Assert.Equal("Are you sure to clear configuration?", ui.Message(DialogResult.Yes));
                ui.WaitUntil(() => Enumerable.Range(0, 4).All(i => ui.Tree.Nodes[i].Nodes.Count == 0));

                ui.Click("loadConfigurationButton");
                ui.FileDialog(file);
                // Waits for the total of all four reloaded devices, since the roots may fill in
                // any order.
                ui.WaitUntil(() => Enumerable.Range(0, 4).Sum(i => ui.Tree.Nodes[i].Nodes.Count) == 4);
                Assert.Equal(tree, Enumerable.Range(0, 4).SelectMany(ui.Devices).ToArray());
                // Type="84" is the code the hand-written file in
                // UnidentifiedEndpointFromAFileIsIdentified gives its child that loads as an 8U.
                Assert.Contains("Type=\"84\"", File.ReadAllText(file));
            }
            File.Delete(file);
        }
    
        static void DoubleClick(WindowUnderTest ui, TreeNode node)
        {
            // Calls the window's private double-click handler directly with left-button, two-click
            // arguments, so no real mouse event is needed.
            ui.Do(() => typeof(MainWindow).GetMethod("treeView1_NodeMouseDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(ui.Window, new object[] { ui.Tree, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) }));
        }

        /// <summary>Answers InputBox's dialog with the text.</summary>
        static void Input(WindowUnderTest ui, string text)
        {
            // InputBox shows an InputForm; Dialog waits until it is visible before its field is
            // filled.
            var dialog = ui.Dialog<MixConfigurator.Widgets.Components.InputForm>();
            ui.Fill(dialog, "valueTextBox", text);
            ui.Ok(dialog);
        }

        static void DiscoverAddresses(WindowUnderTest ui, string start, string stop)
        {
            // The range dialog of a Modbus address discovery; with devices at 1 and 2, a range of
            // 1 to 3 finds 2, as the RS485 test asserts.
            var range = ui.Dialog<DiscoverModbusDevices>();
            ui.Fill(range, "startTextBox", start);
            ui.Fill(range, "stopTextBox", stop);
            ui.Ok(range);
        }

        [Fact]
        public void Rs485ConfiguredDiscoveredAndWorkedOn()
        {
            // Settings.Default is shared by every test and persisted; the old port and baud are
            // kept so the finally block can restore and save them.
            var settings = MixConfigurator.Properties.Settings.Default;
            string port = settings.ModbusRsComPort, baud = settings.ModbusRsBaudrate;
            var devices = DeviceSet.Parse(new[] { "1:8U", "2:2D" });
            // End A of the pair is given to the window as its COM port and end B is served by the
            // RTU server, so the window's traffic reaches the server.
            using (var pty = new PtyPair())
            using (var server = new ModbusRtuServer(devices, pty.B))
            using (var ui = new WindowUnderTest())
            {
                server.Start();
                try
                {
                    // OK in ConfigureConnection writes the new values into the settings, as the
                    // assert after it checks.
                    ui.Click("configurePortButton");
                    var cc = ui.Dialog<ConfigureConnection>();
                    ui.Fill(cc, "ModbusRsComPort", pty.A);
                    ui.Fill(cc, "ModbusRsBaudrate", "9600");
                    ui.Ok(cc);
                    ui.WaitUntil(() => !cc.Visible);
                    Assert.Equal(pty.A, settings.ModbusRsComPort);

                    ui.Menu(ui.Node(RS485), "Discover Modbus RS485 Modules");
                    // Discovery first shows a message box that must be answered before the range
                    // dialog opens; its text is not checked.
                    ui.Message();
                    DiscoverAddresses(ui, "1", "3");
                    Assert.Equal("Discover action finished. Found 2 devices.", ui.Message());
                    ui.WaitUntil(() => ui.Tree.Nodes[RS485].Nodes.Count == 2);
                    Assert.Equal(new[] { "8U (1)", "2D (2)" }, ui.Devices(RS485));

                    // The 2D's panel: shown by a double-click, then read from the device.
                    var node = ui.Node(RS485, 1);
                    DoubleClick(ui, node);
                    // The node's Tag holds a ModuleTag; its module owns the panel that the
                    // double-click puts in the window.
                    var module = ((ModuleTag)node.Tag).getModule();
                    var panel = module.getControls();
                    // The panel must sit in Panel2 of splitContainer1, and the window title must
                    // begin with the module's name, interface and address.
                    Assert.True(ui.Do(() => ui.Get<SplitContainer>("splitContainer1").Panel2.Controls.Contains(panel)));
                    Assert.StartsWith(module.GetDeviceNameWithInterfaceAndAddress(), ui.Do(() => ui.Window.Text));
                    // The click is awaited on the UI thread, but reading runs later, so the status
                    // text is waited for before it is compared.
                    ui.Do(() => ((Button)panel.Controls.Find("readFromDevice", true).Single()).PerformClick());
                    var status = panel.Controls.Find("moduleStatus", true).Single();
                    ui.WaitUntil(() => status.Text != "");
                    Assert.Equal("Read from device", ui.Do(() => status.Text));

                    ui.Menu(node, "Reload Settings");
                    // The menu item sends RELOAD_SETTINGS to the 2D at address 2; the server
                    // records each command it receives in that device's Commands.
                    ui.WaitUntil(() => devices.Find(2).Commands.Contains((ushort)MainWindow.SpecialCommands.RELOAD_SETTINGS));

                    // Address 1 is changed to 7 through an InputBox; both the node text and the
                    // module's Address must follow.
                    ui.Menu(ui.Node(RS485, 0), "Change Address");
                    Input(ui, "7");
                    ui.WaitUntil(() => ui.Devices(RS485).Contains("8U (7)"));
                    Assert.Equal(7, ui.Do(() => ((ModuleTag)ui.Tree.Nodes[RS485].Nodes.Cast<TreeNode>().Single(n => n.Text == "8U (7)").Tag).getModule().Address));

                    ui.Menu(node, "Delete");
                    ui.WaitUntil(() => ui.Tree.Nodes[RS485].Nodes.Count == 1);
                    // Deleting the 2D drops the count from 2 to 1 and also removes its panel from
                    // Panel2.
                    Assert.False(ui.Do(() => ui.Get<SplitContainer>("splitContainer1").Panel2.Controls.Contains(module.getControls())));
                }
                finally
                {
                    // Saved again so later tests and later runs see the port and baud as they
                    // were.
                    settings.ModbusRsComPort = port;
                    settings.ModbusRsBaudrate = baud;
                    settings.Save();
                }
            }
        }

        [Fact]
        public void TcpScanGatewayDiscoveryAndEndpointEdits()
        {
            // Device 1 is the 8U-IP gateway; devices 2 and 3 are reached through it by Modbus
            // address.
            var devices = DeviceSet.Parse(new[] { "1:8U-IP", "2:8U", "3:4TO-H" });
            using (var server = new ModbusTcpServer(devices, new IPEndPoint(IPAddress.Loopback, 0)))
            {
                server.Start();
                // An endpoint that accepts connections but never answers is listed unidentified.
                var silent = new TcpListener(IPAddress.Loopback, server.Port + 1);
                silent.Start();
                using (var ui = new WindowUnderTest())
                {
                    ui.Menu(ui.Node(TCP), "Discover Modbus TCP Modules");
                    var range = ui.Dialog<ModbusIPAddressRange>();
                    // Only the port range is filled; the dialog's IP range is left as it opens.
                    ui.Fill(range, "startPortTextBox", server.Port.ToString());
                    ui.Fill(range, "stopPortTextBox", (server.Port + 1).ToString());
                    ui.Ok(range);
                    // Two endpoints are found: the server, listed at address 255 before its
                    // gateway scan, and the silent listener, listed unidentified.
                    Assert.StartsWith("Operation completed. Found 2 devices", ui.Message());
                    ui.WaitUntil(() => ui.Tree.Nodes[TCP].Nodes.Count == 2);
                    Assert.Equal(new[] { $"8U-IP (127.0.0.1:{server.Port}, 255)", $"127.0.0.1:{server.Port + 1} (Unidentified)" }, ui.Devices(TCP));

                    ui.Menu(ui.Node(TCP, 0), "Discover Gateway Devices");
                    ui.Message();
                    // Addresses 1 to 3 find 3 devices: the gateway itself, whose node text changes
                    // to address 1, and two children nested under its node.
                    DiscoverAddresses(ui, "1", "3");
                    Assert.Equal("Discover action finished. Found 3 devices.", ui.Message());
                    ui.WaitUntil(() => ui.Tree.Nodes[TCP].Nodes[0].Nodes.Count == 2);
                    Assert.Equal($"8U-IP (127.0.0.1:{server.Port}, 1)", ui.Devices(TCP)[0]);
                    Assert.Equal(new[] { $"8U (127.0.0.1:{server.Port}, 2)", $"4TO-H (127.0.0.1:{server.Port}, 3)" },
                        ui.Do(() => ui.Tree.Nodes[TCP].Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));

                    var gateway = ui.Node(TCP, 0);
                    ui.Menu(gateway, "Default Settings");
                    // DEFAULT_SETTINGS goes to device 1, the gateway the node stands for.
                    ui.WaitUntil(() => devices.Find(1).Commands.Contains((ushort)MainWindow.SpecialCommands.DEFAULT_SETTINGS));

                    ui.Menu(gateway, "Change Port");
                    Input(ui, "1502");
                    ui.Menu(gateway, "Change IP");
                    Input(ui, "127.0.0.9");
                    // Both edits go through InputBox; the wait on the full text confirms that the
                    // port and the IP were both applied.
                    ui.WaitUntil(() => ui.Do(() => gateway.Text) == "8U-IP (127.0.0.9:1502, 1)");
                    // listOfTcpModules is static, so it may hold entries from other windows; the
                    // check only needs one entry with the new endpoint and this node's module.
                    Assert.Contains(MainWindow.listOfTcpModules, t => t.IpAddress == "127.0.0.9" && t.Port == 1502 && t.getModule() == ((ModuleTag)gateway.Tag).getModule());
                }
                silent.Stop();
            }
        }

        /// <summary>Starts the transmission, discovers with a one-second timeout, returns the node texts.</summary>
        internal static string[] StartAndDiscoverBacnet(WindowUnderTest ui, int root, string name)
        {
            // The name, "IP" or "MSTP", builds the menu texts and the expected messages.
            ui.Menu(ui.Node(root), $"Start BACnet {name} Transmission");
            Assert.StartsWith($"BACnet {name} transmission successfuly started", ui.Message());
            ui.Menu(ui.Node(root), $"Discover BACnet {name} Devices");
            // As with Modbus discovery, a first message box is answered before the timeout dialog
            // opens.
            ui.Message();
            var timeout = ui.Dialog<DiscoverBacnetDevicesTimeout>();
            ui.Fill(timeout, "timeoutTextBox", "1");
            ui.Ok(timeout);
            // Expects exactly two devices, so each caller gives a two-device set.
            Assert.Equal("Discover action finished. Found 2 devices.", ui.Message());
            ui.WaitUntil(() => ui.Tree.Nodes[root].Nodes.Count == 2);
            return ui.Devices(root);
        }

        static void StopBacnet(WindowUnderTest ui, int root, string name)
        {
            ui.Menu(ui.Node(root), $"Stop BACnet {name} Transmission");
            Assert.Equal($"BACnet {name} transmission stopped successfully.", ui.Message());
        }

        [Fact]
        public void BacnetIpStartDiscoverChangeIdStop()
        {
            var settings = MixConfigurator.Properties.Settings.Default;
            int port;
            // A UDP socket bound to port 0 yields a free UDP port; it is closed before the server
            // binds the same port on 127.0.0.2.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            string oldPort = settings.BacnetIpPort, modbusPort = settings.ModbusIpPort;
            settings.BacnetIpPort = port.ToString();
            // The BACnet server is given the same number as its Modbus TCP port, so module
            // commands sent over Modbus TCP reach it.
            settings.ModbusIpPort = FreePort().ToString();
            var devices = DeviceSet.Parse(new[] { "1:8U-IP", "2:4TO-H-IP" });
            using (var server = new BacnetIpServer(devices, new IPEndPoint(IPAddress.Parse("127.0.0.2"), port), int.Parse(settings.ModbusIpPort)))
            using (var ui = new WindowUnderTest())
            {
                server.Start();
                try
                {
                    Assert.Equal(new[] { "8U-IP (1:127.0.0.2)", "4TO-H-IP (2:127.0.0.3)" }, StartAndDiscoverBacnet(ui, IP, "IP"));

                    // A BACnet/IP module takes the command over Modbus TCP at its own address.
                    ui.Menu(ui.Node(IP, 0), "Reset Module");
                    // The status control is found once; the waits below read its text as the
                    // command runs.
                    var status = ((ModuleTag)ui.Node(IP, 0).Tag).getModule().getControls().Controls.Find("moduleStatus", true)[0];
                    ui.WaitUntil(() => status.Text == "Module reset");
                    Assert.Contains((ushort)MainWindow.SpecialCommands.RESET_DEVICE, devices.Find(1).Commands);
                    // A fresh free port has nothing listening, so the next command fails to
                    // connect, showing the setting is read for each command.
                    settings.ModbusIpPort = FreePort().ToString();
                    ui.Menu(ui.Node(IP, 0), "Reload Settings");
                    ui.WaitUntil(() => status.Text.StartsWith("Command failed: Error opening 127.0.0.2@"));

                    ui.Menu(ui.Node(IP, 0), "Change BACnet ID");
                    var change = ui.Dialog<ChangeBacnetId>();
                    ui.Fill(change, "idTextBox", "826001");
                    ui.Ok(change);
                    // The MAC in the message is the device's IP with the BACnet port.
                    Assert.Equal($"BACnet ID of the device with MAC Address 127.0.0.2:{port} successfully changed to 826001.", ui.Message());
                    Assert.Contains("8U-IP (826001:127.0.0.2)", ui.Devices(IP));

                    StopBacnet(ui, IP, "IP");
                }
                finally
                {
                    // Restored so later tests use the original ports.
                    settings.BacnetIpPort = oldPort;
                    settings.ModbusIpPort = modbusPort;
                }
            }
        }

        [Fact]
        public void BacnetMstpStartDiscoverStop()
        {
            var settings = MixConfigurator.Properties.Settings.Default;
            string oldPort = settings.BacnetMstpComPort;
            var devices = DeviceSet.Parse(new[] { "1:8U", "2:4TO-H" });
            using (var pty = new PtyPair())
            using (var server = new BacnetMstpServer(devices, pty.B))
            using (var ui = new WindowUnderTest())
            {
                server.Start();
                // An empty ordinary file used as the MSTP port cannot be opened as a serial port,
                // so starting fails.
                string notAPort = TempFile(".port");
                File.WriteAllText(notAPort, "");
                settings.BacnetMstpComPort = notAPort;
                try
                {
                    // A port that cannot be opened gives its error, and nothing is started.
                    ui.Menu(ui.Node(MSTP), "Start BACnet MSTP Transmission");
                    // Waits for the box titled Error in particular, then answers it.
                    ui.Dialog<Form>(f => f.GetType().Name == "MessageBoxForm" && f.Text == "Error");
                    ui.Message();
                    ui.Menu(ui.Node(MSTP), "Discover BACnet MSTP Devices");
                    // Discovering before a successful start asks to start first; No declines it.
                    Assert.StartsWith("In order to perform discover action", ui.Message(DialogResult.No));
                    // Stop still reports success though nothing was started.
                    StopBacnet(ui, MSTP, "MSTP");

                    settings.BacnetMstpComPort = pty.A;
                    // MS/TP node texts take the form "type (id:mac)".
                    Assert.Equal(new[] { "8U (1:1)", "4TO-H (2:2)" }, StartAndDiscoverBacnet(ui, MSTP, "MSTP"));
                    // An MS/TP module has no Modbus link for a command; its status says so.
                    ui.Menu(ui.Node(MSTP, 0), "Reset Module");
                    var status = ((ModuleTag)ui.Node(MSTP, 0).Tag).getModule().getControls().Controls.Find("moduleStatus", true)[0];
                    ui.WaitUntil(() => status.Text == "Not sent: BACnet MS/TP modules take no module commands");
                    StopBacnet(ui, MSTP, "MSTP");
                }
                finally
                {
                    settings.BacnetMstpComPort = oldPort;
                    File.Delete(notAPort);
                }
            }
        }

        [Fact]
        public void UsbModulePluggedInAndOut()
        {
            string path = TempFile(".usb");
            // The variable names the path at which the UsbDevice presents its device; the window
            // adds a USB node while that device is running and removes it once disposed.
            Environment.SetEnvironmentVariable("USBHID_DEVICE", path);
            try
            {
                using (var ui = new WindowUnderTest())
                {
                    var device = new UsbDevice(DeviceSet.Parse(new[] { "1:8U" }).First, path);
                    device.Start();
                    ui.WaitUntil(() => ui.Tree.Nodes[USB].Nodes.Count == 1);
                    Assert.Equal(new[] { "8U" }, ui.Devices(USB));
                    device.Dispose();
                    ui.WaitUntil(() => ui.Tree.Nodes[USB].Nodes.Count == 0);
                }
            }
            finally
            {
                // Cleared so later tests start no USB device.
                Environment.SetEnvironmentVariable("USBHID_DEVICE", null);
            }
        }

        [Fact]
        public void UnidentifiedEndpointFromAFileIsIdentified()
        {
            var devices = DeviceSet.Parse(new[] { "1:8U-IP", "2:8U" });
            string file = TempFile(".cfg");
            using (var server = new ModbusTcpServer(devices, new IPEndPoint(IPAddress.Loopback, 0)))
            using (var ui = new WindowUnderTest())
            {
                server.Start();
                // As saved, with a gateway child found earlier.
                File.WriteAllText(file, $"<Configuration><ModbusTCP Type=\"Unidentified\" IP=\"127.0.0.1\" Port=\"{server.Port}\"><Child Type=\"84\" ModbusAddress=\"2\" /></ModbusTCP></Configuration>");
                ui.Click("loadConfigurationButton");
                ui.FileDialog(file);
                ui.WaitUntil(() => ui.Tree.Nodes[TCP].Nodes.Count == 1);
                Assert.Equal($"8U (127.0.0.1:{server.Port}, 2)", ui.Do(() => ui.Tree.Nodes[TCP].Nodes[0].Nodes.Cast<TreeNode>().Single().Text));
                // An unidentified endpoint offers only these three items in its menu.
                Assert.Equal(new[] { "Identify Device And Discover Gateway Devices", "Delete", "Configure Connection" }, ui.MenuItems(ui.Node(TCP, 0)));

                ui.Menu(ui.Node(TCP, 0), "Identify Device And Discover Gateway Devices");
                ui.Message();
                // Addresses 1 and 2 are both found: the gateway at 1 and the child at 2.
                DiscoverAddresses(ui, "1", "2");
                Assert.Equal("Discover action finished. Found 2 devices.", ui.Message());
                // A Tag on the node marks it identified; exactly one child means the child from
                // the file is not added twice.
                ui.WaitUntil(() => ui.Tree.Nodes[TCP].Nodes[0].Tag != null && ui.Tree.Nodes[TCP].Nodes[0].Nodes.Count == 1);
                Assert.Equal($"8U-IP (127.0.0.1:{server.Port}, 1)", ui.Devices(TCP).Single());
            }
            File.Delete(file);
        }

        [Fact]
        public void HarmlessMistakesGiveTheCodesMessages()
        {
            var settings = MixConfigurator.Properties.Settings.Default;
            using (var ui = new WindowUnderTest())
            {
                // Cancel is started, not awaited, like Ok, so a modal dialog cannot block the
                // caller.
                Action<Form> cancel = dialog => ui.Start(() => ((Button)dialog.Controls.Find("cancelButton", true).Single()).PerformClick());
                ui.Menu(ui.Node(RS485), "Add Modbus RS485 Module");
                // OK without choosing a device type.
                ui.Ok(ui.Dialog<AddModule>());
                // The box is shown once the wait form is gone.
                ui.Dialog<Form>(f => f.GetType().Name == "MessageBoxForm");
                Assert.Empty(ui.Do(() => Application.OpenForms.OfType<WaitForm>().ToList()));
                Assert.Equal("Unable to add unspecified device.", ui.Message());

                ui.Menu(ui.Node(TCP), "Add Modbus TCP Module");
                var modbus = ui.Dialog<AddModule>();
                ui.Choose(modbus, "deviceTypeCombo", "8U-IP");
                ui.Fill(modbus, "PortTextBox", "abc");
                ui.Ok(modbus);
                Assert.Equal("The port must be a number.", ui.Message());
                // A failed validation leaves the dialog open, so it has to be cancelled.
                Assert.True(ui.Do(() => modbus.Visible));
                cancel(modbus);

                string timeout = settings.ModbusTCPTimeout;
                ui.Click("configurePortButton");
                var connection = ui.Dialog<ConfigureConnection>();
                ui.Fill(connection, "ModbusTCPTimeout", "abc");
                ui.Ok(connection);
                Assert.Equal("\"Modbus TCP timeout [ms]\" must be a number.", ui.Message());
                Assert.True(ui.Do(() => connection.Visible));
                cancel(connection);
                ui.WaitUntil(() => !connection.Visible);
                // Cancel must leave the setting as it was before the invalid input.
                Assert.Equal(timeout, settings.ModbusTCPTimeout);

                ui.Menu(ui.Node(IP), "Add BACnet IP Module");
                var bacnet = ui.Dialog<AddBacnetModule>();
                ui.Choose(bacnet, "deviceTypeCombo", "8U-IP");
                ui.Fill(bacnet, "idTextBox", "5");
                ui.Fill(bacnet, "ipTextBox", "300.1.1.1");
                ui.Ok(bacnet);
                Assert.Equal("Please choose proper IP Address.", ui.Message());
                AddBacnet(ui, IP, "8U-IP", "5", ip: "127.0.0.2");
                // Before the transmission is started, the ID cannot be changed.
                ui.Menu(ui.Node(IP, 0), "Change BACnet ID");
                var change = ui.Dialog<ChangeBacnetId>();
                ui.Fill(change, "idTextBox", "6");
                ui.Ok(change);
                Assert.Equal("BACnet ID change failed.", ui.Message());

                string oldIp = settings.BacnetIpAddress;
                // An empty local IP makes the start fail; the message quotes the empty value.
                settings.BacnetIpAddress = "";
                try
                {
                    ui.Menu(ui.Node(IP), "Start BACnet IP Transmission");
                    Assert.Equal("Local IP address \"\" is not valid.\nDo you want to open Configure Connection window?", ui.Message(DialogResult.No));
                }
                finally
                {
                    settings.BacnetIpAddress = oldIp;
                }

                // The window is still usable, and no wait form is left open.
                AddModbus(ui, RS485, "2D", "3");
                ui.WaitUntil(() => !Application.OpenForms.OfType<WaitForm>().Any());
            }
            // The program still starts.
            new WindowUnderTest().Dispose();
        }

        [Fact]
        public void ContactAndClosingTheWindowStopsWorkers()
        {
            // The worker is made before the window and is never handed to it; the final assert
            // shows that closing the window requests its cancellation.
            var worker = new MixConfigurator.Communication.CollectibleBackgroundWorker() { WorkerSupportsCancellation = true };
            var stopped = new System.Threading.ManualResetEvent(false);
            worker.DoWork += (s, e) =>
            {
                while (!worker.CancellationPending)
                    System.Threading.Thread.Sleep(10);
                stopped.Set();
            };
            worker.RunWorkerAsync();
            using (var ui = new WindowUnderTest())
            {
                // toolStripButton1 opens the Contact dialog.
                ui.Click("toolStripButton1");
                var contact = ui.Dialog<Contact>();
                ui.Ok(contact);
                ui.WaitUntil(() => !contact.Visible);
            }
            // WaitOne returns false if the worker has not stopped within 5000 ms.
            Assert.True(stopped.WaitOne(5000));
        }
    }
}
