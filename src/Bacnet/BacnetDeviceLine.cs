using System;
using System.IO.BACnet;

namespace MixConfigurator
{
    /// <summary>
    /// One started BACnet line (MS/TP or IP): the client that drives it.
    /// </summary>
    public class BacnetDeviceLine
    {
        public BacnetClient Line;

        public BacnetDeviceLine(BacnetClient client)
        {
            Line = client;
        }
    }
}
