/*
 * Bootloader module for the MIX18-IP. The USB constructor starts the inherited updater worker with
 * the model string, while the BACnet constructor only runs the base setup.
 */
using System.IO.BACnet;
using MixConfigurator.Communication;

namespace MixConfigurator.Modules.IOModules.MIXModules
{
    public class ModuleMIX18IPBootloader : BootloaderModule
    {
        public ModuleMIX18IPBootloader(USB usb) : base(usb)
        {
            // Passes the same text that getStaticString returns as the worker argument.
            updater.RunWorkerAsync("MIX18-IP");
        }

        public ModuleMIX18IPBootloader(BacNode node, BacnetClient comm) : base(node, comm)
        {

        }

        public static new byte getId()
        {
            return 0xB4;
        }

        public override string getName()
        {
            return "MIX18-IP Bootloader";
        }

        public new static string getStaticString()
        {
            return "MIX18-IP";
        }
    }
}
