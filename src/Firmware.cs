using System;

namespace MixConfigurator
{
    /// <summary>
    /// One module's firmware entry of a firmwares.xml list.
    /// </summary>
    public class Firmware
    {
        public Version fv;
        public string name;
        public string url;
    }
}
