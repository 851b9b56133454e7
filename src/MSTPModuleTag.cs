using System;
using System.IO.BACnet;

namespace MixConfigurator
{
    /// <summary>
    /// A BACnet MS/TP device.
    /// </summary>
    public class MSTPModuleTag : ModuleTag
    {
        public MSTPModuleTag(BacNode node, byte type, BacnetClient client) : base(node.adr.adr[0], type)
        {
            this.node = node;
            module = createModule(node, client);
        }

        /// <summary>
        /// "name (id:mac)"; MainWindow finds nodes by this text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} ({1}:{2})", Name(), node.device_id, node.adr.adr[0]);
        }
    }
}
