/*
 * Builds the settings and status view for one device type and moves values between a table of
 * named registers and its WinForms controls. Each constructor fills the table first, either with
 * serial-line registers or, for BACnet-connected devices, with one firmware property. It then lays
 * out a single tab whose rows depend on the isBacnetModule and isIpModule flags. The two update
 * methods copy register values into the controls under silentUpdate, decoding the CFG_DIP_SWITCH
 * bits into a baud rate and a protocol. Event handlers and readControls copy user edits back.
 * Editable fields mark their register Blocked on focus and Changed on commit, and updateControls
 * refreshes a field only while its register is Unblocked.
 */
using System;
using System.Windows.Forms;
using System.IO.BACnet;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Three flags are set at construction and decide which registers exist and which rows
    /// CreateControls builds. Of the flags, only isBacNetSlave is assigned again later, by the
    /// update methods.
    /// </summary>
    public class ModuleFCU : Module
    {
        /// <summary>
        /// Assigned from the protocol bits of CFG_DIP_SWITCH on each page-0 refresh, becoming true
        /// for the value 0b11. It is read right afterwards to choose the base added to the DIP
        /// address when a default BACnet Id is shown.
        /// </summary>
        protected bool isBacNetSlave = false;
        /// <summary>
        /// True for devices reached over IP. It removes the Modbus address, BACnet Id and protocol
        /// rows from the layout, and it changes the label shown for protocol value 0b11 in
        /// updateControlsPageByPage.
        /// </summary>
        protected bool isIpModule = false;
        /// <summary>
        /// Set only by the BACnet constructor. It replaces the serial register set with one BACnet
        /// property and replaces the RS485 and statistics rows with the BACnet information rows.
        /// </summary>
        protected bool isBacnetModule = false;

        /// <summary>
        /// Device instance copied from the BacNode at construction. It must be assigned before
        /// createBacnetObjects, which builds the device object identifier from it.
        /// </summary>
        protected uint bacnetId = 0;

        /// <summary>
        /// Every constructor fills the register table before building the controls. The handlers
        /// created in CreateControls look registers up by key only when they fire, not while the
        /// form is being built.
        /// </summary>
        public ModuleFCU(byte addr, Communication.Modbus mb) : base(addr, mb) { createRegisters(); CreateControls(); }
        /// <summary>
        /// A call with only a USB argument binds here rather than to the overload with the optional
        /// bool, because C# overload resolution prefers the candidate that needs no default
        /// arguments. That other overload is reached only when the bool is passed explicitly.
        /// </summary>
        public ModuleFCU(Communication.USB usb) : base(usb) { createRegisters(); CreateControls(); }
        public ModuleFCU(byte addr, Communication.TCP tcp) : base(addr, tcp) { createRegisters(); CreateControls(); }

        /// <summary>
        /// isIpModule is set before CreateControls runs. The layout reads it once and is not
        /// rebuilt later, so the flag must already be final at this point.
        /// </summary>
        public ModuleFCU(Communication.USB usb, bool ipModule = false) : base(usb) { isIpModule = ipModule; createRegisters(); CreateControls(); }
        /// <summary>
        /// Same as the TCP constructor above plus the IP flag. A two-argument call binds to the
        /// overload without the optional parameter, so this one runs only when the bool is given.
        /// </summary>
        public ModuleFCU(byte addr, Communication.TCP tcp, bool ipModule = false) : base(addr, tcp) { isIpModule = ipModule; createRegisters(); CreateControls(); }

        /// <summary>
        /// Order matters here: bacnetId and isBacnetModule must be set before createBacnetObjects
        /// and CreateControls, which both read them. This path never calls createRegisters, so only
        /// the FIRMWARE-VERSION entry exists, and every serial-register lookup is guarded by an
        /// isBacnetModule check.
        /// </summary>
        public ModuleFCU(BacNode type, BacnetClient comm, bool ipModule = false) : base(type, comm)
        { isIpModule = ipModule; isBacnetModule = true; bacnetId = type.device_id; createBacnetObjects(); CreateControls(); }

        /// <summary>
        /// Static, so a caller can match a device type without creating an instance. It always
        /// returns the same fixed number.
        /// </summary>
        public static byte getId()
        {
            return 110;
        }

        /// <summary>
        /// Returns the same text as getStaticString, but through the overridable instance member.
        /// </summary>
        public override string getName()
        {
            return "FCU";
        }
        public static string getStaticString()
        {
            return "FCU";
        }

        /// <summary>
        /// Registers the serial-device table. The first argument is 0 for every entry, and the
        /// second advances by one after each u16 and by two after each u32, so the entries run back
        /// to back from 0 to 20. The keys are the strings the rest of the class looks up, so
        /// renaming one here means renaming every lookup. The RW entries are the ones the control
        /// handlers mark Changed.
        /// </summary>
        protected void createRegisters()
        {
            // Only this entry gets an initial value, a boxed ushort 0. The update methods turn its
            // high byte into the displayed firmware version.
            registers.Add("MODULE_TYPE_VERSION", new Reg(0, 0, RegisterSize.u16, RegisterType.RO, (ushort)0));
            registers.Add("ADDR_DIP_SWITCH", new Reg(0, 1, RegisterSize.u16, RegisterType.RO));
            registers.Add("CFG_DIP_SWITCH", new Reg(0, 2, RegisterSize.u16, RegisterType.RO));

            registers.Add("RECEIVED_FRAMES_COUNTER", new Reg(0, 3, RegisterSize.u32, RegisterType.RO));
            registers.Add("ERROR_FRAMES_COUNTER", new Reg(0, 5, RegisterSize.u32, RegisterType.RO));
            registers.Add("TRANSMITTED_FRAME_COUNTER", new Reg(0, 7, RegisterSize.u32, RegisterType.RO));
            registers.Add("CPU_SPEED", new Reg(0, 9, RegisterSize.u32, RegisterType.RO));
            registers.Add("LIVE_TIME", new Reg(0, 11, RegisterSize.u32, RegisterType.RO));
            registers.Add("RESET_SOURCE", new Reg(0, 13, RegisterSize.u16, RegisterType.RO));
            // Stored and unboxed as uint. The value 0xFFFFFFFF makes the update methods show a
            // default Id derived from ADDR_DIP_SWITCH instead of this value.
            registers.Add("BACNET_DEVICE_ID", new Reg(0, 14, RegisterSize.u32, RegisterType.RW));
            // Holds the user rate in units of ten baud. The display multiplies it by 10, so a
            // stored 960 is shown as 9600 baud.
            registers.Add("BOUD_RATE", new Reg(0, 16, RegisterSize.u16, RegisterType.RW));
            // Stored as 1 or 2. The stopbits combo index is this value minus one.
            registers.Add("STOP_BITS", new Reg(0, 17, RegisterSize.u16, RegisterType.RW));
            // Stored as 7 or 8. The databits combo index is this value minus seven.
            registers.Add("DATA_BITS", new Reg(0, 18, RegisterSize.u16, RegisterType.RW));
            // Stored directly as the parity combo index, 0 to 4, in the order None, Odd, Even,
            // Force 1, Force 0.
            registers.Add("PARITY_BITS", new Reg(0, 19, RegisterSize.u16, RegisterType.RW));
            // Shown in the Response delay [ms] text box and parsed back from it as a ushort.
            registers.Add("REPLY_DELAY", new Reg(0, 20, RegisterSize.u16, RegisterType.RW));
        }
        /// <summary>
        /// Registers one read-only entry that refers to the firmware revision property of the
        /// device object numbered bacnetId, rather than to a numbered register. The BACnet branches
        /// of the update methods display its value as text.
        /// </summary>
        protected void createBacnetObjects()
        {
            registers.Add("FIRMWARE-VERSION",
                new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.PROP_FIRMWARE_REVISION, RegisterType.RO, RegisterSize.u16));
        }

        /// <summary>
        /// Builds one tab holding a three-column table. Each setting row puts a label in column 0
        /// and a value in column 1, and tableRowIndex advances only after the value is added, so
        /// both land on the same row. Header and blank spacer labels span two columns and advance
        /// the row themselves. Control names are the keys the update and read methods pass to
        /// Controls.Find, so each looked-up name must exist once in the layout being built.
        /// </summary>
        protected void CreateControls()
        {
            createPanel();
            TabControl tc = new TabControl();
            tc.Name = "TabControl";
            tc.Dock = DockStyle.Fill;
            // Records the selected tab index in currentPage. Only index 0 exists here, which
            // matches the single case 0 handled by both update methods.
            tc.SelectedIndexChanged += (a, b) =>
            {
                currentPage = tc.SelectedIndex;
            };

            TabPage tpCOMM = new Widgets.Components.FocusableTabPage();
            tpCOMM.Name = "tpCOMM";
            // The tab title depends only on the connection type fixed at construction.
            tpCOMM.Text = isBacnetModule ? "Device Information" : "RS485 Configuration";
            tc.TabPages.Add(tpCOMM);

            TableLayoutPanel tpCOMMtable = new Widgets.Components.FocusableTableLayoutPanel();
            tpCOMMtable.Name = "tlpCOMM";
            tpCOMMtable.AutoSize = true;
            // The third column holds only baudrateLbl, which shows the user baud rate converted to
            // baud.
            tpCOMMtable.ColumnCount = 3;
            for (int i = 0; i < tpCOMMtable.ColumnCount; i++)
            {
                tpCOMMtable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }
            tpCOMMtable.Padding = new Padding(10);
            tpCOMMtable.Location = new System.Drawing.Point(0, 0);
            // Twenty rows is exactly what the fullest layout uses. A serial device not on IP needs
            // 7 communication rows, 5 device rows, 5 statistics rows and 3 information rows. An IP
            // device uses 15 rows and a BACnet device uses 8.
            tpCOMMtable.RowCount = 20;
            for (int i = 0; i < tpCOMMtable.RowCount; i++)
            {
                tpCOMMtable.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // Next free row. Each block below advances it, so sections stack in order without
            // fixed row numbers and can be skipped by the flags.
            int tableRowIndex = 0;
            // The same variable is reused for every label. A fresh Label is created before each
            // reuse, so no control instance is added to the table twice.
            Label lbl = new Label();
            // Serial devices get the RS485 settings section. BACnet devices skip it and get the
            // BACnet information block instead.
            if (!isBacnetModule)
            {
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Communication Configuration";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex++);
                tpCOMMtable.SetColumnSpan(lbl, 2);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Actual baud rate";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                // Read-only. The update methods fill it with the rate selected by the DIP switch
                // or, when the switch selects none, with the user rate.
                TextBox actualBaudrate = new TextBox();
                actualBaudrate.AutoSize = true;
                actualBaudrate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                actualBaudrate.Name = "actualBaudrate";
                actualBaudrate.Text = "0 baud";
                actualBaudrate.ReadOnly = true;
                tpCOMMtable.Controls.Add(actualBaudrate, 1, tableRowIndex++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "User baud rate";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                // Editable user baud rate, entered in tens of baud and bound to BOUD_RATE.
                TextBox baudrate = new Widgets.Components.BackColorChangingTextBox();
                baudrate.AutoSize = true;
                baudrate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                baudrate.Name = "baudrate";
                baudrate.Text = "0";
                // Mirrors the entry into baudrateLbl as the text times 10, so 960 shows 9600 baud.
                // Empty or non-numeric text makes Convert.ToUInt32 throw, and the catch leaves the
                // label at its previous text. The handler also fires when the update methods set
                // the text, which keeps the label in step with the register.
                baudrate.TextChanged += (s, e) =>
                {
                    try
                    {
                        (this.getControls().Controls.Find("baudrateLbl", true)[0] as Label).Text = string.Format("{0} baud", Convert.ToUInt32(((TextBox)s).Text) * 10);
                    }
                    catch { }
                };
                // Focus marks BOUD_RATE Blocked, so updateControls stops overwriting this box
                // while the user types.
                baudrate.Enter += (s, e) =>
                {
                    Reg tmp = registers["BOUD_RATE"];
                    tmp.status = RegisterStatus.Blocked;
                    registers["BOUD_RATE"] = tmp;
                };
                // On leaving, the text is parsed and the register is marked Changed even if
                // nothing was edited. A failed parse, such as abc or 70000, leaves val at 0, so 0
                // is stored.
                baudrate.Leave += (s, e) =>
                {
                    Reg tmp = registers["BOUD_RATE"];
                    tmp.status = RegisterStatus.Changed;
                    ushort val = 0;
                    ushort.TryParse(((TextBox)s).Text, out val);
                    tmp.value = val;
                    registers["BOUD_RATE"] = tmp;
                };
                tpCOMMtable.Controls.Add(baudrate, 1, tableRowIndex);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Name = "baudrateLbl";
                lbl.Text = "0 baud";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                // Placed in column 2 of the baud rate row. tableRowIndex advances here rather than
                // after the text box.
                tpCOMMtable.Controls.Add(lbl, 2, tableRowIndex++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Stop bits";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                // Item order maps index 0 to one stop bit and index 1 to two stop bits.
                ComboBox stopbits = new ComboBox();
                stopbits.Items.Add("1");
                stopbits.Items.Add("2");
                stopbits.AutoSize = true;
                stopbits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // The default selection is set before the handler below is attached, so building
                // the form does not mark STOP_BITS Changed.
                stopbits.SelectedIndex = 0;
                stopbits.Name = "stopbits";
                // Combo boxes block their register on focus but have no Leave handler. The
                // register becomes Changed only when a selection is made.
                stopbits.Enter += (s, e) =>
                {
                    Reg tmp = registers["STOP_BITS"];
                    tmp.status = RegisterStatus.Blocked;
                    registers["STOP_BITS"] = tmp;
                };
                // silentUpdate is true while the update methods set SelectedIndex, so only user
                // selections reach the register. For example, index 1 stores 2.
                stopbits.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg tmp = registers["STOP_BITS"];
                    tmp.status = RegisterStatus.Changed;
                    ushort val = (ushort)(((ComboBox)s).SelectedIndex + 1);
                    tmp.value = val;
                    registers["STOP_BITS"] = tmp;
                };
                tpCOMMtable.Controls.Add(stopbits, 1, tableRowIndex++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Data bits";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                // Index 0 means 7 data bits and index 1 means 8. The default index 1 is set before
                // the handler is attached, so it does not mark DATA_BITS Changed.
                ComboBox databits = new ComboBox();
                databits.Items.Add("7");
                databits.Items.Add("8");
                databits.AutoSize = true;
                databits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                databits.SelectedIndex = 1;
                databits.Name = "databits";
                databits.Enter += (s, e) =>
                {
                    Reg tmp = registers["DATA_BITS"];
                    tmp.status = RegisterStatus.Blocked;
                    registers["DATA_BITS"] = tmp;
                };
                // Stores index plus 7, so choosing 8 (index 1) writes 8. The handler returns early
                // during silent updates.
                databits.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg tmp = registers["DATA_BITS"];
                    tmp.status = RegisterStatus.Changed;
                    ushort val = (ushort)(((ComboBox)s).SelectedIndex + 7);
                    tmp.value = val;
                    registers["DATA_BITS"] = tmp;
                };
                tpCOMMtable.Controls.Add(databits, 1, tableRowIndex++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Parity bits";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                // Item order defines the stored parity code: None 0, Odd 1, Even 2, Force 1 3,
                // Force 0 4.
                ComboBox parity = new ComboBox();
                parity.Items.Add("None");
                parity.Items.Add("Odd");
                parity.Items.Add("Even");
                parity.Items.Add("Force 1");
                parity.Items.Add("Force 0");
                parity.AutoSize = true;
                parity.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                parity.SelectedIndex = 0;
                parity.Name = "parity";
                parity.Enter += (s, e) =>
                {
                    Reg tmp = registers["PARITY_BITS"];
                    tmp.status = RegisterStatus.Blocked;
                    registers["PARITY_BITS"] = tmp;
                };
                // The selected index is stored unchanged as the parity code. The handler returns
                // early during silent updates.
                parity.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg tmp = registers["PARITY_BITS"];
                    tmp.status = RegisterStatus.Changed;
                    ushort val = (ushort)(((ComboBox)s).SelectedIndex);
                    tmp.value = val;
                    registers["PARITY_BITS"] = tmp;
                };
                tpCOMMtable.Controls.Add(parity, 1, tableRowIndex++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Response delay [ms]";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                // Reply delay in milliseconds, bound to REPLY_DELAY. It uses the same focus-block
                // and leave-commit handling as the baud rate box.
                TextBox response = new Widgets.Components.BackColorChangingTextBox();
                response.AutoSize = true;
                response.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                response.Name = "response";
                response.Text = "0";
                response.Enter += (s, e) =>
                {
                    Reg tmp = registers["REPLY_DELAY"];
                    tmp.status = RegisterStatus.Blocked;
                    registers["REPLY_DELAY"] = tmp;
                };
                // A parse failure, or a value above 65535, stores 0. The status becomes Changed on
                // every leave.
                response.Leave += (s, e) =>
                {
                    Reg tmp = registers["REPLY_DELAY"];
                    tmp.status = RegisterStatus.Changed;
                    ushort val = 0;
                    ushort.TryParse(((TextBox)s).Text, out val);
                    tmp.value = val;
                    registers["REPLY_DELAY"] = tmp;
                };
                tpCOMMtable.Controls.Add(response, 1, tableRowIndex++);

                // IP devices omit this whole block, so the ModbusAddress, BacnetId and
                // ProtocolType boxes exist only for serial devices not on IP.
                if (!isIpModule)
                {
                    // Empty label spanning two columns, used as a blank spacer row between
                    // sections.
                    Label seperatorLbl = new Label();
                    seperatorLbl.AutoSize = true;
                    seperatorLbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tpCOMMtable.Controls.Add(seperatorLbl, 0, tableRowIndex++);
                    tpCOMMtable.SetColumnSpan(seperatorLbl, 2);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Device Configuration";
                    lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex++);
                    tpCOMMtable.SetColumnSpan(lbl, 2);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Modbus Address";
                    lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                    // The variable is reused for three different boxes in this block. Each box
                    // gets its own Name, which is what the update methods look up.
                    TextBox cfgModbusAddr = new TextBox();
                    cfgModbusAddr.AutoSize = true;
                    cfgModbusAddr.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    cfgModbusAddr.Name = "ModbusAddress";
                    cfgModbusAddr.Text = "0";
                    // Read-only. It shows ADDR_DIP_SWITCH as written by the update methods.
                    cfgModbusAddr.ReadOnly = true;
                    tpCOMMtable.Controls.Add(cfgModbusAddr, 1, tableRowIndex++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "BACnet Id";
                    lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                    // Editable BACnet device instance, bound to BACNET_DEVICE_ID.
                    cfgModbusAddr = new Widgets.Components.BackColorChangingTextBox();
                    cfgModbusAddr.AutoSize = true;
                    cfgModbusAddr.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    cfgModbusAddr.Name = "BacnetId";
                    cfgModbusAddr.Text = "0";
                    cfgModbusAddr.Enter += (s, e) =>
                    {
                        Reg tmp = registers["BACNET_DEVICE_ID"];
                        tmp.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID"] = tmp;
                    };
                    // Parses the text as uint and stores it as a boxed uint, which matches the
                    // (uint) unboxing in the update methods. Invalid text stores 0. An entered
                    // 4294967295 equals 0xFFFFFFFF, so the update methods then show the default Id
                    // instead.
                    cfgModbusAddr.Leave += (s, e) =>
                    {
                        Reg tmp = registers["BACNET_DEVICE_ID"];
                        tmp.status = RegisterStatus.Changed;
                        uint val = 0;
                        bool retVal = uint.TryParse(((TextBox)s).Text, out val);
                        tmp.value = val;
                        registers["BACNET_DEVICE_ID"] = tmp;
                    };
                    tpCOMMtable.Controls.Add(cfgModbusAddr, 1, tableRowIndex++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = "Protocol Type";
                    lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                    // Read-only. It shows the decoded protocol bits of CFG_DIP_SWITCH.
                    cfgModbusAddr = new TextBox();
                    cfgModbusAddr.AutoSize = true;
                    cfgModbusAddr.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    cfgModbusAddr.Name = "ProtocolType";
                    cfgModbusAddr.Text = "Unknown";
                    cfgModbusAddr.ReadOnly = true;
                    tpCOMMtable.Controls.Add(cfgModbusAddr, 1, tableRowIndex++);
                }
            }

            // BACnet devices get identity fields instead of serial settings. None of these boxes
            // is bound to a register.
            if(isBacnetModule)
            {
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "BACnet Information";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.SetColumnSpan(lbl, 2);
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex++);
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "BACnet Id";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                // Filled once at build time from bacDevice.device_id. The BACnet branches of the
                // update methods do not touch it afterwards.
                TextBox cfgModbusAddr = new TextBox();
                cfgModbusAddr.AutoSize = true;
                cfgModbusAddr.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cfgModbusAddr.Name = "BacnetId";
                cfgModbusAddr.ReadOnly = true;
                cfgModbusAddr.Text = bacDevice.device_id.ToString();
                tpCOMMtable.Controls.Add(cfgModbusAddr, 1, tableRowIndex++);

                // Forwards each click to changeBacnetID with the original sender and event
                // arguments.
                Button button = new Button();
                button.AutoSize = true;
                button.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                button.Name = "changeBacnetId";
                button.Text = "Change BACnet ID";
                button.Click += (s, e) => { changeBacnetID(s, e); };
                tpCOMMtable.Controls.Add(button, 1, tableRowIndex++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Vendor ID";
                lbl.Name = "vendorId";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                // Fixed text set at build time, read-only and not read from the device.
                cfgModbusAddr = new TextBox();
                cfgModbusAddr.AutoSize = true;
                cfgModbusAddr.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cfgModbusAddr.Name = "deviceVendorId";
                cfgModbusAddr.Text = "826";
                cfgModbusAddr.ReadOnly = true;
                tpCOMMtable.Controls.Add(cfgModbusAddr, 1, tableRowIndex++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Vendor Name";
                lbl.Name = "vendorName";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                // Fixed text set at build time, read-only and not read from the device.
                cfgModbusAddr = new TextBox();
                cfgModbusAddr.AutoSize = true;
                cfgModbusAddr.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cfgModbusAddr.Name = "deviceVendorName";
                cfgModbusAddr.Text = "Example Controls";
                cfgModbusAddr.ReadOnly = true;
                tpCOMMtable.Controls.Add(cfgModbusAddr, 1, tableRowIndex++);

                // Blank two-column spacer row that closes the BACnet block.
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex++);
                tpCOMMtable.SetColumnSpan(lbl, 2);
            }

            // The frame counters exist only in the serial register table, so only serial devices
            // get these rows.
            if(!isBacnetModule)
            {
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Statistics";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex++);
                tpCOMMtable.SetColumnSpan(lbl, 2);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Received Frames";
                lbl.Name = "ReceivedFrames";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                // Each counter box is named after its register key, so the update methods find it
                // by that same string.
                TextBox cfgRevFrames = new TextBox();
                cfgRevFrames.AutoSize = true;
                cfgRevFrames.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cfgRevFrames.Name = "RECEIVED_FRAMES_COUNTER";
                cfgRevFrames.Text = "0";
                cfgRevFrames.ReadOnly = true;
                tpCOMMtable.Controls.Add(cfgRevFrames, 1, tableRowIndex++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Error Frames";
                lbl.Name = "ErrorFrames";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                cfgRevFrames = new TextBox();
                cfgRevFrames.AutoSize = true;
                cfgRevFrames.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cfgRevFrames.Name = "ERROR_FRAMES_COUNTER";
                cfgRevFrames.Text = "0";
                cfgRevFrames.ReadOnly = true;
                tpCOMMtable.Controls.Add(cfgRevFrames, 1, tableRowIndex++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Transmitted Frames";
                lbl.Name = "TransmittedFrames";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                cfgRevFrames = new TextBox();
                cfgRevFrames.AutoSize = true;
                cfgRevFrames.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cfgRevFrames.Name = "TRANSMITTED_FRAME_COUNTER";
                cfgRevFrames.Text = "0";
                cfgRevFrames.ReadOnly = true;
                tpCOMMtable.Controls.Add(cfgRevFrames, 1, tableRowIndex++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex++);
                tpCOMMtable.SetColumnSpan(lbl, 2);
            }

            // Shown for every device type. For BACnet devices, the firmware row below is the only
            // row in this section.
            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text ="Information";
            lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex++);
            tpCOMMtable.SetColumnSpan(lbl, 2);

            // Uptime comes from LIVE_TIME, which only the serial table defines.
            if (!isBacnetModule)
            {
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lbl.Text = "Uptime";
                lbl.Name = "LiveTime";
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);

                TextBox liveTime = new TextBox();
                liveTime.AutoSize = true;
                liveTime.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                liveTime.Name = "LIVE_TIME";
                liveTime.Text = "0";
                liveTime.ReadOnly = true;
                tpCOMMtable.Controls.Add(liveTime, 1, tableRowIndex++);
            }

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbl.Text = "Firmware Version";
            lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tpCOMMtable.Controls.Add(lbl, 0, tableRowIndex);
            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Placeholder text shown until the first page-0 update replaces it.
            lbl.Text = "?.?";
            lbl.Name = "FirmwareVersion";
            lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tpCOMMtable.Controls.Add(lbl, 1, tableRowIndex++);

            // The table goes into the tab, and the tab control is passed to addControl only after
            // every row has been built.
            tpCOMM.Controls.Add(tpCOMMtable);
            addControl(tc);
        }

        /// <summary>
        /// Refreshes every page-0 control from the registers without checking register status, so
        /// every editable field takes its register value. updateControls below does the same work
        /// but skips fields whose register is not Unblocked. silentUpdate stays true throughout, so
        /// assigning combo indexes does not mark registers Changed.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            silentUpdate = true;
            // Every Find below indexes [0], so it throws if CreateControls built no control with
            // that name.
            Control.ControlCollection controls = this.getControls().Controls;
            if(!isBacnetModule)
            {
                switch(page)
                {
                    case 0:
                        {
                            // CFG_DIP_SWITCH is created without a value. While its value is null,
                            // the user rate is shown and the protocol is not decoded.
                            if (registers["CFG_DIP_SWITCH"].value != null)
                            {
                                ushort confValue = (ushort)registers["CFG_DIP_SWITCH"].value;
                                // The low three bits select a fixed rate. For example, 26
                                // (0b11010) has low bits 010 and shows 4800 baud. The mask limits
                                // the value to 0–7, so only 0 reaches the default case, which
                                // shows BOUD_RATE times 10; 960 gives 9600 baud, computed in int.
                                switch (confValue & 0b00000111)
                                {
                                    case 0b0001:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                        break;
                                    case 0b0010:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                        break;
                                    case 0b0011:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                        break;
                                    case 0b0100:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                        break;
                                    case 0b0101:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                        break;
                                    case 0b0110:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                        break;
                                    case 0b0111:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                        break;
                                    default:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value * 10).ToString() + " baud";
                                        break;
                                }
                                // Reset before decoding, so a device whose bits moved away from
                                // 0b11 stops being treated as a slave.
                                isBacNetSlave = false;
                                string tpeStr = "";
                                // Bits 3 and 4 give the protocol. For 26, (26 >> 3) & 3 = 3, which
                                // is shown as BACnet on an IP device and BACnet SLAVE otherwise.
                                // The mask limits the value to 0–3, so the default case is not
                                // reached.
                                switch ((confValue >> 3) & 0b000000011)
                                {
                                    case 0b00:
                                        tpeStr = "Modbus RTU";
                                        break;
                                    case 0b01:
                                        tpeStr = "BACnet";
                                        break;
                                    case 0b10:
                                        tpeStr = "Modbus ASCII";
                                        break;
                                    case 0b11:
                                        tpeStr = isIpModule ? "BACnet" : "BACnet SLAVE";
                                        isBacNetSlave = true;
                                        break;
                                    default:
                                        tpeStr = "Unknown";
                                        break;
                                }
                                (controls.Find("ProtocolType", true)[0] as TextBox).Text = tpeStr;
                            }
                            else
                            {
                                (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value * 10).ToString() + " baud";
                            }
                            // The cast requires the stored value to be a boxed uint, which is what
                            // the BacnetId Leave handler writes.
                            uint devId = (uint)registers["BACNET_DEVICE_ID"].value;
                            // All bits set means no Id is configured, so a default is shown
                            // instead. With DIP address 5, that is 826133 for a serial slave and
                            // 826005 otherwise. The number is only displayed and is not written to
                            // the register.
                            if (devId == 0xFFFFFFFF)
                            {
                                if (isBacNetSlave && (!isIpModule))
                                    (controls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                                else
                                    (controls.Find("BacnetId", true)[0] as TextBox).Text = (826000 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                            }
                            else
                            {
                                (controls.Find("BacnetId", true)[0] as TextBox).Text = devId.ToString();
                            }
                            // IP devices have no ModbusAddress box, so it is written only for
                            // serial devices.
                            if (!isIpModule)
                                (controls.Find("ModbusAddress", true)[0] as TextBox).Text = ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();

                            (controls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value).ToString();
                            (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["STOP_BITS"].value - 1;
                            (controls.Find("databits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["DATA_BITS"].value - 7;
                            (controls.Find("parity", true)[0] as ComboBox).SelectedIndex = (ushort)registers["PARITY_BITS"].value;
                            (controls.Find("response", true)[0] as TextBox).Text = ((ushort)registers["REPLY_DELAY"].value).ToString();

                            // Only the high byte is used, split into two decimal digits. For
                            // example, 0x0C05 has high byte 12 and shows 1.2.
                            int verH = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                            (controls.Find("FirmwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", verH / 10, verH % 10);

                            (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                            (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["ERROR_FRAMES_COUNTER"].value).ToString();
                            (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = ((uint)registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();
                            // LIVE_TIME is taken as seconds. 3725 shows as 01:02:05, and a day or
                            // more adds a day count before a dot.
                            uint liveTimeSecs = (uint)registers["LIVE_TIME"].value;
                            TimeSpan span = TimeSpan.FromSeconds(liveTimeSecs);
                            (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = span.ToString();
                        }
                        // Only page 0 exists, so any other page value changes nothing.
                        break;
                }
            }
            else
            {
                // BACnet devices have only the firmware property to show.
                switch(page)
                {
                    case 0:
                        (controls.Find("FirmwareVersion", true)[0] as Label).Text = registers["FIRMWARE-VERSION"].value.ToString();
                        break;
                }
            }
            // Cleared so that later user selections update the registers again.
            silentUpdate = false;
        }
        /// <summary>
        /// Same decoding as updateControlsPageByPage, but editable fields and the BACnet Id are
        /// written only while their register is Unblocked. A field the user has focused (Blocked)
        /// or committed (Changed) keeps its text. silentUpdate guards the combo assignments in the
        /// same way.
        /// </summary>
        protected override void updateControls(int pageId)
        {
            /*
             * First, the content of the registers is converted to a string and
             * inserted into the correct textbox or combobox.
             */
            silentUpdate = true;
            Control.ControlCollection controls = this.getControls().Controls;
            if(!isBacnetModule)
            {
                switch (pageId)
                {
                    case 0:
                        {
                            // Same rate decode as above. The protocol decode below runs only for
                            // devices not on IP, since only they have a ProtocolType box.
                            if(registers["CFG_DIP_SWITCH"].value != null)
                            {
                                ushort confValue = (ushort)registers["CFG_DIP_SWITCH"].value;
                                switch (confValue & 0b00000111)
                                {
                                    case 0b0001:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                        break;
                                    case 0b0010:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                        break;
                                    case 0b0011:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                        break;
                                    case 0b0100:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                        break;
                                    case 0b0101:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                        break;
                                    case 0b0110:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                        break;
                                    case 0b0111:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                        break;
                                    default:
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value * 10).ToString() + " baud";
                                        break;
                                }
                                // For IP devices, isBacNetSlave keeps its previous value, but it
                                // is only read inside the non-IP branch below.
                                if(!isIpModule)
                                {
                                    isBacNetSlave = false;
                                    string tpeStr = "";
                                    switch ((confValue >> 3) & 0b000000011)
                                    {
                                        case 0b00:
                                            tpeStr = "Modbus RTU";
                                            break;
                                        case 0b01:
                                            tpeStr = "BACnet";
                                            break;
                                        case 0b10:
                                            tpeStr = "Modbus ASCII";
                                            break;
                                        case 0b11:
                                            // Here 0b11 is always labelled BACnet SLAVE, because
                                            // IP devices never reach this switch.
                                            tpeStr = "BACnet SLAVE";
                                            isBacNetSlave = true;
                                            break;
                                        default:
                                            tpeStr = "Unknown";
                                            break;
                                    }
                                    (controls.Find("ProtocolType", true)[0] as TextBox).Text = tpeStr;
                                }
                            }
                            else
                            {
                                (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value * 10).ToString() + " baud";
                            }
                            if (!isIpModule)
                            {
                                // The Id box is refreshed only while its register is Unblocked.
                                // The Modbus address below is read-only and is always refreshed.
                                if (registers["BACNET_DEVICE_ID"].status == RegisterStatus.Unblocked)
                                {
                                    uint devId = (uint)registers["BACNET_DEVICE_ID"].value;
                                    // Default-Id case: 0xFFFFFFFF shows the DIP address plus
                                    // 826128 for a slave or plus 826000 otherwise, so address 5
                                    // gives 826133 or 826005.
                                    if (devId == 0xFFFFFFFF)
                                    {
                                        if (isBacNetSlave)
                                            (controls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                                        else
                                            (controls.Find("BacnetId", true)[0] as TextBox).Text = (826000 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                                    }
                                    else
                                    {
                                        (controls.Find("BacnetId", true)[0] as TextBox).Text = devId.ToString();
                                    }
                                }
                                (controls.Find("ModbusAddress", true)[0] as TextBox).Text = ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                            }
                            // Each editable field is refreshed only while its register is
                            // Unblocked. Values must stay in range: STOP_BITS 3 or DATA_BITS 9
                            // gives an index past the item list, and SelectedIndex then throws
                            // ArgumentOutOfRangeException. STOP_BITS 0 or DATA_BITS 6 gives -1,
                            // which clears the selection.
                            if (registers["BOUD_RATE"].status == RegisterStatus.Unblocked)
                                (controls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value).ToString();
                            if (registers["STOP_BITS"].status == RegisterStatus.Unblocked)
                                (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["STOP_BITS"].value - 1;
                            if (registers["DATA_BITS"].status == RegisterStatus.Unblocked)
                                (controls.Find("databits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["DATA_BITS"].value - 7;
                            if (registers["PARITY_BITS"].status == RegisterStatus.Unblocked)
                                (controls.Find("parity", true)[0] as ComboBox).SelectedIndex = (ushort)registers["PARITY_BITS"].value;
                            if(registers["REPLY_DELAY"].status == RegisterStatus.Unblocked)
                                (controls.Find("response", true)[0] as TextBox).Text = ((ushort)registers["REPLY_DELAY"].value).ToString();

                            // Same firmware formula as above. For example, high byte 23 shows 2.3.
                            int verH = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                            (controls.Find("FirmwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", verH / 10, verH % 10);

                            (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                            (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["ERROR_FRAMES_COUNTER"].value).ToString();
                            (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = ((uint)registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();
                            // Seconds converted to a TimeSpan. For example, 90061 seconds shows as
                            // 1.01:01:01.
                            uint liveTimeSecs = (uint)registers["LIVE_TIME"].value;
                            TimeSpan span = TimeSpan.FromSeconds(liveTimeSecs);
                            (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = span.ToString();
                        }
                        break;
                }
            }
            else
            {
                switch (pageId)
                {
                    case 0:
                        (controls.Find("FirmwareVersion", true)[0] as Label).Text = registers["FIRMWARE-VERSION"].value.ToString();
                        break;
                }
            }
            // Cleared so that user selections again reach the registers.
            silentUpdate = false;
        }

        /// <summary>
        /// Copies every editable serial field back into its register value using the inverse of the
        /// update mappings: index plus 1, index plus 7, the index itself, and parsed text. Status
        /// is left unchanged here, unlike in the event handlers. BACnet devices have no editable
        /// fields, so for them nothing happens.
        /// </summary>
        protected override void readControls()
        {
            if(!isBacnetModule)
            {
                Control.ControlCollection controls = this.getControls().Controls;
                Reg tmp = registers["BOUD_RATE"];
                ushort val = 0;
                // Non-numeric or out-of-range text stores 0.
                ushort.TryParse((controls.Find("baudrate", true)[0] as TextBox).Text, out val);
                tmp.value = val;
                registers["BOUD_RATE"] = tmp;

                tmp = registers["STOP_BITS"];
                // A cleared selection (index -1) stores 0.
                tmp.value = (ushort)((controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex + 1);
                registers["STOP_BITS"] = tmp;

                tmp = registers["DATA_BITS"];
                // Index 1 stores 8. A cleared selection stores 6.
                tmp.value = (ushort)((controls.Find("databits", true)[0] as ComboBox).SelectedIndex + 7);
                registers["DATA_BITS"] = tmp;

                tmp = registers["PARITY_BITS"];
                tmp.value = (ushort)((controls.Find("parity", true)[0] as ComboBox).SelectedIndex);
                registers["PARITY_BITS"] = tmp;

                tmp = registers["REPLY_DELAY"];
                val = 0;
                // Same parse rule as for the baud rate: any failure stores 0.
                ushort.TryParse((controls.Find("response", true)[0] as TextBox).Text, out val);
                tmp.value = val;
                registers["REPLY_DELAY"] = tmp;
            }
        }
    }
}
