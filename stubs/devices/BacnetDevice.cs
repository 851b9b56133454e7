// Stand-in for the I/O modules' BACnet application layer: one unit's Device object and I/O
// objects (instances 0..63) answering Who-Is, ReadProperty and WriteProperty, with the wire
// codec of the stubs/bacnet library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.BACnet;
using System.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// Answers BACnet traffic for one unit: Serve decodes an NPDU, answers a Who-Is with an I-Am
    /// from each given device whose instance lies in the requested range (all of them when no range
    /// is given), and passes a confirmed request on to Confirmed only when exactly one device was
    /// reached. Only ReadProperty and WriteProperty are served; any other confirmed service gets a
    /// Reject, and any property read with an array index gets an error. Properties come from a
    /// store filled by writes, falling back to fixed starting values, and a write must keep the
    /// value's tag. Decoding failures count as error frames on every reached device.
    /// </summary>
    public class BacnetDevice
    {
        /// <summary>Model name = this prefix + the module's name, as the configurator spells it.</summary>
        public const string ModelPrefix = "eldaLio-B-";
        /// <summary>Added to the model name in the bootloader form (five characters).</summary>
        public const string BootloaderSuffix = "-BOOT";
        private const uint ClassObject = 1, ClassProperty = 2, UnknownObject = 31, UnknownProperty = 32,
            InvalidDataType = 9, WriteAccessDenied = 40, NotAnArray = 50;
        private const byte RejectUnrecognizedService = 9;

        public readonly Unit Unit;
        /// <summary>Device instance: the unit address until Object_Identifier is written.</summary>
        public uint Instance;
        private readonly Dictionary<Tuple<BacnetObjectTypes, uint, BacnetPropertyIds>, BacnetValue> store = new Dictionary<Tuple<BacnetObjectTypes, uint, BacnetPropertyIds>, BacnetValue>();

        public BacnetDevice(Unit unit)
        {
            Unit = unit;
            Instance = unit.Address;
        }

        private static BacnetValue Value(BacnetApplicationTags tag, object value) => new BacnetValue(tag, value);
        private static BacnetValue Real(float value) => Value(BacnetApplicationTags.BACNET_APPLICATION_TAG_REAL, value);
        private static BacnetValue Unsigned(uint value) => Value(BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT, value);
        private static BacnetValue Enumerated(uint value) => Value(BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED, value);
        private static BacnetValue Text(string value) => Value(BacnetApplicationTags.BACNET_APPLICATION_TAG_CHARACTER_STRING, value);

        /// <summary>A property's value before any write, or null when the object has no such property.</summary>
        private BacnetValue? Initial(BacnetObjectTypes type, BacnetPropertyIds property)
        {
            if (type == BacnetObjectTypes.OBJECT_DEVICE)
            {
                switch (property)
                {
                    case BacnetPropertyIds.PROP_MODEL_NAME: return Text(ModelPrefix + Unit.TypeName + (Unit.InBootloader ? BootloaderSuffix : ""));
                    case BacnetPropertyIds.PROP_FIRMWARE_REVISION: return Text(((Unit.Registers[0] >> 8) / 10.0).ToString("0.0", CultureInfo.InvariantCulture));
                    case BacnetPropertyIds.MYPROP_HARDWARE_VERSION: return Real(1.0f);
                    case BacnetPropertyIds.MYPROP_BAUDRATE:
                    case BacnetPropertyIds.MYPROP_USER_BAUDRATE: return Unsigned(115200);
                    case BacnetPropertyIds.MYPROP_VALID_FRAMES:
                    case BacnetPropertyIds.MYPROP_VALID_FRAMES_NOT_FOR_US:
                    case BacnetPropertyIds.MYPROP_ERROR_FRAMES:
                    case BacnetPropertyIds.MYPROP_TRANSMITTED_FRAMES: return Unsigned(0);
                    case BacnetPropertyIds.MYPROP_IP:
                    case BacnetPropertyIds.MYPROP_GATEWAY: return Text("0.0.0.0");
                    case BacnetPropertyIds.MYPROP_SUBNET: return Text("255.255.255.0");
                    case BacnetPropertyIds.MYPROP_HTTPPORT: return Unsigned(80);
                    case BacnetPropertyIds.MYPROP_UDPPORT: return Unsigned(47808);
                    case BacnetPropertyIds.MYPROP_RS485BIASING: return Value(BacnetApplicationTags.BACNET_APPLICATION_TAG_BOOLEAN, false);
                }
                return null;
            }
            bool analog = type <= BacnetObjectTypes.OBJECT_ANALOG_VALUE;
            bool binary = type >= BacnetObjectTypes.OBJECT_BINARY_INPUT && type <= BacnetObjectTypes.OBJECT_BINARY_VALUE;
            bool output = type == BacnetObjectTypes.OBJECT_ANALOG_OUTPUT || type == BacnetObjectTypes.OBJECT_BINARY_OUTPUT || type == BacnetObjectTypes.OBJECT_MULTI_STATE_OUTPUT;
            switch (property)
            {
                case BacnetPropertyIds.PROP_RELINQUISH_DEFAULT:
                    if (!output)
                        return null;
                    goto case BacnetPropertyIds.PROP_PRESENT_VALUE;
                case BacnetPropertyIds.PROP_PRESENT_VALUE:
                    return analog ? Real(0) : binary ? Enumerated(0) : Unsigned(type == BacnetObjectTypes.OBJECT_ACCUMULATOR ? 0u : 1u);
                case BacnetPropertyIds.PROP_COV_INCREMENT: return analog ? Real(0.1f) : (BacnetValue?)null;
                case BacnetPropertyIds.PROP_UNITS: return analog ? Enumerated(95) : (BacnetValue?)null;
            }
            return null;
        }

        private static bool Served(BacnetObjectTypes type, uint instance)
        {
            switch (type)
            {
                case BacnetObjectTypes.OBJECT_ANALOG_INPUT:
                case BacnetObjectTypes.OBJECT_ANALOG_OUTPUT:
                case BacnetObjectTypes.OBJECT_ANALOG_VALUE:
                case BacnetObjectTypes.OBJECT_BINARY_INPUT:
                case BacnetObjectTypes.OBJECT_BINARY_OUTPUT:
                case BacnetObjectTypes.OBJECT_BINARY_VALUE:
                case BacnetObjectTypes.OBJECT_MULTI_STATE_INPUT:
                case BacnetObjectTypes.OBJECT_MULTI_STATE_OUTPUT:
                case BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE:
                case BacnetObjectTypes.OBJECT_ACCUMULATOR:
                    return instance < 64;
            }
            return false;
        }

        private static Tuple<BacnetObjectTypes, uint, BacnetPropertyIds> Key(BacnetObjectId id, BacnetPropertyIds property)
        {
            // the Device object is stored under instance 0: its instance can change
            return Tuple.Create(id.type, id.type == BacnetObjectTypes.OBJECT_DEVICE ? 0u : id.instance, property);
        }

        /// <summary>Adds one to a frame counter of the Device object.</summary>
        public void Count(BacnetPropertyIds counter)
        {
            lock (Unit.Sync)
            {
                var key = Key(new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, 0), counter);
                store[key] = Unsigned((store.TryGetValue(key, out BacnetValue value) ? (uint)value.Value : 0) + 1);
            }
        }

        /// <summary>
        /// Serves one NPDU for the devices it reaches (a confirmed request only when it reaches
        /// one); reply(device, npdu, broadcast) sends an answer.
        /// </summary>
        public static void Serve(byte[] npdu, IList<BacnetDevice> devices, uint maxApdu, Action<BacnetDevice, byte[], bool> reply)
        {
            Decoder d;
            try
            {
                d = Pdu.Apdu(npdu, out _);
                if (d == null)
                    return;
                byte first = d.Byte();
                if ((PduType)(first & 0xF0) == PduType.UnconfirmedRequest)
                {
                    if (d.Byte() != Services.WhoIs)
                        return;
                    uint low = d.Next(0) ? d.ContextUnsigned(0) : 0, high = d.Next(1) ? d.ContextUnsigned(1) : uint.MaxValue;
                    foreach (var device in devices.Where(x => x.Instance >= low && x.Instance <= high))
                        reply(device, Pdu.IAm(device.Instance, maxApdu, BacnetSegmentations.SEGMENTATION_NONE, 0), true);
                }
                else if ((PduType)(first & 0xF8) == PduType.ConfirmedRequest && devices.Count == 1)
                {
                    d.Byte();
                    byte invokeId = d.Byte(), service = d.Byte();
                    devices[0].Count(BacnetPropertyIds.MYPROP_VALID_FRAMES);
                    reply(devices[0], devices[0].Confirmed(invokeId, service, d), false);
                }
            }
            catch (Exception)
            {
                foreach (var device in devices)
                    device.Count(BacnetPropertyIds.MYPROP_ERROR_FRAMES);
            }
        }

        private byte[] Confirmed(byte invokeId, byte service, Decoder d)
        {
            if (service != Services.ReadProperty && service != Services.WriteProperty)
                return Pdu.Reject(invokeId, RejectUnrecognizedService);
            Pdu.PropertyReference(d, out BacnetObjectId id, out BacnetPropertyIds property, out uint arrayIndex);
            lock (Unit.Sync)
            {
                bool device = id.type == BacnetObjectTypes.OBJECT_DEVICE && id.instance == Instance;
                if (!device && !Served(id.type, id.instance))
                    return Pdu.Error(invokeId, service, ClassObject, UnknownObject);
                BacnetValue? current = property == BacnetPropertyIds.PROP_OBJECT_IDENTIFIER
                    ? Value(BacnetApplicationTags.BACNET_APPLICATION_TAG_OBJECT_ID, id)
                    : store.TryGetValue(Key(id, property), out BacnetValue stored) ? stored : Initial(id.type, property);
                if (current == null)
                    return Pdu.Error(invokeId, service, ClassProperty, UnknownProperty);
                if (arrayIndex != uint.MaxValue)
                    return Pdu.Error(invokeId, service, ClassProperty, NotAnArray);
                if (service == Services.ReadProperty)
                    return Pdu.ReadPropertyAck(invokeId, id, property, arrayIndex, new[] { current.Value });
                d.Expect(3, true, false);
                List<BacnetValue> values = d.ValuesUntilClosing(3);
                if (values.Count != 1 || values[0].Tag != current.Value.Tag)
                    return Pdu.Error(invokeId, service, ClassProperty, InvalidDataType);
                if (property == BacnetPropertyIds.PROP_OBJECT_IDENTIFIER)
                {
                    var newId = (BacnetObjectId)values[0].Value;
                    if (!device || newId.type != BacnetObjectTypes.OBJECT_DEVICE)
                        return Pdu.Error(invokeId, service, ClassProperty, WriteAccessDenied);
                    Instance = newId.instance;
                }
                else
                    store[Key(id, property)] = values[0];
                return Pdu.SimpleAck(invokeId, service);
            }
        }
    }
}
