/*
 * Defines the register map and the Windows Forms editing interface for one I/O module type,
 * reached through a Modbus, TCP or USB connection or as a BACnet device. The Modbus, TCP and
 * BACnet constructors fill the inherited registers dictionary (CreateRegisters or
 * CreateBacnetObjects) and then build a tabbed panel (CreateControls). The event handlers of that
 * panel write edited values back into registers, marking a register Blocked while its field has
 * focus and Changed once a value is stored. updateControlsPageByPage and updateControls copy
 * register values into the controls of one tab page, and readControls copies every editable
 * control back into registers in one pass. Controls and registers are linked only through name
 * strings such as DI0Counter and DI0_COUNTER, so renaming either side breaks the lookups.
 */
using System;
using System.IO.BACnet;
using System.Windows.Forms;
using SFAR.LED;

namespace MixConfigurator.Modules {
    /// <summary>
    /// Subclass of Module that supplies the register table, the tab-page controls and the copying
    /// between them for this module type. The inherited registers dictionary, the silentUpdate
    /// flag, currentPage, getControls, createPanel and addControl carry the shared state between
    /// these steps.
    /// </summary>
    public class ModuleAAC20 : Module {

        #region Class Variables

        /// <summary>
        /// Chooses which of the two layouts every later method builds and reads. False gives the
        /// seven I/O and settings tabs backed by Modbus-style registers; true gives the single
        /// read-only device tab backed by CreateBacnetObjects. Only the BACnet constructor sets it,
        /// and it must be set before CreateControls runs, because that method branches on it once
        /// and the resulting tab layout is fixed afterwards.
        /// </summary>
        protected bool isBacnetModule = false;
        /// <summary>
        /// Device instance number copied from the BacNode in the BACnet constructor.
        /// CreateBacnetObjects uses it to address the device object whose firmware revision is
        /// read; it stays 0 for the other constructors.
        /// </summary>
        protected uint bacnetId = 0;

        /// <summary>
        /// Channel counts used as loop bounds for register creation, control creation and bitmask
        /// building. Each bitmask is packed into a ushort with 1 &lt;&lt; i, so a count above 16
        /// would not fit. The register addresses in CreateRegisters are also laid out for these
        /// exact counts; for example the eight universal-input resistance pairs end at 117, just
        /// before the analog output values at 120.
        /// </summary>
        protected int noOfDI = 4;
        protected int noOfUI = 8;
        protected int noOfAO = 6;
        protected int noOfDO = 4;

        #endregion Class Variables

        #region Class Construction

        /// <summary>
        /// Register-based construction over a Modbus link: the register table is filled first and
        /// the tab controls built second, both sized by the counts declared above.
        /// </summary>
        public ModuleAAC20(byte addr, Communication.Modbus mb)
            : base(addr, mb) {

            CreateRegisters();   // Add registers to the registers array
            CreateControls();    // Add controls to the control array
        }

        /// <summary>
        /// USB construction runs only the base constructor; neither CreateRegisters nor
        /// CreateControls is called from this overload.
        /// </summary>
        public ModuleAAC20(Communication.USB usb)
            : base(usb) { }

        /// <summary>
        /// Same sequence as the Modbus overload, but over a TCP link with a device address.
        /// </summary>
        public ModuleAAC20(byte addr, Communication.TCP tcp)
            : base(addr, tcp) {

            CreateRegisters();   // Add registers to the registers array
            CreateControls();    // Add controls to the control array
        }

        /// <summary>
        /// BACnet construction sets the flag and device id before anything else, because
        /// CreateBacnetObjects reads bacnetId and CreateControls branches on isBacnetModule. The
        /// Modbus-style register table is not created in this mode, so only the FIRMWARE-VERSION
        /// entry exists.
        /// </summary>
        public ModuleAAC20(BacNode bn, BacnetClient comm) : base(bn, comm) {

            isBacnetModule = true;
            bacnetId = bn.device_id;

            CreateBacnetObjects();
            CreateControls();
        }

        #endregion Class Construction

        #region Module Meta Data

        /// <summary>
        /// Static, so the type number can be read without an instance of the module.
        /// </summary>
        public static Byte getId() {
            return 100;
        }

        public override string getName() {
            return "AAC20";
        }

        /// <summary>
        /// Returns the same text as getName, but from a static member.
        /// </summary>
        public static string getStaticString() {
            return "AAC20";
        }

        #endregion Module Meta Data

        /// <summary>
        /// Fills the inherited registers dictionary with every Modbus-style value the tabs display
        /// or edit. Each Reg gets two numbers, a size, an access type, an initial value and a flag;
        /// the second number advances by 2 for u32 entries, so it behaves as a 16-bit register
        /// address and a 32-bit value spans two of them. The string keys are reused verbatim by the
        /// handlers, both update methods and readControls, so a key changed here must be changed in
        /// every lookup below.
        /// </summary>
        protected void CreateRegisters() {

            // Same for all programs
            // ====================================
            // rw -> read write
            // ro -> read only
            registers.Add("MODULE_TYPE_VERSION", new Reg(6, 0,      Module.RegisterSize.u16, RegisterType.RO, (ushort)0 , false));
            // UPTIME is a u32 that the information page passes to TimeSpan.FromSeconds, turning it
            // into days, hours, minutes and seconds.
            registers.Add("UPTIME"             , new Reg(6, 3,      Module.RegisterSize.u32, RegisterType.RO, (uint)0   , false));
            registers.Add("HARDWARE_VERSION"   , new Reg(6, 1,      Module.RegisterSize.u16, RegisterType.RO, (ushort)0 , false));

            registers.Add("MODBUS_ADDRESS"     , new Reg(4, 2, Module.RegisterSize.u16, RegisterType.RW, 0U, false));

            // Module dependent
            // ====================================
            registers.Add("DIGITAL_INPUT"        , new Reg( 0, 15, RegisterSize.u16, RegisterType.RO, null, false));
            // Input state registers are bitmasks: bit i of DIGITAL_INPUT drives the LED of digital
            // input i and bit i of UNIVERSAL_INPUT_FLAG the LED of universal input i.
            // DIGITAL_OUTPUT and ANALOG_OUTPUT_FLAG use the same bit-per-channel layout for the
            // output toggle buttons, and their values are rebuilt from all toggles whenever one
            // changes.
            registers.Add("UNIVERSAL_INPUT_FLAG" , new Reg( 2, 16, RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("DIGITAL_OUTPUT"       , new Reg( 1, 17, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("ANALOG_OUTPUT_FLAG"   , new Reg( 3, 18, RegisterSize.u16, RegisterType.RW, null, false));
            // Bit i requests a counter reset for digital input i; the reset buttons rebuild the
            // whole mask from all four buttons whenever any one of them changes.
            registers.Add("COUNTER_RESET_FLAG"   , new Reg( 0, 21, RegisterSize.u16, RegisterType.RW, null, false));

            // Each 32-bit counter spans two addresses: DI0 at 22, DI1 at 24, DI2 at 26 and DI3 at
            // 28.
            for (int i = 0; i < noOfDI; ++i) {
                registers.Add("DI"+i+"_COUNTER"           , new Reg( 0, 22 + 2*i, RegisterSize.u32, RegisterType.RW, null, false));
            }

            // Per universal input: voltage at 86 + i, signed temperature at 94 + i and a 32-bit
            // resistance at 102 + 2i, so input 3 uses 89, 97 and 108–109.
            for (int i = 0; i < noOfUI; ++i) {
                registers.Add("UI" + i + "_VOLTAGE"       , new Reg( 2, 86 + i, RegisterSize.u16, RegisterType.RO, null, false));
                registers.Add("UI" + i + "_TEMP"          , new Reg( 2, 94 + i, RegisterSize.s16, RegisterType.RO, null, false));
                registers.Add("UI" + i + "_RESISTANCE"    , new Reg( 2, 102 + 2*i, RegisterSize.u32, RegisterType.RO, null, false));
            }

            // Live analog output values at 120–125; the value boxes on the analog page read and
            // write these.
            for (int i = 0; i < noOfAO; ++i) {
                registers.Add("AO" + i + "_VALUE"         , new Reg( 3, 120 + i, RegisterSize.u16, RegisterType.RW, null, false));
            }

            // COM1 serial settings. The combo boxes store encoded values here: stop bits 1 or 2,
            // data bits 7 or 8, parity as the list index 0–4 and Modbus type 0 or 1. The baud
            // register holds the number typed by the user, which the page multiplies by 10 for the
            // label beside it.
            registers.Add("BOUD_RATE"      , new Reg( 4, 135, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("STOP_BITS"      , new Reg( 4, 136, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("DATA_BITS"      , new Reg( 4, 137, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("PARITY_BITS"    , new Reg( 4, 138, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("RESPONSE_DELAY" , new Reg( 4, 139, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("MODBUS_TYPE"    , new Reg( 4, 141, RegisterSize.u16, RegisterType.RW, 0U, false));

            // Both watchdog times share the address 140 and differ only in their first number; the
            // digital and analog pages each bind one of them.
            registers.Add("WATCHDOG_TIME_CFG_DO" , new Reg( 1, 140, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("WATCHDOG_TIME_CFG_AO" , new Reg( 3, 140, RegisterSize.u16, RegisterType.RW, null, false));

            // COM2 mirrors the COM1 settings at addresses 8–13 under keys ending in 2, and the
            // COM2 page uses the same encodings as COM1.
            registers.Add("BOUD_RATE2"      , new Reg( 5, 8, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("STOP_BITS2"      , new Reg( 5, 9, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("DATA_BITS2"      , new Reg( 5, 10, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("PARITY_BITS2"    , new Reg( 5, 11, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("RESPONSE_DELAY2" , new Reg( 5, 12, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("MODBUS_TYPE2"    , new Reg( 5, 13, RegisterSize.u16, RegisterType.RW, 0U, false));

            // Power-up defaults: one bitmask each for digital and analog outputs, then per-output
            // analog values at 144–149.
            registers.Add("DIGITAL_OUTPUT_STATEONPOWERUP"       , new Reg( 1, 142, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("ANALOG_OUTPUT_FLAG_STATEONPOWERUP"   , new Reg( 3, 143, RegisterSize.u16, RegisterType.RW, null, false));

            for (int i = 0; i < noOfAO; ++i) {
                registers.Add("AO" + i + "_VALUE_ONPOWERUP"     , new Reg( 3, 144 + i, RegisterSize.u16, RegisterType.RW, null, false));
            }

            // UI{i}_TEMP_CFG holds the sensor type code chosen in the Configure dialog; its
            // initial value 1 matches the initial label text of the Actual Type column. The update
            // methods mask it with 0x7F to index the name table, and bit 7 is a flag added by the
            // dialog's checkbox. UI{i}_FILTER_CFG holds the number typed in the Filter column.
            for (int i = 0; i < noOfUI; ++i) {
                registers.Add("UI" + i + "_TEMP_CFG"        , new Reg( 2, 150 + i, RegisterSize.s16, RegisterType.RW, 1U, false));
                registers.Add("UI" + i + "_FILTER_CFG"      , new Reg( 2, 158 + i, RegisterSize.u16, RegisterType.RW, null, false));
            }

            // Bit i set means universal input i uses the 16 bit setting and clear means 12 bit,
            // matching the two radio buttons in the Resolution column.
            registers.Add("UNIVERSAL_INPUT_RESOLUTION_FLAG"  , new Reg( 2, 166, RegisterSize.u16, RegisterType.RW, null, false));

            // Analog output mode codes. The value is the Configure dialog's list index, and the
            // low 3 bits pick the text shown under Actual Type, so code 3 shows PWM 100Hz.
            for (int i = 0; i < noOfAO; ++i) {
                registers.Add("AO" + i + "_CFG"     , new Reg( 3, 167 + i, RegisterSize.u16, RegisterType.RW, 0U, false));
            }
        }

        /// <summary>
        /// BACnet mode keeps a single entry: the read-only firmware revision property of the device
        /// object identified by bacnetId. This Reg overload takes the object id and property
        /// instead of addresses, with access type before size. The key FIRMWARE-VERSION is what
        /// both update methods look up for the single BACnet tab.
        /// </summary>
        protected void CreateBacnetObjects() {

            // Info
            registers.Add("FIRMWARE-VERSION", new Reg(
                0,

                new BacnetObjectId(
                    BacnetObjectTypes.OBJECT_DEVICE,
                    bacnetId
                ),

                BacnetPropertyIds.PROP_FIRMWARE_REVISION,

                RegisterType.RO,
                RegisterSize.u16,

                null,
                false
            ));
        }

        /// <summary>
        /// Builds the whole UI: createPanel first, then one TabControl holding either seven
        /// register-backed pages or a single BACnet page, and finally addControl. The order in
        /// which pages are added fixes their indices, and those are the page numbers the update
        /// switches expect: 0 digital inputs, 1 digital outputs, 2 universal inputs, 3 analog
        /// outputs, 4 COM1, 5 COM2, 6 information. Every control read later gets a unique Name,
        /// because all lookups go through Controls.Find by name with searchAllChildren true and
        /// take element [0].
        /// </summary>
        protected void CreateControls() {

            // Add the TabControl instance
            // ********************************************
            createPanel();

            // The TabControl fills the panel created by createPanel; every page below is added to
            // it.
            TabControl tc = new TabControl();
            tc.Name = "TabControl";
            tc.Dock = DockStyle.Fill;
            // currentPage stores the selected tab index, which is the same number used as the case
            // label in both update methods.
            tc.SelectedIndexChanged += (System.Object a, System.EventArgs b) => { currentPage = (tc as TabControl).SelectedIndex; };


            // Register-backed layout; the else branch at the end builds the BACnet information
            // page instead.
            if (!isBacnetModule) {
                // Create an additional tab page for the IO Controls
                // ********************************************

                TabPage DIpage = new Widgets.Components.FocusableTabPage();
                DIpage.Name = "tpDI";
                DIpage.Text = "Digital Inputs";

                // Add the TabPage to the TabControl
                tc.TabPages.Add(DIpage);

                // Create a TableLayoutPanel instance for the page
                TableLayoutPanel tlpDIpage = new Widgets.Components.FocusableTableLayoutPanel();
                tlpDIpage.Name = "tlpDI";
                tlpDIpage.AutoSize = true;
                // Grid of four columns (name, state LED, counter, reset) with a header row 0; each
                // input's controls go into row i + 1.
                tlpDIpage.ColumnCount = 4;

                // Define 4 collumns in the DIpage TableLayoutPanel
                for (int i = 0; i < tlpDIpage.ColumnCount; i++) {
                    tlpDIpage.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }

                tlpDIpage.Padding = new Padding(10);
                tlpDIpage.Location = new System.Drawing.Point(0, 0);
                // One header row plus one row per input; every row is auto-sized so the grid grows
                // with its content.
                tlpDIpage.RowCount = 1 + noOfDI;

                for (int i = 0; i < tlpDIpage.RowCount; i++) {
                    tlpDIpage.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                var label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Input Name";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpDIpage.Controls.Add(label, 0, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Input State";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpDIpage.Controls.Add(label, 1, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Counter";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpDIpage.Controls.Add(label, 2, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Counter Reset";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpDIpage.Controls.Add(label, 3, 0);

                // One row per digital input, each holding a name label, an LED, a counter box and
                // a reset toggle whose names carry the zero-based index i.
                for (int i = 0; i < noOfDI; ++i) {

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    // Labels are numbered from 1 for display, while the named controls below use
                    // the zero-based index that matches the register keys.
                    label.Name = string.Format("DIName{0}", (i + 1));
                    label.Text = string.Format("Input {0}", (i + 1));
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpDIpage.Controls.Add(label, 0, i + 1);

                    LED led = new LED();
                    led.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    // The LED name DI{i}State is looked up in the update methods to set Active
                    // from bit i of DIGITAL_INPUT.
                    led.Name = string.Format("DI{0}State", i);
                    led.ColorOn = System.Drawing.Color.LimeGreen;
                    led.Anchor = AnchorStyles.None;
                    tlpDIpage.Controls.Add(led, 1, i + 1);

                    TextBox counter = new Widgets.Components.BackColorChangingTextBox();
                    counter.AutoSize = true;
                    counter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    counter.Name = string.Format("DI{0}Counter", i);
                    counter.Text = "0";
                    // On focus the counter register is marked Blocked. updateControls only
                    // rewrites a control whose register is Unblocked, so it leaves the text the
                    // user is typing in place.
                    counter.Enter += (object s, EventArgs e) => {
                        // The channel number is the single character at position 2 of the name
                        // DI{i}Counter, so DI3Counter gives 3; this works while indices stay
                        // within 0–9.
                        short id = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                        Reg r = registers[string.Format("DI{0}_COUNTER", id)];
                        r.status = RegisterStatus.Blocked;
                        registers[string.Format("DI{0}_COUNTER", id)] = r;
                    };
                    // On leaving, the typed text becomes the register value and the status becomes
                    // Changed.
                    counter.Leave += (object s, EventArgs e) => {
                        short id = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                        Reg r = registers[string.Format("DI{0}_COUNTER", id)];
                        r.status = RegisterStatus.Changed;
                        uint val = 0;
                        // uint.TryParse leaves val at 0 when the text is empty, negative,
                        // non-numeric or above 4294967295, so such input stores 0 rather than
                        // throwing.
                        uint.TryParse((s as TextBox).Text, out val);
                        r.value = val;
                        registers[string.Format("DI{0}_COUNTER", id)] = r;
                    };
                    tlpDIpage.Controls.Add(counter, 2, i + 1);

                    // Checkbox shown as a push button; its caption switches between ON and OFF
                    // with the checked state.
                    CheckBox reset = new CheckBox();
                    reset.AutoSize = true;
                    reset.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    reset.Name = string.Format("DI{0}Reset", i);
                    reset.Appearance = Appearance.Button;
                    reset.Text = "OFF";
                    reset.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    // Each toggle first updates its own ON/OFF caption, even during silent
                    // updates, and then rebuilds COUNTER_RESET_FLAG from all reset buttons.
                    reset.CheckedChanged += (object a, EventArgs b) => {
                        if ((a as CheckBox).Checked) { (a as CheckBox).Text = "ON"; } else { (a as CheckBox).Text = "OFF"; }
                        // silentUpdate is raised by the update methods while they set Checked from
                        // register values; returning here keeps those programmatic changes from
                        // marking the register Changed.
                        if (this.silentUpdate) return;

                        var controls = this.getControls().Controls;

                        ushort v = 0;
                        // Bit j is set for every checked reset button DI{j}Reset; with buttons 0
                        // and 2 checked the mask is 1 | 4 = 5.
                        for (byte j = 0; j < noOfDI; ++j) {
                            if (((controls.Find(string.Format("DI{0}Reset", j), true)[0] as CheckBox).Checked == true)) {
                                v |= (ushort)(1 << j);
                            }
                        }

                        // The whole mask is stored at once, so one toggle rewrites the bits of all
                        // four inputs from the current button states.
                        Reg r = registers["COUNTER_RESET_FLAG"];
                        r.value = v;
                        r.status = RegisterStatus.Changed;
                        this.registers["COUNTER_RESET_FLAG"] = r;
                    };
                    tlpDIpage.Controls.Add(reset, 3, i + 1);
                }

                DIpage.Controls.Add(tlpDIpage);

                // Create an additional tab page for the IO Controls
                // ********************************************

                TabPage DOpage = new Widgets.Components.FocusableTabPage();
                DOpage.Name = "tpDO";
                DOpage.Text = "Digital Outputs";

                // Add the TabPage to the TabControl
                tc.TabPages.Add(DOpage);

                // Create a TableLayoutPanel instance for the page
                TableLayoutPanel tlpDOpage = new Widgets.Components.FocusableTableLayoutPanel();
                tlpDOpage.Name = "tlpDO";
                tlpDOpage.AutoSize = true;
                // Three columns: output name, current state and power-up state.
                tlpDOpage.ColumnCount = 3;

                // Define 3 collumns in the DOpage TableLayoutPanel
                for (int i = 0; i < tlpDOpage.ColumnCount; i++) {
                    tlpDOpage.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }

                tlpDOpage.Padding = new Padding(10);
                tlpDOpage.Location = new System.Drawing.Point(0, 0);
                // RowCount is noOfDO + 2: the header row, one row per output, and row noOfDO + 1
                // for the watchdog entry.
                tlpDOpage.RowCount = 2 + noOfDO;

                for (int i = 0; i < tlpDOpage.RowCount; i++) {
                    tlpDOpage.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Output Name";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpDOpage.Controls.Add(label, 0, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Output State";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpDOpage.Controls.Add(label, 1, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Default state of\ndigital outputs";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpDOpage.Controls.Add(label, 2, 0);

                // Each output row gets a name label and two toggles, one for the live state and
                // one for the power-up state.
                for (int i = 0; i < noOfDO; ++i) {

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Name = string.Format("DOName{0}", (i + 1));
                    label.Text = string.Format("Output {0}", (i + 1));
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpDOpage.Controls.Add(label, 0, i + 1);

                    CheckBox state = new CheckBox();
                    state.AutoSize = true;
                    state.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    state.Name = string.Format("DO{0}State", i);
                    state.Appearance = Appearance.Button;
                    state.Text = "OFF";
                    state.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    // Same bitmask rebuild as the reset buttons, producing DIGITAL_OUTPUT from the
                    // DO{j}State toggles; outputs 1 and 3 on give 2 | 8 = 10.
                    state.CheckedChanged += (object a, EventArgs b) => {
                        if ((a as CheckBox).Checked) { (a as CheckBox).Text = "ON"; } else { (a as CheckBox).Text = "OFF"; }
                        if (this.silentUpdate) return;

                        var controls = this.getControls().Controls;

                        ushort v = 0;
                        for (byte j = 0; j < noOfDO; ++j) {
                            if (((controls.Find(string.Format("DO{0}State", j), true)[0] as CheckBox).Checked == true)) {
                                v |= (ushort)(1 << j);
                            }
                        }

                        Reg r = registers["DIGITAL_OUTPUT"];
                        r.value = v;
                        r.status = RegisterStatus.Changed;
                        this.registers["DIGITAL_OUTPUT"] = r; 
                    };
                    tlpDOpage.Controls.Add(state, 1, i + 1);

                    state = new CheckBox();
                    state.AutoSize = true;
                    state.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    // Second toggle per row, for the power-up state; the name suffix DefState
                    // keeps it apart from DO{i}State in the Find lookups.
                    state.Name = string.Format("DO{0}DefState", i);
                    state.Appearance = Appearance.Button;
                    state.Text = "OFF";
                    state.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    // Builds DIGITAL_OUTPUT_STATEONPOWERUP from the DefState toggles in the same
                    // way, independently of the live-state mask.
                    state.CheckedChanged += (object a, EventArgs b) => {
                        if ((a as CheckBox).Checked) { (a as CheckBox).Text = "ON"; } else { (a as CheckBox).Text = "OFF"; }
                        if (this.silentUpdate) return;

                        var controls = this.getControls().Controls;

                        ushort v = 0;
                        for (byte j = 0; j < noOfDO; ++j) {
                            if (((controls.Find(string.Format("DO{0}DefState", j), true)[0] as CheckBox).Checked == true)) {
                                v |= (ushort)(1 << j);
                            }
                        }

                        Reg r = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                        r.value = v;
                        r.status = RegisterStatus.Changed;
                        this.registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = r;
                    };
                    tlpDOpage.Controls.Add(state, 2, i + 1);
                }

                // Watchdog label and box sit in the row after the last output, row noOfDO + 1.
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Watchdog time [s]";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpDOpage.Controls.Add(label, 0, noOfDO + 1);

                // Single digital-output watchdog field; the name watchdog_do is looked up by both
                // update methods and readControls.
                TextBox watchdog = new Widgets.Components.BackColorChangingTextBox();
                watchdog.AutoSize = true;
                watchdog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                watchdog.Name = "watchdog_do";
                // Initial text, kept until an update method writes the register value.
                watchdog.Text = "10000";
                // Same Blocked-on-focus rule as the counters, keeping updateControls from
                // overwriting the field while it is being edited.
                watchdog.Enter += (object s, EventArgs e) => {
                    Reg r = registers["WATCHDOG_TIME_CFG_DO"];
                    r.status = RegisterStatus.Blocked;
                    registers["WATCHDOG_TIME_CFG_DO"] = r;
                };
                // ushort.TryParse limits the stored value to 0–65535; empty, negative, non-numeric
                // or larger text stores 0.
                watchdog.Leave += (object s, EventArgs e) => {
                    Reg r = registers["WATCHDOG_TIME_CFG_DO"];
                    r.status = RegisterStatus.Changed;
                    ushort val = 0;
                    ushort.TryParse((s as TextBox).Text, out val);
                    r.value = val;
                    registers["WATCHDOG_TIME_CFG_DO"] = r;
                };
                tlpDOpage.Controls.Add(watchdog, 1, noOfDO + 1);

                DOpage.Controls.Add(tlpDOpage);


                // Create an additional tab page for the IO Controls
                // ********************************************

                TabPage UIpage = new Widgets.Components.FocusableTabPage();
                UIpage.Name = "tpUI";
                UIpage.Text = "Universal Inputs";

                // Add the TabPage to the TabControl
                tc.TabPages.Add(UIpage);

                // Create a TableLayoutPanel instance for the page
                TableLayoutPanel tlpUIpage = new Widgets.Components.FocusableTableLayoutPanel();
                tlpUIpage.Name = "tlpUI";
                tlpUIpage.AutoSize = true;
                // Nine columns: name, state LED, voltage, temperature, resistance, sensor type
                // label, Configure button, filter box and resolution radio pair.
                tlpUIpage.ColumnCount = 9;

                // Define 9 collumns in the UIpage TableLayoutPanel
                for (int i = 0; i < tlpUIpage.ColumnCount; i++) {
                    tlpUIpage.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }

                tlpUIpage.Padding = new Padding(10);
                tlpUIpage.Location = new System.Drawing.Point(0, 0);
                // Header row plus one row per universal input.
                tlpUIpage.RowCount = 1 + noOfUI;

                for (int i = 0; i < tlpUIpage.RowCount; i++) {
                    tlpUIpage.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Input Name";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpUIpage.Controls.Add(label, 0, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Input\nState";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpUIpage.Controls.Add(label, 1, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Voltage";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpUIpage.Controls.Add(label, 2, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Temperature";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpUIpage.Controls.Add(label, 3, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Resistance";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpUIpage.Controls.Add(label, 4, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Actual Type";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpUIpage.Controls.Add(label, 5, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Configuration";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpUIpage.Controls.Add(label, 6, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Filter [s]";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpUIpage.Controls.Add(label, 7, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Resolution";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpUIpage.Controls.Add(label, 8, 0);

                // One row per universal input; all named controls use the zero-based index i.
                for (int i = 0; i < noOfUI; ++i) {

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Name = string.Format("UIName{0}", (i + 1));
                    label.Text = string.Format("UI {0}", (i + 1));
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpUIpage.Controls.Add(label, 0, i + 1);

                    // The universal input LED is set from bit i of UNIVERSAL_INPUT_FLAG by the
                    // update methods.
                    LED led = new LED();
                    led.Name = string.Format("UI{0}State", i);
                    led.ColorOn = System.Drawing.Color.LimeGreen;
                    led.Anchor = AnchorStyles.None;
                    tlpUIpage.Controls.Add(led, 1, i + 1);

                    label = new Label();
                    label.AutoSize = true;
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    // Voltage, temperature and resistance labels are display-only; their names
                    // UI{i}Voltage, UI{i}Temperature and UI{i}Resistance are the update targets.
                    label.Name = string.Format("UI{0}Voltage", i);
                    label.Text = "0 mV";
                    tlpUIpage.Controls.Add(label, 2, i + 1);

                    label = new Label();
                    label.AutoSize = true;
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Name = string.Format("UI{0}Temperature", i);
                    label.Text = "0 °C";
                    tlpUIpage.Controls.Add(label, 3, i + 1);

                    label = new Label();
                    label.AutoSize = true;
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Name = string.Format("UI{0}Resistance", i);
                    label.Text = "0 Ω";
                    label.Width = 20;
                    tlpUIpage.Controls.Add(label, 4, i + 1);

                    label = new Label();
                    label.AutoSize = true;
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Name = string.Format("UI{0}CfgLbl", i);
                    // Initial text equals entry 1 of the sensor name table, the code
                    // UI{i}_TEMP_CFG starts with.
                    label.Text = "10K3A1 NTC B=3975K";
                    tlpUIpage.Controls.Add(label, 5, i + 1);

                    // Configure button named UI{i}Cfg; its handler recovers i from the character
                    // at position 2 of that name.
                    Button button = new Button();
                    button.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    button.Name = string.Format("UI{0}Cfg", i);
                    button.Text = "Configure";
                    // Opens the sensor configuration dialog preloaded with the current code and,
                    // on OK, converts the chosen list position back into a register code.
                    button.Click += (object s, EventArgs e) => {
                        short id = Convert.ToInt16((s as Button).Name.Substring(2, 1));
                        Reg r = registers[string.Format("UI{0}_TEMP_CFG", id)];
                        // Convert.ToUInt16 accepts the boxed value whatever its numeric type, and
                        // a null value gives 0.
                        UIConfig uiCfg = new UIConfig(Convert.ToUInt16(r.value));
                        if (uiCfg.ShowDialog() == DialogResult.OK) {

                            // List positions 0–10 are stored as they are, giving codes 0 to 10.
                            if (uiCfg.comboBox1.SelectedIndex < 11) {
                                r.value = uiCfg.comboBox1.SelectedIndex;
                            } else if (uiCfg.comboBox1.SelectedIndex < 13) {
                                // Positions 11 and 12 store 16 and 17, the codes the name table
                                // lists as PT1000 and NI1000.
                                r.value = uiCfg.comboBox1.SelectedIndex + 5;
                            } else {
                                // Later positions add 241, so position 13 stores 254 and position
                                // 14 stores 255; masked with 0x7F in the update methods these show
                                // table entries 126 and 127.
                                r.value = uiCfg.comboBox1.SelectedIndex + 241;
                            }

                            // The checkbox adds 128 (bit 7) only to codes below 128: position 2
                            // with the box checked stores 130, while 254 and 255 stay unchanged.
                            // The update methods mask bit 7 off, so 130 still shows entry 2.
                            if (Convert.ToUInt16(r.value) < 128 && uiCfg.checkBox1.Checked) {
                                r.value = Convert.ToUInt16(r.value) + 128;
                            }

                            // The new code is stored with status Changed, and the Actual Type
                            // label is updated at once from the selected item text.
                            r.status = RegisterStatus.Changed;
                            this.registers[string.Format("UI{0}_TEMP_CFG", id)] = r;

                            // The label is found by name through the panel's controls because the
                            // handler holds only the button as sender.
                            var controls = this.getControls().Controls;
                            Label lbl = (controls.Find(string.Format("UI{0}CfgLbl", id), true)[0] as Label);
                            lbl.Text = uiCfg.comboBox1.SelectedItem.ToString();
                        }
                    };
                    tlpUIpage.Controls.Add(button, 6, i + 1);

                    // Filter box; Enter and Leave follow the same Blocked/Changed pattern on
                    // UI{i}_FILTER_CFG, with ushort parsing.
                    TextBox filter = new Widgets.Components.BackColorChangingTextBox();
                    filter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    filter.Name = string.Format("UI{0}Filter", i);
                    filter.Text = "0";
                    filter.Width = 20;
                    tlpUIpage.Controls.Add(filter, 7, i + 1);
                    // The id is the character at position 2 of UI{i}Filter.
                    filter.Enter += (object s, EventArgs e) => {
                        short id = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                        Reg r = registers[string.Format("UI{0}_FILTER_CFG", id)];
                        r.status = RegisterStatus.Blocked;
                        registers[string.Format("UI{0}_FILTER_CFG", id)] = r;
                    };
                    // Empty or out-of-range text stores 0 through ushort.TryParse.
                    filter.Leave += (object s, EventArgs e) => {
                        short id = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                        Reg r = registers[string.Format("UI{0}_FILTER_CFG", id)];
                        r.status = RegisterStatus.Changed;
                        ushort val = 0;
                        ushort.TryParse((s as TextBox).Text, out val);
                        r.value = val;
                        registers[string.Format("UI{0}_FILTER_CFG", id)] = r;
                    };
                    

                    // A nested two-column panel holds the 12 bit and 16 bit radio buttons of one
                    // input. Radio buttons are mutually exclusive within their container, so each
                    // row's pair works on its own instead of across all eight inputs.
                    TableLayoutPanel tlp = new TableLayoutPanel();
                    tlp.AutoSize = true;
                    tlp.ColumnCount = 2;
                    tlp.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                    tlp.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                    tlp.Padding = new Padding(1);
                    tlp.Location = new System.Drawing.Point(0, 0);
                    tlp.RowCount = 1;
                    tlp.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                    // Only the 12 bit button has a handler: checking either button of the pair
                    // changes this one's Checked state, so every switch of the pair reaches the
                    // handler.
                    RadioButton radio = new RadioButton();
                    radio.AutoSize = true;
                    radio.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    radio.Name = string.Format("UI{0}Resolution12", i);
                    radio.Checked = true;
                    radio.Text = "12 bit";
                    // Rebuilds UNIVERSAL_INPUT_RESOLUTION_FLAG from the 16 bit buttons of all
                    // inputs; inputs 0 and 7 set to 16 bit give 1 | 128 = 129.
                    radio.CheckedChanged += (object s, EventArgs e) => {

                        if (this.silentUpdate) return;

                        var controls = this.getControls().Controls;

                        ushort v = 0;
                        for (byte j = 0; j < noOfUI; ++j) {
                            if (((controls.Find(string.Format("UI{0}Resolution16", j), true)[0] as RadioButton).Checked == true)) {
                                v |= (ushort)(1 << j);
                            }
                        }

                        Reg r = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                        r.value = v;
                        r.status = RegisterStatus.Changed;
                        this.registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = r;
                    };
                    tlp.Controls.Add(radio, 0, 0);

                    // The 16 bit button starts unchecked and is read only through Find by its name
                    // UI{i}Resolution16.
                    radio = new RadioButton();
                    radio.AutoSize = true;
                    radio.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    radio.Name = string.Format("UI{0}Resolution16", i);
                    radio.Text = "16 bit";   
                    tlp.Controls.Add(radio, 1, 0);

                    // The resolution pair goes into the ninth column of row i + 1.
                    tlpUIpage.Controls.Add(tlp, 8, i + 1);
                }
                UIpage.Controls.Add(tlpUIpage);


                // Create an additional tab page for the IO Controls
                // ********************************************

                TabPage AOpage = new Widgets.Components.FocusableTabPage();
                AOpage.Name = "tpAO";
                AOpage.Text = "Analog Outputs";

                // Add the TabPage to the TabControl
                tc.TabPages.Add(AOpage);

                // Create a TableLayoutPanel instance for the page
                TableLayoutPanel tlpAOpage = new Widgets.Components.FocusableTableLayoutPanel();
                tlpAOpage.Name = "tlpAO";
                tlpAOpage.AutoSize = true;
                // Seven columns: name, state toggle, value, power-up state toggle, power-up value,
                // mode label and Configure button.
                tlpAOpage.ColumnCount = 7;

                // Define 7 collumns in the AOpage TableLayoutPanel
                for (int i = 0; i < tlpAOpage.ColumnCount; i++) {
                    tlpAOpage.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }

                tlpAOpage.Padding = new Padding(10);
                tlpAOpage.Location = new System.Drawing.Point(0, 0);
                // RowCount is noOfAO + 2, leaving row noOfAO + 1 for the analog watchdog entry.
                tlpAOpage.RowCount = 2 + noOfAO;

                for (int i = 0; i < tlpAOpage.RowCount; i++) {
                    tlpAOpage.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Output Name";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAOpage.Controls.Add(label, 0, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Output State";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAOpage.Controls.Add(label, 1, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Output Value";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAOpage.Controls.Add(label, 2, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Default state of the\nanalog outputs (digital)";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAOpage.Controls.Add(label, 3, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Default state\nof the analog output";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAOpage.Controls.Add(label, 4, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Actual Type";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAOpage.Controls.Add(label, 5, 0);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Configuration";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAOpage.Controls.Add(label, 6, 0);

                // One row per analog output; control names carry the zero-based index i.
                for (int i = 0; i < noOfAO; ++i) {

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Name = string.Format("AOName{0}", (i + 1));
                    label.Text = string.Format("Output {0}", (i + 1));
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpAOpage.Controls.Add(label, 0, i + 1);

                    CheckBox state = new CheckBox();
                    state.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    state.Name = string.Format("AO{0}State", i);
                    state.AutoSize = true;
                    state.Appearance = Appearance.Button;
                    state.Text = "OFF";
                    state.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    // Builds ANALOG_OUTPUT_FLAG from the six AO{j}State toggles, one bit per
                    // output.
                    state.CheckedChanged += (object a, EventArgs b) => {
                        if ((a as CheckBox).Checked) { (a as CheckBox).Text = "ON"; } else { (a as CheckBox).Text = "OFF"; }
                        if (this.silentUpdate) return;

                        var controls = this.getControls().Controls;

                        ushort v = 0;
                        for (byte j = 0; j < noOfAO; ++j) {
                            if (((controls.Find(string.Format("AO{0}State", j), true)[0] as CheckBox).Checked == true)) {
                                v |= (ushort)(1 << j);
                            }
                        }

                        Reg r = registers["ANALOG_OUTPUT_FLAG"];
                        r.value = v;
                        r.status = RegisterStatus.Changed;
                        this.registers["ANALOG_OUTPUT_FLAG"] = r;
                    };
                    tlpAOpage.Controls.Add(state, 1, i + 1);

                    // Value box for AO{i}_VALUE: focus marks it Blocked and leaving stores the
                    // parsed number as Changed.
                    TextBox value = new Widgets.Components.BackColorChangingTextBox();
                    value.AutoSize = true;
                    value.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    value.Name = string.Format("AO{0}Value", i);
                    value.Text = "0";
                    value.Width = 20;
                    // The id is the character after AO in AO{i}Value, valid for indices 0–9.
                    value.Enter += (object s, EventArgs e) => {
                        short id = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                        Reg r = registers[string.Format("AO{0}_VALUE", id)];
                        r.status = RegisterStatus.Blocked;
                        registers[string.Format("AO{0}_VALUE", id)] = r;
                    };
                    // uint.TryParse stores 0 for empty or non-numeric text.
                    value.Leave += (object s, EventArgs e) => {
                        short id = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                        Reg r = registers[string.Format("AO{0}_VALUE", id)];
                        r.status = RegisterStatus.Changed;
                        uint val = 0;
                        uint.TryParse((s as TextBox).Text, out val);
                        r.value = val;
                        registers[string.Format("AO{0}_VALUE", id)] = r;
                    };
                    tlpAOpage.Controls.Add(value, 2, i + 1);

                    // Power-up toggles feed ANALOG_OUTPUT_FLAG_STATEONPOWERUP through the same
                    // whole-mask rebuild.
                    state = new CheckBox();
                    state.Name = string.Format("AO{0}DefState", i);
                    state.AutoSize = true;
                    state.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    state.Appearance = Appearance.Button;
                    state.Text = "OFF";
                    state.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    state.CheckedChanged += (object a, EventArgs b) => {
                        if ((a as CheckBox).Checked) { (a as CheckBox).Text = "ON"; } else { (a as CheckBox).Text = "OFF"; }
                        if (this.silentUpdate) return;

                        var controls = this.getControls().Controls;

                        ushort v = 0;
                        for (byte j = 0; j < noOfAO; ++j) {
                            if (((controls.Find(string.Format("AO{0}DefState", j), true)[0] as CheckBox).Checked == true)) {
                                v |= (ushort)(1 << j);
                            }
                        }

                        Reg r = registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"];
                        r.value = v;
                        r.status = RegisterStatus.Changed;
                        this.registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"] = r;
                    };
                    tlpAOpage.Controls.Add(state, 3, i + 1);

                    // Power-up value box bound to AO{i}_VALUE_ONPOWERUP with the same focus rules
                    // as the live value box.
                    value = new Widgets.Components.BackColorChangingTextBox();
                    value.AutoSize = true;
                    value.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    value.Name = string.Format("AO{0}DefValue", i);
                    value.Text = "0";
                    value.Width = 20;
                    value.Enter += (object s, EventArgs e) => {
                        short id = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                        Reg r = registers[string.Format("AO{0}_VALUE_ONPOWERUP", id)];
                        r.status = RegisterStatus.Blocked;
                        registers[string.Format("AO{0}_VALUE_ONPOWERUP", id)] = r;
                    };
                    value.Leave += (object s, EventArgs e) => {
                        short id = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                        Reg r = registers[string.Format("AO{0}_VALUE_ONPOWERUP", id)];
                        r.status = RegisterStatus.Changed;
                        uint val = 0;
                        uint.TryParse((s as TextBox).Text, out val);
                        r.value = val;
                        registers[string.Format("AO{0}_VALUE_ONPOWERUP", id)] = r;
                    };
                    tlpAOpage.Controls.Add(value, 4, i + 1);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Name = string.Format("AO{0}CfgLbl", i);
                    // Initial mode text is entry 0 of the mode names used by the update methods.
                    label.Text = "0-10V";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpAOpage.Controls.Add(label, 5, i + 1);

                    // Configure button named AO{i}Cfg; the handler reads i from position 2 of that
                    // name.
                    Button button = new Button();
                    button.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    button.Name = string.Format("AO{0}Cfg", i);
                    button.Text = "Configure";
                    // The register is marked Blocked while the dialog is open. OK stores the
                    // selected list index as the mode code with status Changed and relabels the
                    // row, while any other result returns the status to Unblocked.
                    button.Click += (object s, EventArgs e) => {
                        short id = Convert.ToInt16((s as Button).Name.Substring(2, 1));
                        Reg r = registers[string.Format("AO{0}_CFG", id)];
                        // The dialog is constructed with the current mode code, converted with
                        // Convert.ToUInt16 so any boxed numeric type is accepted.
                        AOConfig aoCfg = new AOConfig(false, Convert.ToUInt16(r.value), true);
                        r.status = RegisterStatus.Blocked;
                        this.registers[string.Format("AO{0}_CFG", id)] = r;

                        if (aoCfg.ShowDialog() == DialogResult.OK) {
                            // The stored code is the list index itself: index 4 stores 4, which
                            // the mode table shows as PWM 0.1Hz.
                            r.value = aoCfg.comboBox1.SelectedIndex;
                            r.status = RegisterStatus.Changed;
                            this.registers[string.Format("AO{0}_CFG", id)] = r;

                            var controls = this.getControls().Controls;
                            Label lbl = (controls.Find(string.Format("AO{0}CfgLbl", id), true)[0] as Label);
                            lbl.Text = aoCfg.comboBox1.SelectedItem.ToString();
                        } else {
                            // Cancelled dialogs leave the value untouched and only restore the
                            // status, so updates resume for this register.
                            r.status = RegisterStatus.Unblocked;
                            this.registers[string.Format("AO{0}_CFG", id)] = r;
                        }
                    };
                    tlpAOpage.Controls.Add(button, 6, i + 1);
                }

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Watchdog time [s]";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAOpage.Controls.Add(label, 0, noOfAO + 1);

                // The watchdog variable is reused for the analog watchdog box, named watchdog_ao
                // and bound to WATCHDOG_TIME_CFG_AO.
                watchdog = new Widgets.Components.BackColorChangingTextBox();
                watchdog.AutoSize = true;
                watchdog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                watchdog.Name = "watchdog_ao";
                watchdog.Text = "10000";
                watchdog.Enter += (object s, EventArgs e) => {
                    Reg r = registers["WATCHDOG_TIME_CFG_AO"];
                    r.status = RegisterStatus.Blocked;
                    registers["WATCHDOG_TIME_CFG_AO"] = r;
                };
                watchdog.Leave += (object s, EventArgs e) => {
                    Reg r = registers["WATCHDOG_TIME_CFG_AO"];
                    r.status = RegisterStatus.Changed;
                    ushort val = 0;
                    ushort.TryParse((s as TextBox).Text, out val);
                    r.value = val;
                    registers["WATCHDOG_TIME_CFG_AO"] = r;
                };
                tlpAOpage.Controls.Add(watchdog, 1, noOfAO + 1);

                AOpage.Controls.Add(tlpAOpage);


                // Create an additional tab page for the Communication Controls
                // ********************************************

                TabPage COMMpage = new Widgets.Components.FocusableTabPage();
                COMMpage.Name = "tpCOMM";
                COMMpage.Text = "COM1 Communication";

                // Add the TabPage to the TabControl
                tc.TabPages.Add(COMMpage);

                // Create a TableLayoutPanel instance for the page
                TableLayoutPanel tlpCOMMpage = new Widgets.Components.FocusableTableLayoutPanel();
                tlpCOMMpage.Name = "tlpCOMM";
                tlpCOMMpage.AutoSize = true;
                // Three columns: setting name, input control, and a derived label used only by the
                // baud rate row.
                tlpCOMMpage.ColumnCount = 3;

                // Define 3 collumns in the COMMpage TableLayoutPanel
                for (int i = 0; i < tlpCOMMpage.ColumnCount; i++) {
                    tlpCOMMpage.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }

                tlpCOMMpage.Padding = new Padding(10);
                tlpCOMMpage.Location = new System.Drawing.Point(0, 0);
                // Eleven auto-sized rows are reserved; controls occupy rows 1 to 6 and row 0 stays
                // empty.
                tlpCOMMpage.RowCount = 11;

                for (int i = 0; i < tlpCOMMpage.RowCount; i++) {
                    tlpCOMMpage.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "User Baudrate";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, 1);

                // Baud rate entry bound to BOUD_RATE; the label beside it shows ten times the
                // typed number.
                TextBox baudrate = new Widgets.Components.BackColorChangingTextBox();
                baudrate.AutoSize = true;
                baudrate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                baudrate.Name = "baudrate";
                baudrate.Text = "0";
                // Recomputes the neighbouring label on every text change: typing 960 shows 9600
                // baud. Text that Convert.ToUInt32 rejects throws, the empty catch swallows it,
                // and the label keeps its previous text.
                baudrate.TextChanged += (object s, EventArgs e) => {
                    try {
                        var controls = this.getControls().Controls;
                        (controls.Find("baudrateLbl", true)[0] as Label).Text = string.Format("{0} baud", (Convert.ToUInt32((s as TextBox).Text) * 10));
                    } catch { }
                };
                // Focus marks BOUD_RATE Blocked so the box is not overwritten while typing.
                baudrate.Enter += (object s, EventArgs e) => {
                    Reg r = registers["BOUD_RATE"];
                    r.status = RegisterStatus.Blocked;
                    registers["BOUD_RATE"] = r;
                };
                // Leaving stores the typed number as a ushort with status Changed; empty or
                // out-of-range text stores 0.
                baudrate.Leave += (object s, EventArgs e) => {
                    Reg r = registers["BOUD_RATE"];
                    r.status = RegisterStatus.Changed;
                    ushort val = 0;
                    ushort.TryParse((s as TextBox).Text, out val);
                    r.value = val;
                    registers["BOUD_RATE"] = r;
                }; ;
                tlpCOMMpage.Controls.Add(baudrate, 1, 1);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = "baudrateLbl";
                label.Text = "0 baud";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 2, 1);


                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Stop bits";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, 2);

                // Stop bits list: index 0 is 1 and index 1 is 2, so the register value is
                // SelectedIndex + 1.
                ComboBox stopBits = new System.Windows.Forms.ComboBox();
                stopBits.Items.Add("1");
                stopBits.Items.Add("2");
                stopBits.AutoSize = true;
                stopBits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                stopBits.SelectedIndex = 0;
                stopBits.Name = "stopbits";
                stopBits.Enter += (object s, EventArgs e) => {
                    Reg r = registers["STOP_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["STOP_BITS"] = r;
                };
                // SelectedIndexChanged, not Leave, stores the value, so a choice takes effect as
                // soon as it is made; while silentUpdate is raised by the update methods the
                // change is ignored.
                stopBits.SelectedIndexChanged += (object s, EventArgs e) => {
                    if (this.silentUpdate) return;
                    Reg r = registers["STOP_BITS"];
                    r.status = RegisterStatus.Changed;
                    // Index 0 stores 1 and index 1 stores 2; the update methods subtract 1 to
                    // reselect the entry.
                    ushort val = (ushort)((s as ComboBox).SelectedIndex + 1);
                    r.value = val;
                    registers["STOP_BITS"] = r;
                };
                tlpCOMMpage.Controls.Add(stopBits, 1, 2);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Data bits";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, 3);

                // Data bits list starts on index 1, the entry 8.
                ComboBox dataBits = new System.Windows.Forms.ComboBox();
                dataBits.Items.Add("7");
                dataBits.Items.Add("8");
                dataBits.AutoSize = true;
                dataBits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                dataBits.SelectedIndex = 1;
                dataBits.Name = "databits";
                dataBits.Enter += (object s, EventArgs e) => {
                    Reg r = registers["DATA_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["DATA_BITS"] = r;
                };
                dataBits.SelectedIndexChanged += (object s, EventArgs e) => {
                    if (this.silentUpdate) return;
                    Reg r = registers["DATA_BITS"];
                    r.status = RegisterStatus.Changed;
                    // Index 0 stores 7 and index 1 stores 8, reversed in the update methods by
                    // subtracting 7.
                    ushort val = (ushort)((s as ComboBox).SelectedIndex + 7);
                    r.value = val;
                    registers["DATA_BITS"] = r;
                };
                tlpCOMMpage.Controls.Add(dataBits, 1, 3);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Parity bits";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, 4);

                // Parity list order is the stored code: None 0, Odd 1, Even 2, then the two
                // fixed-level entries 3 and 4.
                ComboBox parityBits = new System.Windows.Forms.ComboBox();
                parityBits.Items.Add("None");
                parityBits.Items.Add("Odd");
                parityBits.Items.Add("Even");
                parityBits.Items.Add("Allways 1");
                parityBits.Items.Add("Allways 0");
                parityBits.AutoSize = true;
                parityBits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                parityBits.SelectedIndex = 0;
                parityBits.Name = "parity";
                parityBits.Enter += (object s, EventArgs e) => {
                    Reg r = registers["PARITY_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["PARITY_BITS"] = r;
                };
                parityBits.SelectedIndexChanged += (object s, EventArgs e) => {
                    if (this.silentUpdate) return;
                    Reg r = registers["PARITY_BITS"];
                    r.status = RegisterStatus.Changed;
                    // The selected index is stored unchanged as the parity code.
                    ushort val = (ushort)(s as ComboBox).SelectedIndex;
                    r.value = val;
                    registers["PARITY_BITS"] = r;
                };
                tlpCOMMpage.Controls.Add(parityBits, 1, 4);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Modbus type";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, 5);

                // Modbus type index is stored directly, RTU 0 and ASCII 1; the control name
                // MODBUS_TYPE equals its register key.
                ComboBox modbusType = new System.Windows.Forms.ComboBox();
                modbusType.Items.Add("RTU");
                modbusType.Items.Add("ASCII");
                modbusType.AutoSize = true;
                modbusType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                modbusType.SelectedIndex = 0;
                modbusType.Name = "MODBUS_TYPE";
                modbusType.Enter += (object s, EventArgs e) => {
                    Reg r = registers["MODBUS_TYPE"];
                    r.status = RegisterStatus.Blocked;
                    registers["MODBUS_TYPE"] = r;
                };
                // The selection is written to MODBUS_TYPE with status Changed unless silentUpdate
                // is raised.
                modbusType.SelectedIndexChanged += (object s, EventArgs e) => {
                    if (this.silentUpdate) return;
                    Reg r = registers["MODBUS_TYPE"];
                    r.status = RegisterStatus.Changed;
                    ushort val = (ushort)(s as ComboBox).SelectedIndex;
                    r.value = val;
                    registers["MODBUS_TYPE"] = r;
                }; ;
                tlpCOMMpage.Controls.Add(modbusType, 1, 5);


                // Response delay
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Response delay [ms]";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, 6);

                // Response delay box bound to RESPONSE_DELAY with the Blocked/Changed focus
                // pattern.
                TextBox response = new Widgets.Components.BackColorChangingTextBox();
                response.AutoSize = true;
                response.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                response.Name = "response";
                response.Text = "0";
                response.Enter += (object s, EventArgs e) => {
                    Reg r = registers["RESPONSE_DELAY"];
                    r.status = RegisterStatus.Blocked;
                    registers["RESPONSE_DELAY"] = r;
                };
                // ushort.TryParse stores 0 for empty, non-numeric or out-of-range text.
                response.Leave += (object s, EventArgs e) => {
                    Reg r = registers["RESPONSE_DELAY"];
                    r.status = RegisterStatus.Changed;
                    ushort val = 0;
                    ushort.TryParse((s as TextBox).Text, out val);
                    r.value = val;
                    registers["RESPONSE_DELAY"] = r;
                };
                tlpCOMMpage.Controls.Add(response, 1, 6);

                COMMpage.Controls.Add(tlpCOMMpage);

                // Create an additional tab page for the Communication Controls
                // ********************************************

                TabPage COMM2page = new Widgets.Components.FocusableTabPage();
                // The COM2 page repeats the COM1 page control for control, with every control name
                // and register key suffixed 2; the update methods use case 5 for it.
                COMM2page.Name = "tpCOMM2";
                COMM2page.Text = "COM2 Communication";

                // Add the TabPage to the TabControl
                tc.TabPages.Add(COMM2page);

                // Create a TableLayoutPanel instance for the page
                TableLayoutPanel tlpCOMM2page = new Widgets.Components.FocusableTableLayoutPanel();
                tlpCOMM2page.Name = "tlpCOMM2";
                tlpCOMM2page.AutoSize = true;
                tlpCOMM2page.ColumnCount = 3;

                // Define 3 collumns in the COMM2page TableLayoutPanel
                for (int i = 0; i < tlpCOMMpage.ColumnCount; i++) {
                    tlpCOMM2page.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }

                tlpCOMM2page.Padding = new Padding(10);
                tlpCOMM2page.Location = new System.Drawing.Point(0, 0);
                tlpCOMM2page.RowCount = 11;

                for (int i = 0; i < tlpCOMM2page.RowCount; i++) {
                    tlpCOMM2page.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "User Baudrate";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM2page.Controls.Add(label, 0, 1);

                // Baud rate entry for COM2, bound to BOUD_RATE2 and named baudrate2 for the update
                // lookups.
                TextBox baudrate2 = new Widgets.Components.BackColorChangingTextBox();
                baudrate2.AutoSize = true;
                baudrate2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                baudrate2.Name = "baudrate2";
                baudrate2.Text = "0";
                // Same live label calculation as COM1, written to baudrateLbl2; a failed
                // conversion leaves the label unchanged.
                baudrate2.TextChanged += (object s, EventArgs e) => {
                    try {
                        var controls2 = this.getControls().Controls;
                        (controls2.Find("baudrateLbl2", true)[0] as Label).Text = string.Format("{0} baud", (Convert.ToUInt32((s as TextBox).Text) * 10));
                    } catch { }
                };
                baudrate2.Enter += (object s, EventArgs e) => {
                    Reg r = registers["BOUD_RATE2"];
                    r.status = RegisterStatus.Blocked;
                    registers["BOUD_RATE2"] = r;
                };
                baudrate2.Leave += (object s, EventArgs e) => {
                    Reg r = registers["BOUD_RATE2"];
                    r.status = RegisterStatus.Changed;
                    ushort val = 0;
                    ushort.TryParse((s as TextBox).Text, out val);
                    r.value = val;
                    registers["BOUD_RATE2"] = r;
                };
                tlpCOMM2page.Controls.Add(baudrate2, 1, 1);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = "baudrateLbl2";
                label.Text = "0 baud";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM2page.Controls.Add(label, 2, 1);


                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Stop bits";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM2page.Controls.Add(label, 0, 2);

                // Stop bits for COM2: SelectedIndex + 1 is stored in STOP_BITS2.
                ComboBox stopBits2 = new System.Windows.Forms.ComboBox();
                stopBits2.Items.Add("1");
                stopBits2.Items.Add("2");
                stopBits2.AutoSize = true;
                stopBits2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                stopBits2.SelectedIndex = 0;
                stopBits2.Name = "stopbits2";
                stopBits2.Enter += (object s, EventArgs e) => {
                    Reg r = registers["STOP_BITS2"];
                    r.status = RegisterStatus.Blocked;
                    registers["STOP_BITS2"] = r;
                };
                stopBits2.SelectedIndexChanged += (object s, EventArgs e) => {
                    if (this.silentUpdate) return;
                    Reg r = registers["STOP_BITS2"];
                    r.status = RegisterStatus.Changed;
                    ushort val = (ushort)((s as ComboBox).SelectedIndex + 1);
                    r.value = val;
                    registers["STOP_BITS2"] = r;
                };
                tlpCOMM2page.Controls.Add(stopBits2, 1, 2);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Data bits";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM2page.Controls.Add(label, 0, 3);

                // Data bits for COM2: SelectedIndex + 7 is stored in DATA_BITS2.
                ComboBox dataBits2 = new System.Windows.Forms.ComboBox();
                dataBits2.Items.Add("7");
                dataBits2.Items.Add("8");
                dataBits2.AutoSize = true;
                dataBits2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                dataBits2.SelectedIndex = 1;
                dataBits2.Name = "databits2";
                dataBits2.Enter += (object s, EventArgs e) => {
                    Reg r = registers["DATA_BITS2"];
                    r.status = RegisterStatus.Blocked;
                    registers["DATA_BITS2"] = r;
                };
                dataBits2.SelectedIndexChanged += (object s, EventArgs e) => {
                    if (this.silentUpdate) return;
                    Reg r = registers["DATA_BITS2"];
                    r.status = RegisterStatus.Changed;
                    ushort val = (ushort)((s as ComboBox).SelectedIndex + 7);
                    r.value = val;
                    registers["DATA_BITS2"] = r;
                };
                tlpCOMM2page.Controls.Add(dataBits2, 1, 3);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Parity bits";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM2page.Controls.Add(label, 0, 4);

                // Parity for COM2 stores the list index 0–4 in PARITY_BITS2.
                ComboBox parityBits2 = new System.Windows.Forms.ComboBox();
                parityBits2.Items.Add("None");
                parityBits2.Items.Add("Odd");
                parityBits2.Items.Add("Even");
                parityBits2.Items.Add("Allways 1");
                parityBits2.Items.Add("Allways 0");
                parityBits2.AutoSize = true;
                parityBits2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                parityBits2.SelectedIndex = 0;
                parityBits2.Name = "parity2";
                parityBits2.Enter += (object s, EventArgs e) => {
                    Reg r = registers["PARITY_BITS2"];
                    r.status = RegisterStatus.Blocked;
                    registers["PARITY_BITS2"] = r;
                };
                parityBits2.SelectedIndexChanged += (object s, EventArgs e) => {
                    if (this.silentUpdate) return;
                    Reg r = registers["PARITY_BITS2"];
                    r.status = RegisterStatus.Changed;
                    ushort val = (ushort)(s as ComboBox).SelectedIndex;
                    r.value = val;
                    registers["PARITY_BITS2"] = r;
                };
                tlpCOMM2page.Controls.Add(parityBits2, 1, 4);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Modbus type";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM2page.Controls.Add(label, 0, 5);

                // Modbus type for COM2 stores 0 for RTU or 1 for ASCII in MODBUS_TYPE2.
                ComboBox modbusType2 = new System.Windows.Forms.ComboBox();
                modbusType2.Items.Add("RTU");
                modbusType2.Items.Add("ASCII");
                modbusType2.AutoSize = true;
                modbusType2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                modbusType2.SelectedIndex = 0;
                modbusType2.Name = "MODBUS_TYPE2";
                modbusType2.Enter += (object s, EventArgs e) => {
                    Reg r = registers["MODBUS_TYPE2"];
                    r.status = RegisterStatus.Blocked;
                    registers["MODBUS_TYPE2"] = r;
                };
                modbusType2.SelectedIndexChanged += (object s, EventArgs e) => {
                    if (this.silentUpdate) return;
                    Reg r = registers["MODBUS_TYPE2"];
                    r.status = RegisterStatus.Changed;
                    ushort val = (ushort)(s as ComboBox).SelectedIndex;
                    r.value = val;
                    registers["MODBUS_TYPE2"] = r;
                }; ;
                tlpCOMM2page.Controls.Add(modbusType2, 1, 5);


                // Response delay
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Response delay [ms]";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM2page.Controls.Add(label, 0, 6);

                // Response delay for COM2, bound to RESPONSE_DELAY2 with ushort parsing.
                TextBox response2 = new Widgets.Components.BackColorChangingTextBox();
                response2.AutoSize = true;
                response2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                response2.Name = "response2";
                response2.Text = "0";
                response2.Enter += (object s, EventArgs e) => {
                    Reg r = registers["RESPONSE_DELAY2"];
                    r.status = RegisterStatus.Blocked;
                    registers["RESPONSE_DELAY2"] = r;
                };
                response2.Leave += (object s, EventArgs e) => {
                    Reg r = registers["RESPONSE_DELAY2"];
                    r.status = RegisterStatus.Changed;
                    ushort val = 0;
                    ushort.TryParse((s as TextBox).Text, out val);
                    r.value = val;
                    registers["RESPONSE_DELAY2"] = r;
                };
                tlpCOMM2page.Controls.Add(response2, 1, 6);

                COMM2page.Controls.Add(tlpCOMM2page);

                // Create an additional tab page for the Information
                // ********************************************

                TabPage InfoPage = new Widgets.Components.FocusableTabPage();
                // Information page: read-only labels whose names Uptime, FirmwareVersion and
                // HardwareVersion are filled by case 6 of the update methods.
                InfoPage.Name = "tpInfo";
                InfoPage.Text = "Information";

                // Add the TabPage to the TabControl
                tc.TabPages.Add(InfoPage);

                // Create a TableLayoutPanel instance for the page
                TableLayoutPanel tlpInfo = new Widgets.Components.FocusableTableLayoutPanel();
                tlpInfo.Name = "tlpInfo";
                tlpInfo.AutoSize = true;
                tlpInfo.ColumnCount = 3;

                // Define 3 collumns in the Information TableLayoutPanel
                for (int i = 0; i < tlpInfo.ColumnCount; i++) {
                    tlpInfo.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }

                tlpInfo.Padding = new Padding(10);
                tlpInfo.Location = new System.Drawing.Point(0, 0);
                // Rows 1 to 3 hold the three name/value pairs; the other reserved rows stay empty.
                tlpInfo.RowCount = 11;

                for (int i = 0; i < tlpInfo.RowCount; i++) {
                    tlpInfo.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Uptime";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpInfo.Controls.Add(label, 0, 1);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "0d, 00:00:00";
                // Placeholder text until case 6 writes the formatted uptime.
                label.Name = "Uptime";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpInfo.Controls.Add(label, 1, 1);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Firmware Version";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpInfo.Controls.Add(label, 0, 2);

                // Firmware label placeholder, replaced with tens.units from the high byte of
                // MODULE_TYPE_VERSION.
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "?.?";
                label.Name = "FirmwareVersion";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpInfo.Controls.Add(label, 1, 2);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Hardware Version";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpInfo.Controls.Add(label, 0, 3);

                // Hardware label placeholder, replaced with tens.units from HARDWARE_VERSION.
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "?.?";
                label.Name = "HardwareVersion";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpInfo.Controls.Add(label, 1, 3);

                InfoPage.Controls.Add(tlpInfo);
            }
            else {
                // Create an separate communication tab for bacnet based device
                TabPage COMMpage = new Widgets.Components.FocusableTabPage();
                // BACnet layout: a single tab, index 0, showing read-only network and device
                // details; its only register-backed field is FirmwareVersion.
                COMMpage.Name = "tpCOMM";
                // Inside this branch isBacnetModule is true, so the caption is always Device
                // Information.
                COMMpage.Text = this.isBacnetModule ? "Device Information" : "RS485 Configuration";

                // Add the TabPage to the TabControl
                tc.TabPages.Add(COMMpage);

                // Create a TableLayoutPanel instance for the page
                TableLayoutPanel tlpCOMMpage = new Widgets.Components.FocusableTableLayoutPanel();
                tlpCOMMpage.Name = "tlpCOMM";
                tlpCOMMpage.AutoSize = true;
                tlpCOMMpage.ColumnCount = 3;

                // Define 3 collumns in the COMMpage TableLayoutPanel
                for (int i = 0; i < tlpCOMMpage.ColumnCount; i++) {
                    tlpCOMMpage.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }

                tlpCOMMpage.Padding = new Padding(10);
                tlpCOMMpage.Location = new System.Drawing.Point(0, 0);
                // Twenty rows are reserved; idx below decides how many are used.
                tlpCOMMpage.RowCount = 20;

                for (int i = 0; i < tlpCOMMpage.RowCount; i++) {
                    tlpCOMMpage.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                // Each label/value pair shares row idx and the value's Add post-increments it, so
                // pairs advance one row at a time; headings and spacers increment it directly.
                int idx = 0;    // keep track of row count for tableLayoutPanel

                Label label = new Label();
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Network Information";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                // Section headings span the name and value columns.
                tlpCOMMpage.SetColumnSpan(label, 2);
                tlpCOMMpage.Controls.Add(label, 0, idx++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Ip Address";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, idx);

                // Read-only address box; the text set here is shown when the node has no address.
                TextBox ipAddress = new TextBox();
                ipAddress.AutoSize = true;
                ipAddress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                ipAddress.ReadOnly = true;
                ipAddress.Name = "IP";
                ipAddress.Text = "192.168.1.123";
                ipAddress.MaxLength = 15;

                // When the node carries an address, its first four bytes are joined with dots, so
                // bytes 10, 0, 0, 5 give 10.0.0.5.
                if(isBacnetModule && bacDevice.adr != null) {
                    string ip = string.Empty;
                    for (int i = 0; i < 4; i++) {
                        ip += this.bacDevice.adr.adr[i];
                        if (i != 3)
                            ip += ".";
                    }

                    ipAddress.Text = ip;
                }

                tlpCOMMpage.Controls.Add(ipAddress, 1, idx++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Protocol Type";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, idx);

                TextBox modbusType = new TextBox();
                modbusType.AutoSize = true;
                modbusType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                modbusType.Name = "ProtocolType";
                // Shows the transport type reported by the BACnet client, prefixed with BACnet.
                modbusType.Text = string.Format("BACnet {0}", this.bacnetClient.Transport.Type.ToString());
                modbusType.ReadOnly = true;
                tlpCOMMpage.Controls.Add(modbusType, 1, idx++);

                // Label without text, used as an empty spacer row between the sections.
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, idx++);
                 
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "BACnet Information";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.SetColumnSpan(label, 2);
                tlpCOMMpage.Controls.Add(label, 0, idx++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "BACnet Id";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, idx);

                // This local TextBox has the same name as the bacnetId field, so inside this block
                // bacnetId means the text box; the shown id comes from bacDevice.device_id.
                TextBox bacnetId = new TextBox();
                bacnetId.AutoSize = true;
                bacnetId.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                bacnetId.Name = "BacnetId";
                bacnetId.ReadOnly = true;
                bacnetId.Text = this.bacDevice.device_id.ToString();
                tlpCOMMpage.Controls.Add(bacnetId, 1, idx++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Baudrate";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, idx);

                // Baud rate is not read in this mode and is shown as fixed text.
                TextBox baudrate = new TextBox();
                baudrate.AutoSize = true;
                baudrate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                baudrate.Name = "baudrateBacnet";
                baudrate.ReadOnly = true;
                baudrate.Text = "Unknown";
                tlpCOMMpage.Controls.Add(baudrate, 1, idx++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "BACnet UDP Port";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, idx);

                // Port box showing fixed text unless the node has an address.
                TextBox bacnetPort = new TextBox();
                bacnetPort.AutoSize = true;
                bacnetPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                bacnetPort.Name = "BP";
                bacnetPort.ReadOnly = true;
                bacnetPort.Text = "47808";
                bacnetPort.MaxLength = 10;

                // Bytes 4 and 5 of the address form the UDP port, high byte first: 0x12 and 0x34
                // give 0x1234 = 4660, shown as 1234 (4660) with the hex form first.
                if (isBacnetModule && bacDevice.adr != null) {
                    int port = (bacDevice.adr.adr[4] << 8) + bacDevice.adr.adr[5];
                    string hex = port.ToString("X");

                    bacnetPort.Text = string.Format("{0} ({1})", hex, port.ToString());
                }

                tlpCOMMpage.Controls.Add(bacnetPort, 1, idx++);


                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Vendor ID";
                label.Name = "vendorId";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, idx);

                // Vendor id and name are fixed read-only text, not read from the device.
                TextBox vendorId = new TextBox();
                vendorId.AutoSize = true;
                vendorId.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                vendorId.Name = "deviceVendorId";
                vendorId.Text = "826";
                vendorId.ReadOnly = true;
                tlpCOMMpage.Controls.Add(vendorId, 1, idx++);


                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Vendor Name";
                label.Name = "vendorName";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, idx);

                TextBox vendorName = new TextBox();
                vendorName.AutoSize = true;
                vendorName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                vendorName.Name = "deviceVendorName";
                vendorName.Text = "Example Vendor";
                vendorName.ReadOnly = true;
                tlpCOMMpage.Controls.Add(vendorName, 1, idx++);


                // Empty label spanning both columns, used as a spacer before the Information
                // heading.
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tlpCOMMpage.Controls.Add(label, 0, idx++);
                tlpCOMMpage.SetColumnSpan(label, 2);


                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Information";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, idx++);
                tlpCOMMpage.SetColumnSpan(label, 2);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Firmware Version";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 0, idx);

                // Named FirmwareVersion like the label on the register-backed information page, so
                // case 0 of the BACnet switch finds it with the same lookup.
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "?.?";
                label.Name = "FirmwareVersion";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMMpage.Controls.Add(label, 1, idx++);
                
                COMMpage.Controls.Add(tlpCOMMpage);
            }

            // Add the TabControl to the panel
            // ********************************************
            this.addControl(tc);
        }

        /// <summary>
        /// Refreshes every control of one page from registers regardless of register status, so
        /// fields being edited are overwritten as well; page is the tab index assigned in
        /// CreateControls. The work runs between raising and lowering silentUpdate, so the
        /// CheckedChanged and SelectedIndexChanged handlers do not turn these writes into Changed
        /// registers.
        /// </summary>
        protected override void updateControlsPageByPage(int page) {
            // Silently update mode on
            silentUpdate = true;
            // Every lookup below searches this collection recursively by name and takes the first
            // match.
            var controls = this.getControls().Controls;

            if (!isBacnetModule) {

                switch (page) {
                    // Digital inputs: LED from bit i of DIGITAL_INPUT (null treated as 0), counter
                    // text from DI{i}_COUNTER and reset button from bit i of COUNTER_RESET_FLAG.
                    // With DIGITAL_INPUT = 6, inputs 1 and 2 light.
                    case 0:
                        for (byte i = 0; i < noOfDI; ++i) {
                            (controls.Find(string.Format("DI{0}State", i), true)[0] as LED).Active = Convert.ToBoolean(((ushort?)registers["DIGITAL_INPUT"].value ?? (ushort)0) & (1 << i));
                            (controls.Find(string.Format("DI{0}Counter", i), true)[0] as TextBox).Text = ((uint)this.registers[string.Format("DI{0}_COUNTER", i)].value).ToString();
                            (controls.Find(string.Format("DI{0}Reset", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["COUNTER_RESET_FLAG"].value & (1 << i));
                        }
                        break;
                    // Digital outputs: both toggle columns from their bitmasks and the watchdog
                    // box from WATCHDOG_TIME_CFG_DO. These direct casts require each register to
                    // already hold a boxed value of exactly that type, unlike the ?? forms that
                    // tolerate null.
                    case 1:
                        for (byte i = 0; i < noOfDO; ++i) {
                            (controls.Find(string.Format("DO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["DIGITAL_OUTPUT"].value & (1 << i));
                            (controls.Find(string.Format("DO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value & (1 << i));
                        }

                        (controls.Find("watchdog_do", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG_TIME_CFG_DO"].value).ToString();
                        break;
                    case 2:
                        // Name table indexed by the sensor code with bit 7 masked off. Codes 11
                        // and 16, and 12 and 17, share names because the dialog writes 16 and 17
                        // for its list positions 11 and 12. A code without an entry leaves the
                        // label text null, which a Label shows as empty.
                        string[] temp = new string[128];
                        temp[16] = "PT1000";
                        temp[17] = "NI1000";
                        temp[0] = "DISABLE  RESISTANCE INPUT";
                        temp[1] = "10K3A1 NTC B=3975K";
                        temp[2] = "10K4A1 NTC B=3695K";
                        temp[3] = "10K NTC B=3435K Carel";
                        temp[4] = "20K6A1 NTC B=4262K";
                        temp[5] = "2.2K3A1 NTC B=3975K";
                        temp[6] = "3K3A1 NTC B=3975K";
                        temp[7] = "30K6A1 NTC B=4262K";
                        temp[8] = "SIE1";
                        temp[9] = "TAC1";
                        temp[10] = "SAT1";
                        temp[11] = "PT1000";
                        temp[12] = "NI1000";
                        temp[126] = "Resistance Input";
                        temp[127] = "Dry Contact Input";

                        // Measurements use nullable casts with ?? so an unread register shows 0.
                        // Temperature is the signed raw value divided by 10.0, so 235 shows 23.5
                        // °C and -52 shows -5.2 °C; the sensor label uses code & 0x7F, so 130
                        // shows entry 2.
                        for (byte i = 0; i < noOfUI; ++i) {
                            (controls.Find(string.Format("UI{0}State", i), true)[0] as LED).Active = Convert.ToBoolean(((ushort?)registers["UNIVERSAL_INPUT_FLAG"].value ?? (ushort)0) & (1 << i));
                            (controls.Find(string.Format("UI{0}Voltage", i), true)[0] as Label).Text = ((ushort?)this.registers[string.Format("UI{0}_VOLTAGE", i)].value ?? (ushort)0).ToString();
                            (controls.Find(string.Format("UI{0}Temperature", i), true)[0] as Label).Text = string.Format("{0} °C", (((short?)this.registers[string.Format("UI{0}_TEMP", i)].value ?? (short)0) / 10.0));
                            (controls.Find(string.Format("UI{0}Resistance", i), true)[0] as Label).Text = string.Format("{0} Ω", ((uint?)this.registers[string.Format("UI{0}_RESISTANCE", i)].value ?? (uint)0));

                            (controls.Find(string.Format("UI{0}CfgLbl", i), true)[0] as Label).Text = temp[(short)registers[string.Format("UI{0}_TEMP_CFG", i)].value & 0x7F];
                            (controls.Find(string.Format("UI{0}Filter", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("UI{0}_FILTER_CFG", i)].value).ToString();

                            // Bit i of the resolution flag selects the radio button; both buttons
                            // are set explicitly so the pair always matches the register.
                            if (Convert.ToBoolean((ushort)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value & (1 << i))) {
                                (controls.Find(string.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = false;
                                (controls.Find(string.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = true;
                            }
                            else {
                                (controls.Find(string.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = true;
                                (controls.Find(string.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = false;
                            }
                        }
                        break;
                    // Analog outputs: toggles, value boxes and power-up fields come from their
                    // registers.
                    case 3:
                        // Mode names indexed by the low 3 bits of AO{i}_CFG, in the same order as
                        // the Configure dialog list, so code 2 shows PWM 10Hz.
                        string[] temp2 = new string[] {"0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz"};
                        for (byte i = 0; i < noOfAO; ++i) {
                            (controls.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["ANALOG_OUTPUT_FLAG"].value & (1 << i));
                            (controls.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("AO{0}_VALUE", i)].value).ToString();
                            (controls.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].value & (1 << i));
                            (controls.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("AO{0}_VALUE_ONPOWERUP", i)].value).ToString();
                            (controls.Find(string.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = temp2[(ushort)registers[string.Format("AO{0}_CFG", i)].value & 0x7];
                        }
                        (controls.Find("watchdog_ao", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG_TIME_CFG_AO"].value).ToString();
                        break;
                    // COM1 settings reversed from their stored encodings: stop bits 2 selects
                    // index 1, data bits 8 selects index 1, and parity and response delay are used
                    // as stored.
                    case 4:
                        (controls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value).ToString();
                        (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["STOP_BITS"].value - 1);
                        (controls.Find("databits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["DATA_BITS"].value - 7);
                        (controls.Find("parity", true)[0] as ComboBox).SelectedIndex = (ushort)registers["PARITY_BITS"].value;
                        (controls.Find("response", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY"].value).ToString();
                        break;
                    // COM2 uses the same decoding on the registers suffixed 2.
                    case 5:
                        (controls.Find("baudrate2", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE2"].value).ToString();
                        (controls.Find("stopbits2", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["STOP_BITS2"].value - 1);
                        (controls.Find("databits2", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["DATA_BITS2"].value - 7);
                        (controls.Find("parity2", true)[0] as ComboBox).SelectedIndex = (ushort)registers["PARITY_BITS2"].value;
                        (controls.Find("response2", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY2"].value).ToString();

                        break;
                    // Uptime seconds become days plus zero-padded hours, minutes and seconds:
                    // 90061 shows 1d, 01h:01m:01s.
                    case 6:
                        uint uptime = Convert.ToUInt32(registers["UPTIME"].value);
                        System.TimeSpan ts = System.TimeSpan.FromSeconds(uptime);
                        (controls.Find("Uptime", true)[0] as Label).Text = string.Format("{0}d, {1:D2}h:{2:D2}m:{3:D2}s", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
                        // Firmware version is the high byte of MODULE_TYPE_VERSION split into tens
                        // and units: 0x0C05 has high byte 12 and shows 1.2.
                        int fw = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                        (controls.Find("FirmwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", (fw / 10), (fw % 10));

                        // Hardware version is the whole register split the same way, so 23 shows
                        // 2.3.
                        int hw = (ushort)registers["HARDWARE_VERSION"].value;
                        (controls.Find("HardwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", (hw / 10), (hw % 10));
                        break;
                }
            }
            else {

                // BACnet mode has only page 0; the firmware revision is shown through ToString of
                // whatever value the register holds.
                switch (page) {
                    case 0: (controls.Find("FirmwareVersion", true)[0] as Label).Text = this.registers["FIRMWARE-VERSION"].value.ToString(); break;
                }
            }

            // Silently update mode off
            this.silentUpdate = false;
        }

        /// <summary>
        /// Same page switch as updateControlsPageByPage, but each editable control is written only
        /// while its register status is Unblocked, so a focused field (Blocked) or a just-stored
        /// edit (Changed) keeps the user's value. LEDs, measurements, mode labels and the
        /// information page are refreshed unconditionally, and silentUpdate again suppresses the
        /// change handlers during the writes.
        /// </summary>
        protected override void updateControls(int pageId) {
            // Silently update mode on
            silentUpdate = true;
            var controls = this.getControls().Controls;

            if (!isBacnetModule) {

                switch (pageId) {
                    case 0:
                        for (byte i = 0; i < noOfDI; ++i) {
                            (controls.Find(string.Format("DI{0}State", i), true)[0] as LED).Active = Convert.ToBoolean(((ushort?)registers["DIGITAL_INPUT"].value ?? (ushort)0) & (1 << i));
                            // The counter text is rewritten only while its own register is
                            // Unblocked.
                            if (this.registers[string.Format("DI{0}_COUNTER", i)].status == RegisterStatus.Unblocked) (controls.Find(string.Format("DI{0}Counter", i), true)[0] as TextBox).Text = ((uint)this.registers[string.Format("DI{0}_COUNTER", i)].value).ToString();
                            // All reset buttons are gated on the shared COUNTER_RESET_FLAG status,
                            // so one pending change holds all four.
                            if (registers["COUNTER_RESET_FLAG"].status == RegisterStatus.Unblocked)
                                (controls.Find(string.Format("DI{0}Reset", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["COUNTER_RESET_FLAG"].value & (1 << i));
                        }
                        break;
                    case 1:
                        for (byte i = 0; i < noOfDO; ++i) {
                            // Each bitmask register gates all of its toggles together: while
                            // DIGITAL_OUTPUT is not Unblocked, none of the DO state buttons is
                            // refreshed.
                            if (registers["DIGITAL_OUTPUT"].status == RegisterStatus.Unblocked)
                                (controls.Find(string.Format("DO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["DIGITAL_OUTPUT"].value & (1 << i));
                            if (registers["DIGITAL_OUTPUT_STATEONPOWERUP"].status == RegisterStatus.Unblocked)
                                (controls.Find(string.Format("DO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value & (1 << i));
                        }

                        // The watchdog box is gated by its own register's status.
                        if (registers["WATCHDOG_TIME_CFG_DO"].status == RegisterStatus.Unblocked)
                            (controls.Find("watchdog_do", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG_TIME_CFG_DO"].value).ToString();
                        break;
                    // Universal inputs: the same name table as in updateControlsPageByPage,
                    // rebuilt on each call.
                    case 2:
                        string[] temp = new string[128];
                        temp[16] = "PT1000";
                        temp[17] = "NI1000";
                        temp[0] = "DISABLE  RESISTANCE INPUT";
                        temp[1] = "10K3A1 NTC B=3975K";
                        temp[2] = "10K4A1 NTC B=3695K";
                        temp[3] = "10K NTC B=3435K Carel";
                        temp[4] = "20K6A1 NTC B=4262K";
                        temp[5] = "2.2K3A1 NTC B=3975K";
                        temp[6] = "3K3A1 NTC B=3975K";
                        temp[7] = "30K6A1 NTC B=4262K";
                        temp[8] = "SIE1";
                        temp[9] = "TAC1";
                        temp[10] = "SAT1";
                        temp[11] = "PT1000";
                        temp[12] = "NI1000";
                        temp[126] = "Resistance Input";
                        temp[127] = "Dry Contact Input";

                        for (byte i = 0; i < noOfUI; ++i) {
                            (controls.Find(string.Format("UI{0}State", i), true)[0] as LED).Active = Convert.ToBoolean(((ushort?)registers["UNIVERSAL_INPUT_FLAG"].value ?? (ushort)0) & (1 << i));
                            (controls.Find(string.Format("UI{0}Voltage", i), true)[0] as Label).Text = ((ushort?)this.registers[string.Format("UI{0}_VOLTAGE", i)].value ?? (ushort)0).ToString();
                            (controls.Find(string.Format("UI{0}Temperature", i), true)[0] as Label).Text = string.Format("{0} °C", (((short?)this.registers[string.Format("UI{0}_TEMP", i)].value ?? (short)0) / 10.0));
                            (controls.Find(string.Format("UI{0}Resistance", i), true)[0] as Label).Text = string.Format("{0} Ω", ((uint?)this.registers[string.Format("UI{0}_RESISTANCE", i)].value ?? (uint)0));

                            (controls.Find(string.Format("UI{0}CfgLbl", i), true)[0] as Label).Text = temp[(short)registers[string.Format("UI{0}_TEMP_CFG", i)].value & 0x7F];
                            // Filter boxes are gated per input, while the sensor type label above
                            // is refreshed every time regardless of status.
                            if (registers[string.Format("UI{0}_FILTER_CFG", i)].status == RegisterStatus.Unblocked)
                                (controls.Find(string.Format("UI{0}Filter", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("UI{0}_FILTER_CFG", i)].value).ToString();

                            // The format string has no placeholder, so this checks the one shared
                            // UNIVERSAL_INPUT_RESOLUTION_FLAG for every input.
                            if (registers[string.Format("UNIVERSAL_INPUT_RESOLUTION_FLAG", i)].status == RegisterStatus.Unblocked) {
                                if (Convert.ToBoolean((ushort)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value & (1 << i))) {
                                    (controls.Find(string.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = false;
                                    (controls.Find(string.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = true;
                                } else {
                                    (controls.Find(string.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = true;
                                    (controls.Find(string.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = false;
                                }
                            }
                        }
                        break;
                    case 3:
                        string[] temp2 = new string[] { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };
                        for (byte i = 0; i < noOfAO; ++i) {
                            // Flags are gated by the shared mask registers, values by each
                            // output's own register.
                            if (registers["ANALOG_OUTPUT_FLAG"].status == RegisterStatus.Unblocked)
                                (controls.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["ANALOG_OUTPUT_FLAG"].value & (1 << i));
                            if (registers[string.Format("AO{0}_VALUE", i)].status == RegisterStatus.Unblocked)
                                (controls.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("AO{0}_VALUE", i)].value).ToString();
                            if (registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].status == RegisterStatus.Unblocked)
                                (controls.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean((ushort)registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].value & (1 << i));
                            // The power-up value box is refreshed only while AO{i}_VALUE_ONPOWERUP
                            // is Unblocked; the mode label below is always refreshed.
                            if (registers[string.Format("AO{0}_VALUE_ONPOWERUP", i)].status == RegisterStatus.Unblocked)
                                (controls.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("AO{0}_VALUE_ONPOWERUP", i)].value).ToString();
                            (controls.Find(string.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = temp2[(ushort)registers[string.Format("AO{0}_CFG", i)].value & 0x7];
                        }

                        // The analog watchdog box follows the same status gate as the digital one.
                        if (registers["WATCHDOG_TIME_CFG_AO"].status == RegisterStatus.Unblocked)
                            (controls.Find("watchdog_ao", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG_TIME_CFG_AO"].value).ToString();
                        break;
                    case 4:
                        // Each COM1 setting is gated by its own register, so a combo the user has
                        // just changed is not reset until its status returns to Unblocked.
                        if (registers["BOUD_RATE"].status == RegisterStatus.Unblocked)
                            (controls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value).ToString();
                        if (registers["STOP_BITS"].status == RegisterStatus.Unblocked)
                            (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["STOP_BITS"].value - 1);
                        if (registers["DATA_BITS"].status == RegisterStatus.Unblocked)
                            (controls.Find("databits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["DATA_BITS"].value - 7);
                        if (registers["PARITY_BITS"].status == RegisterStatus.Unblocked)
                            (controls.Find("parity", true)[0] as ComboBox).SelectedIndex = (ushort)registers["PARITY_BITS"].value;
                        if (registers["RESPONSE_DELAY"].status == RegisterStatus.Unblocked)
                            (controls.Find("response", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY"].value).ToString();
                        break;
                    // COM2 applies the same per-register gates to the settings suffixed 2.
                    case 5:
                        if (registers["BOUD_RATE2"].status == RegisterStatus.Unblocked)
                            (controls.Find("baudrate2", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE2"].value).ToString();
                        if (registers["STOP_BITS2"].status == RegisterStatus.Unblocked)
                            (controls.Find("stopbits2", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["STOP_BITS2"].value - 1);
                        if (registers["DATA_BITS2"].status == RegisterStatus.Unblocked)
                            (controls.Find("databits2", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["DATA_BITS2"].value - 7);
                        if (registers["PARITY_BITS2"].status == RegisterStatus.Unblocked)
                            (controls.Find("parity2", true)[0] as ComboBox).SelectedIndex = (ushort)registers["PARITY_BITS2"].value;
                        if (registers["RESPONSE_DELAY2"].status == RegisterStatus.Unblocked)
                            (controls.Find("response2", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY2"].value).ToString();
                        break;
                    // Information values are read-only and refreshed unconditionally, decoded
                    // exactly as in updateControlsPageByPage.
                    case 6:
                        uint uptime = Convert.ToUInt32(registers["UPTIME"].value);
                        System.TimeSpan ts = System.TimeSpan.FromSeconds(uptime);
                        (controls.Find("Uptime", true)[0] as Label).Text = string.Format("{0}d, {1:D2}h:{2:D2}m:{3:D2}s", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
                        int fw = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                        (controls.Find("FirmwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", (fw / 10), (fw % 10));

                        int hw = (ushort)registers["HARDWARE_VERSION"].value;
                        (controls.Find("HardwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", (hw / 10), (hw % 10));
                        break;
                }
            }
            else {

                switch (pageId) {
                    case 0: (controls.Find("FirmwareVersion", true)[0] as Label).Text = this.registers["FIRMWARE-VERSION"].value.ToString(); break;
                }
            }

            // Silently update mode off
            this.silentUpdate = false;
        }

        /// <summary>
        /// Copies every editable field of the register-backed pages back into registers in one
        /// pass, parsing text with TryParse and rebuilding each bitmask from its buttons. It does
        /// not change register status, and in BACnet mode it does nothing. Sensor and mode codes
        /// from the Configure dialogs and the Modbus type selections are not read here; those
        /// registers change only through their handlers.
        /// </summary>
        protected override void readControls() {

            if (!isBacnetModule) {

                var controls = this.getControls().Controls;
                Reg r;

                // Counters and the reset mask are collected in one loop; a counter box with
                // unparsable text stores 0.
                ushort resetFlag = 0;
                for (byte i = 0; i < noOfDI; ++i) {
                    r = registers[string.Format("DI{0}_COUNTER", i)];
                    uint val = 0;
                    uint.TryParse((controls.Find(string.Format("DI{0}Counter", i), true)[0] as TextBox).Text, out val);
                    r.value = val;
                    registers[string.Format("DI{0}_COUNTER", i)] = r;

                    // Reset button i checked sets bit i, so only button 3 checked gives 8.
                    if ((controls.Find(string.Format("DI{0}Reset", i), true)[0] as CheckBox).Checked) {
                        resetFlag |= (ushort)(1 << i);
                    }
                }

                // The reset mask is stored once after the loop, replacing the previous value
                // entirely.
                r = registers["COUNTER_RESET_FLAG"];
                r.value = resetFlag;
                registers["COUNTER_RESET_FLAG"] = r;


                // setFlag and defFlag collect the live and power-up digital output masks, and are
                // reset and reused for the analog outputs below.
                ushort setFlag = 0;
                ushort defFlag = 0;
                for (byte i = 0; i < noOfDO; ++i) {
                    if ((controls.Find(string.Format("DO{0}State", i), true)[0] as CheckBox).Checked) {
                        setFlag |= (ushort)(1 << i);
                    }

                    if ((controls.Find(string.Format("DO{0}DefState", i), true)[0] as CheckBox).Checked) {
                        defFlag |= (ushort)(1 << i);
                    }
                }

                // Both digital output masks are stored after all four outputs have been scanned.
                r = registers["DIGITAL_OUTPUT"];
                r.value = setFlag;
                registers["DIGITAL_OUTPUT"] = r;
                r = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                r.value = defFlag;
                registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = r;


                // Filter values and the resolution mask: bit i is set when the 16 bit button of
                // input i is checked.
                ushort resolution = 0;
                for (byte i = 0; i < noOfUI; ++i) {
                    r = registers[string.Format("UI{0}_FILTER_CFG", i)];
                    ushort val = 0;
                    ushort.TryParse((controls.Find(string.Format("UI{0}Filter", i), true)[0] as TextBox).Text, out val);
                    r.value = val;
                    registers[string.Format("UI{0}_FILTER_CFG", i)] = r;

                    if ((controls.Find(string.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked) {
                        resolution |= (ushort)(1 << i);
                    }
                }

                // The resolution mask replaces the register value as a whole.
                r = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                r.value = resolution;
                registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = r;


                setFlag = 0;
                defFlag = 0;
                for (byte i = 0; i < noOfAO; ++i) {
                    if ((controls.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked) {
                        setFlag |= (ushort)(1 << i);
                    }

                    // Analog values are parsed as ushort here, so text above 65535 or non-numeric
                    // text stores 0.
                    r = registers[string.Format("AO{0}_VALUE", i)];
                    ushort val = 0;
                    ushort.TryParse((controls.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text, out val);
                    r.value = val;
                    registers[string.Format("AO{0}_VALUE", i)] = r;

                    if ((controls.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked) {
                        defFlag |= (ushort)(1 << i);
                    }

                    r = registers[string.Format("AO{0}_VALUE_ONPOWERUP", i)];
                    val = 0;
                    ushort.TryParse((controls.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text, out val);
                    r.value = val;
                    registers[string.Format("AO{0}_VALUE_ONPOWERUP", i)] = r;
                }

                // The live and power-up analog masks are stored after all six outputs have been
                // scanned.
                r = registers["ANALOG_OUTPUT_FLAG"];
                r.value = setFlag;
                registers["ANALOG_OUTPUT_FLAG"] = r;
                r = registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"];
                r.value = defFlag;
                registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"] = r;


                // COM1 fields are re-encoded as the handlers do: stop bits index + 1, data bits
                // index + 7, parity as the index.
                r = registers["BOUD_RATE"];
                ushort val2 = 0;
                ushort.TryParse((controls.Find("baudrate", true)[0] as TextBox).Text, out val2);
                r.value = val2;
                registers["BOUD_RATE"] = r;
                r = registers["STOP_BITS"];
                r.value = (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex + 1;
                registers["STOP_BITS"] = r;
                r = registers["DATA_BITS"];
                r.value = (controls.Find("databits", true)[0] as ComboBox).SelectedIndex + 7;
                registers["DATA_BITS"] = r;
                r = registers["PARITY_BITS"];
                r.value = (controls.Find("parity", true)[0] as ComboBox).SelectedIndex;
                registers["PARITY_BITS"] = r;
                r = registers["RESPONSE_DELAY"];
                val2 = 0;
                ushort.TryParse((controls.Find("response", true)[0] as TextBox).Text, out val2);
                r.value = val2;
                registers["RESPONSE_DELAY"] = r;

                // Both watchdog boxes are read as ushort; empty or out-of-range text stores 0.
                r = registers["WATCHDOG_TIME_CFG_DO"];
                val2 = 0;
                ushort.TryParse((controls.Find("watchdog_do", true)[0] as TextBox).Text, out val2);
                r.value = val2;
                registers["WATCHDOG_TIME_CFG_DO"] = r;
                r = registers["WATCHDOG_TIME_CFG_AO"];
                val2 = 0;
                ushort.TryParse((controls.Find("watchdog_ao", true)[0] as TextBox).Text, out val2);
                r.value = val2;
                registers["WATCHDOG_TIME_CFG_AO"] = r;

                // COM2 fields use the same parsing and encodings as COM1.
                r = registers["BOUD_RATE2"];
                val2 = 0;
                ushort.TryParse((controls.Find("baudrate2", true)[0] as TextBox).Text, out val2);
                r.value = val2;
                registers["BOUD_RATE2"] = r;
                r = registers["STOP_BITS2"];
                r.value = (controls.Find("stopbits2", true)[0] as ComboBox).SelectedIndex + 1;
                registers["STOP_BITS2"] = r;
                r = registers["DATA_BITS2"];
                r.value = (controls.Find("databits2", true)[0] as ComboBox).SelectedIndex + 7;
                registers["DATA_BITS2"] = r;
                r = registers["PARITY_BITS2"];
                r.value = (controls.Find("parity2", true)[0] as ComboBox).SelectedIndex;
                registers["PARITY_BITS2"] = r;
                r = registers["RESPONSE_DELAY2"];
                val2 = 0;
                ushort.TryParse((controls.Find("response2", true)[0] as TextBox).Text, out val2);
                r.value = val2;
                registers["RESPONSE_DELAY2"] = r;
            }
        }
    }
}
