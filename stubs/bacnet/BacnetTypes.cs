// Stand-in for the System.IO.BACnet library: the address, object identifier and value types.
using System.Linq;

namespace System.IO.BACnet
{
    /// <summary>
    /// A device's link address: IPv4 + port (big-endian) for BACnet/IP, one MAC byte for MS/TP.
    /// </summary>
    public class BacnetAddress
    {
        public BacnetAddressTypes type;
        public ushort net;
        public byte[] adr;

        public BacnetAddress(BacnetAddressTypes type, ushort network, byte[] address)
        {
            this.type = type;
            net = network;
            adr = address;
        }

        /// <summary>"a.b.c.d:port" for IP, the MAC for MS/TP.</summary>
        public override string ToString()
        {
            if (type == BacnetAddressTypes.IP && adr != null && adr.Length == 6)
                return string.Format("{0}.{1}.{2}.{3}:{4}", adr[0], adr[1], adr[2], adr[3], (adr[4] << 8) | adr[5]);
            return adr == null ? "" : string.Join(".", adr.Select(b => b.ToString()));
        }

        internal bool SameAs(BacnetAddress other)
        {
            return other != null && type == other.type && (adr ?? new byte[0]).SequenceEqual(other.adr ?? new byte[0]);
        }
    }

    public struct BacnetObjectId
    {
        public BacnetObjectTypes type;
        public uint instance;

        public BacnetObjectId(BacnetObjectTypes type, uint instance)
        {
            this.type = type;
            this.instance = instance;
        }

        public override string ToString()
        {
            return type + ":" + instance;
        }
    }

    /// <summary>
    /// An application-tagged value: REAL is float, UNSIGNED and ENUMERATED are uint, SIGNED is
    /// int, BOOLEAN is bool, CHARACTER_STRING is string, OBJECT_ID is BacnetObjectId.
    /// </summary>
    public struct BacnetValue
    {
        public BacnetApplicationTags Tag;
        public object Value;

        public BacnetValue(BacnetApplicationTags tag, object value)
        {
            Tag = tag;
            Value = value;
        }

        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }
    }
}
