/*
 * Bootloader variant for the 4U4O-H module with a fixed id, display name and static string; only
 * the USB constructor starts the base updater worker.
 */
using System.IO.BACnet;
using MixConfigurator.Communication;

namespace MixConfigurator.Modules
{
    public class Module4U4OBootloader : BootloaderModule
    {
        public Module4U4OBootloader(USB usb)
            : base(usb)
        {
            // Passes "4U4O-H" as the worker's argument.
            updater.RunWorkerAsync("4U4O-H");
        }

        public Module4U4OBootloader(BacNode node, BacnetClient comm, bool ipModule = false) : base(node, comm)
        {
        }

        public static byte getId()
        {
            return 213;
        }

        public override string getName()
        {
            return "4U4O-H Bootloader";
        }

        public static string getStaticString()
        {
            return "4U40-H";
        }

    }
}
