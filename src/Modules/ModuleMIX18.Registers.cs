/*
 * Builds the register map of the mixed-point module in one of two forms, and the constructor
 * chooses which. USB and TCP links get the Modbus map, keyed to page numbers and word addresses;
 * BACnet links get the BACnet map, keyed to object ids and properties. Every constructor first
 * stores the point counts and flags through setPoints, then fills one map, then calls
 * CreateControls, so the per-point loops see the counts passed in rather than the field defaults.
 * A few keys of the other protocol are added to each map as Reg(true) entries. The IP flag moves
 * four Modbus settings keys to page 5 and, under BACnet, swaps the frame counters for network
 * settings.
 */
using MixConfigurator.Communication;
using System.IO.BACnet;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Fields, constructors and register maps of the mixed-point module. The point counts come
    /// from the derived class (18 points: 5 DI, 5 UI, 4 AO, 4 DO). Pages: 0 digital inputs,
    /// 1 digital outputs, 2 universal inputs, 3 analog outputs, 4 settings, 5 the IP page that
    /// ModuleMIX18IP adds.
    /// </summary>
    public partial class ModuleMIX18 : Module
    {
        /// <summary>
        /// These are the defaults of the 18-point layout; every constructor overwrites all four in
        /// setPoints before any map is built.
        /// </summary>
        protected int noOfDI = 5;
        protected int noOfUI = 5;
        protected int noOfAO = 4;
        protected int noOfDO = 4;
        protected bool isBacNetSlave = false;
        protected bool isIpModule = false;
        /// <summary>
        /// These are set only by the BACnet constructor, together with bacnetId, which stays 0 for
        /// USB and TCP links.
        /// </summary>
        protected bool isBacnetModule = false;
        protected uint bacnetId = 0;

        /// <summary>
        /// Offers the extended analog output types in the output configuration dialog.
        /// </summary>
        protected bool _extendedAO = false;

        internal string oldValue = string.Empty;

        public ModuleMIX18(USB usb, int noDI, int noUI, int noAO, int noDO, bool exAO, bool ipModule) : base(usb)
        {
            // The order matters. createRegisters sizes its loops from the noOf fields and picks
            // page 4 or 5 from isIpModule, and setPoints sets both. In the other order it would
            // use the field defaults 5/5/4/4 and the non-IP pages.
            setPoints(noDI, noUI, noAO, noDO, exAO, ipModule);
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// Works like the USB constructor, but for a module at Modbus address addr reached through
        /// tcp.
        /// </summary>
        public ModuleMIX18(byte addr, TCP tcp, int noDI, int noUI, int noAO, int noDO, bool exAO, bool ipModule) : base(addr, tcp)
        {
            setPoints(noDI, noUI, noAO, noDO, exAO, ipModule);
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// Fixes the standard 18-point layout (5, 5, 4, 4) and turns on the extended analog output
        /// types; only the IP flag is left to the caller.
        /// </summary>
        public ModuleMIX18(BacNode type, BacnetClient comm, bool ipModule) : this(type, comm, 5, 5, 4, 4, true, ipModule)
        {
        }

        /// <summary>
        /// isBacnetModule and bacnetId are set before createBacnetObjects, since every
        /// OBJECT_DEVICE entry is addressed with the id.
        /// </summary>
        public ModuleMIX18(BacNode type, BacnetClient comm, int noDI, int noUI, int noAO, int noDO, bool exAO, bool ipModule) : base(type, comm)
        {
            setPoints(noDI, noUI, noAO, noDO, exAO, ipModule);
            isBacnetModule = true;
            bacnetId = type.device_id;
            createBacnetObjects();
            CreateControls();
        }

        public override string getName() { return "MIX18"; }
        /// <summary>
        /// Because of new, this hides the base's static member, so the string returned depends on
        /// the static type the call is written against.
        /// </summary>
        public new static string getStaticString() { return "MIX18"; }

        /// <summary>
        /// Stores the point counts and flags; the register maps and pages are sized from them.
        /// </summary>
        private void setPoints(int noDI, int noUI, int noAO, int noDO, bool exAO, bool ipModule)
        {
            noOfDI = noDI;
            noOfUI = noUI;
            noOfAO = noAO;
            noOfDO = noDO;
            _extendedAO = exAO;
            isIpModule = ipModule;
            // Holds one unit string per universal input, each starting as °C. The array is
            // replaced, so a second call resets every unit.
            universalInputTemperatureUnits = new string[noOfUI];
            for (int i = 0; i < noOfUI; i++)
            {
                universalInputTemperatureUnits[i] = "°C";
            }
        }

        /// <summary>
        /// Modbus-side register map (TCP and USB), at the addresses the sibling modules use for
        /// the same keys.
        /// </summary>
        protected void createRegisters()
        {
            // Page 4 holds the settings. The 32-bit counters take two words each, so RECEIVED at 3
            // spans 3-4, ERROR spans 5-6 and TRANSMITTED spans 7-8.
            registers.Add("MODULE_TYPE_VERSION", new Reg(4, 0, RegisterSize.u16, RegisterType.RO, (ushort)0));
            registers.Add("HARDWARE_VERSION", new Reg(4, 129, RegisterSize.u16, RegisterType.RO));
            registers.Add("ADDR_DIP_SWITCH", new Reg(4, 1, RegisterSize.u16, RegisterType.RO));
            registers.Add("CFG_DIP_SWITCH", new Reg(4, 2, RegisterSize.u16, RegisterType.RO));
            registers.Add("RECEIVED_FRAMES_COUNTER", new Reg(4, 3, RegisterSize.u32, RegisterType.RO));
            registers.Add("ERROR_FRAMES_COUNTER", new Reg(4, 5, RegisterSize.u32, RegisterType.RO));
            registers.Add("TRANSMITTED_FRAME_COUNTER", new Reg(4, 7, RegisterSize.u32, RegisterType.RO));
            // The lifetime is split into two 16-bit registers, with the low word at 11 and the
            // high word at 12.
            registers.Add("LIVE_TIME_LO", new Reg(4, 11, RegisterSize.u16, RegisterType.RO));
            registers.Add("LIVE_TIME_HI", new Reg(4, 12, RegisterSize.u16, RegisterType.RO));
            registers.Add("USER_BAUDRATE", new Reg(4, 135, RegisterSize.u16, RegisterType.RW));
            registers.Add("STOP_BITS", new Reg(4, 136, RegisterSize.u16, RegisterType.RW));
            registers.Add("DATA_BITS", new Reg(4, 137, RegisterSize.u16, RegisterType.RW));
            registers.Add("PARITY_BITS", new Reg(4, 138, RegisterSize.u16, RegisterType.RW));
            registers.Add("RESPONSE_DELAY", new Reg(4, 139, RegisterSize.u16, RegisterType.RW));

            // IP modules read these on their IP page (5).
            registers.Add("ADDR_DIP_BACNET", new Reg(isIpModule ? 5 : 4, 1, RegisterSize.u16, RegisterType.RO));
            // On a non-IP module these two keys share page 4 addresses 1 and 2 with
            // ADDR_DIP_SWITCH and CFG_DIP_SWITCH, so both pairs of keys read the same registers.
            registers.Add("CFG_PROTOCOL_TYPE", new Reg(isIpModule ? 5 : 4, 2, RegisterSize.u16, RegisterType.RO));
            // The BACnet device id is written as two 16-bit halves, the low half at 133 and the
            // high half at 134.
            registers.Add("BACNET_DEVICE_ID_LO", new Reg(isIpModule ? 5 : 4, 133, RegisterSize.u16, RegisterType.RW));
            registers.Add("BACNET_DEVICE_ID_HI", new Reg(isIpModule ? 5 : 4, 134, RegisterSize.u16, RegisterType.RW));

            registers.Add("DIGITAL_INPUT", new Reg(0, 15, RegisterSize.u16, RegisterType.RO));
            registers.Add("COUNTER_RESET_FLAG", new Reg(0, 21, RegisterSize.u16, RegisterType.RW));
            for (int i = 0; i < noOfDI; i++)
            {
                // Each counter is u32, so the stride is two words: DI1 at 22, DI2 at 24, and so on
                // up to DI5 at 30-31 with five inputs.
                registers.Add($"DI{i + 1}_COUNTER", new Reg(0, 22 + 2 * i, RegisterSize.u32, RegisterType.RW));
            }

            // Page 1 has no per-output Modbus addresses; the per-output keys added below are
            // placeholders only.
            registers.Add("DIGITAL_OUTPUT", new Reg(1, 17, RegisterSize.u16, RegisterType.RW));
            registers.Add("WATCHDOG-DO", new Reg(1, 140, RegisterSize.u16, RegisterType.RW));
            registers.Add("DIGITAL_OUTPUT_STATEONPOWERUP", new Reg(1, 142, RegisterSize.u16, RegisterType.RW));
            for (int i = 1; i <= noOfDO; i++)
            {
                // BACnet-only keys, kept so a file saved over BACnet loads here.
                registers.Add($"DO{i}", new Reg(true));
                registers.Add($"DO{i}_DEFAULT", new Reg(true));
            }

            registers.Add("UNIVERSAL_INPUT_FLAG", new Reg(2, 16, RegisterSize.u16, RegisterType.RO));
            registers.Add("UNIVERSAL_INPUT_RESOLUTION_FLAG", new Reg(2, 166, RegisterSize.u16, RegisterType.RW));
            for (int i = 0; i < noOfUI; i++)
            {
                // The keys mix two bases. The measurement keys use the zero-based i (UI0_VOLTAGE
                // to UI4_VOLTAGE), while the configuration keys use i + 1 (UI1_TEMP_CFG to
                // UI5_TEMP_CFG), matching the one-based names of the BACnet map. With five inputs,
                // voltages take 86-90 and temperatures 94-98.
                registers.Add($"UI{i}_VOLTAGE", new Reg(2, 86 + i, RegisterSize.u16, RegisterType.RO));
                registers.Add($"UI{i}_TEMP", new Reg(2, 94 + i, RegisterSize.s16, RegisterType.RO));
                // Resistance is u32, so each input takes two words, starting at 102, 104, and so
                // on up to 110.
                registers.Add($"UI{i}_RESISTANCE", new Reg(2, 102 + 2 * i, RegisterSize.u32, RegisterType.RO));
                registers.Add($"UI{i + 1}_TEMP_CFG", new Reg(2, 150 + i, RegisterSize.s16, RegisterType.RW, (uint)1));
                registers.Add($"UI{i + 1}_FILTER_CFG", new Reg(2, 158 + i, RegisterSize.u16, RegisterType.RW));
                registers.Add($"UI{i + 1}_RESOLUTION", new Reg(true));
                // The UCI keys go to specialRegisters with page 2 and no address. In the BACnet
                // map the same names are the inputs' COV increment.
                specialRegisters.Add($"UCI{i + 1}", new SpecialReg(2, null));
            }

            registers.Add("ANALOG_OUTPUT_FLAG", new Reg(3, 18, RegisterSize.u16, RegisterType.RW));
            registers.Add("WATCHDOG-AO", new Reg(3, 141, RegisterSize.u16, RegisterType.RW));
            registers.Add("ANALOG_OUTPUT_FLAG_STATEONPOWERUP", new Reg(3, 143, RegisterSize.u16, RegisterType.RW));
            for (int i = 0; i < noOfAO; i++)
            {
                // With four outputs, the values take 120-123, the power-up values 144-147 and the
                // configurations 167-170.
                registers.Add($"AO{i + 1}_VALUE", new Reg(3, 120 + i, RegisterSize.u16, RegisterType.RW));
                registers.Add($"AO{i + 1}_VALUE_ONPOWERUP", new Reg(3, 144 + i, RegisterSize.u16, RegisterType.RW));
                registers.Add($"AO{i + 1}_CFG", new Reg(3, 167 + i, RegisterSize.u16, RegisterType.RW, (uint)0));
                // As with UCI, ACI is a page-3 special entry here and becomes the outputs' COV
                // increment under BACnet.
                specialRegisters.Add($"ACI{i + 1}", new SpecialReg(3, null));
            }
        }

        /// <summary>
        /// BACnet map, numbered like the siblings' objects: point n is instance n-1 of its
        /// input/output object, filters analog value n + 13, sensor and resolution multi-state
        /// values n and n + 8, output configuration multi-state value n + 16.
        /// </summary>
        protected void createBacnetObjects()
        {
            // Up-time is read from analog value 0. Analog values 1 and 2 are the watchdogs below,
            // and 14 onward are the input filters (14-18 with five inputs).
            registers.Add("UP-TIME", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 0), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
            registers.Add("FIRMWARE-VERSION", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.PROP_FIRMWARE_REVISION, RegisterType.RO, RegisterSize.u16));
            registers.Add("HARDWARE_VERSION", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_HARDWARE_VERSION, RegisterType.RO, RegisterSize.u16));
            // Both baud rates are read as u32 here, while the Modbus USER_BAUDRATE is a single u16
            // register.
            registers.Add("BAUDRATE", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_BAUDRATE, RegisterType.RO, RegisterSize.u32));
            registers.Add("USER_BAUDRATE", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_USER_BAUDRATE, RegisterType.RW, RegisterSize.u32));
            // Serial modules expose frame counters. IP modules expose network settings instead,
            // with the addresses as strings and the ports as u16.
            if (!isIpModule)
            {
                registers.Add("VALID_FRAMES", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_VALID_FRAMES, RegisterType.RO, RegisterSize.u32));
                registers.Add("VALID_FRAMES_NOT_FOR_US", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_VALID_FRAMES_NOT_FOR_US, RegisterType.RO, RegisterSize.u32));
                registers.Add("ERROR_FRAMES", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_ERROR_FRAMES, RegisterType.RO, RegisterSize.u32));
                registers.Add("TRANSMITTED_FRAMES", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_TRANSMITTED_FRAMES, RegisterType.RO, RegisterSize.u32));
            }
            else
            {
                registers.Add("IP", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_IP, RegisterType.RW, RegisterSize.str));
                registers.Add("MASK", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_SUBNET, RegisterType.RW, RegisterSize.str));
                registers.Add("GATEWAY", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_GATEWAY, RegisterType.RW, RegisterSize.str));
                registers.Add("HTTP_PORT", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_HTTPPORT, RegisterType.RW, RegisterSize.u16));
                registers.Add("UDP_PORT", new Reg(4, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_UDPPORT, RegisterType.RW, RegisterSize.u16));
            }

            for (int i = 1; i <= noOfDI; i++)
            {
                registers.Add($"DI{i}", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
                // The count lives in accumulator i-1 and is read as u16 here, while the Modbus map
                // uses a u32 pair of words.
                registers.Add($"DI{i}_COUNTER", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ACCUMULATOR, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
            }

            for (int i = 1; i <= noOfDO; i++)
            {
                registers.Add($"DO{i}", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_OUTPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                // The relinquish default of the output object serves as the power-up state.
                registers.Add($"DO{i}_DEFAULT", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_OUTPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_RELINQUISH_DEFAULT, RegisterType.RW, RegisterSize.u16));
            }
            registers.Add("WATCHDOG-DO", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 1), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));

            for (int i = 1; i <= noOfUI; i++)
            {
                // Value, COV increment and units are three properties of the same analog input
                // object, so UI1 reads instance 0 for all three.
                registers.Add($"UI{i}", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
                registers.Add($"UCI{i}", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_COV_INCREMENT, RegisterType.RW, RegisterSize.u16));
                registers.Add($"UI{i}_UNITS", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_UNITS, RegisterType.RO, RegisterSize.u16));
                registers.Add($"UI{i}_FILTER_CFG", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, (uint)(i + 13)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                registers.Add($"UI{i}_DRY_CONTACT", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_VALUE, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
                // With five inputs, sensor types take multi-state values 1-5 and resolutions take
                // 9-13, so this map leaves values 6-8 unused.
                registers.Add($"UI{i}_TEMP_CFG", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)i), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                registers.Add($"UI{i}_RESOLUTION", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)(i + 8)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
            }

            for (int i = 1; i <= noOfAO; i++)
            {
                registers.Add($"AO{i}_VALUE", new Reg(3, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                registers.Add($"ACI{i}", new Reg(3, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_COV_INCREMENT, RegisterType.RW, RegisterSize.u16));
                registers.Add($"AO{i}_VALUE_ONPOWERUP", new Reg(3, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_RELINQUISH_DEFAULT, RegisterType.RW, RegisterSize.u16));
                // With four outputs, the configurations take multi-state values 17-20.
                registers.Add($"AO{i}_CFG", new Reg(3, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)(i + 16)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
            }
            // Analog value 1 is the digital-output watchdog here, so the analog one takes 2.
            registers.Add("WATCHDOG-AO", new Reg(3, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 2), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));

            // Modbus-only keys, kept so a file saved over Modbus loads here.
            registers.Add("DIGITAL_OUTPUT", new Reg(true));
            registers.Add("DIGITAL_OUTPUT_STATEONPOWERUP", new Reg(true));
            registers.Add("UNIVERSAL_INPUT_RESOLUTION_FLAG", new Reg(true));

            // These special keys are added only for IP modules, and only as placeholders; the
            // serial BACnet map has none.
            if (isIpModule)
            {
                bacnetSpecialRegisters.Add("IP", new Reg(true));
                bacnetSpecialRegisters.Add("SN", new Reg(true));
                bacnetSpecialRegisters.Add("GW", new Reg(true));
                bacnetSpecialRegisters.Add("HP", new Reg(true));
                bacnetSpecialRegisters.Add("BP", new Reg(true));
            }
        }
    }
}
