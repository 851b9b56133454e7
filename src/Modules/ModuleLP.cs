/*
 * Describes the LP panel as a set of named register entries, grouped into pages 0 to 9, plus its
 * type id and display name. Each constructor passes its transport (Modbus address, USB, TCP or a
 * BACnet node and client) to the base class and then fills the inherited registers collection. The
 * Modbus, USB and TCP constructors use createRegisters, which builds the address-based table. The
 * BACnet constructor uses createBacnetObjects instead, which maps a few names to BACnet objects
 * and properties. Every constructor calls CreateControls only after the register entries exist.
 */
using MixConfigurator.Communication;
using System.IO.BACnet;
using System.Reflection;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// LP Panel. Multipurpose Panel.
    /// Page 0 = Password protection, 'enter menu' 'exit edit' 'exit menu' times
    /// Page 1 = Time After which Module turns into Sleep...etc
    /// </summary>
    public partial class ModuleLP : Module
    {
        /// <summary>
        /// Per-instance transport flags. Within this class, isIpModule is set by the constructors
        /// with an ipModule argument. isBacnetModule and bacnetId are set by the BACnet
        /// constructor.
        /// </summary>
        protected bool isBacNetSlave = false;
        protected bool isIpModule = false;
        protected bool isBacnetModule = false;
        protected uint bacnetId = 0;

        /// <summary>
        /// Modbus, USB and TCP constructors follow one order: the base class stores the transport,
        /// createRegisters fills the table, and then CreateControls runs.
        /// </summary>
        public ModuleLP(byte addr, MixConfigurator.Communication.Modbus mb) : base(addr, mb)
        {
            createRegisters();
            CreateControls();

        }

        public ModuleLP(USB usb) : base(usb)
        {
            createRegisters();
            CreateControls();

        }

        public ModuleLP(byte addr, TCP tcp) : base(addr, tcp)
        {

            createRegisters();
            CreateControls();

        }

        /// <summary>
        /// Same as the plain USB and TCP constructors, except that it first records the ipModule
        /// argument in isIpModule, before the table and controls are built.
        /// </summary>
        public ModuleLP(USB usb, bool ipModule = false) : base(usb)
        {
            isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        public ModuleLP(byte addr, TCP tcp, bool ipModule = false) : base(addr, tcp)
        {
            isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }


        /// <summary>
        /// Builds a BACnet-backed panel. It sets the flag and the device id, then calls
        /// createBacnetObjects instead of createRegisters, so none of the paged Modbus entries
        /// exist on this path.
        /// </summary>
        public ModuleLP(BacNode type, BacnetClient comm, bool ipModule = false) : base(type, comm)
        {
            isBacnetModule = true;
            // Must run before createBacnetObjects, because that method builds its device object
            // ids from bacnetId. If it were moved later, those entries would carry device instance
            // 0.
            bacnetId = type.device_id;
            createBacnetObjects();
            CreateControls();
        }

        /// <summary>
        /// Hides the base class's static getId with the new modifier, so the type id 0x6F is
        /// reached through this class, not by virtual dispatch.
        /// </summary>
        public new static byte getId()
        {
            return 0x6F;  //111 
        }

        public override string getName()
        {
            return "LP";
        }
        /// <summary>
        /// Returns the same text as getName but needs no instance, so a caller can get the panel
        /// name before a module object exists.
        /// </summary>
        public static string getStaticString()
        {
            return "LP";
        }

        /// <summary>
        /// Fills the table for the Modbus, USB and TCP paths. Each entry is given a page number
        /// that matches the page headers, an address, a size, RO or RW access and a value (null on
        /// most RO entries), with false in the last slot throughout.
        /// </summary>
        protected void createRegisters()
        {
            /* Page #0 */
            registers.Add("DEVICE_CONFIGURATION", new Reg(0, 0x00CC, RegisterSize.u32, RegisterType.RW, 0x9, false));
            // Page 0 entries are read-write 16-bit values except DEVICE_CONFIGURATION, which is
            // 32-bit.
            registers.Add("PANEL_PASSWORD", new Reg(0, 0x1B, RegisterSize.u16, RegisterType.RW, 1000, false));
            registers.Add("ENTER_MENU_TIME", new Reg(0, 0x00DE, RegisterSize.u16, RegisterType.RW, 2, false));
            registers.Add("EXIT_EDIT_TIME", new Reg(0, 0x00DF, RegisterSize.u16, RegisterType.RW, 5, false));
            registers.Add("EXIT_MENU_TIME", new Reg(0, 0x00E0, RegisterSize.u16, RegisterType.RW, 10, false));
            registers.Add("REFRESH_TIME", new Reg(0, 0x00D8, RegisterSize.u16, RegisterType.RW, 2, false));

            // The one RO entry in this file with a non-null value, given as an explicit ushort 0
            // rather than null.
            registers.Add("MODULE_TYPE_VERSION", new Reg(0, 0x0, RegisterSize.u16, RegisterType.RO, (ushort)0x0, false));
            // A u32 entry. The u32 counters on page 9 sit at 0x3, 0x5, 0x7 and 0x9, two addresses
            // apart, which fits each one taking two 16-bit registers.
            registers.Add("LIVE_TIME", new Reg(0, 0xB, RegisterSize.u32, RegisterType.RO, null, false));
            // Address 0x1C appears three times under different keys: here on page 0, and again as
            // HUMIDITY_SENSOR_PRESENT on page 4 and CO2_SENSOR_PRESENT on page 5.
            registers.Add("SENSORS", new Reg(0, 0x1C, RegisterSize.u16, RegisterType.RO, null, false));


            /* Page #1 */
            registers.Add("LCD_TIME_TO_IDLE", new Reg(1, 0x00D1, RegisterSize.u16, RegisterType.RW, 10, false));
            registers.Add("LCD_TIME_TO_STANDBY", new Reg(1, 0x00D2, RegisterSize.u16, RegisterType.RW, 5, false));
            // The CURRENT_VALUE entries on pages 1 and 2 are read-only, while the ACTIVE, IDLE and
            // STANDBY illumination entries beside them are writable.
            registers.Add("LCD_ILLUMINATION_CURRENT_VALUE", new Reg(1, 0xC8, RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("LCD_ILLUMINATION_FOR_ACTIVE_MODE", new Reg(1, 0x00CE, RegisterSize.u16, RegisterType.RW, 60, false));
            registers.Add("LCD_ILLUMINATION_FOR_IDLE_MODE", new Reg(1, 0x00CF, RegisterSize.u16, RegisterType.RW, 40, false));
            registers.Add("LCD_ILLUMINATION_FOR_STANDBY_MODE", new Reg(1, 0x00D0, RegisterSize.u16, RegisterType.RW, 0, false));

            /* Page #2 */
            registers.Add("KEYPAD_TIME_TO_IDLE", new Reg(2, 0x00D6, RegisterSize.u16, RegisterType.RW, 10, false));
            registers.Add("KEYPAD_TIME_TO_STANDBY", new Reg(2, 0x00D7, RegisterSize.u16, RegisterType.RW, 5, false));
            registers.Add("KEYPAD_ILLUMINATION_CURRENT_VALUE", new Reg(2, 0xC9, RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("KEYPAD_ILLUMINATION_FOR_ACTIVE_MODE", new Reg(2, 0x00D3, RegisterSize.u16, RegisterType.RW, 10, false));
            registers.Add("KEYPAD_ILLUMINATION_FOR_IDLE_MODE", new Reg(2, 0x00D4, RegisterSize.u16, RegisterType.RW, 40, false));
            registers.Add("KEYPAD_ILLUMINATION_FOR_STANDBY_MODE", new Reg(2, 0x00D5, RegisterSize.u16, RegisterType.RW, 60, false));


            /* Page #3 */
            registers.Add("TEMPERATURE_SENSOR", new Reg(3, 0x012C, RegisterSize.s16, RegisterType.RO, null, false));
            // Sensor readings and offsets on pages 3 to 5 are s16, so negative values keep their
            // sign. Filters and configuration words are u16.
            registers.Add("TEMPERATURE_CONFIGURATION", new Reg(3, 0x013B, RegisterSize.u16, RegisterType.RW, 0x11, false));
            registers.Add("TEMPERATURE_FILTER", new Reg(3, 0x0132, RegisterSize.u16, RegisterType.RW, 10, false));
            registers.Add("TEMPERATURE_OFFSET", new Reg(3, 0x012F, RegisterSize.s16, RegisterType.RW, 0, false));
            // String entries carry a 32-bit constant as their value. The names at 0x135, 0x137 and
            // 0x139 are spaced two addresses apart, which leaves two 16-bit registers per string.
            registers.Add("TEMPERATURE_NAME", new Reg(3, 0x0135, RegisterSize.str, RegisterType.RW, 0x4D505445, false));

            /* Page #4 */
            registers.Add("HUMIDITY_SENSOR_PRESENT", new Reg(4, 0x1C, RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("HUMIDITY_SENSOR", new Reg(4, 0x12D, RegisterSize.s16, RegisterType.RO, null, false));
            registers.Add("HUMIDITY_CONFIGURATION", new Reg(4, 0x013C, RegisterSize.u16, RegisterType.RW, 0x1, false));
            registers.Add("HUMIDITY_FILTER", new Reg(4, 0x0133, RegisterSize.u16, RegisterType.RW, 10, false));
            registers.Add("HUMIDITY_OFFSET", new Reg(4, 0x0130, RegisterSize.s16, RegisterType.RW, 0, false));
            registers.Add("HUMIDITY_NAME", new Reg(4, 0x0137, RegisterSize.str, RegisterType.RW, 0x4D494855, false));

            /* Page #5 */
            registers.Add("CO2_SENSOR_PRESENT", new Reg(5, 0x1C, RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("CO2_SENSOR", new Reg(5, 0x12E, RegisterSize.s16, RegisterType.RO, null, false));
            registers.Add("CO2_CONFIGURATION", new Reg(5, 0x013D, RegisterSize.u16, RegisterType.RW, 0x1, false));
            registers.Add("CO2_FILTER", new Reg(5, 0x0134, RegisterSize.u16, RegisterType.RW, 10, false));
            registers.Add("CO2_OFFSET", new Reg(5, 0x0131, RegisterSize.s16, RegisterType.RW, 0, false));
            registers.Add("CO2_SETPOINT", new Reg(5, 0xE1, RegisterSize.u16, RegisterType.RW, 1500, false));
            registers.Add("CO2_HYSTERESIS", new Reg(5, 0xE2, RegisterSize.u16, RegisterType.RW, 50, false));
            // Uses address 0xCC, the same address as DEVICE_CONFIGURATION on page 0. Here it is
            // declared as u16 with the same value 0x9.
            registers.Add("CO2_ADDITIONAL", new Reg(5, 0xCC, RegisterSize.u16, RegisterType.RW, 0x9, false));
            registers.Add("CO2_NAME", new Reg(5, 0x0139, RegisterSize.str, RegisterType.RW, 0x3200434F, false));

            /* Page #6 */
            registers.Add("ACTUAL_SETPOINT", new Reg(6, 0x05DC, RegisterSize.s16, RegisterType.RW, 210, false));
            registers.Add("EFFECTIVE_SETPOINT", new Reg(6, 0x05DD, RegisterSize.s16, RegisterType.RW, 210, false));
            registers.Add("SETPOINT_DEFAULT", new Reg(6, 0x05DE, RegisterSize.s16, RegisterType.RW, 210, false));
            registers.Add("OFFSET_SETPOINT", new Reg(6, 0x05DF, RegisterSize.s16, RegisterType.RW, 0, false));
            // With the values as given, SETPOINT_LOW_LIMIT (180) is at or below SETPOINT_DEFAULT,
            // ACTUAL_SETPOINT and EFFECTIVE_SETPOINT (210), which are at or below
            // SETPOINT_HIGH_LIMIT (240).
            registers.Add("SETPOINT_LOW_LIMIT", new Reg(6, 0x05E0, RegisterSize.s16, RegisterType.RW, 180, false));
            registers.Add("SETPOINT_HIGH_LIMIT", new Reg(6, 0x05E1, RegisterSize.s16, RegisterType.RW, 240, false));
            registers.Add("SETPOINT_OFFSET_RANGE", new Reg(6, 0x05E2, RegisterSize.s16, RegisterType.RW, 30, false));
            registers.Add("SETPOINT_STEP", new Reg(6, 0x05E3, RegisterSize.u16, RegisterType.RW, 10, false));
            registers.Add("SETPOINT_CONFIGURATION", new Reg(6, 0x05E8, RegisterSize.u16, RegisterType.RW, 0x17, false));
            registers.Add("SETPOINT_NAME", new Reg(6, 0x05E6, RegisterSize.str, RegisterType.RW, 0x54505345, false));

            /* Page #7 */
            registers.Add("FAN_CURRENT_SPEED", new Reg(7, 0x0640, RegisterSize.u16, RegisterType.RW, 0, false));
            registers.Add("FAN_MODE", new Reg(7, 0x0641, RegisterSize.u16, RegisterType.RW, 1, false));
            registers.Add("FAN_TYPE", new Reg(7, 0x0642, RegisterSize.u16, RegisterType.RW, 0, false));
            registers.Add("FAN_CONFIGURATION", new Reg(7, 0x064D, RegisterSize.u16, RegisterType.RW, 0x3, false));
            registers.Add("FAN_ICON_FLASHING_TIME", new Reg(7, 0x64E, RegisterSize.u16, RegisterType.RW, 500, false));
            // Five string entries, one per fan mode 0 to 4, at 0x643 through 0x64B in steps of
            // two. FAN_CONFIGURATION at 0x64D follows directly after the last one.
            registers.Add("FAN_MODE_0_NAME", new Reg(7, 0x0643, RegisterSize.str, RegisterType.RW, 0x46004F46, false));
            registers.Add("FAN_MODE_1_NAME", new Reg(7, 0x0645, RegisterSize.str, RegisterType.RW, 0x544F4155, false));
            registers.Add("FAN_MODE_2_NAME", new Reg(7, 0x0647, RegisterSize.str, RegisterType.RW, 0x00310000, false));
            registers.Add("FAN_MODE_3_NAME", new Reg(7, 0x0649, RegisterSize.str, RegisterType.RW, 0x31310000, false));
            registers.Add("FAN_MODE_4_NAME", new Reg(7, 0x064B, RegisterSize.str, RegisterType.RW, 0x31310031, false));

            /* Page #8 */
            registers.Add("OCCUPANCY_CURRENT_STATUS", new Reg(8, 0x06A4, RegisterSize.u16, RegisterType.RW, 0, false));
            registers.Add("OCCUPANCY_MODE", new Reg(8, 0x06A5, RegisterSize.u16, RegisterType.RW, 0, false));
            // Two string entries at 0x6A6 and 0x6A8 that are two addresses apart, followed by
            // OCCUPANCY_CONFIGURATION at 0x6AA.
            registers.Add("LCD_DISPLAY_FOR_UNOC_MODE", new Reg(8, 0x06A6, RegisterSize.str, RegisterType.RW, 0x4F43554E, false));
            registers.Add("LCD_DISPLAY_FOR_OCC_MODE", new Reg(8, 0x06A8, RegisterSize.str, RegisterType.RW, 0x43004F43, false));
            registers.Add("OCCUPANCY_CONFIGURATION", new Reg(8, 0x06AA, RegisterSize.u16, RegisterType.RW, 0x3, false));

            /* Page #9 */
            registers.Add("ADDR_DIP_SWITCH", new Reg(9, 0x1, RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("CFG_DIP_SWITCH", new Reg(9, 0x2, RegisterSize.u16, RegisterType.RO, null, false));
            // RECEIVED_MESSAGES, ERROR_MESSAGES and SENT_MESSAGES are read-only u32 counters at
            // consecutive odd addresses.
            registers.Add("RECEIVED_MESSAGES", new Reg(9, 0x3, RegisterSize.u32, RegisterType.RO, null, false));
            registers.Add("ERROR_MESSAGES", new Reg(9, 0x5, RegisterSize.u32, RegisterType.RO, null, false));
            registers.Add("SENT_MESSAGES", new Reg(9, 0x7, RegisterSize.u32, RegisterType.RO, null, false));
            registers.Add("CPU_SPEED", new Reg(9, 0x9, RegisterSize.u32, RegisterType.RO, null, false));
            registers.Add("RESET_SOURCE", new Reg(9, 0x0D, RegisterSize.u16, RegisterType.RO, null, false));

            // Serial line settings take consecutive addresses 0x10 to 0x13 and are all read-write
            // u16 values.
            registers.Add("BOUD_RATE", new Reg(9, 0x10, RegisterSize.u16, RegisterType.RW, 11520, false));
            registers.Add("STOP_BITS", new Reg(9, 0x11, RegisterSize.u16, RegisterType.RW, 1, false));
            registers.Add("DATA_BITS", new Reg(9, 0x12, RegisterSize.u16, RegisterType.RW, 8, false));
            registers.Add("PARITY_BITS", new Reg(9, 0x13, RegisterSize.u16, RegisterType.RW, 0, false));

            registers.Add("REPLY_DELAY", new Reg(9, 0x14, RegisterSize.u16, RegisterType.RW, 0, false));
            registers.Add("MODBUS_ADDRESS", new Reg(9, 0x16, RegisterSize.u16, RegisterType.RW, 1, false));
            registers.Add("PROTOCOL_TYPE", new Reg(9, 0x17, RegisterSize.u16, RegisterType.RW, 0x0, false));

            // The BACnet device id is split across two consecutive 16-bit registers, with the LO
            // word at the lower address 0xE. Both halves start at 0xFFFF.
            registers.Add("BACNET_DEVICE_ID_LO", new Reg(9, 0x000E, RegisterSize.u16, RegisterType.RW, 0xFFFF, false));
            registers.Add("BACNET_DEVICE_ID_HI", new Reg(9, 0x000F, RegisterSize.u16, RegisterType.RW, 0xFFFF, false));

        }

        /// <summary>
        /// The BACnet counterpart of createRegisters. Every entry is read-only and u16, has a null
        /// value and uses page 0. Note that this Reg constructor takes RegisterType before
        /// RegisterSize, the reverse of the Modbus form.
        /// </summary>
        protected void createBacnetObjects()
        {
            // The only entry read from an analog value object, instance 0, rather than from the
            // device object.
            registers.Add("UP-TIME", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 0), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16, null, false));
            // This entry and the four below it read properties of the device object whose instance
            // is bacnetId, so their ids depend on the constructor having set that field.
            registers.Add("FIRMWARE-VERSION", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.PROP_FIRMWARE_REVISION, RegisterType.RO, RegisterSize.u16, null, false));
            registers.Add("BAUDRATE", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_BAUDRATE, RegisterType.RO, RegisterSize.u16, null, false));
            registers.Add("VALID_FRAMES", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_VALID_FRAMES, RegisterType.RO, RegisterSize.u16, null, false));
            registers.Add("ERROR_FRAMES", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_ERROR_FRAMES, RegisterType.RO, RegisterSize.u16, null, false));
            registers.Add("TRANSMITTED_FRAMES", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_TRANSMITTED_FRAMES, RegisterType.RO, RegisterSize.u16, null, false));
        }

        private string oldValue = string.Empty;

    }
}
