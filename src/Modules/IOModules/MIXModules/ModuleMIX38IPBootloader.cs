/*
 * Represents a MIX38-IP device in bootloader mode, reachable over USB or BACnet, with a fixed id
 * and display names.
 */
using MixConfigurator.Communication;
using System.IO.BACnet;

namespace MixConfigurator.Modules.IOModules.MIXModules
{
    public class ModuleMIX38IPBootloader : BootloaderModule
    {
        public ModuleMIX38IPBootloader(USB usb) : base(usb)
        {
            // Only the USB constructor starts the inherited updater, passing the module's static
            // string; the BACnet constructor does not start it here.
            updater.RunWorkerAsync("MIX38-IP");
        }
        public ModuleMIX38IPBootloader(BacNode node, BacnetClient comm) : base(node, comm)
        {
        }
        public static new byte getId() { return 181; }
        public override string getName() { return "MIX38-IP Bootloader"; }
        public static string getStaticString()
        {
            return "MIX38-IP";

        }

    }
}
