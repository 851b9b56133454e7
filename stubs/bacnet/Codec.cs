// Stand-in for the System.IO.BACnet library: the wire codec (ASHRAE 135 clause 20) for the
// NPDU/APDU headers, the application and context tags, and the services Who-Is, I-Am,
// ReadProperty, WriteProperty and Error. No segmentation.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System.IO.BACnet
{
    internal enum PduType : byte
    {
        ConfirmedRequest = 0x00,
        UnconfirmedRequest = 0x10,
        SimpleAck = 0x20,
        ComplexAck = 0x30,
        Error = 0x50,
        Reject = 0x60,
        Abort = 0x70,
    }

    internal static class Services
    {
        public const byte IAm = 0, WhoIs = 8, ReadProperty = 12, WriteProperty = 15;
    }

    /// <summary>Encoder: appends tags and values to a byte list.</summary>
    internal class Encoder
    {
        public readonly List<byte> Bytes = new List<byte>();

        public byte[] ToArray() => Bytes.ToArray();

        public void Tag(int number, bool context, int length)
        {
            int first = (number <= 14 ? number << 4 : 0xF0) | (context ? 0x08 : 0) | (length <= 4 ? length : 5);
            Bytes.Add((byte)first);
            if (number > 14)
                Bytes.Add((byte)number);
            if (length <= 4)
                return;
            if (length <= 253)
                Bytes.Add((byte)length);
            else if (length <= 65535)
                Bytes.AddRange(new byte[] { 254, (byte)(length >> 8), (byte)length });
            else
                Bytes.AddRange(new byte[] { 255 }.Concat(BigEndian((uint)length, 4)));
        }

        public void Opening(int number) => Bytes.Add((byte)(number <= 14 ? (number << 4) | 0x0E : 0xFE));
        public void Closing(int number) => Bytes.Add((byte)(number <= 14 ? (number << 4) | 0x0F : 0xFF));

        private void Primitive(int number, bool context, byte[] content)
        {
            Tag(number, context, content.Length);
            Bytes.AddRange(content);
        }

        public void ContextUnsigned(int number, uint value) => Primitive(number, true, Unsigned(value));
        public void ContextObjectId(int number, BacnetObjectId id) => Primitive(number, true, ObjectId(id));

        public void Application(BacnetValue value)
        {
            int tag = (int)value.Tag;
            switch (value.Tag)
            {
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_NULL:
                    Tag(tag, false, 0);
                    break;
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_BOOLEAN:
                    Tag(tag, false, Convert.ToBoolean(value.Value) ? 1 : 0);
                    break;
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT:
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED:
                    Primitive(tag, false, Unsigned(Convert.ToUInt32(value.Value)));
                    break;
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_SIGNED_INT:
                    int signed = Convert.ToInt32(value.Value);
                    int size = signed >= -128 && signed < 128 ? 1 : signed >= -32768 && signed < 32768 ? 2 : signed >= -8388608 && signed < 8388608 ? 3 : 4;
                    Primitive(tag, false, BigEndian((uint)signed, size));
                    break;
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_REAL:
                    Primitive(tag, false, BitConverter.GetBytes(Convert.ToSingle(value.Value)).Reverse().ToArray());
                    break;
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_DOUBLE:
                    Primitive(tag, false, BitConverter.GetBytes(Convert.ToDouble(value.Value)).Reverse().ToArray());
                    break;
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_OCTET_STRING:
                    Primitive(tag, false, (byte[])value.Value);
                    break;
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_CHARACTER_STRING:
                    Primitive(tag, false, new byte[] { 0 }.Concat(Encoding.UTF8.GetBytes(Convert.ToString(value.Value))).ToArray());
                    break;
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_OBJECT_ID:
                    Primitive(tag, false, ObjectId((BacnetObjectId)value.Value));
                    break;
                // Bit string, date and time values throw here, whereas the library's encoder
                // writes them to the wire.
                default:
                    throw new NotSupportedException("Cannot encode " + value.Tag);
            }
        }

        private static byte[] BigEndian(uint value, int size)
        {
            var bytes = new byte[size];
            for (int i = size - 1; i >= 0; i--, value >>= 8)
                bytes[i] = (byte)value;
            return bytes;
        }

        private static byte[] Unsigned(uint value) => BigEndian(value, value < 0x100 ? 1 : value < 0x10000 ? 2 : value < 0x1000000 ? 3 : 4);

        private static byte[] ObjectId(BacnetObjectId id) => BigEndian(((uint)id.type << 22) | (id.instance & 0x3FFFFF), 4);
    }

    /// <summary>Decoder: reads tags and values from a byte range; throws on malformed data.</summary>
    internal class Decoder
    {
        private readonly byte[] buffer;
        private readonly int end;
        public int Position;

        public Decoder(byte[] buffer, int offset, int count)
        {
            this.buffer = buffer;
            Position = offset;
            end = offset + count;
        }

        public bool AtEnd => Position >= end;

        public byte Byte()
        {
            if (Position >= end)
                throw new InvalidDataException("BACnet message too short");
            return buffer[Position++];
        }

        private byte[] Bytes(int count)
        {
            if (count < 0 || Position + count > end)
                throw new InvalidDataException("BACnet message too short");
            var bytes = new byte[count];
            Array.Copy(buffer, Position, bytes, 0, count);
            Position += count;
            return bytes;
        }

        private uint BigEndian(int count) => Bytes(count).Aggregate(0u, (acc, b) => (acc << 8) | b);

        /// <summary>Reads a tag header; length is the length/value/type field (expanded).</summary>
        public void Tag(out int number, out bool context, out int length, out bool opening, out bool closing)
        {
            byte first = Byte();
            number = first >> 4;
            if (number == 15)
                number = Byte();
            context = (first & 0x08) != 0;
            length = first & 0x07;
            opening = context && length == 6;
            closing = context && length == 7;
            if (length == 5)
            {
                length = Byte();
                if (length == 254)
                    length = (int)BigEndian(2);
                else if (length == 255)
                    length = (int)BigEndian(4);
            }
        }

        /// <summary>True when the next tag is the given context tag (primitive, opening or closing as asked).</summary>
        public bool Next(int number, bool opening = false, bool closing = false)
        {
            if (AtEnd)
                return false;
            int saved = Position;
            Tag(out int n, out bool context, out int length, out bool isOpening, out bool isClosing);
            Position = saved;
            return context && n == number && isOpening == opening && isClosing == closing;
        }

        public void Expect(int number, bool opening, bool closing)
        {
            if (!Next(number, opening, closing))
                throw new InvalidDataException("BACnet tag " + number + " expected");
            Tag(out _, out _, out _, out _, out _);
        }

        public uint ContextUnsigned(int number)
        {
            if (!Next(number))
                throw new InvalidDataException("BACnet tag " + number + " expected");
            Tag(out _, out _, out int length, out _, out _);
            return BigEndian(length);
        }

        public BacnetObjectId ContextObjectId(int number)
        {
            uint raw = ContextUnsigned(number);
            return new BacnetObjectId((BacnetObjectTypes)(raw >> 22), raw & 0x3FFFFF);
        }

        public BacnetValue Application()
        {
            Tag(out int number, out bool context, out int length, out bool opening, out bool closing);
            if (context)
                throw new InvalidDataException("BACnet application tag expected");
            var tag = (BacnetApplicationTags)number;
            switch (tag)
            {
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_NULL:
                    return new BacnetValue(tag, null);
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_BOOLEAN:
                    return new BacnetValue(tag, length != 0);
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT:
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED:
                    return new BacnetValue(tag, BigEndian(length));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_SIGNED_INT:
                    return new BacnetValue(tag, (int)(BigEndian(length) << (32 - 8 * length)) >> (32 - 8 * length));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_REAL:
                    return new BacnetValue(tag, BitConverter.ToSingle(Bytes(4).Reverse().ToArray(), 0));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_DOUBLE:
                    return new BacnetValue(tag, BitConverter.ToDouble(Bytes(8).Reverse().ToArray(), 0));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_CHARACTER_STRING:
                    byte[] text = Bytes(length);
                    return new BacnetValue(tag, (text.Length > 0 && text[0] == 0 ? Encoding.UTF8 : Encoding.GetEncoding(28591)).GetString(text, 1, text.Length - 1));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_OBJECT_ID:
                    uint raw = BigEndian(4);
                    return new BacnetValue(tag, new BacnetObjectId((BacnetObjectTypes)(raw >> 22), raw & 0x3FFFFF));
                // The library decodes dates and times into DateTime values and bit strings into
                // its own bit-string type, so code that reads these values from this stub gets a
                // byte array where the library gives a typed value.
                default:
                    // octet string, bit string, date, time: kept as their raw bytes
                    return new BacnetValue(tag, Bytes(length));
            }
        }

        /// <summary>Application values up to the closing context tag, which is consumed.</summary>
        public List<BacnetValue> ValuesUntilClosing(int number)
        {
            var values = new List<BacnetValue>();
            while (!Next(number, closing: true))
                values.Add(Application());
            Expect(number, false, true);
            return values;
        }
    }

    /// <summary>NPDU (clause 6) and APDU headers, and the service bodies.</summary>
    internal static class Pdu
    {
        /// <summary>NPDU header: a null destination means global broadcast (DNET 0xFFFF).</summary>
        public static Encoder Npdu(bool expectingReply, bool globalBroadcast)
        {
            var e = new Encoder();
            e.Bytes.Add(1);
            e.Bytes.Add((byte)((expectingReply ? 0x04 : 0) | (globalBroadcast ? 0x20 : 0)));
            if (globalBroadcast)
                e.Bytes.AddRange(new byte[] { 0xFF, 0xFF, 0, 255 });
            return e;
        }

        /// <summary>Skips the NPDU header; null for network-layer messages.</summary>
        public static Decoder Apdu(byte[] npdu, out bool expectingReply)
        {
            var d = new Decoder(npdu, 0, npdu.Length);
            if (d.Byte() != 1)
                throw new InvalidDataException("BACnet NPDU version");
            byte control = d.Byte();
            expectingReply = (control & 0x04) != 0;
            // DNET, DLEN, DADR and SNET, SLEN, SADR are skipped
            for (int flag = 0x20; flag >= 0x08; flag >>= 2)
            {
                if ((control & flag) == 0)
                    continue;
                d.Byte();
                d.Byte();
                int length = d.Byte();
                d.Position += length;
            }
            if ((control & 0x20) != 0)
                d.Byte();
            return (control & 0x80) != 0 ? null : d;
        }

        public static byte[] WhoIs(int low, int high)
        {
            var e = Npdu(false, true);
            e.Bytes.AddRange(new byte[] { (byte)PduType.UnconfirmedRequest, Services.WhoIs });
            if (low >= 0 && high >= 0)
            {
                e.ContextUnsigned(0, (uint)low);
                e.ContextUnsigned(1, (uint)high);
            }
            return e.ToArray();
        }

        public static byte[] IAm(uint deviceId, uint maxApdu, BacnetSegmentations segmentation, ushort vendorId)
        {
            var e = Npdu(false, true);
            e.Bytes.AddRange(new byte[] { (byte)PduType.UnconfirmedRequest, Services.IAm });
            e.Application(new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_OBJECT_ID, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, deviceId)));
            e.Application(new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT, maxApdu));
            e.Application(new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED, (uint)segmentation));
            e.Application(new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT, (uint)vendorId));
            return e.ToArray();
        }

        /// <summary>Confirmed request header; maxApdu is the 4-bit code (3 = 480, 5 = 1476).</summary>
        public static Encoder Confirmed(byte maxSegmentsAndApdu, byte invokeId, byte service)
        {
            var e = Npdu(true, false);
            e.Bytes.AddRange(new byte[] { (byte)PduType.ConfirmedRequest, maxSegmentsAndApdu, invokeId, service });
            return e;
        }

        /// <summary>Object id [0], property id [1], array index [2] unless ALL.</summary>
        public static void PropertyReference(Encoder e, BacnetObjectId objectId, BacnetPropertyIds propertyId, uint arrayIndex)
        {
            e.ContextObjectId(0, objectId);
            e.ContextUnsigned(1, (uint)propertyId);
            if (arrayIndex != uint.MaxValue)
                e.ContextUnsigned(2, arrayIndex);
        }

        public static void PropertyReference(Decoder d, out BacnetObjectId objectId, out BacnetPropertyIds propertyId, out uint arrayIndex)
        {
            objectId = d.ContextObjectId(0);
            propertyId = (BacnetPropertyIds)d.ContextUnsigned(1);
            arrayIndex = d.Next(2) ? d.ContextUnsigned(2) : uint.MaxValue;
        }

        public static void Values(Encoder e, IEnumerable<BacnetValue> values)
        {
            e.Opening(3);
            foreach (var value in values)
                e.Application(value);
            e.Closing(3);
        }

        public static byte[] ReadPropertyAck(byte invokeId, BacnetObjectId objectId, BacnetPropertyIds propertyId, uint arrayIndex, IEnumerable<BacnetValue> values)
        {
            var e = Npdu(false, false);
            e.Bytes.AddRange(new byte[] { (byte)PduType.ComplexAck, invokeId, Services.ReadProperty });
            PropertyReference(e, objectId, propertyId, arrayIndex);
            Values(e, values);
            return e.ToArray();
        }

        public static byte[] SimpleAck(byte invokeId, byte service)
        {
            var e = Npdu(false, false);
            e.Bytes.AddRange(new byte[] { (byte)PduType.SimpleAck, invokeId, service });
            return e.ToArray();
        }

        public static byte[] Error(byte invokeId, byte service, uint errorClass, uint errorCode)
        {
            var e = Npdu(false, false);
            e.Bytes.AddRange(new byte[] { (byte)PduType.Error, invokeId, service });
            e.Application(new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED, errorClass));
            e.Application(new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED, errorCode));
            return e.ToArray();
        }

        public static byte[] Reject(byte invokeId, byte reason)
        {
            var e = Npdu(false, false);
            e.Bytes.AddRange(new byte[] { (byte)PduType.Reject, invokeId, reason });
            return e.ToArray();
        }
    }
}
