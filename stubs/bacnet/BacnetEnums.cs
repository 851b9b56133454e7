// Stand-in for the System.IO.BACnet library: the enumerations the configurator names, numbered as
// in the BACnet standard (ASHRAE 135), plus the codes the wire codec needs.
namespace System.IO.BACnet
{
    public enum BacnetAddressTypes
    {
        None = 0,
        IP = 1,
        MSTP = 2,
    }

    public enum BacnetApplicationTags
    {
        BACNET_APPLICATION_TAG_NULL = 0,
        BACNET_APPLICATION_TAG_BOOLEAN = 1,
        BACNET_APPLICATION_TAG_UNSIGNED_INT = 2,
        BACNET_APPLICATION_TAG_SIGNED_INT = 3,
        BACNET_APPLICATION_TAG_REAL = 4,
        BACNET_APPLICATION_TAG_DOUBLE = 5,
        BACNET_APPLICATION_TAG_OCTET_STRING = 6,
        BACNET_APPLICATION_TAG_CHARACTER_STRING = 7,
        BACNET_APPLICATION_TAG_BIT_STRING = 8,
        BACNET_APPLICATION_TAG_ENUMERATED = 9,
        BACNET_APPLICATION_TAG_DATE = 10,
        BACNET_APPLICATION_TAG_TIME = 11,
        BACNET_APPLICATION_TAG_OBJECT_ID = 12,
    }

    public enum BacnetObjectTypes : uint
    {
        OBJECT_ANALOG_INPUT = 0,
        OBJECT_ANALOG_OUTPUT = 1,
        OBJECT_ANALOG_VALUE = 2,
        OBJECT_BINARY_INPUT = 3,
        OBJECT_BINARY_OUTPUT = 4,
        OBJECT_BINARY_VALUE = 5,
        OBJECT_DEVICE = 8,
        OBJECT_MULTI_STATE_INPUT = 13,
        OBJECT_MULTI_STATE_OUTPUT = 14,
        OBJECT_MULTI_STATE_VALUE = 19,
        OBJECT_ACCUMULATOR = 23,
    }

    /// <summary>
    /// The MYPROP_* ids are the modules' proprietary Device properties; their numbers on real
    /// firmware are unknown, so they are chosen here in the proprietary range (512 and above).
    /// </summary>
    public enum BacnetPropertyIds : uint
    {
        PROP_COV_INCREMENT = 22,
        PROP_FIRMWARE_REVISION = 44,
        PROP_MODEL_NAME = 70,
        PROP_OBJECT_IDENTIFIER = 75,
        PROP_PRESENT_VALUE = 85,
        PROP_RELINQUISH_DEFAULT = 104,
        PROP_UNITS = 117,
        MYPROP_HARDWARE_VERSION = 512,
        MYPROP_BAUDRATE = 513,
        MYPROP_USER_BAUDRATE = 514,
        MYPROP_VALID_FRAMES = 515,
        MYPROP_VALID_FRAMES_NOT_FOR_US = 516,
        MYPROP_ERROR_FRAMES = 517,
        MYPROP_TRANSMITTED_FRAMES = 518,
        MYPROP_IP = 519,
        MYPROP_SUBNET = 520,
        MYPROP_GATEWAY = 521,
        MYPROP_HTTPPORT = 522,
        MYPROP_UDPPORT = 523,
        MYPROP_RS485BIASING = 524,
    }

    public enum BacnetSegmentations
    {
        SEGMENTATION_BOTH = 0,
        SEGMENTATION_TRANSMIT = 1,
        SEGMENTATION_RECEIVE = 2,
        SEGMENTATION_NONE = 3,
    }

    /// <summary>Max-segments-accepted field of a confirmed request (bits 4..6).</summary>
    public enum BacnetMaxSegments : byte
    {
        MAX_SEG0 = 0x00,
        MAX_SEG2 = 0x10,
        MAX_SEG4 = 0x20,
        MAX_SEG8 = 0x30,
        MAX_SEG16 = 0x40,
        MAX_SEG32 = 0x50,
        MAX_SEG64 = 0x60,
        MAX_SEG65 = 0x70,
    }
}
