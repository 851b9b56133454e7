/*
 * Refreshes the controls on one page of the module's configuration view from register values
 * already held in memory. It first picks one of two register layouts. In the Modbus-style map,
 * many values are packed into bit fields and the firmware version comes from the high byte of
 * MODULE_TYPE_VERSION. In the BACnet map, each value has its own register and is mostly converted
 * from its text form. Within either layout, pageId selects the inputs page (0), the outputs page
 * (1) or the communication page (2). Most fields are written only when their register status is
 * Unblocked, and the firmware version decides which fields are editable or show "Not supported by
 * this firmware".
 */
using System;
using System.Windows.Forms;
using System.Linq;
using SFAR.LED;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Universal Input and Analog Ouput Modules module class
    /// </summary>
    public partial class Module4U4A : Module
    {
        /// <summary>
        /// Updates current page values / control texts
        /// </summary>
        protected override void updateControls(int pageId)
        {
            // Held true from here until the last statement of the method, so every control
            // assignment made by any branch below happens while the flag is set. A pageId with no
            // matching case still sets the flag and clears it again.
            silentUpdate = true;
            // Every lookup below goes through this collection with Find(name, true), which also
            // searches nested child controls. Each call takes element [0] and casts with as, so
            // every named control must exist with the expected type. An empty result throws
            // IndexOutOfRangeException, and a wrong type gives null and then a
            // NullReferenceException.
            var controls = getControls().Controls;

            // The two layouts deliver values differently. In this branch values are boxed numbers
            // unboxed with exact casts such as (ushort) or (short), and flags are packed one bit
            // per channel. In the else branch each channel has its own register, and values go
            // through ToString or Convert.
            if (!isBacnetModule)
            {
                // The firmware revision is the high byte of MODULE_TYPE_VERSION. For example,
                // 0x3800 masks to 0x3800 and shifts to 0x38 = 56. The register must hold a boxed
                // ushort, because unboxing any other type throws.
                var rev = ((ushort) registers[$"MODULE_TYPE_VERSION"].value & 0xff00) >> 8;
                // Integer division and remainder split the revision into major and minor digits,
                // so 56 gives "5.6" and 60 gives "6.0". Every comparison in this branch against
                // 4.0, 5.0, 5.6 or 6.0 uses this value.
                var version = new Version($"{rev / 10}.{rev % 10}");

                // Page 0 fills the inputs page, 1 the outputs page and 2 the communication page;
                // any other pageId writes no control.
                switch (pageId)
                {
                    //inputs page in serial configurator
                    case 0:
                        // One pass per universal input. Control names use the zero-based i, while
                        // register keys use i for voltage, temperature and resistance and i + 1
                        // for custom input, configuration and filter. The state LED reads bit i of
                        // UNIVERSAL_INPUT_FLAG, and a null register counts as 0, so missing data
                        // shows the LED off and "0 mV".
                        for (byte i = 0; i < noOfUI; i++)
                        {
                            // set universal input custom input enabled on only if firmware supports it
                            (controls.Find($"UCI{(i+1)}", true)[0] as TextBox).ReadOnly = !(version >= new Version("5.0"));
                            // The custom-input text is replaced only when the special register is
                            // Unblocked and firmware is 5.0 or later. Otherwise the box keeps its
                            // previous text, and on older firmware it was made read-only just
                            // above.
                            if ((int) specialRegisters[$"UCI{(i + 1)}"].status == (int) RegisterStatus.Unblocked && version >= new Version("5.0"))
                                (controls.Find($"UCI{(i + 1)}", true)[0] as TextBox).Text =
                                    specialRegisters[$"UCI{(i + 1)}"].value.ToString();

                            (controls.Find($"UI{i}State", true)[0] as LED).Active =
                                Convert.ToBoolean((ushort) (registers[$"UNIVERSAL_INPUT_FLAG"].value ??
                                                   (object) (ushort) 0) & (1 << i));

                            (controls.Find($"UI{i}Voltage", true)[0] as Label).Text =
                                $"{(registers[$"UI{i}_VOLTAGE"].value ?? (object) (ushort) 0).ToString()} mV";

                            // The (short) unbox requires the configuration value to be a boxed
                            // short. Masking with 0x7F keeps a result from 0 to 127, so 0x0085
                            // becomes 5. A type missing from the Modbus sensor table is labelled
                            // with the unknown-sensor text rather than throwing.
                            var univeralInputType = ((short)registers[$"UI{(i+1)}_TEMP_CFG"].value & 0x7F); //keep bits 0-6 to get sensor type
                            (controls.Find($"UI{i}CfgLbl", true)[0] as Label).Text =
                                UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(univeralInputType)
                                    ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[univeralInputType]
                                    : UIConfig.SensorTypes.UnknownSensor;

                            
                            // The unit array is indexed by i and written back on every refresh, so
                            // it holds the unit used for the last display of that input. The
                            // current entry and the sensor type go to the helper, and its result
                            // labels the temperature. The raw temperature is divided by 10.0, so
                            // 235 shows as 23.5 and -50 as -5; a null value shows 0.
                            universalInputTemperatureUnits[i] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(
                                univeralInputType, universalInputTemperatureUnits[i]);
                            (controls.Find($"UI{i}Temperature", true)[0] as Label).Text =
                                $"{((short) (registers[$"UI{i}_TEMP"].value ?? (object) (short) 0) / 10.0).ToString()} {universalInputTemperatureUnits[i]}";

                            // here we must check if SensorType has more accuracy (16bit) wich was introduced in
                            // firmware 4.0, thats why MODBUS resistance is multiplied with 10.
                            if (UIConfig.SensorTypes.SensorsWith16BitAccuracy.Contains(univeralInputType))
                            {
                                // Decodes the same high byte as rev above, so versionCheck always
                                // equals version.
                                var firmwareRev = ((ushort)registers[$"MODULE_TYPE_VERSION"].value & 0xff00) >> 8;
                                var versionCheck = new Version($"{firmwareRev / 10}.{firmwareRev % 10}");

                                // From 4.0 on, sensors in the 16-bit list report resistance in
                                // tenths, so the value is divided by 10 and printed with one
                                // decimal: 12345 becomes "1234.5 Ω". Older firmware, and any
                                // sensor not in the list, prints the raw whole number. A null
                                // resistance prints 0, and a non-null value must be a boxed uint.
                                if (versionCheck >= new Version("4.0"))
                                {
                                    (controls.Find($"UI{i}Resistance", true)[0] as Label).Text =
                                                        $"{((uint)(registers[$"UI{i}_RESISTANCE"].value ?? (object)0u) / 10.0):0.0} Ω";
                                }
                                else
                                {
                                    (controls.Find($"UI{i}Resistance", true)[0] as Label).Text =
                                                        $"{((uint)(registers[$"UI{i}_RESISTANCE"].value ?? (object)0u))} Ω";
                                }
                                
                            }
                            else
                            {
                                (controls.Find($"UI{i}Resistance", true)[0] as Label).Text =
                                                    $"{((uint)(registers[$"UI{i}_RESISTANCE"].value ?? (object)0u))} Ω";
                            }

                            
                                
                            // The filter text is refreshed only for an Unblocked register. The
                            // (ushort) unbox needs a value to be present, because null cannot be
                            // unboxed to a value type.
                            if (registers[$"UI{i + 1}_FILTER_CFG"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}Filter", true)[0] as TextBox).Text =
                                    ((ushort) registers[$"UI{i + 1}_FILTER_CFG"].value).ToString();

                            // Resolution is one bit per input in a shared register: a set bit i
                            // selects the 16-bit radio button and a clear bit the 12-bit one. For
                            // example, 0b0101 marks inputs 0 and 2 as 16-bit and inputs 1 and 3 as
                            // 12-bit. Both buttons of the pair are assigned each time.
                            if (registers[$"UNIVERSAL_INPUT_RESOLUTION_FLAG"].status == RegisterStatus.Unblocked)
                            {
                                if (Convert.ToBoolean((ushort) registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value &
                                                      (1 << i)))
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
                        }

                        break;

                    //outputs page in serial configurator
                    case 1:
                        // Output type labels, indexed in this branch by the low three bits of each
                        // AO configuration register: index 0 is "0-10V" and 5 is "PWM 0.01Hz".
                        var types = new[] {"0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz"};
                        // One pass per analog output. Control names use the zero-based i, and most
                        // register keys use i + 1.
                        for (byte i = 0; i < noOfAO; i++)
                        {
                            // set analog input custom input enabled on only if firmware supports it
                            (controls.Find($"ACI{(i + 1)}", true)[0] as TextBox).ReadOnly = !(version >= new Version("5.0"));

                            // As on the inputs page, the custom value is shown only for an
                            // Unblocked special register and firmware 5.0 or later; on older
                            // firmware the box was made read-only just above.
                            if ((int)specialRegisters[$"ACI{(i + 1)}"].status == (int)RegisterStatus.Unblocked && version >= new Version("5.0"))
                                (controls.Find($"ACI{(i + 1)}", true)[0] as TextBox).Text =
                                    specialRegisters[$"ACI{(i + 1)}"].value.ToString();

                            // ANALOG_OUTPUT_FLAG packs one on/off bit per output, and bit i drives
                            // this output's state checkbox. For example, 0b0010 checks only output
                            // 1.
                            if (registers[$"ANALOG_OUTPUT_FLAG"].status == RegisterStatus.Unblocked)
                                (controls.Find($"AO{i}State", true)[0] as CheckBox).Checked =
                                    Convert.ToBoolean((ushort) registers[$"ANALOG_OUTPUT_FLAG"].value & (1 << i));

                            // The current value and the power-up value are both shown as raw
                            // unsigned register numbers, without scaling.
                            if (registers[$"AO{i + 1}_VALUE"].status == RegisterStatus.Unblocked)
                                (controls.Find($"AO{i}Value", true)[0] as TextBox).Text =
                                    ((ushort) registers[$"AO{i + 1}_VALUE"].value).ToString();

                            // The power-up state uses the same one-bit-per-output layout as
                            // ANALOG_OUTPUT_FLAG, held in its own register.
                            if (registers[$"ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].status == RegisterStatus.Unblocked)
                                (controls.Find($"AO{i}DefState", true)[0] as CheckBox).Checked =
                                    Convert.ToBoolean(
                                        (ushort) registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].value &
                                        (1 << i));

                            if (registers[$"AO{i + 1}_VALUE_ONPOWERUP"].status == RegisterStatus.Unblocked)
                                (controls.Find($"AO{i}DefValue", true)[0] as TextBox)
                                    .Text =
                                    ((ushort) registers[$"AO{i + 1}_VALUE_ONPOWERUP"].value).ToString();

                            // Only bits 0 to 2 select the output type, and higher bits are
                            // ignored. For example, a configuration of 0x0103 masks to 3 and
                            // labels as "PWM 100Hz".
                            var analogType = ((ushort) registers[$"AO{i + 1}_CFG"].value & 0b00000111);
                            (controls.Find($"AO{i}CfgLbl", true)[0] as Label).Text = types[analogType];

                            // OUTPUT_HAND_STATUS gives each output a two-bit field starting at bit
                            // i * 2. For i = 2 the mask is 0b11 << 4 = 0x30, and the field is
                            // shifted back down by 4. Only a field value of exactly 1 counts as
                            // set by hand, so 0, 2 and 3 all pass false. The hand value register
                            // itself is keyed with i.
                            var isSetByHand = ((((ushort) registers["OUTPUT_HAND_STATUS"].value &
                                                 (0b11 << (i * 2))) >> (i * 2)) == 1);
                            (controls.Find($"AO{i}HandState", true)[0] as Widgets.Components.AnalogHandLabel)
                                .setState((ushort) registers[$"AO{i}_HAND_VALUE"].value, isSetByHand);
                        }

                        // The watchdog is a single module-wide value, so it is set once after the
                        // loop. Page 2 also writes this textbox from the same register.
                        if (registers[$"WATCHDOG-AO"].status == RegisterStatus.Unblocked)
                            (controls.Find($"watchdog", true)[0] as TextBox)
                                .Text =
                                ((ushort) registers[$"WATCHDOG-AO"].value).ToString();

                        break;

                    //rs page
                    case 2:

                        // When CFG_DIP_SWITCH has a value, its bits give both the baud rate and
                        // the protocol. Otherwise only the baud rate is shown, taken from
                        // USER_BAUDRATE times 10.
                        if (registers[$"CFG_DIP_SWITCH"].value != null) //ip does not have this register
                        {
                            // Both decodes below read this one value: bits 0 to 2 hold the baud
                            // code and bits 3 and 4 the protocol.
                            var currentRegisterValue = (ushort) registers[$"CFG_DIP_SWITCH"].value;

                            // Codes 1 to 7 map to fixed rates. Code 0 falls to default, which
                            // shows USER_BAUDRATE times 10, so a stored 1920 displays as "19200
                            // baud". For example, 0x1A has low bits 010 and shows "4800 baud".
                            switch (currentRegisterValue & 0b111)
                            {
                                case 0b001:
                                    (controls.Find($"actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                    break;
                                case 0b010:
                                    (controls.Find($"actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                    break;
                                case 0b011:
                                    (controls.Find($"actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                    break;
                                case 0b100:
                                    (controls.Find($"actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                    break;
                                case 0b101:
                                    (controls.Find($"actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                    break;
                                case 0b110:
                                    (controls.Find($"actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                    break;
                                case 0b111:
                                    (controls.Find($"actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                    break;
                                default:
                                    (controls.Find($"actualBaudrate", true)[0] as TextBox).Text =
                                        ((ushort) registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                                    break;
                            }
                            
                            // Reset before decoding so that a slave setting read on an earlier
                            // refresh does not carry over. Only protocol code 0b11 sets it again,
                            // and the BACnet ID logic further down reads it.
                            isBacNetSlave = false;
                            
                            string protocolType;
                            // With the same 0x1A example, shifting right by 3 leaves 0b11, so the
                            // protocol is "BACnet SLAVE". The two-bit mask covers all four cases;
                            // the default arm cannot be reached, but it lets the compiler see that
                            // protocolType is always assigned.
                            switch ((currentRegisterValue >> 3) & 0b11)
                            {
                                case 0b00:
                                    protocolType = "Modbus RTU";
                                    break;
                                case 0b01:
                                    protocolType = "BACnet";
                                    break;
                                case 0b10:
                                    protocolType = "Modbus ASCII";
                                    break;
                                case 0b11:
                                    protocolType = "BACnet SLAVE";
                                    isBacNetSlave = true;
                                    break;
                                default:
                                    protocolType = "Unknown";
                                    break;
                            }
                            (controls.Find($"ProtocolType", true)[0] as TextBox).Text = protocolType;

                            // RS485 biasing is shown only for IP modules and lives in bit 8
                            // (0x100) of STOP_BITS. Firmware 6.0 or later enables the checkbox and
                            // reflects that bit; earlier firmware unchecks and disables it. If
                            // STOP_BITS is blocked, the checkbox is left as it was.
                            if (isIpModule)
                            {
                                if (registers[$"STOP_BITS"].status == RegisterStatus.Unblocked)
                                {
                                    if (version >= new Version("6.0"))
                                    {
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked =
                                            ((ushort) registers["STOP_BITS"].value & 0x100) == 0x100; //bit 8 is rs485 biasing
                                    }
                                    else
                                    {
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                    }
                                    
                                }


                            }
                            // Both Modbus variants contain "Modbus", so RTU and ASCII enable the
                            // framing controls and load them from registers. Both BACnet variants
                            // disable the controls and show the fixed values 1, 8, None and 0.
                            if (protocolType.Contains("Modbus"))
                            {

                                (controls.Find($"stopbits", true)[0] as ComboBox).Enabled = true;
                                (controls.Find($"databits", true)[0] as ComboBox).Enabled = true;
                                (controls.Find($"parity", true)[0] as ComboBox).Enabled = true;
                                (controls.Find($"response", true)[0] as TextBox)
                                    .Enabled = true;

                                // The raw STOP_BITS value minus one selects the combo item,
                                // ignoring the biasing bit. So 1 gives index 0, 2 gives index 1,
                                // 0x101 gives index 0 and 0x102 gives index 1. Any other value
                                // leaves the selection unchanged.
                                if (registers[$"STOP_BITS"].status == RegisterStatus.Unblocked)
                                    switch ((ushort)registers["STOP_BITS"].value - 1)
                                    {
                                        case 0:
                                        case 1:
                                            (controls.Find($"stopbits", true)[0] as ComboBox)
                                                .SelectedIndex =
                                                (ushort)registers[$"STOP_BITS"].value - 1;
                                            break;
                                        case 0x100: //rs485 biasing, ignore this
                                            (controls.Find($"stopbits", true)[0] as ComboBox)
                                                .SelectedIndex = 0;
                                            break;
                                        case 0x101: //rs485 biasing, ignore this
                                            (controls.Find($"stopbits", true)[0] as ComboBox)
                                                .SelectedIndex = 1;
                                            break;
                                    }

                                // Data bits map to combo items by subtracting 7, so 7 selects
                                // index 0 and 8 selects index 1.
                                if (registers[$"DATA_BITS"].status == RegisterStatus.Unblocked)
                                    (controls.Find($"databits", true)[0] as ComboBox)
                                        .SelectedIndex =
                                        (ushort) registers[$"DATA_BITS"].value - 7;

                                // The parity register value is used directly as the combo index.
                                if (registers[$"PARITY_BITS"].status == RegisterStatus.Unblocked)
                                    (controls.Find($"parity", true)[0] as ComboBox)
                                        .SelectedIndex =
                                        (ushort) registers[$"PARITY_BITS"].value;

                                if (registers[$"RESPONSE_DELAY"].status == RegisterStatus.Unblocked)
                                    (controls.Find($"response", true)[0] as TextBox)
                                        .Text =
                                        ((ushort) registers[$"RESPONSE_DELAY"].value).ToString();
                            }
                            else
                            {
                                (controls.Find($"stopbits", true)[0] as ComboBox).Enabled = false;
                                (controls.Find($"databits", true)[0] as ComboBox).Enabled = false;
                                (controls.Find($"parity", true)[0] as ComboBox).Enabled = false;
                                (controls.Find($"response", true)[0] as TextBox)
                                    .Enabled = false;

                                (controls.Find($"stopbits", true)[0] as ComboBox).Text = "1";
                                (controls.Find($"databits", true)[0] as ComboBox).Text = "8";
                                (controls.Find($"parity", true)[0] as ComboBox).Text = "None";
                                (controls.Find($"response", true)[0] as TextBox)
                                    .Text = "0";
                            }
                        }
                        else
                        {
                            (controls.Find($"actualBaudrate", true)[0] as TextBox).Text =
                                ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                        }

                        // The BACnet device ID and the Modbus address are shown only for non-IP
                        // modules.
                        if (!isIpModule)
                        {
                            //bacnet ID
                            if ((int) registers[$"BACNET_DEVICE_ID_LO"].status == (int) RegisterStatus.Unblocked &&
                                registers[$"BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked)
                            {
                                // The 32-bit device ID is split over two 16-bit registers: HI
                                // shifted left by 16, plus LO. For example, HI 0x0001 and LO
                                // 0x0002 give 65538.
                                var registerValue = ((uint) ((ushort) registers[$"BACNET_DEVICE_ID_HI"].value << 16)) +
                                                    (ushort) registers[$"BACNET_DEVICE_ID_LO"].value;
                                // When both halves are 0xFFFF, the stored ID is not shown.
                                // Instead, a value is built by adding an address register to a
                                // fixed base that depends on isBacNetSlave. In this branch
                                // isIpModule is false, so both paths add ADDR_DIP_SWITCH, and in
                                // the else path the ternary's base is 826000.
                                if (registerValue == uint.MaxValue)
                                {
                                    if ( isBacNetSlave )   
                                        (controls.Find($"BacnetId", true)[0] as TextBox).Text =
                                            (826128 +(ushort) registers[$"ADDR_DIP_SWITCH"].value).ToString();
                                    else
                                        (controls.Find($"BacnetId", true)[0] as TextBox).Text =
                                            (((isBacNetSlave && isIpModule) ? 826126 : 826000) +(ushort) registers[isIpModule ? $"ADDR_DIP_BACNET" : $"ADDR_DIP_SWITCH"].value).ToString();
                                    
                                }
                                else
                                    (controls.Find($"BacnetId", true)[0] as TextBox).Text =
                                        registerValue.ToString();
                            }

                            //modbus address
                            (controls.Find($"ModbusAddress", true)[0] as TextBox)
                                .Text =
                                ((ushort) registers[$"ADDR_DIP_SWITCH"].value).ToString();
                        }

                        // The editable baud box shows the raw USER_BAUDRATE, while actualBaudrate
                        // above shows it multiplied by 10 for DIP code 0.
                        if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked)
                            (controls.Find($"baudrate", true)[0] as TextBox)
                                .Text =
                                ((ushort)registers["USER_BAUDRATE"].value).ToString();

                        // The same watchdog register and textbox as on the outputs page, refreshed
                        // here for an Unblocked register.
                        if (registers["WATCHDOG-AO"].status == RegisterStatus.Unblocked)
                            (controls.Find($"watchdog", true)[0] as TextBox)
                                .Text =
                                ((ushort) registers["WATCHDOG-AO"].value).ToString();


                        //firmware version
                        rev = ((ushort) registers[$"MODULE_TYPE_VERSION"].value & 0xff00) >> 8;
                        (controls.Find($"FirmwareVersion", true)[0] as Label)
                            .Text = $"{rev / 10}.{rev % 10}";

                        //hardware version
                        if (version >= new Version("5.6"))
                        {
                            // Hardware version is read only from firmware 5.6 on. Like the
                            // firmware revision, it holds major and minor as tens and units, so 12
                            // shows as "1.2".
                            var hwVer = ((ushort) registers["HARDWARE_VERSION"].value);
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = $"{hwVer / 10}.{hwVer % 10}";
                        } else
                        {
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                        }


                        //serial stats
                        (controls.Find($"RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text =
                            ((uint) registers[$"RECEIVED_FRAMES_COUNTER"].value).ToString();
                        (controls.Find($"ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text =
                            ((uint) registers[$"ERROR_FRAMES_COUNTER"].value).ToString();
                        (controls.Find($"TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text =
                            ((uint) registers[$"TRANSMITTED_FRAME_COUNTER"].value).ToString();

                        // Uptime in seconds is split across two 16-bit registers: HI shifted left
                        // by 16, plus LO. For example, HI 1 and LO 0 give 65536 seconds, which
                        // TimeSpan prints as "18:12:16". A day or more gets a day prefix, such as
                        // "1.02:00:00".
                        var seconds = ((uint) ((ushort) registers[$"LIVE_TIME_HI"].value << 16)) +
                                      (ushort) registers[$"LIVE_TIME_LO"].value;
                        var time = TimeSpan.FromSeconds(seconds);
                        (controls.Find($"LIVE_TIME", true)[0] as TextBox).Text = time.ToString();
                        break;
                }
            }
            else
            {
                // In the BACnet map the firmware version is a value whose text must parse as a
                // Version with at least major and minor parts, such as "5.6". Any other text makes
                // the constructor throw before this branch touches any control.
                var firmware = registers["FIRMWARE-VERSION"].value.ToString();
                var version = new Version(firmware);

                // Same page numbering as the Modbus-style branch, but each value comes from its
                // own register and is converted from text rather than unpacked from bits.
                switch (pageId)
                {
                    //inputs page in serial configurator
                    case 0:
                        // Control names stay zero-based, while every BACnet register key here uses
                        // i + 1. The state LED lights for any dry-contact text other than "0".
                        for (byte i = 0; i < noOfUI; i++)
                        {

                            // set universal input custom input enabled on only if firmware supports it
                            (controls.Find($"UCI{(i + 1)}", true)[0] as TextBox).ReadOnly = !(version >= new Version("5.0"));

                            // The custom range is converted to float and shown with one decimal,
                            // so 4 becomes "4.0". Nothing is written for older firmware or a
                            // blocked register.
                            if (version >= new Version("5.0") && registers[$"UCI{(i + 1)}"].status == RegisterStatus.Unblocked)
                            {
                                var customRange = Convert.ToSingle(registers[$"UCI{(i + 1)}"].value);
                                (controls.Find($"UCI{(i + 1)}", true)[0] as TextBox).Text = customRange.ToString("0.0");
                            }


                            (controls.Find($"UI{i}State", true)[0] as LED).Active =
                                (registers[$"UI{i+1}_DRY_CONTACT"].value.ToString() == "0" ? false : true);

                            string univeralInputValue;
                            ushort universalInputType;
                            // The configuration label is refreshed only for an Unblocked register.
                            // It uses the BACnet sensor table and falls back to the unknown-sensor
                            // text for unlisted types.
                            if (registers[$"UI{i + 1}_TEMP_CFG"].status == RegisterStatus.Unblocked)
                            {
                                // The value goes through ToString and Convert.ToUInt16, so it must
                                // read as an integer from 0 to 65535.
                                universalInputType = Convert.ToUInt16(registers[$"UI{i + 1}_TEMP_CFG"].value.ToString())  ;                              
                                (controls.Find($"UI{i}CfgLbl", true)[0] as Label).Text =
                                    UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(universalInputType) ?
                                    UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[universalInputType] : 
                                    UIConfig.SensorTypes.UnknownSensor;
                            }
                            
                            // Each input has one present value. The units register decides which
                            // of the three labels receives it and which show "N/A".
                            univeralInputValue = registers[$"UI{i + 1}"].value.ToString();
                            var universalInputUnits = Convert.ToUInt16(registers[$"UI{i + 1}_UNITS"].value.ToString());
                            // Unit 4 sends the value to the resistance label, 124 to the voltage
                            // label, and 62 or 64 to the temperature label with a unit text from
                            // the helper. Any other units code matches no inner case, so all three
                            // labels keep their previous text.
                            switch (universalInputUnits)
                            {
                                case 4: //Ohm - resistance, no temperature
                                    (controls.Find($"UI{i}Resistance", true)[0] as Label).Text =
                                        $"{univeralInputValue} Ω";
                                    (controls.Find($"UI{i}Temperature", true)[0] as Label).Text = $"N/A";
                                    (controls.Find($"UI{i}Voltage", true)[0] as Label).Text = $"N/A";
                                    break;
                                case 124: //milivolt, no temperature or resistance
                                    (controls.Find($"UI{i}Voltage", true)[0] as Label).Text =
                                                        univeralInputValue + " mV";
                                    (controls.Find($"UI{i}Resistance", true)[0] as Label).Text = $"N/A";
                                    (controls.Find($"UI{i}Temperature", true)[0] as Label).Text = $"N/A";
                                    break;

                                default: //temperature units - and also no resistance
                                    switch (universalInputUnits)
                                    {
                                        case 62:
                                        case 64: 
                                            // Only these two codes reach the helper, and its
                                            // result is printed after the unconverted value text.
                                            var temperatureUnit = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromUnits(universalInputUnits);
                                            (controls.Find($"UI{i}Temperature", true)[0] as Label).Text =
                                                $"{univeralInputValue} {temperatureUnit}";
                                            (controls.Find($"UI{i}Resistance", true)[0] as Label).Text = $"N/A";
                                            (controls.Find($"UI{i}Voltage", true)[0] as Label).Text = $"N/A";
                                            break;
                                    }
                                    break;
                            }

                            // The filter value is copied as text, without the unsigned unbox used
                            // in the Modbus-style branch.
                            if (registers[$"UI{i + 1}_FILTER_CFG"].status == RegisterStatus.Unblocked)
                                (controls.Find($"UI{i}Filter", true)[0] as TextBox).Text =
                                    registers[$"UI{i + 1}_FILTER_CFG"].value.ToString();

                            // Resolution has a register per input here: "1" selects 12-bit and "2"
                            // selects 16-bit. Any other text, or a blocked register, leaves both
                            // radio buttons unchanged.
                            if (registers[$"UI{i + 1}_RESOLUTION"].status == RegisterStatus.Unblocked)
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

                        break;

                    //outputs page in serial configurator
                    case 1:
                        // Same labels as the Modbus-style branch, but indexed by the configuration
                        // value minus one, so 1 shows "0-10V" and 6 shows "PWM 0.01Hz".
                        var types = new[] {"0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz"};
                        for (byte i = 0; i < noOfAO; i++)
                        {

                            // set analog input custom input enabled on only if firmware supports it
                            (controls.Find($"ACI{(i + 1)}", true)[0] as TextBox).ReadOnly = !(version >= new Version("5.0"));

                            // Same gating and one-decimal float display as the custom range on the
                            // inputs page.
                            if (version >= new Version("5.0") && registers[$"ACI{(i + 1)}"].status == RegisterStatus.Unblocked)
                            {
                                var customRange = Convert.ToSingle(registers[$"ACI{(i + 1)}"].value);
                                (controls.Find($"ACI{(i + 1)}", true)[0] as TextBox).Text = customRange.ToString("0.0");
                            }

                            // This map has no packed flag register, so the state checkbox is
                            // derived from the output value: any value above 0 checks it. The
                            // value textbox below reads the same register.
                            if (registers[$"AO{i + 1}_VALUE"].status == RegisterStatus.Unblocked)
                                (controls.Find($"AO{i}State", true)[0] as CheckBox).Checked =
                                    Convert.ToUInt16(registers[$"AO{i + 1}_VALUE"].value) > 0 ? true : false;

                            // The power-up state is derived the same way: a power-up value above 0
                            // checks the default-state box.
                            if (registers[$"AO{i + 1}_VALUE_ONPOWERUP"].status ==
                                RegisterStatus.Unblocked)
                                (controls.Find($"AO{i}DefState", true)[0] as CheckBox).Checked =
                                    Convert.ToUInt16(registers[$"AO{i + 1}_VALUE_ONPOWERUP"].value) > 0
                                        ? true
                                        : false;

                            if (registers[$"AO{i + 1}_VALUE"].status == RegisterStatus.Unblocked)
                                (controls.Find($"AO{i}Value", true)[0] as TextBox)
                                    .Text = registers[$"AO{i + 1}_VALUE"].value.ToString();

                            if (registers[$"AO{i + 1}_VALUE_ONPOWERUP"].status == RegisterStatus.Unblocked)
                                (controls.Find($"AO{i}DefValue", true)[0] as TextBox).Text =
                                    registers[$"AO{i + 1}_VALUE_ONPOWERUP"].value.ToString();

                            // The configuration label is written only for an Unblocked register.
                            // The hand label that follows is always given true as its hand flag,
                            // with the value from AO{i + 1}_HAND_VALUE.
                            if (registers[$"AO{i + 1}_CFG"].status == RegisterStatus.Unblocked)
                                (controls.Find($"AO{i}CfgLbl", true)[0] as Label).Text = types[
                                    Convert.ToUInt16(registers[$"AO{i + 1}_CFG"].value.ToString()) - 1];

                            (controls.Find($"AO{i}HandState", true)[0] as Widgets.Components.AnalogHandLabel).setState(Convert.ToUInt16(registers[$"AO{i + 1}_HAND_VALUE"].value.ToString()) ,true);
                        }

                        // The watchdog text is copied as is.
                        if (registers[$"WATCHDOG-AO"].status == RegisterStatus.Unblocked)
                            (controls.Find($"watchdog", true)[0] as TextBox)
                                .Text =
                                registers[$"WATCHDOG-AO"].value.ToString();
                        break;

                    //rs page
                    case 2:


                        // Firmware 5.6 or later unlocks the baud setting and shows live
                        // communication data. Older firmware fills the same controls with "Not
                        // supported by this firmware" and makes them read-only or disabled.
                        if (version >= new Version("5.6"))
                        {
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;
                            (controls.Find("baudrateBacnet", true)[0] as TextBox).Text =
                                registers["BAUDRATE"].value.ToString();
                            // baudrateBacnet shows BAUDRATE unconditionally, while the editable
                            // USER_BAUDRATE box is filled only for an Unblocked register. The
                            // hardware version that follows is formatted with one decimal, and any
                            // comma is replaced by a dot, so a culture with comma decimals still
                            // shows "1.2".
                            if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked)
                                (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text =
                                    registers["USER_BAUDRATE"].value.ToString();


                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = (Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0")).Replace(',', '.');
                            // Serial modules show frame counters from the BACnet-named registers
                            // in the same textboxes the Modbus-style branch uses, plus a count of
                            // valid frames not meant for this device. IP modules instead unlock
                            // and load their network settings.
                            if (!isIpModule)
                            {
                                (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;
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

                                // Each network field is loaded only from an Unblocked register. A
                                // blocked one keeps its current text, which is still copied below.
                                if (registers["IP"].status == RegisterStatus.Unblocked)
                                    (controls.Find("IP", true)[0] as TextBox).Text = registers["IP"].value.ToString();
                                if (registers["MASK"].status == RegisterStatus.Unblocked)
                                    (controls.Find("MASK", true)[0] as TextBox).Text = registers["MASK"].value.ToString();
                                if (registers["GATEWAY"].status == RegisterStatus.Unblocked)
                                    (controls.Find("GATEWAY", true)[0] as TextBox).Text =
                                        registers["GATEWAY"].value.ToString();
                                if (registers["HTTP_PORT"].status == RegisterStatus.Unblocked)
                                    (controls.Find("HTTP_PORT", true)[0] as TextBox).Text =
                                        registers["HTTP_PORT"].value.ToString();
                                if (registers["UDP_PORT"].status == RegisterStatus.Unblocked)
                                    (controls.Find("UDP_PORT", true)[0] as TextBox).Text =
                                        registers["UDP_PORT"].value.ToString();
                                // Biasing is checked when the value's text is "true" in any letter
                                // case; any other text unchecks it.
                                if (registers["RS485_BIASING"].status == RegisterStatus.Unblocked)
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked =
                                        (registers["RS485_BIASING"].value.ToString().ToLower().Equals("true") ? true : false);

                                // After the textboxes are filled, their texts are copied into
                                // bacnetSpecialRegisters under short keys: IP, SN from MASK, GW
                                // from GATEWAY, HP from HTTP_PORT and BP from UDP_PORT. Each entry
                                // is read into reg, its value replaced, then assigned back under
                                // the same key. Because this runs after the loads above, it picks
                                // up the values just read, or the previous text for any blocked
                                // register.
                                var reg = bacnetSpecialRegisters["IP"];
                                reg.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                bacnetSpecialRegisters["IP"] = reg;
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
                            (controls.Find("baudrateBacnet", true)[0] as TextBox).Text =
                                "Not supported by this firmware";
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text =
                                "Not supported by this firmware";
                            (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text =
                                "Not supported by this firmware";
                            // The older-firmware path follows the same split. Serial modules get
                            // placeholder counters, and IP modules get read-only network fields
                            // with placeholder text and an unchecked, disabled biasing box.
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

                                (controls.Find("IP", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("MASK", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("GATEWAY", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("UDP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                            }

                        }

                        var time = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                        (controls.Find($"LIVE_TIME", true)[0] as TextBox).Text = time.ToString();

                        (controls.Find($"FirmwareVersion", true)[0] as Label).Text =
                            registers["FIRMWARE-VERSION"].value.ToString();
                        break;
                }
            }

            // Cleared only after the selected page has been fully written.
            silentUpdate = false;
        }
    }
}
