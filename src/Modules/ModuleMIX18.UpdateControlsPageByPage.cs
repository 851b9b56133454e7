/*
 * Refreshes one page of the MIX18 WinForms controls from register values already held in the
 * registers dictionary; nothing here talks to the device. updateControlsPageByPage picks one of
 * two decoders. Modbus modules pack points into bit-mask registers and store the firmware version
 * in the high byte of MODULE_TYPE_VERSION. BACnet modules keep one register per point and a dotted
 * FIRMWARE-VERSION string. In both, page 0–4 selects digital inputs, digital outputs, universal
 * inputs, analog outputs or settings, and controls are looked up by name on every use, so the
 * form's control names must match the strings formatted here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using SFAR.LED;

namespace MixConfigurator.Modules
{
	/// <summary>
	/// Contains routines related to module 'eldaLio-B-MIX18v4'
	/// </summary>
    public partial class ModuleMIX18 : Module
	{
        /// <summary>
        /// Fills the controls of one page from the cached registers; a page outside 0–4 only
        /// toggles silentUpdate. Every lookup is Find(name, true)[0]: a missing name throws
        /// IndexOutOfRangeException, and a control of another type makes the as-cast null, so the
        /// next member access throws NullReferenceException.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            // silentUpdate is raised for the whole refresh and lowered only at the end of the
            // method, so it stays true if any step below throws.
            silentUpdate = true;
            // Find with true also searches nested containers, so controls placed inside panels or
            // tab pages are found.
            Control.ControlCollection controls = getControls().Controls;

            // Both branches share the page numbering but read different register names and value
            // formats.
            if (!isBacnetModule)
            {
                // The high byte holds the version as major*10+minor; for example 0x3801 gives 0x38
                // = 56.
                int modVersion = (((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8);
                // 56 becomes "5.6" through /10 and %10, so the feature checks below can compare
                // ordinary dotted versions.
                System.Version builtInVersion = new System.Version(String.Format("{0}.{1}", modVersion / 10, modVersion % 10));

                switch (page)
                {
                    // Input i (0-based) is bit i of DIGITAL_INPUT, so 0x0005 lights DI0 and DI2,
                    // and a null DIGITAL_INPUT reads as 0. Counter names are 1-based (DI0Counter
                    // shows DI1_COUNTER), COUNTER_RESET_FLAG bit i ticks DIiReset, and those
                    // registers are unboxed directly, so a null value there throws.
                    case 0: //digital inputs
                        for (byte i = 0; i < noOfDI; i++)
                        {
                            (controls.Find(String.Format("DI{0}State", i), true)[0] as LED).Active = Convert.ToBoolean(((ushort?)registers["DIGITAL_INPUT"].value ?? 0) & (1 << i));
                            (controls.Find(String.Format("DI{0}Counter", i), true)[0] as TextBox).Text = ((uint)registers[String.Format("DI{0}_COUNTER", i + 1)].value).ToString();
                            (controls.Find(String.Format("DI{0}Reset", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["COUNTER_RESET_FLAG"].value & (1 << i)));
                        }
                        break;

                    // Output state and power-up state are bit i of DIGITAL_OUTPUT and
                    // DIGITAL_OUTPUT_STATEONPOWERUP; the watchdog register is shown as its raw
                    // number.
                    case 1: //digital outputs
                        for (byte i = 0; i < noOfDO; i++)
                        {
                            (controls.Find(String.Format("DO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["DIGITAL_OUTPUT"].value & (1 << i)));
                            (controls.Find(String.Format("DO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value & (1 << i)));
                        }
                        (controls.Find("watchdog_do", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG-DO"].value).ToString();
                        break;

                    case 2: //universal inputs
                        // State is bit i of UNIVERSAL_INPUT_FLAG (null reads as 0) and voltage is
                        // UIi_VOLTAGE in mV. Config and filter registers are 1-based, so UI0 reads
                        // UI1_TEMP_CFG and UI1_FILTER_CFG.
                        for (byte i = 0; i < noOfUI; i++)
                        {
                            (controls.Find(String.Format("UI{0}State", i), true)[0] as LED).Active = Convert.ToBoolean(((ushort?)registers["UNIVERSAL_INPUT_FLAG"].value ?? 0) & (1 << i));
                            (controls.Find(String.Format("UI{0}Voltage", i), true)[0] as Label).Text = String.Format("{0} mV", ((ushort)(registers[String.Format("UI{0}_VOLTAGE", i)].value ?? (ushort)0)).ToString());
                            // Only the low seven bits of the config register give the sensor type;
                            // a type missing from the Modbus name table is labelled UnknownSensor.
                            int sensorType = ((short)registers[String.Format("UI{0}_TEMP_CFG", i + 1)].value & 0x7F);
                            (controls.Find(String.Format("UI{0}CfgLbl", i), true)[0] as Label).Text = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(sensorType) ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[sensorType] : UIConfig.SensorTypes.UnknownSensor;
                            // The stored unit for input i is passed in and replaced by the result,
                            // so universalInputTemperatureUnits carries a unit across refreshes;
                            // it is set before the temperature label that uses it. Temperature is
                            // in tenths: raw 235 shows as 23.5 followed by the unit.
                            universalInputTemperatureUnits[i] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(sensorType, universalInputTemperatureUnits[i]);
                            (controls.Find(String.Format("UI{0}Temperature", i), true)[0] as Label).Text = String.Format("{0} {1}", ((short?)registers[String.Format("UI{0}_TEMP", i)].value ?? (short)0) / 10.0, universalInputTemperatureUnits[i]);
                            // Resistance is in tenths of an ohm only for sensors in
                            // SensorsWith16BitAccuracy on firmware 3.4–3.9, on 4.8 or later, or on
                            // IP modules from 4.0; raw 10953 then shows "1095.3 Ω". Every other
                            // case shows the raw value as whole ohms.
                            if (UIConfig.SensorTypes.SensorsWith16BitAccuracy.Contains(sensorType))
                                if (((builtInVersion >= new System.Version("3.4") && builtInVersion <= new System.Version("3.9")) || builtInVersion >= new System.Version("4.8")) || (isIpModule && builtInVersion >= new System.Version("4.0")))
                                    (controls.Find(String.Format("UI{0}Resistance", i), true)[0] as Label).Text = String.Format("{0:0.0} Ω", ((uint?)registers[String.Format("UI{0}_RESISTANCE", i)].value ?? (uint)0) / 10.0);
                                else
                                    (controls.Find(String.Format("UI{0}Resistance", i), true)[0] as Label).Text = String.Format("{0} Ω", (uint?)registers[String.Format("UI{0}_RESISTANCE", i)].value ?? (uint)0);
                            else
                                (controls.Find(String.Format("UI{0}Resistance", i), true)[0] as Label).Text = String.Format("{0} Ω", (uint?)registers[String.Format("UI{0}_RESISTANCE", i)].value ?? (uint)0);
                            (controls.Find(String.Format("UI{0}Filter", i), true)[0] as TextBox).Text = ((ushort)registers[String.Format("UI{0}_FILTER_CFG", i + 1)].value).ToString();
                            // A set bit i in UNIVERSAL_INPUT_RESOLUTION_FLAG selects the 16-bit
                            // button and a clear bit the 12-bit one; both buttons are written so
                            // neither keeps an earlier state.
                            if (Convert.ToBoolean((ushort)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value & (1 << i)))
                            {
                                (controls.Find(String.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = false;
                                (controls.Find(String.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = true;
                            }
                            else
                            {
                                (controls.Find(String.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = true;
                                (controls.Find(String.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = false;
                            }
                        }//universal inputs

                        // Coefficient boxes UCI1..UCIn use 1-based names, unlike the UI0-style
                        // names above, and are editable only from firmware 5.1.
                        for(byte i=1;i<=noOfUI; i++)
                            (controls.Find(String.Format("UCI{0}", i), true)[0] as TextBox).ReadOnly = !(builtInVersion >= new System.Version("5.1"));

                        // From 5.1, each special register that has a value is shown in the control
                        // of the same name.
                        if (builtInVersion >= new System.Version("5.1")) {
                            // Iterates over a copy of the key list. Each key must name an existing
                            // control or Find(...)[0] throws; only TextBox matches receive text,
                            // and other control types are left alone.
                            foreach (string regName in new List<string>(this.specialRegisters.Keys)) {
                                // Null-valued entries are skipped, so their box keeps its previous
                                // text.
                                if (specialRegisters[regName].value == null)
                                    continue;
                                if((controls.Find(regName, true)[0] as Control) is TextBox)
                                    (controls.Find(regName, true)[0] as TextBox).Text = specialRegisters[regName].value.ToString();
                            }
                        }
                        
                        break;

                    case 3: //analog outputs
                        // The label is picked by the low three bits of AOi_CFG, so 0 shows "0-10V"
                        // and 3 shows "PWM 100Hz".
                        string[] outputType = { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };

                        // Output i shows bit i of ANALOG_OUTPUT_FLAG and
                        // ANALOG_OUTPUT_FLAG_STATEONPOWERUP, plus the 1-based AO(i+1)_VALUE and
                        // AO(i+1)_VALUE_ONPOWERUP registers.
                        for (byte i = 0; i < noOfAO; i++)
                        {
                            (controls.Find(String.Format("AO{0}State", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["ANALOG_OUTPUT_FLAG"].value & (1 << i)));
                            (controls.Find(String.Format("AO{0}Value", i), true)[0] as TextBox).Text = ((ushort)registers[String.Format("AO{0}_VALUE", i + 1)].value).ToString();
                            (controls.Find(String.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].value & (1 << i)));
                            (controls.Find(String.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = ((ushort)registers[String.Format("AO{0}_VALUE_ONPOWERUP", i + 1)].value).ToString();
                            (controls.Find(String.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = outputType[((ushort)registers[String.Format("AO{0}_CFG", i + 1)].value & 7)];
                        }
                        
                        (controls.Find("watchdog_ao", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG-AO"].value).ToString();


                        // ACI1..ACIn follow the same 1-based naming and 5.1 editability rule as
                        // the UCI boxes.
                        for (byte i = 1; i <= noOfAO; i++)
                            (controls.Find(String.Format("ACI{0}", i), true)[0] as TextBox).ReadOnly = !(builtInVersion >= new System.Version("5.1"));

                        // The same special-register pass as on the universal-input page, so this
                        // page fills whichever matching TextBoxes it can find.
                        if (builtInVersion >= new System.Version("5.1")) {
                            foreach (string regName in new List<string>(this.specialRegisters.Keys)) {
                                if (specialRegisters[regName].value == null)
                                    continue;
                                if ((controls.Find(regName, true)[0] as Control) is TextBox)
                                    (controls.Find(regName, true)[0] as TextBox).Text = specialRegisters[regName].value.ToString();
                            }
                        }

                        break;

                    case 4: //settings
                        // When CFG_DIP_SWITCH is null, baud and protocol decoding are skipped and
                        // only USER_BAUDRATE*10 is shown; isBacNetSlave then keeps whatever value
                        // it had from an earlier refresh, and that value still drives the BACnet
                        // id below.
                        if (registers["CFG_DIP_SWITCH"].value != null)
                        {
                            ushort tmp = (ushort)registers["CFG_DIP_SWITCH"].value;

                            // The low three bits select a fixed rate; code 0 falls to the default,
                            // which shows USER_BAUDRATE times ten, so 960 gives "9600 baud".
                            switch (tmp & 0x07)
                            {
                                case 1: //19200 F
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                    break;

                                case 2: //4800 F
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                    break;

                                case 3: //57600 F
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                    break;

                                case 4: //76800 F
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                    break;

                                case 5: //38400 F
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                    break;

                                case 6: //9600 F
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                    break;

                                case 7: //115200 F
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                    break;

                                default:
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                                    break;
                            }

                            // Reset before decoding so that only protocol code 3 leaves it true.
                            isBacNetSlave = false;
                            string protocol = "";
                            // Bits 3–4 hold the protocol code; for example 0x0E gives baud code 6
                            // (9600) and (0x0E & 0x18) >> 3 = 1, which is BACnet.
                            switch ((tmp & 0x18) >> 3)
                            {
                                case 0:
                                    protocol = "Modbus RTU";
                                    break;

                                case 1:
                                    protocol = "BACnet";
                                    break;

                                case 2:
                                    protocol = "Modbus ASCII";
                                    break;

                                case 3:
                                    // IP modules show code 3 as plain "BACnet" but still count as
                                    // a slave when the BACnet id is derived.
                                    protocol = isIpModule ? "BACnet" : "BACnet SLAVE";
                                    isBacNetSlave = true;
                                    break;

                                default:
                                    protocol = "Unknown";
                                    break;
                            }

                            (controls.Find("ProtocolType", true)[0] as TextBox).Text = protocol;

                            // Serial framing fields apply only to Modbus protocols. STOP_BITS 1
                            // selects index 0 and DATA_BITS 8 selects index 1, so the combo items
                            // must start at 1 stop bit and 7 data bits; PARITY_BITS is used as the
                            // index directly. Other protocols disable the fields and show 1, 8,
                            // None and 0.
                            if (protocol.Contains("Modbus"))
                            {
                                (controls.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("databits", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("parity", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("response", true)[0] as TextBox).Enabled = true;
                                (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["STOP_BITS"].value - 1;
                                (controls.Find("databits", true)[0] as ComboBox).SelectedIndex = (ushort)registers["DATA_BITS"].value - 7;
                                (controls.Find("parity", true)[0] as ComboBox).SelectedIndex = (ushort)registers["PARITY_BITS"].value;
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
                        else
                            (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                        // Casting to uint before shifting keeps the result unsigned, so a HI of
                        // 0xFFFF yields 0xFFFF0000 rather than a negative int; LO is then added as
                        // the lower 16 bits.
                        uint id = ((uint)(ushort)registers["BACNET_DEVICE_ID_HI"].value << 16) + (ushort)registers["BACNET_DEVICE_ID_LO"].value;

                        // When both halves are 0xFFFF the id equals UInt32.MaxValue, and the box
                        // shows a base number plus a DIP address instead of the register value.
                        if (id == UInt32.MaxValue)
                        {
                            // A non-IP slave shows 826128 + ADDR_DIP_SWITCH and an IP slave shows
                            // 826126 + ADDR_DIP_BACNET. Otherwise the id is 826000 plus
                            // ADDR_DIP_BACNET on IP modules or ADDR_DIP_SWITCH on others, so a
                            // serial non-slave at address 5 shows 826005.
                            if (isBacNetSlave && !isIpModule)
                                (controls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                            else
                                (controls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + (ushort)registers[String.Format(isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH")].value).ToString();
                        }
                        else
                            (controls.Find("BacnetId", true)[0] as TextBox).Text = id.ToString();

                        // Only non-IP modules show a Modbus address, taken from the DIP switch
                        // register.
                        if (!isIpModule)
                            (controls.Find("ModbusAddress", true)[0] as TextBox).Text = ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                           
                        (controls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value).ToString();
                        // The firmware label is derived from the same high byte as at the start of
                        // the method, so 56 shows "5.6".
                        modVersion = (((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8);
                        (controls.Find("FirmwareVersion", true)[0] as Label).Text = String.Format("{0}.{1}", modVersion / 10, modVersion % 10);
                        // HARDWARE_VERSION is read only from firmware 5.6 and uses the same tenths
                        // layout, so 12 shows "1.2".
                        if (builtInVersion >= new Version("5.6")) {
                            int hwVersion = (ushort)registers["HARDWARE_VERSION"].value;
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = String.Format("{0}.{1}", hwVersion / 10, hwVersion % 10);
                        }
                        else {
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                        }

                        (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                        (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["ERROR_FRAMES_COUNTER"].value).ToString();
                        (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = ((uint)registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();

                        // Uptime in seconds is split across two registers; HI 1 and LO 34464 give
                        // 100000 s, which TimeSpan shows as "1.03:46:40".
                        uint time = ((uint)(ushort)registers["LIVE_TIME_HI"].value << 16) + (ushort)registers["LIVE_TIME_LO"].value;
                        TimeSpan t = TimeSpan.FromSeconds((uint)time);
                        (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = t.ToString();
                        break;

                    default:
                        break;
                }//switch (page)
            }
            else
            {
                // BACnet modules report firmware as text. System.Version needs at least
                // major.minor and throws on any other format, and a null value throws at ToString.
                string builtInVersionStr = registers["FIRMWARE-VERSION"].value.ToString();
                System.Version builtInVersion = new System.Version(builtInVersionStr);
                switch (page)
                {
                    // Values are compared as text, so anything other than "0" counts as on;
                    // counters are 1-based (DI0Counter shows DI1_COUNTER).
                    case 0: //digital inputs
                        for (byte i = 0; i < noOfDI; i++)
                        {
                            (controls.Find(String.Format("DI{0}State", i), true)[0] as LED).Active = (registers[String.Format("DI{0}", i + 1)].value.ToString() == "0" ? false : true);
                            (controls.Find(String.Format("DI{0}Counter", i), true)[0] as TextBox).Text = registers[String.Format("DI{0}_COUNTER", i + 1)].value.ToString();
                        }
                        break;

                    // Each output has its own 1-based DOn and DOn_DEFAULT register instead of
                    // sharing a bit mask.
                    case 1: //digital outputs
                        for (byte i = 0; i < noOfDO; i++)
                        {
                            (controls.Find(String.Format("DO{0}State", i), true)[0] as CheckBox).Checked = (registers[String.Format("DO{0}", i + 1)].value.ToString() == "0" ? false : true);
                            (controls.Find(String.Format("DO{0}DefState", i), true)[0] as CheckBox).Checked = (registers[String.Format("DO{0}_DEFAULT", i + 1)].value.ToString() == "0" ? false : true);
                        }
                        (controls.Find("watchdog_do", true)[0] as TextBox).Text = registers["WATCHDOG-DO"].value.ToString();
                        break;

                    case 2: //universal inputs
                        for (byte i = 0; i < noOfUI; i++)
                        {
                            (controls.Find(String.Format("UI{0}State", i), true)[0] as LED).Active = (registers[String.Format("UI{0}_DRY_CONTACT", i+1)].value.ToString() == "0" ? false : true);
                            // The sensor type is parsed from the register's text and looked up in
                            // the BACnet name table, not the Modbus one.
                            ushort sensorType = Convert.ToUInt16(registers[String.Format("UI{0}_TEMP_CFG", i + 1)].value.ToString());
                            (controls.Find(String.Format("UI{0}CfgLbl", i), true)[0] as Label).Text = UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(sensorType) ? UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[sensorType] : UIConfig.SensorTypes.UnknownSensor ;
                            
                            // The measured value stays text; UIn_UNITS decides whether it is shown
                            // as resistance, temperature or voltage, and the other two labels show
                            // "N/A".
                            string uiValue = registers[String.Format("UI{0}", i + 1)].value.ToString();
                            ushort uiUnits = Convert.ToUInt16(registers[String.Format("UI{0}_UNITS", i + 1)].value.ToString());

                            // Unit codes other than 4, 62, 64 and 124 match no case and leave all
                            // three labels as they were.
                            switch (uiUnits)
                            {
                                case 4://resistance
                                    (controls.Find(String.Format("UI{0}Resistance", i), true)[0] as Label).Text = String.Format("{0} Ω", uiValue);
                                    (controls.Find(String.Format("UI{0}Temperature", i), true)[0] as Label).Text = "N/A";
                                    (controls.Find(String.Format("UI{0}Voltage", i), true)[0] as Label).Text = "N/A";
                                    break;
                                // Codes 62 and 64 share one branch; the unit text comes from
                                // GetTemperatureUnitForBacnetFromUnits.
                                case 62://fahrenheit
                                case 64: //celsius
                                    string tempUnit = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromUnits(uiUnits);
                                    (controls.Find(String.Format("UI{0}Temperature", i), true)[0] as Label).Text = String.Format("{0} {1}", uiValue, tempUnit);
                                    (controls.Find(String.Format("UI{0}Resistance", i), true)[0] as Label).Text = "N/A";
                                    (controls.Find(String.Format("UI{0}Voltage", i), true)[0] as Label).Text = "N/A";
                                    break;
                                case 124: //voltage
                                    (controls.Find(String.Format("UI{0}Voltage", i), true)[0] as Label).Text = uiValue + " mV";
                                    (controls.Find(String.Format("UI{0}Resistance", i), true)[0] as Label).Text = "N/A";
                                    (controls.Find(String.Format("UI{0}Temperature", i), true)[0] as Label).Text = "N/A";
                                    break;
                            }

                            (controls.Find(String.Format("UI{0}Filter", i), true)[0] as TextBox).Text = registers[String.Format("UI{0}_FILTER_CFG", i + 1)].value.ToString();
                            (controls.Find(String.Format("UCI{0}", i + 1), true)[0] as TextBox).ReadOnly = !(builtInVersion >= new System.Version("5.1"));

                            // The coefficient is shown with one decimal, so 2 shows "2.0"; before
                            // 5.1 the box is read-only and its text is left unchanged.
                            if (builtInVersion >= new System.Version("5.1"))
                            {
                                float coeff = Convert.ToSingle(registers[String.Format("UCI{0}", i + 1)].value);
                                (controls.Find(String.Format("UCI{0}", i + 1), true)[0] as TextBox).Text = coeff.ToString("0.0");
                            }


                            // Here "1" selects 12-bit and any other value selects 16-bit, the
                            // opposite sense to the Modbus flag bit.
                            if (registers[String.Format("UI{0}_RESOLUTION", i + 1)].value.ToString() == "1")
                            {
                                (controls.Find(String.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = true;
                                (controls.Find(String.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = false;
                            }
                            else
                            {
                                (controls.Find(String.Format("UI{0}Resolution12", i), true)[0] as RadioButton).Checked = false;
                                (controls.Find(String.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked = true;
                            }
                        }//universal inputs
                        break;

                    case 3: //analog outputs
                        // Here AOn_CFG is 1-based and is used as text minus one, so 1 shows
                        // "0-10V" and 4 shows "PWM 100Hz".
                        string[] outputType = { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };
                        // The state boxes are derived from whether the value and power-up value
                        // are above zero, not from a flag register.
                        for (byte i = 0; i < noOfAO; i++)
                        {
                            (controls.Find(String.Format("AO{0}State", i), true)[0] as CheckBox).Checked = (Convert.ToUInt16(registers[String.Format("AO{0}_VALUE", i + 1)].value) > 0 ? true: false);
                            (controls.Find(String.Format("AO{0}DefState", i), true)[0] as CheckBox).Checked = (Convert.ToUInt16(registers[String.Format("AO{0}_VALUE_ONPOWERUP", i + 1)].value) > 0 ? true : false);

                            (controls.Find(String.Format("AO{0}Value", i), true)[0] as TextBox).Text = registers[String.Format("AO{0}_VALUE", i + 1)].value.ToString();
                            (controls.Find(String.Format("AO{0}DefValue", i), true)[0] as TextBox).Text = registers[String.Format("AO{0}_VALUE_ONPOWERUP", i + 1)].value.ToString();

                            (controls.Find(String.Format("AO{0}CfgLbl", i), true)[0] as Label).Text = outputType[Convert.ToUInt16(registers[String.Format("AO{0}_CFG", i + 1)].value.ToString())-1];

                            (controls.Find(String.Format("ACI{0}", i + 1), true)[0] as TextBox).ReadOnly = !(builtInVersion >= new System.Version("5.1"));

                            // Same 5.1 rule and one-decimal format as the UCI boxes on the
                            // universal-input page.
                            if (builtInVersion >= new System.Version("5.1"))
                            {
                                float coeff = Convert.ToSingle(registers[String.Format("ACI{0}", i + 1)].value);
                                (controls.Find(String.Format("ACI{0}", i + 1), true)[0] as TextBox).Text = coeff.ToString("0.0");
                            }
                        }

                        (controls.Find("watchdog_ao", true)[0] as TextBox).Text = registers["WATCHDOG-AO"].value.ToString();

                        break;

                    case 4: //settings
                        // From 5.6 the baud rates, hardware version and either the frame counters
                        // or the IP fields are shown and made editable; older firmware gets
                        // read-only boxes reading "Not supported by this firmware". The hardware
                        // version's Replace turns a culture comma into a dot, so "1,2" shows
                        // "1.2".
                        if (builtInVersion >= new System.Version("5.6")) {
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;
                            (controls.Find("baudrateBacnet", true)[0] as TextBox).Text = registers["BAUDRATE"].value.ToString();
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',', '.');

                            // Serial modules show frame counters, while IP modules show network
                            // settings instead.
                            if (!isIpModule) {
                                (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["VALID_FRAMES"].value.ToString();
                                (controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = registers["VALID_FRAMES_NOT_FOR_US"].value.ToString();
                                (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["ERROR_FRAMES"].value.ToString();
                                (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                            }
                            else {
                                (controls.Find("IP", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("MASK", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("IP", true)[0] as TextBox).Text = registers["IP"].value.ToString();
                                (controls.Find("MASK", true)[0] as TextBox).Text = registers["MASK"].value.ToString();
                                (controls.Find("GATEWAY", true)[0] as TextBox).Text = registers["GATEWAY"].value.ToString();
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).Text = registers["HTTP_PORT"].value.ToString();
                                (controls.Find("UDP_PORT", true)[0] as TextBox).Text = registers["UDP_PORT"].value.ToString();
                                // After the boxes are filled, each bacnetSpecialRegisters entry is
                                // read into auxReg, given its box's text and stored back under the
                                // same key. Keys IP, SN, GW, HP and BP pair with the IP, MASK,
                                // GATEWAY, HTTP_PORT and UDP_PORT boxes.
                                Module.Reg auxReg = bacnetSpecialRegisters["IP"];
                                auxReg.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = auxReg;
                                auxReg = bacnetSpecialRegisters["SN"];
                                auxReg.value = (controls.Find("MASK", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["SN"] = auxReg;
                                auxReg = bacnetSpecialRegisters["GW"];
                                auxReg.value = (controls.Find("GATEWAY", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["GW"] = auxReg;
                                auxReg = bacnetSpecialRegisters["HP"];
                                auxReg.value = (controls.Find("HTTP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["HP"] = auxReg;
                                auxReg = bacnetSpecialRegisters["BP"];
                                auxReg.value = (controls.Find("UDP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["BP"] = auxReg;
                                auxReg = bacnetSpecialRegisters["IP"];
                                auxReg.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = auxReg;
                            }
                        }
                        else {
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = true;
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                            (controls.Find("baudrateBacnet", true)[0] as TextBox).Text = "Not supported by this firmware";
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = "Not supported by this firmware";
                            // For firmware older than 5.6, the fields are filled with the same
                            // placeholder text.
                            if (!isIpModule) {
                                (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                            }
                            else {
                                (controls.Find("IP", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("MASK", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("IP", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("MASK", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("GATEWAY", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("UDP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                            }
                        }
                        // UP-TIME holds seconds; 90061 shows as "1.01:01:01". The firmware label
                        // reuses the raw version text.
                        TimeSpan ts = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                        (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = ts.ToString();
                        (controls.Find("FirmwareVersion", true)[0] as Label).Text = builtInVersionStr;
                        break;

                    default:
                        break;
                }//switch (page)
            }//isBacnetModule
            // Cleared only after every control of the page has been written.
            silentUpdate = false;
        }//updateControlsPageByPage

    }//class ModuleMIX18
}//namespace MixConfigurator.Modules
