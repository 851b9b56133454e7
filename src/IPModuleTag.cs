using System;
using System.IO.BACnet;

namespace MixConfigurator
{
    /// <summary>
    /// A BACnet/IP device.
    /// </summary>
    public class IPModuleTag : ModuleTag
    {
        public IPModuleTag(BacNode node, byte type, BacnetClient client) : base(0, type)
        {
            this.node = node;
            module = createModule(node, client);
        }

        /// <summary>
        /// "name (id:ip)"; MainWindow finds nodes by this text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} ({1}:{2})", Name(), node.device_id, node.adr.ToString().Split(':')[0]);
        }
    }
}
