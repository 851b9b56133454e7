/*
 * Bootloader module for the FCU device, created over USB or over a BACnet node, exposing the
 * static id 0xEE and the name strings used to identify it.
 */
using System.IO.BACnet;

namespace MixConfigurator.Modules
{
    public class ModuleFCUBootloader : BootloaderModule
    {
        public ModuleFCUBootloader(Communication.USB usb) : base(usb)
        {
            // Only the USB constructor starts the updater worker; the BACnet one does not.
            this.updater.RunWorkerAsync("FCU"); 
        }

        public ModuleFCUBootloader(BacNode node, BacnetClient comm) : base(node, comm)
        {           
        }

        public static byte getId()
        {
            return 0xEE;
        }

        public override string getName()
        {
            return "FCU Bootloader";
        }

        public static string getStaticString()
        {
            return "FCU"; 
        }
    }
}
