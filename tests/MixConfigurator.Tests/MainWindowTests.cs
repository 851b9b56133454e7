using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MixConfigurator.Tests
{
    public class MainWindowTests
    {
        static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), "i8-" + Guid.NewGuid().ToString("N") + extension);

        [Fact]
        public void StartsWithFiveRootsAndMenus()
        {
            using (var ui = new WindowUnderTest())
            {
                Assert.Equal(new[] { "Modbus RS485", "Modbus TCP", "BACnet MSTP", "BACnet IP", "USB" }, ui.Do(() => ui.Tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                Assert.Equal(new[] { "Discover Modbus RS485 Modules", "Add Modbus RS485 Module", "Configure Connection" }, ui.MenuItems(ui.Do(() => ui.Tree.Nodes[0])));
            }
        }
    }
}
