/*
 * Bootloader module for the 2D1B device. Its constructor hands the USB link to the base class and
 * immediately starts the background updater with "2D1B", and static methods supply the ID byte and
 * name string.
 */
using MixConfigurator.Communication;
using MixConfigurator.Properties;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public class Module2D1BBootloader : BootloaderModule
    {
        public Module2D1BBootloader(USB usb) : base(usb)
        {
            updater.RunWorkerAsync("2D1B");
        }

        public static byte getId()
        {
            return 0xF2;
        }

        public override string getName()
        {
            return "2D1B Bootloader";
        }

        public static string getStaticString()
        {
            return "2D1B";
        }
    }
}
