/*
 * Describes a device with four universal inputs and four analog outputs by filling the inherited
 * `registers`, `specialRegisters` and `bacnetSpecialRegisters` tables with named entries, then
 * building its controls. The serial, USB and TCP constructors call `createRegisters`, which
 * addresses each value by block and register number. The `BacnetClient` constructor calls
 * `createBacnetObjects` instead, which addresses each value by BACnet object type, instance and
 * property. An instance therefore holds only one of the two layouts. The flags `isIpModule`,
 * `isBacnetModule` and `bacnetId` must be set before the table-building call, because both
 * builders read them.
 */
using MixConfigurator.Communication;
using System;
using System.IO.BACnet;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class Module4U4A : Module
    {
        /*New objects*/
        protected int noOfUI = 4;
        /// <summary>
        /// Loop bound for the output entries in both builders; `noOfUI` plays the same role for
        /// inputs and also sizes `universalInputTemperatureUnits`.
        /// </summary>
        protected int noOfAO = 4;
        protected bool isBacNetSlave = false;
        /// <summary>
        /// Chooses the `ARCHIEVE` block instead of `ANALOG_INPUT` for the BACnet settings entries
        /// in `createRegisters`. In `createBacnetObjects` it chooses between the frame-counter
        /// entries and the IP-settings entries. The constructors without a bool leave it false.
        /// </summary>
        protected bool isIpModule = false;
        /// <summary>
        /// Set true only by the `BacnetClient` constructor, before `createBacnetObjects` runs.
        /// Together with `isIpModule`, it gates the `bacnetSpecialRegisters` entries.
        /// </summary>
        protected bool isBacnetModule = false;
        /// <summary>
        /// Instance number used for every `OBJECT_DEVICE` id in `createBacnetObjects`, so it is
        /// assigned from `device_id` before that method is called.
        /// </summary>
        protected uint bacnetId = 0;

        internal string oldValue = string.Empty;

        public Module4U4A(byte addr, Modbus mb) : base(addr, mb)
        {
            createRegisters();
            CreateControls();
        }

        public Module4U4A(USB usb) : base(usb)
        {
            createRegisters();
            CreateControls();
        }

        public Module4U4A(byte addr, TCP tcp) : base(addr, tcp)
        {
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// Under C# overload resolution, a call with only a `USB` argument binds to the
        /// one-parameter constructor above, not to this one. This overload runs only when the bool
        /// is passed explicitly, and only then can `isIpModule` become true on this path.
        /// </summary>
        public Module4U4A(USB usb, bool ipModule = false) : base(usb)
        {
            isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// As with the `USB` pair, `(addr, tcp)` alone binds to the two-parameter constructor. The
        /// flag is stored before `createRegisters`, since that method reads it to pick the block
        /// for the BACnet settings entries.
        /// </summary>
        public Module4U4A(byte addr, TCP tcp, bool ipModule = false) : base(addr, tcp)
        {
            isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// Takes the BACnet path: it builds object/property entries instead of Modbus-style
        /// registers. Both flags and `bacnetId` are assigned first because `createBacnetObjects`
        /// reads all three.
        /// </summary>
        public Module4U4A(BacNode type, BacnetClient comm, bool _isIpModule = false) : base(type, comm)
        {
            isBacnetModule = true;
            isIpModule = _isIpModule;
            bacnetId = type.device_id;

            createBacnetObjects();
            CreateControls();
        }

        /// <summary>
        /// Static and marked `new`, so it hides the base member rather than overriding it. Which
        /// one runs depends on the type name used at the call, not on an instance.
        /// </summary>
        public new static byte getId() { return 0x56; }
        /// <summary>
        /// Returns the same text as `getStaticString`; the two must be changed together.
        /// </summary>
        public override string getName() { return "4U4A-H"; }
        public static string getStaticString() { return "4U4A-H"; }

        /// <summary>
        /// Each `Reg` here takes a block, a register number, a size, an access mode and sometimes a
        /// default value. Names built from `i` run zero-based (`UI0`..`UI3`, `AO0`..`AO3`), while
        /// names built from `i + 1` run one-based (`UI1`..`UI4`, `AO1`..`AO4`). Lookups must use
        /// the same form.
        /// </summary>
        protected void createRegisters()
        {
            universalInputTemperatureUnits = new string[noOfUI];

            registers.Add("MODULE_TYPE_VERSION", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(0), RegisterSize.u16, RegisterType.RO, (ushort)0));
            registers.Add("HARDWARE_VERSION", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(129), RegisterSize.u16, RegisterType.RO));
            registers.Add("ADDR_DIP_SWITCH", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(1), RegisterSize.u16, RegisterType.RO));
            registers.Add("CFG_DIP_SWITCH", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(2), RegisterSize.u16, RegisterType.RO));
            // The u32 counters each occupy two consecutive 16-bit registers, which is why their
            // numbers step by two: received at 3–4, error at 5–6, transmitted at 7–8.
            registers.Add("RECEIVED_FRAMES_COUNTER", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(3), RegisterSize.u32, RegisterType.RO));
            registers.Add("ERROR_FRAMES_COUNTER", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(5), RegisterSize.u32, RegisterType.RO));
            registers.Add("TRANSMITTED_FRAME_COUNTER", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(7), RegisterSize.u32, RegisterType.RO));

            for (int i = 0; i < noOfUI; i++)
            {
                universalInputTemperatureUnits[i] = "°C";

                // Live readings per input. Voltage uses 86..89 and temperature (signed) uses
                // 94..97. Resistance is u32 at 102 + 2i, giving 102, 104, 106 and 108, each
                // spanning two registers.
                registers.Add($"UI{i}_VOLTAGE", new Reg((byte)RegisterBlock.UNIVERSAL_INPUT, (ushort)(86 + i), RegisterSize.u16, RegisterType.RO));
                registers.Add($"UI{i}_TEMP", new Reg((byte)RegisterBlock.UNIVERSAL_INPUT, (ushort)(94 + i), RegisterSize.s16, RegisterType.RO));
                registers.Add($"UI{i}_RESISTANCE", new Reg((byte)RegisterBlock.UNIVERSAL_INPUT, (ushort)(102 + (i * 2)), RegisterSize.u32, RegisterType.RO));

                // Per-input settings use keys `UI1`..`UI4`. Temperature config is at 150..153 with
                // default 1, and filter config is at 158..161.
                registers.Add($"UI{i + 1}_TEMP_CFG", new Reg((byte)RegisterBlock.UNIVERSAL_INPUT, (ushort)(150 + i), RegisterSize.s16, RegisterType.RW, (uint)1));
                registers.Add($"UI{i + 1}_FILTER_CFG", new Reg((byte)RegisterBlock.UNIVERSAL_INPUT, (ushort)(158 + i), RegisterSize.u16, RegisterType.RW));

                // These entries carry no register number. `UCI1`..`UCI4` hold only the block and a
                // null `reg`, and `UI{n}_RESOLUTION` is created with `Reg(true)`.
                specialRegisters.Add($"UCI{i + 1}", new SpecialReg(block: (byte)RegisterBlock.UNIVERSAL_INPUT, reg: null));
                registers.Add($"UI{i + 1}_RESOLUTION", new Reg(true));
            }

            // A single register for the whole input group, separate from the per-input entries
            // filled in the loop.
            registers.Add("UNIVERSAL_INPUT_FLAG", new Reg((byte)RegisterBlock.UNIVERSAL_INPUT, (ushort)(16), RegisterSize.u16, RegisterType.RO));

            for (int i = 0; i < noOfAO; i++)
            {
                // For i = 0..3: value is at 120..123, power-up value at 144..147, and config at
                // 167..170 with default 0. Hand value (read-only) is at 124..127 but is keyed
                // `AO0`..`AO3`, unlike the other three.
                registers.Add($"AO{i + 1}_VALUE", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, registerNumber: (ushort)(120 + i), registerSize: RegisterSize.u16, registerType: RegisterType.RW));
                registers.Add($"AO{i + 1}_VALUE_ONPOWERUP", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, registerNumber: (ushort)(144 + i), registerSize: RegisterSize.u16, registerType: RegisterType.RW));
                registers.Add($"AO{i + 1}_CFG", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, registerNumber: (ushort)(167 + i), registerSize: RegisterSize.u16, registerType: RegisterType.RW, defaultValue: (uint)0));
                registers.Add($"AO{i}_HAND_VALUE", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, registerNumber: (ushort)(124 + i), registerSize: RegisterSize.u16, registerType: RegisterType.RO));
                specialRegisters.Add($"ACI{i + 1}", new SpecialReg(block: (byte)RegisterBlock.ANALOG_OUTPUT, reg: null));
            }

            // One register for all outputs, with default 0, in the same block as the per-output
            // entries.
            registers.Add("OUTPUT_HAND_STATUS", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, registerNumber: (ushort)(14), registerSize: RegisterSize.u16, registerType: RegisterType.RO, defaultValue: (ushort)0));

            // Serial settings occupy 135..139 in the `ANALOG_INPUT` block and are writable, unlike
            // the other entries in that block. The watchdog at 140 sits in the output block.
            registers.Add("USER_BAUDRATE", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(135), RegisterSize.u16, RegisterType.RW));
            registers.Add("STOP_BITS", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(136), RegisterSize.u16, RegisterType.RW));
            registers.Add("DATA_BITS", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(137), RegisterSize.u16, RegisterType.RW));
            registers.Add("PARITY_BITS", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(138), RegisterSize.u16, RegisterType.RW));
            registers.Add("RESPONSE_DELAY", new Reg((byte)RegisterBlock.ANALOG_INPUT, (ushort)(139), RegisterSize.u16, RegisterType.RW));
            registers.Add("WATCHDOG-AO", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, registerNumber: (ushort)(140), registerSize: RegisterSize.u16, registerType: RegisterType.RW));

            /*Flags*/
            registers.Add("ANALOG_OUTPUT_FLAG", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, registerNumber: (ushort)(18), registerSize: RegisterSize.u16, registerType: RegisterType.RW));
            // Output flags are at 18 and the power-up flags at 143; the input resolution flag is
            // at 166. `createBacnetObjects` replaces that last one with a `Reg(true)` entry.
            registers.Add("ANALOG_OUTPUT_FLAG_STATEONPOWERUP", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, registerNumber: (ushort)(143), registerSize: RegisterSize.u16, registerType: RegisterType.RW));
            registers.Add("UNIVERSAL_INPUT_RESOLUTION_FLAG", new Reg(block: (byte)RegisterBlock.UNIVERSAL_INPUT, registerNumber: (ushort)(166), registerSize: RegisterSize.u16, registerType: RegisterType.RW));

            /*Live time*/
            registers.Add("LIVE_TIME_LO", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, registerNumber: (ushort)(11), registerSize: RegisterSize.u16, registerType: RegisterType.RO));
            // The two halves sit in adjacent registers 11 and 12 but are kept as separate u16
            // entries, so any 32-bit total must be put together from both by the reader.
            registers.Add("LIVE_TIME_HI", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, registerNumber: (ushort)(12), registerSize: RegisterSize.u16, registerType: RegisterType.RO));

            /*BacNet settings*/
            registers.Add("ADDR_DIP_BACNET", new Reg(block: isIpModule ? (byte)RegisterBlock.ARCHIEVE : (byte)RegisterBlock.ANALOG_INPUT, registerNumber: (ushort)(1), registerSize: RegisterSize.u16, registerType: RegisterType.RO));
            registers.Add("CFG_PROTOCOL_TYPE", new Reg(block: isIpModule ? (byte)RegisterBlock.ARCHIEVE : (byte)RegisterBlock.ANALOG_INPUT, registerNumber: (ushort)(2), registerSize: RegisterSize.u16, registerType: RegisterType.RO));   //modbus - 0 / bacnet - 1
            // The device id is split across two writable 16-bit registers, 133 and 134, in the
            // same block chosen above.
            registers.Add("BACNET_DEVICE_ID_LO", new Reg(block: isIpModule ? (byte)RegisterBlock.ARCHIEVE : (byte)RegisterBlock.ANALOG_INPUT, registerNumber: (ushort)(133), registerSize: RegisterSize.u16, registerType: RegisterType.RW));
            registers.Add("BACNET_DEVICE_ID_HI", new Reg(block: isIpModule ? (byte)RegisterBlock.ARCHIEVE : (byte)RegisterBlock.ANALOG_INPUT, registerNumber: (ushort)(134), registerSize: RegisterSize.u16, registerType: RegisterType.RW));
        }

        /// <summary>
        /// Several keys match names from `createRegisters` (`HARDWARE_VERSION`, `USER_BAUDRATE`,
        /// `WATCHDOG-AO`, `AO{n}_VALUE`), so the same lookup names exist under either layout.
        /// Device-wide properties are addressed on the `OBJECT_DEVICE` with instance `bacnetId`.
        /// </summary>
        protected void createBacnetObjects()
        {
            universalInputTemperatureUnits = new string[noOfUI];

            // Up-time is analog value instance 0, while the watchdog further down uses analog
            // value instance 1. The two instances must stay distinct.
            registers.Add("UP-TIME", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 0), propertyId: BacnetPropertyIds.PROP_PRESENT_VALUE, registerType: Module.RegisterType.RO, registerSize: Module.RegisterSize.u16));
            registers.Add("FIRMWARE-VERSION", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), propertyId: BacnetPropertyIds.PROP_FIRMWARE_REVISION, registerType: RegisterType.RO, registerSize: RegisterSize.u16));
            registers.Add("HARDWARE_VERSION", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_HARDWARE_VERSION, registerType: RegisterType.RO, registerSize: RegisterSize.u16));
            registers.Add("BAUDRATE", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_BAUDRATE, registerType: RegisterType.RO, registerSize: RegisterSize.u32));
            // Unlike the register layout, here `USER_BAUDRATE` is u32 and is tagged with the
            // output block.
            registers.Add("USER_BAUDRATE", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_USER_BAUDRATE, registerType: RegisterType.RW, registerSize: RegisterSize.u32));

            // Serial devices get frame counters, while IP devices get network settings instead, so
            // only one of these two key sets exists per instance.
            if (!isIpModule)
            {
                registers.Add("VALID_FRAMES", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_VALID_FRAMES, registerType: RegisterType.RO, registerSize: RegisterSize.u32));
                registers.Add("VALID_FRAMES_NOT_FOR_US", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_VALID_FRAMES_NOT_FOR_US, registerType: RegisterType.RO, registerSize: RegisterSize.u32));
                registers.Add("ERROR_FRAMES", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_ERROR_FRAMES, registerType: RegisterType.RO, registerSize: RegisterSize.u32));
                registers.Add("TRANSMITTED_FRAMES", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_TRANSMITTED_FRAMES, registerType: RegisterType.RO, registerSize: RegisterSize.u32));
            }
            else
            {
                // Address, mask and gateway use the `str` size, not a numeric one, while the ports
                // and biasing stay u16.
                registers.Add("IP", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_IP, registerType: RegisterType.RW, registerSize: RegisterSize.str));
                registers.Add("MASK", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_SUBNET, registerType: RegisterType.RW, registerSize: RegisterSize.str));
                registers.Add("GATEWAY", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_GATEWAY, registerType: RegisterType.RW, registerSize: RegisterSize.str));
                registers.Add("HTTP_PORT", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_HTTPPORT, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
                registers.Add("UDP_PORT", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_UDPPORT, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
                registers.Add("RS485_BIASING", new Reg(block: (byte)RegisterBlock.ANALOG_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), propertyId: BacnetPropertyIds.MYPROP_RS485BIASING, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
            }


            // The loop is one-based, so keys run `UI1`..`UI4` and the array index is `i - 1`. For
            // i = 1..4: analog input instances are 0..3 (present value, COV increment, units),
            // filter uses analog values 14..17, dry contact uses binary values 0..3, temperature
            // config uses multi-state values 1..4, and resolution uses multi-state values 9..12.
            for (int i = 1; i <= noOfUI; i++)
            {
                universalInputTemperatureUnits[i - 1] = "°C";
                registers.Add($"UI{i}", new Reg(block: (byte)RegisterBlock.UNIVERSAL_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)i - 1), propertyId: BacnetPropertyIds.PROP_PRESENT_VALUE, registerType: RegisterType.RO, registerSize: RegisterSize.u16));
                // Here `UCI{n}` goes into `registers` with a real object and property. The
                // register layout instead puts the same names in `specialRegisters` with a null
                // `reg`.
                registers.Add($"UCI{i}", new Reg(block: (byte)RegisterBlock.UNIVERSAL_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)i - 1), propertyId: BacnetPropertyIds.PROP_COV_INCREMENT, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
                registers.Add($"UI{i}_UNITS", new Reg(block: (byte)RegisterBlock.UNIVERSAL_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)i - 1), propertyId: BacnetPropertyIds.PROP_UNITS, registerType: RegisterType.RO, registerSize: RegisterSize.u16));
                registers.Add($"UI{i}_FILTER_CFG", new Reg(block: (byte)RegisterBlock.UNIVERSAL_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, (uint)i + 13), propertyId: BacnetPropertyIds.PROP_PRESENT_VALUE, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
                registers.Add($"UI{i}_DRY_CONTACT", new Reg(block: (byte)RegisterBlock.UNIVERSAL_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_VALUE, (uint)i - 1), propertyId: BacnetPropertyIds.PROP_PRESENT_VALUE, registerType: RegisterType.RO, registerSize: RegisterSize.u16));
                registers.Add($"UI{i}_TEMP_CFG", new Reg(block: (byte)RegisterBlock.UNIVERSAL_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)i), propertyId: BacnetPropertyIds.PROP_PRESENT_VALUE, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
                registers.Add($"UI{i}_RESOLUTION", new Reg(block: (byte)RegisterBlock.UNIVERSAL_INPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)i + 8), propertyId: BacnetPropertyIds.PROP_PRESENT_VALUE, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
            }
            registers.Add("UNIVERSAL_INPUT_RESOLUTION_FLAG", new Reg(true));

            // For i = 1..4, analog output instances 0..3 carry value, COV increment and relinquish
            // default. Hand value maps to analog values 22..25 and config to multi-state values
            // 17..20.
            for (int i = 1; i <= noOfAO; i++)
            {
                registers.Add($"AO{i}_VALUE", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, (uint)i - 1), propertyId: BacnetPropertyIds.PROP_PRESENT_VALUE, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
                registers.Add($"ACI{i}", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, (uint)i - 1), propertyId: BacnetPropertyIds.PROP_COV_INCREMENT, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
                // The power-up value is mapped to relinquish default, the standard BACnet value an
                // output takes when no command is active in its priority array.
                registers.Add($"AO{i}_VALUE_ONPOWERUP", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, (uint)i - 1), propertyId: BacnetPropertyIds.PROP_RELINQUISH_DEFAULT, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
                registers.Add($"AO{i}_HAND_VALUE", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, (uint)i + 21), propertyId: BacnetPropertyIds.PROP_PRESENT_VALUE, registerType: RegisterType.RO, registerSize: RegisterSize.u16));
                registers.Add($"AO{i}_CFG", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)i + 16), propertyId: BacnetPropertyIds.PROP_PRESENT_VALUE, registerType: RegisterType.RW, registerSize: RegisterSize.u16));
            }
            registers.Add("WATCHDOG-AO", new Reg(block: (byte)RegisterBlock.ANALOG_OUTPUT, bacnetAddr: new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 1), propertyId: BacnetPropertyIds.PROP_PRESENT_VALUE, registerType: RegisterType.RW, registerSize: RegisterSize.u16));

            // This method runs only after the BACnet constructor has set `isBacnetModule` true, so
            // on that path the test turns on `isIpModule` alone.
            if (isIpModule && isBacnetModule)
            {
                // Six short keys added with `Reg(true)` and no object or property given here; they
                // exist only for IP devices on the BACnet path.
                bacnetSpecialRegisters.Add("IP", new Reg(true));
                bacnetSpecialRegisters.Add("SN", new Reg(true));
                bacnetSpecialRegisters.Add("GW", new Reg(true));
                bacnetSpecialRegisters.Add("MAC", new Reg(true));
                bacnetSpecialRegisters.Add("HP", new Reg(true));
                bacnetSpecialRegisters.Add("BP", new Reg(true));
            }
        }
    }
}
