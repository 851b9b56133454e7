/*
 * A Module reached over TCP at a given address that supplies only its name and identifiers. Its
 * control read and update overrides are empty, so no form data moves in either direction.
 */
using MixConfigurator.Communication;

namespace MixConfigurator.Modules.Software
{
    class eldaLioModbusTunnel : Module
    {
        public eldaLioModbusTunnel(byte addr, TCP tcp) : base(addr, tcp)
        {
        }

        public override string getName()
        {
            return "eldaLio Modbus Tunnel IP";
        }

        /// <summary>
        /// Left empty, so nothing from the form is read into registers.
        /// </summary>
        protected override void readControls()
        {

        }

        protected override void updateControls(int pageId)
        {

        }

        protected override void updateControlsPageByPage(int page)
        {

        }

        public static byte getId()
        {
            return 0x7f;
        }

        public static string getStaticString()
        {
            return "eldaLio Modbus Tunnel";
        }
    }
}
