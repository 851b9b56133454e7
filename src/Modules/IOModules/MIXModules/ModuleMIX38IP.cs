/*
 * Reuses the MIX18-IP implementation for the MIX38-IP module. Each of its USB, TCP and BACnet
 * constructors passes the same four counts, 12, 8, 6 and 12, to the base.
 */
using System.Windows.Forms;
using MixConfigurator.Communication;
using System.IO.BACnet;

namespace MixConfigurator.Modules.IOModules.MIXModules
{
    public class ModuleMIX38IP : ModuleMIX18IP
    {
        public ModuleMIX38IP(USB usb) : base(usb, 12, 8, 6, 12)
        {
        }
        public ModuleMIX38IP(byte addr, TCP tcp) : base(addr, tcp, 12, 8, 6, 12)
        {
        }
        /// <summary>
        /// Only the BACnet constructor also passes two true flags to the base.
        /// </summary>
        public ModuleMIX38IP(BacNode bn, BacnetClient comm) : base(bn, comm, 12, 8, 6, 12, true, true)
        {
        }
        public static new byte getId() { return 53; }
        public override string getName() { return "MIX38-IP"; }
        public static string getStaticString()
        {
            return "MIX38-IP";

        }
    }
}
