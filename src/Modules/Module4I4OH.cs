/*
 * Builds and drives the configuration page of a module with four digital inputs and four relay
 * outputs, reached over Modbus, USB, TCP or BACnet. Each constructor fills the register map,
 * either with Modbus addresses or with BACnet object and property pairs, and then builds the tab
 * pages. Controls are tied to registers by name. Entering an editable text box blocks its
 * register, leaving it stores the text and marks the register Changed, and readControls turns that
 * text into a number before a write. fillPage copies register values into one page's controls,
 * with silentUpdate set so that the change handlers do not write the values back.
 */
using System;
using System.Drawing;
using System.IO.BACnet;
using System.Windows.Forms;
using MixConfigurator.Communication;
using MixConfigurator.Widgets.Components;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Configuration page for the four digital input, four relay output module. Pages: 0 digital
    /// inputs, 1 relay outputs, 2 communication; Module4I4OHIP adds its IP page as 3. Text boxes
    /// are named after their register keys, so one Enter/Leave pair serves them all.
    /// </summary>
    public class Module4I4OH : Module
    {
        /// <summary>
        /// Every loop in the register, control and refresh code runs to these counts. The Modbus
        /// layout also ties them to bit positions: one bit per input, one bit per output, and two
        /// bits per output in OUTPUT_HAND_STATUS.
        /// </summary>
        protected int noOfDI = 4;
        protected int noOfDO = 4;
        protected bool isBacNetSlave = false;
        /// <summary>
        /// Chooses page 3 or page 2 for the BACnet settings registers, and whether a BACnet module
        /// gets the extra special registers.
        /// </summary>
        protected bool isIpModule = false;
        /// <summary>
        /// Switches the register keys, the tab captions, the Modbus-only rows and how fillPage and
        /// the output toggles read and write values.
        /// </summary>
        protected bool isBacnetModule = false;
        protected uint bacnetId = 0;

        /// <summary>
        /// Holds the text a box had on Enter, so Leave can tell whether it was edited. One field is
        /// enough because only one box has focus at a time.
        /// </summary>
        internal string oldValue = string.Empty;

        /// <summary>
        /// Keys of the editable text boxes, whose texts readControls converts before a write.
        /// </summary>
        private readonly System.Collections.Generic.List<string> editedKeys = new System.Collections.Generic.List<string>();

        public Module4I4OH(byte addr, Modbus mb) : base(addr, mb)
        {
            createRegisters();
            CreateControls();
        }

        public Module4I4OH(USB usb) : base(usb)
        {
            createRegisters();
            CreateControls();
        }

        public Module4I4OH(byte addr, TCP tcp) : base(addr, tcp)
        {
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// isIpModule is set before createRegisters, because the block of the BACnet settings
        /// registers depends on it.
        /// </summary>
        public Module4I4OH(USB usb, bool ipModule = false) : base(usb)
        {
            isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        public Module4I4OH(byte addr, TCP tcp, bool ipModule = false) : base(addr, tcp)
        {
            isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// bacnetId is assigned before createBacnetObjects, since every OBJECT_DEVICE entry is
        /// addressed with it.
        /// </summary>
        public Module4I4OH(BacNode type, BacnetClient comm, bool ipModule = false) : base(type, comm)
        {
            // This is set before CreateControls because the communication tab caption and the
            // Modbus-only rows depend on it.
            isBacnetModule = true;
            isIpModule = ipModule;
            bacnetId = type.device_id;

            // A BACnet module gets only the BACnet keys. Modbus keys such as DIGITAL_INPUT do not
            // exist for it, so fillPage branches on isBacnetModule before each lookup.
            createBacnetObjects();
            CreateControls();
        }

        /// <summary>
        /// Module type id; the IP variant reports this id + 10.
        /// </summary>
        public new static byte getId() { return 0x53; }
        public override string getName() { return "4I4O-H"; }
        public new static string getStaticString() { return "4I4O-H"; }

        /// <summary>
        /// Modbus-side register map, at the addresses the sibling modules use for the same keys.
        /// </summary>
        protected void createRegisters()
        {
            // The first argument matches the refresh page that reads the register (2 is the
            // communication page) and the second is the register address.
            registers.Add("MODULE_TYPE_VERSION", new Reg(2, 0, RegisterSize.u16, RegisterType.RO, (ushort)0));
            registers.Add("HARDWARE_VERSION", new Reg(2, 129, RegisterSize.u16, RegisterType.RO));
            registers.Add("ADDR_DIP_SWITCH", new Reg(2, 1, RegisterSize.u16, RegisterType.RO));
            // LIVE_TIME_LO and LIVE_TIME_HI are the low and high halves of one seconds count,
            // joined in fillPage.
            registers.Add("LIVE_TIME_LO", new Reg(2, 11, RegisterSize.u16, RegisterType.RO));
            registers.Add("LIVE_TIME_HI", new Reg(2, 12, RegisterSize.u16, RegisterType.RO));
            registers.Add("USER_BAUDRATE", new Reg(2, 135, RegisterSize.u16, RegisterType.RW));
            registers.Add("RESPONSE_DELAY", new Reg(2, 139, RegisterSize.u16, RegisterType.RW));

            registers.Add("DIGITAL_INPUT", new Reg(0, 15, RegisterSize.u16, RegisterType.RO));
            for (int i = 1; i <= noOfDI; i++)
            {
                // Each u32 counter takes two addresses, so inputs 1 to 4 sit at 22, 24, 26 and 28.
                registers.Add($"DI{i}_COUNTER", new Reg(0, 22 + 2 * (i - 1), RegisterSize.u32, RegisterType.RW));
            }

            // Two bits per output hold the manual-switch state.
            registers.Add("OUTPUT_HAND_STATUS", new Reg(1, 14, RegisterSize.u16, RegisterType.RO, (ushort)0));
            // Bit i is output i+1. The output toggles change only their own bit and leave the
            // others as they were.
            registers.Add("DIGITAL_OUTPUT", new Reg(1, 17, RegisterSize.u16, RegisterType.RW));
            registers.Add("WATCHDOG_TIME_CFG", new Reg(1, 140, RegisterSize.u16, RegisterType.RW));
            registers.Add("DIGITAL_OUTPUT_STATEONPOWERUP", new Reg(1, 142, RegisterSize.u16, RegisterType.RW));

            // IP modules read these on their IP page (3).
            registers.Add("ADDR_DIP_BACNET", new Reg(isIpModule ? 3 : 2, 1, RegisterSize.u16, RegisterType.RO));
            registers.Add("CFG_PROTOCOL_TYPE", new Reg(isIpModule ? 3 : 2, 2, RegisterSize.u16, RegisterType.RO));
            registers.Add("BACNET_DEVICE_ID_LO", new Reg(isIpModule ? 3 : 2, 133, RegisterSize.u16, RegisterType.RW));
            registers.Add("BACNET_DEVICE_ID_HI", new Reg(isIpModule ? 3 : 2, 134, RegisterSize.u16, RegisterType.RW));
        }

        /// <summary>
        /// BACnet map: input n is binary input and accumulator n-1, output n binary output n-1
        /// (its relinquish default is the power-up state), hand status multi-state value n + 22.
        /// </summary>
        protected void createBacnetObjects()
        {
            // BACnet registers take the page, the object id, the property, the access type and
            // then the size, which is a different order from the Modbus constructor.
            registers.Add("UP-TIME", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 0), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
            registers.Add("FIRMWARE-VERSION", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.PROP_FIRMWARE_REVISION, RegisterType.RO, RegisterSize.u16));
            registers.Add("HARDWARE_VERSION", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_HARDWARE_VERSION, RegisterType.RO, RegisterSize.u16));
            registers.Add("USER_BAUDRATE", new Reg(2, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_USER_BAUDRATE, RegisterType.RW, RegisterSize.u32));

            for (int i = 1; i <= noOfDI; i++)
            {
                registers.Add($"DI{i}", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
                // Input n maps to accumulator instance n-1, so input 1 is accumulator 0.
                registers.Add($"DI{i}_COUNTER", new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_ACCUMULATOR, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
            }
            for (int i = 1; i <= noOfDO; i++)
            {
                registers.Add($"DO{i}", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_OUTPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));
                registers.Add($"DO{i}_DEFAULT", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_OUTPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_RELINQUISH_DEFAULT, RegisterType.RW, RegisterSize.u16));
                // The key has a hyphen, unlike the other DO keys, and fillPage looks it up in that
                // form. Output 1 maps to multi-state value 23 and output 4 to 26.
                registers.Add($"DO-{i}_HAND_STATUS", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, (uint)(i + 22)), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RO, RegisterSize.u16));
            }
            registers.Add("WATCHDOG_TIME_CFG", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 1), BacnetPropertyIds.PROP_PRESENT_VALUE, RegisterType.RW, RegisterSize.u16));

            // These special registers are added only for the IP variant.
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

        /// <summary>
        /// Builds the three pages. Text boxes bound to a register carry its key as Name.
        /// </summary>
        protected void CreateControls()
        {
            // createPanel comes first because addControl at the end puts the tab control into that
            // panel, and getControls searches it.
            createPanel();

            TabControl tc = new TabControl();
            tc.Name = "TabControl";
            tc.Dock = DockStyle.Fill;
            // The tab index is the page number that the refresh code receives. Pages 0 to 2 in
            // fillPage depend on the tabs being added in this order.
            tc.SelectedIndexChanged += (a, b) => { currentPage = tc.SelectedIndex; };

            TableLayoutPanel tlpDI = addPage(tc, "tpDI", "Digital Inputs", new[] { "Input", "State", "Counter" });
            for (int i = 0; i < noOfDI; i++)
            {
                tlpDI.Controls.Add(new Label { AutoSize = true, Text = $"Input {i + 1}" }, 0, i + 1);
                // LED names count from 0 (DI0State is input 1), while register keys count from 1.
                // fillPage looks them up by these exact names.
                tlpDI.Controls.Add(new SFAR.LED.LED { Name = $"DI{i}State", Size = new Size(20, 20) }, 1, i + 1);
                tlpDI.Controls.Add(registerTextBox($"DI{i + 1}_COUNTER", false), 2, i + 1);
            }

            TableLayoutPanel tlpDO = addPage(tc, "tpDO", "Relay Outputs", new[] { "Output", "Output State", "Default state", "Manual mode\nswitch state" });
            for (int i = 0; i < noOfDO; i++)
            {
                tlpDO.Controls.Add(new Label { AutoSize = true, Text = $"Output {i + 1}" }, 0, i + 1);
                // The bit index and the 0-based name use i, while the BACnet key uses i+1, so
                // DO0State drives bit 0 or register DO1.
                tlpDO.Controls.Add(outputCheckBox($"DO{i}State", i, "DIGITAL_OUTPUT", $"DO{i + 1}"), 1, i + 1);
                tlpDO.Controls.Add(outputCheckBox($"DO{i}DefState", i, "DIGITAL_OUTPUT_STATEONPOWERUP", $"DO{i + 1}_DEFAULT"), 2, i + 1);
                // The label starts in state 0 and is set later through setState in fillPage.
                tlpDO.Controls.Add(new HandLabel(0) { Name = $"DO{i}HandState", AutoSize = true }, 3, i + 1);
            }
            // The watchdog row goes under the last output row, at row noOfDO+1 (row 5 with four
            // outputs).
            tlpDO.Controls.Add(new Label { AutoSize = true, Text = "Watchdog time [s]" }, 0, noOfDO + 1);
            tlpDO.Controls.Add(registerTextBox("WATCHDOG_TIME_CFG", false), 1, noOfDO + 1);

            // The two empty headers fill row 0, so addRow starts at row 1.
            TableLayoutPanel tlpCOMM = addPage(tc, "tpCOMM", isBacnetModule ? "Device Information" : "RS485 Configuration", new[] { "", "" });
            int row = 1;
            // The lambda captures row and increments it after each add, so the rows stack in call
            // order.
            Action<string, Control> addRow = (caption, c) =>
            {
                tlpCOMM.Controls.Add(new Label { AutoSize = true, Text = caption }, 0, row);
                tlpCOMM.Controls.Add(c, 1, row++);
            };
            addRow("Firmware version", new Label { Name = "FirmwareVersion", AutoSize = true });
            // This label is named after its register key but is not an edited text box. fillPage
            // sets it directly, formatted differently for Modbus and BACnet.
            addRow("Hardware version", new Label { Name = "HARDWARE_VERSION", AutoSize = true });
            // LIVE_TIME is not a register key. It must stay read-only, because only editable boxes
            // get the Enter and Leave handlers, and those index registers by the box name.
            addRow("Live time", registerTextBox("LIVE_TIME", true));
            addRow("Baudrate [/10]", registerTextBox("USER_BAUDRATE", false));
            if (!isBacnetModule)
            {
                // This box is read-only and filled from ADDR_DIP_SWITCH, so it needs no register
                // of its own name.
                addRow("Modbus address", registerTextBox("ModbusAddress", true));
                addRow("Response delay [ms]", registerTextBox("RESPONSE_DELAY", false));
            }

            addControl(tc);
        }

        /// <summary>
        /// Adds a tab holding an auto-sized table whose first row is the given headers.
        /// </summary>
        private TableLayoutPanel addPage(TabControl tc, string name, string text, string[] headers)
        {
            TabPage tp = new FocusableTabPage { Name = name, Text = text, AutoScroll = true };
            tc.TabPages.Add(tp);
            // Substring(2) removes the "tp" prefix, so "tpDI" becomes "tlpDI". The name must
            // therefore have at least two characters.
            TableLayoutPanel tlp = new FocusableTableLayoutPanel { Name = "tlp" + name.Substring(2), AutoSize = true, Padding = new Padding(10), ColumnCount = headers.Length };
            for (int i = 0; i < headers.Length; i++)
            {
                // Row 0 holds the headers, and every caller adds its content from row 1.
                tlp.Controls.Add(new Label { AutoSize = true, Text = headers[i], TextAlign = ContentAlignment.MiddleCenter }, i, 0);
            }
            tp.Controls.Add(tlp);
            return tlp;
        }

        /// <summary>
        /// A text box named after its register key; editable ones block the register while focused
        /// and mark it Changed on leave.
        /// </summary>
        private TextBox registerTextBox(string key, bool readOnly)
        {
            TextBox tb = new BackColorChangingTextBox { Name = key, ReadOnly = readOnly };
            if (!readOnly)
            {
                // readControls converts only the keys listed here. Any editable box added
                // elsewhere would keep its text value.
                editedKeys.Add(key);
                tb.Enter += textBoxEnter;
                tb.Leave += textBoxLeave;
            }
            return tb;
        }

        /// <summary>
        /// An ON/OFF output toggle: bit <paramref name="bit"/> of the Modbus bitmask register, or
        /// the BACnet output register itself.
        /// </summary>
        private CheckBox outputCheckBox(string name, int bit, string modbusKey, string bacnetKey)
        {
            CheckBox cb = new CheckBox { Name = name, AutoSize = true, Appearance = Appearance.Button, Text = "OFF", TextAlign = ContentAlignment.MiddleCenter };
            // The caption follows the state even during silentUpdate, so a refresh still shows ON
            // or OFF. The register is left alone then, so a refresh does not mark it Changed.
            cb.CheckedChanged += (a, b) =>
            {
                cb.Text = cb.Checked ? "ON" : "OFF";
                if (silentUpdate) return;

                string key = isBacnetModule ? bacnetKey : modbusKey;
                Reg r = registers[key];
                if (isBacnetModule)
                {
                    // A BACnet output stores 1 or 0, and fillPage reads that back by comparing the
                    // string with "1".
                    r.value = cb.Checked ? 1 : 0;
                }
                else
                {
                    ushort mask = Convert.ToUInt16(r.value);
                    // With the mask at 5 (outputs 1 and 3 on), checking bit 1 gives 7, and
                    // unchecking bit 0 gives 4.
                    r.value = (ushort)(cb.Checked ? mask | (1 << bit) : mask & ~(1 << bit));
                }
                // Once the status is Changed, the periodic refresh skips this toggle until the
                // register is Unblocked again, so the user's choice is not overwritten before it
                // is sent.
                r.status = RegisterStatus.Changed;
                registers[key] = r;
            };
            return cb;
        }

        private void textBoxEnter(object sender, EventArgs e)
        {
            TextBox control = sender as TextBox;
            oldValue = control.Text;
            Reg reg = registers[control.Name];
            // While the register is Blocked, updateControls leaves the typed text alone, because
            // CanUpdate-style checks pass only Unblocked registers.
            reg.status = RegisterStatus.Blocked;
            registers[control.Name] = reg;
        }

        /// <summary>
        /// An unchanged text leaves the register Blocked; a changed one is stored and marked
        /// Changed.
        /// </summary>
        private void textBoxLeave(object sender, EventArgs e)
        {
            // Focus can change while fillPage is writing text, and this return keeps those
            // programmatic texts out of the registers.
            if (silentUpdate) return;

            TextBox control = sender as TextBox;
            if (control.Text.Equals(oldValue)) return;
            Reg reg = registers[control.Name];
            reg.status = RegisterStatus.Changed;
            // The value is kept as the raw string. readControls converts it to a number just
            // before the write.
            reg.value = control.Text;
            registers[control.Name] = reg;
        }

        /// <summary>
        /// Converts the edited texts to the register's number before a write; the output toggles
        /// already hold their values.
        /// </summary>
        protected override void readControls()
        {
            foreach (string key in editedKeys)
            {
                // Only values left as strings by textBoxLeave are converted. Values that are
                // already numeric are not parsed again.
                if (!(registers[key].value is string)) continue;
                Reg reg = registers[key];
                uint number = 0;
                // If parsing fails, number stays 0, so text such as "abc" or "-5" is stored as 0.
                uint.TryParse((string)reg.value, out number);
                // The number is boxed as uint for u32 registers and as ushort for all other sizes.
                reg.value = reg.size == RegisterSize.u32 ? (object)number : (ushort)number;
                registers[key] = reg;
            }
        }

        protected override void updateControlsPageByPage(int page)
        {
            // Passing false overwrites every field, whatever the register status.
            fillPage(page, false);
        }

        /// <summary>
        /// Periodic refresh: like the page-by-page version, but fields whose register is being
        /// edited or waits to be written keep their text.
        /// </summary>
        protected override void updateControls(int pageId)
        {
            fillPage(pageId, true);
        }

        /// <summary>
        /// A file in this module's own protocol is shown as read; one from the other protocol has
        /// different keys and is not shown.
        /// </summary>
        protected override void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page)
        {
            // The test passes for a Modbus file on a Modbus module (true != false) and for a
            // BACnet file on a BACnet module (false != true).
            if (fileLoadedFromModbusDevice != isBacnetModule)
            {
                fillPage(page, false);
            }
        }

        /// <summary>
        /// Shows one page's registers. Values are converted with Convert, so unread (null) values
        /// show as 0 and values loaded from a file (int, string) show alike.
        /// </summary>
        private void fillPage(int page, bool onlyUnblocked)
        {
            // This stops the CheckedChanged and Leave handlers from treating the values written
            // below as user edits. It is cleared at the end of the method.
            silentUpdate = true;
            Control.ControlCollection controls = getControls().Controls;
            Func<string, bool> show = key => !onlyUnblocked || registers[key].status == RegisterStatus.Unblocked;

            switch (page)
            {
                case 0:
                    for (int i = 0; i < noOfDI; i++)
                    {
                        // The LED is always refreshed because it has no editable register. On
                        // BACnet the binary present value is compared as the text "1", and on
                        // Modbus bit i of the input mask is tested.
                        bool state = isBacnetModule
                            ? Convert.ToString(registers[$"DI{i + 1}"].value) == "1"
                            : (Convert.ToUInt16(registers["DIGITAL_INPUT"].value) & (1 << i)) != 0;
                        (controls.Find($"DI{i}State", true)[0] as SFAR.LED.LED).Active = state;
                        if (show($"DI{i + 1}_COUNTER"))
                            controls.Find($"DI{i + 1}_COUNTER", true)[0].Text = Convert.ToUInt32(registers[$"DI{i + 1}_COUNTER"].value).ToString();
                    }
                    break;

                case 1:
                    for (int i = 0; i < noOfDO; i++)
                    {
                        ushort hand;
                        if (isBacnetModule)
                        {
                            if (show($"DO{i + 1}"))
                                (controls.Find($"DO{i}State", true)[0] as CheckBox).Checked = Convert.ToString(registers[$"DO{i + 1}"].value) == "1";
                            if (show($"DO{i + 1}_DEFAULT"))
                                (controls.Find($"DO{i}DefState", true)[0] as CheckBox).Checked = Convert.ToString(registers[$"DO{i + 1}_DEFAULT"].value) == "1";
                            // BACnet hand status is 1-based.
                            hand = (ushort)(Convert.ToUInt16(registers[$"DO-{i + 1}_HAND_STATUS"].value) - 1);
                        }
                        else
                        {
                            if (show("DIGITAL_OUTPUT"))
                                (controls.Find($"DO{i}State", true)[0] as CheckBox).Checked = (Convert.ToUInt16(registers["DIGITAL_OUTPUT"].value) & (1 << i)) != 0;
                            if (show("DIGITAL_OUTPUT_STATEONPOWERUP"))
                                (controls.Find($"DO{i}DefState", true)[0] as CheckBox).Checked = (Convert.ToUInt16(registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value) & (1 << i)) != 0;
                            // Each output has two bits. With a value of 0x24, output 1 gives 0,
                            // output 2 gives 1, output 3 gives 2 and output 4 gives 0.
                            hand = (ushort)((Convert.ToUInt16(registers["OUTPUT_HAND_STATUS"].value) >> (2 * i)) & 3);
                        }
                        (controls.Find($"DO{i}HandState", true)[0] as HandLabel).setState(hand);
                    }
                    if (show("WATCHDOG_TIME_CFG"))
                        controls.Find("WATCHDOG_TIME_CFG", true)[0].Text = Convert.ToString(registers["WATCHDOG_TIME_CFG"].value ?? 0);
                    break;

                case 2:
                    uint seconds;
                    if (isBacnetModule)
                    {
                        // BACnet version values are shown as they are read, without the /10
                        // formatting used for Modbus.
                        controls.Find("FirmwareVersion", true)[0].Text = Convert.ToString(registers["FIRMWARE-VERSION"].value);
                        controls.Find("HARDWARE_VERSION", true)[0].Text = Convert.ToString(registers["HARDWARE_VERSION"].value);
                        seconds = Convert.ToUInt32(registers["UP-TIME"].value);
                    }
                    else
                    {
                        // High byte of MODULE_TYPE_VERSION = firmware version x10, hardware likewise.
                        int firmware = Convert.ToUInt16(registers["MODULE_TYPE_VERSION"].value) >> 8;
                        int hardware = Convert.ToUInt16(registers["HARDWARE_VERSION"].value);
                        controls.Find("FirmwareVersion", true)[0].Text = $"{firmware / 10}.{firmware % 10}";
                        controls.Find("HARDWARE_VERSION", true)[0].Text = $"{hardware / 10}.{hardware % 10}";
                        // The address comes from the DIP switch and is always shown, because its
                        // box is read-only.
                        controls.Find("ModbusAddress", true)[0].Text = Convert.ToUInt16(registers["ADDR_DIP_SWITCH"].value).ToString();
                        if (show("RESPONSE_DELAY"))
                            controls.Find("RESPONSE_DELAY", true)[0].Text = Convert.ToUInt16(registers["RESPONSE_DELAY"].value).ToString();
                        // The high word is shifted by 16 bits before the low word is added. HI=1
                        // and LO=5 give 65541 seconds, which shows as 18:12:21.
                        seconds = ((uint)Convert.ToUInt16(registers["LIVE_TIME_HI"].value) << 16) + Convert.ToUInt16(registers["LIVE_TIME_LO"].value);
                    }
                    if (show("USER_BAUDRATE"))
                        controls.Find("USER_BAUDRATE", true)[0].Text = Convert.ToString(registers["USER_BAUDRATE"].value ?? 0);
                    // TimeSpan formats values over a day as d.hh:mm:ss. An unread uptime converts
                    // to 0 and shows 00:00:00.
                    controls.Find("LIVE_TIME", true)[0].Text = TimeSpan.FromSeconds(seconds).ToString();
                    break;
            }
            // Clearing the flag lets the user's later edits reach the registers again.
            silentUpdate = false;
        }
    }
}
