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
        const int RS485 = 0, TCP = 1, MSTP = 2, IP = 3, USB = 4;

        static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), "i8-" + Guid.NewGuid().ToString("N") + extension);

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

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
            int before = ui.Devices(root).Length;
            ui.Ok(dialog);
            ui.WaitUntil(() => ui.Tree.Nodes[root].Nodes.Count == before + 1);
        }

        static void AddBacnet(WindowUnderTest ui, int root, string device, string id, string mac = null, string ip = null)
        {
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
                var tree = Enumerable.Range(0, 4).SelectMany(ui.Devices).ToArray();
                Assert.Equal(new[] { "8U (5)", "8U-IP (127.0.0.1:1502, 1)", "8U-IP (826005:5)", "4TO-H-IP (826001:127.0.0.2)" }, tree);

                ui.Click("saveConfigurationButton");
                ui.FileDialog(file);
                ui.WaitUntil(() => File.Exists(file) && new FileInfo(file).Length > 0);

                ui.Click("newConfigurationButton");
                Assert.Equal("Are you sure to clear configuration?", ui.Message(DialogResult.Yes));
                ui.WaitUntil(() => Enumerable.Range(0, 4).All(i => ui.Tree.Nodes[i].Nodes.Count == 0));

                ui.Click("loadConfigurationButton");
                ui.FileDialog(file);
                ui.WaitUntil(() => Enumerable.Range(0, 4).Sum(i => ui.Tree.Nodes[i].Nodes.Count) == 4);
                Assert.Equal(tree, Enumerable.Range(0, 4).SelectMany(ui.Devices).ToArray());
                Assert.Contains("Type=\"84\"", File.ReadAllText(file));
            }
            File.Delete(file);
        }
    }
}
