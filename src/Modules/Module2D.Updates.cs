/*
 * Moves values between the form's controls and the registers dictionary, using each control's Name
 * as the key in the edit handlers. Enter handlers mark a register Blocked. Leave handlers either
 * check the typed text and store it with status Changed, or put the old text back. updateControls
 * refreshes a page but skips editable fields whose register is not Unblocked, while
 * updateControlsPageByPage and updateControlsWithDataFromFile write without status checks. All
 * three refresh methods set silentUpdate while they run, so the Leave handlers ignore the events
 * they raise. sendHighToDevice pulses one register bit low then high through writeCommandTo2D1B,
 * and it pauses and then restarts the online polling worker.
 */
using System;
using System.Windows.Forms;
using MixConfigurator.Properties;
using Cursor = System.Windows.Forms.Cursor;
namespace MixConfigurator.Modules
{
    public partial class Module2D : Module
    {
        #region Control events

        /// <summary>
        /// Marks the focused control's register Blocked, so the status checks in updateControls
        /// stop rewriting its control. Unlike textBoxEnter, it saves no earlier status, so nothing
        /// in this handler restores it.
        /// </summary>
        void BlockRegisterOnEnter(object sender, EventArgs e)
        {
            var senderControl = sender as Control;
            // r is changed and then written back under the same key, so the new status is what
            // registers holds afterwards.
            Reg r = registers[senderControl.Name];
            r.status = RegisterStatus.Blocked;
            registers[senderControl.Name] = r;
        }

        /// <summary>
        /// Pulses bit SHL of register regKey on the device: it clears the bit and writes, waits,
        /// then sets the bit and writes again. For example, with value 5 and SHL 2 the first write
        /// sends 1 (5 &amp; ~4) and the second sends 5 (1 | 4). With showWarning, answering No
        /// returns before anything is changed. A failed first write skips the second, and every
        /// outcome ends in a message box.
        /// </summary>
        private void sendHighToDevice(bool showWarning, string regKey, int SHL)
        {
            if (showWarning)
            {
                if (MessageBox.Show("Are you sure to invoke selected command?", "Continue",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
            }

            // Records whether polling was running and asks it to stop before the writes; the flag
            // decides the restart at the end.
            bool onlineWorkerWasBusy = false;
            if (onlineWorker.IsBusy)
            {
                onlineWorkerWasBusy = true;
                onlineWorker.CancelAsync();
            }

            Reg r = registers[regKey];
            // A null value counts as 0, and the value is parsed from its text, so a boxed number
            // and a numeric string both work.
            r.value = r.value ?? 0;
            int x = Convert.ToInt32(r.value.ToString());
            x &= ~(1 << SHL);
            r.value = x;
            registers[regKey] = r;

            bool res = writeCommandTo2D1B(regKey);
            if (res)
            {
                // Pauses between the low and high writes: 750 ms over RTU and 250 ms on any other
                // interface.
                System.Threading.Thread.Sleep(devInterface == DeviceInterface.RTU ? 750 : 250);

                // x still holds the cleared value, so OR-ing sets only bit SHL again; every other
                // bit keeps the value it had when read.
                x |= (1 << SHL);
                r.value = x;
                registers[regKey] = r;

                res = writeCommandTo2D1B(regKey);
                if (res)
                {
                    MessageBox.Show("Action sent successfully.", "Done", MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Failed to send chosen action.", "Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show("Failed to send chosen action.", "Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }

            // Polling restarts only if it was running before and has fully stopped by now.
            // CancelAsync only requests cancellation, so a worker that is still busy is not
            // restarted here. The button gets its online text and pause image before
            // RunWorkerAsync.
            if (onlineWorkerWasBusy)
            {
                if (!onlineWorker.IsBusy)
                {
                    switchToOnlineButton.Checked = true;
                    // start as online
                    if (switchToOnlineButton.Checked)
                    {
                        switchToOnlineButton.Text = "Switch To Offline";
                        switchToOnlineButton.Image = Resources.pause;
                        onlineWorker.RunWorkerAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the width in pixels of the widest item text, measured with the combo box font.
        /// An empty item list gives 0, and no padding is added to the result.
        /// </summary>
        private int DropDownWidth(ComboBox myCombo)
        {
            var maxWidth = 0;
            var tmpWidth = 0;
            foreach (var obj in myCombo.Items)
            {
                tmpWidth = TextRenderer.MeasureText(obj.ToString(), myCombo.Font).Width;
                if (tmpWidth > maxWidth)
                {
                    maxWidth = tmpWidth;
                }
            }
            return maxWidth;
        }

        /// <summary>
        /// Status the register had when textBoxEnter ran. One field serves every text box, so it
        /// holds the state of the box that most recently got focus. textBoxLeave puts it back when
        /// the input is rejected.
        /// </summary>
        private RegisterStatus statusBeforeEdit;
        void textBoxEnter(object sender, EventArgs e)
        {
            var senderControl = sender as TextBox;
            // oldValue keeps the text shown on entry, so textBoxLeave can restore it when the new
            // text fails to parse.
            oldValue = senderControl.Text;
            Reg r = registers[senderControl.Name];
            statusBeforeEdit = r.status;
            // While Blocked, the status checks in updateControls leave this register's control
            // alone as the user types.
            r.status = RegisterStatus.Blocked;
            registers[senderControl.Name] = r;
        }

        /// <summary>
        /// Accepts the edit only if the text parses in the range of the register's size. For
        /// example, "70000" fails for u16 and "-1" fails for u32, and the text reverts to oldValue.
        /// The register then gets back the status it had before textBoxEnter blocked it.
        /// </summary>
        void textBoxLeave(object sender, EventArgs e)
        {
            // During programmatic refreshes silentUpdate is true, so Leave events raised then
            // neither validate nor mark registers Changed.
            if (silentUpdate) return;

            var senderControl = sender as TextBox;
            Reg r = registers[senderControl.Name];

            // Only the four integer sizes are range-checked; for any other size the switch matches
            // nothing and the text is stored unchecked.
            switch (registers[senderControl.Name].size)
            {
                case RegisterSize.u16:
                    ushort uTmp;
                    if (!UInt16.TryParse(senderControl.Text, out uTmp))
                    {
                        senderControl.Text = oldValue;
                        r.status = statusBeforeEdit;
                        registers[senderControl.Name] = r;
                        return;
                    }
                    break;
                case RegisterSize.s16:
                    short sTmp;
                    if (!Int16.TryParse(senderControl.Text, out sTmp))
                    {
                        senderControl.Text = oldValue;
                        r.status = statusBeforeEdit;
                        registers[senderControl.Name] = r;
                        return;
                    }
                    break;
                case RegisterSize.u32:
                    uint uTmp1;
                    if (!UInt32.TryParse(senderControl.Text, out uTmp1))
                    {
                        senderControl.Text = oldValue;
                        r.status = statusBeforeEdit;
                        registers[senderControl.Name] = r;
                        return;
                    }
                    break;
                case RegisterSize.s32:
                    int sTmp1;
                    if (!Int32.TryParse(senderControl.Text, out sTmp1))
                    {
                        senderControl.Text = oldValue;
                        r.status = statusBeforeEdit;
                        registers[senderControl.Name] = r;
                        return;
                    }
                    break;
            }

            // Accepted text is stored as the string itself, not as a parsed number. The status
            // becomes Changed even when the text equals oldValue.
            r.status = RegisterStatus.Changed;
            r.value = senderControl.Text;
            registers[senderControl.Name] = r;
        }

        /// <summary>
        /// Stores the typed number as the 32-bit IEEE 754 bit pattern of a float, read back as u32
        /// or s32 for the register. For example, "1.5" gives 0x3FC00000, which is 1069547520 either
        /// way. Text that does not parse becomes 0.0f, whose pattern is 0, so unlike textBoxLeave
        /// nothing reverts to oldValue.
        /// </summary>
        void floatTextBoxLeave(object sender, EventArgs e)
        {
            if (silentUpdate) return;

            var senderControl = sender as TextBox;
            Reg r = registers[senderControl.Name];

            float value, valueInt;
            value = float.TryParse(senderControl.Text, out valueInt) ? valueInt : 0.0f;

            // Convert the float to a byte array
            Byte[] floatVal = BitConverter.GetBytes(value);

            // GetBytes and ToUInt32/ToInt32 use the same byte order, so the integer is exactly the
            // float's bit pattern.
            switch (registers[senderControl.Name].size)
            {
                case RegisterSize.u32:
                    r.value = BitConverter.ToUInt32(floatVal, 0);
                    break;
                case RegisterSize.s32:
                    r.value = BitConverter.ToInt32(floatVal, 0);
                    break;
                // Sizes other than u32 and s32 return here, and the register's value and status
                // stay as they were.
                default:
                    return;
            }
            r.status = RegisterStatus.Changed;
            registers[senderControl.Name] = r;
        }

        #endregion
        #region Update the controls in GUI

        /// <summary>
        /// Refreshes one tab from registers with no regard to register status, so it overwrites
        /// controls even while they are Blocked; updateControls is the variant that checks status.
        /// page 0 and 1 are the two lighting channels, 2 is LLC, 3 PIR sensors, 4 lux sensors, 5
        /// digital inputs, 6 digital outputs and watchdog, and 7 communication and device data.
        /// Lighting and sensor tabs get ignoreLocked true.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            // Set for the whole refresh, so Leave handlers raised by assigning Text return at
            // once.
            silentUpdate = true;

            Control.ControlCollection cc = getControls().Controls;
            switch (page)
            {
                case 0:
                    UpdateLightingTab(1, true);

                    break;
                case 1:
                    UpdateLightingTab(2, true);

                    break;
                case 2:
                    UpdateLLCTab(true);

                    break;
                case 3:
                    UpdatePirSensorsTab(true);

                    break;
                case 4:
                    UpdateLuxSensorsTab(true);

                    break;
                case 5:
                    // Input i shows bit i-1 of DIGITAL_INPUT and of DIGITAL_INPUT_BLOCKING, and a
                    // null value counts as 0. For example, DIGITAL_INPUT 5 (binary 101) with three
                    // inputs lights DI1 and DI3 and leaves DI2 off. In the control-mode texts
                    // after the loop, bit 0x2 belongs to DI1 and bit 0x8 to DI2.
                    for (var i = 1; i <= noOfDI; ++i)
                    {
                        (cc.Find($"DI{i}_STATE", true)[0] as SFAR.LED.LED).Active =
                            Convert.ToBoolean((ushort)(registers["DIGITAL_INPUT"].value ?? (ushort)0) & (1 << (i - 1)));
                        (cc.Find($"DI{i}_INPUT_BLOCKING", true)[0] as CheckBox).Checked =
                            Convert.ToBoolean(Convert.ToUInt16(registers["DIGITAL_INPUT_BLOCKING"].value ?? (ushort)0) &
                                              (1 << (i - 1)));
                    }

                    (cc.Find("DI1_CONTROL_MODE", true)[0] as TextBox).Text =
                        (Convert.ToUInt32(registers["DIGITAL_INPUT_CONTROL_MODE"].value) & 0x2) == 0x2
                            ? "DALI 1 + DALI 2"
                            : "DALI 1 Only";
                    (cc.Find("DI2_CONTROL_MODE", true)[0] as TextBox).Text =
                        (Convert.ToUInt32(registers["DIGITAL_INPUT_CONTROL_MODE"].value) & 0x8) == 0x8
                            ? "DALI 1 + DALI 2"
                            : "DALI 2 Only";

                    // The dimming check box shows the inverse of bit 0x10: a register value of
                    // 0x10 leaves it unchecked, and 0 checks it.
                    bool regValinv = Convert.ToBoolean(Convert.ToUInt16(registers["DI1_DIMMING"].value ?? (ushort)0) & 0x10);
                    (cc.Find("DI1_DIMMING", true)[0] as CheckBox).Checked = !regValinv;

                    regValinv = Convert.ToBoolean(Convert.ToUInt16(registers["DI2_DIMMING"].value ?? (ushort)0) & 0x10);
                    (cc.Find("DI2_DIMMING", true)[0] as CheckBox).Checked = !regValinv;

                    break;
                case 6:
                    // Output i+1 shows bit i of DIGITAL_OUTPUT, so DO1 is bit 0.
                    for (var i = 0; i < noOfDO; ++i)
                    {
                        (cc.Find($"DO{i + 1}_STATE", true)[0] as SFAR.LED.LED).Active =
                            Convert.ToBoolean((ushort)(registers["DIGITAL_OUTPUT"].value ?? (ushort)0) & (1 << i));
                    }

                    (cc.Find("WATCHDOG", true)[0] as TextBox).Text = registers["WATCHDOG"].value.ToString();

                    break;
                case 7:
                    // Without a DIP switch value, only the baud text is filled, from BOUD_RATE,
                    // and ProtocolType keeps its old text.
                    if (registers["CFG_DIP_SWITCH"].value != null)
                    {
                        var tmp = (ushort)registers["CFG_DIP_SWITCH"].value;
                        // The low three bits pick a fixed baud rate, and 0 falls back to BOUD_RATE
                        // times ten, so a BOUD_RATE of 960 shows "9600 baud". For example, 0x16
                        // (binary 10110) gives 6 here, which is 9600 baud, and 2 in bits 3–4
                        // below, which is Modbus ASCII.
                        switch (tmp & 7)
                        {
                            case 1:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                break;
                            case 2:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                break;
                            case 3:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                break;
                            case 4:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                break;
                            case 5:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                break;
                            case 6:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                break;
                            case 7:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                break;
                            default:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                    ((ushort)registers["BOUD_RATE"].value * 10) + " baud";
                                break;
                        }

                        // isBacNetSlave is reset only in this page-by-page refresh; updateControls
                        // does not touch it.
                        isBacNetSlave = false;
                        var val = "";
                        // Bits 3 and 4: 0 is Modbus RTU, 2 is Modbus ASCII, and 1 or 3 show
                        // LUX_SENSOR_DEFAULT_VALUE.
                        switch ((tmp >> 3) & 3)
                        {
                            case 0:
                                val = "Modbus RTU";
                                break;
                            case 2:
                                val = "Modbus ASCII";
                                break;
                            default:
                                val = LUX_SENSOR_DEFAULT_VALUE;
                                break;
                        }

                        (cc.Find($"ProtocolType", true)[0] as TextBox).Text = val;
                    }
                    else
                        (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                            ((ushort)registers["BOUD_RATE"].value * 10) + " baud";

                    // LIVE_TIME counts seconds and is shown as a TimeSpan, so 90061 displays as
                    // 1.01:01:01.
                    var raw = (uint)registers[$"LIVE_TIME"].value;
                    var ts = TimeSpan.FromSeconds(raw);
                    (cc.Find($"LIVE_TIME", true)[0] as TextBox).Text = ts.ToString();

                    // The firmware version is the high byte shown as two decimal digits: 0x1700
                    // gives 23, shown as 2.3, and 0xFF00 gives 255, shown as 25.5.
                    var version = ((ushort)registers[$"FIRMWARE_VERSION"].value & 0xFF00) >> 8;
                    (cc.Find($"FIRMWARE_VERSION", true)[0] as Label).Text = $"{version / 10}.{version % 10}";


                    (cc.Find("MODBUS_ADDRESS", true)[0] as TextBox).Text =
                        registers["MODBUS_ADDRESS"].value.ToString();
                    (cc.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value).ToString();
                    (cc.Find("response", true)[0] as TextBox).Text = ((ushort)registers["REPLY_DELAY"].value).ToString();

                    (cc.Find("RECEIVED_MESSAGES", true)[0] as TextBox).Text =
                        registers["RECEIVED_MESSAGES"].value.ToString();
                    (cc.Find("ERROR_MESSAGES", true)[0] as TextBox).Text = registers["ERROR_MESSAGES"].value.ToString();
                    (cc.Find("SENT_MESSAGES", true)[0] as TextBox).Text = registers["SENT_MESSAGES"].value.ToString();

                    break;
            }

            // Cleared only after every control of the page has been written.
            silentUpdate = false;
        }

        /// <summary>
        /// Refreshes the same pages as updateControlsPageByPage, but checks status first. Editable
        /// fields (input blocking, dimming, watchdog, Modbus address, baud rate, reply delay) are
        /// written only while their register is Unblocked, and the lighting and sensor tabs get
        /// ignoreLocked false. LEDs, control modes, live time, firmware version and message
        /// counters have no status check and are written on every call.
        /// </summary>
        protected override void updateControls(int pageId)
        {
            silentUpdate = true;

            Control.ControlCollection cc = getControls().Controls;

            switch (pageId)
            {
                case 0:
                    UpdateLightingTab(1, false);
                    break;

                case 1:
                    UpdateLightingTab(2, false);
                    break;

                case 2:
                    UpdateLLCTab(false);
                    break;

                case 3:
                    UpdatePirSensorsTab(false);
                    break;

                case 4:
                    UpdateLuxSensorsTab(false);
                    break;

                case 5:
                    for (var i = 1; i <= noOfDI; ++i)
                    {
                        (cc.Find($"DI{i}_STATE", true)[0] as SFAR.LED.LED).Active =
                            Convert.ToBoolean((ushort)(registers["DIGITAL_INPUT"].value ?? (ushort)0) & (1 << (i - 1)));
                        // One status check on DIGITAL_INPUT_BLOCKING gates the check boxes of all
                        // inputs together, while the LEDs above are refreshed regardless.
                        if (registers["DIGITAL_INPUT_BLOCKING"].status == RegisterStatus.Unblocked)
                            (cc.Find($"DI{i}_INPUT_BLOCKING", true)[0] as CheckBox).Checked =
                                Convert.ToBoolean(
                                    Convert.ToUInt16(registers["DIGITAL_INPUT_BLOCKING"].value ?? (ushort)0) &
                                    (1 << (i - 1)));
                    }

                    (cc.Find("DI1_CONTROL_MODE", true)[0] as TextBox).Text =
                        (Convert.ToUInt32(registers["DIGITAL_INPUT_CONTROL_MODE"].value) & 0x2) == 0x2
                            ? "DALI 1 + DALI 2"
                            : "DALI 1 Only";
                    (cc.Find("DI2_CONTROL_MODE", true)[0] as TextBox).Text =
                        (Convert.ToUInt32(registers["DIGITAL_INPUT_CONTROL_MODE"].value) & 0x8) == 0x8
                            ? "DALI 1 + DALI 2"
                            : "DALI 2 Only";

                    if (registers["DI1_DIMMING"].status == RegisterStatus.Unblocked)
                    {
                        var regValinv = Convert.ToBoolean(Convert.ToUInt16(registers["DI1_DIMMING"].value ?? (ushort)0) & 0x10);
                        (cc.Find("DI1_DIMMING", true)[0] as CheckBox).Checked = !regValinv;
                    }

                    if (registers["DI2_DIMMING"].status == RegisterStatus.Unblocked)
                    {
                        var regValinv = Convert.ToBoolean(Convert.ToUInt16(registers["DI2_DIMMING"].value ?? (ushort)0) & 0x10);
                        (cc.Find("DI2_DIMMING", true)[0] as CheckBox).Checked = !regValinv;
                    }
                    break;
                case 6:
                    for (var i = 0; i < noOfDO; ++i)
                    {
                        (cc.Find($"DO{i + 1}_STATE", true)[0] as SFAR.LED.LED).Active =
                            Convert.ToBoolean((ushort)(registers["DIGITAL_OUTPUT"].value ?? (ushort)0) & (1 << i));
                    }

                    // The WATCHDOG text is refreshed only while its register is Unblocked, so a
                    // value being typed is kept.
                    if (registers["WATCHDOG"].status == RegisterStatus.Unblocked)
                        (cc.Find("WATCHDOG", true)[0] as TextBox).Text = registers["WATCHDOG"].value.ToString();

                    break;
                case 7:
                    if (registers["CFG_DIP_SWITCH"].value != null)
                    {
                        var tmp = (ushort)registers["CFG_DIP_SWITCH"].value;
                        switch (tmp & 7)
                        {
                            case 1:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                break;
                            case 2:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                break;
                            case 3:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                break;
                            case 4:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                break;
                            case 5:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                break;
                            case 6:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                break;
                            case 7:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                break;
                            default:
                                (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                                    ((ushort)registers["BOUD_RATE"].value * 10) + " baud";
                                break;
                        }

                        var val = "";
                        switch ((tmp >> 3) & 3)
                        {
                            case 0:
                                val = "Modbus RTU";
                                break;
                            case 2:
                                val = "Modbus ASCII";
                                break;
                            default:
                                val = LUX_SENSOR_DEFAULT_VALUE;
                                break;
                        }

                        (cc.Find($"ProtocolType", true)[0] as TextBox).Text = val;
                    }
                    else
                        (cc.Find("actualBaudrate", true)[0] as TextBox).Text =
                            ((ushort)registers["BOUD_RATE"].value * 10) + " baud";

                    var raw = (uint)registers[$"LIVE_TIME"].value;
                    var ts = TimeSpan.FromSeconds(raw);
                    (cc.Find($"LIVE_TIME", true)[0] as TextBox).Text = ts.ToString();

                    var version = ((ushort)registers[$"FIRMWARE_VERSION"].value & 0xFF00) >> 8;
                    (cc.Find($"FIRMWARE_VERSION", true)[0] as Label).Text = $"{version / 10}.{version % 10}";

                    // Each editable field is gated by its own register's status. The BOUD_RATE
                    // check covers only the baudrate box; actualBaudrate above is written without
                    // a check.
                    if (registers["MODBUS_ADDRESS"].status == RegisterStatus.Unblocked)
                        (cc.Find("MODBUS_ADDRESS", true)[0] as TextBox).Text =
                            registers["MODBUS_ADDRESS"].value.ToString();
                    if (registers["BOUD_RATE"].status == RegisterStatus.Unblocked)
                        (cc.Find("baudrate", true)[0] as TextBox).Text =
                            ((ushort)registers["BOUD_RATE"].value).ToString();
                    if (registers["REPLY_DELAY"].status == RegisterStatus.Unblocked)
                        (cc.Find("response", true)[0] as TextBox).Text =
                            ((ushort)registers["REPLY_DELAY"].value).ToString();

                    (cc.Find("RECEIVED_MESSAGES", true)[0] as TextBox).Text =
                        registers["RECEIVED_MESSAGES"].value.ToString();
                    (cc.Find("ERROR_MESSAGES", true)[0] as TextBox).Text = registers["ERROR_MESSAGES"].value.ToString();
                    (cc.Find("SENT_MESSAGES", true)[0] as TextBox).Text = registers["SENT_MESSAGES"].value.ToString();
                    break;
            }

            silentUpdate = false;
        }

        /// <summary>
        /// Has no body, so calling it changes nothing; edited values reach registers through the
        /// Leave handlers above.
        /// </summary>
        protected override void readControls()
        {
        }

        /// <summary>
        /// Fills a page's editable controls after registers were loaded from a file, with no status
        /// checks. LEDs, counters and mode texts on pages 0, 1, 5, 6 and 7 are not touched. Pages 0
        /// and 1 set only the broadcast setpoint, fade and level boxes directly instead of calling
        /// UpdateLightingTab. Pages 2 to 4 reuse the tab updates with ignoreLocked true.
        /// </summary>
        protected override void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page)
        {
            silentUpdate = true;

            Control.ControlCollection cc = getControls().Controls;

            switch (page)
            {
                case 0:
                    (cc.Find("DALI_1_BROADCAST_SETPOINT", true)[0] as TextBox).Text =
                        registers["DALI_1_BROADCAST_SETPOINT"].value.ToString();
                    (cc.Find("DALI_1_FADE_RATE", true)[0] as TextBox).Text =
                        registers["DALI_1_FADE_RATE"].value.ToString();
                    (cc.Find("DALI_1_FADE_TIME", true)[0] as TextBox).Text =
                        registers["DALI_1_FADE_TIME"].value.ToString();
                    (cc.Find("DALI_1_POWER_ON_LEVEL", true)[0] as TextBox).Text =
                        registers["DALI_1_POWER_ON_LEVEL"].value.ToString();
                    (cc.Find("DALI_1_SYSTEM_FAILURE_LEVEL", true)[0] as TextBox).Text =
                        registers["DALI_1_SYSTEM_FAILURE_LEVEL"].value.ToString();
                    break;
                case 1:
                    (cc.Find("DALI_2_BROADCAST_SETPOINT", true)[0] as TextBox).Text =
                        registers["DALI_2_BROADCAST_SETPOINT"].value.ToString();
                    (cc.Find("DALI_2_FADE_RATE", true)[0] as TextBox).Text =
                        registers["DALI_2_FADE_RATE"].value.ToString();
                    (cc.Find("DALI_2_FADE_TIME", true)[0] as TextBox).Text =
                        registers["DALI_2_FADE_TIME"].value.ToString();
                    (cc.Find("DALI_2_POWER_ON_LEVEL", true)[0] as TextBox).Text =
                        registers["DALI_2_POWER_ON_LEVEL"].value.ToString();
                    (cc.Find("DALI_2_SYSTEM_FAILURE_LEVEL", true)[0] as TextBox).Text =
                        registers["DALI_2_SYSTEM_FAILURE_LEVEL"].value.ToString();
                    break;
                case 2:
                    UpdateLLCTab(true);
                    break;
                case 3:
                    UpdatePirSensorsTab(true);
                    break;
                case 4:
                    UpdateLuxSensorsTab(true);
                    break;
                case 5:
                    // Only the blocking check boxes are set here; the input LEDs and control-mode
                    // texts keep what they last showed.
                    for (var i = 1; i <= noOfDI; ++i)
                    {
                        (cc.Find($"DI{i}_INPUT_BLOCKING", true)[0] as CheckBox).Checked =
                            Convert.ToBoolean(
                                Convert.ToUInt16(registers["DIGITAL_INPUT_BLOCKING"].value ?? (ushort)0) &
                                (1 << (i - 1)));
                    }

                    var regVal = Convert.ToBoolean(Convert.ToUInt16(registers["DI1_DIMMING"].value ?? (ushort)0) & 0x10);
                    (cc.Find("DI1_DIMMING", true)[0] as CheckBox).Checked = !regVal;

                    regVal = Convert.ToBoolean(Convert.ToUInt16(registers["DI2_DIMMING"].value ?? (ushort)0) & 0x10);
                    (cc.Find("DI2_DIMMING", true)[0] as CheckBox).Checked = !regVal;
                    break;
                case 6:
                    (cc.Find("WATCHDOG", true)[0] as TextBox).Text = registers["WATCHDOG"].value.ToString();
                    break;
                // baudrate and response show the register values as they are, without the ushort
                // cast the other refreshes use. MODBUS_ADDRESS is not set from the file.
                case 7:
                    (cc.Find("baudrate", true)[0] as TextBox).Text = registers["BOUD_RATE"].value.ToString();
                    (cc.Find("response", true)[0] as TextBox).Text = registers["REPLY_DELAY"].value.ToString();
                    break;
            }

            silentUpdate = false;
        }

        /// <summary>
        /// Decodes the lighting mode from bits 7 (0x80) and 5 (0x20) of a DIP switch value, and bit
        /// 7 wins. 0x80 or 0xA0 gives LLC, bit 5 alone gives Digital, and neither gives DALI. For
        /// example, 0xA1 masks to 0xA0 and is LLC, while 0x21 masks to 0x20 and is Digital.
        /// </summary>
        LightingMode GetLightingMode(uint dipSwitchValue)
        {
            switch (dipSwitchValue & 0xA0)
            {
                case 0x80:
                case 0xA0:
                    return LightingMode.LLC;
                case 0x20:
                    return LightingMode.Digital;
                default:
                    return LightingMode.DALI;
            }
        }

        /// <summary>
        /// Display text for a mode. A value outside the three known modes gets
        /// LUX_SENSOR_DEFAULT_VALUE, the same text shown for an unknown protocol.
        /// </summary>
        string GetLightingModeName(LightingMode lightingMode)
        {
            switch (lightingMode)
            {
                case LightingMode.LLC:
                    return "LLC Mode";
                case LightingMode.Digital:
                    return "Digital Mode";
                case LightingMode.DALI:
                    return "DALI Mode";
                default:
                    return LUX_SENSOR_DEFAULT_VALUE;
            }
        }

        /// <summary>
        /// Refreshes lighting tab 1 or 2 from its DALI_{tabId}_ registers, and the DIP switch mode
        /// decides the layout. In DALI and LLC mode the ballast fields are filled and the digital
        /// controls are disabled. In Digital mode the digital controls are enabled and
        /// lighting{tabId}GroupBox is disabled. ignoreLocked is passed to UpdateTextBox and
        /// UpdateBinaryComboBox for editable fields, while discovery progress and frame counters
        /// always pass true.
        /// </summary>
        void UpdateLightingTab(int tabId, bool ignoreLocked)
        {
            // Convert.ToUInt32 turns a null value into 0, so a missing DIP switch reading is
            // treated as DALI mode. The mode texts below are written only when a value exists.
            var dipSwitches = Convert.ToUInt32(registers[$"DALI_{tabId}_DIPSWITCH"].value);
            var lightingMode = GetLightingMode(dipSwitches);

            if (registers[$"DALI_{tabId}_DIPSWITCH"].value != null)
            {
                SetTextBoxValue($"LIGHTING_{tabId}_MODE", GetLightingModeName(lightingMode));
                SetTextBoxValue($"DALI_{tabId}_SWITCH_TYPE",
                    ReadRegisterBit($"DALI_{tabId}_DIPSWITCH", 0) ? "Bistable" : "Monostable");

                //Set the switch control direction (1: DALI 1; 2: DALI 2)
                if(tabId == 1)
                {
                    // Tab 1 reads index 1 of DALI_1_DIPSWITCH and tab 2 reads index 3 of
                    // DALI_2_DIPSWITCH; a set bit shows "DALI 1 + DALI 2".
                    SetTextBoxValue("DALI_1_SWITCH_CONTROL",
                        ReadRegisterBit("DALI_1_DIPSWITCH", 1) ? "DALI 1 + DALI 2" : "DALI 1 Only");
                }
                else //tabid = 2
                {
                    SetTextBoxValue("DALI_2_SWITCH_CONTROL",
                        ReadRegisterBit("DALI_2_DIPSWITCH", 3) ? "DALI 1 + DALI 2" : "DALI 2 Only");
                }
            }

            if (lightingMode != LightingMode.Digital)
            {
                //DALI/LLC Mode
                SetControlsEnable(FindControl<Control>($"LIGHTING_{tabId}_DIGITAL_CONTROLS"), false);

                // The discovered count decides how many of the ballast rows are filled and enabled
                // below. It is parsed from the value's text and shown again from that parsed
                // number.
                var ballastCount = Convert.ToInt32(registers[$"DALI_{tabId}_NUMBER_OF_BALLASTS_DISCOVERED"].value.ToString());
                SetTextBoxValue($"DALI_{tabId}_NUMBER_OF_BALLASTS_DISCOVERED", ballastCount.ToString());
                UpdateTextBox($"DALI_{tabId}_DISCOVERY_PROGRESS", true);
                UpdateTextBox($"DALI_{tabId}_BROADCAST_SETPOINT", ignoreLocked);

                // In LLC mode the broadcast setpoint is read-only, like each ballast setpoint
                // below; in DALI mode both are editable.
                if (lightingMode == LightingMode.LLC)
                {
                    FindControl<TextBox>($"DALI_{tabId}_BROADCAST_SETPOINT").ReadOnly = true;
                }
                else
                {
                    FindControl<TextBox>($"DALI_{tabId}_BROADCAST_SETPOINT").ReadOnly = false;
                }
                
                // Bit 0 of COIL_REG_2 drives the status LED directly and the on/off check box
                // inverted: a set bit lights the LED and unchecks the box.
                var lightingState = ReadRegisterBit($"DALI_{tabId}_COIL_REG_2", 0);
                SetCheckBoxChecked($"DALI_{tabId}_ON_OFF_STATE", !lightingState);
                SetLedActive($"DALI_{tabId}_ON_OFF_STATUS_LED", lightingState);

                for (var i = 0; i < ballastCount; ++i)
                {
                    var statusText = registers[$"DALI_{tabId}_BALLAST_{i}_STATUS"].value.ToString();
                    // A ballast status of 255 is shown as FAULT, and any other number is shown
                    // unchanged.
                    if (statusText.Equals("255")) statusText = "FAULT";

                    SetTextBoxValue($"DALI_{tabId}_BALLAST_{i}_STATUS", statusText);
                    UpdateTextBox($"DALI_{tabId}_BALLAST_{i}_SETPOINT", ignoreLocked);
                    UpdateTextBox($"DALI_{tabId}_BALLAST_{i}_MINIMUM", ignoreLocked);
                    UpdateTextBox($"DALI_{tabId}_BALLAST_{i}_MAXIMUM", ignoreLocked);
                    UpdateBinaryComboBox($"DALI_{tabId}_BALLAST_{i}_BLINK", $"DALI_{tabId}_BALLAST_BLINK", (byte)i, ignoreLocked);

                    FindControl<Control>($"DALI_{tabId}_BALLAST_{i}_STATUS").Enabled = true;
                    FindControl<Control>($"DALI_{tabId}_BALLAST_{i}_SETPOINT").Enabled = true;
                    FindControl<Control>($"DALI_{tabId}_BALLAST_{i}_MINIMUM").Enabled = true;
                    FindControl<Control>($"DALI_{tabId}_BALLAST_{i}_MAXIMUM").Enabled = true;
                    FindControl<Control>($"DALI_{tabId}_BALLAST_{i}_BLINK").Enabled = true;
                    if (lightingMode == LightingMode.LLC)
                    {
                        FindControl<TextBox>($"DALI_{tabId}_BALLAST_{i}_SETPOINT").ReadOnly = true;
                    }
                    else
                    {
                        FindControl<TextBox>($"DALI_{tabId}_BALLAST_{i}_SETPOINT").ReadOnly = false;
                    }
                }

                // Rows from ballastCount up to 15 are disabled, so with 3 ballasts rows 0–2 stay
                // enabled and rows 3–15 are greyed out. With 16 or more, this step disables
                // nothing.
                if (ballastCount < 16)
                {
                    for (var i = 15; i > ballastCount - 1; --i)
                    {
                        FindControl<Control>($"DALI_{tabId}_BALLAST_{i}_STATUS").Enabled = false;
                        FindControl<Control>($"DALI_{tabId}_BALLAST_{i}_SETPOINT").Enabled = false;
                        FindControl<Control>($"DALI_{tabId}_BALLAST_{i}_MINIMUM").Enabled = false;
                        FindControl<Control>($"DALI_{tabId}_BALLAST_{i}_MAXIMUM").Enabled = false;
                        FindControl<Control>($"DALI_{tabId}_BALLAST_{i}_BLINK").Enabled = false;
                    }
                }

                // Rows below 17 and above 32 of the network table are re-enabled; this loop does
                // not touch rows 17 through 32.
                var tableLayoutPanel = FindControl<TableLayoutPanel>($"tlpDali{tabId}Network");
                foreach (Control control in tableLayoutPanel.Controls)
                {
                    var row = tableLayoutPanel.GetRow(control);
                    if (row < 17 || row > 32)
                    {
                        control.Enabled = true;
                    }
                }

                UpdateTextBox($"DALI_{tabId}_FADE_RATE", ignoreLocked);
                UpdateTextBox($"DALI_{tabId}_FADE_TIME", ignoreLocked);
                UpdateTextBox($"DALI_{tabId}_POWER_ON_LEVEL", ignoreLocked);
                UpdateTextBox($"DALI_{tabId}_SYSTEM_FAILURE_LEVEL", ignoreLocked);

                // Frame counters pass true, so they refresh even when ignoreLocked is false.
                UpdateTextBox($"DALI_{tabId}_RECEIVED_FRAMES", true);
                UpdateTextBox($"DALI_{tabId}_ERORR_FRAMES", true);
                UpdateTextBox($"DALI_{tabId}_TRANSMITTED_FRAMES", true);
            }
            else
            {
                //Digital Mode
                SetControlsEnable(FindControl<Control>($"LIGHTING_{tabId}_DIGITAL_CONTROLS"), true);

                //Update state
                UpdateLED($"LIGHTING_{tabId}_CURRENT_STATUS_LED", $"DALI_{tabId}_COIL_REG_2", 0, true);
                // In Digital mode lighting{tabId}GroupBox is disabled and none of the DALI fields
                // are refreshed, so they keep their last values.
                SetControlsEnable(FindControl<Control>($"lighting{tabId}GroupBox"), false);
            }
        }
        #endregion
    }
}
