/*
 * Tests firmware download and upgrades. The constructor starts a Python update server, reads the
 * port it prints, and makes it this process's default web proxy. It also points the shared
 * firmware folder at a new temporary folder; Dispose undoes all three. Each test first writes the
 * local firmwares.xml through Local. The upgrade tests then drive the main window through its
 * menus and dialogs, and check the commands and files each emulated unit recorded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using MixConfigurator.Communication;
using Xunit;
using Module = MixConfigurator.Modules.Module;

namespace MixConfigurator.Tests
{
    /// <summary>
    /// Firmware download and upgrades. The update-server stand-in (stubs/updates/serve.py) runs on a
    /// free 127.0.0.1 port and is this process's web proxy, so the code's own addresses
    /// (updates.example) reach it with no hosts entry; the firmware folder is a fresh temp folder.
    /// </summary>
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so every test instance gets its own
        /// folder. Dispose deletes it recursively.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "updatetest-" + Guid.NewGuid().ToString("N"));
        readonly string served;
        readonly Process server;
        /// <summary>
        /// The original proxy and firmware path are kept because both are process-wide statics.
        /// Without restoring them, later tests in the same process would use a dead proxy and a
        /// deleted folder.
        /// </summary>
        readonly IWebProxy proxy = WebRequest.DefaultWebProxy;
        readonly string firmwarePath = softwareChecker.firmwarePath;

        public UpdateTests()
        {
            // CodeBase is a URI, so LocalPath turns it into a file path. The loop then climbs one
            // parent folder per pass until serve.py is found. If it never is, GetDirectoryName
            // returns null at the root and Path.Combine throws.
            string root = new Uri(typeof(UpdateTests).Assembly.CodeBase).LocalPath;
            while (!File.Exists(Path.Combine(root, "stubs", "updates", "serve.py")))
                root = Path.GetDirectoryName(root);
            served = Path.Combine(root, "stubs", "updates", "app", "firmware");
            // With port 0 the server picks its own port. UseShellExecute must be false for
            // standard output to be redirected.
            server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "updates", "serve.py") + "\" --port 0")
            { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks until the server prints its first line, which is taken as the port.
            // So no request can go out before the proxy is set.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", int.Parse(server.StandardOutput.ReadLine()));
            // The trailing separator is needed because callers append file names straight onto
            // firmwarePath, as in firmwarePath + "firmwares.xml".
            softwareChecker.firmwarePath = Path.Combine(dir, "Firmware") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(softwareChecker.firmwarePath);
        }

        public void Dispose()
        {
            // WaitForExit makes sure the server has gone before the proxy is reset and the folder
            // is removed.
            server.Kill();
            server.WaitForExit();
            WebRequest.DefaultWebProxy = proxy;
            softwareChecker.firmwarePath = firmwarePath;
            Directory.Delete(dir, true);
        }

        /// <summary>A local firmwares.xml with these (name, version) entries.</summary>
        void Local(params string[] entries)
        {
            // Each entry is split on its space into name and version. For example, "8U-IP 2.0"
            // gives name 8U-IP, version 2.0 and a URL ending in 8U-IP_2.0.bin. An entry with no
            // space throws IndexOutOfRangeException.
            File.WriteAllText(softwareChecker.firmwarePath + "firmwares.xml", "<firmwares>" + string.Concat(entries.Select(e =>
                string.Format("<module><name>{0}</name><version>{1}</version><url>http://updates.example/app/firmware/{0}_{1}.bin</url></module>", e.Split(' ')[0], e.Split(' ')[1]))) + "</firmwares>");
        }

        [Fact]
        public void DownloadFetchesOnlyNewerFirmwareAndRecordsIt()
        {
            // The local list has 8U-IP at 2.0 and 2D1B at 1.4. The test expects only the 8U-IP 2.3
            // image to be fetched, and 2D1B_1.4.bin never to be written.
            Local("8U-IP 2.0", "2D1B 1.4");
            // check works in the background and reports through the callback, so the test waits on
            // this event for at most ten seconds.
            var done = new ManualResetEvent(false);
            new firmwareUpdater((s, e) => done.Set()).check();
            Assert.True(done.WaitOne(10000));

            // A request for something newer than 2.2 finds the downloaded 2.3 file. The same
            // request against 2.3 returns null, so only strictly newer versions count.
            string file = firmwareUpdater.newestFirmwareFileFor("8U-IP", new Version(2, 2), false);
            Assert.Equal(softwareChecker.firmwarePath + "8U-IP_2.3.bin", file);
            Assert.Equal(File.ReadAllBytes(Path.Combine(served, "8U-IP_2.3.bin")), File.ReadAllBytes(file));
            Assert.False(File.Exists(softwareChecker.firmwarePath + "2D1B_1.4.bin"));
            Assert.Null(firmwareUpdater.newestFirmwareFileFor("8U-IP", new Version(2, 3), false));
        }

        [Fact]
        public void NewFirmwareIsAnnouncedAtStart()
        {
            Local("8U-IP 2.3");
            using (var ui = new WindowUnderTest())
            {
                // content is a private field, read by reflection. The wait ends once a visible
                // notifier's text starts with the announcement.
                FieldInfo content = typeof(TaskbarNotifier).GetField("content", BindingFlags.NonPublic | BindingFlags.Instance);
                ui.WaitUntil(() => Application.OpenForms.OfType<TaskbarNotifier>().Any(n => n.Visible && ((string)content.GetValue(n)).StartsWith("There are 1 new firmwares")));
            }
        }

        /// <summary>
        /// Opens Upgrade from the node's menu, waits for the UpgradeForm and clicks its start
        /// button on the window's thread. It returns without waiting for the upgrade to finish.
        /// </summary>
        static void StartUpgrade(WindowUnderTest ui, TreeNode node)
        {
            ui.Menu(node, "Upgrade");
            UpgradeForm form = ui.Dialog<UpgradeForm>();
            ui.Start(() => ((Button)form.Controls.Find("startButton", true).Single()).PerformClick());
        }

        [Fact]
        public void UsbUpgradeFromTheMenuEndsWithTheNewestImageAndTheApplicationBack()
        {
            Local("2D1B 1.4");
            // The image is placed in the firmware folder beforehand, so the upgrade uses it as it
            // stands.
            File.Copy(Path.Combine(served, "2D1B_1.4.bin"), softwareChecker.firmwarePath + "2D1B_1.4.bin");
            string device = Path.Combine(dir, "usb");
            // The variable names the device path the application opens. It is cleared in finally
            // so later tests in the process do not inherit it.
            Environment.SetEnvironmentVariable("USBHID_DEVICE", device);
            try
            {
                using (var ui = new WindowUnderTest())
                using (var usb = new UsbDevice(new Unit(1, "2D1B"), device))
                {
                    usb.Start();
                    // The device counts as found once the fifth top-level tree node has one child.
                    ui.WaitUntil(() => ui.Tree.Nodes[4].Nodes.Count == 1);
                    StartUpgrade(ui, ui.Node(4, 0));
                    // The module comes back in bootloader mode while the user reads the box.
                    ui.WaitUntil(() => usb.Runs == 1);
                    Assert.StartsWith("The module restarts in its bootloader", ui.Message());
                    byte[] image = File.ReadAllBytes(softwareChecker.firmwarePath + "2D1B_1.4.bin");
                    // The device holds the file padded with zero bytes to 768; a 700-byte image
                    // would be followed by 68 zeros. An image longer than 768 bytes makes the
                    // array size negative and throws.
                    Assert.Equal(image.Concat(new byte[768 - image.Length]), usb.Image);
                    TaskbarNotifier notifier = ui.Get<TaskbarNotifier>("taskbarNotifier1");
                    ui.WaitUntil(() => notifier.Visible);
                    // title is private, so it is read by reflection. The expected text must match
                    // the notifier exactly as spelled.
                    Assert.Equal("Upgrade successfull", typeof(TaskbarNotifier).GetField("title", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(notifier));
                    ui.WaitUntil(() => ui.Devices(4).SequenceEqual(new[] { "2D1B" }));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("USBHID_DEVICE", null);
            }
        }

        [Fact]
        public void BacnetIpUpgradeFromTheMenuRebuildsTheNode()
        {
            Local("8U-IP 2.3");
            File.Copy(Path.Combine(served, "8U-IP_2.3.bin"), softwareChecker.firmwarePath + "8U-IP_2.3.bin");
            var settings = Properties.Settings.Default;
            string bacnetPort = settings.BacnetIpPort, modbusPort = settings.ModbusIpPort;
            int port;
            // Binding to port 0 and reading back the assigned port gives a UDP port that is free
            // at that moment. The client is released before the server binds it.
            using (var probe = new System.Net.Sockets.UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            // These settings are shared by the whole process, so finally puts back the values
            // saved above.
            settings.BacnetIpPort = port.ToString();
            settings.ModbusIpPort = MainWindowTests.FreePort().ToString();
            var devices = DeviceSet.Parse(new[] { "1:8U-IP", "2:4TO-H-IP" });
            using (var server = new BacnetIpServer(devices, new IPEndPoint(IPAddress.Parse("127.0.0.2"), port), int.Parse(settings.ModbusIpPort)))
            using (var ui = new WindowUnderTest())
            {
                server.Start();
                try
                {
                    MainWindowTests.StartAndDiscoverBacnet(ui, 3, "IP");
                    TreeNode node = ui.Node(3, 0);
                    StartUpgrade(ui, node);
                    Assert.Equal("Upgrade successful", ui.Message());
                    // Rebuilt, with no warning box before it.
                    ui.WaitUntil(() => node.TreeView == null && ui.Devices(3).Contains("8U-IP (1:127.0.0.2)"));
                    Unit unit = devices.Find(1);
                    // The server's threads write to the unit, so its Files are read under the same
                    // Sync lock.
                    lock (unit.Sync)
                        Assert.Equal(File.ReadAllBytes(softwareChecker.firmwarePath + "8U-IP_2.3.bin"), unit.Files["8U-IP_2.3.bin"]);

                    // A module that does not answer after the upload gets a warning.
                    StartUpgrade(ui, ui.Node(3, Array.IndexOf(ui.Devices(3), "8U-IP (1:127.0.0.2)")));
                    ui.Dialog<Form>(f => f.GetType().Name == "MessageBoxForm");
                    // Disposing the server once the message box is up leaves the module silent
                    // after its upload. The success message is then followed by the model-name
                    // warning.
                    server.Dispose();
                    Assert.Equal("Upgrade successful", ui.Message());
                    Assert.StartsWith("Could not get device model name", ui.Message());
                }
                finally
                {
                    settings.BacnetIpPort = bacnetPort;
                    settings.ModbusIpPort = modbusPort;
                }
            }
        }

        /// <summary>
        /// Opens the upgrade of unit 1 of the stand-in over Modbus TCP on the window's thread as its
        /// Upgrade menu does; the result is the form's canStart.
        /// </summary>
        static Func<bool> Upgrade(WindowUnderTest ui, TcpStandIn standIn)
        {
            // The module is built directly from a TCP tag for unit 1 rather than taken from the
            // tree.
            var tcp = new TCP() { IpAddress = "127.0.0.1", Port = standIn.Server.Port };
            Module module = new TcpModuleTag(1, standIn.Devices.Find(1).TypeId, tcp).getModule();
            bool? canStart = null;
            // ShowDialog blocks this call on the window's thread, so the result is handed back as
            // a function. Reading it before canStart is set throws InvalidOperationException.
            ui.Start(() =>
            {
                var form = new UpgradeForm(module);
                canStart = form.canStart;
                if (form.canStart)
                    form.ShowDialog();
            });
            return () => canStart.Value;
        }

        [Fact]
        public void UpgradeOverModbusTcpWritesTheImageTheModuleHolds()
        {
            Local("8U-IP 2.3");
            File.Copy(Path.Combine(served, "8U-IP_2.3.bin"), softwareChecker.firmwarePath + "8U-IP_2.3.bin");
            using (var standIn = new TcpStandIn())
            using (var ui = new WindowUnderTest())
            {
                Upgrade(ui, standIn);
                UpgradeForm form = ui.Dialog<UpgradeForm>();
                ui.Start(() => ((Button)form.Controls.Find("startButton", true).Single()).PerformClick());
                Assert.Equal("Upgrade successful", ui.Message());
                Unit unit = standIn.Devices.Find(1);
                lock (unit.Sync)
                {
                    // The unit must have received exactly one command, the bootloader request,
                    // before the file write.
                    Assert.Equal(new[] { (ushort)MainWindow.SpecialCommands.BOOTLOADER }, unit.Commands);
                    Assert.Equal(File.ReadAllBytes(softwareChecker.firmwarePath + "8U-IP_2.3.bin"), unit.Files["8U-IP_2.3.bin"]);
                }
            }
        }

        [Fact]
        public void NoFirmwareGivesNoUpgradeDialog()
        {
            // No firmwares.xml is written here, so the form finds no 8U-IP firmware, reports it
            // and refuses to start.
            using (var standIn = new TcpStandIn())
            using (var ui = new WindowUnderTest())
            {
                Func<bool> canStart = Upgrade(ui, standIn);
                Assert.StartsWith("There is no firmware for 8U-IP", ui.Message());
                Assert.False(canStart());
            }
        }
    }
}
