/*
 * Describes a two-channel DALI lighting module as a named table of registers that other code reads
 * and writes over a Modbus, USB or TCP connection. The module can also have a blind/slat motor
 * channel. Each constructor passes its connection to the base Module and settles is2D1B where it
 * can. It then calls createRegisters before createControls, so the table's shape is fixed before
 * controls are built. createRegisters groups registers by slave ID, counting up from 0: one ID per
 * DALI channel, one for the motor when is2D1B is true, then inputs, outputs and module-wide
 * settings. is2D1B therefore decides both the input/output counts and the slave ID of every group
 * after the DALI channels.
 */
using System;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class Module2D1B : Module
    {
        protected bool isBacNetSlave = false;
        protected uint bacnetId = 0;
        /// <summary>
        /// Only noOfSI keeps this initial value; createRegisters overwrites noOfDI and noOfDO from
        /// is2D1B before any register is built.
        /// </summary>
        protected int noOfSI = 2;
        protected int noOfDI = 4;
        protected int noOfDO = 4;

        private string oldValue = string.Empty;
        private int lighting1OldValue = int.MaxValue;
        private int lighting2OldValue = int.MaxValue;

        private bool? isLighting1InDaliMode = null;
        private bool? isLighting2InDaliMode = null;

        /// <summary>
        /// Defaults to true. The TCP constructors and the optional-argument USB constructor never
        /// reassign it, so those paths always build the full layout with the motor group.
        /// </summary>
        private bool is2D1B = true;

        public Module2D1B(byte addr, Communication.Modbus mb) : base(addr, mb)
        {
            // getName is virtual and returns "2D1B" here, so the flag stays true unless a subclass
            // overrides getName with another name, which selects the reduced two-input layout.
            is2D1B = getName().Equals("2D1B");

            // Must run after is2D1B is settled, because the flag decides the counts and slave IDs.
            // createControls follows so that it runs with the table already filled.
            createRegisters();
            createControls();
        }

        public Module2D1B(Communication.USB usb) : base(usb)
        {
            // Compares the type byte the USB connection reports with getId (114). A device
            // reporting 114 gets the motor group and four digital inputs/outputs; any other value
            // gets the reduced layout.
            is2D1B = (usb.moduleType == getId()) ? true : false;
            createRegisters();
            createControls();
        }

        public Module2D1B(byte addr, Communication.TCP tcp) : base(addr, tcp)
        {
            createRegisters();
            createControls();
        }

        // Backwards compatibilities - ipModule argument no longer has any effect
        public Module2D1B(Communication.USB usb, bool ipModule = false) : base(usb)
        {
            createRegisters();
            createControls();
        }
        public Module2D1B(byte addr, Communication.TCP tcp, bool ipModule = false) : base(addr, tcp)
        {
            createRegisters();
            createControls();
        }

        /// <summary>
        /// Static, so the comparison in the USB constructor always uses this value of 114.
        /// </summary>
        public static byte getId()
        {
            return 114;
        }

        public override string getName()
        {
            return "2D1B";
        }

        /// <summary>
        /// Gives the same name as getName without needing an instance.
        /// </summary>
        public static string getStaticString()
        {
            return "2D1B";
        }

        protected void createRegisters()
        {
            // Counts up as groups are added. With is2D1B true the IDs are: 0 and 1 for the DALI
            // channels, 2 for the motor, 3 for SI, 4 for digital inputs, 5 for outputs and 6 for
            // module settings. With is2D1B false the motor ID is skipped and the last four groups
            // become 2 to 5.
            int slaveId = 0;

            noOfDI = is2D1B ? 4 : 2;
            noOfDO = is2D1B ? 4 : 2;

            // Address 0x9B is reused as the dip switch or control-mode register on several slave
            // IDs; only the slave ID tells those registers apart.
            registers.Add("DALI_1_DIPSWITCH", new Reg(slaveId, 0x9B, RegisterSize.u16, RegisterType.RO));

            registers.Add("DALI_COIL_REG_1_LIGHTING_1", new Reg(slaveId, 0xFC, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_COIL_REG_2_LIGHTING_1", new Reg(slaveId, 0xFD, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_COIL_REG_3_LIGHTING_1", new Reg(slaveId, 0xFE, RegisterSize.u16, RegisterType.RW));

            registers.Add("DALI_1_NUMBER_OF_BALLASTS_DISCOVERED", new Reg(slaveId, 0x101, RegisterSize.u16, RegisterType.RO));
            registers.Add("DALI_1_DISCOVERY_PROGRESS", new Reg(slaveId, 0xE0, RegisterSize.u16, RegisterType.RO));
            registers.Add("DALI_1_BROADCAST_SETPOINT", new Reg(slaveId, 0x109, RegisterSize.u16, RegisterType.RW));

            // Sixteen ballasts, i = 0 to 15. For ballast 3, status is 0xA3, setpoint 0x110,
            // minimum 0x150 and maximum 0x190. Each block spans 16 addresses, ending at 0xAF,
            // 0x11C, 0x15C and 0x19C.
            for (int i = 0; i <= 15; i++)
            {
                registers.Add(string.Format("DALI_1_BALLAST_{0}_STATUS", i), new Reg(slaveId, (ushort)(0xA0 + i), RegisterSize.u16, RegisterType.RO));
                registers.Add(string.Format("DALI_1_BALLAST_{0}_SETPOINT", i), new Reg(slaveId, (ushort)(0x10D + i), RegisterSize.u16, RegisterType.RW));
                registers.Add(string.Format("DALI_1_BALLAST_{0}_MINIMUM", i), new Reg(slaveId, (ushort)(0x14D + i), RegisterSize.u16, RegisterType.RW));
                registers.Add(string.Format("DALI_1_BALLAST_{0}_MAXIMUM", i), new Reg(slaveId, (ushort)(0x18D + i), RegisterSize.u16, RegisterType.RW));
            }

            registers.Add("DALI_1_BALLAST_BLINK", new Reg(slaveId, 0x105, RegisterSize.u16, RegisterType.RW));

            registers.Add("DALI_1_FADE_RATE", new Reg(slaveId, 0x1CD, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_1_FADE_TIME",  new Reg(slaveId, 0x1D1, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_1_POWER_ON_LEVEL",  new Reg(slaveId, 0x1D5, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_1_SYSTEM_FAILURE_LEVEL",  new Reg(slaveId, 0x1D9, RegisterSize.u16, RegisterType.RW));

            // Each u32 counter occupies two 16-bit addresses. Channel 2 uses the same counters
            // shifted by two: 0xE6, 0xEE and 0xF6.
            registers.Add("DALI_1_RECEIVED_FRAMES", new Reg(slaveId, 0xE4, RegisterSize.u32, RegisterType.RO));
            registers.Add("DALI_1_ERORR_FRAMES", new Reg(slaveId, 0xEC, RegisterSize.u32, RegisterType.RO));
            registers.Add("DALI_1_TRANSMITTED_FRAMES", new Reg(slaveId, 0xF4, RegisterSize.u32, RegisterType.RO));

            slaveId++;

            registers.Add("DALI_2_DIPSWITCH", new Reg(slaveId, 0x9B, RegisterSize.u16, RegisterType.RO));

            registers.Add("DALI_COIL_REG_3", new Reg(slaveId, 0xFE, RegisterSize.u16, RegisterType.RW));

            registers.Add("DALI_2_NUMBER_OF_BALLASTS_DISCOVERED", new Reg(slaveId, 0x102, RegisterSize.u16, RegisterType.RO));
            registers.Add("DALI_2_DISCOVERY_PROGRESS", new Reg(slaveId, 0xE1, RegisterSize.u16, RegisterType.RO));
            registers.Add("DALI_2_BROADCAST_SETPOINT", new Reg(slaveId, 0x10A, RegisterSize.u16, RegisterType.RW));

            // Channel 2 blocks start 16 addresses after channel 1's. Its ballast 0 status is 0xB0,
            // right after channel 1's last status at 0xAF, and its setpoint is 0x11D, right after
            // 0x11C; minimum and maximum follow the same pattern.
            for (int i = 0; i <= 15; i++)
            {
                registers.Add(string.Format("DALI_2_BALLAST_{0}_STATUS", i), new Reg(slaveId, (ushort)(0xB0 + i), RegisterSize.u16, RegisterType.RO));
                registers.Add(string.Format("DALI_2_BALLAST_{0}_SETPOINT", i), new Reg(slaveId, (ushort)(0x11D + i), RegisterSize.u16, RegisterType.RW));
                registers.Add(string.Format("DALI_2_BALLAST_{0}_MINIMUM", i), new Reg(slaveId, (ushort)(0x15D + i), RegisterSize.u16, RegisterType.RW));
                registers.Add(string.Format("DALI_2_BALLAST_{0}_MAXIMUM", i), new Reg(slaveId, (ushort)(0x19D + i), RegisterSize.u16, RegisterType.RW));
            }

            registers.Add("DALI_2_BALLAST_BLINK", new Reg(slaveId, 0x106, RegisterSize.u16, RegisterType.RW));

            registers.Add("DALI_2_FADE_RATE", new Reg(slaveId, 0x1CE, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_2_FADE_TIME", new Reg(slaveId, 0x1D2, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_2_POWER_ON_LEVEL", new Reg(slaveId, 0x1D6, RegisterSize.u16, RegisterType.RW));
            registers.Add("DALI_2_SYSTEM_FAILURE_LEVEL", new Reg(slaveId, 0x1DA, RegisterSize.u16, RegisterType.RW));

            registers.Add("DALI_2_RECEIVED_FRAMES", new Reg(slaveId, 0xE6, RegisterSize.u32, RegisterType.RO));
            registers.Add("DALI_2_ERORR_FRAMES", new Reg(slaveId, 0xEE, RegisterSize.u32, RegisterType.RO));
            registers.Add("DALI_2_TRANSMITTED_FRAMES", new Reg(slaveId, 0xF6, RegisterSize.u32, RegisterType.RO));

            if(is2D1B)
            {
                // Moves slaveId to 2 so every later group shifts up by one. The motor registers
                // below use the literal 2, which equals slaveId at this point.
                slaveId++;

                registers.Add("BLIND_STATE", new Reg(2, 0x288, RegisterSize.u16, RegisterType.RW));
                registers.Add("SLATS_STATE", new Reg(2, 0x290, RegisterSize.u16, RegisterType.RW));

                registers.Add("BLIND_UP_TIME", new Reg(2, 0x258, RegisterSize.u32, RegisterType.RW));
                registers.Add("BLIND_DOWN_TIME", new Reg(2, 0x268, RegisterSize.u32, RegisterType.RW));
                registers.Add("BLIND_OFF_DELAY", new Reg(2, 0x298, RegisterSize.u32, RegisterType.RW));

                registers.Add("SLATS_OPENING_TIME", new Reg(2, 0x278, RegisterSize.u32, RegisterType.RW));
                registers.Add("SLATS_NUMBER_OF_STEPS", new Reg(2, 0x2A0, RegisterSize.u16, RegisterType.RW));
                registers.Add("SLATS_BLOCKING_LOCAL", new Reg(2, 0x257, RegisterSize.u16, RegisterType.RW));

                registers.Add("DALI_1_DIPSWITCH_MOTOR", new Reg(2, 0x9B, RegisterSize.u16, RegisterType.RO));
            }

            slaveId++;
            registers.Add("SI_FLAG", new Reg(slaveId, 0x2A, RegisterSize.u16, RegisterType.RO));
            registers.Add("SI_CONTROL_MODE", new Reg(slaveId, 0x9B, RegisterSize.u16, RegisterType.RO));
            registers.Add("PIR_STATUS", new Reg(slaveId, 0x93, RegisterSize.u16, RegisterType.RO));

            // noOfSI is 2 in both layouts. This loop adds PIR off delays at 0x6A/0x6B, input
            // blocking at 0xFD/0xFE and PIR type at 0x66/0x67.
            for (int i = 0; i < noOfSI; i++)
            {
                registers.Add(string.Format("PIR{0}_OFF_DELAY", i), new Reg(slaveId, (ushort)(0x6A + i), RegisterSize.u16, RegisterType.RW));
                registers.Add(string.Format("SI{0}_INPUT_BLOCKING", i), new Reg(slaveId, (ushort)(0xFD + i), RegisterSize.u16, RegisterType.RW));
                registers.Add(string.Format("SI{0}_PIR_TYPE", i), new Reg(slaveId, (ushort)(0x66 + i), RegisterSize.u16, RegisterType.RW));
            }

            slaveId++;
            registers.Add("DIGITAL_INPUT", new Reg(slaveId, 0x28, RegisterSize.u16, RegisterType.RO));
            registers.Add("DIGITAL_INPUT_COMMAND", new Reg(slaveId, 0x64, RegisterSize.u16, RegisterType.RW));
            registers.Add("DIGITAL_INPUT_BLOCKING", new Reg(slaveId, 0x65, RegisterSize.u16, RegisterType.RW));
            registers.Add("DIGITAL_INPUT_CONTROL_MODE", new Reg(slaveId, 0x9B, RegisterSize.u16, RegisterType.RO));
            // Only these two dimming registers are added, whatever noOfDI is, so the four-input
            // layout also gets just DI1 and DI2.
            registers.Add("DI1_DIMMING", new Reg(slaveId, 0xFD, RegisterSize.u16, RegisterType.RW));
            registers.Add("DI2_DIMMING", new Reg(slaveId, 0xFE, RegisterSize.u16, RegisterType.RW));

            slaveId++;
            registers.Add("DIGITAL_OUTPUT", new Reg(slaveId, 0x29, RegisterSize.u16, RegisterType.RO));
            registers.Add("WATCHDOG", new Reg(slaveId, 0x15, RegisterSize.u16, RegisterType.RW));

            slaveId++;
            registers.Add("MODBUS_ADDRESS", new Reg(slaveId, 0x1, RegisterSize.u16, RegisterType.RO));
            registers.Add("CFG_DIP_SWITCH", new Reg(slaveId, 0x2, RegisterSize.u16, RegisterType.RO));
            // The u32 counters sit two addresses apart at 0x3, 0x5, 0x7, 0x9 and 0xB (LIVE_TIME),
            // so RESET_SOURCE takes the next free address, 0xD.
            registers.Add("RECEIVED_MESSAGES", new Reg(slaveId, 0x3, RegisterSize.u32, RegisterType.RO));
            registers.Add("ERROR_MESSAGES", new Reg(slaveId, 0x5, RegisterSize.u32, RegisterType.RO));
            registers.Add("SENT_MESSAGES", new Reg(slaveId, 0x7, RegisterSize.u32, RegisterType.RO));
            registers.Add("CPU_SPEED", new Reg(slaveId, 0x9, RegisterSize.u32, RegisterType.RO));
            registers.Add("RESET_SOURCE", new Reg(slaveId, 0xD, RegisterSize.u16, RegisterType.RO));
            registers.Add("LIVE_TIME", new Reg(slaveId, 0xB, RegisterSize.u32, RegisterType.RO));
            registers.Add("FIRMWARE_VERSION", new Reg(slaveId, 0x0, RegisterSize.u16, RegisterType.RO));
            // Among the serial settings, only BOUD_RATE and REPLY_DELAY are writable; stop, data
            // and parity bits are read-only.
            registers.Add("BOUD_RATE", new Reg(slaveId, 0x10, RegisterSize.u16, RegisterType.RW));
            registers.Add("STOP_BITS", new Reg(slaveId, 0x11, RegisterSize.u16, RegisterType.RO));
            registers.Add("DATA_BITS", new Reg(slaveId, 0x12, RegisterSize.u16, RegisterType.RO));
            registers.Add("PARITY_BITS", new Reg(slaveId, 0x13, RegisterSize.u16, RegisterType.RO));
            registers.Add("REPLY_DELAY", new Reg(slaveId, 0x14, RegisterSize.u16, RegisterType.RW));
        }
    }
}
