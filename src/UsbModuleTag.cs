using MixConfigurator.Communication;

namespace MixConfigurator
{
    /// <summary>
    /// The module plugged into USB; its type is the one the USB link read on arrival.
    /// </summary>
    public class UsbModuleTag : ModuleTag
    {
        public UsbModuleTag(USB usb) : base(0, usb.moduleType ?? 0)
        {
            module = createModule(usb);
        }

        public override string ToString()
        {
            return Name();
        }
    }
}
