/*
 * Models an eight-input universal-input module and builds its Windows Forms page, for Modbus, TCP
 * and USB connections and for BACnet devices. The constructors fill the shared registers
 * dictionary with Modbus register definitions or BACnet object and property bindings, then build
 * two tabs whose control names also serve as lookup keys for registers. Editing a field marks its
 * register Blocked on Enter and Changed on Leave. The update methods copy register values into
 * controls while silentUpdate is true, so change handlers ignore those assignments. readControls
 * and the file loader move values the other way, and the file loader converts between the Modbus
 * and BACnet encodings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MixConfigurator.Communication;
using System.Windows.Forms;
using System.Drawing;
using System.IO.BACnet;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// One class serves four variants: Modbus or BACnet, chosen by isBacnetModule, and wired or IP
    /// hardware, chosen by isIpModule. Almost every method branches on these two flags. A field
    /// added to the page has to be handled in each branch where its register exists, or the
    /// Controls.Find and dictionary lookups for it will not line up.
    /// </summary>
    public class Module8U : Module
    {
        /// <summary>
        /// Sizes the register loops, the unit array, the table rows and the 16-bit resolution and
        /// state masks. C# runs field initializers before any constructor body, so the value is
        /// already 8 when createRegisters runs. Handlers read an input's number back as one
        /// character of a control name, and UCI names are one-based ("UCI1".."UCI8"), so the count
        /// must stay at 9 or below for that parsing to hold.
        /// </summary>
        protected int noOfUI = 8;
        /// <summary>
        /// Set during the page-1 refresh when bits 3-4 of CFG_DIP_SWITCH equal 3. It chooses which
        /// base number is added to the DIP address to form the default BACnet id shown and compared
        /// in the BacnetId handler. It stays false until such a refresh has run.
        /// </summary>
        protected bool isBacNetSlave = false;
        /// <summary>
        /// Selects the IP variant. It moves four Modbus registers to page 2, adds the RS485 biasing
        /// row, and on BACnet replaces the frame counters with network settings. Constructors must
        /// set it before building registers or controls, because both read it.
        /// </summary>
        protected bool isIpModule = false;
        /// <summary>
        /// True only when the BacNode constructor is used. It selects the BACnet bindings and the
        /// BACnet branch of every handler and update method, and it makes readControls do nothing.
        /// </summary>
        protected bool isBacnetModule = false;
        /// <summary>
        /// Instance number of the BACnet device, used as the OBJECT_DEVICE id for every device
        /// property in createBacnetObjects. It stays 0 for the Modbus, TCP and USB constructors,
        /// which never read it.
        /// </summary>
        protected uint bacnetId = 0;
        /// <summary>
        /// Text captured on Enter by the user baud box and the three serial combo boxes. Their
        /// change handlers compare against it, so re-entering the same value neither marks the
        /// register Changed nor turns the reload controls red. All four controls share this one
        /// field, and each Enter overwrites what the previous control stored.
        /// </summary>
        internal string oldValue = string.Empty;

        /// <summary>
        /// createRegisters runs before CreateControls. The handlers wired in CreateControls look
        /// keys up only when an event fires, but every key they use must exist by then, or the
        /// dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public Module8U(byte addr, Modbus mb) : base(addr, mb)
        {
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// A call with only a USB argument binds to this overload rather than the one with the
        /// optional flag, because C# prefers the candidate that needs no default arguments. The
        /// result is the wired Modbus layout with page-1 BACnet registers.
        /// </summary>
        public Module8U(USB usb) : base(usb)
        {
            createRegisters();
            CreateControls();
        }
        /// <summary>
        /// Same overload rule as the USB pair: a call with just an address and a TCP object lands
        /// here, with isIpModule left false.
        /// </summary>
        public Module8U(byte addr, TCP tcp) : base(addr, tcp) {
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// isIpModule is assigned before createRegisters because the last four registers there pick
        /// page 2 or 1 from it. It must also precede CreateControls, which adds the RS485 biasing
        /// row only for IP modules.
        /// </summary>
        public Module8U(USB usb, bool ipModule = false) : base(usb)
        {
            this.isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// Same ordering as the USB variant: the flag first, then registers, then controls.
        /// </summary>
        public Module8U(byte addr, TCP tcp, bool ipModule = false) : base(addr, tcp)
        {
            this.isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// The flags and bacnetId are set before createBacnetObjects, which uses bacnetId as the
        /// device-object instance. CreateControls then reads bacnetClient and bacDevice for the
        /// protocol text and the id box. createRegisters is not called, so Modbus-only keys such as
        /// MODULE_TYPE_VERSION and CFG_DIP_SWITCH do not exist on this path.
        /// </summary>
        public Module8U(BacNode type, BacnetClient comm, bool ipModule = false) : base(type, comm)
        {
            this.isIpModule = ipModule;
            this.isBacnetModule = true;
            this.bacnetId = type.device_id;
            createBacnetObjects();
            CreateControls();
        }

        public static byte getId() { return 0x54; }
        /// <summary>
        /// The instance name and the static name return the same text, so code holding only the
        /// type and code holding an instance see one name.
        /// </summary>
        public override string getName() { return "8U"; }

        public static string getStaticString() { return "8U"; }


        /// <summary>
        /// Builds the Modbus register map. Measurement keys are zero-based
        /// (UI0_VOLTAGE..UI7_VOLTAGE, UI0_TEMP, UI0_RESISTANCE), while configuration keys are
        /// one-based (UI1_TEMP_CFG..UI8_TEMP_CFG, UI1_FILTER_CFG, UI1_RESOLUTION). The handlers and
        /// update methods depend on exactly this mix. Dictionary.Add throws on a duplicate key, so
        /// calling this twice on one instance fails.
        /// </summary>
        protected void createRegisters()
        {
            // One unit string per input, indexed by the zero-based input number. It starts at °C
            // and is replaced from the sensor type by the Configure handler and the refresh
            // methods, which then append it to the temperature text.
            this.universalInputTemperatureUnits = new string[this.noOfUI];
            // The high byte of this register's value is read as the firmware version in tens and
            // units (see the update methods). A null value is treated as 0, which is below every
            // version threshold.
            registers.Add("MODULE_TYPE_VERSION", new Reg(1, 0x00, Module.RegisterSize.u16, RegisterType.RO, (ushort)0));
            registers.Add("HARDWARE_VERSION", new Reg(1, 0x81, Module.RegisterSize.u16, RegisterType.RO));
            registers.Add("ADDR_DIP_SWITCH", new Reg(1, 0x01, Module.RegisterSize.u16, RegisterType.RO));
            registers.Add("CFG_DIP_SWITCH", new Reg(1, 0x02, Module.RegisterSize.u16, RegisterType.RO));
            // Each u32 counter spans two 16-bit registers, so each one starts two addresses after
            // the last: 0x03-0x04, 0x05-0x06 and 0x07-0x08.
            registers.Add("RECEIVED_FRAMES_COUNTER", new Reg(1, 0x03, Module.RegisterSize.u32, RegisterType.RO));
            registers.Add("ERROR_FRAMES_COUNTER", new Reg(1, 0x05, Module.RegisterSize.u32, RegisterType.RO));
            registers.Add("TRANSMITTED_FRAME_COUNTER", new Reg(1, 0x07, Module.RegisterSize.u32, RegisterType.RO));
            // The per-input blocks sit eight registers apart: voltage at 0x56..0x5D, temperature
            // at 0x5E..0x65, resistance at 0x66..0x75, sensor type at 0x96..0x9D, and filter at
            // 0x9E..0xA5. The filter block ends just below the resolution flag at 0xA6.
            for (byte i = 0; i < noOfUI; i++)
            {
                this.universalInputTemperatureUnits[i] = "°C";
                registers.Add(string.Format($"UI{i}_VOLTAGE"), new Reg(0, (ushort)(0x56 + i), Module.RegisterSize.u16, RegisterType.RO));
                // The temperature is signed and is shown divided by ten, so a raw 235 displays as
                // 23.5 and a raw -55 as -5.5.
                registers.Add(string.Format($"UI{i}_TEMP"), new Reg(0, (ushort)(0x5E + i), Module.RegisterSize.s16, RegisterType.RO));
                // The stride is 2*i because each reading is u32. Input 3 starts at 0x66 + 6 =
                // 0x6C, and input 7 takes 0x74-0x75.
                registers.Add(string.Format($"UI{i}_RESISTANCE"), new Reg(0, (ushort)(0x66 + 2 * i), Module.RegisterSize.u32, RegisterType.RO));
                // Signed 16-bit with an initial value of 1 as the last argument. The low seven
                // bits hold the sensor type code. Bit 7 (value 128) is added by the Configure
                // dialog's check box, so every reader masks with 0x7f before the table lookup.
                registers.Add(string.Format($"UI{i + 1}_TEMP_CFG"), new Reg(0, (ushort)(0x96 + i), Module.RegisterSize.s16, RegisterType.RW, (uint)1));
                registers.Add(string.Format($"UI{i + 1}_FILTER_CFG"), new Reg(0, (ushort)(0x9E + i), Module.RegisterSize.u16, RegisterType.RW));
                // On Modbus the COV increments live in specialRegisters, not in registers. The UCI
                // text-box handlers and the page-0 refreshes pick that dictionary when the module
                // is not BACnet.
                specialRegisters.Add(string.Format($"UCI{i + 1}"), new SpecialReg(0));
                // Built with the boolean constructor rather than an address. The key has to exist
                // because loading a file saved from a BACnet device reads UIn_RESOLUTION (1 or 2)
                // and folds it into UNIVERSAL_INPUT_RESOLUTION_FLAG.
                registers.Add(string.Format($"UI{i + 1}_RESOLUTION"), new Reg(true));

            }
            // Bit b is the state of input b, least significant bit first, and drives the LED.
            // 0x0005 lights inputs 0 and 2.
            registers.Add("UNIVERSAL_INPUT_FLAG", new Reg(0, 0x10, Module.RegisterSize.u16, RegisterType.RO));

            // Holds one tenth of the baud rate. The page shows it multiplied by 10, so 960 means
            // 9600 baud, and a BACnet file's full rate is divided by ten on load.
            registers.Add("USER_BAUDRATE", new Reg(1, 0x87, Module.RegisterSize.u16, RegisterType.RW));
            // Also carries the RS485 biasing flag in bit 8. A value of 2 means two stop bits, and
            // 258 (0x102) means two stop bits with biasing set. The stop-bit count must therefore
            // always be read from the low bits.
            registers.Add("STOP_BITS", new Reg(1, 0x88, Module.RegisterSize.u16, RegisterType.RW));
            registers.Add("DATA_BITS", new Reg(1, 0x89, Module.RegisterSize.u16, RegisterType.RW));
            registers.Add("PARITY_BITS", new Reg(1, 0x8A, Module.RegisterSize.u16, RegisterType.RW));
            registers.Add("RESPONSE_DELAY", new Reg(1, 0x8B, Module.RegisterSize.u16, RegisterType.RW));
            // Bit b set means input b uses 16 bits and clear means 12 bits. 0x0009 makes inputs 0
            // and 3 16-bit and the rest 12-bit.
            registers.Add("UNIVERSAL_INPUT_RESOLUTION_FLAG", new Reg(0, 0xA6, Module.RegisterSize.u16, RegisterType.RW));
            // Uptime in seconds, split over two registers. The refreshes combine them as HI << 16
            // plus LO.
            registers.Add("LIVE_TIME_LO", new Reg(1, 0x0B, Module.RegisterSize.u16, RegisterType.RO));
            registers.Add("LIVE_TIME_HI", new Reg(1, 0x0C, Module.RegisterSize.u16, RegisterType.RO));

            // These four take page 2 on IP modules and page 1 otherwise, so isIpModule must
            // already be set. On page 1, ADDR_DIP_BACNET and CFG_PROTOCOL_TYPE share addresses
            // 0x01 and 0x02 with ADDR_DIP_SWITCH and CFG_DIP_SWITCH.
            registers.Add("ADDR_DIP_BACNET", new Reg((isIpModule) ? 2 : 1, 0x01, Module.RegisterSize.u16, RegisterType.RO));
            registers.Add("CFG_PROTOCOL_TYPE", new Reg((isIpModule) ? 2 : 1, 0x02, Module.RegisterSize.u16, RegisterType.RO));
            // The 32-bit BACnet id is split into a low and a high half. 0xFFFF in both halves
            // reads back as 0xFFFFFFFF, which the page treats as having no explicit id and
            // replaces with a number derived from the DIP address.
            registers.Add("BACNET_DEVICE_ID_LO", new Reg((isIpModule) ? 2 : 1, 0x85, Module.RegisterSize.u16, RegisterType.RW));
            registers.Add("BACNET_DEVICE_ID_HI", new Reg((isIpModule) ? 2 : 1, 0x86, Module.RegisterSize.u16, RegisterType.RW));
        }

        /// <summary>
        /// Builds the BACnet map, in which each Reg names an object id and a property to read or
        /// write. Keys match the Modbus ones where the page shares controls (UIn_TEMP_CFG,
        /// UIn_FILTER_CFG, UIn_RESOLUTION, USER_BAUDRATE, HARDWARE_VERSION), but the values are
        /// encoded differently, which is why the file loader converts. Device properties use
        /// OBJECT_DEVICE with bacnetId as instance, so bacnetId must be set first.
        /// </summary>
        protected void createBacnetObjects()
        {
            this.universalInputTemperatureUnits = new string[this.noOfUI];
            //uptime
            registers.Add("UP-TIME", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 0), BacnetPropertyIds.PROP_PRESENT_VALUE, Module.RegisterType.RO, Module.RegisterSize.u16));
            //device registers
            registers.Add("FIRMWARE-VERSION", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.PROP_FIRMWARE_REVISION, Module.RegisterType.RO, Module.RegisterSize.u16));
            // Hardware version, baud rate and user baud rate are device-object properties. The
            // refreshes show them only when FIRMWARE-VERSION is 5.6 or later.
            registers.Add("HARDWARE_VERSION", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_HARDWARE_VERSION, Module.RegisterType.RO, Module.RegisterSize.u16));
            registers.Add("BAUDRATE", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_BAUDRATE, Module.RegisterType.RO, Module.RegisterSize.u32));
            // Holds the full baud rate, unlike the Modbus register, which holds a tenth. The
            // BACnet text box of the same name writes its raw text here.
            registers.Add("USER_BAUDRATE", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_USER_BAUDRATE, Module.RegisterType.RW, Module.RegisterSize.u32));

            // A key with no object binding. When a Modbus file is loaded into a BACnet module, the
            // loader reads this key's value to derive each UIn_RESOLUTION, so the key must exist
            // on this path too.
            registers.Add("UNIVERSAL_INPUT_RESOLUTION_FLAG", new Reg(true));
            // Wired modules expose frame counters, and IP modules expose network settings and the
            // biasing flag instead. The second tab follows the same split, and its control names
            // equal these keys, so the two must change together.
            if (!isIpModule)
            {
                registers.Add("VALID_FRAMES", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_VALID_FRAMES, Module.RegisterType.RO, Module.RegisterSize.u32));
                registers.Add("VALID_FRAMES_NOT_FOR_US", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_VALID_FRAMES_NOT_FOR_US, Module.RegisterType.RO, Module.RegisterSize.u32));
                registers.Add("ERROR_FRAMES", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_ERROR_FRAMES, Module.RegisterType.RO, Module.RegisterSize.u32));
                registers.Add("TRANSMITTED_FRAMES", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_TRANSMITTED_FRAMES, Module.RegisterType.RO, Module.RegisterSize.u32));
            }
            else
            {
                // Network settings are strings (size str). textBoxLeave writes the typed text
                // straight into them, because the text boxes carry these exact names.
                registers.Add("IP", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_IP, Module.RegisterType.RW, Module.RegisterSize.str));
                registers.Add("MASK", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_SUBNET, Module.RegisterType.RW, Module.RegisterSize.str));
                registers.Add("GATEWAY", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_GATEWAY, Module.RegisterType.RW, Module.RegisterSize.str));
                registers.Add("HTTP_PORT", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_HTTPPORT, Module.RegisterType.RW, Module.RegisterSize.u16));
                registers.Add("UDP_PORT", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_UDPPORT, Module.RegisterType.RW, Module.RegisterSize.u16));
                registers.Add("RS485_BIASING", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, this.bacnetId), BacnetPropertyIds.MYPROP_RS485BIASING, Module.RegisterType.RW, Module.RegisterSize.u16));
            }
            // This loop is one-based, unlike the Modbus map. Object instances follow from i. Input
            // 1 uses analog input 0, analog value 14 (filter), binary value 0, and multi-state
            // values 1 (type) and 9 (resolution). Input 8 uses analog input 7, analog value 21,
            // binary value 7, and multi-state values 8 and 16.
            for (byte i = 1; i <= noOfUI; i++)
            {
                this.universalInputTemperatureUnits[i - 1] = "°C";
                // UI registers
                registers.Add(string.Format($"UI{i}"), new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, Module.RegisterType.RO, Module.RegisterSize.u16));
                // The COV increment is a property of the same analog input as the reading. On
                // BACnet the UCIn entries live in registers, not in specialRegisters.
                registers.Add(string.Format($"UCI{i}"), new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_COV_INCREMENT, Module.RegisterType.RW, Module.RegisterSize.u16));
                // The engineering units of the input. The page-0 refreshes use them to pick which
                // column shows the present value: voltage, temperature or resistance.
                registers.Add(string.Format($"UI{i}_UNITS"), new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_UNITS, Module.RegisterType.RO, Module.RegisterSize.u16));
                registers.Add(string.Format($"UI{i}_FILTER_CFG"), new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, (uint)(i + 13)), BacnetPropertyIds.PROP_PRESENT_VALUE, Module.RegisterType.RW, Module.RegisterSize.u16));

                // A binary value per input. The refreshes switch the LED off when its text is "0"
                // and on for anything else.
                registers.Add(string.Format($"UI{i}_DRY_CONTACT"), new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_VALUE, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, Module.RegisterType.RO, Module.RegisterSize.u16));
                // Multi-state present values count from 1. The Configure handler stores combo
                // index + 1 here, and the refreshes look the number up unmasked in the BACnet
                // sensor table.
                registers.Add(string.Format($"UI{i}_TEMP_CFG"), new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)(i)), BacnetPropertyIds.PROP_PRESENT_VALUE, Module.RegisterType.RW, Module.RegisterSize.u16));
                // State 1 is read as 12 bit and any other state as 16 bit. The radio handler
                // writes 1 or 2.
                registers.Add(string.Format($"UI{i}_RESOLUTION"), new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)(i + 8)), BacnetPropertyIds.PROP_PRESENT_VALUE, Module.RegisterType.RW, Module.RegisterSize.u16));

            }
            // isBacnetModule is always true when this method runs, so only isIpModule decides
            // here. Six short keys are added (IP, SN, GW, MAC, HP, BP). The page-1 refreshes copy
            // text-box contents into five of them, and file loading copies those five back into
            // IP, MASK, GATEWAY, HTTP_PORT and UDP_PORT. MAC is neither filled nor read.
            if (isIpModule && isBacnetModule)
            {
                bacnetSpecialRegisters.Add("IP", new Reg(true));
                bacnetSpecialRegisters.Add("SN", new Reg(true));
                bacnetSpecialRegisters.Add("GW", new Reg(true));
                bacnetSpecialRegisters.Add("MAC", new Reg(true));
                bacnetSpecialRegisters.Add("HP", new Reg(true));
                bacnetSpecialRegisters.Add("BP", new Reg(true));
            }
        }



        /// <summary>
        /// Builds two tabs after createPanel: the input table and a settings tab whose rows depend
        /// on both flags. Control names are the keys later used with Controls.Find, and many equal
        /// register keys (IP, USER_BAUDRATE, RECEIVED_FRAMES_COUNTER) or follow the patterns
        /// UI{b}Filter, UI{b}Resolution12/16 and UCI{n}. Renaming a control needs the same change
        /// in every refresh method and in readControls. addControl receives the finished tab
        /// control at the end.
        /// </summary>
        protected void CreateControls()
        {
            createPanel();

            // === tab control

            TabControl tc = new TabControl();
            // The tab-control name is not looked up anywhere in this class; the child controls are
            // found by searching recursively from getControls().
            tc.Name = "TabControl";
            tc.Dock = DockStyle.Fill;
            tc.SelectedIndexChanged += (a, b) =>
            {
                // Stores the selected tab index in currentPage. Tab 0 is the input table and tab 1
                // the settings tab, matching the page numbers 0 and 1 that the refresh methods
                // switch on.
                this.currentPage = tc.SelectedIndex;
            };

            // === main tab

            TabPage tpUI = new Widgets.Components.FocusableTabPage();
            tpUI.Name = "tpUI";
            tpUI.Text = "Universal Inputs";
            tc.TabPages.Add(tpUI);

            TableLayoutPanel tlpUI = new Widgets.Components.FocusableTableLayoutPanel();
            tlpUI.Name = "tlpUI";
            tlpUI.AutoSize = true;
            // Ten columns, in this order: name, state LED, voltage, temperature, resistance,
            // sensor label, Configure button, filter, resolution pair and COV increment. The Add
            // calls below rely on these column numbers.
            tlpUI.ColumnCount = 10;

            // === column labels

            for (int i = 0; i < tlpUI.ColumnCount; i++)
            {
                tlpUI.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }

            tlpUI.Padding = new Padding(10);
            tlpUI.Location = new Point(0, 0);

            // === row 2+
            tlpUI.RowCount = 1 + noOfUI;

            for (int i = 0; i < tlpUI.RowCount; i++)
            {
                tlpUI.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            Label lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Input Name";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(lbl, 0, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Input\nState";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(lbl, 1, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Voltage";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(lbl, 2, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Temperature";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(lbl, 3, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Resistance";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(lbl, 4, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Actual Type";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(lbl, 5, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Configuration";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(lbl, 6, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Filter [s]";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(lbl, 7, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Resolution";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(lbl, 8, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The header's line break keeps this column narrow. The column holds the UCI boxes,
            // which stay read-only below firmware 5.0.
            lbl.Text = "BACnet COV \nIncrement";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(lbl, 9, 0);

            // Builds one row per input. Names use the zero-based index (UI0State, UI0Filter,
            // UI0Cfg) except UIName and UCI, which use i + 1. The handlers parse the index back
            // from these names, taking the single character at position 2 of UI names and at
            // position 3 of UCI names.
            for (int i = 0; i < noOfUI; i++)
            {
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Name = string.Format($"UIName{i + 1}");
                lbl.Text = string.Format($"UI {i + 1}");
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpUI.Controls.Add(lbl, 0, i + 1);

                SFAR.LED.LED led = new SFAR.LED.LED();
                // The LED is set from bit b of UNIVERSAL_INPUT_FLAG on Modbus and from
                // UIn_DRY_CONTACT on BACnet.
                led.Name = string.Format($"UI{i}State");
                led.ColorOn = Color.LimeGreen;
                led.Anchor = AnchorStyles.None;
                tlpUI.Controls.Add(led, 1, i + 1);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Name = string.Format($"UI{i}Voltage");
                // Placeholder texts until the first refresh. On BACnet, units decide which of
                // these three labels gets a number, and the other two show N/A.
                lbl.Text = "0 mV";
                tlpUI.Controls.Add(lbl, 2, i + 1);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Name = string.Format($"UI{i}Temperature");
                lbl.Text = "0 °C";
                tlpUI.Controls.Add(lbl, 3, i + 1);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Name = string.Format($"UI{i}Resistance");
                lbl.Text = "0 Ω";
                lbl.Width = 20;
                tlpUI.Controls.Add(lbl, 4, i + 1);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Name = string.Format($"UI{i}CfgLbl");
                // Shows the default sensor name until a refresh or the Configure dialog sets it
                // from UIn_TEMP_CFG.
                lbl.Text = UIConfig.SensorTypes.DefaultSensorName;
                tlpUI.Controls.Add(lbl, 5, i + 1);

                // === button

                Button btn = new Button();
                btn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                btn.Name = string.Format($"UI{i}Cfg");
                btn.Text = "Configure";
                // Reads the input index from the character after "UI" in the button name, so
                // "UI3Cfg" gives 3 and the handler works on the one-based UI4_TEMP_CFG. The dialog
                // is modal, and only OK changes the register, marks it Changed, and redraws the
                // label, unit and temperature at once instead of waiting for the next refresh.
                btn.Click += (s, e) =>
                {
                    short index = Convert.ToInt16((s as Button).Name.Substring(2, 1));
                    Reg r = registers[string.Format($"UI{index + 1}_TEMP_CFG")];
                    if (!isBacnetModule)
                    {
                        // Passes the current raw code and firmwareVersion so the dialog can
                        // present the existing setting. Convert.ToUInt16 on a null object returns
                        // 0, so an unread register opens the dialog with code 0.
                        UIConfig form = new UIConfig(false, Convert.ToUInt16(r.value), firmwareVersion);
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            // The combo index is mapped to a Modbus type code through SensorTypes.
                            // If the code is below 128 and the check box is ticked, 128 is added
                            // to set bit 7. A code of 5 becomes 133, which the refreshes read back
                            // as 133 & 0x7f = 5.
                            r.value = UIConfig.SensorTypes.GetModbusRegisterValueFromComboBoxSelectedIndex(form.comboBox1.SelectedIndex);
                            if (Convert.ToUInt16(r.value) < 128 && form.checkBox1.Checked)
                            {
                                r.value = Convert.ToUInt16(r.value) + 128;
                            }
                            r.status = RegisterStatus.Changed;
                            registers[string.Format($"UI{index + 1}_TEMP_CFG")] = r;
                            (getControls().Controls.Find(string.Format($"UI{index}CfgLbl"), true)[0] as Label).Text =
                                form.comboBox1.SelectedItem.ToString();
                            // The unit is recomputed from the new code, with the current unit
                            // passed along. The temperature is redrawn from the zero-based
                            // UI{index}_TEMP divided by ten, with null read as 0, so a raw 235
                            // shows 23.5 in the new unit.
                            this.universalInputTemperatureUnits[index] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(Convert.ToUInt16(r.value), this.universalInputTemperatureUnits[index]);
                            (getControls().Controls.Find(string.Format($"UI{index}Temperature"), true)[0] as Label).Text = string.Format($"{(Convert.ToInt64(registers[string.Format($"UI{index}_TEMP")].value ?? 0) / 10.0)} {this.universalInputTemperatureUnits[index]}");
                        }
                    }
                    else
                    {
                        // On BACnet a missing value becomes 127, so the dialog can still open.
                        // Otherwise the current multi-state value is passed.
                        UIConfig form = (r.value != null) ? new UIConfig(true, Convert.ToUInt16(r.value), firmwareVersion) : new UIConfig(true, 127, firmwareVersion);
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            // BACnet multi-state states start at 1, so combo index 0 is stored as
                            // 1 and index 4 as 5.
                            r.value = form.comboBox1.SelectedIndex + 1;
                            r.status = RegisterStatus.Changed;
                            registers[string.Format($"UI{index + 1}_TEMP_CFG")] = r;
                            (getControls().Controls.Find(string.Format($"UI{index}CfgLbl"), true)[0] as Label).Text =
                                form.comboBox1.SelectedItem.ToString();
                            // On BACnet the temperature text shows the one-based UI{index+1}
                            // present value unscaled, whereas the Modbus branch divides
                            // UI{index}_TEMP by ten.
                            this.universalInputTemperatureUnits[index] = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromRegisterValue(Convert.ToUInt16(r.value), this.universalInputTemperatureUnits[index]);
                            (getControls().Controls.Find(string.Format($"UI{index}Temperature"), true)[0] as Label).Text = string.Format($"{registers[string.Format($"UI{index + 1}")].value ?? "0"} {this.universalInputTemperatureUnits[index]}");
                        }
                    }
                };
                tlpUI.Controls.Add(btn, 6, i + 1);

                // === textBox

                TextBox tbx = new Widgets.Components.BackColorChangingTextBox();
                tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbx.Name = string.Format($"UI{i}Filter");
                tbx.Text = "0";
                tbx.Width = 20;
                tlpUI.Controls.Add(tbx, 7, i + 1);

                // Blocking the one-based UI{n}_FILTER_CFG on focus keeps updateControls from
                // overwriting the text while the user types, because that method writes the box
                // only when the status is Unblocked.
                tbx.Enter += (s, e) =>
                {
                    short index = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Reg r = registers[string.Format($"UI{index + 1}_FILTER_CFG")];
                    r.status = RegisterStatus.Blocked;
                    registers[string.Format($"UI{index + 1}_FILTER_CFG")] = r;
                };

                // Marks the register Changed and stores the text as a ushort. TryParse yields 0 on
                // failure, so "abc" or "70000" (above 65535) store 0 while the box still shows
                // what was typed. This handler does not check silentUpdate, unlike the UCI and
                // serial handlers.
                tbx.Leave += (s, e) =>
                {
                    short index = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Reg r = registers[string.Format($"UI{index + 1}_FILTER_CFG")];
                    r.status = RegisterStatus.Changed;

                    ushort _fv = 0;
                    ushort.TryParse((s as TextBox).Text, out _fv);
                    r.value = _fv;
                    registers[string.Format($"UI{index + 1}_FILTER_CFG")] = r;
                };

                // Each input gets its own inner panel for its 12/16 bit pair. Radio buttons group
                // by parent container, so checking one clears only its partner and not the buttons
                // of other inputs.
                TableLayoutPanel tlp = new TableLayoutPanel();
                tlp.AutoSize = true;
                tlp.ColumnCount = 2;

                tlp.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tlp.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

                tlp.Padding = new Padding(1);
                tlp.Location = new Point(0, 0);

                tlp.RowCount = 1;
                tlp.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                RadioButton rb = new RadioButton();
                rb.AutoSize = true;
                rb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                rb.Name = string.Format($"UI{i}Resolution12");
                // The 12-bit button starts checked, matching a resolution mask of 0. It is set
                // before the handler is attached, so this initial state marks nothing Changed.
                rb.Checked = true;
                rb.Text = "12 bit";
                // Only the 12-bit button has a handler. Checking either button of the pair
                // unchecks the other, so CheckedChanged fires here for a change in either
                // direction. The silentUpdate check stops the refresh methods' own Checked
                // assignments from counting as edits.
                rb.CheckedChanged += (s, e) =>
                {
                    if (silentUpdate)
                    {
                        return;
                    }
                    Control.ControlCollection cc = getControls().Controls;
                    // Modbus keeps one mask for all inputs, so the handler rebuilds the whole mask
                    // from every 16-bit button instead of flipping one bit. 16 bit on inputs 1 and
                    // 2 gives 0b110 = 6. The status becomes Changed without being Blocked first.
                    if (!isBacnetModule)
                    {
                        ushort value = 0;
                        for (byte b = 0; b < noOfUI; b++)
                        {
                            if ((cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked)
                            {
                                value |= (ushort)(1 << b);
                            }
                        }

                        Reg r = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                        r.value = value;
                        r.status = RegisterStatus.Changed;

                        registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = r;
                    }
                    else
                    {
                        // BACnet keeps one register per input. The zero-based digit from the name
                        // selects UI{digit+1}_RESOLUTION, which is set to 1 for 12 bit and 2 for
                        // 16 bit, as the refreshes expect.
                        string name = (s as RadioButton).Name.Substring(2, 1);
                        Reg r = registers[string.Format($"UI{Convert.ToByte(name) + 1}_RESOLUTION")];
                        r.value = (cc.Find(string.Format($"UI{name}Resolution12"), true)[0] as RadioButton).Checked ? 1 : 2;
                        r.status = RegisterStatus.Changed;
                        registers[string.Format($"UI{Convert.ToByte(name) + 1}_RESOLUTION")] = r;
                    }
                };

                tlp.Controls.Add(rb, 0, 0);


                rb = new RadioButton();
                rb.AutoSize = true;
                rb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                rb.Name = string.Format($"UI{i}Resolution16");
                rb.Text = "16 bit";

                tlp.Controls.Add(rb, 1, 0);

                // The inner two-button panel occupies column 8 of the input's row.
                tlpUI.Controls.Add(tlp, 8, i + 1);

                tbx = new Widgets.Components.BackColorChangingTextBox();
                tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // Named with the one-based number so the box name equals the UCI key in either
                // dictionary. It starts read-only, and the refreshes make it editable only from
                // firmware 5.0.
                tbx.Name = string.Format($"UCI{i + 1}");
                tbx.ReadOnly = true;
                tbx.Text = "0";
                tbx.Width = 20;
                tlpUI.Controls.Add(tbx, 9, i + 1);

                // The digit after "UCI" is already one-based, so it is used as the key number
                // directly. Modbus modules block the entry in specialRegisters, and BACnet modules
                // block the entry in registers.
                tbx.Enter += (s, e) =>
               {
                   short index = Convert.ToInt16((s as TextBox).Name.Substring(3, 1));
                   if (!isBacnetModule)
                   {
                       SpecialReg r = specialRegisters[string.Format($"UCI{index}")];
                       r.status = RegisterStatus.Blocked;
                       specialRegisters[string.Format($"UCI{index}")] = r;
                   }
                   else
                   {
                       Reg r = registers[string.Format($"UCI{index}")];
                       r.status = RegisterStatus.Blocked;
                       registers[string.Format($"UCI{index}")] = r;
                   }
               };

                // Returns during programmatic updates. Otherwise it stores the raw text, not a
                // number, and marks the entry Changed in whichever dictionary holds UCI values for
                // this module type.
                tbx.Leave += (s, e) =>
               {
                   if (silentUpdate)
                   {
                       return;
                   }
                   short index = Convert.ToInt16((s as TextBox).Name.Substring(3, 1));
                   if (!isBacnetModule)
                   {
                       SpecialReg r = specialRegisters[string.Format($"UCI{index}")];
                       r.status = RegisterStatus.Changed;
                       r.value = (s as TextBox).Text;
                       specialRegisters[string.Format($"UCI{index}")] = r;
                   }
                   else
                   {
                       Reg r = registers[string.Format($"UCI{index}")];
                       r.status = RegisterStatus.Changed;
                       r.value = (s as TextBox).Text;
                       registers[string.Format($"UCI{index}")] = r;
                   }
               };
            }

            tpUI.Controls.Add(tlpUI);

            // === second tab
            TabPage tpCOMM = new Widgets.Components.FocusableTabPage();
            tpCOMM.Name = "tpCOMM";
            // The tab title and content depend on isBacnetModule: serial and device settings for
            // Modbus, device and network information for BACnet.
            tpCOMM.Text = (isBacnetModule) ? "Device Information" : "RS485 Configuration";
            tc.TabPages.Add(tpCOMM);

            // == main TBL
            TableLayoutPanel tlpCOMM = new Widgets.Components.FocusableTableLayoutPanel();
            tlpCOMM.Name = "tlpCOMM";
            tlpCOMM.AutoSize = true;
            // Three columns: label, value, and a third column used only by the baud-rate echo
            // label and the reload info label.
            tlpCOMM.ColumnCount = 3;

            // === column labels

            for (int i = 0; i < tlpCOMM.ColumnCount; i++)
            {
                tlpCOMM.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }

            tlpCOMM.Padding = new Padding(10);
            tlpCOMM.Location = new Point(0, 0);

            // === row 2+
            tlpCOMM.RowCount = 20;

            for (int i = 0; i < tlpCOMM.RowCount; i++)
            {
                tlpCOMM.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // rc is the next free row. A label goes at rc and its value at rc++, so label and
            // value share one row. Header and spacer labels use rc++ and span two columns.
            int rc = 0;

            // Modbus layout: serial settings, the biasing row on IP modules, the response delay
            // and, on wired modules, the device-configuration block.
            if (!isBacnetModule)
            {
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Communication Configuration";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc++);
                tlpCOMM.SetColumnSpan(lbl, 2);

                //"Baudrate:"
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Actual baud rate";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                // Read-only. It is filled from bits 0-2 of CFG_DIP_SWITCH or, when those bits
                // select none of the fixed rates, from USER_BAUDRATE times ten.
                TextBox tbx = new TextBox();
                tbx.AutoSize = true;
                tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbx.Name = "actualBaudrate";
                tbx.Text = "0 baud";
                tbx.ReadOnly = true;
                tlpCOMM.Controls.Add(tbx, 1, rc++);

                //"Baudrate:"
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "User baudrate";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                // The box holds the register value as stored, which is one tenth of the baud rate.
                tbx = new Widgets.Components.BackColorChangingTextBox();
                tbx.AutoSize = true;
                tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbx.Name = "baudrate";
                tbx.Text = "0";
                // Echoes the typed value times ten into the label to the right, so typing 960
                // shows "9600 baud". Non-numeric or overflowing text makes Convert.ToUInt32 throw,
                // and the empty catch leaves the label unchanged. The label is found by name when
                // the event fires, so it must keep the name baudrateLbl.
                tbx.TextChanged += (s, e) =>
                {
                    try
                    {
                        (getControls().Controls.Find("baudrateLbl", true)[0] as Label).Text =
                            string.Format("{0} baud", Convert.ToUInt32((s as TextBox).Text) * 10);
                    }
                    catch { }
                };
                // Blocks USER_BAUDRATE so refreshes leave the box alone, and records the text for
                // the comparison on Leave.
                tbx.Enter += (s, e) =>
                {
                    Reg r = registers["USER_BAUDRATE"];
                    r.status = RegisterStatus.Blocked;
                    registers["USER_BAUDRATE"] = r;

                    oldValue = (s as TextBox).Text;
                };
                // Returns during programmatic updates and acts only when the text differs from
                // oldValue. Text that is not a long is reset to "0" first. The register then
                // receives the text as a string, which readControls later parses as a ushort. The
                // box, the reload button and the info label turn red.
                tbx.Leave += (s, e) =>
                {
                    if (silentUpdate)
                    {
                        return;
                    }
                    TextBox tb = s as TextBox;
                    if (!tb.Text.Equals(oldValue))
                    {
                        Reg r = registers["USER_BAUDRATE"];
                        r.status = RegisterStatus.Changed;
                        long LongValue = 0;
                        if (!long.TryParse(tb.Text, out LongValue))
                        {
                            tb.Text = "0";
                        }
                        r.value = tb.Text;
                        registers["USER_BAUDRATE"] = r;

                        tb.ForeColor = System.Drawing.Color.Red;
                        Control.ControlCollection cc = getControls().Controls;
                        (cc.Find("reloadSettings", true)[0] as Button).ForeColor = System.Drawing.Color.Red;
                        (cc.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                };
                tlpCOMM.Controls.Add(tbx, 1, rc);

                // ==== 
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Left;
                lbl.Name = "baudrateLbl";
                lbl.Text = string.Format("{0} baud", 0);
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 2, rc++);



                //"Stopbits:"
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Stop bits";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                // Items "1" and "2" sit at indices 0 and 1. SelectedIndex is set before the
                // handlers are attached, so the initial selection neither blocks nor changes
                // STOP_BITS.
                ComboBox cbx = new ComboBox();
                cbx.Items.Add("1");
                cbx.Items.Add("2");
                cbx.AutoSize = true;
                cbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cbx.SelectedIndex = 0;
                cbx.Name = "stopbits";
                cbx.Enter += (s, e) =>
                {
                    Reg r = registers["STOP_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["STOP_BITS"] = r;

                    oldValue = (s as ComboBox).Text;
                };
                // Reacts only to user changes that differ from oldValue. The new value keeps bit 8
                // from the current register, so the biasing flag survives a change of stop bits.
                cbx.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate)
                    {
                        return;
                    }
                    ComboBox cb = s as ComboBox;
                    if (!cb.Text.Equals(oldValue))
                    {
                        Reg r = registers["STOP_BITS"];
                        r.status = RegisterStatus.Changed;
                        uint LongValue = 0;
                        if (!uint.TryParse(cb.Text, out LongValue))
                        {
                            cb.Text = "0";
                        }
                        else
                        {
                            if (LongValue == 1 || LongValue == 2)
                            {
                                // (index % 2 + 1) gives 1 or 2, and & (1 << 8) keeps only the
                                // biasing bit of the old value, with null read as 0 by
                                // Convert.ToUInt16. With biasing on, choosing "2" yields 2 | 256 =
                                // 258.
                                r.value = (ushort)(((s as ComboBox).SelectedIndex % 2 + 1) | (Convert.ToUInt16(r.value) & (1 << 8)));
                            }
                            else if (LongValue == 257 || LongValue == 258)
                            {
                                r.value = (ushort)((s as ComboBox).SelectedIndex % 2 + 1 + 256);
                            }
                            // The register is stored and the controls turn red only when the text
                            // parsed as a number.
                            registers["STOP_BITS"] = r;
                            cb.ForeColor = System.Drawing.Color.Red;

                            Control.ControlCollection cc = getControls().Controls;
                            (cc.Find("reloadSettings", true)[0] as Button).ForeColor = System.Drawing.Color.Red;
                            (cc.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                            (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                        }
                    }
                };

                tlpCOMM.Controls.Add(cbx, 1, rc++);

                //"Databits:"
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Data bits";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                // Index 0 means 7 data bits and index 1 means 8. The register holds SelectedIndex
                // + 7, and the refreshes invert that with value - 7.
                cbx = new ComboBox();
                cbx.Items.Add("7");
                cbx.Items.Add("8");
                cbx.AutoSize = true;
                cbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cbx.SelectedIndex = 1;
                cbx.Name = "databits";
                cbx.Enter += (s, e) =>
                {
                    Reg r = registers["DATA_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["DATA_BITS"] = r;

                    oldValue = (s as ComboBox).Text;
                };
                cbx.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate)
                    {
                        return;
                    }
                    ComboBox cb = s as ComboBox;
                    if (!cb.Text.Equals(oldValue))
                    {
                        Reg r = registers["DATA_BITS"];
                        r.status = RegisterStatus.Changed;
                        byte LongValue = 0;
                        if (!byte.TryParse(cb.Text, out LongValue))
                        {
                            cb.Text = "0";
                        }
                        // The value comes from the index, not from the parsed text, so DATA_BITS
                        // is always 7 or 8 here.
                        ushort tmp = (ushort)((s as ComboBox).SelectedIndex + 7);
                        r.value = tmp;
                        registers["DATA_BITS"] = r;
                        cb.ForeColor = System.Drawing.Color.Red;

                        Control.ControlCollection cc = getControls().Controls;
                        (cc.Find("reloadSettings", true)[0] as Button).ForeColor = System.Drawing.Color.Red;
                        (cc.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                };

                tlpCOMM.Controls.Add(cbx, 1, rc++);

                //"Parity:"
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Parity bits";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                // Parity is stored as the item index 0..4 in this order, and the refreshes set
                // SelectedIndex straight from the register. The item order therefore has to match
                // the values the device uses.
                cbx = new ComboBox();
                cbx.Items.Add("None");
                cbx.Items.Add("Odd");
                cbx.Items.Add("Even");
                cbx.Items.Add("Force 1");
                cbx.Items.Add("Force 0");
                cbx.AutoSize = true;
                cbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cbx.SelectedIndex = 0;
                cbx.Name = "parity";
                cbx.Enter += (s, e) =>
                {
                    Reg r = registers["PARITY_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["PARITY_BITS"] = r;

                    oldValue = (s as ComboBox).Text;
                };
                cbx.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate)
                    {
                        return;
                    }
                    ComboBox cb = s as ComboBox;
                    if (!cb.Text.Equals(oldValue))
                    {
                        Reg r = registers["PARITY_BITS"];
                        r.status = RegisterStatus.Changed;
                        ushort tmp = (ushort)(s as ComboBox).SelectedIndex;
                        r.value = tmp;
                        registers["PARITY_BITS"] = r;
                        cb.ForeColor = System.Drawing.Color.Red;

                        Control.ControlCollection cc = getControls().Controls;
                        (cc.Find("reloadSettings", true)[0] as Button).ForeColor = System.Drawing.Color.Red;
                        (cc.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                };

                tlpCOMM.Controls.Add(cbx, 1, rc++);

                // The biasing row exists only on Modbus IP modules. It starts disabled, and the
                // page-1 refreshes enable it from firmware 6.0.
                if (isIpModule)
                {
                    //RS485 Biasing Resistors 
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "RS485 Biasing Resistors";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    CheckBox ccbx = new CheckBox();
                    ccbx.AutoSize = true;
                    ccbx.Enabled = false;
                    ccbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    ccbx.Name = "RS485_BIASING";
                    // Changes only bit 8 of STOP_BITS and keeps the stop-bit count in the low
                    // bits: 2 becomes 258 when ticked, and 258 becomes 2 when cleared. It marks
                    // STOP_BITS Changed without blocking it first, and this shared register also
                    // guards the stop-bits combo in updateControls.
                    ccbx.CheckedChanged += (s, e) =>
                    {
                        if (silentUpdate)
                        {
                            return;
                        }
                        CheckBox cb = s as CheckBox;
                        Reg r = registers["STOP_BITS"];
                        if (cb.Checked)
                        {
                            r.value = (ushort)(Convert.ToUInt16(r.value) | (1 << 8));
                        }
                        else
                        {
                            r.value = (ushort)(Convert.ToUInt16(r.value) & ~(1 << 8));
                        }
                        r.status = RegisterStatus.Changed;
                        registers["STOP_BITS"] = r;
                    };

                    tlpCOMM.Controls.Add(ccbx, 1, rc++);

                }

                //"Reponse Delay:"
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Response delay [ms]";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);



                tbx = new Widgets.Components.BackColorChangingTextBox();
                tbx.AutoSize = true;
                tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbx.Name = "response";
                tbx.Text = "0";
                // Blocks RESPONSE_DELAY so updateControls, which writes the box only when the
                // status is Unblocked, does not overwrite typing.
                tbx.Enter += (s, e) =>
                {
                    Reg r = registers["RESPONSE_DELAY"];
                    r.status = RegisterStatus.Blocked;
                    registers["RESPONSE_DELAY"] = r;
                };
                // Stores the parsed ushort, with 0 for text that does not parse. Like the filter
                // box, it runs on every Leave, even when nothing changed.
                tbx.Leave += (s, e) =>
                {
                    Reg r = registers["RESPONSE_DELAY"];
                    r.status = RegisterStatus.Changed;
                    ushort tmp = 0;
                    ushort.TryParse((s as TextBox).Text, out tmp);
                    r.value = tmp;
                    registers["RESPONSE_DELAY"] = r;
                };
                tlpCOMM.Controls.Add(tbx, 1, rc++);

                //"Line:"
                if (!isIpModule)
                {
                    // === device information ===

                    lbl = new Label();
                    // An empty label spanning both columns, used as a spacer row.
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tlpCOMM.Controls.Add(lbl, 0, rc++);
                    tlpCOMM.SetColumnSpan(lbl, 2);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Device Configuration";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc++);
                    tlpCOMM.SetColumnSpan(lbl, 2);

                    //"Modbus address:"
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "MAC Address";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    // Named ModbusAddress although its label reads MAC Address. The refreshes fill
                    // it from ADDR_DIP_SWITCH, and it exists only on wired modules.
                    tbx = new TextBox();
                    tbx.AutoSize = true;
                    tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tbx.Name = "ModbusAddress";
                    tbx.Text = "0";
                    tbx.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbx, 1, rc++);

                    //"BACnet Id:"
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "BACnet Id";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    tbx = new Widgets.Components.BackColorChangingTextBox();
                    tbx.AutoSize = true;
                    tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tbx.Name = "BacnetId";
                    tbx.Text = "0";
                    // Both halves are blocked together. updateControls refreshes the id only when
                    // both are Unblocked, so the text stays put while it is edited.
                    tbx.Enter += (s, e) =>
                    {
                        Reg r = registers["BACNET_DEVICE_ID_LO"];
                        r.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_LO"] = r;
                        r = registers["BACNET_DEVICE_ID_HI"];
                        r.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_HI"] = r;
                    };
                    // Splits the entered id into LO and HI halves. If the text equals the default
                    // derived from the DIP address, or is not a number, both halves get 0xFFFF,
                    // which the refreshes read back as 0xFFFFFFFF and show as the derived value
                    // again. With DIP address 5 and no slave mode, typing 826005 stores 0xFFFF
                    // twice, and typing 900000 stores LO 48032 and HI 13.
                    tbx.Leave += (s, e) =>
                    {
                        Reg r = registers["BACNET_DEVICE_ID_LO"];
                        r.status = RegisterStatus.Changed;
                        Reg r2 = registers["BACNET_DEVICE_ID_HI"];
                        r2.status = RegisterStatus.Changed;
                        uint newValue = 0;
                        bool result = uint.TryParse((s as TextBox).Text, out newValue);
                        try
                        {
                            // isBacNetSlave here comes from the last page-1 refresh. The unboxing
                            // cast needs ADDR_DIP_BACNET to hold a boxed ushort. A null value
                            // throws NullReferenceException, and the catch then also stores 0xFFFF
                            // in both halves.
                            if ((int)newValue == ((isBacNetSlave && !isIpModule) ? 826128 : 826000) + (ushort)registers["ADDR_DIP_BACNET"].value || !result)
                            {
                                r.value = 0xffff;
                                r2.value = 0xffff;
                            }
                            else
                            {
                                r.value = (ushort)(newValue & 0xffff);
                                // The high half is the value shifted down 16 bits: 900000 = 13 *
                                // 65536 + 48032.
                                r2.value = (ushort)((newValue >> 16) & 0xffff);
                            }
                        }
                        catch
                        {
                            r.value = (ushort)(0xffff);
                            r2.value = (ushort)(0xffff);
                        }
                        registers["BACNET_DEVICE_ID_LO"] = r;
                        registers["BACNET_DEVICE_ID_HI"] = r2;
                    };
                    tlpCOMM.Controls.Add(tbx, 1, rc++);

                    //% "Device type:"
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Protocol Type";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    // Read-only and filled by the refreshes from bits 3-4 of CFG_DIP_SWITCH.
                    tbx = new TextBox();
                    tbx.AutoSize = true;
                    tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tbx.Name = "ProtocolType";
                    tbx.Text = "Unknown";
                    tbx.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbx, 1, rc++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tlpCOMM.Controls.Add(lbl, 0, rc++);
                    tlpCOMM.SetColumnSpan(lbl, 2);
                }
            }

            // === IP Module === 
            if (isBacnetModule)
            {
                TextBox tbx;
                // BACnet IP modules get editable network fields. Their names equal register keys
                // so the shared textBoxEnter and textBoxLeave handlers can find the register by
                // control name.
                if (this.isIpModule)
                {
                    // === network information
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Network Information";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.SetColumnSpan(lbl, 2);
                    tlpCOMM.Controls.Add(lbl, 0, rc++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Ip Address";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    tbx = new Widgets.Components.BackColorChangingTextBox();
                    tbx.AutoSize = true;
                    tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tbx.Name = "IP";
                    tbx.Text = "192.168.1.123";
                    // Placeholder address until page 1 is refreshed. MaxLength 15 fits the longest
                    // dotted IPv4 form, such as 255.255.255.255.
                    tbx.MaxLength = 15;
                    tbx.Enter += textBoxEnter;
                    tbx.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tbx, 1, rc++);

                    // === BACnet UDP Port
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "BACnet UDP Port";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    tbx = new Widgets.Components.BackColorChangingTextBox();
                    tbx.AutoSize = true;
                    tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tbx.Name = "UDP_PORT";
                    tbx.Text = "Unknown";
                    tbx.Enter += textBoxEnter;
                    tbx.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tbx, 1, rc++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Mask";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    tbx = new Widgets.Components.BackColorChangingTextBox();
                    tbx.AutoSize = true;
                    tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tbx.Name = "MASK";
                    tbx.Text = "Unknown";
                    tbx.Enter += textBoxEnter;
                    tbx.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tbx, 1, rc++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Gateway";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    tbx = new Widgets.Components.BackColorChangingTextBox();
                    tbx.AutoSize = true;
                    tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tbx.Name = "GATEWAY";
                    tbx.Text = "Unknown";
                    tbx.Enter += textBoxEnter;
                    tbx.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tbx, 1, rc++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "HTTP Port";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    tbx = new Widgets.Components.BackColorChangingTextBox();
                    tbx.AutoSize = true;
                    tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tbx.Name = "HTTP_PORT";
                    tbx.Text = "Unknown";
                    tbx.Enter += textBoxEnter;
                    tbx.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tbx, 1, rc++);

                    // === Protocol Type
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Protocol Type";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    tbx = new TextBox();
                    tbx.AutoSize = true;
                    tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tbx.Name = "ProtocolType";
                    // Shows the transport type of the BACnet client the module was created with.
                    // It is set once here and is not refreshed.
                    tbx.Text = string.Format("BACnet {0}", this.bacnetClient.Transport.Type.ToString());
                    tbx.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbx, 1, rc++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "RS485 Biasing Resistors";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    CheckBox ccbx = new CheckBox();
                    ccbx.AutoSize = true;
                    ccbx.Enabled = false;
                    ccbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    ccbx.Name = "RS485_BIASING";
                    // Writes a boolean to the RS485_BIASING register named after the control,
                    // whereas the Modbus path sets bit 8 of STOP_BITS. The refreshes read the
                    // value back by comparing its lower-case text with "true".
                    ccbx.CheckedChanged += (s, e) =>
                    {
                        if (silentUpdate)
                        {
                            return;
                        }
                        CheckBox cb = s as CheckBox;
                        if (cb.Checked)
                        {
                            Reg r = registers[cb.Name];
                            r.value = true;
                            r.status = RegisterStatus.Changed;
                            registers[cb.Name] = r;
                        } else
                        {
                            Reg r = registers[cb.Name];
                            r.value = false;
                            r.status = RegisterStatus.Changed;
                            registers[cb.Name] = r;
                        }
                    };

                    tlpCOMM.Controls.Add(ccbx, 1, rc++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    // An empty spacer row after the network block, before the BACnet information
                    // rows.
                    tlpCOMM.Controls.Add(lbl, 0, rc++);
                }

                // === bacnet information
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "BACnet Information";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.SetColumnSpan(lbl, 2);
                tlpCOMM.Controls.Add(lbl, 0, rc++);

                // === BACnet Id
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "BACnet Id";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                // Filled once from bacDevice and read-only here. A new id goes through the Change
                // BACnet ID button below, which calls changeBacnetID.
                TextBox tb = new TextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "BacnetId";
                tb.ReadOnly = true;
                tb.Text = this.bacDevice.device_id.ToString();
                tlpCOMM.Controls.Add(tb, 1, rc++);

                Button btnBacnetID = new Button();
                btnBacnetID.AutoSize = true;
                btnBacnetID.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                btnBacnetID.Name = "changeBacnetId";
                btnBacnetID.Text = "Change BACnet ID";
                btnBacnetID.Click += (s, e) =>
                {
                    changeBacnetID(s, e);
                };
                tlpCOMM.Controls.Add(btnBacnetID, 1, rc++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Baudrate";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                // The rate the device reports through the BAUDRATE property. It is filled only
                // from firmware 5.6, and older firmware gets a notice instead.
                tb = new TextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "baudrateBacnet";
                tb.ReadOnly = true;
                tb.Text = "Unknown";
                tlpCOMM.Controls.Add(tb, 1, rc++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "User Baudrate";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                // Named after the register key, so textBoxLeave stores the typed text unscaled.
                // BACnet holds the full baud rate, unlike the Modbus register, which holds a
                // tenth.
                tbx = new Widgets.Components.BackColorChangingTextBox();
                tbx.AutoSize = true;
                tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbx.Name = "USER_BAUDRATE";
                tbx.Text = "Unknown";
                tbx.Enter += textBoxEnter;
                tbx.Leave += textBoxLeave;
                tlpCOMM.Controls.Add(tbx, 1, rc++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Vendor ID";
                lbl.Name = "vendorId";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                tb = new TextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "deviceVendorId";
                // Fixed read-only texts. No refresh method writes to the vendor boxes.
                tb.Text = "826";
                tb.ReadOnly = true;
                tlpCOMM.Controls.Add(tb, 1, rc++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Vendor Name";
                lbl.Name = "vendorName";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                tb = new TextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "deviceVendorName";
                tb.Text = "Example Controls";
                tb.ReadOnly = true;
                tlpCOMM.Controls.Add(tb, 1, rc++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tlpCOMM.Controls.Add(lbl, 0, rc++);
                tlpCOMM.SetColumnSpan(lbl, 2);
            }

            // Statistics appear for every Modbus module and for wired BACnet modules, that is,
            // every case except BACnet over IP. The box names are the Modbus register keys. On
            // BACnet the refreshes fill the same boxes from VALID_FRAMES, ERROR_FRAMES and
            // TRANSMITTED_FRAMES.
            if (!isIpModule || !isBacnetModule)
            {
                //"Statistics:"
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Statistics";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc++);
                tlpCOMM.SetColumnSpan(lbl, 2);

                //"Received Frames:"
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Received Frames";
                lbl.Name = "ReceivedFrames";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                TextBox tbx = new TextBox();
                tbx.AutoSize = true;
                tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbx.Name = "RECEIVED_FRAMES_COUNTER";
                tbx.Text = "0";
                tbx.ReadOnly = true;
                tlpCOMM.Controls.Add(tbx, 1, rc++);

                // The not-for-us counter exists only in the BACnet map, so its row is added only
                // there.
                if (isBacnetModule)
                {
                    //"Received Frames Not for Us:"
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Received Frames Not For Us";
                    lbl.Name = "receivedFramesNotForUs";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, rc);

                    tbx = new TextBox();
                    tbx.AutoSize = true;
                    tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tbx.Name = "VALID_FRAMES_NOT_FOR_US";
                    tbx.Text = "0";
                    tbx.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbx, 1, rc++);
                }

                //"Error Frames:"
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Error Frames";
                lbl.Name = "ErrorFrames";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                tbx = new TextBox();
                tbx.AutoSize = true;
                tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbx.Name = "ERROR_FRAMES_COUNTER";
                tbx.Text = "0";
                tbx.ReadOnly = true;
                tlpCOMM.Controls.Add(tbx, 1, rc++);

                //"Transmitted Frames:"
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Transmitted Frames";
                lbl.Name = "TransmittedFrames";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, rc);

                tbx = new TextBox();
                tbx.AutoSize = true;
                tbx.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbx.Name = "TRANSMITTED_FRAME_COUNTER";
                tbx.Text = "0";
                tbx.ReadOnly = true;
                tlpCOMM.Controls.Add(tbx, 1, rc++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tlpCOMM.Controls.Add(lbl, 0, rc++);
                tlpCOMM.SetColumnSpan(lbl, 2);
            }

            //"Line:"
            lbl = new Label();
            // The information rows and the reload button are common to all four variants.
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Information";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 0, rc++);
            tlpCOMM.SetColumnSpan(lbl, 2);

            //"Uptime:"
            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Uptime";
            lbl.Name = "LiveTime";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 0, rc);

            // Shows uptime as a TimeSpan string. 90061 seconds displays as 1.01:01:01.
            TextBox tbLiveTime = new TextBox();
            tbLiveTime.AutoSize = true;
            tbLiveTime.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbLiveTime.Name = "LIVE_TIME";
            tbLiveTime.Text = "0";
            tbLiveTime.ReadOnly = true;
            tlpCOMM.Controls.Add(tbLiveTime, 1, rc++);

            //"Firmware Version:"
            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Firmware Version";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 0, rc);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Shows "?.?" until a refresh writes the firmware version; the hardware label below
            // starts the same way.
            lbl.Text = "?.?";
            lbl.Name = "FirmwareVersion";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 1, rc++);

            //Hardware Version:"
            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Hardware Version";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 0, rc);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "?.?";
            lbl.Name = "HARDWARE_VERSION";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 1, rc++);

            Button btn2 = new Button();
            btn2.AutoSize = true;
            btn2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right; ;
            // The serial handlers find this button by name to turn it red with the reload prompt,
            // and its click handler resets that state.
            btn2.Name = "reloadSettings";
            btn2.Text = "Reload Settings";
            btn2.Click += (s, e) =>
            {
                // Offline, the module must first write pending changes. The worker is started and
                // the reload waits until it has finished.
                if (!onlineSwitch.Checked)
                {
                    // Answering No aborts the whole action, so reloadModule is not called and the
                    // red markers stay.
                    if (MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        if (!readWriteWorker.IsBusy)
                        {
                            // The worker posts its completion to the UI thread, and in Windows
                            // Forms IsBusy turns false only when that message is processed.
                            // Application.DoEvents therefore has to run inside the loop, which
                            // checks every 10 ms.
                            this.readWriteWorker.RunWorkerAsync(1);
                            while (readWriteWorker.IsBusy)
                            {
                                Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }
                        }
                        else
                        {
                            // When another operation is running, nothing is written and the reload
                            // is skipped.
                            MessageBox.Show("Another read/write operation in progress. Please try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    } else
                    {
                        MessageBox.Show("Reload module action aborted.", "Abort", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                // Reached when online mode is on, or after the offline write has finished.
                reloadModule();

                // Only TextBox and ComboBox children turn black again. The button and the info
                // label are reset after the loop.
                foreach (object o in tlpCOMM.Controls)
                {
                    if (o is TextBox)
                    {
                        (o as TextBox).ForeColor = System.Drawing.Color.Black;
                    }
                    if (o is ComboBox)
                    {
                        (o as ComboBox).ForeColor = System.Drawing.Color.Black;
                    }
                }
                (s as Button).Text = "Reload Settings";
                (s as Button).ForeColor = System.Drawing.Color.Black;
                (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
            };
            tlpCOMM.Controls.Add(btn2, 1, rc);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Left;
            lbl.Name = "reloadSettingsInfoLabel";
            lbl.Text = string.Empty;
            lbl.ForeColor = System.Drawing.Color.Red;
            // The serial handlers find this label by name to show the reload notice in red, and
            // the reload click clears it.
            tlpCOMM.Controls.Add(lbl, 2, rc++);

            tpCOMM.Controls.Add(tlpCOMM);

            addControl(tc);
        }

        /// <summary>
        /// Shared Enter handler for BACnet text boxes. The control name must equal a key in
        /// registers, or the indexer throws KeyNotFoundException.
        /// </summary>
        private void textBoxEnter(object sender, EventArgs e)
        {
            TextBox s = sender as TextBox;
            Reg r = registers[s.Name];
            r.status = RegisterStatus.Blocked;
            registers[s.Name] = r;
        }
        /// <summary>
        /// Stores the raw text as the value, so typed network settings and the user baud rate reach
        /// the register as strings. It returns during programmatic updates.
        /// </summary>
        private void textBoxLeave(object sender, EventArgs e)
        {
            if (silentUpdate) return;
            TextBox s = sender as TextBox;
            Reg r = registers[s.Name];
            r.status = RegisterStatus.Changed;
            r.value = s.Text;
            registers[s.Name] = r;
        }

        /// <summary>
        /// Refreshes one whole page, writing every control from registers regardless of status,
        /// unlike updateControls, which skips fields whose register is not Unblocked. silentUpdate
        /// is true for the whole run, so change handlers ignore the assignments.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            this.silentUpdate = true;
            Control.ControlCollection cc = getControls().Controls;
            if (!isBacnetModule)
            {
                // The firmware version is the high byte of MODULE_TYPE_VERSION, read as tens and
                // units. A high byte of 0x38 (56) gives 5.6, and a missing value gives 0.0.
                int n = (ushort)(registers["MODULE_TYPE_VERSION"].value ?? (ushort)0) & ~0x00ff;
                n = (n >> 8);
                Version firmwareVersion = new Version($"{n / 10}.{n % 10}");
                // The COV increment is editable only from firmware 5.0.
                for (byte b = 1; b <= noOfUI; b++)
                {
                    (cc.Find(string.Format($"UCI{b}"), true)[0] as TextBox).ReadOnly = (firmwareVersion >= new Version("5.0")) ? false : true;
                }

                switch (page)
                {
                    case 0:
                        if (firmwareVersion >= new Version("5.0"))
                        {
                            // Each special-register key is also a control name (UCI1..UCI8).
                            // Entries with a null value are skipped, so an unread UCI leaves its
                            // box unchanged.
                            foreach (string b in new List<string>(specialRegisters.Keys))
                            {
                                if (specialRegisters[b].value == null)
                                {
                                    continue;
                                }

                                if ((cc.Find(b, true)[0] as TextBox) != null)
                                {
                                    (cc.Find(b, true)[0] as TextBox).Text = specialRegisters[b].value.ToString();
                                }
                            }
                        }
                        for (byte b = 0; b < noOfUI; b++)
                        {
                            (cc.Find(string.Format($"UI{b}State"), true)[0] as SFAR.LED.LED).Active = Convert.ToBoolean((ushort)(registers["UNIVERSAL_INPUT_FLAG"].value ?? (ushort)0) & (1 << (b)));
                            (cc.Find(string.Format($"UI{b}Voltage"), true)[0] as Label).Text =
                                string.Format($"{((ushort)(registers[string.Format($"UI{b}_VOLTAGE")].value ?? (ushort)0)).ToString()} mV");
                            // Masks off bit 7 so the flag set by the dialog's check box does not
                            // affect the sensor lookup: 133 & 0x7f = 5. The (short) unboxing
                            // requires the value to be stored as a boxed short.
                            int sensortypeIndex = ((short)registers[string.Format($"UI{b + 1}_TEMP_CFG")].value & 0x7f);
                            (cc.Find(string.Format($"UI{b}CfgLbl"), true)[0] as Label).Text = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(sensortypeIndex) ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[sensortypeIndex] : UIConfig.SensorTypes.UnknownSensor;
                            // The unit is derived from the masked code and stored per input, so
                            // the temperature text below and the Configure handler use the same
                            // unit.
                            this.universalInputTemperatureUnits[b] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(sensortypeIndex, this.universalInputTemperatureUnits[b]);
                            (cc.Find(string.Format($"UI{b}Temperature"), true)[0] as Label).Text = string.Format($"{((short)(registers[string.Format($"UI{b}_TEMP")].value ?? (short)0) / 10.0)} {this.universalInputTemperatureUnits[b]}");
                            // For sensors in SensorsWith16BitAccuracy on firmware 4.0 or later,
                            // resistance is shown divided by ten with one decimal, so a raw 12345
                            // displays as 1234.5 Ω. Older firmware and other sensors show the raw
                            // whole number.
                            if (UIConfig.SensorTypes.SensorsWith16BitAccuracy.Contains(sensortypeIndex))
                            {
                                // Recomputes the version in the same way as firmwareVersion above.
                                int f = (ushort)(registers["MODULE_TYPE_VERSION"].value ?? (ushort)0) & ~0x00ff;
                                f = (f >> 8);
                                Version fw = new Version($"{f / 10}.{f % 10}");
                                if (fw >= new Version("4.0"))
                                {
                                    (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                        string.Format($"{((uint)(registers[string.Format($"UI{b}_RESISTANCE")].value ?? (uint)0) / 10.0):0.0}" + " Ω");
                                }
                                else
                                {
                                    (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                        string.Format($"{(uint)(registers[string.Format($"UI{b}_RESISTANCE")].value ?? (uint)0)}" + " Ω");
                                }
                            }
                            else
                            {
                                (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                    string.Format($"{(uint)(registers[string.Format($"UI{b}_RESISTANCE")].value ?? (uint)0)}" + " Ω");
                            }
                            (cc.Find(string.Format($"UI{b}Filter"), true)[0] as TextBox).Text =
                                ((ushort)registers[string.Format($"UI{b + 1}_FILTER_CFG")].value).ToString();
                            // Bit b of the resolution mask selects the radio button. Because
                            // silentUpdate is true, these assignments mark nothing Changed.
                            if (Convert.ToBoolean(((ushort)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value) & (1 << b)))
                            {
                                (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                    false;
                                (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                    true;
                            }
                            else
                            {
                                (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                    true;
                                (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                    false;
                            }

                        }
                        break;

                    case 1:
                        // Page 1 depends on CFG_DIP_SWITCH. Without it, only the actual baud rate
                        // is shown, taken from USER_BAUDRATE.
                        if (registers["CFG_DIP_SWITCH"].value != null)
                        {
                            ushort cfgDIPSwitch = (ushort)registers["CFG_DIP_SWITCH"].value;
                            // Bits 0-2 select a fixed baud rate, and 0 falls to the user rate
                            // shown as USER_BAUDRATE * 10. For example, 0x0E & 7 = 6, which shows
                            // 9600 baud.
                            switch (cfgDIPSwitch & 0x7)
                            {
                                case 0x01:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "19200 baud";
                                    break;
                                case 0x02:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "4800 baud";
                                    break;
                                case 0x03:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "57600 baud";
                                    break;
                                case 0x04:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                    "76800 baud";
                                    break;
                                case 0x05:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "38400 baud";
                                    break;
                                case 0x06:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "9600 baud";
                                    break;
                                case 0x07:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "115200 baud";
                                    break;
                                default:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() +
                                        " baud";
                                    break;
                            }
                            // Reset before decoding, so a change away from slave mode is reflected
                            // in this same refresh.
                            isBacNetSlave = false;
                            string cfgProtocolType = "";
                            // Bits 3-4 give the protocol, so 0x0E >> 3 & 3 = 1 means BACnet. Value
                            // 3 also sets isBacNetSlave, which the default-id code below depends
                            // on, so this switch must run first.
                            switch ((cfgDIPSwitch >> 3) & 0x3)
                            {
                                case 0x00:
                                    cfgProtocolType = "Modbus RTU";
                                    break;
                                case 0x01:
                                    cfgProtocolType = "BACnet";
                                    break;
                                case 0x02:
                                    cfgProtocolType = "Modbus ASCII";
                                    break;
                                case 0x03:
                                    cfgProtocolType = (isIpModule) ? "BACnet" : "BACnet SLAVE";
                                    isBacNetSlave = true;
                                    break;
                                default:
                                    cfgProtocolType = "Unknown";
                                    break;
                            }
                            (cc.Find("ProtocolType", true)[0] as TextBox).Text =
                                cfgProtocolType;
                            if (isIpModule)
                            {

                                // Biasing needs firmware 6.0, and older firmware shows it cleared
                                // and disabled. Bit 8 of STOP_BITS is the flag, so 258 shows as
                                // ticked.
                                if (firmwareVersion >= new Version("6.0"))
                                {
                                    (cc.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                    (cc.Find("RS485_BIASING", true)[0] as CheckBox).Checked = (((ushort)registers["STOP_BITS"].value & (1 << 8)) == (1 << 8)) ? true : false;
                                }
                                else
                                {
                                    (cc.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                    (cc.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                }
                            }
                            // Serial framing applies only to the Modbus protocols, detected by the
                            // protocol text. For BACnet the fields are disabled and show the fixed
                            // texts 1, 8, None and 0 without changing the registers.
                            if (cfgProtocolType.Contains("Modbus"))
                            {
                                (cc.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                (cc.Find("databits", true)[0] as ComboBox).Enabled = true;
                                (cc.Find("parity", true)[0] as ComboBox).Enabled = true;
                                (cc.Find("response", true)[0] as TextBox).Enabled = true;

                                // Switches on the value minus one. Values 1 and 2 give index 0 and
                                // 1, and 257 and 258 (bit 8 set) also give 0 and 1. Any other
                                // value leaves the selection unchanged.
                                switch ((ushort)registers["STOP_BITS"].value - 1)
                                {
                                    case 0: (cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["STOP_BITS"].value - 1; break;
                                    case 1: (cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["STOP_BITS"].value - 1; break;
                                    case 256: (cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 0; break;
                                    case 257: (cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 1; break;
                                }
                                (cc.Find("databits", true)[0] as ComboBox).SelectedIndex =
                                    (ushort)registers["DATA_BITS"].value - 7;
                                (cc.Find("parity", true)[0] as ComboBox).SelectedIndex =
                                    (ushort)registers["PARITY_BITS"].value;
                                (cc.Find("response", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY"].value).ToString();
                            }
                            else
                            {
                                (cc.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                                (cc.Find("databits", true)[0] as ComboBox).Enabled = false;
                                (cc.Find("parity", true)[0] as ComboBox).Enabled = false;
                                (cc.Find("response", true)[0] as TextBox).Enabled = false;

                                (cc.Find("stopbits", true)[0] as ComboBox).Text = "1";
                                (cc.Find("databits", true)[0] as ComboBox).Text = "8";
                                (cc.Find("parity", true)[0] as ComboBox).Text = "None";
                                (cc.Find("response", true)[0] as TextBox).Text = "0";
                            }
                        }
                        else
                            (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() +
                                        " baud";

                        // HI << 16 plus LO rebuilds the 32-bit id. 0xFFFFFFFF means no explicit
                        // id, and a default is derived from the DIP address instead. With address
                        // 5, a wired slave shows 826128 + 5 = 826133, an IP slave 826126 + 5 =
                        // 826131 (from ADDR_DIP_BACNET), and any other case 826005.
                        uint newValue = ((uint)(ushort)registers["BACNET_DEVICE_ID_HI"].value << 16) + (ushort)registers["BACNET_DEVICE_ID_LO"].value;
                        if (newValue == 0xffffffff)
                        {
                            if (isBacNetSlave && !isIpModule)
                                (cc.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                            else
                                (cc.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + (ushort)registers[string.Format(isIpModule ? $"ADDR_DIP_BACNET" : $"ADDR_DIP_SWITCH")].value).ToString();
                        }
                        else
                            (cc.Find("BacnetId", true)[0] as TextBox).Text =
                                    newValue.ToString();
                        // Only wired modules have the ModbusAddress box.
                        if (!isIpModule)
                            (cc.Find("ModbusAddress", true)[0] as TextBox).Text =
                                    ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();

                        (cc.Find("baudrate", true)[0] as TextBox).Text =
                                    ((ushort)registers["USER_BAUDRATE"].value).ToString();

                        // Uses the same high-byte split as above, so a high byte of 56 prints 5.6.
                        int m = (ushort)(registers["MODULE_TYPE_VERSION"].value ?? 0) & ~0x00ff;
                        m = (m >> 8);
                        (cc.Find("FirmwareVersion", true)[0] as Label).Text =
                            string.Format($"{m / 10}.{m % 10}");
                        // The hardware version register exists from firmware 5.6 and is printed as
                        // tens.units, so 12 prints 1.2.
                        if (firmwareVersion >= new Version("5.6"))
                        {
                            int hardware_Version = ((ushort)(registers["HARDWARE_VERSION"].value ?? (ushort)0));
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = string.Format($"{hardware_Version / 10}.{hardware_Version % 10}");
                        }
                        else
                        {
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                        }

                        (cc.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text =
                            ((uint)(registers["RECEIVED_FRAMES_COUNTER"].value ?? (uint)0)).ToString();
                        (cc.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text =
                            ((uint)(registers["ERROR_FRAMES_COUNTER"].value ?? (uint)0)).ToString();
                        (cc.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text =
                            ((uint)(registers["TRANSMITTED_FRAME_COUNTER"].value ?? (uint)0)).ToString();
                        // Uptime seconds from two 16-bit halves. HI 1 and LO 20864 give 65536 +
                        // 20864 = 86400 s, printed 1.00:00:00.
                        uint liveTime = ((uint)(ushort)registers["LIVE_TIME_HI"].value << 16) + (ushort)registers["LIVE_TIME_LO"].value;
                        TimeSpan time = TimeSpan.FromSeconds(liveTime);
                        (cc.Find("LIVE_TIME", true)[0] as TextBox).Text = time.ToString();
                        break;

                    default:
                        break;
                }
            }
            else
            {
                string version = (registers["FIRMWARE-VERSION"].value ?? "0.0.0.0").ToString();
                Version presentVersion = new Version(version);
                switch (page)
                {
                    case 0:
                        for (byte b = 0; b < noOfUI; b++)
                        {

                            (cc.Find(string.Format($"UCI{b + 1}"), true)[0] as TextBox).ReadOnly = (presentVersion >= new Version("5.0")) ? false : true;
                            // The COV increment is shown with one decimal, so 0.5 prints as 0.5. A
                            // null value prints 0.0.
                            if (presentVersion >= new Version("5.0"))
                            {
                                float valueFloat = Convert.ToSingle(registers[string.Format($"UCI{b + 1}")].value ?? 0);
                                (cc.Find(string.Format($"UCI{b + 1}"), true)[0] as TextBox).Text = valueFloat.ToString("0.0");
                            }
                            (cc.Find(string.Format($"UI{b}State"), true)[0] as SFAR.LED.LED).Active = (registers[string.Format($"UI{b + 1}_DRY_CONTACT")].value.ToString() == "0") ? false : true;
                            // The BACnet type is looked up unmasked in the BACnet table, unlike
                            // the Modbus code.
                            ushort sensortypeIndex = Convert.ToUInt16(registers[string.Format($"UI{b + 1}_TEMP_CFG")].value.ToString());
                            (cc.Find(string.Format($"UI{b}CfgLbl"), true)[0] as Label).Text = UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(sensortypeIndex) ? UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[sensortypeIndex] : UIConfig.SensorTypes.UnknownSensor;
                            string value = registers[string.Format($"UI{b + 1}")].value.ToString();
                            // The input's engineering units decide which column gets the present
                            // value, and the other two show N/A. Units other than the four listed
                            // leave all three labels as they were.
                            ushort units = Convert.ToUInt16(registers[string.Format($"UI{b + 1}_UNITS")].value.ToString());
                            switch (units)
                            {
                                case (ushort)4: // ohm
                                    (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                        string.Format($"{value}" + " Ω");
                                    (cc.Find(string.Format($"UI{b}Temperature"), true)[0] as Label).Text =
                                        "N/A";
                                    (cc.Find(string.Format($"UI{b}Voltage"), true)[0] as Label).Text =
                                        "N/A";
                                    break;
                                case (ushort)62: // celsius
                                case (ushort)64: // fahrenheit
                                    // Celsius and Fahrenheit share one branch. The unit text is
                                    // taken from the units value, not from the stored per-input
                                    // unit array.
                                    string unit = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromUnits(units);
                                    (cc.Find(string.Format($"UI{b}Temperature"), true)[0] as Label).Text =
                                        string.Format($"{value} {unit}");
                                    (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                        "N/A";
                                    (cc.Find(string.Format($"UI{b}Voltage"), true)[0] as Label).Text =
                                        "N/A";
                                    break;
                                case (ushort)124: // milivolts
                                    (cc.Find(string.Format($"UI{b}Voltage"), true)[0] as Label).Text =
                                        string.Format(value + " mV");
                                    (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                        "N/A";
                                    (cc.Find(string.Format($"UI{b}Temperature"), true)[0] as Label).Text =
                                        "N/A";
                                    break;
                            }

                            (cc.Find(string.Format($"UI{b}Filter"), true)[0] as TextBox).Text =
                                registers[string.Format($"UI{b + 1}_FILTER_CFG")].value.ToString();
                            // 1 means 12 bit, and any other value, including 2, selects 16 bit.
                            if (registers[string.Format($"UI{b + 1}_RESOLUTION")].value.ToString().Equals("1"))
                            {
                                (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                    true;
                                (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                    false;
                            }
                            else
                            {
                                (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                    false;
                                (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                    true;
                            }

                        }
                        break;

                    case 1:
                        // Firmware 5.6 gates the baud rates, hardware version, counters and
                        // network settings. Older firmware locks these boxes and fills them with a
                        // notice. The hardware version is formatted with one decimal and any comma
                        // replaced by a dot, so cultures with a decimal comma still show 1.2.
                        if (presentVersion >= new Version("5.6"))
                        {
                            (cc.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;
                            (cc.Find("baudrateBacnet", true)[0] as TextBox).Text = registers["BAUDRATE"].value.ToString();
                            (cc.Find("USER_BAUDRATE", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',', '.');
                            // Wired modules map the BACnet frame counters onto the boxes named
                            // after the Modbus keys. IP modules instead unlock the network fields
                            // and fill them from registers.
                            if (!isIpModule)
                            {
                                (cc.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["VALID_FRAMES"].value.ToString();
                                (cc.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = registers["VALID_FRAMES_NOT_FOR_US"].value.ToString();
                                (cc.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["ERROR_FRAMES"].value.ToString();
                                (cc.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                            }
                            else
                            {
                                (cc.Find("IP", true)[0] as TextBox).ReadOnly = false;
                                (cc.Find("MASK", true)[0] as TextBox).ReadOnly = false;
                                (cc.Find("GATEWAY", true)[0] as TextBox).ReadOnly = false;
                                (cc.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (cc.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (cc.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                (cc.Find("IP", true)[0] as TextBox).Text = registers["IP"].value.ToString();
                                (cc.Find("MASK", true)[0] as TextBox).Text = registers["MASK"].value.ToString();
                                (cc.Find("GATEWAY", true)[0] as TextBox).Text = registers["GATEWAY"].value.ToString();
                                (cc.Find("HTTP_PORT", true)[0] as TextBox).Text = registers["HTTP_PORT"].value.ToString();
                                (cc.Find("UDP_PORT", true)[0] as TextBox).Text = registers["UDP_PORT"].value.ToString();
                                (cc.Find("RS485_BIASING", true)[0] as CheckBox).Checked = (registers["RS485_BIASING"].value.ToString().ToLower().Equals("true")) ? true : false;
                                // The texts just written are copied into the short-key special
                                // registers (IP, SN, GW, HP, BP), and file loading later copies
                                // them back into the network registers.
                                Reg r = bacnetSpecialRegisters["IP"];
                                r.value = (cc.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = r;
                                r = bacnetSpecialRegisters["SN"];
                                r.value = (cc.Find("MASK", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["SN"] = r;
                                r = bacnetSpecialRegisters["GW"];
                                r.value = (cc.Find("GATEWAY", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["GW"] = r;
                                r = bacnetSpecialRegisters["HP"];
                                r.value = (cc.Find("HTTP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["HP"] = r;
                                r = bacnetSpecialRegisters["BP"];
                                r.value = (cc.Find("UDP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["BP"] = r;
                                r = bacnetSpecialRegisters["IP"];
                                r.value = (cc.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = r;
                            }
                        }
                        else
                        {
                            (cc.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = true;
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                            (cc.Find("baudrateBacnet", true)[0] as TextBox).Text = "Not supported by this firmware";
                            (cc.Find("USER_BAUDRATE", true)[0] as TextBox).Text = "Not supported by this firmware";
                            if (!isIpModule)
                            {
                                (cc.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                            }
                            else
                            {
                                (cc.Find("IP", true)[0] as TextBox).ReadOnly = true;
                                (cc.Find("MASK", true)[0] as TextBox).ReadOnly = true;
                                (cc.Find("GATEWAY", true)[0] as TextBox).ReadOnly = true;
                                (cc.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (cc.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (cc.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                (cc.Find("IP", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("MASK", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("GATEWAY", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("HTTP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("UDP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                            }
                        }
                        TimeSpan ts = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                        (cc.Find("LIVE_TIME", true)[0] as TextBox).Text = ts.ToString();
                        (cc.Find("FirmwareVersion", true)[0] as Label).Text =
                            registers["FIRMWARE-VERSION"].value.ToString();
                        break;

                    default:
                        break;
                }
            }
            // Cleared only after all assignments, so handlers fired by them return early.
            silentUpdate = false;
        }

        /// <summary>
        /// Periodic refresh of one page. Decoding matches updateControlsPageByPage, but each
        /// editable field is written only when its register status is Unblocked, so a field the
        /// user has entered (Blocked) or edited (Changed) is not overwritten by the device value.
        /// Read-only displays such as voltage, LEDs, counters and versions are always refreshed.
        /// </summary>
        protected override void updateControls(int pageId)
        {
            this.silentUpdate = true;
            Control.ControlCollection cc = getControls().Controls;
            if (!isBacnetModule)
            {
                int n = (ushort)(registers["MODULE_TYPE_VERSION"].value ?? (ushort)0) & ~0x00ff;
                n = (n >> 8);
                Version firmwareVersion = new Version($"{n / 10}.{n % 10}");
                switch (pageId)
                {
                    case 0:
                        for (byte b = 0; b < noOfUI; b++)
                        {
                            (cc.Find(string.Format($"UCI{b + 1}"), true)[0] as TextBox).ReadOnly = (firmwareVersion >= new Version("5.0")) ? false : true;
                            // Modbus UCI values sit in specialRegisters. An Unblocked entry must
                            // hold a non-null value here, because ToString is called on it
                            // directly.
                            if (specialRegisters[string.Format($"UCI{b + 1}")].status == RegisterStatus.Unblocked && firmwareVersion >= new Version("5.0"))
                                (cc.Find(string.Format($"UCI{b + 1}"), true)[0] as TextBox).Text = specialRegisters[string.Format($"UCI{b + 1}")].value.ToString();
                            (cc.Find(string.Format($"UI{b}State"), true)[0] as SFAR.LED.LED).Active =
                                Convert.ToBoolean((ushort)(registers["UNIVERSAL_INPUT_FLAG"].value ?? (ushort)0) &
                                                  (1 << (b)));
                            (cc.Find(string.Format($"UI{b}Voltage"), true)[0] as Label).Text =
                                string.Format($"{((ushort)(registers[string.Format($"UI{b}_VOLTAGE")].value ?? (ushort)0)).ToString()} mV");

                            // Same 0x7f mask as the full refresh, so bit 7 does not change the
                            // type shown.
                            int sensortypeIndex = ((short)registers[string.Format($"UI{b + 1}_TEMP_CFG")].value & 0x7f);
                            (cc.Find(string.Format($"UI{b}CfgLbl"), true)[0] as Label).Text = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(sensortypeIndex) ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[sensortypeIndex] : UIConfig.SensorTypes.UnknownSensor;
                            this.universalInputTemperatureUnits[b] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(sensortypeIndex, this.universalInputTemperatureUnits[b]);
                            (cc.Find(string.Format($"UI{b}Temperature"), true)[0] as Label).Text =
                                string.Format($"{((short)(registers[string.Format($"UI{b}_TEMP")].value ?? (short)0) / 10.0)} {this.universalInputTemperatureUnits[b]}");

                            if (UIConfig.SensorTypes.SensorsWith16BitAccuracy.Contains(sensortypeIndex))
                            {
                                int f = (ushort)(registers["MODULE_TYPE_VERSION"].value ?? (ushort)0) & ~0x00ff;
                                f = (f >> 8);
                                Version fw = new Version($"{f / 10}.{f % 10}");
                                if (fw >= new Version("4.0"))
                                {
                                    (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                        string.Format($"{((uint)(registers[string.Format($"UI{b}_RESISTANCE")].value ?? (uint)0) / 10.0):0.0}" + " Ω");
                                }
                                else
                                {
                                    (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                        string.Format($"{(uint)(registers[string.Format($"UI{b}_RESISTANCE")].value ?? (uint)0)}" + " Ω");
                                }
                            }
                            else
                            {
                                (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                    string.Format($"{(uint)(registers[string.Format($"UI{b}_RESISTANCE")].value ?? (uint)0)}" + " Ω");
                            }
                            // The filter text refreshes only while it is not being edited.
                            if (registers[string.Format($"UI{b + 1}_FILTER_CFG")].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format($"UI{b}Filter"), true)[0] as TextBox).Text =
                                    ((ushort)registers[string.Format($"UI{b + 1}_FILTER_CFG")].value).ToString();
                            // One status covers the whole resolution mask. Once any radio change
                            // marks it Changed, none of the eight pairs refreshes until the status
                            // is Unblocked again.
                            if (registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].status ==
                                RegisterStatus.Unblocked)
                            {
                                if (Convert.ToBoolean(((ushort)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value) & (1 << (b))))
                                {
                                    (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                        false;
                                    (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                        true;
                                }
                                else
                                {
                                    (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                        true;
                                    (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                        false;
                                }
                            }
                        }
                        break;

                    case 1:
                        if (registers["CFG_DIP_SWITCH"].value != null)
                        {
                            ushort cfgDIPSwitch = (ushort)registers["CFG_DIP_SWITCH"].value;
                            switch (cfgDIPSwitch & 0x7)
                            {
                                case 0x01:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "19200 baud";
                                    break;
                                case 0x02:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "4800 baud";
                                    break;
                                case 0x03:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "57600 baud";
                                    break;
                                case 0x04:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                       "76800 baud";
                                    break;
                                case 0x05:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "38400 baud";
                                    break;
                                case 0x06:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "9600 baud";
                                    break;
                                case 0x07:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        "115200 baud";
                                    break;
                                default:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                        ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() +
                                        " baud";
                                    break;
                            }
                            isBacNetSlave = false;
                            string cfgProtocolType = "";
                            switch ((cfgDIPSwitch >> 3) & 0x3)
                            {
                                case 0x00:
                                    cfgProtocolType = "Modbus RTU";
                                    break;
                                case 0x01:
                                    cfgProtocolType = "BACnet";
                                    break;
                                case 0x02:
                                    cfgProtocolType = "Modbus ASCII";
                                    break;
                                case 0x03:
                                    // Unlike the full refresh, this one labels value 3 BACnet
                                    // SLAVE on IP modules as well.
                                    cfgProtocolType = "BACnet SLAVE";
                                    isBacNetSlave = true;
                                    break;
                                default:
                                    cfgProtocolType = "Unknown";
                                    break;
                            }
                            (cc.Find("ProtocolType", true)[0] as TextBox).Text =
                                cfgProtocolType;

                            if (isIpModule)
                            {
                                // Biasing follows the STOP_BITS status, because the check box and
                                // the stop-bits combo share that register.
                                if (registers["STOP_BITS"].status == RegisterStatus.Unblocked) {
                                    if (firmwareVersion >= new Version("6.0"))
                                    {
                                        (cc.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                        (cc.Find("RS485_BIASING", true)[0] as CheckBox).Checked = (((ushort)registers["STOP_BITS"].value & (1 << 8)) == (1 << 8)) ? true : false;
                                    }
                                    else
                                    {
                                        (cc.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                        (cc.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                    }
                                }
                            }

                            if (cfgProtocolType.Contains("Modbus"))
                            {
                                (cc.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                (cc.Find("databits", true)[0] as ComboBox).Enabled = true;
                                (cc.Find("parity", true)[0] as ComboBox).Enabled = true;
                                (cc.Find("response", true)[0] as TextBox).Enabled = true;

                                // Each serial field is guarded by its own register's status.
                                // STOP_BITS maps 1/257 to index 0 and 2/258 to index 1, as in the
                                // full refresh.
                                if (registers["STOP_BITS"].status == RegisterStatus.Unblocked) {
                                    switch ((ushort)registers["STOP_BITS"].value - 1)
                                    {
                                        case 0: (cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["STOP_BITS"].value - 1; break;
                                        case 1: (cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["STOP_BITS"].value - 1; break;
                                        case 256: (cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 0; break;
                                        case 257: (cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 1; break;
                                    }
                                }
                                if (registers["DATA_BITS"].status == RegisterStatus.Unblocked)
                                    (cc.Find("databits", true)[0] as ComboBox).SelectedIndex =
                                        (ushort)registers["DATA_BITS"].value - 7;
                                if (registers["PARITY_BITS"].status == RegisterStatus.Unblocked)
                                    (cc.Find("parity", true)[0] as ComboBox).SelectedIndex =
                                        (ushort)registers["PARITY_BITS"].value;
                                if (registers["RESPONSE_DELAY"].status == RegisterStatus.Unblocked)
                                    (cc.Find("response", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY"].value).ToString();
                            }
                            else
                            {
                                (cc.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                                (cc.Find("databits", true)[0] as ComboBox).Enabled = false;
                                (cc.Find("parity", true)[0] as ComboBox).Enabled = false;
                                (cc.Find("response", true)[0] as TextBox).Enabled = false;

                                (cc.Find("stopbits", true)[0] as ComboBox).Text = "1";
                                (cc.Find("databits", true)[0] as ComboBox).Text = "8";
                                (cc.Find("parity", true)[0] as ComboBox).Text = "None";
                                (cc.Find("response", true)[0] as TextBox).Text = "0";
                            }
                        }
                        else
                            (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                    ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() +
                                    " baud";

                        // Applied only to wired modules here, and the derived-id rule runs only
                        // when neither half is being edited.
                        if (!isIpModule)
                        {
                            if (registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked &&
                                registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked)
                            {
                                uint newValue = ((uint)(ushort)registers["BACNET_DEVICE_ID_HI"].value << 16) +
                                            (ushort)registers["BACNET_DEVICE_ID_LO"].value;
                                if (newValue == 0xffffffff)
                                {
                                    // isIpModule is false in this branch, so the slave case adds
                                    // 826128 and the other case adds 826000 to ADDR_DIP_SWITCH.
                                    if (isBacNetSlave)
                                        (cc.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                                    else
                                        (cc.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + (ushort)registers[string.Format(isIpModule ? $"ADDR_DIP_BACNET" : $"ADDR_DIP_SWITCH")].value).ToString();
                                }
                                else
                                    (cc.Find("BacnetId", true)[0] as TextBox).Text =
                                            newValue.ToString();
                            }
                            (cc.Find("ModbusAddress", true)[0] as TextBox).Text =
                                ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                        }

                        // The box receives the stored tenth value, such as 960. Setting Text
                        // raises TextChanged, which updates the echo label to 9600 baud.
                        if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked)
                            (cc.Find("baudrate", true)[0] as TextBox).Text =
                                ((ushort)registers["USER_BAUDRATE"].value).ToString();

                        // Same high-byte version split as the full refresh.
                        int m = (ushort)(registers["MODULE_TYPE_VERSION"].value ?? (ushort)0) & ~0x00ff;
                        m = (m >> 8);
                        (cc.Find("FirmwareVersion", true)[0] as Label).Text =
                            string.Format($"{m / 10}.{m % 10}");
                        if (firmwareVersion >= new Version("5.6"))
                        {
                            int hardware_Version = ((ushort)(registers["HARDWARE_VERSION"].value ?? (ushort)0));
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = string.Format($"{hardware_Version / 10}.{hardware_Version % 10}");
                        }
                        else
                        {
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                        }
                        (cc.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text =
                            ((uint)(registers["RECEIVED_FRAMES_COUNTER"].value ?? (uint)0)).ToString();
                        (cc.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text =
                            ((uint)(registers["ERROR_FRAMES_COUNTER"].value ?? (uint)0)).ToString();
                        (cc.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text =
                            ((uint)(registers["TRANSMITTED_FRAME_COUNTER"].value ?? (uint)0)).ToString();
                        // Uptime is rebuilt as HI << 16 plus LO seconds, as in the full refresh.
                        uint liveTime = ((uint)(ushort)registers["LIVE_TIME_HI"].value << 16) + (ushort)registers["LIVE_TIME_LO"].value;
                        TimeSpan time = TimeSpan.FromSeconds(liveTime);
                        (cc.Find("LIVE_TIME", true)[0] as TextBox).Text = time.ToString();
                        break;

                    default:
                        break;
                }
            }
            else
            {
                string version = (registers["FIRMWARE-VERSION"].value ?? "0.0.0.0").ToString();
                Version presentVersion = new Version(version);
                switch (pageId)
                {
                    case 0:
                        for (byte b = 0; b < noOfUI; b++)
                        {
                            (cc.Find(string.Format($"UCI{b + 1}"), true)[0] as TextBox).ReadOnly = (presentVersion >= new Version("5.0")) ? false : true;
                            // The COV increment refreshes only when firmware allows editing and
                            // the entry is not being edited.
                            if (presentVersion >= new Version("5.0") && registers[string.Format($"UCI{b + 1}")].status == RegisterStatus.Unblocked)
                            {
                                float valueFloat = Convert.ToSingle(registers[string.Format($"UCI{b + 1}")].value ?? 0);
                                (cc.Find(string.Format($"UCI{b + 1}"), true)[0] as TextBox).Text = valueFloat.ToString("0.0");
                            }
                            (cc.Find(string.Format($"UI{b}State"), true)[0] as SFAR.LED.LED).Active = (registers[string.Format($"UI{b + 1}_DRY_CONTACT")].value.ToString() == "0") ? false : true;
                            ushort sensortypeIndex;
                            // The type label refreshes only when UIn_TEMP_CFG is Unblocked, so a
                            // pending Configure change keeps its label until the status returns to
                            // Unblocked.
                            if (registers[string.Format($"UI{b + 1}_TEMP_CFG")].status == RegisterStatus.Unblocked)
                            {
                                sensortypeIndex = Convert.ToUInt16(registers[string.Format($"UI{b + 1}_TEMP_CFG")].value.ToString());
                                (cc.Find(string.Format($"UI{b}CfgLbl"), true)[0] as Label).Text = UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(sensortypeIndex) ? UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[sensortypeIndex] : UIConfig.SensorTypes.UnknownSensor;
                            }
                            string value = registers[string.Format($"UI{b + 1}")].value.ToString();
                            // Units drive the same column choice as in the full refresh. Units
                            // other than 4, 62, 64 and 124 leave the three labels unchanged.
                            ushort units = Convert.ToUInt16(registers[string.Format($"UI{b + 1}_UNITS")].value.ToString());
                            switch (units)
                            {
                                case (ushort)4: // ohm
                                    (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                        string.Format($"{value}" + " Ω");
                                    (cc.Find(string.Format($"UI{b}Temperature"), true)[0] as Label).Text =
                                        "N/A";
                                    (cc.Find(string.Format($"UI{b}Voltage"), true)[0] as Label).Text =
                                        "N/A";
                                    break;
                                case (ushort)62: // celsius
                                case (ushort)64: // fahrenheit
                                    string unit = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromUnits(units);
                                    (cc.Find(string.Format($"UI{b}Temperature"), true)[0] as Label).Text =
                                        string.Format($"{value} {unit}");
                                    (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                        "N/A";
                                    (cc.Find(string.Format($"UI{b}Voltage"), true)[0] as Label).Text =
                                        "N/A";
                                    break;
                                case (ushort)124:
                                    (cc.Find(string.Format($"UI{b}Voltage"), true)[0] as Label).Text =
                                        string.Format(value + " mV");
                                    (cc.Find(string.Format($"UI{b}Resistance"), true)[0] as Label).Text =
                                        "N/A";
                                    (cc.Find(string.Format($"UI{b}Temperature"), true)[0] as Label).Text =
                                        "N/A";
                                    break;
                            }

                            // Filter and resolution are editable, so each is guarded by its own
                            // register's status.
                            if (registers[string.Format($"UI{b + 1}_FILTER_CFG")].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format($"UI{b}Filter"), true)[0] as TextBox).Text =
                                    registers[string.Format($"UI{b + 1}_FILTER_CFG")].value.ToString();
                            if (registers[string.Format($"UI{b + 1}_RESOLUTION")].status == RegisterStatus.Unblocked)
                            {
                                if (registers[string.Format($"UI{b + 1}_RESOLUTION")].value.ToString().Equals("1"))
                                {
                                    (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                        true;
                                    (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                        false;
                                }
                                else
                                {
                                    (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                        false;
                                    (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                        true;
                                }
                            }
                        }
                        break;

                    case 1:
                        if (presentVersion >= new Version("5.6"))
                        {
                            (cc.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;
                            (cc.Find("baudrateBacnet", true)[0] as TextBox).Text = registers["BAUDRATE"].value.ToString();
                            // The user baud box is guarded, while the actual baud box is always
                            // refreshed.
                            if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked)
                                (cc.Find("USER_BAUDRATE", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',','.'); ;
                            if (!isIpModule)
                            {
                                (cc.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["VALID_FRAMES"].value.ToString();
                                (cc.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = registers["VALID_FRAMES_NOT_FOR_US"].value.ToString();
                                (cc.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["ERROR_FRAMES"].value.ToString();
                                (cc.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                            }
                            else
                            {
                                (cc.Find("IP", true)[0] as TextBox).ReadOnly = false;
                                (cc.Find("MASK", true)[0] as TextBox).ReadOnly = false;
                                (cc.Find("GATEWAY", true)[0] as TextBox).ReadOnly = false;
                                (cc.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (cc.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (cc.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                // Each network field is guarded by its own register. The special
                                // registers below still take whatever text the boxes show, edited
                                // or not.
                                if (registers["IP"].status == RegisterStatus.Unblocked)
                                    (cc.Find("IP", true)[0] as TextBox).Text = registers["IP"].value.ToString();
                                if (registers["MASK"].status == RegisterStatus.Unblocked)
                                    (cc.Find("MASK", true)[0] as TextBox).Text = registers["MASK"].value.ToString();
                                if (registers["GATEWAY"].status == RegisterStatus.Unblocked)
                                    (cc.Find("GATEWAY", true)[0] as TextBox).Text = registers["GATEWAY"].value.ToString();
                                if (registers["HTTP_PORT"].status == RegisterStatus.Unblocked)
                                    (cc.Find("HTTP_PORT", true)[0] as TextBox).Text = registers["HTTP_PORT"].value.ToString();
                                if (registers["UDP_PORT"].status == RegisterStatus.Unblocked)
                                    (cc.Find("UDP_PORT", true)[0] as TextBox).Text = registers["UDP_PORT"].value.ToString();
                                if (registers["RS485_BIASING"].status == RegisterStatus.Unblocked)
                                    (cc.Find("RS485_BIASING", true)[0] as CheckBox).Checked = (registers["RS485_BIASING"].value.ToString().ToLower().Equals("true")) ? true : false;
                                Reg r = bacnetSpecialRegisters["IP"];
                                r.value = (cc.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = r;
                                r = bacnetSpecialRegisters["SN"];
                                r.value = (cc.Find("MASK", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["SN"] = r;
                                r = bacnetSpecialRegisters["GW"];
                                r.value = (cc.Find("GATEWAY", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["GW"] = r;
                                r = bacnetSpecialRegisters["HP"];
                                r.value = (cc.Find("HTTP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["HP"] = r;
                                r = bacnetSpecialRegisters["BP"];
                                r.value = (cc.Find("UDP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["BP"] = r;
                                r = bacnetSpecialRegisters["IP"];
                                r.value = (cc.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = r;
                            }
                        }
                        else
                        {
                            (cc.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = true;
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                            (cc.Find("baudrateBacnet", true)[0] as TextBox).Text = "Not supported by this firmware";
                            (cc.Find("USER_BAUDRATE", true)[0] as TextBox).Text = "Not supported by this firmware";
                            if (!isIpModule)
                            {
                                (cc.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                            }
                            else
                            {
                                (cc.Find("IP", true)[0] as TextBox).ReadOnly = true;
                                (cc.Find("MASK", true)[0] as TextBox).ReadOnly = true;
                                (cc.Find("GATEWAY", true)[0] as TextBox).ReadOnly = true;
                                (cc.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (cc.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (cc.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                (cc.Find("IP", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("MASK", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("GATEWAY", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("HTTP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("UDP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                            }
                        }
                        // UP-TIME seconds become a TimeSpan, with null read as 0.
                        TimeSpan ts = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                        (cc.Find("LIVE_TIME", true)[0] as TextBox).Text =
                            ts.ToString();

                        (cc.Find("FirmwareVersion", true)[0] as Label).Text =
                            registers["FIRMWARE-VERSION"].value.ToString();
                        break;

                    default:
                        break;
                }
            }
            silentUpdate = false;
        }

        /// <summary>
        /// Copies the Modbus controls back into registers without changing their status: filters,
        /// the resolution mask rebuilt from the 16-bit buttons, user baud, stop bits, data bits,
        /// parity and response delay. Numbers that fail to parse become 0. BACnet modules store
        /// edits through their handlers, so nothing happens for them.
        /// </summary>
        protected override void readControls()
        {
            if (!isBacnetModule)
            {
                Control.ControlCollection cc = getControls().Controls;
                Reg r;
                ushort uiSwitchRegValue = 0;
                for (byte b = 0; b < noOfUI; b++)
                {
                    r = registers[string.Format($"UI{b + 1}_FILTER_CFG")];
                    ushort newValue = 0;
                    // An unparsable filter becomes 0.
                    ushort.TryParse((cc.Find(string.Format($"UI{b}Filter"), true)[0] as TextBox).Text, out newValue);
                    r.value = newValue;
                    registers[string.Format($"UI{b + 1}_FILTER_CFG")] = r;
                    if ((cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked)
                    {
                        uiSwitchRegValue |= (ushort)(1 << b);
                    }
                }
                // The mask is rebuilt from scratch, so 16 bit on inputs 0 and 7 gives 1 + 128 =
                // 129.
                r = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                r.value = uiSwitchRegValue;
                registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = r;

                r = registers["USER_BAUDRATE"];
                ushort bdNewValue = 0;
                // The box holds the tenth value, so "960" stores 960. Text that is not a ushort,
                // such as 9600000, stores 0.
                ushort.TryParse((cc.Find("baudrate", true)[0] as TextBox).Text, out bdNewValue);
                r.value = bdNewValue;
                registers["USER_BAUDRATE"] = r;

                r = registers["STOP_BITS"];
                // Rebuilt from the combo index, keeping a biasing bit 8 held in STOP_BITS.
                r.value = (ushort)(((cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex + 1) | (Convert.ToUInt16(r.value) & (1 << 8)));
                registers["STOP_BITS"] = r;
                // Data-bits index 0 or 1 becomes 7 or 8, and the parity index is stored as is.
                r = registers["DATA_BITS"];
                r.value = (ushort)((cc.Find("databits", true)[0] as ComboBox).SelectedIndex + 7);
                registers["DATA_BITS"] = r;
                r = registers["PARITY_BITS"];
                r.value = (ushort)(cc.Find("parity", true)[0] as ComboBox).SelectedIndex;
                registers["PARITY_BITS"] = r;

                r = registers["RESPONSE_DELAY"];
                ushort resValue = 0;
                ushort.TryParse((cc.Find("response", true)[0] as TextBox).Text, out resValue);
                r.value = resValue;
                registers["RESPONSE_DELAY"] = r;
            }
        }

        /// <summary>
        /// Shows values loaded from a file. The file may come from either transport, so values are
        /// converted between Modbus and BACnet encodings when the flag and the current module type
        /// differ. silentUpdate is cleared in the finally block, also for the pages that return.
        /// </summary>
        protected override void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page)
        {
            this.silentUpdate = true;
            try
            {
            Control.ControlCollection cc = getControls().Controls;
            // On Modbus modules, page 0 covers the inputs, page 1 the serial settings and BACnet
            // id, and page 2 the IP special registers.
            if (!isBacnetModule)
            {
                switch (page)
                {
                    case 0:
                        // A file saved from a BACnet device holds one resolution register per
                        // input, set to 1 or 2. They are folded into the Modbus mask: inputs 1 and
                        // 4 at 2 give bits 0 and 3, i.e. 9. The mask is marked Changed so it is
                        // written.
                        if (!fileLoadedFromModbusDevice) {
                            ushort uiSwitchRegValue = 0;
                            for (byte b = 1; b <= noOfUI; b++)
                            {
                                if (Convert.ToUInt16(registers[string.Format($"UI{b}_RESOLUTION")].value) == 2)
                                {
                                    uiSwitchRegValue |= (ushort)(0x1 << (b - 1));
                                }
                            }
                            Reg r = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                            r.value = uiSwitchRegValue;
                            r.status = RegisterStatus.Changed;
                            registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = r;
                        }

                        for (byte b = 0; b < noOfUI; b++)
                        {
                            // The stored value is parsed through ToString, so it may be any
                            // numeric type. From a BACnet file it is first converted to the Modbus
                            // code and marked Changed.
                            ushort sensortypeIndex = Convert.ToUInt16(registers[string.Format($"UI{b + 1}_TEMP_CFG")].value.ToString());
                            if (!fileLoadedFromModbusDevice)
                            {
                                Reg r2 = registers[string.Format($"UI{b + 1}_TEMP_CFG")];
                                sensortypeIndex = ConvertBacnetUICfgToModbus(sensortypeIndex);
                                r2.value = sensortypeIndex;
                                r2.status = RegisterStatus.Changed;
                                registers[string.Format($"UI{b + 1}_TEMP_CFG")] = r2;
                            }
                            // Bit 7 is masked before the table lookup, as in the refreshes.
                            int realValue = Convert.ToUInt16(registers[string.Format($"UI{b + 1}_TEMP_CFG")].value.ToString()) & 0x7F; 
                            (cc.Find(string.Format($"UI{b}CfgLbl"), true)[0] as Label).Text = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(realValue) ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[realValue] : UIConfig.SensorTypes.UnknownSensor;
                            this.universalInputTemperatureUnits[b] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(realValue, this.universalInputTemperatureUnits[b]);
                            (cc.Find(string.Format($"UI{b}Temperature"), true)[0] as Label).Text = string.Format($"{((short)(registers[string.Format($"UI{b}_TEMP")].value ?? (short)0) / 10.0)} {this.universalInputTemperatureUnits[b]}");
                            (cc.Find(string.Format($"UI{b}Filter"), true)[0] as TextBox).Text =
                                    registers[string.Format($"UI{b + 1}_FILTER_CFG")].value.ToString();
                            // The mask is parsed through ToString here, so it may come from the
                            // file in any numeric type.
                            if (Convert.ToBoolean(Convert.ToUInt16(registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value.ToString()) & (1 << b)))
                            {
                                (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                    false;
                                (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                    true;
                            }
                            else
                            {
                                (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                    true;
                                (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                    false;
                            }
                        }
                        // Special registers that have values, the UCI entries on this page, are
                        // copied into the boxes of the same names.
                        foreach (string s in new List<string>(specialRegisters.Keys))
                        {
                            if (specialRegisters[s].value == null)
                            {
                                continue;
                            }

                            if ((cc.Find(s, true)[0] as TextBox) != null)
                            {
                                (cc.Find(s, true)[0] as TextBox).Text = specialRegisters[s].value.ToString();
                            }
                        }
                        return;
                    case 1:
                        // Only a Modbus file carries serial settings. The low byte of STOP_BITS
                        // gives the index (258 & 0xff = 2, so index 1), data bits minus 7 gives
                        // the data-bits index, and parity is used as the index. From a BACnet file
                        // the fields are disabled and show defaults, and BacnetId shows 826000.
                        if (fileLoadedFromModbusDevice)
                        {
                            (cc.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                            (cc.Find("databits", true)[0] as ComboBox).Enabled = true;
                            (cc.Find("parity", true)[0] as ComboBox).Enabled = true;
                            (cc.Find("response", true)[0] as TextBox).Enabled = true;
                            (cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex =
                                (Convert.ToUInt16(registers["STOP_BITS"].value.ToString()) & 0xff) - 1;
                            (cc.Find("databits", true)[0] as ComboBox).SelectedIndex =
                                Convert.ToUInt16(registers["DATA_BITS"].value.ToString()) - 7;
                            (cc.Find("parity", true)[0] as ComboBox).SelectedIndex =
                                Convert.ToUInt16(registers["PARITY_BITS"].value.ToString());
                            (cc.Find("response", true)[0] as TextBox).Text =
                                registers["RESPONSE_DELAY"].value.ToString();
                            // Uses Convert.ToUInt16 rather than unboxing, so halves read from a
                            // file in any numeric type are accepted. The derived-id rule matches
                            // the refreshes.
                            uint newValue = ((uint)Convert.ToUInt16(registers["BACNET_DEVICE_ID_HI"].value) << 16) + Convert.ToUInt16(registers["BACNET_DEVICE_ID_LO"].value);
                            if (newValue == 0xffffffff)
                            {
                                if (isBacNetSlave && !isIpModule)
                                    (cc.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)Convert.ToUInt16(registers["ADDR_DIP_SWITCH"].value.ToString())).ToString();
                                else
                                    (cc.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + Convert.ToUInt16(registers[string.Format(isIpModule ? $"ADDR_DIP_BACNET" : $"ADDR_DIP_SWITCH")].value.ToString())).ToString();
                            }
                            else
                                (cc.Find("BacnetId", true)[0] as TextBox).Text =
                                        newValue.ToString();
                        }
                        else
                        {
                            (cc.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                            (cc.Find("databits", true)[0] as ComboBox).Enabled = false;
                            (cc.Find("parity", true)[0] as ComboBox).Enabled = false;
                            (cc.Find("response", true)[0] as TextBox).Enabled = false;

                            (cc.Find("stopbits", true)[0] as ComboBox).Text = "1";
                            (cc.Find("databits", true)[0] as ComboBox).Text = "8";
                            (cc.Find("parity", true)[0] as ComboBox).Text = "None";
                            (cc.Find("response", true)[0] as TextBox).Text = "0";
                            (cc.Find("BacnetId", true)[0] as TextBox).Text = "826000";
                        }
                        // A BACnet file holds the full baud rate, while the Modbus register holds
                        // a tenth. 9600 from the file becomes 960 and is marked Changed, and
                        // integer division drops any remainder, so 9601 also gives 960.
                        int value = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());
                        if (!fileLoadedFromModbusDevice)
                        {
                            value = value / 10;
                            Reg r = registers["USER_BAUDRATE"];
                            r.value = value;
                            r.status = RegisterStatus.Changed;
                            registers["USER_BAUDRATE"] = r;
                        }
                        (cc.Find("baudrate", true)[0] as TextBox).Text =
                            registers["USER_BAUDRATE"].value.ToString();
                        return;
                    // Page 2 has no case in the other update methods. For IP modules, each special
                    // register with a value, other than UCI and ACI entries, goes into the control
                    // of the same name: as text, or as a check box ticked when the value is "1".
                    case 2:
                        if (isIpModule)
                        {
                            foreach (string s in specialRegisters.Keys)
                            {
                                if (specialRegisters[s].value == null)
                                {
                                    continue;
                                }

                                if (s.StartsWith("UCI") || s.StartsWith("ACI"))
                                {
                                    continue;
                                }

                                if ((cc.Find(s, true)[0] as TextBox) != null)
                                {
                                    (cc.Find(s, true)[0] as TextBox).Text = specialRegisters[s].value.ToString();
                                }
                                else if ((cc.Find(s, true)[0] as CheckBox) != null)
                                {
                                    (cc.Find(s, true)[0] as CheckBox).Checked = (specialRegisters[s].value.ToString().Equals("1")) ? true : false;
                                }
                            }
                            // For a BACnet file, the controls named MP, CT and RT get the fixed
                            // texts 502, 1000 and 1000 when they are found as text boxes.
                            if (!fileLoadedFromModbusDevice)
                            {
                                if ((cc.Find("MP", true)[0] as TextBox) != null)
                                    (cc.Find("MP", true)[0] as TextBox).Text = "502";
                                if ((cc.Find("CT", true)[0] as TextBox) != null)
                                    (cc.Find("CT", true)[0] as TextBox).Text = "1000";
                                if ((cc.Find("RT", true)[0] as TextBox) != null)
                                    (cc.Find("RT", true)[0] as TextBox).Text = "1000";
                            }
                        }
                        return;
                        default:
                        break;
                }
            }
            else
            {
                // On BACnet modules, page 0 converts a Modbus file's types and resolution mask,
                // and page 1 converts the baud rate and restores the network registers.
                switch (page)
                {
                    case 0:
                        for (byte b = 0; b < noOfUI; b++)
                        {
                            ushort sensortypeIndex = Convert.ToUInt16(registers[string.Format($"UI{b + 1}_TEMP_CFG")].value.ToString());
                            // A Modbus file's code is converted to a BACnet multi-state value and
                            // marked Changed. The label then uses the BACnet table.
                            if (fileLoadedFromModbusDevice)
                            {                                
                                Reg r2 = registers[string.Format($"UI{b + 1}_TEMP_CFG")];
                                sensortypeIndex = ConvertModbusUICfgToBacnet(sensortypeIndex);
                                r2.value = sensortypeIndex;
                                r2.status = RegisterStatus.Changed;
                                registers[string.Format($"UI{b + 1}_TEMP_CFG")] = r2;
                            }
                            (cc.Find(string.Format($"UI{b}CfgLbl"), true)[0] as Label).Text = UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(sensortypeIndex) ? UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[sensortypeIndex] : UIConfig.SensorTypes.UnknownSensor;
                            // The unit comes from the converted value. The temperature shows 0
                            // with that unit, since no reading is taken here.
                            this.universalInputTemperatureUnits[b] = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromRegisterValue(sensortypeIndex, this.universalInputTemperatureUnits[b]);
                            (cc.Find(string.Format($"UI{b}Temperature"), true)[0] as Label).Text = "0 " + this.universalInputTemperatureUnits[b];
                            (cc.Find(string.Format($"UI{b}Filter"), true)[0] as TextBox).Text =
                                    registers[string.Format($"UI{b + 1}_FILTER_CFG")].value.ToString();
                            // Only a BACnet file supplies UCIn in registers, and Convert.ToSingle
                            // reads null as 0.
                            if (!fileLoadedFromModbusDevice)
                            {
                                float valueFloat = Convert.ToSingle(registers[string.Format($"UCI{b + 1}")].value);
                                (cc.Find(string.Format($"UCI{b + 1}"), true)[0] as TextBox).Text = valueFloat.ToString("0.0");
                            }
                            // switch
                            if (fileLoadedFromModbusDevice)
                            {
                                // A Modbus file's mask is split into per-input values: bit b set
                                // gives 2 (16 bit) and clear gives 1. With mask 9, inputs 1 and 4
                                // get 2 and the others 1, each marked Changed so it is written.
                                Reg r = registers[string.Format($"UI{b + 1}_RESOLUTION")];
                                r.value = ((int)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value & (1 << b)) == (1 << b) ? 2 : 1;
                                r.status = RegisterStatus.Changed;
                                registers[string.Format($"UI{b + 1}_RESOLUTION")] = r;

                                if (registers[string.Format($"UI{b + 1}_RESOLUTION")].value.ToString().Equals("2"))
                                {
                                    (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                        false;
                                    (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                        true;
                                }
                                else
                                {
                                    (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                        true;
                                    (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                        false;
                                }
                            }
                            else {
                                // From a BACnet file, the stored 1 or 2 is shown directly.
                                if (registers[string.Format($"UI{b + 1}_RESOLUTION")].value.ToString() == "1")
                                {
                                    (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                        true;
                                    (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                        false;
                                }
                                else
                                {
                                    (cc.Find(string.Format($"UI{b}Resolution12"), true)[0] as RadioButton).Checked =
                                        false;
                                    (cc.Find(string.Format($"UI{b}Resolution16"), true)[0] as RadioButton).Checked =
                                        true;
                                }
                            }
                        }
                        return;
                    case 1:
                        // The reverse of the Modbus case: a Modbus file's tenth value is
                        // multiplied by ten, so 960 becomes 9600, and is marked Changed.
                        int userBaudrate = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());
                        if (fileLoadedFromModbusDevice)
                        {
                            userBaudrate = userBaudrate * 10;
                            Reg r = registers["USER_BAUDRATE"];
                            r.value = userBaudrate;
                            r.status = RegisterStatus.Changed;
                            registers["USER_BAUDRATE"] = r;
                        }
                        (cc.Find("USER_BAUDRATE", true)[0] as TextBox).Text =
                            userBaudrate.ToString();

                        // The network registers are filled from the file's short-key special
                        // registers (IP, SN, GW, HP, BP), marked Changed so they are written, and
                        // then shown in the boxes.
                        if (isIpModule)
                        {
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
                            (cc.Find("IP", true)[0] as TextBox).Text = bacnetSpecialRegisters["IP"].value.ToString();
                            (cc.Find("MASK", true)[0] as TextBox).Text = bacnetSpecialRegisters["SN"].value.ToString();
                            (cc.Find("GATEWAY", true)[0] as TextBox).Text = bacnetSpecialRegisters["GW"].value.ToString();
                            (cc.Find("HTTP_PORT", true)[0] as TextBox).Text = bacnetSpecialRegisters["HP"].value.ToString();
                            (cc.Find("UDP_PORT", true)[0] as TextBox).Text = bacnetSpecialRegisters["BP"].value.ToString();
                        }
                        return;
                    default:
                        break;
                }
            }
            }
            finally
            {
                silentUpdate = false;
            }
        }
    }
}
