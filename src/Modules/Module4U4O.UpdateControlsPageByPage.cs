/*
 * Refreshes one page of the module's settings form from cached register values, writing each value
 * into a control found by name anywhere under the container from getControls. It handles two
 * register layouts. When isBacnetModule is false, values are unboxed ushort or short words, often
 * bit-packed, and the firmware version comes from the high byte of MODULE_TYPE_VERSION. Otherwise
 * values are read through ToString or Convert, and the version is parsed from FIRMWARE-VERSION.
 * Page 0 covers universal inputs, page 1 digital outputs and the watchdog, and page 2
 * communication, identity and counters. The method also updates isBacNetSlave,
 * universalInputTemperatureUnits and, for BACnet IP modules, bacnetSpecialRegisters.
 */
namespace MixConfigurator.Modules
{
    using MixConfigurator.Widgets.Components;
    using System;
    using System.Reflection;
    using System.Windows.Forms;

    public partial class Module4U4O : Module
    {
        /// <summary>
        /// Every lookup uses Find with searchAllChildren set to true and takes element [0], so each
        /// named control must exist somewhere under the container. An empty result throws
        /// IndexOutOfRangeException. Any page number other than 0, 1 or 2 falls through both
        /// switches. On the non-BACnet path only the counter-field lock step runs in that case.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            // Raised before the first control is written and cleared only by the last statement,
            // so it covers every write made during this refresh.
            this.silentUpdate = true;
            // Taken once and reused for every lookup below. All searches therefore start from the
            // same container, whatever page is being refreshed.
            Control.ControlCollection controls = this.getControls().Controls;
            // The two branches read differently shaped registers. Here values are boxed ushort or
            // short and are unboxed directly. Unboxing a null value throws NullReferenceException,
            // so registers read without a ?? fallback must already hold data.
            if (!this.isBacnetModule)
            {
                // The firmware version sits in the high byte of MODULE_TYPE_VERSION as a two-digit
                // decimal. For example, 0x3700 masks and shifts to 0x37, which is 55, so the
                // version becomes 5.5.
                int firmwareCode = ((ushort) ((ushort) registers["MODULE_TYPE_VERSION"].value & 0xff00)) >> 8;
                // Splitting the code into tens and units yields a comparable Version. A code of 60
                // gives "6.0", so every later check against 5.0, 5.6 or 6.0 compares real version
                // numbers rather than strings.
                Version version = new Version(string.Format("{0}.{1}", firmwareCode / 10, firmwareCode % 10));
                // Runs for every page before the page switch. The counter boxes use 1-based names
                // UCI1 to UCI{noOfUI}, so the loop counts from 1 to noOfUI inclusive. They are
                // editable only from firmware 5.0 on.
                for (byte i = 1; i <= this.noOfUI; i = (byte) (i + 1))
                {
                    ((TextBox) controls.Find(string.Format("UCI{0}", i), true)[0]).ReadOnly = version < new Version("5.0");
                }
                // Each case writes only the controls of its own page, so the cost of a refresh
                // stays limited to the visible tab.
                switch (page)
                {
                    // For each input j, the state, voltage, temperature and resistance registers
                    // are named with the 0-based j. The configuration, time, setpoint, hysteresis,
                    // filter and mode registers are named with j + 1. The control names always use
                    // j.
                    case 0:
                        // The byte counter matches the bit positions used with 1 << j on the flag
                        // registers. A 16-bit flag word can describe at most 16 inputs.
                        for (byte j = 0; j < this.noOfUI; j = (byte) (j + 1))
                        {
                            ((SFAR.LED.LED) ((SFAR.LED.LED) controls.Find(string.Format("UI{0}State", j), true)[0])).Active = Convert.ToBoolean((ushort) (((ushort) (registers["UNIVERSAL_INPUT_FLAG"].value ?? (ushort) 0)) & (((int) 1) << j)));
                            ((Label) controls.Find(string.Format("UI{0}Voltage", j), true)[0]).Text = string.Format("{0} mV", ((ushort) (registers[string.Format("UI{0}_VOLTAGE", j)].value ?? (ushort) 0)).ToString());
                            // Only the low seven bits of the sensor configuration identify the
                            // sensor. For example, 0x85 masks to 5, and that key drives the label
                            // text, the temperature unit and the resistance scaling below.
                            int sensorType = ((short) registers[string.Format("UI{0}_TEMP_CFG", j + 1)].value) & 0x7f;
                            ((Label) controls.Find(string.Format("UI{0}CfgLbl", j), true)[0]).Text = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(sensorType) ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[sensorType] : UIConfig.SensorTypes.UnknownSensor;
                            // The unit stored for this input from the previous refresh is passed
                            // in, and the result replaces it. The temperature, setpoint and
                            // difference labels that follow all show the same unit string.
                            this.universalInputTemperatureUnits[j] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(sensorType, this.universalInputTemperatureUnits[j]);
                            ((Label) controls.Find(string.Format("UI{0}Temperature", j), true)[0]).Text = string.Format("{0} {1}", ((short) (registers[string.Format("UI{0}_TEMP", j)].value ?? (short) 0)) / 10.0, this.universalInputTemperatureUnits[j]);
                            ((TextBox) controls.Find(string.Format("UI{0}_TIME", j), true)[0]).Text = ((ushort) registers[string.Format("UI{0}_TIME", j + 1)].value).ToString();
                            ((TextBox) controls.Find(string.Format("UI{0}Setpoint", j), true)[0]).Text = (((short) registers[string.Format("UI{0}_SETPOINT", j + 1)].value) / 10f).ToString("0.0");
                            ((Label) controls.Find(string.Format("UniversalInput{0}Setpoint", j), true)[0]).Text = this.universalInputTemperatureUnits[j];
                            ((TextBox) controls.Find(string.Format("UI{0}Hysteresis", j), true)[0]).Text = (((ushort) registers[string.Format("UI{0}_HYSTERESIS", j + 1)].value) / 10f).ToString("0.0");
                            ((Label) controls.Find(string.Format("UniversalInput{0}Difference", j), true)[0]).Text = this.universalInputTemperatureUnits[j];
                            ((CheckBox) controls.Find(string.Format("UI{0}Block", j), true)[0]).Checked = Convert.ToBoolean((ushort) (((ushort) registers["INPUT_BLOCKING"].value) & (((int) 1) << j)));
                            ((CheckBox) controls.Find(string.Format("UI{0}Flag", j), true)[0]).Checked = Convert.ToBoolean((ushort) (((ushort) registers["DIGITAL_COMMAND"].value) & (((int) 1) << j)));
                            // setCombo receives the raw input-mode word and maps it onto the combo
                            // box. This differs from the BACnet path, which sets SelectedIndex
                            // directly.
                            base.setCombo((ComboBox) controls.Find(string.Format("UI{0}_CFG", j), true)[0], (ushort) registers[string.Format("UI{0}_INPUT_MODE", j + 1)].value);
                            // Resistance scaling depends on both sensor type and firmware. Only
                            // sensors listed as 16-bit-accurate on firmware 4.0 or later are shown
                            // in tenths: a register value of 12345 becomes "1234.5 Ω". All other
                            // cases show the raw integer.
                            if (UIConfig.SensorTypes.SensorsWith16BitAccuracy.Contains(sensorType))
                            {
                                // Recomputes the same version as the variable at the top of the
                                // method from the same register, so both checks agree.
                                int versionCode = ((ushort) ((ushort) registers["MODULE_TYPE_VERSION"].value & 0xff00)) >> 8;
                                Version sensorFirmwareVersion = new Version(string.Format("{0}.{1}", versionCode / 10, versionCode % 10));
                                if (sensorFirmwareVersion >= new Version("4.0"))
                                {
                                    ((Label) controls.Find(string.Format("UI{0}Resistance", j), true)[0]).Text = string.Format("{0:0.0} Ω", ((uint) (registers[string.Format("UI{0}_RESISTANCE", j)].value ?? 0u)) / 10.0);
                                }
                                else
                                {
                                    ((Label) controls.Find(string.Format("UI{0}Resistance", j), true)[0]).Text = string.Format("{0} Ω", (uint) (registers[string.Format("UI{0}_RESISTANCE", j)].value ?? 0u));
                                }
                            }
                            else
                            {
                                ((Label) controls.Find(string.Format("UI{0}Resistance", j), true)[0]).Text = string.Format("{0} Ω", (uint) (registers[string.Format("UI{0}_RESISTANCE", j)].value ?? 0u));
                            }
                            ((TextBox) controls.Find(string.Format("UI{0}Filter", j), true)[0]).Text = ((ushort) registers[string.Format("UI{0}_FILTER_CFG", j + 1)].value).ToString();
                            // A set bit in the resolution flag selects the 16-bit radio button. A
                            // clear bit selects 12-bit. Both buttons are written explicitly, so
                            // the pair never shows both checked or both clear.
                            if (Convert.ToBoolean((ushort) (((ushort) registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value) & (((int) 1) << j))))
                            {
                                ((RadioButton) controls.Find(string.Format("UI{0}Resolution12", j), true)[0]).Checked = false;
                                ((RadioButton) controls.Find(string.Format("UI{0}Resolution16", j), true)[0]).Checked = true;
                            }
                            else
                            {
                                ((RadioButton) controls.Find(string.Format("UI{0}Resolution12", j), true)[0]).Checked = true;
                                ((RadioButton) controls.Find(string.Format("UI{0}Resolution16", j), true)[0]).Checked = false;
                            }
                        }
                        // Special registers are shown only from firmware 5.0 on. Each key must
                        // also name a control in the container, because Find(key)[0] runs before
                        // the TextBox type test.
                        if (version >= new Version("5.0"))
                        {
                            // Iterates over a copy of the key list, so a change to
                            // specialRegisters during the loop cannot break the enumeration.
                            foreach (string key in new System.Collections.Generic.List<string>(base.specialRegisters.Keys))
                            {
                                // Entries without a value are skipped. A control whose matching
                                // register has not been read keeps its previous text.
                                if (base.specialRegisters[key].value != null)
                                {
                                    // Controls of any other type found under the key are left
                                    // untouched.
                                    if (controls.Find(key, true)[0] is TextBox)
                                    {
                                        ((TextBox) controls.Find(key, true)[0]).Text = base.specialRegisters[key].value.ToString();
                                    }
                                }
                            }
                        }
                        break;

                    // Each output uses one bit of DIGITAL_OUTPUT and one bit of the power-up word,
                    // but two bits of OUTPUT_HAND_STATUS. For output k = 1 and a hand word of 12,
                    // (12 & (3 << 2)) >> 2 gives hand state 3.
                    case 1:
                        // noOfDO bounds the loop. Bit positions beyond 15 would not fit the 16-bit
                        // registers being masked.
                        for (byte k = 0; k < this.noOfDO; k = (byte) (k + 1))
                        {
                            ((CheckBox) controls.Find(string.Format("DO{0}State", k), true)[0]).Checked = Convert.ToBoolean((ushort) (((ushort) registers["DIGITAL_OUTPUT"].value) & (((int) 1) << k)));
                            ((CheckBox) controls.Find(string.Format("DO{0}DefState", k), true)[0]).Checked = Convert.ToBoolean((ushort) (((ushort) registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value) & (((int) 1) << k)));
                            ((HandLabel) ((HandLabel) controls.Find(string.Format("DO{0}HandState", k), true)[0])).setState((ushort) ((((ushort) registers["OUTPUT_HAND_STATUS"].value) & (3 << ((k * 2) & 0x1f))) >> k * 2));
                        }
                        ((TextBox) controls.Find("watchdog", true)[0]).Text = ((ushort) registers["WATCHDOG_TIME_CFG"].value).ToString();
                        // The watchdog box is written here and again on page 2, because the
                        // control is found by name on whichever page holds it.
                        break;

                    // Baud rate and protocol are unpacked from CFG_DIP_SWITCH only when that
                    // register has been read. Without it, isBacNetSlave keeps whatever value an
                    // earlier refresh left, and the BacnetId choice below depends on that value.
                    case 2:
                        if (registers["CFG_DIP_SWITCH"].value != null)
                        {
                            ushort configDipSwitch = (ushort) registers["CFG_DIP_SWITCH"].value;
                            // The low three bits select a fixed baud rate. For example, 0x0E gives
                            // 14 & 7 = 6, so "9600 baud" is shown, and its protocol bits (14 >> 3)
                            // & 3 = 1 select BACnet.
                            switch (configDipSwitch & 7)
                            {
                                case 1:
                                    ((TextBox) controls.Find("actualBaudrate", true)[0]).Text = "19200 baud";
                                    break;

                                case 2:
                                    ((TextBox) controls.Find("actualBaudrate", true)[0]).Text = "4800 baud";
                                    break;

                                case 3:
                                    ((TextBox) controls.Find("actualBaudrate", true)[0]).Text = "57600 baud";
                                    break;

                                case 4:
                                    ((TextBox) controls.Find("actualBaudrate", true)[0]).Text = "76800 baud";
                                    break;

                                case 5:
                                    ((TextBox) controls.Find("actualBaudrate", true)[0]).Text = "38400 baud";
                                    break;

                                case 6:
                                    ((TextBox) controls.Find("actualBaudrate", true)[0]).Text = "9600 baud";
                                    break;

                                case 7:
                                    ((TextBox) controls.Find("actualBaudrate", true)[0]).Text = "115200 baud";
                                    break;

                                // A zero in the low three bits means the user-defined rate.
                                // USER_BAUDRATE is stored in tens of baud, so a value of 960 is
                                // shown as "9600 baud".
                                default:
                                    ((TextBox) controls.Find("actualBaudrate", true)[0]).Text = ((ushort) registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                                    break;
                            }
                            // Cleared before the protocol switch, so only the slave case below
                            // sets the flag. The BacnetId computation later in this page reads it.
                            this.isBacNetSlave = false;
                            string protocol = "";
                            // Bits 3 and 4 of the switch word choose the protocol. The resulting
                            // text also decides below whether the serial framing controls are
                            // enabled.
                            switch (((configDipSwitch >> 3) & 3))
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
                                    // The same bit pattern is labelled "BACnet" on IP modules and
                                    // "BACnet SLAVE" otherwise, but both set isBacNetSlave.
                                    protocol = this.isIpModule ? "BACnet" : "BACnet SLAVE";
                                    this.isBacNetSlave = true;
                                    break;

                                default:
                                    protocol = "Unknown";
                                    break;
                            }
                            ((TextBox) controls.Find("ProtocolType", true)[0]).Text = protocol;
                            // On IP modules, bit 0x100 of STOP_BITS carries the RS485 biasing
                            // setting, which firmware 6.0 and later exposes. Older firmware forces
                            // the box clear and disables it.
                            if (this.isIpModule)
                            {
                                if (version >= new Version("6.0"))
                                {
                                    ((CheckBox) controls.Find("RS485_BIASING", true)[0]).Enabled = true;
                                    ((CheckBox) controls.Find("RS485_BIASING", true)[0]).Checked = (((ushort) registers["STOP_BITS"].value) & 0x100) == 0x100;
                                }
                                else
                                {
                                    ((CheckBox) controls.Find("RS485_BIASING", true)[0]).Checked = false;
                                    ((CheckBox) controls.Find("RS485_BIASING", true)[0]).Enabled = false;
                                }
                            }
                            // Matched by substring, so both "Modbus RTU" and "Modbus ASCII" enable
                            // the framing controls. Any BACnet protocol shows fixed values: 1 stop
                            // bit, 8 data bits, no parity, no delay.
                            if (protocol.Contains("Modbus"))
                            {
                                ((ComboBox) controls.Find("stopbits", true)[0]).Enabled = true;
                                ((ComboBox) controls.Find("databits", true)[0]).Enabled = true;
                                ((ComboBox) controls.Find("parity", true)[0]).Enabled = true;
                                ((TextBox) controls.Find("response", true)[0]).Enabled = true;
                                // STOP_BITS can carry the biasing bit 0x100. The values 0x101 and
                                // 0x102 therefore map to the same indices as 1 and 2. Any other
                                // value leaves the current selection unchanged.
                                switch (((ushort) registers["STOP_BITS"].value))
                                {
                                    case 1:
                                        ((ComboBox) controls.Find("stopbits", true)[0]).SelectedIndex = ((ushort) registers["STOP_BITS"].value) - 1;
                                        break;

                                    case 2:
                                        ((ComboBox) controls.Find("stopbits", true)[0]).SelectedIndex = ((ushort) registers["STOP_BITS"].value) - 1;
                                        break;

                                    case 0x101:
                                        ((ComboBox) controls.Find("stopbits", true)[0]).SelectedIndex = 0;
                                        break;

                                    case 0x102:
                                        ((ComboBox) controls.Find("stopbits", true)[0]).SelectedIndex = 1;
                                        break;
                                }
                                ((ComboBox) controls.Find("databits", true)[0]).SelectedIndex = ((ushort) registers["DATA_BITS"].value) - 7;
                                ((ComboBox) controls.Find("parity", true)[0]).SelectedIndex = (int) ((ushort) registers["PARITY_BITS"].value);
                                ((TextBox) controls.Find("response", true)[0]).Text = ((ushort) registers["RESPONSE_DELAY"].value).ToString();
                            }
                            else
                            {
                                ((ComboBox) controls.Find("stopbits", true)[0]).Enabled = false;
                                ((ComboBox) controls.Find("databits", true)[0]).Enabled = false;
                                ((ComboBox) controls.Find("parity", true)[0]).Enabled = false;
                                ((TextBox) controls.Find("response", true)[0]).Enabled = false;
                                ((ComboBox) controls.Find("stopbits", true)[0]).Text = "1";
                                ((ComboBox) controls.Find("databits", true)[0]).Text = "8";
                                ((ComboBox) controls.Find("parity", true)[0]).Text = "None";
                                ((TextBox) controls.Find("response", true)[0]).Text = "0";
                            }
                        }
                        else
                        {
                            ((TextBox) controls.Find("actualBaudrate", true)[0]).Text = ((ushort) registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                        }
                        // The 32-bit BACnet device id is split over two words. A HI word of 1 and
                        // a LO word of 2 give 65536 + 2 = 65538.
                        uint bacnetId = (((uint) ((ushort) registers["BACNET_DEVICE_ID_HI"].value)) << 0x10) + ((ushort) registers["BACNET_DEVICE_ID_LO"].value);
                        // When both halves read 0xFFFF, the id is derived instead: a base offset
                        // plus the address DIP value. A non-slave serial module with DIP address 5
                        // shows 826005.
                        if (bacnetId == uint.MaxValue)
                        {
                            // Serial slaves use ADDR_DIP_SWITCH with their own base. IP modules
                            // read ADDR_DIP_BACNET instead, with a different base depending on the
                            // slave flag.
                            if (this.isBacNetSlave && !this.isIpModule)
                            {
                                ((TextBox) controls.Find("BacnetId", true)[0]).Text = (826128 + ((ushort) registers["ADDR_DIP_SWITCH"].value)).ToString();
                            }
                            else
                            {
                                ((TextBox) controls.Find("BacnetId", true)[0]).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + ((ushort) registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value)).ToString();
                            }
                        }
                        else
                        {
                            ((TextBox) controls.Find("BacnetId", true)[0]).Text = bacnetId.ToString();
                        }
                        // IP modules have no Modbus address box here, so the lookup is skipped for
                        // them to keep Find from failing.
                        if (!this.isIpModule)
                        {
                            ((TextBox) controls.Find("ModbusAddress", true)[0]).Text = ((ushort) registers["ADDR_DIP_SWITCH"].value).ToString();
                        }
                        ((TextBox) controls.Find("baudrate", true)[0]).Text = ((ushort) registers["USER_BAUDRATE"].value).ToString();
                        ((TextBox) controls.Find("watchdog", true)[0]).Text = ((ushort) registers["WATCHDOG_TIME_CFG"].value).ToString();
                        // Reassigns firmwareCode from the same register, so the label text matches
                        // the version variable used in the checks.
                        firmwareCode = ((ushort) ((ushort) registers["MODULE_TYPE_VERSION"].value & 0xff00)) >> 8;
                        ((Label) controls.Find("FirmwareVersion", true)[0]).Text = string.Format("{0}.{1}", firmwareCode / 10, firmwareCode % 10);
                        // The hardware version register is read only from firmware 5.6 on. A value
                        // of 12 is shown as "1.2".
                        if (version >= new Version("5.6"))
                        {
                            int hardwareVersion = (ushort) registers["HARDWARE_VERSION"].value;
                            ((Label) controls.Find("HARDWARE_VERSION", true)[0]).Text = string.Format("{0}.{1}", hardwareVersion / 10, hardwareVersion % 10);
                        }
                        else
                        {
                            ((Label) controls.Find("HARDWARE_VERSION", true)[0]).Text = "Not supported by this firmware";
                        }
                        ((TextBox) controls.Find("RECEIVED_FRAMES_COUNTER", true)[0]).Text = ((uint) registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                        ((TextBox) controls.Find("ERROR_FRAMES_COUNTER", true)[0]).Text = ((uint) registers["ERROR_FRAMES_COUNTER"].value).ToString();
                        ((TextBox) controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0]).Text = ((uint) registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();
                        // Live time is a 32-bit count of seconds split across two words. HI = 1
                        // and LO = 0 give 65536 seconds, which TimeSpan shows as 18:12:16.
                        uint liveTimeSeconds = (((uint) ((ushort) registers["LIVE_TIME_HI"].value)) << 0x10) + ((ushort) registers["LIVE_TIME_LO"].value);
                        TimeSpan span = TimeSpan.FromSeconds((double) liveTimeSeconds);
                        ((TextBox) controls.Find("LIVE_TIME", true)[0]).Text = span.ToString();
                        break;
                }
            }
            else
            {
                // Version(string) needs at least a major and a minor part, so FIRMWARE-VERSION
                // must read as text like "5.6". A bare "5", or a null value at ToString, throws
                // before any control is written.
                string firmwareText = registers["FIRMWARE-VERSION"].value.ToString();
                Version bacnetVersion = new Version(firmwareText);
                // Every BACnet register is read through ToString or Convert rather than by
                // unboxing. Each value must still be non-null, or the call throws.
                switch (page)
                {
                    // Unlike the serial path, the counter boxes here use the 1-based name m + 1
                    // for both the control and its register. Their value is written only when the
                    // box is editable.
                    case 0:
                        for (byte m = 0; m < this.noOfUI; m = (byte) (m + 1))
                        {
                            ((TextBox) controls.Find(string.Format("UCI{0}", m + 1), true)[0]).ReadOnly = bacnetVersion < new Version("5.0");
                            if (bacnetVersion >= new Version("5.0"))
                            {
                                // Convert.ToSingle accepts whatever type the register holds. The
                                // counter is shown with one decimal place.
                                float counterValue = (float) Convert.ToSingle(registers[string.Format("UCI{0}", m + 1)].value);
                                ((TextBox) controls.Find(string.Format("UCI{0}", m + 1), true)[0]).Text = counterValue.ToString("0.0");
                            }
                            ((SFAR.LED.LED) ((SFAR.LED.LED) controls.Find(string.Format("UI{0}State", m), true)[0])).Active = !(registers[string.Format("UI{0}_DRY_CONTACT", m + 1)].value.ToString() == "0");
                            // The sensor name lookup uses the BACnet table, keyed by the full
                            // configuration value rather than a masked one.
                            ushort sensorType = Convert.ToUInt16(registers[string.Format("UI{0}_TEMP_CFG", m + 1)].value.ToString());
                            ((Label) controls.Find(string.Format("UI{0}CfgLbl", m), true)[0]).Text = UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(sensorType) ? UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[sensorType] : UIConfig.SensorTypes.UnknownSensor;
                            // The present value is shown as received. Only the unit code decides
                            // which label receives it.
                            string inputValue = registers[string.Format("UI{0}", m + 1)].value.ToString();
                            // The code treats unit 4 as resistance, 0x3e and 0x40 as temperature,
                            // and 0x7c as millivolts. The chosen label gets the value and the
                            // other measurement labels show "N/A". Any other code leaves all three
                            // labels unchanged.
                            ushort unit = Convert.ToUInt16(registers[string.Format("UI{0}_UNITS", m + 1)].value.ToString());
                            switch (unit)
                            {
                                case 4:
                                    ((Label) controls.Find(string.Format("UI{0}Resistance", m), true)[0]).Text = string.Format("{0} Ω", inputValue);
                                    ((Label) controls.Find(string.Format("UI{0}Temperature", m), true)[0]).Text = "N/A";
                                    ((Label) controls.Find(string.Format("UI{0}Voltage", m), true)[0]).Text = "N/A";
                                    break;

                                case 0x3e:
                                case 0x40:
                                {
                                    // The setpoint and difference labels take the same unit as the
                                    // temperature. They change only when the input currently
                                    // reports a temperature unit.
                                    string temperatureUnit = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromUnits(unit);
                                    ((Label) controls.Find(string.Format("UI{0}Temperature", m), true)[0]).Text = string.Format("{0} {1}", inputValue, temperatureUnit);
                                    ((Label) controls.Find(string.Format("UniversalInput{0}Setpoint", m), true)[0]).Text = temperatureUnit;
                                    ((Label) controls.Find(string.Format("UniversalInput{0}Difference", m), true)[0]).Text = temperatureUnit;
                                    ((Label) controls.Find(string.Format("UI{0}Resistance", m), true)[0]).Text = "N/A";
                                    ((Label) controls.Find(string.Format("UI{0}Voltage", m), true)[0]).Text = "N/A";
                                    break;
                                }

                                case 0x7c:
                                    ((Label) controls.Find(string.Format("UI{0}Voltage", m), true)[0]).Text = inputValue + " mV";
                                    ((Label) controls.Find(string.Format("UI{0}Resistance", m), true)[0]).Text = "N/A";
                                    ((Label) controls.Find(string.Format("UI{0}Temperature", m), true)[0]).Text = "N/A";
                                    break;
                            }
                            ((TextBox) controls.Find(string.Format("UI{0}Filter", m), true)[0]).Text = registers[string.Format("UI{0}_FILTER_CFG", m + 1)].value.ToString();
                            // The resolution meaning is the reverse of the serial flag: the text
                            // "1" checks the 12-bit button, and any other value checks 16-bit.
                            if (registers[string.Format("UI{0}_RESOLUTION", m + 1)].value.ToString() == "1")
                            {
                                ((RadioButton) controls.Find(string.Format("UI{0}Resolution12", m), true)[0]).Checked = true;
                                ((RadioButton) controls.Find(string.Format("UI{0}Resolution16", m), true)[0]).Checked = false;
                            }
                            else
                            {
                                ((RadioButton) controls.Find(string.Format("UI{0}Resolution12", m), true)[0]).Checked = false;
                                ((RadioButton) controls.Find(string.Format("UI{0}Resolution16", m), true)[0]).Checked = true;
                            }
                            // Below firmware 5.0, blocking, mode, command, time, setpoint and
                            // hysteresis are not written, so those controls keep their earlier
                            // contents.
                            if (bacnetVersion >= new Version("5.0"))
                            {
                                ((CheckBox) controls.Find(string.Format("UI{0}Block", m), true)[0]).Checked = registers[string.Format("UI{0}_BLOCK_INPUT", m + 1)].value.ToString().Equals("1");
                                ((ComboBox) controls.Find(string.Format("UI{0}_CFG", m), true)[0]).SelectedIndex = Convert.ToUInt16(registers[string.Format("UI{0}_INPUT_MODE", m + 1)].value.ToString()) - 1;
                                ((CheckBox) controls.Find(string.Format("UI{0}Flag", m), true)[0]).Checked = registers[string.Format("UI{0}_COMMAND", m + 1)].value.ToString().Equals("1");
                                ((TextBox) controls.Find(string.Format("UI{0}_TIME", m), true)[0]).Text = registers[string.Format("UI{0}_TIME", m + 1)].value.ToString();
                                // Setpoint and hysteresis are converted to float and shown with
                                // one decimal place, with no scaling. The serial path divides its
                                // raw words by 10 instead.
                                float setpoint = (float) Convert.ToSingle(registers[string.Format("UI{0}_SETPOINT", m + 1)].value);
                                ((TextBox) controls.Find(string.Format("UI{0}Setpoint", m), true)[0]).Text = setpoint.ToString("0.0");
                                float hysteresis = (float) Convert.ToSingle(registers[string.Format("UI{0}_HYSTERESIS", m + 1)].value);
                                ((TextBox) controls.Find(string.Format("UI{0}Hysteresis", m), true)[0]).Text = hysteresis.ToString("0.0");
                            }
                        }
                        break;

                    case 1:
                    {
                        for (byte output = 0; output < this.noOfDO; output = (byte) (output + 1))
                        {
                            ((CheckBox) controls.Find(string.Format("DO{0}State", output), true)[0]).Checked = !(registers[string.Format("DO{0}", output + 1)].value.ToString() == "0");
                            ((CheckBox) controls.Find(string.Format("DO{0}DefState", output), true)[0]).Checked = !(registers[string.Format("DO{0}_DEFAULT", output + 1)].value.ToString() == "0");
                            // Hand status registers are 1-based per output and named with a
                            // hyphen. One is subtracted to match setState's values. A reading of 0
                            // wraps to 65535 because of the ushort cast.
                            ushort handStatus = Convert.ToUInt16(registers[string.Format("DO-{0}_HAND_STATUS", output + 1)].value.ToString());
                            handStatus = (ushort) (handStatus - 1);
                            ((HandLabel) ((HandLabel) controls.Find(string.Format("DO{0}HandState", output), true)[0])).setState(handStatus);
                        }
                        ((TextBox) controls.Find("watchdog", true)[0]).Text = registers["WATCHDOG_TIME_CFG"].value.ToString();
                        break;
                    }

                    case 2:
                    {
                        // Firmware 5.6 or later exposes the baud rates, hardware version, frame
                        // counters and IP settings. Older firmware locks the fields and fills them
                        // with a notice instead of values.
                        if (bacnetVersion >= new Version("5.6"))
                        {
                            ((TextBox) controls.Find("USER_BAUDRATE", true)[0]).ReadOnly = false;
                            ((TextBox) controls.Find("baudrateBacnet", true)[0]).Text = registers["BAUDRATE"].value.ToString();
                            ((TextBox) controls.Find("USER_BAUDRATE", true)[0]).Text = registers["USER_BAUDRATE"].value.ToString();
                            ((Label) controls.Find("HARDWARE_VERSION", true)[0]).Text = Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',', '.');
                            // Serial modules show frame counters, while IP modules instead unlock
                            // and fill the network settings.
                            if (!this.isIpModule)
                            {
                                ((TextBox) controls.Find("RECEIVED_FRAMES_COUNTER", true)[0]).Text = registers["VALID_FRAMES"].value.ToString();
                                ((TextBox) controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0]).Text = registers["VALID_FRAMES_NOT_FOR_US"].value.ToString();
                                ((TextBox) controls.Find("ERROR_FRAMES_COUNTER", true)[0]).Text = registers["ERROR_FRAMES"].value.ToString();
                                ((TextBox) controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0]).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                            }
                            else
                            {
                                ((TextBox) controls.Find("IP", true)[0]).ReadOnly = false;
                                ((TextBox) controls.Find("MASK", true)[0]).ReadOnly = false;
                                ((TextBox) controls.Find("GATEWAY", true)[0]).ReadOnly = false;
                                ((TextBox) controls.Find("HTTP_PORT", true)[0]).ReadOnly = false;
                                ((TextBox) controls.Find("UDP_PORT", true)[0]).ReadOnly = false;
                                ((CheckBox) controls.Find("RS485_BIASING", true)[0]).Enabled = true;
                                ((TextBox) controls.Find("IP", true)[0]).Text = registers["IP"].value.ToString();
                                ((TextBox) controls.Find("MASK", true)[0]).Text = registers["MASK"].value.ToString();
                                ((TextBox) controls.Find("GATEWAY", true)[0]).Text = registers["GATEWAY"].value.ToString();
                                ((TextBox) controls.Find("HTTP_PORT", true)[0]).Text = registers["HTTP_PORT"].value.ToString();
                                ((TextBox) controls.Find("UDP_PORT", true)[0]).Text = registers["UDP_PORT"].value.ToString();
                                ((CheckBox) controls.Find("RS485_BIASING", true)[0]).Checked = registers["RS485_BIASING"].value.ToString().ToLower().Equals("true");
                                // Each entry is read, given the text just shown, and stored back
                                // under the same key, so bacnetSpecialRegisters mirrors the
                                // displayed settings whether Reg is a value or reference type. The
                                // keys SN, GW, HP and BP pair with the MASK, GATEWAY, HTTP_PORT
                                // and UDP_PORT boxes.
                                Module.Reg reg = base.bacnetSpecialRegisters["IP"];
                                reg.value = ((TextBox) controls.Find("IP", true)[0]).Text;
                                base.bacnetSpecialRegisters["IP"] = reg;
                                reg = base.bacnetSpecialRegisters["SN"];
                                reg.value = ((TextBox) controls.Find("MASK", true)[0]).Text;
                                base.bacnetSpecialRegisters["SN"] = reg;
                                reg = base.bacnetSpecialRegisters["GW"];
                                reg.value = ((TextBox) controls.Find("GATEWAY", true)[0]).Text;
                                base.bacnetSpecialRegisters["GW"] = reg;
                                reg = base.bacnetSpecialRegisters["HP"];
                                reg.value = ((TextBox) controls.Find("HTTP_PORT", true)[0]).Text;
                                base.bacnetSpecialRegisters["HP"] = reg;
                                reg = base.bacnetSpecialRegisters["BP"];
                                reg.value = ((TextBox) controls.Find("UDP_PORT", true)[0]).Text;
                                base.bacnetSpecialRegisters["BP"] = reg;
                                reg = base.bacnetSpecialRegisters["IP"];
                                reg.value = ((TextBox) controls.Find("IP", true)[0]).Text;
                                base.bacnetSpecialRegisters["IP"] = reg;
                            }
                        }
                        else
                        {
                            ((TextBox) controls.Find("USER_BAUDRATE", true)[0]).ReadOnly = true;
                            ((Label) controls.Find("HARDWARE_VERSION", true)[0]).Text = "Not supported by this firmware";
                            ((TextBox) controls.Find("baudrateBacnet", true)[0]).Text = "Not supported by this firmware";
                            ((TextBox) controls.Find("USER_BAUDRATE", true)[0]).Text = "Not supported by this firmware";
                            // The same split as above: serial modules get the notice in their
                            // counter boxes, while IP modules get it in locked network fields with
                            // biasing cleared.
                            if (!this.isIpModule)
                            {
                                ((TextBox) controls.Find("RECEIVED_FRAMES_COUNTER", true)[0]).Text = "Not supported by this firmware";
                                ((TextBox) controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0]).Text = "Not supported by this firmware";
                                ((TextBox) controls.Find("ERROR_FRAMES_COUNTER", true)[0]).Text = "Not supported by this firmware";
                                ((TextBox) controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0]).Text = "Not supported by this firmware";
                            }
                            else
                            {
                                ((TextBox) controls.Find("IP", true)[0]).ReadOnly = true;
                                ((TextBox) controls.Find("MASK", true)[0]).ReadOnly = true;
                                ((TextBox) controls.Find("GATEWAY", true)[0]).ReadOnly = true;
                                ((TextBox) controls.Find("HTTP_PORT", true)[0]).ReadOnly = true;
                                ((TextBox) controls.Find("UDP_PORT", true)[0]).ReadOnly = true;
                                ((CheckBox) controls.Find("RS485_BIASING", true)[0]).Enabled = false;
                                ((TextBox) controls.Find("IP", true)[0]).Text = "Not supported by this firmware";
                                ((TextBox) controls.Find("MASK", true)[0]).Text = "Not supported by this firmware";
                                ((TextBox) controls.Find("GATEWAY", true)[0]).Text = "Not supported by this firmware";
                                ((TextBox) controls.Find("HTTP_PORT", true)[0]).Text = "Not supported by this firmware";
                                ((TextBox) controls.Find("UDP_PORT", true)[0]).Text = "Not supported by this firmware";
                                ((CheckBox) controls.Find("RS485_BIASING", true)[0]).Checked = false;
                            }
                        }
                        TimeSpan span2 = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                        ((TextBox) controls.Find("LIVE_TIME", true)[0]).Text = span2.ToString();
                        ((Label) controls.Find("FirmwareVersion", true)[0]).Text = firmwareText;
                        break;
                    }
                }
            }
            // Reached only after the page has finished writing without an exception.
            this.silentUpdate = false;
        }
    }
}
