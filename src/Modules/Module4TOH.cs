/*
 * Configures a four-output module, either through numbered registers (Modbus, USB or TCP
 * constructors) or through BACnet objects (BacnetClient constructor). The constructor fills the
 * shared registers dictionary first, then CreateControls builds a two-tab panel whose control
 * names are the keys later passed to Find. Edit handlers mark a register Blocked on Enter and
 * store the new value as Changed on Leave. updateControls refreshes only controls whose register
 * is Unblocked, while updateControlsPageByPage and updateControlsWithDataFromFile fill everything.
 * All of them hold silentUpdate so handlers fired by their own changes stay quiet, and
 * readControls copies the controls back into the registers.
 */
using System;
using System.IO.BACnet;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using MixConfigurator.Communication;
using MixConfigurator.Widgets;
using MixConfigurator.Widgets.Components;
using System.Collections.Generic;
using System.Linq;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Module subclass whose behaviour forks on two flags fixed at construction: isBacnetModule
    /// picks the BACnet object registers and the BACnet branch of each page, and isIpModule adds or
    /// removes network and serial rows. Almost every method keeps a Modbus-style branch and a
    /// BACnet branch that must be edited together, because both work on the same control names such
    /// as AO{n}State, ACI{n} and watchdog.
    /// </summary>
    public class Module4TOH : Module
    {
        #region Private Variables
        /// <summary>
        /// Number of outputs. It sizes the register loops, the rows of the output grid and the bit
        /// masks. Control names embed the output index as a single character that the handlers read
        /// back with Substring, so they work only while every index, including the one-based ACI
        /// index, stays a single digit.
        /// </summary>
        protected int noOfAO = 4;
        /// <summary>
        /// Recomputed from the protocol bits of CFG_DIP_SWITCH each time the Modbus-style
        /// communication page is refreshed, and true only for the 3 &lt;&lt; 3 pattern. The BACnet
        /// Id code reads it to choose the base of the derived default ID. It stays false until one
        /// of those refreshes has run.
        /// </summary>
        protected bool isBacNetSlave = false;
        /// <summary>
        /// Set only by the constructors that take ipModule, and set before createRegisters, because
        /// both the first argument of the ADDR_DIP_BACNET group and the rows built on the
        /// communication page depend on it.
        /// </summary>
        protected bool isIpModule = false;
        /// <summary>
        /// True only after the BacnetClient constructor. It selects createBacnetObjects instead of
        /// createRegisters, and the BACnet branch of every handler and update method.
        /// </summary>
        protected bool isBacnetModule = false;
        /// <summary>
        /// Device instance taken from the BacNode. It is the object instance of every OBJECT_DEVICE
        /// property registered in createBacnetObjects, so it must be set before that call.
        /// </summary>
        protected uint bacnetId = 0;

        /// <summary>
        /// Text a communication field held when it gained focus, shared by the user baud rate box
        /// and the three serial combo boxes. Their change handlers compare against it so that an
        /// unchanged value is not marked Changed. Only the field that got focus last owns the
        /// value.
        /// </summary>
        internal string oldValue = string.Empty;
        #endregion Private Variables

        #region Constructors
        /// <summary>
        /// Each constructor fills the register dictionary before CreateControls. The control
        /// handlers and the update methods index registers by these keys, and the BACnet layout
        /// also reads bacDevice and bacnetClient.
        /// </summary>
        public Module4TOH(byte addr, Modbus mb) : base(addr, mb) {
            createRegisters();

            CreateControls();
        }
        public Module4TOH(USB usb) : base(usb) {
            createRegisters();

            CreateControls();
        }
        public Module4TOH(byte addr, TCP tcp) : base(addr, tcp) {
            createRegisters();

            CreateControls();
        }
        /// <summary>
        /// isIpModule is assigned before createRegisters because ADDR_DIP_BACNET, CFG_PROTOCOL_TYPE
        /// and the two BACNET_DEVICE_ID registers take 2 instead of 1 as their first argument when
        /// it is set.
        /// </summary>
        public Module4TOH(USB usb, bool ipModule = false) : base(usb) {
            isIpModule = ipModule;

            createRegisters();

            CreateControls();
        }
        public Module4TOH(byte addr, TCP tcp, bool ipModule = false) : base(addr, tcp) {
            isIpModule = ipModule;

            createRegisters();

            CreateControls();
        }
        /// <summary>
        /// BACnet constructor. Both flags and bacnetId must be in place before createBacnetObjects
        /// runs: that method keys the device properties by bacnetId, and it adds the network
        /// special registers only when isIpModule and isBacnetModule are both true. CreateControls
        /// then builds the BACnet variant of the second tab.
        /// </summary>
        public Module4TOH(BacNode type, BacnetClient comm, bool ipModule = false) : base(type, comm) {
            isIpModule = ipModule;
            isBacnetModule = true;
            bacnetId = type.device_id;

            createBacnetObjects();

            CreateControls();
        }
        #endregion Constructors

        #region Public Methods
        public static byte getId() {
            return 0x57;
        }
        public override string getName() {
            return "4TO-H";
        }
        public static string getStaticString() {
            return "4TO-H";
        }
        #endregion Public Methods

        #region Protected Methods
        /// <summary>
        /// Register map for the Modbus-style variant, keyed by the names used throughout the
        /// handlers and update code. Each entry gives an address, a size and read-only or
        /// read-write access. Only MODULE_TYPE_VERSION, TO{n}_CFG and OUTPUT_HAND_STATUS get an
        /// initial value of 0; the rest start null until read.
        /// </summary>
        protected void createRegisters() {
            registers.Add("MODULE_TYPE_VERSION",          new Reg(1, 0,   RegisterSize.u16, RegisterType.RO, (ushort)0, false));
            registers.Add("HARDWARE_VERSION",             new Reg(1, 129, RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("ADDR_DIP_SWITCH",              new Reg(1, 1,   RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("CFG_DIP_SWITCH",               new Reg(1, 2,   RegisterSize.u16, RegisterType.RO, null, false));
            // The three 32-bit frame counters sit two addresses apart (3, 5, 7), matching their
            // u32 size. The page updates cast their values to uint.
            registers.Add("RECEIVED_FRAMES_COUNTER",      new Reg(1, 3,   RegisterSize.u32, RegisterType.RO, null, false));
            registers.Add("ERROR_FRAMES_COUNTER",         new Reg(1, 5,   RegisterSize.u32, RegisterType.RO, null, false));
            registers.Add("TRANSMITTED_FRAME_COUNTER",    new Reg(1, 7,   RegisterSize.u32, RegisterType.RO, null, false));

            // Per-output blocks at fixed strides. For output n (1 to 4), the value is at 119+n,
            // the hand value at 123+n, the power-up value at 143+n and the configuration at 166+n.
            // So TO1_VALUE is 120 and TO4_CFG is 170. ACI{n} has no address here and lives in
            // specialRegisters.
            for(int i = 0; i < noOfAO; i++) {
                registers.Add(string.Format("TO{0}_VALUE", i + 1),           new Reg(0, (ushort)(120 + i), RegisterSize.u16, RegisterType.RW, null, false));
                registers.Add(string.Format("TO{0}_HAND_VALUE", i),          new Reg(0, (ushort)(124 + i), RegisterSize.u16, RegisterType.RO, null, false));
                registers.Add(string.Format("TO{0}_VALUE_ONPOWERUP", i + 1), new Reg(0, (ushort)(144 + i), RegisterSize.u16, RegisterType.RW, null, false));
                registers.Add(string.Format("TO{0}_CFG", i + 1),             new Reg(0, (ushort)(167 + i), RegisterSize.u16, RegisterType.RW, 0U, false));
                specialRegisters.Add(string.Format("ACI{0}", i + 1),         new SpecialReg(0, null));
            }

            // Packs two bits per output: output index i uses bits 2i and 2i+1. The update methods
            // shift each pair out for its HandLabel.
            registers.Add("OUTPUT_HAND_STATUS",      new Reg(0, 14,  RegisterSize.u16, RegisterType.RO, (ushort)0, false));

            // Serial settings edited on the communication page. USER_BAUDRATE holds the baud rate
            // divided by ten, as the displays multiply it by 10. STOP_BITS also carries the RS485
            // biasing flag in bit 0x100.
            registers.Add("USER_BAUDRATE",           new Reg(1, 135, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("STOP_BITS",               new Reg(1, 136, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("DATA_BITS",               new Reg(1, 137, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("PARITY_BITS",             new Reg(1, 138, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("RESPONSE_DELAY",          new Reg(1, 139, RegisterSize.u16, RegisterType.RW, null, false));

            registers.Add("WATCHDOG_TIME_CFG",       new Reg(0, 140, RegisterSize.u16, RegisterType.RW, null, false));

            // Bit i holds the on/off state of output i, so outputs 0 and 2 switched on give 0b0101
            // = 5. The power-up register below uses the same layout.
            registers.Add("DIGITAL_OUTPUT",               new Reg(0, 17,  RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("DIGITAL_OUTPUT_STATEONPOWERUP", new Reg(0, 142, RegisterSize.u16, RegisterType.RW, null, false));

            // Uptime in seconds, split into 16-bit halves. The updates rebuild it as HI << 16 plus
            // LO.
            registers.Add("LIVE_TIME_LO",            new Reg(1, 11,  RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("LIVE_TIME_HI",            new Reg(1, 12,  RegisterSize.u16, RegisterType.RO, null, false));

            // These four use first argument 2 instead of 1 on an IP module while keeping the same
            // addresses. This is why isIpModule has to be set before this method runs.
            registers.Add("ADDR_DIP_BACNET",         new Reg(isIpModule ? 2 : 1, 1,   RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("CFG_PROTOCOL_TYPE",       new Reg(isIpModule ? 2 : 1, 2,   RegisterSize.u16, RegisterType.RO, null, false));
            // The 32-bit BACnet device ID is split into a low half and a high half. Both halves at
            // 0xFFFF mean no explicit ID is stored, and the pages then show an ID derived from the
            // DIP address.
            registers.Add("BACNET_DEVICE_ID_LO",     new Reg(isIpModule ? 2 : 1, 133, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("BACNET_DEVICE_ID_HI",     new Reg(isIpModule ? 2 : 1, 134, RegisterSize.u16, RegisterType.RW, null, false));
        }

        /// <summary>
        /// BACnet counterpart of createRegisters. Each entry names an object type and instance plus
        /// the property to read or write, reusing the Modbus-style key names where the same control
        /// shows the value. Keys that exist only here, such as TO{n}_STATE, FIRMWARE-VERSION and
        /// UP-TIME, are read only in BACnet branches.
        /// </summary>
        protected void createBacnetObjects() {
            // Uptime is the present value of analog value 0. Analog value 1 holds the watchdog
            // time, further down.
            registers.Add("UP-TIME", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 0),
                                                BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16, null, false));

            // Device-level properties, including the MYPROP_ ones, are read from the device object
            // whose instance is bacnetId.
            registers.Add("FIRMWARE-VERSION", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                            BacnetPropertyIds.PROP_FIRMWARE_REVISION, RegisterType.RO, RegisterSize.u16, null, false));
            registers.Add("HARDWARE_VERSION", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                            BacnetPropertyIds.MYPROP_HARDWARE_VERSION, RegisterType.RO, RegisterSize.u16, null, false));
            registers.Add("BAUDRATE", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                        BacnetPropertyIds.MYPROP_BAUDRATE, RegisterType.RO, RegisterSize.u32, null, false));
            registers.Add("USER_BAUDRATE", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                            BacnetPropertyIds.MYPROP_USER_BAUDRATE, RegisterType.RW, RegisterSize.u32, null, false));
            // A serial device gets the four frame counters; an IP device gets its network settings
            // and biasing flag instead. The communication page builds only the matching rows, and
            // the update branches test isIpModule before reading either group.
            if(!isIpModule) {
                registers.Add("VALID_FRAMES", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                        BacnetPropertyIds.MYPROP_VALID_FRAMES, RegisterType.RO, RegisterSize.u32, null, false));
                registers.Add("VALID_FRAMES_NOT_FOR_US", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                                    BacnetPropertyIds.MYPROP_VALID_FRAMES_NOT_FOR_US, RegisterType.RO, RegisterSize.u32, null, false));
                registers.Add("ERROR_FRAMES", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                            BacnetPropertyIds.MYPROP_ERROR_FRAMES, RegisterType.RO, RegisterSize.u32, null, false));
                registers.Add("TRANSMITTED_FRAMES", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                            BacnetPropertyIds.MYPROP_TRANSMITTED_FRAMES, RegisterType.RO, RegisterSize.u32, null, false));
            }
            else {
                // Address, mask and gateway are strings (RegisterSize.str). They go through the
                // shared textBoxEnter and textBoxLeave handlers, which store the text as entered.
                registers.Add("IP", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                BacnetPropertyIds.MYPROP_IP, RegisterType.RW, RegisterSize.str, null, false));
                registers.Add("MASK", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                    BacnetPropertyIds.MYPROP_SUBNET, RegisterType.RW, RegisterSize.str, null, false));
                registers.Add("GATEWAY", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                        BacnetPropertyIds.MYPROP_GATEWAY, RegisterType.RW, RegisterSize.str, null, false));
                registers.Add("HTTP_PORT", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                        BacnetPropertyIds.MYPROP_HTTPPORT, RegisterType.RW, RegisterSize.u16, null, false));
                registers.Add("UDP_PORT", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                        BacnetPropertyIds.MYPROP_UDPPORT, RegisterType.RW, RegisterSize.u16, null, false));
                registers.Add("RS485_BIASING", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId),
                                                            BacnetPropertyIds.MYPROP_RS485BIASING, RegisterType.RW, RegisterSize.u16, null, false));
            }

            // The watchdog is the present value of analog value 1. It is shown in the same
            // watchdog box as the Modbus-style register.
            registers.Add("WATCHDOG_TIME_CFG", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 1),
                                                        BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16, null, false));

            // The loop runs n from 1 to 4, so object instances are n-1 (0 to 3) while the keys use
            // n. TO1 maps to analog output 0 and binary output 0.
            for(int i = 1; i <= noOfAO; i++) {
                registers.Add(string.Format("TO{0}_VALUE", i),              new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, (uint)(i - 1)),
                                                                                BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16, null, false));
                registers.Add(string.Format("TO{0}_STATE", i),               new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_OUTPUT, (uint)(i - 1)),
                                                                                 BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16, null, false));
                // ACI{n} is the COV increment property of the same analog output whose present
                // value is TO{n}_VALUE. One object carries both the output value and its
                // change-of-value threshold.
                registers.Add(string.Format("ACI{0}", i),                    new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, (uint)(i - 1)),
                                                                                 BacnetPropertyIds.PROP_COV_INCREMENT, RegisterType.RW, RegisterSize.u16, null, false));
                // Power-up values are the relinquish default of the output objects, the value
                // BACnet applies when no priority holds a command.
                registers.Add(string.Format("TO{0}_VALUE_ONPOWERUP", i),     new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, (uint)(i - 1)),
                                                        BacnetPropertyIds.PROP_RELINQUISH_DEFAULT, RegisterType.RW, RegisterSize.u16, null, false));
                registers.Add(string.Format("TO{0}_STATE_ONPOWERUP", i),     new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_OUTPUT, (uint)(i - 1)),
                                                        BacnetPropertyIds.PROP_RELINQUISH_DEFAULT, RegisterType.RW, RegisterSize.u16, null, false));
                // Configuration and hand status are multi-state values at instances n+16 and n+22,
                // so output 1 uses 17 and 23 and output 4 uses 20 and 26. Multi-state values start
                // at 1, and the update code offsets them by one.
                registers.Add(string.Format("TO{0}_CFG", i),                 new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)(i + 16)),
                                                                                BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16, null, false));
                registers.Add(string.Format("TO{0}_HAND_STATUS", i),         new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)(i + 22)),
                                                                                BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16, null, false));
            }

            // Holding area for the network settings of an IP BACnet device. The page updates
            // mirror the text boxes into all of these entries except MAC. File loading copies them
            // back into the IP, MASK, GATEWAY, HTTP_PORT and UDP_PORT registers.
            if(isIpModule && isBacnetModule) {
                bacnetSpecialRegisters.Add("IP", new Reg(true));
                bacnetSpecialRegisters.Add("SN", new Reg(true));
                bacnetSpecialRegisters.Add("GW", new Reg(true));
                bacnetSpecialRegisters.Add("MAC", new Reg(true));
                bacnetSpecialRegisters.Add("HP", new Reg(true));
                bacnetSpecialRegisters.Add("BP", new Reg(true));
            }
        }

        /// <summary>
        /// Builds the whole UI: an output tab and a communication tab inside one TabControl, which
        /// is passed to addControl. Control names are the lookup keys every update, read and
        /// handler method passes to Find, and several equal register keys, so renaming a control
        /// breaks those lookups. The rows of the second tab depend on both flags.
        /// </summary>
        protected void CreateControls() {
            createPanel();

            #region Create TabControl
            TabControl tc = new TabControl();
            tc.Name = "TabControl";
            tc.Dock = DockStyle.Fill;
            // Records the visible tab index in currentPage. Page 0 is the output tab and page 1
            // the communication tab, matching the case numbers in the update methods.
            tc.SelectedIndexChanged += new EventHandler((a, b) => {
                currentPage = tc.SelectedIndex;
            });
            #endregion Create TabControl

            #region tpAO - Triak Outputs Page
            Label tpAO_label;
            #region Create TabPage
            TabPage tpAO = new Widgets.Components.FocusableTabPage();
            tpAO.Name = "tpAO";
            tpAO.Text = "Triak Outputs";

            tc.TabPages.Add(tpAO);
            #endregion Create TabPage

            #region Create tlpAO - TableLayoutPanel for Triak Outputs Page
            // Ten auto-sized columns. Headers sit in columns 0-3 and 5-9, and column 4 receives no
            // control, leaving an empty column between the hand-state and power-up columns.
            TableLayoutPanel tlpAO = new Widgets.Components.FocusableTableLayoutPanel();
            tlpAO.Name = "tlpAO";
            tlpAO.AutoSize = true;
            tlpAO.ColumnCount = 10;
            for(int _i = 0; _i < tlpAO.ColumnCount; _i++) {
                tlpAO.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }
            tlpAO.Padding = new Padding(10);
            tlpAO.Location = new Point(0, 0);
            // One header row, one row per output and one row for the watchdog: 6 rows for four
            // outputs.
            tlpAO.RowCount = 2 + noOfAO;
            for(int i = 0; i < tlpAO.RowCount; i++) {
                tlpAO.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            tpAO_label = new Label();
            tpAO_label.AutoSize = true;
            tpAO_label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tpAO_label.Text = "Output Name";
            tpAO_label.TextAlign = ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(tpAO_label, 0, 0);

            tpAO_label = new Label();
            tpAO_label.AutoSize = true;
            tpAO_label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tpAO_label.Text = "Output State";
            tpAO_label.TextAlign = ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(tpAO_label, 1, 0);

            tpAO_label = new Label();
            tpAO_label.AutoSize = true;
            tpAO_label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tpAO_label.Text = "Output Value [%]";
            tpAO_label.TextAlign = ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(tpAO_label, 2, 0);

            tpAO_label = new Label();
            tpAO_label.AutoSize = true;
            tpAO_label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tpAO_label.Text = "Manual Mode\nSwitch State";
            tpAO_label.TextAlign = ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(tpAO_label, 3, 0);

            tpAO_label = new Label();
            tpAO_label.AutoSize = true;
            tpAO_label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tpAO_label.Text = "Default state\nof the outputs";
            tpAO_label.TextAlign = ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(tpAO_label, 5, 0);

            tpAO_label = new Label();
            tpAO_label.AutoSize = true;
            tpAO_label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tpAO_label.Text = "Default state\nof the outputs [%]";
            tpAO_label.TextAlign = ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(tpAO_label, 6, 0);

            tpAO_label = new Label();
            tpAO_label.AutoSize = true;
            tpAO_label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tpAO_label.Text = "Actual Type";
            tpAO_label.TextAlign = ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(tpAO_label, 7, 0);

            tpAO_label = new Label();
            tpAO_label.AutoSize = true;
            tpAO_label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tpAO_label.Text = "Configuration";
            tpAO_label.TextAlign = ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(tpAO_label, 8, 0);

            tpAO_label = new Label();
            tpAO_label.AutoSize = true;
            tpAO_label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tpAO_label.Text = "BACnet COV \nIncrement";
            tpAO_label.TextAlign = ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(tpAO_label, 9, 0);

            Label _l;
            TextBox _tb;
            Button _btn;

            // Each pass fills grid row i + 1. Control names carry the zero-based output index,
            // except ACI{n}, which carries the one-based index. The handlers add 1 to the
            // zero-based index to reach the TO{n} register keys.
            for(int i = 0; i < noOfAO; i++) {
                #region  Add Output Name
                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Name = string.Format("AOName{0}", i + 1);
                _l.Text = string.Format("Output {0}", i + 1);
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpAO.Controls.Add(_l, 0, i + 1);
                #endregion  Add Output Name

                #region Add Output State button
                CheckBox _cb = new CheckBox();
                _cb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // State buttons are named AO0State to AO3State. The handlers read the digit back
                // with Substring(2, 1).
                _cb.Name = string.Format("AO{0}State", i);
                _cb.AutoSize = true;
                _cb.Appearance = Appearance.Button;
                _cb.Text = "OFF";
                _cb.TextAlign = ContentAlignment.MiddleCenter;
                // The ON/OFF caption is updated before the silentUpdate test, so programmatic
                // changes from the update methods relabel the button without touching any
                // register.
                _cb.CheckedChanged += new EventHandler((a, b) => {
                    if((a as CheckBox).Checked) {
                        (a as CheckBox).Text = "ON";
                    }
                    else {
                        (a as CheckBox).Text = "OFF";
                    }

                    if(silentUpdate) {
                        return;
                    }

                    Control.ControlCollection ctrls = getControls().Controls;

                    // On a Modbus-style module all output states share DIGITAL_OUTPUT, so the
                    // whole mask is rebuilt from every state button instead of flipping one bit.
                    // With buttons 0 and 3 checked the value is 1 | 8 = 9.
                    if(!isBacnetModule) {
                        ushort value = 0;
                        for(byte _j = 0; _j < noOfAO; _j++) {
                            if((ctrls.Find(string.Format("AO{0}State", _j), true)[0] as CheckBox).Checked) {
                                value |= (ushort)(1 << _j);
                            }
                        }

                        Reg r = registers["DIGITAL_OUTPUT"];
                        r.value = value;
                        r.status = RegisterStatus.Changed;
                        registers["DIGITAL_OUTPUT"] = r;
                    }
                    else {
                        // On BACnet each output has its own binary output register. The index
                        // character from the name selects the key ('2' from AO2State gives
                        // TO3_STATE), and the register gets 1 or 0. The control found by name is
                        // the sender itself.
                        string c = (a as CheckBox).Name.Substring(2, 1);
                        Reg r = registers[string.Format("TO{0}_STATE", (Convert.ToByte(c) + 1).ToString())];

                        r.value = (ctrls.Find(string.Format("AO{0}State", c), true)[0] as CheckBox).Checked ? 1 : 0;
                        r.status = RegisterStatus.Changed;
                        registers[string.Format("TO{0}_STATE", (Convert.ToByte(c) + 1).ToString())] = r;
                    }
                });
                
                tlpAO.Controls.Add(_cb, 1, i + 1);
                #endregion Add Output State button

                #region Add Output Value Input Box
                // Output value box. Like the other editable boxes, Enter sets the register Blocked
                // so updateControls leaves the text alone while the user types, and Leave stores
                // the parsed value and marks the register Changed.
                _tb = new Widgets.Components.BackColorChangingTextBox();
                _tb.AutoSize = true;
                _tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _tb.Name = string.Format("AO{0}Value", i);
                _tb.Text = "0";
                _tb.Width = 20;
                // Blocks TO{n}_VALUE, where n is the index digit from the name plus one.
                _tb.Enter += new EventHandler((s, e) => {
                    short c = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Reg r = registers[string.Format("TO{0}_VALUE", (c + 1))];
                    r.status = RegisterStatus.Blocked;
                    registers[string.Format("TO{0}_VALUE", (c + 1))] = r;
                });
                // uint.TryParse leaves v at 0 on empty or non-numeric text, so such input stores 0
                // while the box still shows what was typed. This Leave handler has no silentUpdate
                // test.
                _tb.Leave += new EventHandler((s, e) => {
                    short c = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));

                    Reg r = registers[string.Format("TO{0}_VALUE", (c + 1))];
                    r.status = RegisterStatus.Changed;
                    uint v;
                    uint.TryParse((s as TextBox).Text, out v);

                    r.value = v;
                    registers[string.Format("TO{0}_VALUE", (c + 1))] = r;
                });
                tlpAO.Controls.Add(_tb, 2, i + 1);
                #endregion Add Output Value Input Box

                #region Add Manual Mode Switch State
                // HandLabel shows the manual-mode switch of an output. The update methods call
                // setState with the two-bit field from OUTPUT_HAND_STATUS, or with the BACnet hand
                // status minus one.
                _l = new HandLabel(0);
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Name = string.Format("AO{0}HandState", i);
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpAO.Controls.Add(_l, 3, i + 1);
                #endregion Add Manual Mode Switch State

                #region Add Output state on powerup button
                _cb = new CheckBox();
                _cb.Name = string.Format("AO{0}DefState", i);
                _cb.AutoSize = true;
                _cb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _cb.Appearance = Appearance.Button;
                _cb.Text = "OFF";
                _cb.TextAlign = ContentAlignment.MiddleCenter;
                // Same scheme as the state buttons. The power-up state is a shared mask in
                // DIGITAL_OUTPUT_STATEONPOWERUP on Modbus-style modules, and a per-output
                // TO{n}_STATE_ONPOWERUP register on BACnet.
                _cb.CheckedChanged += new EventHandler((a, b) => {
                    if((a as CheckBox).Checked) {
                        (a as CheckBox).Text = "ON";
                    }
                    else {
                        (a as CheckBox).Text = "OFF";
                    }

                    if(silentUpdate) {
                        return;
                    }

                    Control.ControlCollection ctrls = getControls().Controls;

                    if(!isBacnetModule) {
                        ushort value = 0;
                        for(byte _j = 0; _j < noOfAO; _j++) {
                            if((ctrls.Find(string.Format("AO{0}DefState", _j), true)[0] as CheckBox).Checked) {
                                value |= (ushort)(1 << _j);
                            }
                        }

                        Reg r = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                        r.value = value;
                        r.status = RegisterStatus.Changed;
                        registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = r;
                    }
                    else {
                        string c = (a as CheckBox).Name.Substring(2, 1);
                        Reg r = registers[string.Format("TO{0}_STATE_ONPOWERUP", (Convert.ToByte(c) + 1).ToString())];

                        r.value = (ctrls.Find(string.Format("AO{0}DefState", c), true)[0] as CheckBox).Checked ? 1 : 0;
                        r.status = RegisterStatus.Changed;
                        registers[string.Format("TO{0}_STATE_ONPOWERUP", (Convert.ToByte(c) + 1).ToString())] = r;
                    }
                });
                
                tlpAO.Controls.Add(_cb, 5, i + 1);
                #endregion Add Output state on powerup button

                #region Add Output value on powerup Input Box
                _tb = new Widgets.Components.BackColorChangingTextBox();
                _tb.AutoSize = true;
                _tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _tb.Name = string.Format("AO{0}DefValue", i);
                _tb.Text = "0";
                _tb.Width = 20;
                _tb.Enter += new EventHandler((s, e) => {
                    short c = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Reg r = registers[string.Format("TO{0}_VALUE_ONPOWERUP", (c + 1))];
                    r.status = RegisterStatus.Blocked;
                    registers[string.Format("TO{0}_VALUE_ONPOWERUP", (c + 1))] = r;
                });
                // Stores the power-up value for output n. As in the output value box, non-numeric
                // text stores 0.
                _tb.Leave += new EventHandler((s, e) => {
                    short c = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Reg r = registers[string.Format("TO{0}_VALUE_ONPOWERUP", (c + 1))];
                    r.status = RegisterStatus.Changed;

                    uint v;
                    uint.TryParse((s as TextBox).Text, out v);
                    r.value = v;
                    registers[string.Format("TO{0}_VALUE_ONPOWERUP", (c + 1))] = r;
                });
                tlpAO.Controls.Add(_tb, 6, i + 1);
                #endregion Add Output value on powerup Input Box

                #region Add Analog Output Type Label
                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Name = string.Format("AO{0}CfgLbl", i);
                // Placeholder caption. The update methods replace it with the name of the
                // configured mode.
                _l.Text = "Digital Output";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpAO.Controls.Add(_l, 7, i + 1);
                #endregion Add Analog Output Type Label

                #region Add Analog Output Configuration Button
                _btn = new Button();
                _btn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _btn.Name = string.Format("AO{0}Cfg", i);
                _btn.Text = "Configure";
                // Opens AOConfig with the current TO{n}_CFG value and keeps the register Blocked
                // while the modal dialog is open, so no refresh rewrites it underneath.
                _btn.Click += new EventHandler((s, e) => {
                    short c = Convert.ToInt16((s as Button).Name.Substring(2, 1));

                    Reg r = registers[string.Format("TO{0}_CFG", (c + 1))];

                    // Convert.ToUInt16 accepts the value whatever numeric type it holds. The
                    // register starts as the uint 0U, and this handler later stores an int.
                    AOConfig dlg = new AOConfig(isBacnetModule, Convert.ToUInt16(r.value), true, 1);

                    r.status = RegisterStatus.Blocked;
                    registers[string.Format("TO{0}_CFG", (c + 1))] = r;

                    DialogResult dr = dlg.ShowDialog();
                    if(dr == DialogResult.OK) {
                        // List index 3 is refused with a message, and nothing is stored. The
                        // register keeps the Blocked status set above.
                        if(dlg.comboBox1.SelectedIndex == 3) {
                            MessageBox.Show("Not Supported", "Not Supported", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else {
                            // Modbus-style modules store the zero-based list index, while BACnet
                            // multi-state values start at 1. So list index 2 stores 2 on Modbus
                            // and 3 on BACnet.
                            r.value = isBacnetModule ? dlg.comboBox1.SelectedIndex + 1 : dlg.comboBox1.SelectedIndex;
                            r.status = RegisterStatus.Changed;
                            registers[string.Format("TO{0}_CFG", (c + 1))] = r;
                            (getControls().Controls.Find(string.Format("AO{0}CfgLbl", c), true)[0] as Label).Text = dlg.comboBox1.SelectedItem.ToString();
                        }
                    }
                    else {
                        // Cancelling releases the register without changing its value.
                        r.status = RegisterStatus.Unblocked;
                        registers[string.Format("TO{0}_CFG", (c + 1))] = r;
                    }
                });
                tlpAO.Controls.Add(_btn, 8, i + 1);
                #endregion Add Analog Output Configuration Button

                #region Add BACnet COV Increment Input Box
                // COV increment box, read-only until an update method finds firmware 5.0 or later.
                // Its name carries the one-based index, unlike the other per-output controls.
                _tb = new TextBox();
                _tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _tb.Name = string.Format("ACI{0}", i + 1);
                _tb.ReadOnly = true;
                _tb.Text = "0";
                _tb.Width = 20;

                _tb.Enter += new EventHandler((s, e) => {
                    // Substring(3, 1) takes the digit after 'ACI' (3 from ACI3), and the key is
                    // rebuilt from it. On Modbus-style modules the value lives in
                    // specialRegisters; on BACnet it lives in the COV increment register.
                    short c = Convert.ToInt16((s as TextBox).Name.Substring(3, 1));
                    if(!isBacnetModule) {
                        SpecialReg r = specialRegisters[string.Format("ACI{0}", c)];
                        r.status = RegisterStatus.Blocked;
                        specialRegisters[string.Format("ACI{0}", c)] = r;
                    }
                    else {
                        Reg r = registers[string.Format("ACI{0}", c)];
                        r.status = RegisterStatus.Blocked;
                        registers[string.Format("ACI{0}", c)] = r;
                    }
                });
                _tb.Leave += new EventHandler((s, e) => {
                    // Unlike the other value boxes, this Leave handler is ignored during
                    // silentUpdate.
                    if(silentUpdate) {
                        return;
                    }
                    short c = Convert.ToInt16((s as TextBox).Name.Substring(3, 1));

                    if(!isBacnetModule) {
                        SpecialReg r = specialRegisters[string.Format("ACI{0}", c)];
                        r.status = RegisterStatus.Changed;
                        float val;
                        // Text that does not parse as a float is replaced with 0. The register
                        // then stores the text itself rather than a number, so 2.5 is kept as the
                        // string "2.5".
                        if(!float.TryParse((s as TextBox).Text, out val)) {
                            (s as TextBox).Text = "0";
                        }
                        r.value = (s as TextBox).Text;
                        specialRegisters[string.Format("ACI{0}", c)] = r;
                    }
                    else {
                        Reg r = registers[string.Format("ACI{0}", c)];
                        r.status = RegisterStatus.Changed;
                        float val;
                        if(!float.TryParse((s as TextBox).Text, out val)) {
                            (s as TextBox).Text = "0";
                        }
                        r.value = (s as TextBox).Text;
                        registers[string.Format("ACI{0}", c)] = r;
                    }
                });

                tlpAO.Controls.Add(_tb, 9, i + 1);
                #endregion Add BACnet COV Increment Input Box
            }

            #region WATCHDOG Config info
            // Watchdog row below the outputs, at row noOfAO + 1. Both page cases of the
            // Modbus-style updates refresh this control.
            _l = new Label();
            _l.AutoSize = true;
            _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _l.Text = "Watchdog time [s]";
            _l.TextAlign = ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(_l, 0, 1 + noOfAO);

            _tb = new Widgets.Components.BackColorChangingTextBox();
            _tb.AutoSize = true;
            _tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _tb.Name = "watchdog";
            _tb.Text = "10000";
            _tb.Enter += new EventHandler((s, e) => {
                Reg r = registers["WATCHDOG_TIME_CFG"];
                r.status = RegisterStatus.Blocked;
                registers["WATCHDOG_TIME_CFG"] = r;
            });
            // The watchdog register is 16-bit, so text above 65535 or non-numeric text fails
            // ushort.TryParse and stores 0.
            _tb.Leave += new EventHandler((s, e) => {
                Reg r = registers["WATCHDOG_TIME_CFG"];
                r.status = RegisterStatus.Changed;
                ushort v = default(ushort);
                ushort.TryParse((s as TextBox).Text, out v);
                r.value = v;
                registers["WATCHDOG_TIME_CFG"] = r;
            });
            tlpAO.Controls.Add(_tb, 1, 1 + noOfAO);
            #endregion WATCHDOG Config info

            tpAO.Controls.Add(tlpAO);
            #endregion Create TableLayoutPanel for Triak Outputs Page
            #endregion tpAO - Triak Outputs Page

            #region RS485 Configuration Page
            // The second tab is titled for serial settings on Modbus-style modules and for device
            // information on BACnet. The two flags choose its rows below.
            TabPage tpCOMM = new Widgets.Components.FocusableTabPage();
            tpCOMM.Name = "tpCOMM";
            tpCOMM.Text = isBacnetModule == false ? "RS485 Configuration" : "Device Information";

            tc.TabPages.Add(tpCOMM);

            #region Create tlpCOMM - TableLayoutPanel for for RS485 Configuration Page
            TableLayoutPanel tlpCOMM = new Widgets.Components.FocusableTableLayoutPanel();
            tlpCOMM.Name = "tlpCOMM";
            tlpCOMM.AutoSize = true;
            tlpCOMM.ColumnCount = 3;
            for (int _i = 0; _i < tlpCOMM.ColumnCount; _i++) {
                tlpCOMM.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }
            tlpCOMM.Padding = new Padding(10);
            tlpCOMM.Location = new Point(0, 0);
            // Twenty auto-sized rows are reserved, which is more than any combination of flags
            // below uses.
            tlpCOMM.RowCount = 20;
            for (int i = 0; i < tlpCOMM.RowCount; i++) {
                tlpCOMM.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // r_id is the next free row. A label goes in at r_id and its value control at r_id++,
            // so each pair shares a row; section headers span two columns.
            int r_id = 0;
            if (!isBacnetModule) {
                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Communication Configuration";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id++);
                tlpCOMM.SetColumnSpan(_l, 2);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Actual baud rate";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                // Read-only display filled by the update methods from the baud bits of
                // CFG_DIP_SWITCH.
                TextBox tb = new TextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "actualBaudrate";
                tb.Text = "0 baud";
                tb.ReadOnly = true;
                tlpCOMM.Controls.Add(tb, 1, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "User baudrate";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                TextBox tb1 = new Widgets.Components.BackColorChangingTextBox();
                tb1.AutoSize = true;
                tb1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb1.Name = "baudrate";
                tb1.Text = "0";
                // Echoes the typed value times ten next to the box, so 960 becomes '9600 baud'.
                // Text Convert.ToUInt32 cannot convert throws, and the empty catch leaves the
                // previous caption.
                tb1.TextChanged += new EventHandler((s, e) => {
                    try {
                        (getControls().Controls.Find("baudrateLbl", true)[0] as Label).Text = string.Format("{0} baud", Convert.ToUInt32((s as TextBox).Text) * 10);
                    }
                    catch { }
                });
                // Blocks USER_BAUDRATE and remembers the current text in oldValue for the Leave
                // comparison.
                tb1.Enter += new EventHandler((s, e) => {
                    Reg r = registers["USER_BAUDRATE"];
                    r.status = RegisterStatus.Blocked;
                    registers["USER_BAUDRATE"] = r;
                    oldValue = (s as TextBox).Text;
                });
                tb1.Leave += new EventHandler((s, e) => {
                    if(silentUpdate) {
                        return;
                    }

                    TextBox _s = s as TextBox;
                    // Only a real change is stored. The box turns red, and the reload button and
                    // info label show the prompt that a reload must follow the write for the
                    // setting to be saved.
                    if(!_s.Text.Equals(oldValue)) {
                        Reg r = registers["USER_BAUDRATE"];
                        r.status = RegisterStatus.Changed;
                        long val = 0;
                        // Non-numeric text is reset to 0, and the register stores the box text as
                        // a string.
                        if(!long.TryParse(_s.Text, out val)) {
                            _s.Text = "0";
                        }
                        r.value = _s.Text;
                        registers["USER_BAUDRATE"] = r;
                        _s.ForeColor = Color.Red;

                        Control.ControlCollection ctrls = getControls().Controls;
                        (ctrls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                        (ctrls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                });
                tlpCOMM.Controls.Add(tb1, 1, r_id);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Left;
                _l.Name = "baudrateLbl";
                _l.Text = "0 baud";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 2, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Stop bits";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                // Stop bits: list index 0 or 1 is stored as 1 or 2 in the low byte of STOP_BITS.
                ComboBox cmb = new ComboBox();
                cmb.Items.Add(@"1");
                cmb.Items.Add(@"2");
                cmb.AutoSize = true;
                cmb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cmb.SelectedIndex = 0;
                cmb.Name = "stopbits";
                cmb.Enter += new EventHandler((s, e) => {
                    Reg r = registers["STOP_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["STOP_BITS"] = r;
                    oldValue = (s as ComboBox).Text;
                });
                // Selection changes fired by the update methods are ignored through silentUpdate.
                // A user choice is compared with oldValue from Enter and stored only if it
                // differs.
                cmb.SelectedIndexChanged += new EventHandler((s, e) => {
                    if(silentUpdate) {
                        return;
                    }

                    ComboBox _s = s as ComboBox;
                    if(!_s.Text.Equals(oldValue)) {
                        Reg r = registers["STOP_BITS"];
                        r.status = RegisterStatus.Changed;
                        uint val = default(uint);
                        if(!uint.TryParse(_s.Text, out val)) {
                            _s.Text = "0";
                        }
                        else {
                            // The parsed text is 1 or 2 from the list. The new low byte (index +
                            // 1) is OR-ed with the existing 0x100 biasing bit, so with biasing on
                            // and index 1 the register becomes 0x102. The register and the reload
                            // prompt are only updated in this parsed branch.
                            switch(val) {
                                case 1:
                                case 2:
                                    r.value = (ushort)(((s as ComboBox).SelectedIndex + 1) | (Convert.ToUInt16(r.value) & 0x100));
                                    break;
                                case 257:
                                case 258:
                                    r.value = (ushort)((s as ComboBox).SelectedIndex + 1 + 256);
                                    break;
                            }
                            registers["STOP_BITS"] = r;
                            _s.ForeColor = Color.Red;

                            Control.ControlCollection ctrls = getControls().Controls;
                            (ctrls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                            (ctrls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                            (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                        }
                    }
                });
                tlpCOMM.Controls.Add(cmb, 1, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Data bits";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                cmb = new ComboBox();
                cmb.Items.Add(@"7");
                cmb.Items.Add(@"8");
                cmb.AutoSize = true;
                cmb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cmb.SelectedIndex = 1;
                cmb.Name = "databits";
                cmb.Enter += new EventHandler((s, e) => {
                    Reg r = registers["DATA_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["DATA_BITS"] = r;
                    oldValue = (s as ComboBox).Text;
                });
                // Data bits: list items 7 and 8 at indexes 0 and 1 are stored as index + 7.
                cmb.SelectedIndexChanged += new EventHandler((s, e) => {
                    if(silentUpdate) {
                        return;
                    }

                    ComboBox _s = s as ComboBox;
                    if(!_s.Text.Equals(oldValue)) {
                        Reg r = registers["DATA_BITS"];
                        r.status = RegisterStatus.Changed;
                        byte val = default(byte);
                        if(!byte.TryParse(_s.Text, out val)) {
                            _s.Text = "0";
                        }
                        ushort v = (ushort)((s as ComboBox).SelectedIndex + 7);
                        r.value = v;
                        registers["DATA_BITS"] = r;
                        _s.ForeColor = Color.Red;

                        Control.ControlCollection ctrls = getControls().Controls;
                        (ctrls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                        (ctrls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                });
                tlpCOMM.Controls.Add(cmb, 1, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Parity bits";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                cmb = new ComboBox();
                cmb.Items.Add(@"None");
                cmb.Items.Add(@"Odd");
                cmb.Items.Add(@"Even");
                cmb.Items.Add(@"Force 1");
                cmb.Items.Add(@"Force 0");
                cmb.AutoSize = true;
                cmb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cmb.SelectedIndex = 0;
                cmb.Name = "parity";
                cmb.Enter += new EventHandler((s, e) => {
                    Reg r = registers["PARITY_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["PARITY_BITS"] = r;
                    oldValue = (s as ComboBox).Text;
                });
                cmb.SelectedIndexChanged += new EventHandler((s, e) => {
                    if(silentUpdate) {
                        return;
                    }

                    ComboBox _s = s as ComboBox;
                    if(!_s.Text.Equals(oldValue)) {
                        Reg r = registers["PARITY_BITS"];
                        r.status = RegisterStatus.Changed;
                        // Parity is stored as the list index 0 to 4, in the order None, Odd, Even,
                        // Force 1, Force 0.
                        ushort v = (ushort)(s as ComboBox).SelectedIndex;
                        r.value = v;
                        registers["PARITY_BITS"] = r;
                        _s.ForeColor = Color.Red;

                        Control.ControlCollection ctrls = getControls().Controls;
                        (ctrls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                        (ctrls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                });
                tlpCOMM.Controls.Add(cmb, 1, r_id++);

                // IP modules get a biasing checkbox here. It starts disabled, and the update
                // methods enable it only for firmware 6.0 or later.
                if (isIpModule)
                {
                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "RS485 Biasing Resistors";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    CheckBox cb = new CheckBox();
                    cb.AutoSize = true;
                    cb.Enabled = false;
                    cb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    cb.Name = "RS485_BIASING";
                    // On Modbus-style modules biasing has no register of its own; it toggles bit
                    // 0x100 of STOP_BITS. A value of 2 becomes 0x102 when checked and goes back to
                    // 2 when cleared. The stop-bit handler and readControls keep that bit.
                    cb.CheckedChanged += new EventHandler((s, e) =>
                    {
                        if (silentUpdate)
                        {
                            return;
                        }

                        CheckBox _s = s as CheckBox;
                        Reg r = registers["STOP_BITS"];
                        if (_s.Checked)
                        {
                            r.value = (ushort)(Convert.ToUInt16(r.value) | 0x100);
                        }
                        else
                        {
                            r.value = (ushort)(Convert.ToUInt16(r.value) & ~0x100);
                        }

                        r.status = RegisterStatus.Changed;
                        registers["STOP_BITS"] = r;
                    });
                    tlpCOMM.Controls.Add(cb, 1, r_id++);
                }

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Response delay [ms]";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                tb = new Widgets.Components.BackColorChangingTextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "response";
                tb.Text = "0";
                tb.Enter += new EventHandler((s, e) => {
                    Reg r = registers["RESPONSE_DELAY"];
                    r.status = RegisterStatus.Blocked;
                    registers["RESPONSE_DELAY"] = r;
                });
                // Response delay in milliseconds, a 16-bit value. Non-numeric text or text above
                // 65535 stores 0.
                tb.Leave += new EventHandler((s, e) => {
                    Reg r = registers["RESPONSE_DELAY"];
                    r.status = RegisterStatus.Changed;
                    ushort v = default(ushort);
                    ushort.TryParse((s as TextBox).Text, out v);
                    r.value = v;
                    registers["RESPONSE_DELAY"] = r;
                });
                tlpCOMM.Controls.Add(tb, 1, r_id++);

                // Serial-only rows: a spacer, then the DIP address, the editable BACnet Id, the
                // protocol type and another spacer.
                if (!isIpModule) {
                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tlpCOMM.Controls.Add(_l, 0, r_id++);
                    tlpCOMM.SetColumnSpan(_l, 2);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "Device Configuration";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id++);
                    tlpCOMM.SetColumnSpan(_l, 2);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "MAC Address";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    tb = new TextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "ModbusAddress";
                    tb.Text = "0";
                    tb.ReadOnly = true;
                    tlpCOMM.Controls.Add(tb, 1, r_id++);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "BACnet Id";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    tb = new Widgets.Components.BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "BacnetId";
                    tb.Text = "0";
                    // Both halves of the ID are blocked together. updateControls refreshes this
                    // box only when both are Unblocked.
                    tb.Enter += new EventHandler((s, e) => {
                        Reg r = registers["BACNET_DEVICE_ID_LO"];
                        r.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_LO"] = r;

                        r = registers["BACNET_DEVICE_ID_HI"];
                        r.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_HI"] = r;
                    });
                    // Splits the typed 32-bit ID into the LO and HI registers. Typing the ID the
                    // module would derive itself, or text that does not parse, stores 0xFFFF in
                    // both halves: the marker the display code reads as no explicit ID.
                    tb.Leave += new EventHandler((s, e) => {
                        Reg r1 = registers["BACNET_DEVICE_ID_LO"];
                        r1.status = RegisterStatus.Changed;
                        Reg r2 = registers["BACNET_DEVICE_ID_HI"];
                        r2.status = RegisterStatus.Changed;

                        uint val = 0;
                        bool success = uint.TryParse((s as TextBox).Text, out val);

                        try {
                            // The derived ID is a base plus the DIP address: 826128 for a serial
                            // BACnet slave, otherwise 826000. With address 5 and no slave mode,
                            // typing 826005 stores the marker. Unboxing ADDR_DIP_BACNET throws
                            // while that register is null, and the catch then stores the marker
                            // too.
                            if (val == (isBacNetSlave && !isIpModule ? 826128 : 826000) + (UInt16)registers["ADDR_DIP_BACNET"].value || !success) {
                                r1.value = (ushort)0xFFFF;
                                r2.value = (ushort)0xFFFF;
                            }
                            else {
                                // Otherwise the ID is split into 16-bit halves: 1234567 gives LO
                                // 54919 and HI 18, since 18 × 65536 + 54919 = 1234567.
                                r1.value = (ushort)(val & 0xFFFF);
                                r2.value = (ushort)((val >> 16) & 0xFFFF);
                            }
                        }
                        catch {
                            r1.value = (ushort)0xFFFF;
                            r2.value = (ushort)0xFFFF;
                        }

                        registers["BACNET_DEVICE_ID_LO"] = r1;
                        registers["BACNET_DEVICE_ID_HI"] = r2;
                    });
                    tlpCOMM.Controls.Add(tb, 1, r_id++);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "Protocol Type";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    // Filled with the protocol name decoded from CFG_DIP_SWITCH.
                    tb = new TextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "ProtocolType";
                    tb.Text = "Unknown";
                    tb.ReadOnly = true;
                    tlpCOMM.Controls.Add(tb, 1, r_id++);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tlpCOMM.Controls.Add(_l, 0, r_id++);
                    tlpCOMM.SetColumnSpan(_l, 2);
                }
            }
            else {
                // BACnet IP devices get editable network fields whose names equal register keys.
                // This lets the shared textBoxEnter and textBoxLeave handlers find the register
                // from the control name.
                if(isIpModule) {
                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "Network Information";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.SetColumnSpan(_l, 2);
                    tlpCOMM.Controls.Add(_l, 0, r_id++);
                    
                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "Ip Address";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    _tb = new Widgets.Components.BackColorChangingTextBox();
                    _tb.AutoSize = true;
                    _tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _tb.Name = "IP";
                    _tb.Text = "192.168.1.123";
                    // 15 characters: room for four three-digit numbers and three dots.
                    _tb.MaxLength = 15;
                    _tb.Enter += new EventHandler(textBoxEnter);
                    _tb.Leave += new EventHandler(textBoxLeave);
                    tlpCOMM.Controls.Add(_tb, 1, r_id++);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "BACnet UDP Port";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    _tb = new Widgets.Components.BackColorChangingTextBox();
                    _tb.AutoSize = true;
                    _tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _tb.Name = "UDP_PORT";
                    _tb.Text = "Unknown";
                    _tb.Enter += new EventHandler(textBoxEnter);
                    _tb.Leave += new EventHandler(textBoxLeave);
                    tlpCOMM.Controls.Add(_tb, 1, r_id++);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "Mask";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    _tb = new Widgets.Components.BackColorChangingTextBox();
                    _tb.AutoSize = true;
                    _tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _tb.Name = "MASK";
                    _tb.Text = "Unknown";
                    _tb.Enter += new EventHandler(textBoxEnter);
                    _tb.Leave += new EventHandler(textBoxLeave);
                    tlpCOMM.Controls.Add(_tb, 1, r_id++);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "Gateway";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    _tb = new Widgets.Components.BackColorChangingTextBox();
                    _tb.AutoSize = true;
                    _tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _tb.Name = "GATEWAY";
                    _tb.Text = "Unknown";
                    _tb.Enter += new EventHandler(textBoxEnter);
                    _tb.Leave += new EventHandler(textBoxLeave);
                    tlpCOMM.Controls.Add(_tb, 1, r_id++);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "HTTP Port";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    _tb = new Widgets.Components.BackColorChangingTextBox();
                    _tb.AutoSize = true;
                    _tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _tb.Name = "HTTP_PORT";
                    _tb.Text = "Unknown";
                    _tb.Enter += new EventHandler(textBoxEnter);
                    _tb.Leave += new EventHandler(textBoxLeave);
                    tlpCOMM.Controls.Add(_tb, 1, r_id++);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "Protocol Type";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    TextBox _tb1 = new TextBox();
                    _tb1.AutoSize = true;
                    _tb1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _tb1.Name = "ProtocolType";
                    // Shows 'BACnet ' followed by the type name of the BACnet client's transport.
                    _tb1.Text = String.Format("BACnet {0}", bacnetClient.Transport.Type.ToString());
                    _tb1.ReadOnly = true;
                    tlpCOMM.Controls.Add(_tb1, 1, r_id++);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "RS485 Biasing Resistors";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    CheckBox _cb = new CheckBox();
                    _cb.AutoSize = true;
                    _cb.Enabled = false;
                    _cb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _cb.Name = "RS485_BIASING";
                    // On BACnet the biasing flag has its own boolean register, found by the
                    // checkbox name RS485_BIASING, instead of a bit in STOP_BITS.
                    _cb.CheckedChanged += new EventHandler((s, e) => {
                        if(silentUpdate) {
                            return;
                        }
                        CheckBox myCB = s as CheckBox;
                        if(myCB.Checked) {
                            Reg r = registers[myCB.Name];
                            r.value = true;
                            r.status = RegisterStatus.Changed;
                            registers[myCB.Name] = r;
                        }
                        else {
                            Reg r = registers[myCB.Name];
                            r.value = false;
                            r.status = RegisterStatus.Changed;
                            registers[myCB.Name] = r;
                        }
                    });
                    tlpCOMM.Controls.Add(_cb, 1, r_id++);

                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id++);
                }

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "BACnet Information";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.SetColumnSpan(_l, 2);
                tlpCOMM.Controls.Add(_l, 0, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "BACnet Id";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                TextBox _tb2 = new TextBox();
                _tb2.AutoSize = true;
                _tb2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _tb2.Name = "BacnetId";
                _tb2.ReadOnly = true;
                // Read-only, and set from bacDevice once at build time. The button below changes
                // the ID through changeBacnetID rather than through a register.
                _tb2.Text = bacDevice.device_id.ToString();
                tlpCOMM.Controls.Add(_tb2, 1, r_id++);

                Button _btn2 = new Button();
                _btn2.AutoSize = true;
                _btn2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _btn2.Name = "changeBacnetId";
                _btn2.Text = "Change BACnet ID";
                _btn2.Click += new EventHandler((s, e) => {
                    changeBacnetID(s, e);
                });
                tlpCOMM.Controls.Add(_btn2, 1, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Baudrate";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                TextBox _tb3 = new TextBox();
                _tb3.AutoSize = true;
                _tb3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _tb3.Name = "baudrateBacnet";
                _tb3.ReadOnly = true;
                _tb3.Text = "Unknown";
                tlpCOMM.Controls.Add(_tb3, 1, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "User Baudrate";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                TextBox _tb4 = new Widgets.Components.BackColorChangingTextBox();
                _tb4.AutoSize = true;
                _tb4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _tb4.Name = "USER_BAUDRATE";
                _tb4.Text = "Unknown";
                // Editable only once an update finds firmware 5.6 or later. The shared handlers
                // store the typed text under the USER_BAUDRATE key.
                _tb4.Enter += new EventHandler(textBoxEnter);
                _tb4.Leave += new EventHandler(textBoxLeave);
                tlpCOMM.Controls.Add(_tb4, 1, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Vendor ID";
                _l.Name = "vendorId";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                TextBox _tb5 = new TextBox();
                _tb5.AutoSize = true;
                _tb5.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _tb5.Name = "deviceVendorId";
                _tb5.Text = "826";
                _tb5.ReadOnly = true;
                tlpCOMM.Controls.Add(_tb5, 1, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Vendor Name";
                _l.Name = "vendorName";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                TextBox _tb6 = new TextBox();
                _tb6.AutoSize = true;
                _tb6.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _tb6.Name = "deviceVendorName";
                _tb6.Text = "Example Controls";
                _tb6.ReadOnly = true;
                tlpCOMM.Controls.Add(_tb6, 1, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tlpCOMM.Controls.Add(_l, 0, r_id++);
                tlpCOMM.SetColumnSpan(_l, 2);
            }

            TextBox t;
            // Statistics rows are built in every case except a BACnet IP device. The count boxes
            // are named after the Modbus-style counter registers, and the BACnet updates fill them
            // from VALID_FRAMES, ERROR_FRAMES and TRANSMITTED_FRAMES instead.
            if (!isIpModule || !isBacnetModule) {
                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Statistics";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id++);
                tlpCOMM.SetColumnSpan(_l, 2);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Received Frames";
                _l.Name = "ReceivedFrames";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                t = new TextBox();
                t.AutoSize = true;
                t.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                t.Name = "RECEIVED_FRAMES_COUNTER";
                t.Text = "0";
                t.ReadOnly = true;
                tlpCOMM.Controls.Add(t, 1, r_id++);

                // The frames-not-for-us row is added only on BACnet, where createBacnetObjects
                // registers VALID_FRAMES_NOT_FOR_US for serial devices.
                if (isBacnetModule) {
                    _l = new Label();
                    _l.AutoSize = true;
                    _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _l.Text = "Received Frames Not For Us";
                    _l.Name = "receivedFramesNotForUs";
                    _l.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(_l, 0, r_id);
                    TextBox t1 = new TextBox();
                    t1.AutoSize = true;
                    t1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    t1.Name = "VALID_FRAMES_NOT_FOR_US";
                    t1.Text = "0";
                    t1.ReadOnly = true;
                    tlpCOMM.Controls.Add(t1, 1, r_id++);
                }

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Error Frames";
                _l.Name = "ErrorFrames";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                t = new TextBox();
                t.AutoSize = true;
                t.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                t.Name = "ERROR_FRAMES_COUNTER";
                t.Text = "0";
                t.ReadOnly = true;
                tlpCOMM.Controls.Add(t, 1, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                _l.Text = "Transmitted Frames";
                _l.Name = "TransmittedFrames";
                _l.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(_l, 0, r_id);
                t = new TextBox();
                t.AutoSize = true;
                t.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                t.Name = "TRANSMITTED_FRAME_COUNTER";
                t.Text = "0";
                t.ReadOnly = true;
                tlpCOMM.Controls.Add(t, 1, r_id++);

                _l = new Label();
                _l.AutoSize = true;
                _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tlpCOMM.Controls.Add(_l, 0, r_id++);
                tlpCOMM.SetColumnSpan(_l, 2);
            }

            _l = new Label();
            _l.AutoSize = true;
            _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _l.Text = "Information";
            _l.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(_l, 0, r_id++);
            tlpCOMM.SetColumnSpan(_l, 2);

            _l = new Label();
            _l.AutoSize = true;
            _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _l.Text = "Uptime";
            _l.Name = "LiveTime";
            _l.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(_l, 0, r_id);
            t = new TextBox();
            t.AutoSize = true;
            t.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Shows uptime as a TimeSpan string, built from LIVE_TIME_HI/LO or from the BACnet
            // UP-TIME register.
            t.Name = "LIVE_TIME";
            t.Text = "0";
            t.ReadOnly = true;
            tlpCOMM.Controls.Add(t, 1, r_id++);

            _l = new Label();
            _l.AutoSize = true;
            _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _l.Text = "Firmware Version";
            _l.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(_l, 0, r_id);
            _l = new Label();
            _l.AutoSize = true;
            _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _l.Text = "?.?";
            _l.Name = "FirmwareVersion";
            _l.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(_l, 1, r_id++);

            _l = new Label();
            _l.AutoSize = true;
            _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _l.Text = "Hardware Version";
            _l.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(_l, 0, r_id);
            _l = new Label();
            _l.AutoSize = true;
            _l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _l.Text = "?.?";
            // This label shares its name with the register key. The update methods fill it with a
            // version only for firmware 5.6 or later.
            _l.Name = "HARDWARE_VERSION";
            _l.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(_l, 1, r_id++);


            _btn = new Button();
            _btn.AutoSize = true;
            _btn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _btn.Name = "reloadSettings";
            _btn.Text = "Reload Settings";
            _btn.Click += new EventHandler((s, e) => {
                // Offline mode gets a forced write first. Argument 1 is passed to the worker, and
                // the reload is issued once that write has finished.
                if(!onlineSwitch.Checked) {
                    // Ask if user want to write data to device
                    if(MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
                        // The forced write runs only if the worker is idle. Otherwise the reload
                        // is cancelled with a message.
                        if(!readWriteWorker.IsBusy) {
                            readWriteWorker.RunWorkerAsync(1);
                            // Application.DoEvents keeps the window processing messages while the
                            // loop polls IsBusy every 10 ms, so reloadModule below is not called
                            // until the forced write has ended.
                            while(readWriteWorker.IsBusy) {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }
                        else {
                            MessageBox.Show("Another read/write operation in progress. Please try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else {
                        MessageBox.Show("Reload module action aborted.", "Abort", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }

                // After reloadModule, every text and combo box on this tab goes back to black. The
                // button and info label lose the reload prompt set by the edit handlers.
                reloadModule();

                foreach(object _c in tlpCOMM.Controls) {
                    if(_c is TextBox) (_c as TextBox).ForeColor = Color.Black;
                    if(_c is ComboBox) (_c as ComboBox).ForeColor = Color.Black;
                }

                (s as Button).Text = "Reload Settings";
                (s as Button).ForeColor = Color.Black;
                (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
            });
            // The reload button and its info label share the last row. The edit handlers find both
            // by name to show the prompt.
            tlpCOMM.Controls.Add(_btn, 1, r_id);
            _l = new Label();
            _l.AutoSize = true;
            _l.Anchor = AnchorStyles.Left;
            _l.Name = "reloadSettingsInfoLabel";
            _l.Text = string.Empty;
            _l.ForeColor = Color.Red;
            tlpCOMM.Controls.Add(_l, 2, r_id++);

            tpCOMM.Controls.Add(tlpCOMM);
            #endregion Create TableLayoutPanel for RS484 Configuration

            #endregion RS485 Configuration Page

            // getControls().Controls is where all later Find calls search. Their recursive flag
            // reaches the grids inside the tabs.
            addControl(tc);
        }

        /// <summary>
        /// Shared Enter handler. The control name is the register key, so it works only for
        /// controls named like IP, MASK or USER_BAUDRATE whose key exists in registers.
        /// </summary>
        private void textBoxEnter(object sender, EventArgs e)
        {
            TextBox myTextBox = sender as TextBox;
            Reg r = registers[myTextBox.Name];
            r.status = RegisterStatus.Blocked;
            registers[myTextBox.Name] = r;
        }

        /// <summary>
        /// Shared Leave handler. It stores the raw text as the value and marks it Changed, with no
        /// parsing or range check, and does nothing during silentUpdate.
        /// </summary>
        private void textBoxLeave(object sender, EventArgs e)
        {
            if (silentUpdate)
            {
                return;
            }
            TextBox myTextBox = sender as TextBox;
            Reg r = registers[myTextBox.Name];
            r.status = RegisterStatus.Changed;
            r.value = myTextBox.Text;
            registers[myTextBox.Name] = r;
        }

        /// <summary>
        /// Fills every control of one page from the registers regardless of their status,
        /// overwriting anything the user has typed; updateControls below skips registers that are
        /// not Unblocked. silentUpdate stays true throughout, so the CheckedChanged and
        /// SelectedIndexChanged handlers do not mark registers Changed.
        /// </summary>
        protected override void updateControlsPageByPage(int page) {
            silentUpdate = true;

            Control.ControlCollection ctrls = getControls().Controls;

            if(!isBacnetModule) {
                // The firmware version comes from the high byte of MODULE_TYPE_VERSION, read as
                // tens and units. A high byte of 0x38 is 56, giving '5.6' and Version 5.6.
                int firmwareVer = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                Version fwVersion = new Version(String.Format("{0}.{1}", firmwareVer / 10, firmwareVer % 10));

                // COV increment boxes are editable only from firmware 5.0 on.
                for(byte i = 1; i <= noOfAO; i++) {
                    (ctrls.Find(string.Format("ACI{0}", i), true)[0] as TextBox).ReadOnly = fwVersion < new Version("5.0") ? true : false;
                }

                #region Update only controls corresponding to page
                switch(page) {
                    #region AO Page
                    case 0: {
                        if(fwVersion >= new Version("5.0")) {
                            // Copies every non-null special register into the control of the same
                            // name; with keys ACI1 to ACI4 this fills the COV increment boxes. The
                            // keys are copied into a list before iterating.
                            foreach(string s in new List<string>(specialRegisters.Keys)) {
                                if(specialRegisters[s].value == null) {
                                    continue;
                                }
                                // Only text boxes receive the value; a matching control of another
                                // type is skipped.
                                if(ctrls.Find(s, true)[0] is TextBox) {
                                    (ctrls.Find(s, true)[0] as TextBox).Text = specialRegisters[s].value.ToString();
                                }
                            }
                        }

                        // Mode names by zero-based configuration value. Index 3 is the value the
                        // configure dialog refuses.
                        string[] aoType = { "Digital Output", "PWM 1Hz", "PWM 10Hz", "Not Supported", "PWM 0.1Hz", "PWM 0.01Hz" };

                        for(byte i = 0; i < noOfAO; i++) {
                            (ctrls.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["DIGITAL_OUTPUT"].value & (1 << i));
                            (ctrls.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("TO{0}_VALUE", i + 1)].value).ToString();
                            (ctrls.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value & (1 << i));
                            (ctrls.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)].value).ToString();

                            // Only the low three bits select the name, so a value of 0x0A maps to
                            // 2, 'PWM 10Hz'.
                            int index = (ushort)registers[string.Format("TO{0}_CFG", i + 1)].value & 0x07;
                            (ctrls.Find(string.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = aoType[index];
                            (ctrls.Find(string.Format("AO{0}HandState", i), true)[0] as HandLabel).setState((ushort)(((ushort)registers["OUTPUT_HAND_STATUS"].value & (3 << (i * 2))) >> (i * 2)));
                        }

                        (ctrls.Find("watchdog", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG_TIME_CFG"].value).ToString();
                        break;
                    }
                    #endregion AO Page
                    #region COMM Page
                    case 1: {
                        // Without a CFG_DIP_SWITCH value only the user baud rate is shown, and the
                        // serial fields and protocol keep their previous contents.
                        if (registers["CFG_DIP_SWITCH"].value != null) {
                            ushort devAddr = (ushort)registers["CFG_DIP_SWITCH"].value;

                            // The low three bits pick a fixed baud rate. 0 means the user baud
                            // rate, stored divided by ten, so 960 shows as 9600 baud.
                            switch (devAddr & 0x07) {
                                case 1:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                    break;
                                case 2:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                    break;
                                case 3:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                    break;
                                case 4:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                    break;
                                case 5:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                    break;
                                case 6:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                    break;
                                case 7:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                    break;
                                default:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                                    break;
                            }

                            isBacNetSlave = false;
                            string protocol = "";

                            // Bits 3-4 pick the protocol. CFG_DIP_SWITCH 0x1E has baud bits 6
                            // (9600) and protocol bits 0x18 = 3 << 3, which means slave mode and
                            // sets isBacNetSlave.
                            switch (devAddr & (3 << 3)) {
                                case (0 << 3):
                                    protocol = "Modbus RTU";
                                    break;
                                case (1 << 3):
                                    protocol = "BACnet";
                                    break;
                                case (2 << 3):
                                    protocol = "Modbus ASCII";
                                    break;
                                case (3 << 3):
                                    protocol = isIpModule ? "BACnet" : "BACnet SLAVE";
                                    isBacNetSlave = true;
                                    break;
                                default:
                                    protocol = "Unknown";
                                    break;
                            }
                            (ctrls.Find("ProtocolType", true)[0] as TextBox).Text = protocol;

                            // IP modules keep the biasing flag in bit 0x100 of STOP_BITS. The
                            // checkbox is enabled and set from that bit only on firmware 6.0 or
                            // later; otherwise it is cleared and disabled.
                            if (isIpModule) {
                                if (fwVersion >= new Version("6.0"))
                                {
                                    (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                    (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = (((ushort)registers["STOP_BITS"].value & 0x100) == 0x100) ? true : false;
                                }
                                else
                                {
                                    (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                    (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                }
                            }

                            // The serial format fields apply only to the Modbus protocols.
                            // Otherwise they are disabled and show fixed values: 1 stop bit, 8
                            // data bits, no parity and 0 ms.
                            if (protocol.Contains("Modbus")) {
                                (ctrls.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                (ctrls.Find("databits", true)[0] as ComboBox).Enabled = true;
                                (ctrls.Find("parity", true)[0] as ComboBox).Enabled = true;
                                (ctrls.Find("response", true)[0] as TextBox).Enabled = true;


                                // STOP_BITS minus 1 is 0 or 1 without biasing, and 256 or 257 with
                                // bit 0x100 set. So 0x102 selects index 1, two stop bits.
                                switch ((ushort)registers["STOP_BITS"].value - 1) {
                                    case 0:
                                    case 1:
                                        (ctrls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (int)((ushort)registers["STOP_BITS"].value - 1);
                                        break;
                                    case (256):
                                        (ctrls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 0;
                                        break;
                                    case (257):
                                        (ctrls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 1;
                                        break;
                                }

                                (ctrls.Find("databits", true)[0] as ComboBox).SelectedIndex = (int)((ushort)registers["DATA_BITS"].value - 7);
                                (ctrls.Find("parity", true)[0] as ComboBox).SelectedIndex = (int)(ushort)registers["PARITY_BITS"].value;
                                (ctrls.Find("response", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY"].value).ToString();
                            }
                            else {
                                (ctrls.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                                (ctrls.Find("databits", true)[0] as ComboBox).Enabled = false;
                                (ctrls.Find("parity", true)[0] as ComboBox).Enabled = false;
                                (ctrls.Find("response", true)[0] as TextBox).Enabled = false;

                                (ctrls.Find("stopbits", true)[0] as ComboBox).Text = "1";
                                (ctrls.Find("databits", true)[0] as ComboBox).Text = "8";
                                (ctrls.Find("parity", true)[0] as ComboBox).Text = "None";
                                (ctrls.Find("response", true)[0] as TextBox).Text = "0";
                            }

                        }
                        else (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";

                        // The ID is HI << 16 plus LO. Both halves at 0xFFFF mean no explicit ID,
                        // and the box shows the derived one: 826128 plus the serial DIP address
                        // for a serial slave, otherwise 826126 (IP slave) or 826000 plus the IP or
                        // serial DIP address. Serial address 5 without slave mode shows 826005.
                        uint value = ((uint)(ushort)registers["BACNET_DEVICE_ID_HI"].value << 16) + (ushort)registers["BACNET_DEVICE_ID_LO"].value;
                        if (value == 0xFFFFFFFF) {
                            if (isBacNetSlave && !isIpModule)
                                (ctrls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                            else
                                (ctrls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + (ushort)registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value).ToString();
                        }
                        else
                            (ctrls.Find("BacnetId", true)[0] as TextBox).Text = value.ToString();

                        // The DIP address box exists only on serial modules.
                        if (!isIpModule)
                            (ctrls.Find("ModbusAddress", true)[0] as TextBox).Text = ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                        (ctrls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value).ToString();
                        (ctrls.Find("watchdog", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG_TIME_CFG"].value).ToString();

                        // Recomputed from the same high byte as at the top, for the firmware
                        // label.
                        firmwareVer = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                        (ctrls.Find("FirmwareVersion", true)[0] as Label).Text = String.Format("{0}.{1}", firmwareVer / 10, firmwareVer % 10);
                        // The hardware version is shown only from firmware 5.6 on, read as tens
                        // and units: 12 becomes '1.2'.
                        if (fwVersion >= new Version("5.6")) {
                            int hardVer = (UInt16)registers["HARDWARE_VERSION"].value;
                            (ctrls.Find("HARDWARE_VERSION", true)[0] as Label).Text = String.Format("{0}.{1}", hardVer / 10, hardVer % 10);
                        }
                        else {
                            (ctrls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                        }

                        (ctrls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                        (ctrls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["ERROR_FRAMES_COUNTER"].value).ToString();
                        (ctrls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = ((uint)registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();

                        // Uptime seconds = HI << 16 + LO. HI 1 and LO 3600 give 69136 s, shown by
                        // TimeSpan as 19:12:16; a day or more gets a day prefix, as in 1.01:01:01.
                        UInt32 lt = ((uint)(UInt16)registers["LIVE_TIME_HI"].value << 16) + (UInt16)registers["LIVE_TIME_LO"].value;
                        TimeSpan tspan = TimeSpan.FromSeconds(lt);

                        (ctrls.Find("LIVE_TIME", true)[0] as TextBox).Text = tspan.ToString();
                        break;
                    }
                    #endregion Pages
                    default: break;
                }
                #endregion Update only controls corresponding to page
            }
            else {
                // BACnet reports the firmware as a version string such as '5.6', parsed with
                // Version. The Version constructor throws on text it cannot parse.
                string tmpVer = registers["FIRMWARE-VERSION"].value.ToString();
                Version fwVersion = new Version(tmpVer);

                #region Update only controls corresponding to page
                switch(page) {
                    #region AO Page
                    case 0: {
                        // BACnet list of mode names without 'Not Supported'. Multi-state value m
                        // maps to entry m - 1, so 1 is 'Digital Output' and 5 is 'PWM 0.01Hz'.
                        string[] aoType = { "Digital Output", "PWM 1Hz", "PWM 10Hz", "PWM 0.1Hz", "PWM 0.01Hz" };

                        for(byte i = 0; i < noOfAO; i++) {
                            (ctrls.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked = registers[string.Format("TO{0}_STATE", i + 1)].value.ToString().Equals("1") ? true : false;
                            (ctrls.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = registers[string.Format("TO{0}_STATE_ONPOWERUP", i + 1)].value.ToString().Equals("1") ? true : false;
                            (ctrls.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text = registers[string.Format("TO{0}_VALUE", i + 1)].value.ToString();
                            (ctrls.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)].value.ToString();
                            // Multi-state values start at 1, so subtracting one gives the
                            // zero-based state passed to setState.
                            ushort hand = Convert.ToUInt16(registers[string.Format("TO{0}_HAND_STATUS", i + 1)].value.ToString());
                            hand--;
                            (ctrls.Find(string.Format("AO{0}HandState", i), true)[0] as HandLabel).setState(hand, true);

                            // The firmware string is parsed again for each output. From 5.0 on,
                            // the COV increment is shown with one decimal.
                            string tmpVer1 = registers["FIRMWARE-VERSION"].value.ToString();
                            Version fwVer1 = new Version(tmpVer1);
                            (ctrls.Find(string.Format("ACI{0}", i + 1), true)[0] as TextBox).ReadOnly = fwVer1 < new Version("5.0") ? true : false;

                            if (fwVer1 >= new Version("5.0")) {
                                float value = Convert.ToSingle(registers[string.Format("ACI{0}", i + 1)].value);
                                (ctrls.Find(string.Format("ACI{0}", i + 1), true)[0] as TextBox).Text = value.ToString("0.0");
                            }

                            UInt32 index = Convert.ToUInt32(registers[String.Format("TO{0}_CFG", i + 1)].value.ToString());
                            (ctrls.Find(string.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = aoType[index - 1];
                        }

                        (ctrls.Find("watchdog", true)[0] as TextBox).Text = registers["WATCHDOG_TIME_CFG"].value.ToString();
                        break;
                    }
                    #endregion AO Page
                    #region COMM Page
                    case 1: {
                        // From firmware 5.6 on, the device fields are filled and made editable;
                        // below it they are read-only and show 'Not supported by this firmware'.
                        // The hardware version is formatted with one decimal and any comma is
                        // replaced by a dot, so 1.2 reads '1.2' even in a culture with a decimal
                        // comma.
                        if (fwVersion >= new Version("5.6")) {
                            (ctrls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;

                            (ctrls.Find("baudrateBacnet", true)[0] as TextBox).Text = registers["BAUDRATE"].value.ToString();
                            (ctrls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();
                            (ctrls.Find("HARDWARE_VERSION", true)[0] as Label).Text = Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',', '.');
                            // Serial BACnet devices fill the statistics boxes, which carry
                            // Modbus-style counter names, from the BACnet frame counters. IP
                            // devices fill the network fields and the biasing checkbox instead.
                            if (!isIpModule)
                            {
                                (ctrls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["VALID_FRAMES"].value.ToString();
                                (ctrls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = registers["VALID_FRAMES_NOT_FOR_US"].value.ToString();
                                (ctrls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["ERROR_FRAMES"].value.ToString();
                                (ctrls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                            }
                            else
                            {
                                (ctrls.Find("IP", true)[0] as TextBox).ReadOnly = false;
                                (ctrls.Find("MASK", true)[0] as TextBox).ReadOnly = false;
                                (ctrls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = false;
                                (ctrls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (ctrls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                (ctrls.Find("IP", true)[0] as TextBox).Text = registers["IP"].value.ToString();
                                (ctrls.Find("MASK", true)[0] as TextBox).Text = registers["MASK"].value.ToString();
                                (ctrls.Find("GATEWAY", true)[0] as TextBox).Text = registers["GATEWAY"].value.ToString();
                                (ctrls.Find("HTTP_PORT", true)[0] as TextBox).Text = registers["HTTP_PORT"].value.ToString();
                                (ctrls.Find("UDP_PORT", true)[0] as TextBox).Text = registers["UDP_PORT"].value.ToString();
                                (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = registers["RS485_BIASING"].value.ToString().ToLower().Equals("true") ? true : false;

                                // The displayed network text is mirrored into
                                // bacnetSpecialRegisters under the short keys SN, GW, HP and BP
                                // for mask, gateway, HTTP port and UDP port. File loading reads it
                                // back from there.
                                Reg r = bacnetSpecialRegisters["IP"];
                                r.value = (ctrls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = r;
                                r = bacnetSpecialRegisters["SN"];
                                r.value = (ctrls.Find("MASK", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["SN"] = r;
                                r = bacnetSpecialRegisters["GW"];
                                r.value = (ctrls.Find("GATEWAY", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["GW"] = r;
                                r = bacnetSpecialRegisters["HP"];
                                r.value = (ctrls.Find("HTTP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["HP"] = r;
                                r = bacnetSpecialRegisters["BP"];
                                r.value = (ctrls.Find("UDP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["BP"] = r;
                                r = bacnetSpecialRegisters["IP"];
                                r.value = (ctrls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = r;
                            }
                        }
                        else {
                            (ctrls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = true;
                            (ctrls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                            (ctrls.Find("baudrateBacnet", true)[0] as TextBox).Text = "Not supported by this firmware";
                            (ctrls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = "Not supported by this firmware";
                            if (!isIpModule)
                            {
                                (ctrls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                            }
                            else
                            {
                                (ctrls.Find("IP", true)[0] as TextBox).ReadOnly = true;
                                (ctrls.Find("MASK", true)[0] as TextBox).ReadOnly = true;
                                (ctrls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = true;
                                (ctrls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (ctrls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                (ctrls.Find("IP", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("MASK", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("GATEWAY", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("HTTP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("UDP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                            }
                        }
                        // BACnet uptime is a single count of seconds, converted to a TimeSpan.
                        TimeSpan tspan = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));

                        (ctrls.Find("LIVE_TIME", true)[0] as TextBox).Text = tspan.ToString();
                        (ctrls.Find("FirmwareVersion", true)[0] as Label).Text = tmpVer;

                        break;
                    }
                    #endregion COMM Page
                    default: break;
                }
                #endregion Update only controls corresponding to page
            }

            silentUpdate = false;
        }

        /// <summary>
        /// Refresh counterpart of updateControlsPageByPage for the page in pageId. Editable
        /// controls are rewritten only while their register is Unblocked, so a box the user has
        /// entered (Blocked) or left with a new value (Changed) keeps its text. Read-only displays
        /// such as mode names, hand states and counters are always rewritten.
        /// </summary>
        protected override void updateControls(int pageId) {
            silentUpdate = true;

            Control.ControlCollection ctrls = getControls().Controls;

            if(!isBacnetModule) {
                int firmwareVer = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                Version fwVersion = new Version(String.Format("{0}.{1}", firmwareVer / 10, firmwareVer % 10));

                #region Update all controls independend on page
                switch(pageId) {
                    case 0:
                    {
                        string[] aoType = { "Digital Output", "PWM 1Hz", "PWM 10Hz", "Not Supported", "PWM 0.1Hz", "PWM 0.01Hz" };

                        // ReadOnly on the COV boxes is reapplied from the firmware version on
                        // every refresh.
                        for(byte i = 0; i < noOfAO; i++) {
                            (ctrls.Find(string.Format("ACI{0}", i + 1), true)[0] as TextBox).ReadOnly = fwVersion < new Version("5.0") ? true : false;
                            // The COV increment box follows the status of its special register,
                            // not of an entry in registers.
                            if(specialRegisters[string.Format("ACI{0}", i + 1)].status == RegisterStatus.Unblocked && fwVersion >= new Version("5.0")) (ctrls.Find(string.Format("ACI{0}", i + 1), true)[0] as TextBox).Text = (specialRegisters[string.Format("ACI{0}", i + 1)].value).ToString();
                            // The shared masks are checked once per output. While DIGITAL_OUTPUT
                            // is not Unblocked, none of the four state buttons is refreshed.
                            if(registers["DIGITAL_OUTPUT"].status == RegisterStatus.Unblocked) (ctrls.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["DIGITAL_OUTPUT"].value & (1 << i));
                            if(registers[string.Format("TO{0}_VALUE", i + 1)].status == RegisterStatus.Unblocked) (ctrls.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("TO{0}_VALUE", i + 1)].value).ToString();
                            if(registers["DIGITAL_OUTPUT_STATEONPOWERUP"].status == RegisterStatus.Unblocked) (ctrls.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value & (1 << i));
                            if(registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)].status == RegisterStatus.Unblocked) (ctrls.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)].value).ToString();

                            int index = (ushort)registers[string.Format("TO{0}_CFG", i + 1)].value & 0x07;
                            (ctrls.Find(string.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = aoType[index];
                            (ctrls.Find(string.Format("AO{0}HandState", i), true)[0] as HandLabel).setState((ushort)(((ushort)registers["OUTPUT_HAND_STATUS"].value >> (i * 2)) & 3));
                        }

                        if(registers["WATCHDOG_TIME_CFG"].status == RegisterStatus.Unblocked) (ctrls.Find("watchdog", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG_TIME_CFG"].value).ToString();
                        break;
                    }
                    case 1:
                    {
                        // As in the page-by-page update, a null CFG_DIP_SWITCH leaves the serial
                        // fields untouched and only the user baud rate is shown.
                        if(registers["CFG_DIP_SWITCH"].value != null) {
                            ushort devAddr = (ushort)registers["CFG_DIP_SWITCH"].value;

                            switch (devAddr & 0x07) {
                                case 1:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                    break;
                                case 2:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                    break;
                                case 3:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                    break;
                                case 4:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                    break;
                                case 5:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                    break;
                                case 6:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                    break;
                                case 7:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                    break;
                                default:
                                    (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                                    break;
                            }

                            isBacNetSlave = false;
                            string protocol = "";

                            // Same protocol decoding as in updateControlsPageByPage, except that
                            // slave mode is labelled 'BACnet SLAVE' on IP modules too.
                            switch (devAddr & (3 << 3)) {
                                case (0 << 3):
                                    protocol = "Modbus RTU";
                                    break;
                                case (1 << 3):
                                    protocol = "BACnet";
                                    break;
                                case (2 << 3):
                                    protocol = "Modbus ASCII";
                                    break;
                                case (3 << 3):
                                    protocol = "BACnet SLAVE";
                                    isBacNetSlave = true;
                                    break;
                                default:
                                    protocol = "Unknown";
                                    break;
                            }
                            (ctrls.Find("ProtocolType", true)[0] as TextBox).Text = protocol;


                            if (isIpModule)
                            {
                                // On IP modules the biasing checkbox follows bit 0x100 of
                                // STOP_BITS only while STOP_BITS is Unblocked, so a biasing change
                                // the user has made is not overwritten.
                                if (registers["STOP_BITS"].status == RegisterStatus.Unblocked)
                                {
                                    if (fwVersion >= new Version("6.0"))
                                    {
                                        (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                        (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = (((ushort)registers["STOP_BITS"].value & 0x100) == 0x100) ? true : false;
                                    }
                                    else
                                    {
                                        (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                        (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                    }
                                }
                            }

                            if (protocol.Contains("Modbus")) {
                                (ctrls.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                (ctrls.Find("databits", true)[0] as ComboBox).Enabled = true;
                                (ctrls.Find("parity", true)[0] as ComboBox).Enabled = true;
                                (ctrls.Find("response", true)[0] as TextBox).Enabled = true;

                                // A STOP_BITS register that is not Unblocked keeps the current
                                // selection. The switch uses the same 0-1 / 256-257 decoding as
                                // above.
                                if (registers["STOP_BITS"].status == RegisterStatus.Unblocked)
                                {
                                    switch ((ushort)registers["STOP_BITS"].value - 1) {
                                        case 0:
                                        case 1:
                                            (ctrls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (int)((ushort)registers["STOP_BITS"].value - 1);
                                            break;
                                        case (256):
                                            (ctrls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 0;
                                            break;
                                        case (257):
                                            (ctrls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 1;
                                            break;
                                    }
                                }

                                // Each serial field follows only its own register's status.
                                if (registers["DATA_BITS"].status == RegisterStatus.Unblocked) (ctrls.Find("databits", true)[0] as ComboBox).SelectedIndex = (int)((ushort)registers["DATA_BITS"].value - 7);
                                if (registers["PARITY_BITS"].status == RegisterStatus.Unblocked) (ctrls.Find("parity", true)[0] as ComboBox).SelectedIndex = (int)(ushort)registers["PARITY_BITS"].value;
                                if (registers["RESPONSE_DELAY"].status == RegisterStatus.Unblocked) (ctrls.Find("response", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY"].value).ToString();
                            }
                            else {
                                (ctrls.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                                (ctrls.Find("databits", true)[0] as ComboBox).Enabled = false;
                                (ctrls.Find("parity", true)[0] as ComboBox).Enabled = false;
                                (ctrls.Find("response", true)[0] as TextBox).Enabled = false;

                                (ctrls.Find("stopbits", true)[0] as ComboBox).Text = "1";
                                (ctrls.Find("databits", true)[0] as ComboBox).Text = "8";
                                (ctrls.Find("parity", true)[0] as ComboBox).Text = "None";
                                (ctrls.Find("response", true)[0] as TextBox).Text = "0";
                            }

                        }
                        else (ctrls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";

                        // The BACnet Id and DIP address boxes exist only on serial modules, so
                        // both are refreshed only here.
                        if(!isIpModule) {
                            // update bacnet only if he is not changing this register write on the other side - in that
                            // case it is impossible to perform correct write operation so don't update this value
                            if(registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked && registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked) {
                                uint value = ((uint)(ushort)registers["BACNET_DEVICE_ID_HI"].value << 16) + (ushort)registers["BACNET_DEVICE_ID_LO"].value;
                                if (value == 0xFFFFFFFF) {
                                    // In the else branch isIpModule is false, so the expression
                                    // reduces to 826000 plus ADDR_DIP_SWITCH.
                                    if (isBacNetSlave)
                                        (ctrls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                                    else
                                        (ctrls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + (ushort)registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value).ToString();
                                }
                                else
                                    (ctrls.Find("BacnetId", true)[0] as TextBox).Text = value.ToString();
                            }

                            (ctrls.Find("ModbusAddress", true)[0] as TextBox).Text = ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                        }

                        // The user baud rate and watchdog boxes are refreshed independently, each
                        // only while its own register is Unblocked.
                        if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked) (ctrls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value).ToString();
                        if (registers["WATCHDOG_TIME_CFG"].status == RegisterStatus.Unblocked) (ctrls.Find("watchdog", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG_TIME_CFG"].value).ToString();

                        firmwareVer = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                        (ctrls.Find("FirmwareVersion", true)[0] as Label).Text = String.Format("{0}.{1}", firmwareVer / 10, firmwareVer % 10);
                        if (fwVersion >= new Version("5.6")) {
                            int hardVer = (UInt16)registers["HARDWARE_VERSION"].value;
                            (ctrls.Find("HARDWARE_VERSION", true)[0] as Label).Text = String.Format("{0}.{1}", hardVer / 10, hardVer % 10);
                        }
                        else {
                            (ctrls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                        }

                        (ctrls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                        (ctrls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["ERROR_FRAMES_COUNTER"].value).ToString();
                        (ctrls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = ((uint)registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();

                        UInt32 lt = ((uint)(UInt16)registers["LIVE_TIME_HI"].value << 16) + (UInt16)registers["LIVE_TIME_LO"].value;
                        TimeSpan tspan = TimeSpan.FromSeconds(lt);

                        (ctrls.Find("LIVE_TIME", true)[0] as TextBox).Text = tspan.ToString();
                        break;
                    }
                    default: break;
                }
                #endregion Update all controls independend on page
            }
            else {
                // BACnet branch: the firmware string is parsed once. That version gates the COV
                // increment boxes on page 0 and the device fields on page 1.
                string tmpVer = registers["FIRMWARE-VERSION"].value.ToString();
                Version fwVersion = new Version(tmpVer);

                #region Update all controls independend on page
                switch(pageId) {
                    case 0:
                    {
                        string[] aoType = { "Digital Output", "PWM 1Hz", "PWM 10Hz", "PWM 0.1Hz", "PWM 0.01Hz" };

                        for(byte i = 0; i < noOfAO; i++) {
                            (ctrls.Find(string.Format("ACI{0}", i + 1), true)[0] as TextBox).ReadOnly = fwVersion < new Version("5.0") ? true : false;
                            // The COV increment is refreshed from firmware 5.0 on, and only while
                            // its ACI register is Unblocked.
                            if(fwVersion >= new Version("5.0") && registers[string.Format("ACI{0}", i + 1)].status == RegisterStatus.Unblocked) {
                                float value = Convert.ToSingle(registers[string.Format("ACI{0}", i + 1)].value);
                                (ctrls.Find(string.Format("ACI{0}", i + 1), true)[0] as TextBox).Text = value.ToString("0.0");
                            }

                            // A binary output present value of text '1' means on. Any other text,
                            // including '0', leaves the button unchecked.
                            if(registers[string.Format("TO{0}_STATE", i + 1)].status == RegisterStatus.Unblocked) (ctrls.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked = registers[string.Format("TO{0}_STATE", i + 1)].value.ToString().Equals("1") ? true : false;
                            if(registers[string.Format("TO{0}_STATE_ONPOWERUP", i + 1)].status == RegisterStatus.Unblocked) (ctrls.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = registers[string.Format("TO{0}_STATE_ONPOWERUP", i + 1)].value.ToString().Equals("1") ? true : false;
                            if(registers[string.Format("TO{0}_VALUE", i + 1)].status == RegisterStatus.Unblocked) (ctrls.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text = registers[string.Format("TO{0}_VALUE", i + 1)].value.ToString();
                            if(registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)].status == RegisterStatus.Unblocked) (ctrls.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)].value.ToString();
                            // The mode label is refreshed only while TO{n}_CFG is Unblocked, so a
                            // caption chosen in the dialog stays while the register is Changed.
                            // Hand status is always refreshed.
                            if(registers[string.Format("TO{0}_CFG", i + 1)].status == RegisterStatus.Unblocked) (ctrls.Find(string.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = aoType[Convert.ToUInt16(registers[string.Format("TO{0}_CFG", i + 1)].value.ToString()) - 1];
                            ushort hand = Convert.ToUInt16(registers[string.Format("TO{0}_HAND_STATUS", i + 1)].value.ToString());
                            hand--;
                            (ctrls.Find(string.Format("AO{0}HandState", i), true)[0] as HandLabel).setState(hand, true);
                        }

                        if(registers["WATCHDOG_TIME_CFG"].status == RegisterStatus.Unblocked) (ctrls.Find("watchdog", true)[0] as TextBox).Text = registers["WATCHDOG_TIME_CFG"].value.ToString();
                        break;
                    }
                    case 1:
                    {
                        // Device page with the same 5.6 firmware gate as updateControlsPageByPage.
                        // The editable user baud rate and network fields are rewritten only while
                        // their registers are Unblocked.
                        if (fwVersion >= new Version("5.6"))
                        {
                            (ctrls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;

                            (ctrls.Find("baudrateBacnet", true)[0] as TextBox).Text = registers["BAUDRATE"].value.ToString();
                            if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked) (ctrls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();
                            (ctrls.Find("HARDWARE_VERSION", true)[0] as Label).Text = Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',', '.');
                            if (!isIpModule)
                            {
                                (ctrls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["VALID_FRAMES"].value.ToString();
                                (ctrls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = registers["VALID_FRAMES_NOT_FOR_US"].value.ToString();
                                (ctrls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["ERROR_FRAMES"].value.ToString();
                                (ctrls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                            }
                            else
                            {
                                (ctrls.Find("IP", true)[0] as TextBox).ReadOnly = false;
                                (ctrls.Find("MASK", true)[0] as TextBox).ReadOnly = false;
                                (ctrls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = false;
                                (ctrls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (ctrls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                // Each network box is refreshed only while its own register is
                                // Unblocked. The ReadOnly and Enabled settings above are always
                                // applied.
                                if (registers["IP"].status == RegisterStatus.Unblocked) (ctrls.Find("IP", true)[0] as TextBox).Text = registers["IP"].value.ToString();
                                if (registers["MASK"].status == RegisterStatus.Unblocked) (ctrls.Find("MASK", true)[0] as TextBox).Text = registers["MASK"].value.ToString();
                                if (registers["GATEWAY"].status == RegisterStatus.Unblocked) (ctrls.Find("GATEWAY", true)[0] as TextBox).Text = registers["GATEWAY"].value.ToString();
                                if (registers["HTTP_PORT"].status == RegisterStatus.Unblocked) (ctrls.Find("HTTP_PORT", true)[0] as TextBox).Text = registers["HTTP_PORT"].value.ToString();
                                if (registers["UDP_PORT"].status == RegisterStatus.Unblocked) (ctrls.Find("UDP_PORT", true)[0] as TextBox).Text = registers["UDP_PORT"].value.ToString();
                                if (registers["RS485_BIASING"].status == RegisterStatus.Unblocked) (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = registers["RS485_BIASING"].value.ToString().ToLower().Equals("true") ? true : false;

                                // The mirror into bacnetSpecialRegisters runs on every refresh and
                                // copies what the boxes show, including text the user has typed
                                // but not yet left.
                                Reg r = bacnetSpecialRegisters["IP"];
                                r.value = (ctrls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = r;
                                r = bacnetSpecialRegisters["SN"];
                                r.value = (ctrls.Find("MASK", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["SN"] = r;
                                r = bacnetSpecialRegisters["GW"];
                                r.value = (ctrls.Find("GATEWAY", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["GW"] = r;
                                r = bacnetSpecialRegisters["HP"];
                                r.value = (ctrls.Find("HTTP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["HP"] = r;
                                r = bacnetSpecialRegisters["BP"];
                                r.value = (ctrls.Find("UDP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["BP"] = r;
                                r = bacnetSpecialRegisters["IP"];
                                r.value = (ctrls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = r;
                            }
                        }
                        else {
                            (ctrls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = true;
                            (ctrls.Find("baudrateBacnet", true)[0] as TextBox).Text = "Not supported by this firmware";
                            (ctrls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = "Not supported by this firmware";
                            (ctrls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                            if (!isIpModule)
                            {
                                (ctrls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                            }
                            else
                            {
                                (ctrls.Find("IP", true)[0] as TextBox).ReadOnly = true;
                                (ctrls.Find("MASK", true)[0] as TextBox).ReadOnly = true;
                                (ctrls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = true;
                                (ctrls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (ctrls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                (ctrls.Find("IP", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("MASK", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("GATEWAY", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("HTTP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("UDP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (ctrls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                            }
                        }

                        TimeSpan tspan = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));

                        (ctrls.Find("LIVE_TIME", true)[0] as TextBox).Text = tspan.ToString();
                        (ctrls.Find("FirmwareVersion", true)[0] as Label).Text = registers["FIRMWARE-VERSION"].value.ToString();

                        break;
                    }
                    default: break;
                }
                #endregion Update all controls independend on page
            }

            silentUpdate = false;
        }

        /// <summary>
        /// Copies the current control contents into the Modbus-style registers without changing any
        /// status. On BACnet it does nothing. Parse failures store 0, and the output masks are
        /// rebuilt from all four state and power-up buttons.
        /// </summary>
        protected override void readControls() {
            if(!isBacnetModule) {
                Control.ControlCollection ctrls = getControls().Controls;
                Reg r;
                ushort value = 0;
                ushort DefValue = 0;
                ushort sTmp;

                // Both masks are built bit by bit in the same pass that stores each output's value
                // and power-up value.
                for(byte i = 0; i < noOfAO; i++) {
                    if((ctrls.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked) {
                        value |= (ushort)(1 << i);
                    }
                    // Values parse as ushort, so text such as 70000 or 'abc' stores 0.
                    r = registers[string.Format("TO{0}_VALUE", i + 1)];
                    sTmp = 0;
                    ushort.TryParse((ctrls.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text, out sTmp);
                    r.value = sTmp;
                    registers[string.Format("TO{0}_VALUE", i + 1)] = r;

                    if((ctrls.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked) {
                        DefValue |= (ushort)(1 << i);
                    }
                    r = registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)];
                    sTmp = 0;
                    ushort.TryParse((ctrls.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text, out sTmp);
                    r.value = sTmp;
                    registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)] = r;
                }

                // The masks are stored after the loop, covering all outputs at once.
                r = registers["DIGITAL_OUTPUT"];
                r.value = value;
                registers["DIGITAL_OUTPUT"] = r;
                r = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                r.value = DefValue;
                registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = r;

                // USER_BAUDRATE keeps the typed number as it is, the rate divided by ten, such as
                // 960.
                r = registers["USER_BAUDRATE"];
                sTmp = 0;
                ushort.TryParse((ctrls.Find("baudrate", true)[0] as TextBox).Text, out sTmp);
                r.value = sTmp;
                registers["USER_BAUDRATE"] = r;

                r = registers["STOP_BITS"];
                // The stored value is index + 1, keeping the biasing bit 0x100 already in the register.
                r.value = (ushort)(((ctrls.Find("stopbits", true)[0] as ComboBox).SelectedIndex + 1) | (Convert.ToUInt16(r.value) & 0x100));
                registers["STOP_BITS"] = r;
                // Data bits store index + 7 and parity stores the index, matching the edit
                // handlers.
                r = registers["DATA_BITS"];
                r.value = (ushort)((ctrls.Find("databits", true)[0] as ComboBox).SelectedIndex + 7);
                registers["DATA_BITS"] = r;
                r = registers["PARITY_BITS"];
                r.value = (ushort)(ctrls.Find("parity", true)[0] as ComboBox).SelectedIndex;
                registers["PARITY_BITS"] = r;
                r = registers["RESPONSE_DELAY"];
                sTmp = 0;
                ushort.TryParse((ctrls.Find("response", true)[0] as TextBox).Text, out sTmp);
                r.value = sTmp;
                registers["RESPONSE_DELAY"] = r;

                r = registers["WATCHDOG_TIME_CFG"];
                sTmp = 0;
                ushort.TryParse((ctrls.Find("watchdog", true)[0] as TextBox).Text, out sTmp);
                r.value = sTmp;
                registers["WATCHDOG_TIME_CFG"] = r;
            }
        }

        /// <summary>
        /// Shows the registers loaded from a file for one page. When the flag says the file's
        /// origin differs from this module's kind, values are converted between the two encodings
        /// and marked Changed. Runs under silentUpdate so the handlers ignore the control changes
        /// it makes.
        /// </summary>
        protected override void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page) {
            silentUpdate = true;

            Control.ControlCollection ctrls = getControls().Controls;

            #region Update only controls corresponding to page
            // The Modbus-style branch handles pages 0, 1 and 2; any other page number changes
            // nothing.
            if (!isBacnetModule) {
                switch (page) {
                    case 0:
                        string[] conf = { "Digital Output", "PWM 1Hz", "PWM 10Hz", "Not Supported", "PWM 0.1Hz", "PWM 0.01Hz" };

                        #region Update DigitalOutput and DigitalOutputStateOnPowerUp if loaded from file
                        // When a Modbus-style module loads a file not from a Modbus device,
                        // DIGITAL_OUTPUT and its power-up twin are derived from the output values.
                        // Each output above 0 gets its bit, so values 0, 40, 0, 100 give 0b1010 =
                        // 10.
                        if (!fileLoadedFromModbusDevice) {
                            ushort value = 0;
                            ushort DefValue = 0;

                            for (byte i = 1; i <= noOfAO; i++) {
                                if (Convert.ToUInt16(registers[string.Format("TO{0}_VALUE", i)].value) > 0) {
                                    value |= (ushort)(1 << (i - 1));
                                }
                                if (Convert.ToUInt16(registers[string.Format("TO{0}_VALUE_ONPOWERUP", i)].value) > 0) {
                                    DefValue |= (ushort)(1 << (i - 1));
                                }
                            }

                            Reg r = registers["DIGITAL_OUTPUT"];
                            r.value = value;
                            r.status = RegisterStatus.Changed;
                            registers["DIGITAL_OUTPUT"] = r;
                            r = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                            r.value = DefValue;
                            r.status = RegisterStatus.Changed;
                            registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = r;
                        }
                        #endregion Update DigitalOutput and DigitalOutputStateOnPowerUp if loaded from file

                        // The controls are then filled from the registers, with the masks now in
                        // Modbus-style form.
                        for (byte i = 0; i < noOfAO; i++) {
                            (ctrls.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["DIGITAL_OUTPUT"].value.ToString()) & (1 << i));
                            (ctrls.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text = registers[string.Format("TO{0}_VALUE", i + 1)].value.ToString();
                            (ctrls.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value.ToString()) & (1 << i));
                            (ctrls.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)].value.ToString();

                            // For a file not from a Modbus device, the mode is decremented to the
                            // zero-based Modbus-style encoding: 2 becomes 1, shown as 'PWM 1Hz'.
                            if (!fileLoadedFromModbusDevice) {
                                Reg r = registers[String.Format("TO{0}_CFG", i + 1)];
                                ushort index = Convert.ToUInt16(r.value.ToString());
                                --index;
                                r.value = index;
                                r.status = RegisterStatus.Changed;
                                registers[String.Format("TO{0}_CFG", i + 1)] = r;
                            }

                            (ctrls.Find(string.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = conf[Convert.ToUInt16(registers[String.Format("TO{0}_CFG", i + 1)].value.ToString()) & 0x07];
                        }

                        (ctrls.Find("watchdog", true)[0] as TextBox).Text = registers["WATCHDOG_TIME_CFG"].value.ToString();

                        // Update special registers
                        foreach (string s in new List<string>(specialRegisters.Keys)) {
                            if (specialRegisters[s].value == null) {
                                continue;
                            }
                            // Special registers that have a value are shown in the text box of the
                            // same name; for ACI1-ACI4 these are the COV increment boxes.
                            if ((ctrls.Find(s, true)[0] as TextBox) != null) {
                                (ctrls.Find(s, true)[0] as TextBox).Text = specialRegisters[s].value.ToString();
                            }
                        }
                        break;
                    case 1:
                        // Serial fields are enabled and filled only when the file came from a
                        // Modbus device. STOP_BITS is masked with 0xFF so the biasing bit does not
                        // affect the selection, and 0x102 selects index 1. Otherwise the fields
                        // show fixed defaults and the BacnetId box shows 826000.
                        if (fileLoadedFromModbusDevice) {
                            (ctrls.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                            (ctrls.Find("databits", true)[0] as ComboBox).Enabled = true;
                            (ctrls.Find("parity", true)[0] as ComboBox).Enabled = true;
                            (ctrls.Find("response", true)[0] as TextBox).Enabled = true;
                            (ctrls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (Convert.ToUInt16(registers["STOP_BITS"].value.ToString()) & 0xFF) - 1;
                            (ctrls.Find("databits", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["DATA_BITS"].value.ToString()) - 7;
                            (ctrls.Find("parity", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["PARITY_BITS"].value.ToString());
                            (ctrls.Find("response", true)[0] as TextBox).Text = registers["RESPONSE_DELAY"].value.ToString();
                            // Convert.ToUInt16 is used in place of casts, so values loaded as any
                            // convertible type are accepted. The all-ones marker shows the derived
                            // ID, as on the live page.
                            UInt32 value = ((uint)Convert.ToUInt16(registers["BACNET_DEVICE_ID_HI"].value) << 16) 
                                + Convert.ToUInt16(registers["BACNET_DEVICE_ID_LO"].value);
                            if (value == 0xFFFFFFFF) {
                                if (isBacNetSlave && !isIpModule)
                                    (ctrls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + Convert.ToUInt16(registers["ADDR_DIP_SWITCH"].value.ToString())).ToString();
                                else
                                    (ctrls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + Convert.ToUInt16(registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value.ToString())).ToString();
                            }
                            else
                                (ctrls.Find("BacnetId", true)[0] as TextBox).Text = value.ToString();
                        }
                        else {
                            (ctrls.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                            (ctrls.Find("databits", true)[0] as ComboBox).Enabled = false;
                            (ctrls.Find("parity", true)[0] as ComboBox).Enabled = false;
                            (ctrls.Find("response", true)[0] as TextBox).Enabled = false;

                            (ctrls.Find("stopbits", true)[0] as ComboBox).Text = "1";
                            (ctrls.Find("databits", true)[0] as ComboBox).Text = "8";
                            (ctrls.Find("parity", true)[0] as ComboBox).Text = "None";
                            (ctrls.Find("response", true)[0] as TextBox).Text = "0";
                            (ctrls.Find("BacnetId", true)[0] as TextBox).Text = "826000";
                        }

                        // A baud rate from a file not from a Modbus device is divided by ten into
                        // this module's encoding and marked Changed. 9600 becomes 960, and integer
                        // division drops any remainder.
                        int iTmp = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());
                        if (!fileLoadedFromModbusDevice) {
                            iTmp /= 10;
                            Reg r = registers["USER_BAUDRATE"];
                            r.value = iTmp;
                            r.status = RegisterStatus.Changed;
                            registers["USER_BAUDRATE"] = r;
                        }
                        (ctrls.Find("baudrate", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();
                        break;
                    // Page 2 applies only to IP modules. Special registers other than the UCI and
                    // ACI ones are shown in the text box or checkbox of the same name; a checkbox
                    // counts as checked only for the text '1'.
                    case 2:
                        if (isIpModule)
                        {
                            foreach (string s in new List<string>(specialRegisters.Keys))
                            {
                                if (specialRegisters[s].value == null)
                                {
                                    continue;
                                }
                                if (s.StartsWith("UCI") || s.StartsWith("ACI"))
                                {
                                    continue;
                                }
                                if ((ctrls.Find(s, true)[0] as TextBox) != null)
                                {
                                    (ctrls.Find(s, true)[0] as TextBox).Text = specialRegisters[s].value.ToString();
                                }
                                else if ((ctrls.Find(s, true)[0] as CheckBox) != null)
                                {
                                    (ctrls.Find(s, true)[0] as CheckBox).Checked = specialRegisters[s].value.ToString().Equals("1") ? true : false;
                                }
                            }
                            // For a file not from a Modbus device, the MP, CT and RT boxes get
                            // fixed defaults where such text boxes are found.
                            if (!fileLoadedFromModbusDevice)
                            {
                                if ((ctrls.Find("MP", true)[0] as TextBox) != null)
                                    (ctrls.Find("MP", true)[0] as TextBox).Text = "502";
                                if ((ctrls.Find("CT", true)[0] as TextBox) != null)
                                    (ctrls.Find("CT", true)[0] as TextBox).Text = "1000";
                                if ((ctrls.Find("RT", true)[0] as TextBox) != null)
                                    (ctrls.Find("RT", true)[0] as TextBox).Text = "1000";
                            }
                        }
                        break;
                }

            }
            else {
                // BACnet branch: each output state button is derived from the output value and is
                // on when the value is above 0.
                switch(page) {
                    case 0:
                        string[] conf = { "Digital Output", "PWM 1Hz", "PWM 10Hz", "Not Supported", "PWM 0.1Hz", "PWM 0.01Hz" };

                        for(byte i = 0; i < noOfAO; i++) {
                            (ctrls.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked = (Convert.ToUInt16(registers[string.Format("TO{0}_VALUE", i + 1)].value) > 0) ? true : false;
                            (ctrls.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = (Convert.ToUInt16(registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)].value) > 0) ? true : false;
                            (ctrls.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text = registers[string.Format("TO{0}_VALUE", i + 1)].value.ToString();
                            (ctrls.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = registers[string.Format("TO{0}_VALUE_ONPOWERUP", i + 1)].value.ToString();

                            // For a file from a Modbus device, the zero-based mode is incremented
                            // to the one-based multi-state value: 1 becomes 2, shown as conf[1],
                            // 'PWM 1Hz'.
                            if(fileLoadedFromModbusDevice) {
                                Reg r = registers[String.Format("TO{0}_CFG", i + 1)];
                                ushort index = Convert.ToUInt16(r.value.ToString());
                                index++;
                                r.value = index;
                                r.status = RegisterStatus.Changed;
                                registers[String.Format("TO{0}_CFG", i + 1)] = r;
                            }

                            (ctrls.Find(string.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = conf[Convert.ToUInt16(registers[String.Format("TO{0}_CFG", i + 1)].value.ToString()) - 1];

                            // COV increments are taken from the file only when it did not come
                            // from a Modbus device.
                            if(!fileLoadedFromModbusDevice) {
                                float value = Convert.ToSingle(registers[string.Format("ACI{0}", i + 1)].value);
                                (ctrls.Find(string.Format("ACI{0}", i + 1), true)[0] as TextBox).Text = value.ToString("0.0");
                            }
                        }

                        (ctrls.Find("watchdog", true)[0] as TextBox).Text = registers["WATCHDOG_TIME_CFG"].value.ToString();
                        break;
                    case 1:
                        int intTmp = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());
                        // A file from a Modbus device stores the rate divided by ten, so it is
                        // multiplied back: 960 becomes 9600.
                        if(fileLoadedFromModbusDevice) {
                            intTmp *= 10;
                            Reg r = registers["USER_BAUDRATE"];
                            r.value = intTmp;
                            r.status = RegisterStatus.Changed;
                            registers["USER_BAUDRATE"] = r;
                        }
                        (ctrls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = intTmp.ToString();

                        // On an IP device, the network settings in bacnetSpecialRegisters are
                        // copied into the IP, MASK, GATEWAY, HTTP_PORT and UDP_PORT registers,
                        // marked Changed, and shown in their boxes.
                        if (isIpModule) {
                            Reg r = registers["IP"];
                            r.value = bacnetSpecialRegisters["IP"].value.ToString();
                            r.status = RegisterStatus.Changed;
                            registers["IP"] = r;
                            r = registers["MASK"];
                            r.value = bacnetSpecialRegisters["SN"].value.ToString();
                            r.status = RegisterStatus.Changed;
                            registers["MASK"] = r;
                            r = registers["GATEWAY"];
                            r.value = bacnetSpecialRegisters["GW"].value.ToString();
                            r.status = RegisterStatus.Changed;
                            registers["GATEWAY"] = r;
                            r = registers["HTTP_PORT"];
                            r.value = bacnetSpecialRegisters["HP"].value.ToString();
                            r.status = RegisterStatus.Changed;
                            registers["HTTP_PORT"] = r;
                            r = registers["UDP_PORT"];
                            r.value = bacnetSpecialRegisters["BP"].value.ToString();
                            r.status = RegisterStatus.Changed;
                            registers["UDP_PORT"] = r;

                            (ctrls.Find("IP", true)[0] as TextBox).Text = bacnetSpecialRegisters["IP"].value.ToString();
                            (ctrls.Find("MASK", true)[0] as TextBox).Text = bacnetSpecialRegisters["SN"].value.ToString();
                            (ctrls.Find("GATEWAY", true)[0] as TextBox).Text = bacnetSpecialRegisters["GW"].value.ToString();
                            (ctrls.Find("HTTP_PORT", true)[0] as TextBox).Text = bacnetSpecialRegisters["HP"].value.ToString();
                            (ctrls.Find("UDP_PORT", true)[0] as TextBox).Text = bacnetSpecialRegisters["BP"].value.ToString();
                        }
                        break;
                }
            }
            #endregion Update only controls corresponding to page

            silentUpdate = false;
        }
        #endregion Protected Methods
    }
}
