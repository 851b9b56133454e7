/*
 * Builds the module's tables of named registers, keyed by strings such as UI1_SETPOINT. Each
 * constructor lets the base class take the link and sets the IP and BACnet flags where it has
 * them. It then fills the maps and only then calls CreateControls. The Modbus, USB and TCP
 * constructors fill the map through createRegisters, which places each entry by page, address and
 * size. The BACnet constructor uses createBacnetObjects, which places each entry by object type,
 * instance and property. Both fill universalInputTemperatureUnits with one unit per input and add
 * the other transport's keys as entries built with Reg(true).
 */
using MixConfigurator.Communication;
using System.IO.BACnet;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Fields, constructors, identity and register maps of the four universal input, four relay
    /// output module. Pages: 0 universal inputs, 1 relay outputs, 2 communication, 3 the IP page
    /// that Module4U4OHIP adds.
    /// </summary>
    public partial class Module4U4O : Module
    {
        /// <summary>
        /// The input and relay counts size the unit array and every per-channel loop below. As
        /// field initializers they already hold 4 when the base constructor runs and when the maps
        /// are built.
        /// </summary>
        protected int noOfUI = 4;
        protected int noOfDO = 4;
        protected bool isBacNetSlave = false;
        /// <summary>
        /// Moves the BACnet settings registers of the Modbus map from page 2 to page 3. In the
        /// BACnet map it selects the IP settings instead of the frame counters. Only the
        /// constructors that take the flag set it.
        /// </summary>
        protected bool isIpModule = false;
        /// <summary>
        /// Set only by the BACnet constructor.
        /// </summary>
        protected bool isBacnetModule = false;
        /// <summary>
        /// Device instance used by the OBJECT_DEVICE entries. It stays 0 for the Modbus, USB and
        /// TCP constructors, which build no BACnet objects.
        /// </summary>
        protected uint bacnetId = 0;

        internal string oldValue = string.Empty;

        /// <summary>
        /// The module is reached at addr over the Modbus link. isIpModule stays false, so the
        /// BACnet settings registers sit on page 2.
        /// </summary>
        public Module4U4O(byte addr, Modbus mb) : base(addr, mb)
        {
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// A call with only a USB argument binds to this overload rather than the one with the
        /// optional flag, since C# prefers the candidate that needs no default filled in. Both
        /// leave isIpModule false.
        /// </summary>
        public Module4U4O(USB usb) : base(usb)
        {
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// The same rule as the USB pair applies: a call with addr and tcp alone lands here, with
        /// isIpModule false.
        /// </summary>
        public Module4U4O(byte addr, TCP tcp) : base(addr, tcp)
        {
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// isIpModule is set before createRegisters, because the block of the BACnet settings
        /// registers depends on it.
        /// </summary>
        public Module4U4O(USB usb, bool ipModule = false) : base(usb)
        {
            isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        public Module4U4O(byte addr, TCP tcp, bool ipModule = false) : base(addr, tcp)
        {
            isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// bacnetId is assigned before createBacnetObjects, since every OBJECT_DEVICE entry is
        /// addressed with it.
        /// </summary>
        public Module4U4O(BacNode type, BacnetClient comm, bool ipModule = false) : base(type, comm)
        {
            isBacnetModule = true;
            isIpModule = ipModule;
            bacnetId = type.device_id;

            // The Modbus map is not built on this path, so keys that only createRegisters adds,
            // such as UI0_VOLTAGE or the frame counters, are absent.
            createBacnetObjects();
            CreateControls();
        }

        /// <summary>
        /// Module type id; the bootloader reports this id + 0x80.
        /// </summary>
        public new static byte getId() { return 0x55; }
        /// <summary>
        /// Returns the same text as getStaticString, so a name taken from an instance and one taken
        /// from the type match.
        /// </summary>
        public override string getName() { return "4U4O-H"; }
        public new static string getStaticString() { return "4U4O-H"; }

        /// <summary>
        /// Returns the pixel width of the widest item text in the combo's font; 0 for an empty list.
        /// </summary>
        private int DropDownWidth(ComboBox myCombo)
        {
            int maxWidth = 0;
            foreach (var obj in myCombo.Items)
            {
                // Measures with the combo's own font. The result covers the text only, with no
                // room added for a scroll bar or border.
                int width = TextRenderer.MeasureText(obj.ToString(), myCombo.Font).Width;
                if (width > maxWidth)
                {
                    maxWidth = width;
                }
            }
            return maxWidth;
        }

        /// <summary>
        /// Builds the Modbus-side register map (Modbus RTU, TCP and USB). The common addresses are
        /// those of the sibling modules; the input-function registers (mode, time, setpoint,
        /// hysteresis, blocking, command) exist only on this module.
        /// </summary>
        protected void createRegisters()
        {
            // Allocated before the loop writes one unit per input; a new array replaces any
            // earlier one.
            universalInputTemperatureUnits = new string[noOfUI];

            registers.Add("MODULE_TYPE_VERSION", new Reg(2, 0, RegisterSize.u16, RegisterType.RO, (ushort)0));
            registers.Add("HARDWARE_VERSION", new Reg(2, 129, RegisterSize.u16, RegisterType.RO));
            registers.Add("ADDR_DIP_SWITCH", new Reg(2, 1, RegisterSize.u16, RegisterType.RO));
            registers.Add("CFG_DIP_SWITCH", new Reg(2, 2, RegisterSize.u16, RegisterType.RO));
            // Each u32 counter takes two addresses, so the counters start two apart: 3-4, 5-6 and
            // 7-8.
            registers.Add("RECEIVED_FRAMES_COUNTER", new Reg(2, 3, RegisterSize.u32, RegisterType.RO));
            registers.Add("ERROR_FRAMES_COUNTER", new Reg(2, 5, RegisterSize.u32, RegisterType.RO));
            registers.Add("TRANSMITTED_FRAME_COUNTER", new Reg(2, 7, RegisterSize.u32, RegisterType.RO));
            // The live time is kept as two u16 entries, low word at 11 and high word at 12, not as
            // one u32 like the counters.
            registers.Add("LIVE_TIME_LO", new Reg(2, 11, RegisterSize.u16, RegisterType.RO));
            registers.Add("LIVE_TIME_HI", new Reg(2, 12, RegisterSize.u16, RegisterType.RO));

            // i runs from 0 to 3. With i = 2 the voltage sits at 88, the temperature at 96 and the
            // resistance at 106-107. The settings are keyed UI3_ and sit at 112, 116, 122, 152,
            // 160 and 169.
            for (int i = 0; i < noOfUI; i++)
            {
                universalInputTemperatureUnits[i] = "°C";

                // Readings are keyed 0-based, settings 1-based, as the update methods look them up.
                registers.Add($"UI{i}_VOLTAGE", new Reg(0, 86 + i, RegisterSize.u16, RegisterType.RO));
                registers.Add($"UI{i}_TEMP", new Reg(0, 94 + i, RegisterSize.s16, RegisterType.RO));
                // The stride of 2 fits the u32 width, so the four readings fill 102-109 with no
                // overlap.
                registers.Add($"UI{i}_RESISTANCE", new Reg(0, 102 + 2 * i, RegisterSize.u32, RegisterType.RO));

                registers.Add($"UI{i + 1}_SETPOINT", new Reg(0, 110 + i, RegisterSize.s16, RegisterType.RW));
                registers.Add($"UI{i + 1}_HYSTERESIS", new Reg(0, 114 + i, RegisterSize.u16, RegisterType.RW));
                registers.Add($"UI{i + 1}_TIME", new Reg(0, 120 + i, RegisterSize.u16, RegisterType.RW));
                registers.Add($"UI{i + 1}_TEMP_CFG", new Reg(0, 150 + i, RegisterSize.s16, RegisterType.RW, (uint)1));
                registers.Add($"UI{i + 1}_FILTER_CFG", new Reg(0, 158 + i, RegisterSize.u16, RegisterType.RW));
                registers.Add($"UI{i + 1}_INPUT_MODE", new Reg(0, 167 + i, RegisterSize.u16, RegisterType.RW));

                // In this map UCI is a special register on page 0, not a Reg. The BACnet map gives
                // the same key a COV increment entry.
                specialRegisters.Add($"UCI{i + 1}", new SpecialReg(0, null));

                // BACnet-only keys, kept so a file saved over BACnet loads here.
                registers.Add($"UI{i + 1}_RESOLUTION", new Reg(true));
                registers.Add($"UI{i + 1}_BLOCK_INPUT", new Reg(true));
                registers.Add($"UI{i + 1}_COMMAND", new Reg(true));
            }

            registers.Add("UNIVERSAL_INPUT_FLAG", new Reg(0, 16, RegisterSize.u16, RegisterType.RO));
            registers.Add("INPUT_BLOCKING", new Reg(0, 19, RegisterSize.u16, RegisterType.RW));
            registers.Add("DIGITAL_COMMAND", new Reg(0, 20, RegisterSize.u16, RegisterType.RW));
            registers.Add("UNIVERSAL_INPUT_RESOLUTION_FLAG", new Reg(0, 166, RegisterSize.u16, RegisterType.RW));

            // Two bits per output hold the manual-switch state.
            registers.Add("OUTPUT_HAND_STATUS", new Reg(1, 14, RegisterSize.u16, RegisterType.RO, (ushort)0));
            registers.Add("DIGITAL_OUTPUT", new Reg(1, 17, RegisterSize.u16, RegisterType.RW));
            registers.Add("WATCHDOG_TIME_CFG", new Reg(1, 140, RegisterSize.u16, RegisterType.RW));
            registers.Add("DIGITAL_OUTPUT_STATEONPOWERUP", new Reg(1, 142, RegisterSize.u16, RegisterType.RW));
            for (int i = 1; i <= noOfDO; i++)
            {
                registers.Add($"DO{i}", new Reg(true));
                registers.Add($"DO{i}_DEFAULT", new Reg(true));
            }

            registers.Add("USER_BAUDRATE", new Reg(2, 135, RegisterSize.u16, RegisterType.RW));
            registers.Add("STOP_BITS", new Reg(2, 136, RegisterSize.u16, RegisterType.RW));
            registers.Add("DATA_BITS", new Reg(2, 137, RegisterSize.u16, RegisterType.RW));
            registers.Add("PARITY_BITS", new Reg(2, 138, RegisterSize.u16, RegisterType.RW));
            registers.Add("RESPONSE_DELAY", new Reg(2, 139, RegisterSize.u16, RegisterType.RW));

            // IP modules read these on their IP page (3).
            registers.Add("ADDR_DIP_BACNET", new Reg(isIpModule ? 3 : 2, 1, RegisterSize.u16, RegisterType.RO));
            registers.Add("CFG_PROTOCOL_TYPE", new Reg(isIpModule ? 3 : 2, 2, RegisterSize.u16, RegisterType.RO));
            // The device id is split into two u16 words, at 133 and 134.
            registers.Add("BACNET_DEVICE_ID_LO", new Reg(isIpModule ? 3 : 2, 133, RegisterSize.u16, RegisterType.RW));
            registers.Add("BACNET_DEVICE_ID_HI", new Reg(isIpModule ? 3 : 2, 134, RegisterSize.u16, RegisterType.RW));
        }

        /// <summary>
        /// Builds the BACnet register map. Input n is analog input n-1, output n binary output
        /// n-1; the input-function values sit in the analog values between the watchdog (1) and
        /// the filters (n + 13), and in the binary values after the dry contacts.
        /// </summary>
        protected void createBacnetObjects()
        {
            // Filled in the input loop at index i - 1, since that loop counts from 1.
            universalInputTemperatureUnits = new string[noOfUI];

            // Analog value 0 gives the up time and the watchdog below takes analog value 1, so the
            // per-input analog values start at 2.
            registers.Add("UP-TIME", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 0), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
            registers.Add("FIRMWARE-VERSION", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.PROP_FIRMWARE_REVISION, RegisterType.RO, RegisterSize.u16));
            registers.Add("HARDWARE_VERSION", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_HARDWARE_VERSION, RegisterType.RO, RegisterSize.u16));
            // Both baud rates are u32 here, while USER_BAUDRATE in the Modbus map is a single u16
            // register.
            registers.Add("BAUDRATE", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_BAUDRATE, RegisterType.RO, RegisterSize.u32));
            registers.Add("USER_BAUDRATE", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_USER_BAUDRATE, RegisterType.RW, RegisterSize.u32));
            // Serial modules expose frame counters. IP modules expose network settings instead, as
            // str entries for the addresses and u16 entries for the ports and biasing.
            if (!isIpModule)
            {
                registers.Add("VALID_FRAMES", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_VALID_FRAMES, RegisterType.RO, RegisterSize.u32));
                registers.Add("VALID_FRAMES_NOT_FOR_US", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_VALID_FRAMES_NOT_FOR_US, RegisterType.RO, RegisterSize.u32));
                registers.Add("ERROR_FRAMES", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_ERROR_FRAMES, RegisterType.RO, RegisterSize.u32));
                registers.Add("TRANSMITTED_FRAMES", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_TRANSMITTED_FRAMES, RegisterType.RO, RegisterSize.u32));
            }
            else
            {
                registers.Add("IP", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_IP, RegisterType.RW, RegisterSize.str));
                registers.Add("MASK", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_SUBNET, RegisterType.RW, RegisterSize.str));
                registers.Add("GATEWAY", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_GATEWAY, RegisterType.RW, RegisterSize.str));
                registers.Add("HTTP_PORT", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_HTTPPORT, RegisterType.RW, RegisterSize.u16));
                registers.Add("UDP_PORT", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_UDPPORT, RegisterType.RW, RegisterSize.u16));
                registers.Add("RS485_BIASING", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_RS485BIASING, RegisterType.RW, RegisterSize.u16));
            }

            // Worked instances for input 3: analog input 2; analog values 4, 8, 12 and 16 for
            // setpoint, hysteresis, time and filter. Binary values 2, 6 and 10 hold dry contact,
            // blocking and command. Multi-state values 3, 11 and 19 hold temperature config,
            // resolution and input mode.
            for (int i = 1; i <= noOfUI; i++)
            {
                universalInputTemperatureUnits[i - 1] = "°C";
                // UI, UCI and UI_UNITS read the same analog input object and differ only in the
                // property.
                registers.Add($"UI{i}", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
                registers.Add($"UCI{i}", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_COV_INCREMENT, RegisterType.RW, RegisterSize.u16));
                registers.Add($"UI{i}_UNITS", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_UNITS, RegisterType.RO, RegisterSize.u16));
                // The offsets 1, 5, 9 and 13 keep the four blocks apart: setpoints use analog
                // values 2-5, hysteresis 6-9, time 10-13 and filters 14-17.
                registers.Add($"UI{i}_SETPOINT", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, (uint)(i + 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                registers.Add($"UI{i}_HYSTERESIS", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, (uint)(i + 5)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                registers.Add($"UI{i}_TIME", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, (uint)(i + 9)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                registers.Add($"UI{i}_FILTER_CFG", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, (uint)(i + 13)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                // Binary values 0-3, 4-7 and 8-11 hold dry contact, blocking and command.
                registers.Add($"UI{i}_DRY_CONTACT", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_VALUE, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
                registers.Add($"UI{i}_BLOCK_INPUT", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_VALUE, (uint)(i + 3)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                registers.Add($"UI{i}_COMMAND", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_VALUE, (uint)(i + 7)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                // Multi-state values 1-4, 9-12 and 17-20 hold temperature config, resolution and
                // input mode. The hand status below uses 23-26.
                registers.Add($"UI{i}_TEMP_CFG", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)i), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                registers.Add($"UI{i}_RESOLUTION", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)(i + 8)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                // The input mode is 1-based here, one above the Modbus value.
                registers.Add($"UI{i}_INPUT_MODE", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)(i + 16)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
            }

            for (int i = 1; i <= noOfDO; i++)
            {
                // DO and DO_DEFAULT share one binary output object and are read through different
                // properties.
                registers.Add($"DO{i}", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_OUTPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                // The relinquish default of the output object serves as the power-up state.
                registers.Add($"DO{i}_DEFAULT", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_OUTPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_RELINQUISH_DEFAULT, RegisterType.RW, RegisterSize.u16));
                // The key carries a dash, as in DO-1_HAND_STATUS, and must be looked up in that
                // form.
                registers.Add($"DO-{i}_HAND_STATUS", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)(i + 22)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
            }
            registers.Add("WATCHDOG_TIME_CFG", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 1), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));

            // Modbus-only keys, kept so a file saved over Modbus loads here.
            registers.Add("UNIVERSAL_INPUT_RESOLUTION_FLAG", new Reg(true));
            registers.Add("INPUT_BLOCKING", new Reg(true));
            registers.Add("DIGITAL_COMMAND", new Reg(true));
            registers.Add("DIGITAL_OUTPUT", new Reg(true));
            registers.Add("DIGITAL_OUTPUT_STATEONPOWERUP", new Reg(true));

            // The six special entries are added only for IP modules. They go into a map separate
            // from registers, so the IP key here does not clash with the IP register above.
            if (isIpModule)
            {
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
