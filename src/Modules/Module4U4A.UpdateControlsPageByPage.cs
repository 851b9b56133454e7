/*
 * Refreshes one page of a four-input, four-output module editor from the register values already
 * held by the module. The `page` index selects telemetry (0), analog outputs (1) or settings and
 * information (2). There are two decoding paths. The Modbus path casts raw register objects to
 * ushort, short or uint and unpacks bit fields. The BACnet path reads each value through ToString
 * or Convert. Every target control is found by name with a recursive Find and cast to its expected
 * WinForms or LED type. The method takes no lock and reads only the `registers`,
 * `specialRegisters` and `bacnetSpecialRegisters` tables. It writes to those controls,
 * `bacnetSpecialRegisters` and a few fields.
 */
using System;
using SFAR.LED;
using System.Windows.Forms;
using MixConfigurator.Widgets.Components;
using System.Collections.Generic;

namespace MixConfigurator.Modules
{
    public partial class Module4U4A : Module
    {
        /// <summary>
        /// Each control name built here must exist under getControls(), because Find(...)[0] throws
        /// IndexOutOfRangeException when no match is returned. A `page` value other than 0, 1 or 2
        /// writes no control and only toggles silentUpdate.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            // silentUpdate stays true while controls are written by this method and is set back to
            // false on the last line.
            silentUpdate = true;
            var controls = getControls().Controls;
            // isBacnetModule decides whether registers hold raw numeric words (Modbus) or values
            // read as strings and convertible objects (BACnet).
            if (!isBacnetModule) //Modbus
            {
                // The firmware version sits in the high byte of MODULE_TYPE_VERSION as a two-digit
                // decimal. For example, 0x3812 gives high byte 0x38 = 56, which becomes version
                // "5.6".
                int moduleVersion = ((((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8));
                // Splitting on tens and units turns 56 into new Version("5.6"), so the later gates
                // compare correctly against "5.0", "5.6" and "6.0". A value of 100 would become
                // "10.0".
                Version oModuleVersion = new Version(string.Format("{0}.{1}", moduleVersion / 10, moduleVersion % 10));
                // UCI and ACI control names are 1-based (UCI1..UCInoOfUI). These boxes become
                // editable only on firmware 5.0 and above, on every page refresh.
                for (byte ui = 1; ui <= noOfUI; ui++)
                    ((controls.Find((string.Format("UCI{0}", ui)), true)[0]) as TextBox).ReadOnly = oModuleVersion >= new Version("5.0") ? false : true;
                // Same 5.0 gate as the UCI loop, applied to the analog output boxes
                // ACI1..ACInoOfAO.
                for (byte ao = 1; ao <= noOfAO; ao++)
                    ((controls.Find((string.Format("ACI{0}", ao)), true)[0]) as TextBox).ReadOnly = oModuleVersion >= new Version("5.0") ? false : true;
                switch (page)
                {
                    // The telemetry page fills per-input state, voltage, sensor type, temperature,
                    // resistance, filter and resolution. From firmware 5.0 it also fills the
                    // special-register text boxes.
                    case 0: //telemetry page update
                        // The loop walks a List copy of specialRegisters.Keys. It writes only to
                        // controls whose name equals the key.
                        if (oModuleVersion >= new Version("5.0"))
                            foreach (string key in new List<string>(specialRegisters.Keys))
                            {
                                // Special registers with no value yet are skipped, so their boxes
                                // keep whatever text they had.
                                if (specialRegisters[key].value == null)
                                    continue;
                                // Only controls that are TextBoxes receive the value. Any other
                                // control type found under the same name is left untouched.
                                if (controls.Find(key, true)[0] is TextBox)
                                    (controls.Find(key, true)[0] as TextBox).Text = specialRegisters[key].value.ToString();
                            }

                        // Controls use 0-based names (UI0State, UI0Voltage…). UNIVERSAL_INPUT_FLAG
                        // is tested bit by bit: input 2 tests mask 1<<2 = 4. A null flag register
                        // counts as 0, so the LED turns off.
                        for (byte input_item = 0; input_item < noOfUI; input_item++)
                        {
                            ((controls.Find(string.Format("UI{0}State", input_item), true)[0]) as LED).Active = Convert.ToBoolean((ushort)(registers["UNIVERSAL_INPUT_FLAG"].value ?? (ushort)0) & (1 << input_item));
                            (controls.Find(string.Format("UI{0}Voltage", input_item), true)[0] as Label).Text = string.Format("{0} mV", ((ushort)(registers[string.Format("UI{0}_VOLTAGE", input_item)].value ?? (ushort)0)).ToString());
                            // The register key here uses input_item + 1, while UI{n}_VOLTAGE,
                            // UI{n}_TEMP and UI{n}_RESISTANCE use input_item itself. Only the low
                            // 7 bits select the sensor, so 0x83 yields sensor 3.
                            int sensor = (short)registers[string.Format("UI{0}_TEMP_CFG", input_item + 1)].value & 0x7F;
                            (controls.Find(string.Format("UI{0}CfgLbl", input_item), true)[0] as Label).Text = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(sensor) ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[sensor] : UIConfig.SensorTypes.UnknownSensor;
                            // The stored unit for each input is refreshed from the sensor code.
                            // The previous unit is passed in and may be returned unchanged, so the
                            // unit persists across refreshes.
                            universalInputTemperatureUnits[input_item] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(sensor, universalInputTemperatureUnits[input_item]);
                            (controls.Find(string.Format("UI{0}Temperature", input_item), true)[0] as Label).Text = string.Format("{0} {1}", ((short)(registers[string.Format("UI{0}_TEMP", input_item)].value ?? (short)0)) / 10.0, universalInputTemperatureUnits[input_item]);
                            // Sensors in SensorsWith16BitAccuracy may report resistance in tenths
                            // of an ohm, depending on firmware.
                            if (UIConfig.SensorTypes.SensorsWith16BitAccuracy.Contains(sensor))
                            {
                                // The same high-byte firmware decode as at the top of the method
                                // is repeated for the 4.0 comparison below. From 4.0, a raw 10955
                                // shows as "1095.5 Ω"; before 4.0, the raw integer is shown as
                                // whole ohms.
                                int moduleVersion2 = ((((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8));
                                Version currentModuleVersion = new Version(string.Format("{0}.{1}", moduleVersion2 / 10, moduleVersion2 % 10));
                                //high accuracy sensor, must convert to decimal value
                                if (currentModuleVersion >= new Version("4.0"))
                                    (controls.Find(string.Format("UI{0}Resistance", input_item), true)[0] as Label).Text = string.Format("{0:0.0} Ω", ((uint)(registers[string.Format("UI{0}_RESISTANCE", input_item)].value ?? (uint)0)) / 10.0);
                                else
                                    (controls.Find(string.Format("UI{0}Resistance", input_item), true)[0] as Label).Text = string.Format("{0} Ω", (uint)(registers[string.Format("UI{0}_RESISTANCE", input_item)].value ?? (uint)0));
                            }
                            else
                                (controls.Find(string.Format("UI{0}Resistance", input_item), true)[0] as Label).Text = string.Format("{0} Ω", (uint)(registers[string.Format("UI{0}_RESISTANCE", input_item)].value ?? (uint)0));
                            (controls.Find(string.Format("UI{0}Filter", input_item), true)[0] as TextBox).Text = ((ushort)(registers[string.Format("UI{0}_FILTER_CFG", input_item + 1)].value)).ToString();
                            // A set bit n in UNIVERSAL_INPUT_RESOLUTION_FLAG selects the 16-bit
                            // radio button for input n. A clear bit selects 12-bit. Both buttons
                            // are written explicitly so exactly one is checked.
                            if (Convert.ToBoolean(((ushort)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value) & (1 << input_item)))
                            {
                                (controls.Find(string.Format("UI{0}Resolution12", input_item), true)[0] as RadioButton).Checked = false;
                                (controls.Find(string.Format("UI{0}Resolution16", input_item), true)[0] as RadioButton).Checked = true;
                            }
                            else
                            {
                                (controls.Find(string.Format("UI{0}Resolution12", input_item), true)[0] as RadioButton).Checked = true;
                                (controls.Find(string.Format("UI{0}Resolution16", input_item), true)[0] as RadioButton).Checked = false;
                            }
                        }
                        // The outputs page is not touched during a telemetry refresh.
                        break;
                    // The analog output page fills live and power-up state and value, output type,
                    // hand override and the shared watchdog.
                    case 1: //analog output page update
                        // The table is indexed by the AO configuration code; position 0 is 0-10V
                        // and positions 1 to 5 are the PWM rates.
                        string[] outputTypes = new string[] { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };
                        // Controls are 0-based (AO0State). AO{n}_VALUE, AO{n}_VALUE_ONPOWERUP and
                        // AO{n}_CFG are keyed 1-based, while AO{n}_HAND_VALUE uses the 0-based
                        // index.
                        for (byte output_item = 0; output_item < noOfAO; output_item++)
                        {
                            (controls.Find(string.Format("AO{0}State", output_item), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["ANALOG_OUTPUT_FLAG"].value) & (1 << output_item));
                            (controls.Find(string.Format("AO{0}Value", output_item), true)[0] as TextBox).Text = ((ushort)registers[string.Format("AO{0}_VALUE", output_item + 1)].value).ToString();
                            (controls.Find(string.Format("AO{0}DefState", output_item), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].value) & (1 << output_item));
                            (controls.Find(string.Format("AO{0}DefValue", output_item), true)[0] as TextBox).Text = ((ushort)registers[string.Format("AO{0}_VALUE_ONPOWERUP", output_item + 1)].value).ToString();
                            // The low three bits of AO{n}_CFG pick the table entry, so a register
                            // value of 0x0A gives 2, "PWM 10Hz".
                            int cfg = (((ushort)registers[string.Format("AO{0}_CFG", (output_item + 1))].value) & 7);
                            (controls.Find(string.Format("AO{0}CfgLbl", output_item), true)[0] as Label).Text = outputTypes[cfg];
                            // OUTPUT_HAND_STATUS packs two bits per output. For output 2 the mask
                            // is 3<<4 = 0x30, shifted right by 4. Only the pattern 01 counts as
                            // hand active; 00, 10 and 11 do not.
                            bool handActive = ((((ushort)registers["OUTPUT_HAND_STATUS"].value) & (3 << output_item * 2)) >> (output_item * 2)) == 1;
                            (controls.Find(string.Format("AO{0}HandState", output_item), true)[0] as AnalogHandLabel).setState(
                                (ushort)registers[string.Format("AO{0}_HAND_VALUE", output_item)].value,
                                handActive
                                );
                        }
                        (controls.Find("watchdog", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG-AO"].value).ToString();
                        // The watchdog box is also filled on page 2 from the same WATCHDOG-AO
                        // register.
                        break;
                    // The settings page decodes serial parameters and protocol from the DIP switch
                    // register. It then shows BACnet ID, address, firmware and hardware versions,
                    // frame counters and uptime.
                    case 2: //settings and information page update
                        // A null CFG_DIP_SWITCH means no DIP data is available. In that case only
                        // the baud text is set, from USER_BAUDRATE, in the else branch.
                        if (registers["CFG_DIP_SWITCH"].value != null)
                        {
                            // Bits 0-2 give the baud preset and bits 3-4 the protocol. For
                            // example, 0x0E gives preset 6 (9600 baud) and protocol 1 (BACnet).
                            ushort dipSwitchReg = ((ushort)registers["CFG_DIP_SWITCH"].value);
                            // Presets 1 to 7 map to fixed rates. Preset 0 falls to the default
                            // branch, which shows the user-set rate instead.
                            switch (dipSwitchReg & 7)
                            {
                                case 1:
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                    break;
                                case 2:
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                    break;
                                case 3:
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                    break;
                                case 4:
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                    break;
                                case 5:
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                    break;
                                case 6:
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                    break;
                                case 7:
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                    break;
                                // USER_BAUDRATE is stored divided by ten, so a register value of
                                // 960 shows "9600 baud".
                                default:
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                                    break;
                            }
                            // The flag is cleared before the protocol switch so that only protocol
                            // code 3 sets it. The BACnet ID block below reads it.
                            isBacNetSlave = false;
                            string protocol_modbustype = "";
                            // Bits 3-4 select the protocol; the shift-and-mask keeps the result
                            // between 0 and 3.
                            switch ((dipSwitchReg >> 3) & 0x03)
                            {
                                case 0:
                                    protocol_modbustype = "Modbus RTU";
                                    break;
                                case 1:
                                    protocol_modbustype = "BACnet";
                                    break;
                                case 2:
                                    protocol_modbustype = "Modbus ASCII";
                                    break;
                                case 3:
                                    // Code 3 is named "BACnet" on IP modules and "BACnet SLAVE"
                                    // otherwise. Either way it marks the module as a slave for the
                                    // device-ID calculation.
                                    protocol_modbustype = isIpModule ? "BACnet" : "BACnet SLAVE";
                                    isBacNetSlave = true;
                                    break;
                                default:
                                    protocol_modbustype = "Unknown";
                                    break;
                            }
                            (controls.Find("ProtocolType", true)[0] as TextBox).Text = protocol_modbustype;

                            // The RS485 biasing checkbox is only touched on IP modules.
                            if (isIpModule)
                            {
                                // From firmware 6.0, bit 0x100 of STOP_BITS carries the biasing
                                // setting, so 0x0101 shows it checked. Older firmware shows it
                                // unchecked and disabled.
                                if (oModuleVersion >= new Version("6.0"))
                                {
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = (((ushort)registers["STOP_BITS"].value & 0x100) == 0x100);
                                }
                                else
                                {
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                }
                            }

                            // The substring test matches both "Modbus RTU" and "Modbus ASCII".
                            // Both BACnet variants disable the serial framing controls and show
                            // fixed defaults.
                            if (protocol_modbustype.Contains("Modbus"))
                            {
                                (controls.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("databits", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("parity", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("response", true)[0] as TextBox).Enabled = true;
                                // Subtracting 1 maps STOP_BITS to a combo index while allowing for
                                // the 0x100 biasing bit. Values 1 and 2 give indexes 0 and 1; 257
                                // (0x101) gives 0 and 258 (0x102) gives 1. Any other value leaves
                                // the current selection as it is.
                                switch (((ushort)registers["STOP_BITS"].value) - 1)
                                {
                                    case 0:
                                    case 1:
                                        (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["STOP_BITS"].value) - 1;
                                        break;
                                    case 256:
                                        (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 0;
                                        break;
                                    case 257:
                                        (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 1;
                                        break;
                                }
                                (controls.Find("databits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["DATA_BITS"].value) - 7;
                                (controls.Find("parity", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["PARITY_BITS"].value);
                                (controls.Find("response", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY"].value).ToString();
                            }
                            else
                            {
                                (controls.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                                (controls.Find("databits", true)[0] as ComboBox).Enabled = false;
                                (controls.Find("parity", true)[0] as ComboBox).Enabled = false;
                                (controls.Find("response", true)[0] as TextBox).Enabled = false;
                                (controls.Find("stopbits", true)[0] as ComboBox).Text = "1";
                                (controls.Find("databits", true)[0] as ComboBox).Text = "8";
                                (controls.Find("parity", true)[0] as ComboBox).Text = "None";
                                (controls.Find("response", true)[0] as TextBox).Text = "0";
                            }
                        }
                        else //old physical module / CODESYS mockup - no DIP settings
                            (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                        // The 32-bit device ID is built from two 16-bit halves: HI = 0x0001 and LO
                        // = 0x0002 give 65538. The ushort cast before uint keeps the shift
                        // unsigned.
                        uint deviceId = ((uint)(ushort)registers["BACNET_DEVICE_ID_HI"].value << 16) + (ushort)registers["BACNET_DEVICE_ID_LO"].value;
                        // If both halves are 0xFFFF, no ID is stored and one is derived from an
                        // address. A serial slave uses 826128 + ADDR_DIP_SWITCH, so address 5
                        // shows 826133. An IP slave uses 826126 + ADDR_DIP_BACNET. All other cases
                        // add 826000 to ADDR_DIP_BACNET (IP) or ADDR_DIP_SWITCH (serial). When
                        // CFG_DIP_SWITCH was null, isBacNetSlave keeps the value from an earlier
                        // refresh.
                        if (deviceId == 0xFFFFFFFF)
                            if (isBacNetSlave && !isIpModule)
                                (controls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                            else
                                (controls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + (ushort)registers[string.Format(isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH")].value).ToString();
                        else (controls.Find("BacnetId", true)[0] as TextBox).Text = deviceId.ToString();
                        // The Modbus address box is filled only for serial modules, from the
                        // address DIP register.
                        if (!isIpModule)
                            (controls.Find("ModbusAddress", true)[0] as TextBox).Text = ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                        (controls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value).ToString();
                        (controls.Find("watchdog", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG-AO"].value).ToString();
                        // moduleVersion is recomputed with the same decode; 56 displays as "5.6".
                        // The 5.6 gate below still uses oModuleVersion from the top of the method.
                        moduleVersion = ((((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8));
                        (controls.Find("FirmwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", moduleVersion / 10, moduleVersion % 10);
                        if (oModuleVersion >= new Version("5.6"))
                        {
                            // HARDWARE_VERSION uses the same tens and units encoding as firmware:
                            // 12 displays "1.2".
                            int hardwareVersion = (ushort)registers["HARDWARE_VERSION"].value;
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = string.Format("{0}.{1}", hardwareVersion / 10, hardwareVersion % 10);
                        }
                        else
                        {
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                        }
                        (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                        (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["ERROR_FRAMES_COUNTER"].value).ToString();
                        (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = ((uint)registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();
                        // Uptime in seconds is joined from two 16-bit halves. HI = 1 and LO = 0
                        // give 65536 s, which TimeSpan shows as "18:12:16". Values of a day or
                        // more gain a "d." prefix.
                        uint uptime = ((uint)(ushort)registers["LIVE_TIME_HI"].value << 16) + (ushort)registers["LIVE_TIME_LO"].value;
                        TimeSpan t = TimeSpan.FromSeconds(uptime);
                        (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = t.ToString();
                        // The telemetry and output controls are not refreshed on this page.
                        break;
                }
            }
            else // BACNET
            {
                // FIRMWARE-VERSION must parse as a System.Version string such as "5.6". A null
                // value or unparsable text throws here, before any control is written.
                string firmwareString = registers["FIRMWARE-VERSION"].value.ToString();
                Version currentModuleVersion = new Version(firmwareString);
                switch (page)
                {
                    // Each BACnet input reports one reading in UI{n}; UI{n}_UNITS decides whether
                    // it is shown as resistance, temperature or voltage.
                    case 0: //telemetry page update

                        // Register keys on this path are 1-based, e.g. UI1_DRY_CONTACT for control
                        // UI0State. The LED is off only when the value's text is exactly "0".
                        for (byte input_item = 0; input_item < noOfUI; input_item++)
                        {
                            ((controls.Find(string.Format("UI{0}State", input_item), true)[0]) as LED).Active =
                                registers[string.Format("UI{0}_DRY_CONTACT", input_item + 1)].value.ToString() == "0" ? false : true;

                            // The sensor type is parsed from the value's string form and looked up
                            // in the BACnet table, with UnknownSensor as the fallback.
                            ushort sensorType2 = Convert.ToUInt16
                                                   (registers[string.Format("UI{0}_TEMP_CFG", input_item + 1)].value.ToString());
                            (controls.Find(string.Format("UI{0}CfgLbl", input_item), true)[0] as Label).Text =
                                UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(sensorType2) ? UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[sensorType2] : UIConfig.SensorTypes.UnknownSensor;

                            // The text of UI{n} is shown as is, without scaling, in whichever
                            // label the units select.
                            string temperature =

                                registers[string.Format("UI{0}", input_item + 1)].value.ToString();

                            // Unit codes must parse as UInt16 from their string form, or Convert
                            // throws.
                            ushort units = Convert.ToUInt16(registers[string.Format("UI{0}_UNITS", input_item + 1)].value.ToString());

                            // Codes 4, 62/64 and 124 each fill one label and set the other two to
                            // "N/A". Any other code leaves all three labels unchanged from before.
                            switch (units)
                            {
                                // Ohm
                                case 4:

                                    ((controls.Find(string.Format("UI{0}Resistance", input_item), true)[0]) as Label)
                                        .Text = string.Format("{0} Ω", temperature);

                                    (controls.Find(string.Format("UI{0}Temperature", input_item), true)[0] as Label).Text =

                                        "N/A";

                                    (controls.Find(string.Format("UI{0}Voltage", input_item), true)[0] as Label).Text = "N/A";

                                    break;



                                // C or F

                                case 62:

                                case 64:

                                    // The unit text for the temperature label comes from the
                                    // BACnet unit code, 62 or 64.
                                    var unit = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromUnits(units);

                                    (controls.Find(string.Format("UI{0}Temperature", input_item), true)[0] as Label).Text

                                        = string.Format("{0} {1}", temperature, unit);

                                    (controls.Find(string.Format("UI{0}Resistance", input_item), true)[0] as Label).Text = "N/A";

                                    (controls.Find(string.Format("UI{0}Voltage", input_item), true)[0] as Label).Text = "N/A";

                                    break;



                                // mV

                                case 124:

                                    (controls.Find(string.Format("UI{0}Voltage", input_item), true)[0] as Label).Text

                                        = temperature + " mV";

                                    (controls.Find(string.Format("UI{0}Resistance", input_item), true)[0] as Label).Text = "N/A";

                                    (controls.Find(string.Format("UI{0}Temperature", input_item), true)[0] as Label).Text = "N/A";

                                    break;

                            }
                            (controls.Find(string.Format("UI{0}Filter", input_item), true)[0] as TextBox).Text =
                                registers[string.Format("UI{0}_FILTER_CFG", input_item + 1)].value.ToString();

                            (controls.Find(string.Format("UCI{0}", input_item + 1), true)[0] as TextBox).ReadOnly = currentModuleVersion >= new Version("5.0") ? false : true;

                            // From firmware 5.0, UCI{n} holds a number shown with one decimal:
                            // 1.25f formats as "1.3" under an invariant-style culture. The decimal
                            // separator follows the current culture.
                            if (currentModuleVersion >= new Version("5.0"))
                            {
                                var temp =
                                    Convert.ToSingle(registers[string.Format("UCI{0}", input_item + 1)].value);

                                (controls.Find(string.Format("UCI{0}", input_item + 1), true)[0] as TextBox).Text = temp.ToString("0.0");
                            }

                            // A resolution value of "1" selects 12-bit here; any other text
                            // selects 16-bit.
                            if (registers[string.Format("UI{0}_RESOLUTION", input_item + 1)].value.ToString() == "1")
                            {



                                (controls.Find(string.Format("UI{0}Resolution12", input_item), true)[0] as RadioButton).Checked = true;

                                (controls.Find(string.Format("UI{0}Resolution16", input_item), true)[0] as RadioButton).Checked = false;

                            }

                            else
                            {
                                (controls.Find(string.Format("UI{0}Resolution12", input_item), true)[0] as RadioButton).Checked = false;

                                (controls.Find(string.Format("UI{0}Resolution16", input_item), true)[0] as RadioButton).Checked = true;
                            }
                        }
                        break;
                    case 1: //analog output page update
                        string[] outputTypes = new string[] { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };
                        // The State and DefState checkboxes are derived from whether the value is
                        // above zero, not from a separate flag. A value of 0 unchecks them.
                        for (byte output_item = 0; output_item < noOfAO; output_item++)
                        {
                            (controls.Find(string.Format("AO{0}State", output_item), true)[0] as CheckBox).Checked =
                                Convert.ToUInt16(registers[string.Format("AO{0}_VALUE", output_item + 1)].value) > 0 ? true : false;


                            (controls.Find(string.Format("AO{0}DefState", output_item), true)[0] as CheckBox).Checked =
                                Convert.ToUInt16(registers[string.Format("AO{0}_VALUE_ONPOWERUP", output_item + 1)].value) > 0 ? true : false;
                            (controls.Find(string.Format("AO{0}Value", output_item), true)[0] as TextBox).Text =
                                registers[string.Format("AO{0}_VALUE", output_item + 1)].value.ToString();

                            (controls.Find(string.Format("AO{0}DefValue", output_item), true)[0] as TextBox).Text =
                                registers[string.Format("AO{0}_VALUE_ONPOWERUP", output_item + 1)].value.ToString();

                            (controls.Find(string.Format("AO{0}CfgLbl", output_item), true)[0] as Label).Text =
                                outputTypes[Convert.ToUInt16(registers[string.Format("AO{0}_CFG", (output_item + 1))].value.ToString()) - 1];

                            (controls.Find(string.Format("ACI{0}", output_item + 1), true)[0] as TextBox).ReadOnly = currentModuleVersion >= new Version("5.0") ? false : true;


                            // From firmware 5.0, ACI{n} is converted to float and shown with one
                            // decimal, as for UCI above.
                            if (currentModuleVersion >= new Version("5.0"))
                            {
                                var temp =
                                    Convert.ToSingle(registers[string.Format("ACI{0}", output_item + 1)].value);

                                (controls.Find(string.Format("ACI{0}", output_item + 1), true)[0] as TextBox).Text = temp.ToString("0.0");
                            }
                            (controls.Find(string.Format("AO{0}HandState", output_item), true)[0] as AnalogHandLabel).setState(
                                Convert.ToUInt16(registers[string.Format("AO{0}_HAND_VALUE", output_item + 1)].value.ToString()), true);
                        }

                        (controls.Find("watchdog", true)[0] as TextBox).Text = registers["WATCHDOG-AO"].value.ToString();

                        break;
                    // Firmware 5.6 and above exposes the baud settings, hardware version and
                    // counters (serial) or network settings (IP). Older firmware shows "Not
                    // supported by this firmware" in those fields and locks them.
                    case 2:

                        // USER_BAUDRATE becomes editable only here. Otherwise it is forced
                        // read-only in the else branch.
                        if (currentModuleVersion >= new Version("5.6"))
                        {
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;
                            (controls.Find("baudrateBacnet", true)[0] as TextBox).Text =
                                registers["BAUDRATE"].value.ToString();

                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text =
                                registers["USER_BAUDRATE"].value.ToString();

                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text =
                                 Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',', '.');

                            // Serial modules show frame counters; IP modules instead show editable
                            // network fields and the biasing checkbox.
                            if (!isIpModule)
                            {
                                (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text =
                                    registers["VALID_FRAMES"].value.ToString();

                                (controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text =
                                    registers["VALID_FRAMES_NOT_FOR_US"].value.ToString();

                                (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text =
                                    registers["ERROR_FRAMES"].value.ToString();

                                (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text =
                                    registers["TRANSMITTED_FRAMES"].value.ToString();
                            }
                            else
                            {
                                (controls.Find("IP", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("MASK", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;


                                (controls.Find("IP", true)[0] as TextBox).Text =
                                    registers["IP"].value.ToString();

                                (controls.Find("MASK", true)[0] as TextBox).Text =
                                    registers["MASK"].value.ToString();

                                (controls.Find("GATEWAY", true)[0] as TextBox).Text =
                                    registers["GATEWAY"].value.ToString();

                                (controls.Find("HTTP_PORT", true)[0] as TextBox).Text =
                                   registers["HTTP_PORT"].value.ToString();

                                (controls.Find("UDP_PORT", true)[0] as TextBox).Text =
                                    registers["UDP_PORT"].value.ToString();

                                (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked =
                                    registers["RS485_BIASING"].value.ToString().ToLower().Equals("true");

                                // The network values just written to the boxes are copied into
                                // bacnetSpecialRegisters. The entry is read, its value replaced
                                // and stored back under the same key.
                                Reg reg = bacnetSpecialRegisters["IP"];
                                reg.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = reg;

                                // Key SN receives the MASK text, GW the GATEWAY text, HP the
                                // HTTP_PORT text and BP the UDP_PORT text.
                                reg = bacnetSpecialRegisters["SN"];
                                reg.value = (controls.Find("MASK", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["SN"] = reg;

                                reg = bacnetSpecialRegisters["GW"];
                                reg.value = (controls.Find("GATEWAY", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["GW"] = reg;

                                reg = bacnetSpecialRegisters["HP"];
                                reg.value = (controls.Find("HTTP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["HP"] = reg;

                                reg = bacnetSpecialRegisters["BP"];
                                reg.value = (controls.Find("UDP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["BP"] = reg;

                                reg = bacnetSpecialRegisters["IP"];
                                reg.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = reg;
                            }
                        }
                        else
                        {
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = true;

                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text =
                                 "Not supported by this firmware";

                            (controls.Find("baudrateBacnet", true)[0] as TextBox).Text =
                                "Not supported by this firmware";

                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text =
                                "Not supported by this firmware";

                            // On older firmware the fields for the module's type are filled with
                            // the placeholder text, and the IP fields are also locked.
                            if (!isIpModule)
                            {
                                (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text =
                                    "Not supported by this firmware";

                                (controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text =
                                    "Not supported by this firmware";

                                (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text =
                                    "Not supported by this firmware";

                                (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text =
                                    "Not supported by this firmware";
                            }
                            else
                            {
                                (controls.Find("IP", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("MASK", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;


                                (controls.Find("IP", true)[0] as TextBox).Text =
                                    "Not supported by this firmware";

                                (controls.Find("MASK", true)[0] as TextBox).Text =
                                    "Not supported by this firmware";

                                (controls.Find("GATEWAY", true)[0] as TextBox).Text =
                                    "Not supported by this firmware";

                                (controls.Find("HTTP_PORT", true)[0] as TextBox).Text =
                                    "Not supported by this firmware";

                                (controls.Find("UDP_PORT", true)[0] as TextBox).Text =
                                    "Not supported by this firmware";

                                (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                            }
                        }

                        TimeSpan timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                        (controls.Find("LIVE_TIME", true)[0] as TextBox).Text =
                            timeSpan.ToString();
                        (controls.Find("FirmwareVersion", true)[0] as Label).Text =
                            firmwareString;
                        break;
                }
            }
            // Lowered again after the page is written; not reached if a lookup or conversion above
            // throws.
            silentUpdate = false;
        }
    }
}
