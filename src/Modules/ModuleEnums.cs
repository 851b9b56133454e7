namespace MixConfigurator.Modules
{
    /// <summary>
    /// Register pages (tab indexes) of the 4U4A module: 0 universal inputs, 1 analog outputs,
    /// 2 settings, 3 the IP tab of the IP variant.
    /// </summary>
    public enum RegisterBlock
    {
        UNIVERSAL_INPUT = 0,
        ANALOG_OUTPUT = 1,
        ANALOG_INPUT = 2,
        ARCHIEVE = 3
    }

    /// <summary>
    /// Register keys used by name only (ToString()), so each member equals its key.
    /// </summary>
    public enum RegisterAddress
    {
        MODULE_TYPE_VERSION,
        MODBUS_DEVICE_ADDRESS,
        CFG_PROTOCOL_TYPE,
        BACNET_DEVICE_ID_LO,
        BACNET_DEVICE_ID_HI,
        ADDR_DIP_BACNET
    }

    /// <summary>
    /// Argument of readWriteWorker: Write has the value 1, the same as the plain int other
    /// modules pass for a write.
    /// </summary>
    public enum ProtocolDirection
    {
        ProtocolDirectionRead = 0,
        ProtocolDirectionWrite = 1
    }
}
