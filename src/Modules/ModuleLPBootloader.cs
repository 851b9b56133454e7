/*
 * A bootloader module tagged "LP" that can be built over USB or over a BACnet node and client.
 */
using MixConfigurator.Communication;
using System.IO.BACnet;

namespace MixConfigurator.Modules
{
    public class ModuleLPBootloader : BootloaderModule
    {
        public ModuleLPBootloader(USB usb) : base(usb)
        {
            // Only the USB constructor starts the inherited updater worker right away, passing it
            // the "LP" tag.
            updater.RunWorkerAsync("LP");
        }

        public ModuleLPBootloader(BacNode node, BacnetClient comm, bool ipModule = false)
                        : base(node, comm)
        {

        }

        public static byte getId()
        {
            return 0xef;
        }

        public override string getName()
        {
            return "LP Bootloader";
        }

        /// <summary>
        /// Returns the same "LP" tag that the USB constructor hands to the updater.
        /// </summary>
        public static string getStaticString()
        {
            return "LP";
        }
    }
}
