using System;
using System.IO.BACnet;

namespace MixConfigurator
{
    /// <summary>
    /// One BACnet device as the configurator knows it: its link address, device instance and model name.
    /// </summary>
    public class BacNode
    {
        public BacnetAddress adr;
        public uint device_id;
        public string deviceName;

        public BacNode(BacnetAddress adr, uint device_id)
        {
            this.adr = adr;
            this.device_id = device_id;
        }

        /// <summary>
        /// Returns the node's address when it is the device with this id, otherwise null.
        /// </summary>
        public BacnetAddress getAdd(uint device_id)
        {
            return this.device_id == device_id ? adr : null;
        }
    }
}
