// Stand-in for the I/O modules' hardware: the type ids a module reports in the low byte of
// holding register 0, by the names the configurator gives the module classes.
using System;
using System.Collections.Generic;

namespace DeviceStandIn
{
    public static class ModuleTypes
    {
        public static readonly Dictionary<string, byte> Ids = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase)
        {
            { "MIX18-IP", 52 }, { "MIX38-IP", 53 },
            { "8I", 81 }, { "4I4O-H", 83 }, { "8U", 84 }, { "4U4O-H", 85 }, { "4U4A-H", 86 }, { "4TO-H", 87 },
            { "8I-IP", 91 }, { "8U-IP", 94 }, { "4U4O-H-IP", 95 }, { "4U4A-H-IP", 96 }, { "4TO-H-IP", 97 },
            { "4I4O-H-IP", 93 },
            { "AAC20", 100 }, { "FCU", 110 }, { "LP", 111 }, { "2D1B", 114 }, { "2D", 115 },
            { "eldaLio Modbus Tunnel", 127 },
        };

        /// <summary>
        /// A name ending in " Bootloader" is the application's id + 0x80.
        /// </summary>
        public static byte IdOf(string name)
        {
            const string boot = " Bootloader";
            if (name.EndsWith(boot, StringComparison.OrdinalIgnoreCase))
                return (byte)(IdOf(name.Substring(0, name.Length - boot.Length)) + 0x80);
            byte id;
            if (!Ids.TryGetValue(name, out id))
                throw new ArgumentException("unknown module type " + name);
            return id;
        }
    }
}
