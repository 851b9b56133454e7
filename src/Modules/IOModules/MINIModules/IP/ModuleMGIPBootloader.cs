/*
 * Represents an MG-IP device in bootloader mode over USB, with a fixed id and display names.
 */
using MixConfigurator.Communication;

namespace MixConfigurator.Modules.IOModules.MINIModules.IP
{
    public class ModuleMGIPBootloader : BootloaderModule
    {
        public ModuleMGIPBootloader(USB usb) : base(usb)
        {
            // Construction itself starts the inherited updater, passing the same text that
            // getStaticString returns.
            updater.RunWorkerAsync("MG-IP");
        }
        public static new byte getId() { return 187; }
        public override string getName() { return "MG-IP Bootloader"; }

        public static string getStaticString()
        {
            return "MG-IP";
        }
    }
}
