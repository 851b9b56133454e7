/*
 * Holds the fixed identity of the 4TO-H-IP bootloader module (id, display name, model string) and
 * two constructors that hand a USB link or a BACnet node and client to the base class.
 */
using System;
using System.Windows.Forms;
using System.Xml.XPath;
using MixConfigurator.Modules;
using MixConfigurator.Communication;
using System.IO.BACnet;
using System.Net.Sockets;

namespace MixConfigurator.Modules
{
    public class Module4TOHIPBootloader : BootloaderModule
    {
        public Module4TOHIPBootloader(USB usb) 
            : base(usb)
        {
            // Only the USB constructor starts the inherited updater, passing it the same model
            // string that getStaticString returns; the BACnet constructor starts nothing.
            updater.RunWorkerAsync("4TO-H-IP");
        }


        public Module4TOHIPBootloader(BacNode node, BacnetClient comm)
            : base(node, comm)
        {
            
        }

        public static byte getId()
        {
            return 225;
        }

        public override String getName()
        {
            return "4TO-H-IP Bootloader";
        }


        public static String getStaticString()
        {
            return "4TO-H-IP";
        }

    }
}
