/*
 * Refreshes the form's controls for one page of a 4U4O module from the register values it
 * currently holds, using one of two register layouts. When isBacnetModule is false, it decodes
 * packed Modbus registers: bit masks, a firmware code in a high byte, HI/LO word pairs and values
 * stored in tenths. Otherwise it reads BACnet registers, mostly through their string form. pageId
 * 0 fills the universal inputs, 1 the digital outputs and watchdog, and 2 the communication
 * settings, versions and statistics; other ids write no controls. Most fields are written only
 * when their register status is Unblocked, and the firmware version decides which fields are
 * editable or shown.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MixConfigurator.Widgets.Components;
using SFAR.LED;

namespace MixConfigurator.Modules
{
    public partial class Module4U4O : Module
    {
        /// <summary>
        /// Every control is found by name with a recursive Find and taken as element [0], so each
        /// named control must exist (otherwise IndexOutOfRangeException) and be of the cast type
        /// (otherwise the as-cast gives null and the property set throws). Register values are
        /// unboxed with direct casts, so each must be boxed as exactly that type. The nullable
        /// casts with ?? fall back to zero only when the value is null.
        /// </summary>
        protected override void updateControls(int pageId)
        {
            // Raised before any control is written and lowered at the end of the method, so
            // silentUpdate reads true for the whole refresh.
            silentUpdate = true;
            // getControls() supplies the container whose Controls collection, nested children
            // included, is searched by every lookup below.
            Control.ControlCollection controls = getControls().Controls;

            if (isBacnetModule == false)
            {
                // The firmware code is the high byte of MODULE_TYPE_VERSION: 0x3A12 masks to
                // 0x3A00 and shifts to 0x3A, which is 58.
                int moduleTypeVersion = ((((ushort)registers["MODULE_TYPE_VERSION"].value) & 0xFF00) >> 8);
                // The tens digit becomes the major part and the units digit the minor part, so 58
                // gives Version 5.8. Because the minor part is always one digit, codes compare in
                // numeric order, e.g. 5.6 < 5.8.
                var firmwareVersion = new Version($"{moduleTypeVersion / 10}.{moduleTypeVersion % 10}");

                // The page id picks which tab is refreshed; ids other than 0, 1 and 2 match no
                // case, so nothing is written.
                switch (pageId)
                {
                    // Page 0: universal inputs.
                    case 0:
                        // The loop index i is zero-based and names most controls (UI0State), while
                        // register keys use i + 1 (UI1_TEMP_CFG); the UCI text boxes are also
                        // named with i + 1. Before each value is read, the UCI box is made
                        // editable only for firmware 5.0 or later.
                        for (byte i = 0; i < noOfUI; i++)
                        {
                            //Universal analog input setpoint
                            (controls.Find($"UCI{i + 1}", true)[0] as TextBox).ReadOnly = (firmwareVersion >= new Version("5.0")) ? false : true;
                            // The UCI value comes from specialRegisters, not registers, and is
                            // copied only when that entry is Unblocked and firmware is at least
                            // 5.0; otherwise the box keeps its earlier text. Next, bit i of
                            // UNIVERSAL_INPUT_FLAG drives the LED (0x0005 lights inputs 0 and 2),
                            // and UI{i}_VOLTAGE is shown in mV; a null value counts as 0 in both.
                            if (specialRegisters[$"UCI{i + 1}"].status == RegisterStatus.Unblocked && firmwareVersion >= new Version("5.0"))
                                (controls.Find($"UCI{i + 1}", true)[0] as TextBox).Text = specialRegisters[$"UCI{i + 1}"].value.ToString();

                            (controls.Find($"UI{i}State", true)[0] as LED).Active = Convert.ToBoolean(((ushort?)registers["UNIVERSAL_INPUT_FLAG"].value ?? (ushort)0) & (1 << i));
                            (controls.Find($"UI{i}Voltage", true)[0] as Label).Text = $"{((ushort?)registers[$"UI{i}_VOLTAGE"].value ?? (ushort)0).ToString()} mV";

                            // Only the low seven bits of UI{n}_TEMP_CFG carry the sensor type,
                            // e.g. 0x0083 gives 3, and the raw value must be a boxed short. The
                            // type picks a display name from the Modbus table; a key that is not
                            // in the table shows the unknown-sensor text.
                            int sensorType = ((short)registers[$"UI{i + 1}_TEMP_CFG"].value) & 0x7F;
                            (controls.Find($"UI{i}CfgLbl", true)[0] as Label).Text = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(sensorType) ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[sensorType] : UIConfig.SensorTypes.UnknownSensor;

                            // The per-input unit string is refreshed from the sensor type, with
                            // the previous unit passed in, and is stored in
                            // universalInputTemperatureUnits so the temperature, setpoint and
                            // hysteresis labels of this input share one unit. The temperature
                            // register holds tenths: -125 shows as -12.5 followed by the unit, and
                            // null shows 0.
                            universalInputTemperatureUnits[i] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(sensorType, universalInputTemperatureUnits[i]);
                            (controls.Find($"UI{i}Temperature", true)[0] as Label).Text = $"{((short?)registers[$"UI{i}_TEMP"].value ?? 0) / 10d} {universalInputTemperatureUnits[i]}";

                            // Resistance scaling depends on sensor type and firmware. Only sensors
                            // in the 16-bit accuracy list, on firmware 4.0 or later, have the
                            // register divided by ten and shown with one decimal, e.g. 12345 shows
                            // as 1234.5 Ω. Every other case shows the raw integer. The register
                            // must be a boxed uint, or null, which shows 0.
                            if (UIConfig.SensorTypes.SensorsWith16BitAccuracy.Contains(sensorType))
                            {
                                // The firmware code is decoded here in the same way as at the
                                // start of the method, so it yields the same version.
                                int tmpModuleTypeVersion = ((((ushort)registers["MODULE_TYPE_VERSION"].value) & 0xFF00) >> 8);
                                var tmpFirmwareVersion = new Version($"{tmpModuleTypeVersion / 10}.{tmpModuleTypeVersion % 10}");
                                if (tmpFirmwareVersion >= new Version("4.0"))
                                    (controls.Find($"UI{i}Resistance", true)[0] as Label).Text = $"{((uint?)registers[$"UI{i}_RESISTANCE"].value ?? (uint)0) / 10d:0.0} Ω";
                                else
                                    (controls.Find($"UI{i}Resistance", true)[0] as Label).Text = $"{(uint?)registers[$"UI{i}_RESISTANCE"].value ?? (uint)0} Ω";
                            }
                            else
                                (controls.Find($"UI{i}Resistance", true)[0] as Label).Text = $"{(uint?)registers[$"UI{i}_RESISTANCE"].value ?? (uint)0} Ω";

                            // Filter, setpoint, hysteresis, input mode and time are each written
                            // only when their own register is Unblocked, so a blocked register
                            // leaves whatever the control already shows.
                            if (registers[$"UI{i + 1}_FILTER_CFG"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}Filter", true)[0] as TextBox).Text = ((ushort)registers[$"UI{i + 1}_FILTER_CFG"].value).ToString();

                            // The setpoint is stored in tenths: 215 becomes 21.5, formatted with
                            // one decimal. Its unit label takes the unit chosen above for this
                            // input.
                            if (registers[$"UI{i + 1}_SETPOINT"].status == RegisterStatus.Unblocked)
                            {
                                float value = Convert.ToSingle(registers[$"UI{i + 1}_SETPOINT"].value);
                                (controls.Find($"UI{i}Setpoint", true)[0] as TextBox).Text = (value / 10).ToString("0.0");
                                (controls.Find($"UniversalInput{i}Setpoint", true)[0] as Label).Text = universalInputTemperatureUnits[i];
                            }

                            // Hysteresis follows the same tenths rule, e.g. 15 shows as 1.5, and
                            // its unit label uses the same per-input unit.
                            if (registers[$"UI{i + 1}_HYSTERESIS"].status == RegisterStatus.Unblocked)
                            {
                                float value = Convert.ToSingle(registers[$"UI{i + 1}_HYSTERESIS"].value);
                                (controls.Find($"UI{i}Hysteresis", true)[0] as TextBox).Text = (value / 10).ToString("0.0");
                                (controls.Find($"UniversalInput{i}Difference", true)[0] as Label).Text = universalInputTemperatureUnits[i];
                            }

                            // The raw input mode value is passed to setCombo together with the
                            // combo box it should select in.
                            if (registers[$"UI{i + 1}_INPUT_MODE"].status == RegisterStatus.Unblocked)
                                setCombo(controls.Find($"UI{i}_CFG", true)[0] as ComboBox, (ushort)registers[$"UI{i + 1}_INPUT_MODE"].value);

                            // After the time field, three shared 16-bit registers are read as
                            // masks, with bit i standing for input i. INPUT_BLOCKING drives the
                            // block box, DIGITAL_COMMAND the flag box, and
                            // UNIVERSAL_INPUT_RESOLUTION_FLAG the resolution pair, where a set bit
                            // checks 16-bit and a clear bit checks 12-bit, so exactly one radio
                            // button ends up checked. Each of the three is tested for Unblocked on
                            // its own.
                            if (registers[$"UI{i + 1}_TIME"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}_TIME", true)[0] as TextBox).Text = ((ushort)registers[$"UI{i + 1}_TIME"].value).ToString();

                            //Universal input blocking
                            if (registers["INPUT_BLOCKING"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}Block", true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["INPUT_BLOCKING"].value) & (1 << i));

                            //Universal input command flags
                            if (registers["DIGITAL_COMMAND"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}Flag", true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["DIGITAL_COMMAND"].value) & (1 << i));

                            //Universal input resolution flags
                            if (registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].status == RegisterStatus.Unblocked)
                                if (Convert.ToBoolean((ushort)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value & (0x01 << i)))
                                {
                                    (controls.Find($"UI{i}Resolution12", true)[0] as RadioButton).Checked = false;
                                    (controls.Find($"UI{i}Resolution16", true)[0] as RadioButton).Checked = true;
                                }
                                else
                                {
                                    (controls.Find($"UI{i}Resolution12", true)[0] as RadioButton).Checked = true;
                                    (controls.Find($"UI{i}Resolution16", true)[0] as RadioButton).Checked = false;
                                }
                        }
                        break;

                    // Page 1: digital outputs and watchdog.
                    case 1:
                        // Bit i of DIGITAL_OUTPUT and of DIGITAL_OUTPUT_STATEONPOWERUP sets the
                        // state and power-up boxes for output i. OUTPUT_HAND_STATUS packs two bits
                        // per output, read by shifting right by i*2 and masking with 0x3; for
                        // 0x0024, output 0 gets 0, output 1 gets 1 and output 2 gets 2. The hand
                        // status is read without an Unblocked check, so its value must be a boxed
                        // ushort.
                        for (byte i = 0; i < noOfDO; i++)
                        {
                            //Digital output value
                            if (registers["DIGITAL_OUTPUT"].status == RegisterStatus.Unblocked)
                                (controls.Find($"DO{i}State", true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["DIGITAL_OUTPUT"].value) & (1 << i));

                            //Digital output flags on power up
                            if (registers["DIGITAL_OUTPUT_STATEONPOWERUP"].status == RegisterStatus.Unblocked)
                                (controls.Find($"DO{i}DefState", true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value) & (1 << i));

                            //Digital output hand/off/auto states
                            (controls.Find($"DO{i}HandState", true)[0] as HandLabel).setState((ushort)((((ushort)registers["OUTPUT_HAND_STATUS"].value) >> (i * 2)) & 0x3));
                        }

                        //Watchdog time
                        if (registers["WATCHDOG_TIME_CFG"].status == RegisterStatus.Unblocked)
                            (controls.Find("watchdog", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG_TIME_CFG"].value).ToString();
                        // The same watchdog box is filled again on page 2 from the same register.
                        break;

                    // Page 2: communication settings, versions and statistics.
                    case 2:
                        // Protocol, serial settings and DIP-derived fields depend on
                        // CFG_DIP_SWITCH. When it holds no value, only the actual baud rate is
                        // filled, from USER_BAUDRATE, and isBacNetSlave keeps whatever it was set
                        // to earlier.
                        if (registers["CFG_DIP_SWITCH"].value != null)
                        {
                            // Bits 0-2 select the baud rate and bits 3-4 the protocol; for 0x1B
                            // the baud code is 3 (57600 baud) and the protocol code is 3 (BACnet
                            // SLAVE).
                            ushort data = (ushort)registers["CFG_DIP_SWITCH"].value;

                            //Actual modbus RS485 baudrate
                            switch (data & 0x07)
                            {
                                case 0x01: (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud"; break;
                                case 0x02: (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud"; break;
                                case 0x03: (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud"; break;
                                case 0x04: (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud"; break;
                                case 0x05: (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud"; break;
                                case 0x06: (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud"; break;
                                case 0x07: (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud"; break;
                                // Code 0 takes the rate from USER_BAUDRATE, which holds the rate
                                // divided by ten, so 960 shows as 9600 baud.
                                default:
                                    (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                                    break;
                            }

                            //Protocol type
                            isBacNetSlave = false;
                            // isBacNetSlave is reset just before decoding, so only protocol code 3
                            // sets it. It is read again further down this page to choose how the
                            // BACnet device id is derived.
                            string protocolType = "";
                            // Any protocol name containing Modbus (RTU or ASCII) later enables the
                            // stop bits, data bits, parity and response controls and fills them
                            // from their registers. The BACnet protocols disable those controls
                            // and show the fixed texts 1, 8, None and 0.
                            switch ((data >> 3) & 0x03)
                            {
                                case 0x00: protocolType = "Modbus RTU"; break;
                                case 0x01: protocolType = "BACnet"; break;
                                case 0x02: protocolType = "Modbus ASCII"; break;
                                case 0x03: protocolType = "BACnet SLAVE"; isBacNetSlave = true; break;
                                default: protocolType = "Unknown"; break;
                            }
                            (controls.Find("ProtocolType", true)[0] as TextBox).Text = protocolType;

                            // On IP modules the RS485 biasing box reflects bit 0x0100 of STOP_BITS
                            // and is enabled only on firmware 6.0 or later; older firmware clears
                            // and disables it. Nothing changes while STOP_BITS is blocked.
                            if (isIpModule)
                            {
                                if (registers["STOP_BITS"].status == RegisterStatus.Unblocked)
                                {
                                    if (firmwareVersion >= new Version("6.0"))
                                    {
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = (((ushort)registers["STOP_BITS"].value & 0x0100) == 0x0100) ? true : false;
                                    }
                                    else
                                    {
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                    }
                                }
                            }

                            //Enable/disable contorls for protocol type modbus/bacnet
                            if (protocolType.Contains("Modbus"))
                            {
                                (controls.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("databits", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("parity", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("response", true)[0] as TextBox).Enabled = true;

                                //Stop bits
                                if (registers["STOP_BITS"].status == RegisterStatus.Unblocked)
                                    switch (((ushort)registers["STOP_BITS"].value) - 1)
                                    {
                                        // One is subtracted from STOP_BITS before matching. Plain
                                        // values 1 and 2 give indexes 0 and 1, while values
                                        // carrying bit 0x0100 give 0x100 or 0x101 after the
                                        // subtraction, so 0x0101 selects index 0 and 0x0102 index
                                        // 1. Any other value leaves the selection unchanged.
                                        case 0x00:
                                        case 0x01:
                                            (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["STOP_BITS"].value) - 1;
                                            break;
                                        case 0x100:
                                            (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 0;
                                            break;
                                        case 0x101:
                                            (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 1;
                                            // After this switch, data bits map by subtracting
                                            // seven (7 to index 0, 8 to index 1), parity uses the
                                            // register value directly as the index, and the
                                            // response delay is shown as a plain number.
                                            break;
                                    }

                                //Data bits
                                if (registers["DATA_BITS"].status == RegisterStatus.Unblocked)
                                    (controls.Find("databits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["DATA_BITS"].value) - 7;

                                //Parity bits
                                if (registers["PARITY_BITS"].status == RegisterStatus.Unblocked)
                                    (controls.Find("parity", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["PARITY_BITS"].value);

                                //Response delay
                                if (registers["RESPONSE_DELAY"].status == RegisterStatus.Unblocked)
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
                        {
                            (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                        }

                        // Only non-IP modules show the BACnet device id and the Modbus address.
                        // The address is ADDR_DIP_SWITCH shown raw and is written without a status
                        // check.
                        if (!isIpModule)
                        {
                            //BACnet device ID
                            if (registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked && registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked)
                            {
                                // The device id is the HI word shifted left 16 bits plus the LO
                                // word: HI 0x0001 and LO 0x0002 give 65538. Both halves must be
                                // Unblocked for the id to be written.
                                uint deviceId = ((uint)(ushort)registers["BACNET_DEVICE_ID_HI"].value << 16) + (ushort)registers["BACNET_DEVICE_ID_LO"].value;
                                // When both words are 0xFFFF, the id is derived from the DIP
                                // address instead. A BACnet slave adds 826128 to ADDR_DIP_SWITCH;
                                // otherwise 826000 is added, because isIpModule is false inside
                                // this block. Address 5 on a non-slave gives 826005.
                                if (deviceId == 0xFFFFFFFF)
                                {
                                    if (isBacNetSlave)
                                        (controls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + ((ushort)registers["ADDR_DIP_SWITCH"].value)).ToString();
                                    else
                                        (controls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + ((ushort)registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value)).ToString();
                                }
                                else
                                    (controls.Find("BacnetId", true)[0] as TextBox).Text = deviceId.ToString();
                            }
                            //Modbus address
                            (controls.Find("ModbusAddress", true)[0] as TextBox).Text = ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                        }

                        //Baudrate
                        if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked)
                            (controls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value).ToString();

                        //Watchdog
                        if (registers["WATCHDOG_TIME_CFG"].status == RegisterStatus.Unblocked)
                            (controls.Find("watchdog", true)[0] as TextBox).Text = ((ushort)registers["WATCHDOG_TIME_CFG"].value).ToString();

                        //Firmware version
                        moduleTypeVersion = ((((ushort)registers["MODULE_TYPE_VERSION"].value) & 0xFF00) >> 8);
                        (controls.Find("FirmwareVersion", true)[0] as Label).Text = $"{moduleTypeVersion / 10}.{moduleTypeVersion % 10}";

                        //Hardware version
                        if (firmwareVersion >= new Version("5.6"))
                        {
                            // Hardware version is shown only for firmware 5.6 or later and uses
                            // the same tens/units split as the firmware label above it, so 12
                            // shows as 1.2.
                            int hardwareVersion = ((ushort)registers["HARDWARE_VERSION"].value);
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = $"{hardwareVersion / 10}.{hardwareVersion % 10}";
                        }
                        else
                        {
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                        }

                        //Statistics
                        (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                        (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["ERROR_FRAMES_COUNTER"].value).ToString();
                        (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = ((uint)registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();
                        // The counters above must be boxed uint. Live time joins two 16-bit words
                        // into seconds: HI 1 and LO 0x5180 (20864) give 86400.
                        uint liveTimeInSec = ((uint)(ushort)registers["LIVE_TIME_HI"].value << 16) + (ushort)registers["LIVE_TIME_LO"].value;
                        // TimeSpan's default format puts days before the clock, so 86400 seconds
                        // shows as 1.00:00:00.
                        TimeSpan TS = TimeSpan.FromSeconds(liveTimeInSec);
                        (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = TS.ToString();

                        break;
                }
            }
            else //BACnet register structure
            {
                // In the BACnet layout the firmware version is parsed from the value's string
                // form, so it must look like major.minor (e.g. 5.6) or the Version constructor
                // throws. Every later comparison in this branch uses it.
                string firmwareVersionStr = registers["FIRMWARE-VERSION"].value.ToString();
                var firmwareVersion = new Version(firmwareVersionStr);

                switch (pageId)
                {
                    // Page 0 in the BACnet layout: universal inputs.
                    case 0:
                        // Control names are zero-based and register keys one-based, as in the
                        // Modbus branch. Here the UCI value comes from registers rather than
                        // specialRegisters and is shown unscaled with one decimal.
                        for (byte i = 0; i < noOfUI; i++)
                        {
                            {
                                //Universal analog input setpoint
                                (controls.Find($"UCI{i + 1}", true)[0] as TextBox).ReadOnly = (firmwareVersion >= new Version("5.0")) ? false : true;
                                if (registers[$"UCI{i + 1}"].status == RegisterStatus.Unblocked && firmwareVersion >= new Version("5.0"))
                                {
                                    var value = Convert.ToSingle(registers[$"UCI{i + 1}"].value);
                                    (controls.Find($"UCI{i + 1}", true)[0] as TextBox).Text = value.ToString("0.0");
                                }

                            }

                            (controls.Find($"UI{i}State", true)[0] as LED).Active = registers[$"UI{i + 1}_DRY_CONTACT"].value.ToString() == "0" ? false : true;

                            // Just before this, the LED is lit unless the UI{n}_DRY_CONTACT value
                            // prints as 0; any other text lights it. The sensor config is parsed
                            // from text to ushort and looked up in the BACnet name table, falling
                            // back to the unknown-sensor text.
                            if (registers[$"UI{i + 1}_TEMP_CFG"].status == RegisterStatus.Unblocked)
                            {
                                ushort value = Convert.ToUInt16(registers[$"UI{i + 1}_TEMP_CFG"].value.ToString());
                                (controls.Find($"UI{i}CfgLbl", true)[0] as Label).Text = UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(value) ? UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[value] : UIConfig.SensorTypes.UnknownSensor;
                            }

                            // The reading is kept in its string form, with no scaling, and is
                            // placed in whichever label UI{n}_UNITS selects. The units value must
                            // parse as a ushort.
                            string sensorValueStr = registers[$"UI{i + 1}"].value.ToString();
                            ushort sensorUnitValue = Convert.ToUInt16(registers[$"UI{i + 1}_UNITS"].value.ToString());

                            // Unit codes 4, 62, 64 and 124 are handled. Each of them puts the
                            // reading in one label and N/A in the other two; any other code leaves
                            // all three labels as they were.
                            switch (sensorUnitValue)
                            {
                                case 4: //Ohms
                                    (controls.Find($"UI{i}Resistance", true)[0] as Label).Text = $"{sensorValueStr} Ω";
                                    (controls.Find($"UI{i}Temperature", true)[0] as Label).Text = "N/A";
                                    (controls.Find($"UI{i}Voltage", true)[0] as Label).Text = "N/A";
                                    break;

                                // Both temperature units share this case. The unit text comes from
                                // the BACnet units code and is also written to the setpoint and
                                // difference unit labels.
                                case 62: //Celsius
                                case 64: //Fahrenheit
                                    string temperatureUnit = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromUnits(sensorUnitValue);

                                    (controls.Find($"UI{i}Temperature", true)[0] as Label).Text = $"{sensorValueStr} {temperatureUnit}";
                                    (controls.Find($"UniversalInput{i}Setpoint", true)[0] as Label).Text = temperatureUnit;
                                    (controls.Find($"UniversalInput{i}Difference", true)[0] as Label).Text = temperatureUnit;

                                    (controls.Find($"UI{i}Resistance", true)[0] as Label).Text = "N/A";
                                    (controls.Find($"UI{i}Voltage", true)[0] as Label).Text = "N/A";
                                    break;

                                case 124: //Millivolts
                                    (controls.Find($"UI{i}Voltage", true)[0] as Label).Text = $"{sensorValueStr} mV";

                                    (controls.Find($"UI{i}Resistance", true)[0] as Label).Text = "N/A";
                                    (controls.Find($"UI{i}Temperature", true)[0] as Label).Text = "N/A";
                                    break;
                            }

                            // Filter, resolution, block, mode, command, time, setpoint and
                            // hysteresis are each written only when their own register is
                            // Unblocked.
                            if (registers[$"UI{i + 1}_FILTER_CFG"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}Filter", true)[0] as TextBox).Text = registers[$"UI{i + 1}_FILTER_CFG"].value.ToString();

                            if (registers[$"UI{i + 1}_RESOLUTION"].status == RegisterStatus.Unblocked)
                            {
                                // A resolution of 1 selects 12-bit and 2 selects 16-bit; any other
                                // value changes neither radio button.
                                if (registers[$"UI{i + 1}_RESOLUTION"].value.ToString().Equals("1"))
                                {
                                    (controls.Find($"UI{i}Resolution12", true)[0] as RadioButton).Checked = true;
                                    (controls.Find($"UI{i}Resolution16", true)[0] as RadioButton).Checked = false;
                                }
                                else if (registers[$"UI{i + 1}_RESOLUTION"].value.ToString().Equals("2"))
                                {
                                    (controls.Find($"UI{i}Resolution12", true)[0] as RadioButton).Checked = false;
                                    (controls.Find($"UI{i}Resolution16", true)[0] as RadioButton).Checked = true;
                                }
                            }

                            // Block and command use 1 for checked; anything else, 0 included,
                            // unchecks the box.
                            if (registers[$"UI{i + 1}_BLOCK_INPUT"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}Block", true)[0] as CheckBox).Checked = registers[$"UI{i + 1}_BLOCK_INPUT"].value.ToString().Equals("1") ? true : false;

                            // The input mode is one-based, so 1 selects index 0. A value of 0
                            // gives -1, which a ComboBox accepts as no selection, while a value
                            // past the item count makes SelectedIndex throw.
                            if (registers[$"UI{i + 1}_INPUT_MODE"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}_CFG", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers[$"UI{i + 1}_INPUT_MODE"].value.ToString()) - 1;

                            if (registers[$"UI{i + 1}_COMMAND"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}Flag", true)[0] as CheckBox).Checked = registers[$"UI{i + 1}_COMMAND"].value.ToString().Equals("1") ? true : false;

                            if (registers[$"UI{i + 1}_TIME"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}_TIME", true)[0] as TextBox).Text = registers[$"UI{i + 1}_TIME"].value.ToString();

                            // Setpoint and hysteresis are shown as stored with one decimal,
                            // without the divide-by-ten used in the Modbus branch.
                            if (registers[$"UI{i + 1}_SETPOINT"].status == RegisterStatus.Unblocked)
                            {
                                float value = Convert.ToSingle(registers[$"UI{i + 1}_SETPOINT"].value);
                                (controls.Find($"UI{i}Setpoint", true)[0] as TextBox).Text = value.ToString("0.0");
                            }

                            if (registers[$"UI{i + 1}_HYSTERESIS"].status == RegisterStatus.Unblocked)
                            {
                                float value = Convert.ToSingle(registers[$"UI{i + 1}_HYSTERESIS"].value);
                                (controls.Find($"UI{i}Hysteresis", true)[0] as TextBox).Text = value.ToString("0.0");
                            }
                        }
                        break;

                    // Page 1 in the BACnet layout: digital outputs and watchdog.
                    case 1:
                        for (byte i = 0; i < noOfDO; i++)
                        {
                            // Each output has its own DO{n} and DO{n}_DEFAULT registers; the text
                            // 0 unchecks the box and any other value checks it.
                            if (registers[$"DO{i + 1}"].status == RegisterStatus.Unblocked)
                                (controls.Find($"DO{i}State", true)[0] as CheckBox).Checked = registers[$"DO{i + 1}"].value.ToString() == "0" ? false : true;

                            if (registers[$"DO{i + 1}_DEFAULT"].status == RegisterStatus.Unblocked)
                                (controls.Find($"DO{i}DefState", true)[0] as CheckBox).Checked = registers[$"DO{i + 1}_DEFAULT"].value.ToString() == "0" ? false : true;

                            // The hand status key contains a hyphen, DO-{n}_HAND_STATUS, and is
                            // read without a status check.
                            ushort handValue = Convert.ToUInt16(registers[$"DO-{i + 1}_HAND_STATUS"].value.ToString());
                            // The value is decremented, so 1 becomes 0, matching the zero-based
                            // two-bit states the Modbus branch passes. A stored 0 would wrap the
                            // ushort to 65535.
                            handValue--;
                            (controls.Find($"DO{i}HandState", true)[0] as HandLabel).setState(handValue);
                        }

                        if (registers["WATCHDOG_TIME_CFG"].status == RegisterStatus.Unblocked)
                            (controls.Find("watchdog", true)[0] as TextBox).Text = registers["WATCHDOG_TIME_CFG"].value.ToString();

                        break;

                    // Page 2 in the BACnet layout: communication settings, versions and
                    // statistics.
                    case 2:
                        // Firmware 5.6 or later makes the user baud rate box editable and shows
                        // the baud rate, the hardware version, and either the frame counters or
                        // the IP settings. Older firmware locks those fields and fills them with
                        // the not-supported text.
                        if (firmwareVersion >= new Version("5.6"))
                        {
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;
                            (controls.Find("baudrateBacnet", true)[0] as TextBox).Text = registers["BAUDRATE"].value.ToString();

                            // The hardware version written after this is formatted in the current
                            // culture and then any comma is swapped for a dot, so 1.2 reads 1.2
                            // even where the decimal separator is a comma.
                            if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked)
                                (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();

                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',', '.');

                            // Non-IP modules show the serial frame counters. IP modules instead
                            // make the network fields editable and fill each one only when its
                            // register is Unblocked.
                            if (!isIpModule)
                            {
                                (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["VALID_FRAMES"].value.ToString();
                                (controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = registers["VALID_FRAMES_NOT_FOR_US"].value.ToString();
                                (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["ERROR_FRAMES"].value.ToString();
                                (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                            }
                            else
                            {
                                (controls.Find("IP", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("MASK", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;

                                if (registers["IP"].status == RegisterStatus.Unblocked)
                                    (controls.Find("IP", true)[0] as TextBox).Text = registers["IP"].value.ToString();

                                if (registers["MASK"].status == RegisterStatus.Unblocked)
                                    (controls.Find("MASK", true)[0] as TextBox).Text = registers["MASK"].value.ToString();

                                if (registers["GATEWAY"].status == RegisterStatus.Unblocked)
                                    (controls.Find("GATEWAY", true)[0] as TextBox).Text = registers["GATEWAY"].value.ToString();

                                if (registers["HTTP_PORT"].status == RegisterStatus.Unblocked)
                                    (controls.Find("HTTP_PORT", true)[0] as TextBox).Text = registers["HTTP_PORT"].value.ToString();

                                if (registers["UDP_PORT"].status == RegisterStatus.Unblocked)
                                    (controls.Find("UDP_PORT", true)[0] as TextBox).Text = registers["UDP_PORT"].value.ToString();

                                // Biasing is checked when the value's lowercased text equals true,
                                // which matches a boolean printed as True.
                                if (registers["RS485_BIASING"].status == RegisterStatus.Unblocked)
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = registers["RS485_BIASING"].value.ToString().ToLower().Equals("true") ? true : false;

                                //Save original value
                                var tempVal = bacnetSpecialRegisters["IP"];
                                // Once the boxes are filled, their texts are copied into
                                // bacnetSpecialRegisters under short keys: IP, SN for the mask, GW
                                // for the gateway, HP for the HTTP port and BP for the UDP port.
                                // Each entry is read, changed and written back, so the change
                                // holds whether entries are values or references. The box text is
                                // what gets copied, so a blocked register stores whatever the box
                                // held before.
                                tempVal.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = tempVal;

                                tempVal = bacnetSpecialRegisters["SN"];
                                tempVal.value = (controls.Find("MASK", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["SN"] = tempVal;

                                tempVal = bacnetSpecialRegisters["GW"];
                                tempVal.value = (controls.Find("GATEWAY", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["GW"] = tempVal;

                                tempVal = bacnetSpecialRegisters["HP"];
                                tempVal.value = (controls.Find("HTTP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["HP"] = tempVal;

                                tempVal = bacnetSpecialRegisters["BP"];
                                tempVal.value = (controls.Find("UDP_PORT", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["BP"] = tempVal;

                                tempVal = bacnetSpecialRegisters["IP"];
                                tempVal.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = tempVal;
                            }
                        }
                        else
                        {
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = true;
                            (controls.Find("baudrateBacnet", true)[0] as TextBox).Text = "Not supported by this firmware";
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = "Not supported by this firmware";
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";

                            // On older firmware the same counters or network fields get the
                            // not-supported text. On IP modules the network boxes also become
                            // read-only, and the biasing box is cleared and disabled.
                            if (!isIpModule)
                            {
                                (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                            }
                            else
                            {
                                (controls.Find("IP", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("MASK", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;


                                (controls.Find("IP", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("MASK", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("GATEWAY", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("UDP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                            }
                        }

                        // UP-TIME is converted from seconds, so 3725 shows as 01:02:05. It and the
                        // firmware label, which takes the FIRMWARE-VERSION text unchanged, are
                        // written for every firmware version.
                        TimeSpan time = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                        (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = time.ToString();

                        (controls.Find("FirmwareVersion", true)[0] as Label).Text = registers["FIRMWARE-VERSION"].value.ToString();
                        break;
                }
            }

            // Lowered only here at the end; a throw from any lookup or cast above leaves it true.
            silentUpdate = false;
        }
    }
}
