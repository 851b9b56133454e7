// Stand-in for one I/O module: the register store and the other state its links read and write.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DeviceStandIn
{
    public class Unit
    {
        public readonly object Sync = new object();
        public byte Address;
        public string TypeName;
        public byte TypeId;
        /// <summary>Holding registers; register 0 = type id (low byte), firmware version x10 (high byte).</summary>
        public readonly ushort[] Registers = new ushort[65536];
        /// <summary>Extended (32-bit addressed) registers written with function 104.</summary>
        public readonly Dictionary<uint, ushort> Extended = new Dictionary<uint, ushort>();
        /// <summary>Keys read and written with the text console (function 0x73).</summary>
        public readonly Dictionary<string, string> Console = new Dictionary<string, string>();
        public readonly Dictionary<byte, uint> RegisterFiles = new Dictionary<byte, uint>();
        public readonly Dictionary<string, List<byte>> Files = new Dictionary<string, List<byte>>();
        public string OpenFile;
        public int Resets, DefaultsRestored, Formats;
        /// <summary>Command words (0x01FF reset, 0x02FF reload, 0x03FF defaults, 0x04FF bootloader) written to register 0.</summary>
        public readonly List<ushort> Commands = new List<ushort>();

        public Unit(byte address, string typeName, byte firmwareVersionTimesTen = 10)
        {
            Address = address;
            TypeName = typeName;
            TypeId = ModuleTypes.IdOf(typeName);
            Registers[0] = (ushort)(TypeId | firmwareVersionTimesTen << 8);
            // No BACnet id set; serial settings as a device holds them (115200 baud / 10, 1 stop bit,
            // 8 data bits, no parity) where the module class of its type keeps them.
            Registers[133] = Registers[134] = 0xFFFF;
            foreach (int at in SerialSettingsAt(typeName.Replace(" Bootloader", "")))
            {
                Registers[at] = 11520;
                Registers[at + 1] = 1;
                Registers[at + 2] = 8;
            }
            foreach (var key in new[] { "IP", "SN", "GW", "MAC", "MP", "HP", "CT", "RT", "BP", "CF" })
                Console[key] = "";
        }

        /// <summary>First register of each serial port's baud rate, stop bits, data bits and parity.</summary>
        static int[] SerialSettingsAt(string type)
        {
            switch (type)
            {
                case "2D": case "2D1B": case "FCU": case "LP": return new[] { 16 };
                case "AAC20": return new[] { 135, 8 };
                default: return new[] { 135 };
            }
        }

        /// <summary>In its bootloader form: type id + 0x80.</summary>
        public bool InBootloader => (Registers[0] & 0x80) != 0;

        /// <summary>A reset starts the application again.</summary>
        public void Reset()
        {
            Resets++;
            Registers[0] &= 0xFF7F;
        }

        /// <summary>
        /// Stores a register; a command word written to register 0 is taken as a command and
        /// register 0 keeps the type and version, but the bootloader command restarts the unit in
        /// its bootloader form.
        /// </summary>
        public void Write(int register, ushort value)
        {
            if (register == 0 && (value & 0xFF) == 0xFF)
            {
                Commands.Add(value);
                if (value == 0x04FF)
                    Registers[0] |= 0x80;
            }
            else
                Registers[register] = value;
        }
    }

    /// <summary>
    /// The modules one stand-in serves, from command-line specs "ADDR:TYPE" (e.g. "1:8U").
    /// </summary>
    public class DeviceSet
    {
        public readonly SortedDictionary<byte, Unit> Units = new SortedDictionary<byte, Unit>();

        public static DeviceSet Parse(IEnumerable<string> specs)
        {
            var set = new DeviceSet();
            foreach (var spec in specs)
            {
                int colon = spec.IndexOf(':');
                byte address = byte.Parse(spec.Substring(0, colon), CultureInfo.InvariantCulture);
                set.Units[address] = new Unit(address, spec.Substring(colon + 1));
            }
            return set;
        }

        public Unit Find(byte address)
        {
            Unit unit;
            return Units.TryGetValue(address, out unit) ? unit : null;
        }

        public Unit First => Units.Values.First();
    }
}
