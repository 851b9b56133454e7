/*
 * Defines the "2D" module, which fills the inherited register table with named entries, each built
 * from a group index, an address, a size and read/write access, and then builds its controls.
 * Every constructor hands its connection (a Modbus address, USB, or TCP with an address) to the
 * base Module and then calls createRegisters before createControls, so the table exists by the
 * time createControls runs. Registers are keyed by name, not address: the same address, such as
 * 155, appears in several groups and sometimes twice within one group.
 */
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class Module2D : Module
    {
       
        /// <summary>
        /// Bounds the LLC zone loop in createRegisters, so zones 1 and 2 get setpoint and PID
        /// entries and only zone 2 gets an offset entry.
        /// </summary>
        private const int MAX_LLC_ZONE_COUNT = 2; 
        private const string LUX_SENSOR_DEFAULT_NAME = "-";
        private const string LUX_SENSOR_DEFAULT_VALUE = "Unknown";

        private readonly byte[] PIR_TYPE_REGISTER_VALUES = new byte[] {5,6};
        /// <summary>
        /// LUX_SENSOR_TYPES and LUX_SENSOR_UNITS have five entries each and pair by index, e.g.
        /// index 0 "0-10V" goes with "mV" and index 4 "4-20mA" with "mA".
        /// </summary>
        private readonly string[] LUX_SENSOR_TYPES = new string[] { "0-10V", "0-5V", "2-10V", "0-20mA", "4-20mA" };
        private readonly string[] LUX_SENSOR_UNITS = new string[] { "mV", "mV", "mV", "mA", "mA" };
        protected bool isBacNetSlave = false;
        protected uint bacnetId = 0;

        /// <summary>
        /// noOfSI and noOfLux set how many per-input registers createRegisters adds. Field
        /// initializers run before the base constructor, so the value 2 is in place when
        /// createRegisters runs in the constructor body. A subclass that changes them in its own
        /// constructor body acts too late, because Module2D's constructor has already built the
        /// registers.
        /// </summary>
        protected int noOfSI = 2;
        protected int noOfLux = 2;
        protected int noOfDI = 2;
        protected int noOfDO = 2;
        private string oldValue = string.Empty;

        /// <summary>
        /// Every constructor keeps the same order: base setup with the connection, then registers,
        /// then controls.
        /// </summary>
        public Module2D(byte addr, Communication.Modbus mb) : base(addr, mb)
        {
            createRegisters();
            createControls();
        }

        public Module2D(Communication.USB usb) : base(usb)
        {
            createRegisters();
            createControls();
        }

        public Module2D(byte addr, Communication.TCP tcp) : base(addr, tcp)
        {
            createRegisters();
            createControls();
        }


        /// <summary>
        /// A call that passes only the USB argument binds to the one-parameter constructor, because
        /// C# prefers the overload that needs no default value filled in. This overload is reached
        /// only when the flag is passed explicitly.
        /// </summary>
        public Module2D(Communication.USB usb, bool ipModule= false) : base(usb)
        {
            createRegisters();
            createControls();
        }

        public Module2D(byte addr, Communication.TCP tcp, bool ipModule= false) : base(addr, tcp)
        {
            createRegisters();
            createControls();
        }

       
        /// <summary>
        /// Returns the fixed id byte 0x73. Because it is static, it can be read without
        /// constructing a module.
        /// </summary>
        public static byte getId()
        {
            return 0x73;
        }
        public override string getName()
        {
            return "2D";
        }

        /// <summary>
        /// Static twin of getName, returning the same "2D" without an instance.
        /// </summary>
        public static string getStaticString()
        {
            return "2D";
        }

        protected void createRegisters()
        {
            // Group index, raised by one before each block, so the blocks take groups 0 through 7
            // in the order written.
            int gr = 0;

            registers.Add("DALI_1_DIPSWITCH", new Reg(gr, 155, RegisterSize.u16, RegisterType.RO));
            registers.Add("DALI_1_COIL_REG_1", new Reg(gr, 252, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_1_COIL_REG_2", new Reg(gr, 253, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_1_COIL_REG_3", new Reg(gr, 254, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_1_NUMBER_OF_BALLASTS_DISCOVERED", new Reg(gr, 257, RegisterSize.u16, RegisterType.RO));
            registers.Add("DALI_1_DISCOVERY_PROGRESS", new Reg(gr, 224, RegisterSize.u16, RegisterType.RO));
            registers.Add("DALI_1_BROADCAST_SETPOINT", new Reg(gr, 265, RegisterSize.u16, RegisterType.RW));

            // Sixteen ballasts, i = 0..15, each with four entries. For DALI_1, status covers
            // 160..175, setpoint 269..284, minimum 333..348 and maximum 397..412. Ballast 5's
            // setpoint, for example, is at 269 + 5 = 274.
            for (int i = 0; i <= 15; i++)
            {
                registers.Add("DALI_1_BALLAST_" + i + "_STATUS", new Reg(gr, (ushort)(160 + i), RegisterSize.u16, RegisterType.RO));
                registers.Add("DALI_1_BALLAST_" + i + "_SETPOINT", new Reg(gr, (ushort)(269 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("DALI_1_BALLAST_" + i + "_MINIMUM", new Reg(gr, (ushort)(333 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("DALI_1_BALLAST_" + i + "_MAXIMUM", new Reg(gr, (ushort)(397 + i), RegisterSize.u16, RegisterType.RW));
            }

            registers.Add("DALI_1_BALLAST_BLINK", new Reg(gr, 261, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_1_FADE_RATE", new Reg(gr, 461, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_1_FADE_TIME", new Reg(gr, 465, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_1_POWER_ON_LEVEL", new Reg(gr, 469, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_1_SYSTEM_FAILURE_LEVEL", new Reg(gr, 473, RegisterSize.u16, RegisterType.RW));
            // The three u32 frame counters sit eight addresses apart (228, 236, 244). DALI_2's
            // matching counters are two addresses higher (230, 238, 246).
            registers.Add("DALI_1_RECEIVED_FRAMES", new Reg(gr, 228, RegisterSize.u32, RegisterType.RO));
            registers.Add("DALI_1_ERORR_FRAMES", new Reg(gr, 236, RegisterSize.u32, RegisterType.RO));
            registers.Add("DALI_1_TRANSMITTED_FRAMES", new Reg(gr, 244, RegisterSize.u32, RegisterType.RO));
            
            gr += 1;
            registers.Add("DALI_2_DIPSWITCH", new Reg(gr, 155, RegisterSize.u16, RegisterType.RO));
            registers.Add("DALI_2_COIL_REG_2", new Reg(gr, 254, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_2_NUMBER_OF_BALLASTS_DISCOVERED", new Reg(gr, 258, RegisterSize.u16, RegisterType.RO));
            registers.Add("DALI_2_DISCOVERY_PROGRESS", new Reg(gr, 225, RegisterSize.u16, RegisterType.RO));
            registers.Add("DALI_2_BROADCAST_SETPOINT", new Reg(gr, 266, RegisterSize.u16, RegisterType.RW));

            // DALI_2 ballast ranges continue right after DALI_1's: status 176..191, setpoint
            // 285..300, minimum 349..364, maximum 413..428.
            for (int i = 0; i <= 15; i++)
            {
                registers.Add("DALI_2_BALLAST_" + i + "_STATUS", new Reg(gr, (ushort)(176 + i), RegisterSize.u16, RegisterType.RO));
                registers.Add("DALI_2_BALLAST_" + i + "_SETPOINT", new Reg(gr, (ushort)(285 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("DALI_2_BALLAST_" + i + "_MINIMUM", new Reg(gr, (ushort)(349 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("DALI_2_BALLAST_" + i + "_MAXIMUM", new Reg(gr, (ushort)(413 + i), RegisterSize.u16, RegisterType.RW));
            }

            registers.Add("DALI_2_BALLAST_BLINK", new Reg(gr, 262, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_2_FADE_RATE", new Reg(gr, 462, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_2_FADE_TIME", new Reg(gr, 466, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_2_POWER_ON_LEVEL", new Reg(gr, 470, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_2_SYSTEM_FAILURE_LEVEL", new Reg(gr, 474, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_2_RECEIVED_FRAMES", new Reg(gr, 230, RegisterSize.u32, RegisterType.RO));
            registers.Add("DALI_2_ERORR_FRAMES", new Reg(gr, 238, RegisterSize.u32, RegisterType.RO));
            registers.Add("DALI_2_TRANSMITTED_FRAMES", new Reg(gr, 246, RegisterSize.u32, RegisterType.RO));

            gr += 1;
            registers.Add("LLC_ZONE_COUNT", new Reg(gr, 492, RegisterSize.u16, RegisterType.RW));
           
            // For i = 0, zone 1 gets setpoint 488, KP 506, KI 514 and KD 522. For i = 1, zone 2
            // gets 489, 508, 516 and 524. The u32 gains step by two addresses per zone, while the
            // u16 setpoints step by one.
            for (int i = 0; i < MAX_LLC_ZONE_COUNT; i++)
            {
                registers.Add("LLC_SETPOINT_ZONE_" + (i + 1), new Reg(gr, (ushort)(488 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("LLC_KP_ZONE_" + (i + 1), new Reg(gr, (ushort)(506 + (i * 2)), RegisterSize.u32, RegisterType.RW));
                registers.Add("LLC_KI_ZONE_" + (i + 1), new Reg(gr, (ushort)(514 + (i * 2)), RegisterSize.u32, RegisterType.RW));
                registers.Add("LLC_KD_ZONE_" + (i + 1), new Reg(gr, (ushort)(522 + (i * 2)), RegisterSize.u32, RegisterType.RW));

                // The offset is a signed 16-bit entry and only zones after the first get one. Its
                // address is 477 + (i - 1), so zone 2 maps to 477.
                if(i > 0)
                    registers.Add("LLC_OFFSET_ZONE_" + (i + 1), new Reg(gr, (ushort)(477 + ((i - 1))), RegisterSize.s16, RegisterType.RW));
            }
          

            gr += 1;
            registers.Add("PIR_DIPSWITCH", new Reg(gr, 155, RegisterSize.u16, RegisterType.RO));
            registers.Add("PIR_DI_STATUS", new Reg(gr, 40, RegisterSize.u16, RegisterType.RO));
            registers.Add("SI_FLAG", new Reg(gr, 42, RegisterSize.u16, RegisterType.RO));
            // SI_CONTROL_MODE and PIR_DIPSWITCH name the same address 155 in the same group, so
            // reading either one gives the same value.
            registers.Add("SI_CONTROL_MODE", new Reg(gr, 155, RegisterSize.u16, RegisterType.RO));
            registers.Add("PIR_STATUS", new Reg(gr, 147, RegisterSize.u16, RegisterType.RO));
            registers.Add("DI_INPUT_BLOCKING", new Reg(gr, 101, RegisterSize.u16, RegisterType.RW));

            // Key spellings differ between entries ("PIR0_OFF_DELAY", "SI_0_INPUT_BLOCKING",
            // "SI0_PIR_TYPE"), so lookups must use these exact forms. For i = 1, the addresses are
            // 107, 254, 103, 485 and 481.
            for (int i = 0; i < noOfSI; i++)
            {
                registers.Add("PIR" + i + "_OFF_DELAY", new Reg(gr, (ushort)(106 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("SI_" + i + "_INPUT_BLOCKING", new Reg(gr, (ushort)(253 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("SI" + i + "_PIR_TYPE", new Reg(gr, (ushort)(102 + i), RegisterSize.u16, RegisterType.RW));

                registers.Add("PIR" + i + "_DIMM_TIME", new Reg(gr, (ushort)(484 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("PIR" + i + "_DIMM_LEVEL", new Reg(gr, (ushort)(480 + i), RegisterSize.u16, RegisterType.RW));
            }

            gr += 1;
            
            registers.Add("LUX_DIPSWITCH", new Reg(gr, 155, RegisterSize.u16, RegisterType.RO));
            registers.Add("LUX_SENSOR_ENABLE", new Reg(gr, 505, RegisterSize.u16, RegisterType.RW));
            // For lux input i = 1, the entries are min 494, max 498, type 502, read 681, current
            // 149 and voltage 132. Only the last three are read-only.
            for (int i = 0; i < noOfLux; i++)
            {
                registers.Add("LUX_SENSOR_MIN_" + i, new Reg(gr, (ushort)(493 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("LUX_SENSOR_MAX_" + i, new Reg(gr, (ushort)(497 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("LUX_SENSOR_TYPE_" + i, new Reg(gr, (ushort)(501 + i), RegisterSize.u16, RegisterType.RW));
                registers.Add("LUX_SENSOR_READ_" + i, new Reg(gr, (ushort)(680 + i), RegisterSize.u16, RegisterType.RO));
                registers.Add("LUX_SENSOR_CURRENT_" + i, new Reg(gr, (ushort)(148 + i), RegisterSize.u16, RegisterType.RO));
                registers.Add("LUX_SENSOR_VOLTAGE_" + i, new Reg(gr, (ushort)(131 + i), RegisterSize.u16, RegisterType.RO));
            }

            gr += 1;
            
            // This group reuses addresses from the PIR group under other names: 40 for the input
            // state, 101 for blocking and 155 for the mode.
            registers.Add("DIGITAL_INPUT", new Reg(gr, 40, RegisterSize.u16, RegisterType.RO));
            registers.Add("DIGITAL_INPUT_COMMAND", new Reg(gr, 100, RegisterSize.u16, RegisterType.RW));
            registers.Add("DIGITAL_INPUT_BLOCKING", new Reg(gr, 101, RegisterSize.u16, RegisterType.RW));

            registers.Add("DIGITAL_INPUT_CONTROL_MODE", new Reg(gr, 155, RegisterSize.u16, RegisterType.RO));
            // DI1_DIMMING and DI2_DIMMING use addresses 253 and 254, the same numbers used for SI
            // blocking in the PIR group.
            registers.Add("DI1_DIMMING", new Reg(gr, 253, RegisterSize.u16, RegisterType.RW));
            registers.Add("DI2_DIMMING", new Reg(gr, 254, RegisterSize.u16, RegisterType.RW));

            gr += 1;

            // Output state at 41 is read-only, while the watchdog at 21 is writable.
            registers.Add("DIGITAL_OUTPUT", new Reg(gr, 41, RegisterSize.u16, RegisterType.RO));
            registers.Add("WATCHDOG", new Reg(gr, 21, RegisterSize.u16, RegisterType.RW));

            gr += 1;
            
            registers.Add("MODBUS_ADDRESS", new Reg(gr, 1, RegisterSize.u16, RegisterType.RO)); 
            registers.Add("CFG_DIP_SWITCH", new Reg(gr, 2, RegisterSize.u16, RegisterType.RO));
            // The u32 counters start two addresses apart (3, 5, 7, 9, 11), so each one takes two
            // 16-bit slots. RESET_SOURCE at 13 follows LIVE_TIME at 11..12.
            registers.Add("RECEIVED_MESSAGES", new Reg(gr, 3, RegisterSize.u32, RegisterType.RO));
            registers.Add("ERROR_MESSAGES", new Reg(gr, 5, RegisterSize.u32, RegisterType.RO));
            registers.Add("SENT_MESSAGES", new Reg(gr, 7, RegisterSize.u32, RegisterType.RO));
            registers.Add("CPU_SPEED", new Reg(gr, 9, RegisterSize.u32, RegisterType.RO));
            registers.Add("RESET_SOURCE", new Reg(gr, 13, RegisterSize.u16, RegisterType.RO));
            registers.Add("LIVE_TIME", new Reg(gr, 11, RegisterSize.u32, RegisterType.RO));

            registers.Add("FIRMWARE_VERSION", new Reg(gr, 0, RegisterSize.u16, RegisterType.RO));
            // BOUD_RATE and REPLY_DELAY are the only writable entries in this final group. All the
            // other device and serial settings here are read-only.
            registers.Add("BOUD_RATE", new Reg(gr, 16, RegisterSize.u16, RegisterType.RW));
            registers.Add("STOP_BITS", new Reg(gr, 17, RegisterSize.u16, RegisterType.RO));
            registers.Add("DATA_BITS", new Reg(gr, 18, RegisterSize.u16, RegisterType.RO));
            registers.Add("PARITY_BITS", new Reg(gr, 19, RegisterSize.u16, RegisterType.RO));
            registers.Add("REPLY_DELAY", new Reg(gr, 20, RegisterSize.u16, RegisterType.RW));
        }
    }
}
