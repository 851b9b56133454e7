/*
 * Refreshes the WinForms controls of one configuration page of this module from register values
 * already held in memory; the device itself is not read here. Two register layouts are handled:
 * when isBacnetModule is false, values come from packed Modbus registers decoded with masks and
 * shifts, and otherwise from per-point BACnet registers whose values are turned into text. pageId
 * picks which of five pages is filled. Each control is located by its name through a recursive
 * search, so the names built here must match those of the page's controls. silentUpdate is held
 * true for the whole pass.
 */
using System;
using System.Windows.Forms;
using static MixConfigurator.Modules.Module;
using static MixConfigurator.UIConfig;
using System.Resources;
using SFAR.LED;

namespace MixConfigurator.Modules
{
    public partial class ModuleMIX18 : Module
    {
        #region Override From Module

        /// <summary>
        /// Fills the controls for page pageId (0 inputs, 1 outputs, 2 universal inputs, 3 analog
        /// outputs, 4 settings or comms); any other id writes nothing. Most fields are written only
        /// when their register status is Unblocked, so a blocked register leaves the control
        /// showing what it showed before. Every control looked up must exist, because the first
        /// element of the Find result is taken without checking its length.
        /// </summary>
        protected override void updateControls(int pageId)
        {
            // Set before any control is written and cleared only at the very end, so every Text,
            // Checked and Active change made below happens while the flag is true.
            silentUpdate = true;
            // Root collection for all lookups; Find with searchAllChildren true also searches
            // nested containers such as group boxes and tab pages.
            Control.ControlCollection cc = getControls().Controls;

            // The Modbus branch decodes packed registers with bit masks, while the else branch
            // reads one BACnet point per value and compares or prints it as text.
            if (!isBacnetModule)
            {
                // The firmware version sits in the high byte of MODULE_TYPE_VERSION; masking with
                // 0xFF00 and shifting right by 8 extracts it, e.g. 0x3312 gives 0x33 = 51.
                int verInt = (((ushort)registers["MODULE_TYPE_VERSION"].value) & 0xFF00) >> 8;

                // The byte is read as two decimal digits, tens as major and units as minor, so 51
                // becomes Version 5.1 and 48 becomes 4.8; the comparisons below use this value to
                // gate features.
                Version firmVer = new Version(string.Format("{0}.{1}", (verInt / 10), (verInt % 10)));

                switch (pageId)
                {
                    // Digital inputs: each input's LED, pulse counter and counter reset check box.
                    case 0: //inputs             
                        // Controls are numbered from 0 while the per-input counter registers are
                        // numbered from 1, so i = 0 fills DI0Counter from DI1_COUNTER. The LED
                        // state is bit i of DIGITAL_INPUT, and a null value is read as 0, which
                        // turns every LED off.
                        for (byte i = 0; i < noOfDI; i++)
                        {
                            (cc.Find(string.Format("DI{0}State", i), true)[0] as LED).Active = Convert.ToBoolean(((ushort)(registers["DIGITAL_INPUT"].value ?? (ushort)0)) & (0x01 << i));
                            // The counter value is read as uint, unlike the ushort bitfield
                            // registers around it.
                            if (registers[string.Format("DI{0}_COUNTER", i + 1)].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("DI{0}Counter", i), true)[0] as TextBox).Text = ((uint)registers[string.Format("DI{0}_COUNTER", i + 1)].value).ToString();
                            // COUNTER_RESET_FLAG is one bitfield shared by all inputs; bit i
                            // drives the reset check box of input i, e.g. a value of 0x0004 checks
                            // only DI2Reset.
                            if (registers["COUNTER_RESET_FLAG"].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("DI{0}Reset", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["COUNTER_RESET_FLAG"].value) & (0x01 << i));
                        }
                        break;
                    // Digital outputs: current and power-up states come from two bitfields, one
                    // bit per output, plus a single output watchdog value.
                    case 1: //outputs
                        for (byte i = 0; i < noOfDO; i++)
                        {
                            // DIGITAL_OUTPUT bit i sets check box DOiState, e.g. 0x0003 checks
                            // DO0State and DO1State and clears the others.
                            if (registers["DIGITAL_OUTPUT"].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("DO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["DIGITAL_OUTPUT"].value) & (0x01 << i));
                            // DIGITAL_OUTPUT_STATEONPOWERUP uses the same bit layout for the
                            // power-up state check boxes.
                            if (registers["DIGITAL_OUTPUT_STATEONPOWERUP"].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("DO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value) & (0x01 << i));
                        }

                        // Written once after the loop because one watchdog register serves all
                        // outputs; it is shown as its raw number.
                        if (registers["WATCHDOG-DO"].status == RegisterStatus.Unblocked)
                            (cc.Find("watchdog_do", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG-DO"].value).ToString();

                        break;
                    // Universal inputs: per input the UCI box, state LED, voltage, configured
                    // sensor name, temperature, resistance, filter value and resolution choice.
                    case 2: //universal
                        // Inside this loop the UCI names and the registers ending in _CFG use i +
                        // 1, while the display controls and the UIi_VOLTAGE, UIi_TEMP and
                        // UIi_RESISTANCE registers use i.
                        for (byte i = 0; i < noOfUI; i++)
                        {
                            (cc.Find(string.Format("UCI{0}", (i + 1)), true)[0] as TextBox).ReadOnly = firmVer < new Version("5.1") ? true : false;

                            // The UCI box is made read-only below firmware 5.1 by the line above
                            // and is filled from specialRegisters only from 5.1 on, so with older
                            // firmware it keeps its old text.
                            if (specialRegisters[string.Format("UCI{0}", (i + 1))].status == RegisterStatus.Unblocked && firmVer >= new Version("5.1"))
                                (cc.Find(string.Format("UCI{0}", (i + 1)), true)[0] as TextBox).Text = specialRegisters[string.Format("UCI{0}", (i + 1))].value.ToString();


                            (cc.Find(string.Format("UI{0}State", i), true)[0] as LED).Active = Convert.ToBoolean(((ushort)(registers["UNIVERSAL_INPUT_FLAG"].value ?? (ushort)0)) & (0x01 << i));
                            (cc.Find(string.Format("UI{0}Voltage", i), true)[0] as Label).Text = string.Format("{0} mV", (((ushort)(registers[string.Format("UI{0}_VOLTAGE", i)].value ?? (ushort)0)).ToString()));

                            // The sensor configuration is read as a signed 16-bit value and
                            // widened to int before masking.
                            int buf = (short)registers[string.Format("UI{0}_TEMP_CFG", (i + 1))].value;
                            // Only the low 7 bits select the sensor type, e.g. a raw 0x0085 gives
                            // 0x05; that key picks the name from the Modbus sensor table, or the
                            // unknown-sensor text when the key is absent.
                            buf &= 0x7F;
                            (cc.Find(string.Format("UI{0}CfgLbl", i), true)[0] as Label).Text = SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(buf) ? SensorTypes.ModbusSensorsRegisterValuesAndNames[buf] : SensorTypes.UnknownSensor;

                            // The unit of each input is kept in universalInputTemperatureUnits
                            // between calls; the current entry is passed in and the result
                            // replaces it. The temperature label then shows the signed register in
                            // tenths with that stored unit, so -55 prints as -5.5 and a null value
                            // as 0.
                            universalInputTemperatureUnits[(int)i] = SensorTypes.GetTemperatureUnitForModbus(buf, universalInputTemperatureUnits[(int)i]);


                            (cc.Find(string.Format("UI{0}Temperature", i), true)[0] as Label).Text = string.Format("{0} {1}", (((short)(registers[string.Format("UI{0}_TEMP", i)].value ?? (short)0)) / 10.0), universalInputTemperatureUnits[(int)i]);

                            // Resistance display depends on the sensor: types listed in
                            // SensorsWith16BitAccuracy may be shown in tenths of an ohm, and every
                            // other type prints the raw register value in ohms.
                            if (SensorTypes.SensorsWith16BitAccuracy.Contains(buf))
                            {
                                // Derived exactly like firmVer at the top: the high byte of
                                // MODULE_TYPE_VERSION read as two decimal digits.
                                int verIn = (((ushort)registers["MODULE_TYPE_VERSION"].value) & 0xFF00) >> 8;

                                Version firmV = new Version(string.Format("{0}.{1}", (verIn / 10), (verIn % 10)));

                                // Tenths are used from firmware 4.8 on, for 3.4 through 3.9, or
                                // for IP modules from 4.0 on; e.g. a raw 12345 prints as 1234.5 Ω
                                // there and as 12345 Ω with other firmware. A null resistance
                                // value prints as 0.
                                if (firmV >= new Version("4.8") || (firmV >= new Version("3.4") && firmV <= new Version("3.9")) || (isIpModule && firmV >= new Version("4.0")))
                                {
                                    (cc.Find(string.Format("UI{0}Resistance", i), true)[0] as Label).Text = string.Format("{0:0.0} \u03A9", (UInt32)(registers[string.Format("UI{0}_RESISTANCE", i)].value ?? (UInt32)0) / 10.0);

                                }
                                else
                                {
                                    (cc.Find(string.Format("UI{0}Resistance", i), true)[0] as Label).Text = string.Format("{0} \u03A9", (UInt32)(registers[string.Format("UI{0}_RESISTANCE", i)].value ?? (UInt32)0));
                                }
                            }
                            else
                            {
                                (cc.Find(string.Format("UI{0}Resistance", i), true)[0] as Label).Text = string.Format("{0} \u03A9", (UInt32)(registers[string.Format("UI{0}_RESISTANCE", i)].value ?? (UInt32)0));
                            }

                            // The filter configuration is shown as the raw number of
                            // UIn_FILTER_CFG, where n is i + 1.
                            if (registers[string.Format("UI{0}_FILTER_CFG", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("UI{0}Filter", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("UI{0}_FILTER_CFG", (i + 1))].value).ToString();

                            // This looks up UNIVERSAL_INPUT_RESOLUTION_FLAG itself, one register
                            // shared by every input.
                            if (registers[string.Format("UNIVERSAL_INPUT_RESOLUTION_FLAG", i)].status == RegisterStatus.Unblocked)
                            {
                                // A set bit i selects the 16-bit radio button and a clear bit the
                                // 12-bit one; both buttons are written so exactly one is checked,
                                // e.g. 0x0005 gives 16-bit for inputs 0 and 2 and 12-bit for input
                                // 1.
                                if (Convert.ToBoolean(((ushort)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value) & (0x01 << i)))
                                {
                                    (cc.Find(string.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = false;
                                    (cc.Find(string.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = true;
                                }
                                else
                                {
                                    (cc.Find(string.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = true;
                                    (cc.Find(string.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = false;
                                }
                            }

                        }
                        break;
                    // Analog outputs: the ACI box, enabled flag, value, power-up flag and value,
                    // and the label of the configured output mode.
                    case 3: //analog ouputs
                        // Mode labels in code order; the Modbus page indexes them with the low 3
                        // bits of AOn_CFG starting at 0, so code 0 shows "0-10V" and code 2 "PWM
                        // 10Hz".
                        string[] description = { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };
                        // As on the universal page, the ACI box is read-only below firmware 5.1
                        // and only filled from specialRegisters from 5.1 on. ACI names and AO
                        // registers use i + 1, while the AO controls use i.
                        for (byte i = 0; i < noOfAO; i++)
                        {
                            (cc.Find(string.Format("ACI{0}", (i + 1)), true)[0] as TextBox).ReadOnly = firmVer < new Version("5.1") ? true : false;

                            if (specialRegisters[string.Format("ACI{0}", (i + 1))].status == RegisterStatus.Unblocked && firmVer >= new Version("5.1"))
                                (cc.Find(string.Format("ACI{0}", (i + 1)), true)[0] as TextBox).Text = specialRegisters[string.Format("ACI{0}", (i + 1))].value.ToString();


                            // ANALOG_OUTPUT_FLAG is a bitfield whose bit i checks AOiState; the
                            // power-up flag register below has the same layout.
                            if (registers["ANALOG_OUTPUT_FLAG"].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["ANALOG_OUTPUT_FLAG"].value) & (0x01 << i));
                            // Values are shown as raw unsigned numbers, without scaling.
                            if (registers[string.Format("AO{0}_VALUE", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("AO{0}_VALUE", (i + 1))].value).ToString();

                            if (registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].value) & (0x01 << i));
                            // The power-up value of output n = i + 1 goes into AOiDefValue; the
                            // mode label after it is written whatever the status of AOn_CFG.
                            if (registers[string.Format("AO{0}_VALUE_ONPOWERUP", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = ((ushort)registers[string.Format("AO{0}_VALUE_ONPOWERUP", (i + 1))].value).ToString();

                            (cc.Find(string.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = description[((ushort)registers[string.Format("AO{0}_CFG", (i + 1))].value) & 0x07];
                        }

                        // One watchdog register serves all analog outputs.
                        if (registers["WATCHDOG-AO"].status == RegisterStatus.Unblocked)
                            (cc.Find("watchdog_ao", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG-AO"].value).ToString();

                        break;
                    // Settings page: baud rate and protocol decoded from the DIP switch register,
                    // serial parameters, BACnet device id, Modbus address, firmware and hardware
                    // versions, frame counters and live time.
                    case 4: //settings                  
                        // With no DIP switch value the baud rate falls back to USER_BAUDRATE, and
                        // the protocol fields and isBacNetSlave are left as they were.
                        if (registers["CFG_DIP_SWITCH"].value != null)
                        {
                            // Bits 0-2 select a fixed baud rate and bits 3-4 the protocol; e.g.
                            // 0x1B has low bits 3, giving 57600 baud, and (0x1B >> 3) & 3 = 3,
                            // giving BACnet SLAVE.
                            ushort tmp = (ushort)registers["CFG_DIP_SWITCH"].value;
                            switch (tmp & 0x07)
                            {
                                case 0x01:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                    break;
                                case 0x02:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                    break;
                                case 0x03:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                    break;
                                case 0x04:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                    break;
                                case 0x05:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                    break;
                                case 0x06:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                    break;
                                case 0x07:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                    break;
                                // Zero in the low 3 bits means a user-set rate: the register value
                                // times ten is shown, so 960 shows as 9600 baud.
                                default:
                                    (cc.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                                    break;
                            }

                            // Protocol decoding applies only to non-IP modules. isBacNetSlave is
                            // cleared first so that only protocol code 3 sets it, and the BACnet
                            // id fallback below reads that flag.
                            if (!isIpModule)
                            {

                                isBacNetSlave = false;
                                string buf = "";
                                // The two-bit mask yields a code from 0 to 3.
                                switch ((tmp >> 3) & 0x03)
                                {
                                    case 0x00:
                                        buf = "Modbus RTU";
                                        break;
                                    case 0x01:
                                        buf = "BACnet";
                                        break;
                                    case 0x02:
                                        buf = "Modbus ASCII";
                                        break;
                                    case 0x03:
                                        buf = "BACnet SLAVE";
                                        isBacNetSlave = true;
                                        break;
                                    default:
                                        buf = "Unknown";
                                        break;
                                }
                                (cc.Find("ProtocolType", true)[0] as TextBox).Text = buf;


                                // Modbus RTU and ASCII enable the serial parameter controls and
                                // load them from registers; the BACnet protocols disable them and
                                // show fixed values of 1 stop bit, 8 data bits, no parity and 0
                                // delay.
                                if (buf.Contains("Modbus"))
                                {
                                    (cc.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                    (cc.Find("databits", true)[0] as ComboBox).Enabled = true;
                                    (cc.Find("parity", true)[0] as ComboBox).Enabled = true;
                                    (cc.Find("response", true)[0] as TextBox).Enabled = true;

                                    // Register values map to combo box indices by offset:
                                    // STOP_BITS 1 selects index 0 and DATA_BITS 8 selects index 1.
                                    // A value outside the item range makes the SelectedIndex
                                    // setter throw.
                                    if (registers["STOP_BITS"].status == RegisterStatus.Unblocked)
                                        (cc.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["STOP_BITS"].value - 1;

                                    if (registers["DATA_BITS"].status == RegisterStatus.Unblocked)
                                        (cc.Find("databits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["DATA_BITS"].value - 7;

                                    // PARITY_BITS is used directly as the index, so value 0
                                    // selects the first item.
                                    if (registers["PARITY_BITS"].status == RegisterStatus.Unblocked)
                                        (cc.Find("parity", true)[0] as ComboBox).SelectedIndex = (ushort)registers["PARITY_BITS"].value;

                                    // The response delay is shown as its raw number.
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
                        }
                        else
                            (cc.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";

                        // The BACnet id and the Modbus address are shown only for non-IP modules.
                        if (!isIpModule)
                        {
                            // The device id spans two 16-bit registers and is shown only when both
                            // are Unblocked.
                            if (registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked &&
                                registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked)
                            {
                                // The high word is shifted into the upper 16 bits and the low word
                                // is added, e.g. HI 0x0001 and LO 0x0002 give 65538.
                                UInt32 tmp = (UInt32)(((ushort)registers["BACNET_DEVICE_ID_HI"].value) << 16);
                                tmp += (ushort)registers["BACNET_DEVICE_ID_LO"].value;
                                // Both words at 0xFFFF give UInt32.MaxValue; in that case the id
                                // shown is computed from the address DIP switch instead of the
                                // stored id.
                                if (tmp == UInt32.MaxValue)
                                {
                                    // For a BACnet slave the id is 826128 plus ADDR_DIP_SWITCH,
                                    // e.g. address 5 gives 826133. Otherwise this branch runs with
                                    // isIpModule and isBacNetSlave both false, so the expression
                                    // resolves to 826000 plus ADDR_DIP_SWITCH, e.g. 826005.
                                    if (isBacNetSlave)
                                        (cc.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                                    else
                                        (cc.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + (ushort)registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value).ToString();
                                }
                                else
                                    (cc.Find("BacnetId", true)[0] as TextBox).Text = tmp.ToString();
                            }

                            (cc.Find("ModbusAddress", true)[0] as TextBox).Text = ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                        }

                        // USER_BAUDRATE is shown here as its raw value, while actualBaudrate above
                        // shows ten times it.
                        if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked)
                            (cc.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value).ToString();

                        // Recomputed the same way as at the top, and the label shows the same
                        // major.minor text, e.g. 56 as 5.6.
                        verInt = (((ushort)registers["MODULE_TYPE_VERSION"].value) & 0xFF00) >> 8;
                        (cc.Find("FirmwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", (verInt / 10), (verInt % 10));

                        // HARDWARE_VERSION is read only from firmware 5.6 on and, like the
                        // firmware byte, is printed as two decimal digits, e.g. 12 as 1.2.
                        if (firmVer >= new Version("5.6"))
                        {
                            var tmpVer = (ushort)registers["HARDWARE_VERSION"].value;
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = string.Format("{0}.{1}", tmpVer / 10, tmpVer % 10);
                        }
                        else
                        {
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                        }

                        (cc.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                        (cc.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["ERROR_FRAMES_COUNTER"].value).ToString();
                        (cc.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = ((uint)registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();

                        // Live time is seconds split across two 16-bit registers; e.g. HI 1 and LO
                        // 0 give 65536 s, which TimeSpan shows as 18:12:16, with a day prefix once
                        // past 24 hours.
                        uint time = (uint)(((ushort)registers["LIVE_TIME_HI"].value) << 16) + (ushort)registers["LIVE_TIME_LO"].value; //s
                        TimeSpan span = TimeSpan.FromSeconds(time);
                        (cc.Find("LIVE_TIME", true)[0] as TextBox).Text = span.ToString();

                        break;
                }
            }
            else
            {
                // The BACnet branch reads FIRMWARE-VERSION as text, which must be something
                // Version can parse, such as "5.6"; otherwise the constructor throws before any
                // control is written.
                string firmW = registers["FIRMWARE-VERSION"].value.ToString();
                Version ver = new Version(firmW);
                switch (pageId)
                {
                    // Inputs: each DIn point drives the LED, where any text other than "0" counts
                    // as on, and the counter is shown as text.
                    case 0: //inputs
                        // Controls use i and BACnet points use i + 1, so DI0State is fed from DI1.
                        for (byte i = 0; i < noOfDI; i++)
                        {
                            (cc.Find(string.Format("DI{0}State", i), true)[0] as LED).Active = registers[string.Format("DI{0}", (i + 1))].value.ToString() == "0" ? false : true;
                            if (registers[string.Format("DI{0}_COUNTER", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("DI{0}Counter", i), true)[0] as TextBox).Text = registers[string.Format("DI{0}_COUNTER", (i + 1))].value.ToString();
                        }
                        break;
                    // Outputs: current and default states come from separate points DOn and
                    // DOn_DEFAULT rather than from bitfields; "0" unchecks the box and any other
                    // text checks it.
                    case 1: //outputs
                        for (byte i = 0; i < noOfDO; i++)
                        {
                            if (registers[string.Format("DO{0}", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("DO{0}State", i), true)[0] as CheckBox).Checked = registers[string.Format("DO{0}", (i + 1))].value.ToString() == "0" ? false : true;
                            if (registers[string.Format("DO{0}_DEFAULT", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("DO{0}DefState", i), true)[0] as CheckBox).Checked = registers[string.Format("DO{0}_DEFAULT", (i + 1))].value.ToString() == "0" ? false : true;
                        }

                        // One watchdog value serves all outputs and is shown as text.
                        if (registers["WATCHDOG-DO"].status == RegisterStatus.Unblocked)
                            (cc.Find("watchdog_do", true)[0] as TextBox).Text = registers["WATCHDOG-DO"].value.ToString();

                        break;
                    // Universal inputs: the UCI box, state from the dry contact point, sensor
                    // name, the measured value routed by its units code, filter and resolution.
                    case 2: //universal
                        for (byte i = 0; i < noOfUI; i++)
                        {

                            (cc.Find(string.Format("UCI{0}", (i + 1)), true)[0] as TextBox).ReadOnly = ver < new Version("5.1") ? true : false;
                            // Same 5.1 gate as on the Modbus page, but it uses the parsed
                            // FIRMWARE-VERSION and the main registers. The value is printed with
                            // one decimal, e.g. 2 as 2.0.
                            if (ver >= new Version("5.1") &&
                                registers[string.Format("UCI{0}", (i + 1))].status == RegisterStatus.Unblocked)
                            {
                                float tmp = Convert.ToSingle(registers[string.Format("UCI{0}", (i + 1))].value);
                                (cc.Find(string.Format("UCI{0}", (i + 1)), true)[0] as TextBox).Text = tmp.ToString("0.0");
                            }

                            (cc.Find(string.Format("UI{0}State", i), true)[0] as LED).Active = registers[string.Format("UI{0}_DRY_CONTACT", (i + 1))].value.ToString() == "0" ? false : true;

                            // The UIn_TEMP_CFG value is parsed as a ushort from its text and
                            // looked up in the BACnet sensor table, with the unknown-sensor text
                            // for codes not listed; a blocked register keeps the old label.
                            if (registers[string.Format("UI{0}_TEMP_CFG", (i + 1))].status == RegisterStatus.Unblocked)
                            {
                                var type = Convert.ToUInt16(registers[string.Format("UI{0}_TEMP_CFG", (i + 1))].value.ToString());
                                (cc.Find(string.Format("UI{0}CfgLbl", i), true)[0] as Label).Text = SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(type)  ? SensorTypes.BacnetSensorsRegisterValuesAndNames[type] : SensorTypes.UnknownSensor;
                            }
                            // state is the present value as text and is shown unchanged in
                            // whichever label the units code selects.
                            var state = registers[string.Format("UI{0}", (i + 1))].value.ToString();
                            ushort tmpVar = Convert.ToUInt16(registers[string.Format("UI{0}_UNITS", (i + 1))].value.ToString());
                            // The units code decides which single label gets the value, and the
                            // other two are set to N/A: 4 fills resistance, 62 or 64 temperature
                            // with the unit from SensorTypes, and 124 voltage in mV. Any other
                            // code leaves all three labels untouched.
                            switch (tmpVar)
                            {
                                case 4:
                                    (cc.Find(string.Format("UI{0}Resistance", i), true)[0] as Label).Text = string.Format("{0} \u03A9", state);
                                    (cc.Find(string.Format("UI{0}Temperature", i), true)[0] as Label).Text = "N/A";
                                    (cc.Find(string.Format("UI{0}Voltage", i), true)[0] as Label).Text = "N/A";
                                    break;
                                case 62:
                                case 64:
                                    var temperatureUnit = SensorTypes.GetTemperatureUnitForBacnetFromUnits(tmpVar);
                                    (cc.Find(string.Format("UI{0}Temperature", i), true)[0] as Label).Text = string.Format("{0} {1}", state, temperatureUnit);
                                    (cc.Find(string.Format("UI{0}Resistance", i), true)[0] as Label).Text = "N/A";
                                    (cc.Find(string.Format("UI{0}Voltage", i), true)[0] as Label).Text = "N/A";
                                    break;
                                case 124:
                                    (cc.Find(string.Format("UI{0}Voltage", i), true)[0] as Label).Text = state + " mV";
                                    (cc.Find(string.Format("UI{0}Resistance", i), true)[0] as Label).Text = "N/A";
                                    (cc.Find(string.Format("UI{0}Temperature", i), true)[0] as Label).Text = "N/A";
                                    break;
                            }

                            if (registers[string.Format("UI{0}_FILTER_CFG", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("UI{0}Filter", i), true)[0] as TextBox).Text = registers[string.Format("UI{0}_FILTER_CFG", (i + 1))].value.ToString();

                            // The resolution point holds "1" for the 12-bit button and "2" for the
                            // 16-bit one; any other value leaves both buttons as they were.
                            if (registers[string.Format("UI{0}_RESOLUTION", (i + 1))].status == RegisterStatus.Unblocked)
                            {
                                if (registers[string.Format("UI{0}_RESOLUTION", (i + 1))].value.ToString().Equals("1"))
                                {
                                    (cc.Find(string.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = true;
                                    (cc.Find(string.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = false;
                                }
                                else if (registers[string.Format("UI{0}_RESOLUTION", (i + 1))].value.ToString().Equals("2"))
                                {
                                    (cc.Find(string.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = false;
                                    (cc.Find(string.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = true;
                                }
                            }
                        }
                        break;
                    // Analog outputs: there is no flag bitfield here, so the state and default
                    // state boxes are checked when the matching value is above zero, e.g. an
                    // AO1_VALUE of 0 unchecks AO0State and 37 checks it.
                    case 3: //analog ouputs
                        string[] description = { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };
                        for (byte i = 0; i < noOfAO; i++)
                        {
                            (cc.Find(string.Format("ACI{0}", (i + 1)), true)[0] as TextBox).ReadOnly = ver < new Version("5.1") ? true : false;
                            // Same 5.1 gate as the universal page; the ACI value comes from the
                            // main registers and is printed with one decimal.
                            if (ver >= new Version("5.1") &&
                                registers[string.Format("ACI{0}", (i + 1))].status == RegisterStatus.Unblocked)
                            {
                                float tmp = Convert.ToSingle(registers[string.Format("ACI{0}", (i + 1))].value);
                                (cc.Find(string.Format("ACI{0}", (i + 1)), true)[0] as TextBox).Text = tmp.ToString("0.0");
                            }
                            if (registers[string.Format("AO{0}_VALUE", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("AO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToUInt16(registers[string.Format("AO{0}_VALUE", (i + 1))].value) > 0 ? true : false;

                            if (registers[string.Format("AO{0}_VALUE_ONPOWERUP", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToUInt16(registers[string.Format("AO{0}_VALUE_ONPOWERUP", (i + 1))].value) > 0 ? true : false;

                            // Value and power-up value are shown as the point's text, without
                            // scaling.
                            if (registers[string.Format("AO{0}_VALUE", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("AO{0}Value", i), true)[0] as TextBox).Text = registers[string.Format("AO{0}_VALUE", (i + 1))].value.ToString();

                            if (registers[string.Format("AO{0}_VALUE_ONPOWERUP", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = registers[string.Format("AO{0}_VALUE_ONPOWERUP", (i + 1))].value.ToString();

                            // BACnet mode codes start at 1, so code 1 shows "0-10V" and code 3
                            // "PWM 10Hz", one step from the Modbus indexing above.
                            if (registers[string.Format("AO{0}_CFG", (i + 1))].status == RegisterStatus.Unblocked)
                                (cc.Find(string.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = description[Convert.ToUInt16(registers[string.Format("AO{0}_CFG", (i + 1))].value.ToString()) - 1];
                        }

                        // One watchdog value serves all analog outputs.
                        if (registers["WATCHDOG-AO"].status == RegisterStatus.Unblocked)
                            (cc.Find("watchdog_ao", true)[0] as TextBox).Text = registers["WATCHDOG-AO"].value.ToString();

                        break;
                    // Comms page: from firmware 5.6 the baud rates, hardware version and either
                    // the serial frame counters or the IP settings are shown, and older firmware
                    // gets a not-supported text instead. Live time and firmware version are
                    // written in both cases.
                    case 4: //comms

                        if (ver >= new Version("5.6"))
                        {
                            (cc.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;
                            (cc.Find("baudrateBacnet", true)[0] as TextBox).Text = registers["BAUDRATE"].value.ToString();

                            // The user baud rate is refilled only when Unblocked. The hardware
                            // version below is formatted with one decimal and any comma replaced
                            // by a dot, so a culture with comma decimals shows 1.2 rather than
                            // 1,2.
                            if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked)
                                (cc.Find("USER_BAUDRATE", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();


                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',', '.');
                            // Serial modules show their frame counters, while IP modules instead
                            // unlock and fill the network settings.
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

                                // Each network field is refilled only when its register is
                                // Unblocked, and a blocked one keeps its current text.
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

                                // The text now in each box, whether freshly loaded or left from
                                // before, is copied into bacnetSpecialRegisters under short keys:
                                // IP, SN for the mask, GW for the gateway, HP for the HTTP port
                                // and BP for the UDP port. Each entry is copied out, its value
                                // changed and stored back under the same key.
                                var tmp = bacnetSpecialRegisters["IP"];
                                tmp.value = (cc.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = tmp;

                                tmp = bacnetSpecialRegisters["SN"];
                                tmp.value = (cc.Find("MASK", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["SN"] = tmp;

                                tmp = bacnetSpecialRegisters["GW"];
                                tmp.value = (cc.Find("GATEWAY", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["GW"] = tmp;

                                tmp = bacnetSpecialRegisters["HP"];
                                tmp.value = (cc.Find("HTTP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["HP"] = tmp;

                                tmp = bacnetSpecialRegisters["BP"];
                                tmp.value = (cc.Find("UDP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["BP"] = tmp;

                                tmp = bacnetSpecialRegisters["IP"];
                                tmp.value = (cc.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = tmp;
                            }
                        }

                        else
                        {
                            (cc.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = true;
                            (cc.Find("baudrateBacnet", true)[0] as TextBox).Text = "Not supported by this firmware";

                            (cc.Find("USER_BAUDRATE", true)[0] as TextBox).Text = "Not supported by this firmware";
                            (cc.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                            // Below 5.6 the counters or network fields show the not-supported
                            // text, and the IP fields are also made read-only so that text cannot
                            // be edited.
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

                                (cc.Find("IP", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("MASK", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("GATEWAY", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("HTTP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (cc.Find("UDP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                            }
                        }

                        // UP-TIME holds seconds, e.g. 90061 shows as 1.01:01:01, which is one day,
                        // one hour, one minute and one second.
                        TimeSpan timeOfLiveSec = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                        (cc.Find("LIVE_TIME", true)[0] as TextBox).Text = timeOfLiveSec.ToString();

                        (cc.Find("FirmwareVersion", true)[0] as Label).Text = registers["FIRMWARE-VERSION"].value.ToString();

                        break;
                }
            }
            // Reached after the page's writes, including for a pageId with no matching case.
            silentUpdate = false;
        }

        #endregion Override From Module
    }
}
