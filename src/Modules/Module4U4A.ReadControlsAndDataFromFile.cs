/*
 * Moves Module4U4A settings between the named register map and the WinForms controls of the
 * configuration pages, in both directions. readControls acts only on non-BACnet modules. It parses
 * text boxes, radio buttons, check boxes and combo boxes into register values, and packs
 * per-channel booleans into flag words where bit i stands for channel i.
 * updateControlsWithDataFromFile fills one page from the registers. When the data's origin (Modbus
 * device or not) differs from the module's protocol, it first converts the affected registers in
 * place and marks them Changed. Controls are found by names built from zero-based indexes while
 * registers use one-based indexes, so UI0Filter pairs with UI1_FILTER_CFG.
 */
using System;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class Module4U4A : Module
    {
        /// <summary>
        /// Copies the current control contents back into registers; on a BACnet module nothing
        /// happens. Only value is set here and status is left as it was, unlike the conversions in
        /// updateControlsWithDataFromFile, which also mark registers Changed. Every Find(...)[0]
        /// expects the named control to exist; a missing one throws IndexOutOfRangeException.
        /// </summary>
        protected override void readControls()
        {
            if (!isBacnetModule)
            {
                // Find with searchAllChildren true looks through nested containers, so the named
                // controls may sit inside panels or tab pages.
                var controls = getControls().Controls;
                Reg r;
                // The resolution flag word is built in the loop: bit i is set when input i has its
                // 16-bit radio checked. For example, inputs 0 and 2 checked give 0b101 = 5.
                ushort bits = 0;
                // value carries the parsed serial settings; flags and flagsd collect the output
                // state bits and the power-up state bits.
                ushort value, flags, flagsd;

                for (byte i = 0; i < noOfUI; i++)
                {
                    r = registers[string.Format("UI{0}_FILTER_CFG", i + 1)];
                    ushort temp = 0;
                    // ushort.TryParse leaves temp at 0 when the text is empty, non-numeric,
                    // negative or above 65535, so such input writes 0 to the filter register.
                    ushort.TryParse(((TextBox)controls.Find(string.Format("UI{0}Filter", (object)i), true)[0]).Text,
                        out temp);
                    r.value = temp;
                    registers[string.Format("UI{0}_FILTER_CFG", i + 1)] = r;
                    // Only the 16-bit radio is read; when it is unchecked, bit i stays clear,
                    // which the loading code shows as the 12-bit radio.
                    if (((RadioButton)controls.Find(string.Format("UI{0}Resolution16", (object)i), true)[0]).Checked)
                    {
                        bits |= (ushort)(1 << i);
                    }
                }

                // The flag word replaces the whole register value after all inputs are read, so
                // bits at or above noOfUI end up 0.
                r = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                r.value = bits;
                registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = r;

                flags = 0;
                flagsd = 0;
                // For each output, the State check box sets bit i of flags and the Value text goes
                // to AO(i+1)_VALUE. The DefState check box sets bit i of flagsd and the DefValue
                // text goes to AO(i+1)_VALUE_ONPOWERUP; unparsable text writes 0.
                for (byte i = 0; i < noOfAO; i++)
                {
                    if (((CheckBox)controls.Find(string.Format("AO{0}State", (object)i), true)[0]).Checked)
                    {
                        flags |= (ushort)(1 << i);
                    }
                    r = registers[string.Format("AO{0}_VALUE", (object)(i + 1))];
                    ushort temp = 0;
                    ushort.TryParse(((TextBox)controls.Find(string.Format("AO{0}Value", (object)i), true)[0]).Text,
                        out temp);
                    r.value = temp;
                    registers[string.Format("AO{0}_VALUE", (object)(i + 1))] = r;

                    if (((CheckBox)controls.Find(string.Format("AO{0}DefState", (object)i), true)[0]).Checked)
                    {
                        flagsd |= (ushort)(1 << i);
                    }
                    r = registers[string.Format("AO{0}_VALUE_ONPOWERUP", (object)(i + 1))];
                    temp = 0;
                    ushort.TryParse(((TextBox)controls.Find(string.Format("AO{0}DefValue", (object)i), true)[0]).Text,
                        out temp);
                    r.value = temp;
                    registers[string.Format("AO{0}_VALUE_ONPOWERUP", (object)(i + 1))] = r;
                }

                // Both output flag words are written only after the loop. For example, outputs at
                // index 1 and 3 checked give 0b1010 = 10.
                r = registers["ANALOG_OUTPUT_FLAG"];
                r.value = flags;
                registers["ANALOG_OUTPUT_FLAG"] = r;

                r = registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"];
                r.value = flagsd;
                registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"] = r;

                // The baud text is stored as typed, with no scaling; an unparsable entry stores 0.
                r = registers["USER_BAUDRATE"];
                value = 0;
                ushort.TryParse(((TextBox)controls.Find("baudrate", true)[0]).Text,
                    out value);
                r.value = value;
                registers["USER_BAUDRATE"] = r;

                r = registers["STOP_BITS"];
                // The selected index plus 1 is ORed with bit 8 (0x100) kept from the previous
                // value. For example, a previous value of 0x101 and index 1 give 2 | 0x100 =
                // 0x102. Convert.ToUInt16 returns 0 for a null value, in which case only index + 1
                // remains.
                r.value = (ushort)((((ComboBox)controls.Find("stopbits", true)[0]).SelectedIndex + 1) | (Convert.ToUInt16(r.value) & 0x100));
                registers["STOP_BITS"] = r;

                r = registers["DATA_BITS"];
                // Index 0 stores 7 and index 1 stores 8; the serial page subtracts 7 when loading.
                // With no selection, SelectedIndex is -1 and 6 is stored.
                r.value = (ushort)(((ComboBox)controls.Find("databits", true)[0]).SelectedIndex + 7);
                registers["DATA_BITS"] = r;

                r = registers["PARITY_BITS"];
                // The parity index is stored unchanged, so the combo box order must match the
                // register encoding.
                r.value = (ushort)((ComboBox)controls.Find("parity", true)[0]).SelectedIndex;
                registers["PARITY_BITS"] = r;

                // Response delay and the watchdog follow the baud pattern: parse the text, use 0
                // on failure, store the result.
                r = registers["RESPONSE_DELAY"];
                value = 0;
                ushort.TryParse(((TextBox)controls.Find("response", true)[0]).Text,
                    out value);
                r.value = value;
                registers["RESPONSE_DELAY"] = r;

                r = registers["WATCHDOG-AO"];
                value = 0;
                ushort.TryParse(((TextBox)controls.Find("watchdog", true)[0]).Text,
                    out value);
                r.value = value;
                registers["WATCHDOG-AO"] = r;
            }
        }

        /// <summary>
        /// Fills the controls of one page from the registers: page 0 for universal inputs, 1 for
        /// analog outputs, 2 for serial and, on non-BACnet modules, 3 for the IP special registers.
        /// Other pages change nothing. A non-BACnet module converts data that did not come from a
        /// Modbus device, and a BACnet module converts data that did. Each conversion rewrites the
        /// stored register, so it assumes the registers are still in their loaded form; running the
        /// same page again before reloading would convert them a second time.
        /// </summary>
        protected override void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page)
        {
            // silentUpdate is cleared in the finally block at the end of the method, also for the
            // cases that return early.
            silentUpdate = true;
            // The finally block also runs when a lookup throws, for example when Find returns no
            // control and [0] fails, so silentUpdate does not stay set after an exception.
            try
            {
            var controls = getControls().Controls;
            if (!isBacnetModule)
            {
                // Each case returns rather than breaks; the finally block still runs.
                switch (page)
                {
                    case 0: //Universal input
                        // Data not from a Modbus device carries one UIn_RESOLUTION register per
                        // input, where 2 means 16-bit. These are folded into the flag word; for
                        // example, UI1 and UI3 equal to 2 give 0b101 = 5.
                        if (!fileLoadedFromModbusDevice)
                        {
                            ushort resolutionValue = 0;
                            for (byte i = 1; i <= noOfUI; i++)
                            {
                                if (Convert.ToUInt16(registers[string.Format("UI{0}_RESOLUTION", i)].value) == 2)
                                {
                                    resolutionValue |= (ushort)(1 << (i - 1));
                                }
                            }
                            var universalInputResolutionFlagRegister = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                            universalInputResolutionFlagRegister.value = resolutionValue;
                            universalInputResolutionFlagRegister.status = RegisterStatus.Changed;
                            registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = universalInputResolutionFlagRegister;
                        }
                        // For each input: convert the sensor config when needed, then show its
                        // sensor name, temperature, filter setting and resolution.
                        for (byte i = 0; i < noOfUI; i++)
                        {
                            ushort temp = Convert.ToUInt16(registers[string.Format("UI{0}_TEMP_CFG", (i + 1))].value.ToString());
                            if (!fileLoadedFromModbusDevice)
                            {
                                var regUi = registers[string.Format("UI{0}_TEMP_CFG", (i + 1))];
                                // ConvertBacnetUICfgToModbus turns the config into Modbus form;
                                // the result is written back to the register and marked Changed.
                                temp = ConvertBacnetUICfgToModbus(temp);
                                regUi.value = temp;
                                regUi.status = RegisterStatus.Changed;
                                registers[string.Format("UI{0}_TEMP_CFG", (i + 1))] = regUi;
                            }
                            // Only the low seven bits (mask 127) select the sensor, so a config of
                            // 0x85 looks up 5, and an unknown code shows UnknownSensor. The
                            // temperature label shows the register value divided by 10; for
                            // example, 235 shows 23.5 followed by the unit, and a null value shows
                            // 0.
                            int regValue = Convert.ToUInt16(registers[string.Format("UI{0}_TEMP_CFG", (i + 1))].value.ToString()) & 127;
                            ((Label)controls.Find(string.Format("UI{0}CfgLbl", (object)i), true)[0]).Text = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(regValue) ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[regValue] : UIConfig.SensorTypes.UnknownSensor;
                            // The unit for input i is recomputed from the masked code, with the
                            // previous unit passed in as the second argument.
                            universalInputTemperatureUnits[i] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(regValue, universalInputTemperatureUnits[i]);
                            ((Label)controls.Find(string.Format("UI{0}Temperature", (object)i), true)[0]).Text = string.Format("{0} {1}", (short)(registers[string.Format("UI{0}_TEMP", (i))].value ?? (short)0) / 10d, universalInputTemperatureUnits[i]);
                            ((TextBox)controls.Find(string.Format("UI{0}Filter", (object)i), true)[0]).Text = registers[string.Format("UI{0}_FILTER_CFG", (i + 1))].value.ToString();
                            // Bit i of the flag word picks the radio pair; both radios are set
                            // explicitly, so neither keeps a stale state.
                            if (Convert.ToBoolean(Convert.ToUInt16(registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value.ToString()) & (1 << i)))
                            {
                                ((RadioButton)controls.Find(string.Format("UI{0}Resolution12", (object)i), true)[0]).Checked = false;
                                ((RadioButton)controls.Find(string.Format("UI{0}Resolution16", (object)i), true)[0]).Checked = true;
                            }
                            else
                            {
                                ((RadioButton)controls.Find(string.Format("UI{0}Resolution12", (object)i), true)[0]).Checked = true;
                                ((RadioButton)controls.Find(string.Format("UI{0}Resolution16", (object)i), true)[0]).Checked = false;
                            }
                        }

                        // Keys are copied into a new list, so the loop works on a snapshot of
                        // specialRegisters. Entries with a null value are skipped and only TextBox
                        // controls receive text; every key must have a control of that name, or
                        // [0] throws.
                        foreach (var k in new System.Collections.Generic.List<string>(specialRegisters.Keys))
                        {
                            if (specialRegisters[k].value == null)
                            {
                                continue;
                            }
                            if (controls.Find(k, true)[0] is TextBox)
                                ((TextBox)controls.Find(k, true)[0]).Text = specialRegisters[k].value.ToString();
                        }

                        return;
                    case 1: //Analog output
                        // Output config codes index this table: 0 shows "0-10V" and 3 shows "PWM
                        // 100Hz". The BACnet branch indexes with code minus 1, which is why the
                        // config is shifted by 1 between the two forms.
                        string[] outputTypes = { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };
                        // The output flag words are rebuilt from the values: an output whose value
                        // is above 0 gets its bit. For example, AO1_VALUE 0 and AO2_VALUE 500 give
                        // flags 0b10 = 2. The power-up word is built the same way from the
                        // _VALUE_ONPOWERUP registers.
                        if (!fileLoadedFromModbusDevice)
                        {
                            ushort flags = 0;
                            ushort flagsd = 0;
                            for (byte i = 1; i <= noOfAO; i++)
                            {
                                if (Convert.ToUInt16(registers[string.Format("AO{0}_VALUE", (object)i)].value) > 0)
                                {
                                    flags |= (ushort)(1 << (i - 1));
                                }
                                if (Convert.ToUInt16(registers["AO" + i + "_VALUE_ONPOWERUP"].value) > 0)
                                {
                                    flagsd |= (ushort)(1 << (i - 1));
                                }
                            }
                            var reg = registers["ANALOG_OUTPUT_FLAG"];
                            reg.value = flags;
                            reg.status = RegisterStatus.Changed;
                            registers["ANALOG_OUTPUT_FLAG"] = reg;
                            var reg1 = registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"];
                            reg1.value = flagsd;
                            reg1.status = RegisterStatus.Changed;
                            registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"] = reg1;
                        }
                        // State and DefState check boxes read bit i of the two flag words, and the
                        // value text boxes show the one-based AO registers. After the loop, the
                        // watchdog text box shows WATCHDOG-AO.
                        for (byte i = 0; i < noOfAO; i++)
                        {
                            ((CheckBox)controls.Find(string.Format("AO{0}State", (object)i), true)[0]).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["ANALOG_OUTPUT_FLAG"].value.ToString()) & (1 << i));
                            ((TextBox)controls.Find(string.Format("AO{0}Value", (object)i), true)[0]).Text = registers[string.Format("AO{0}_VALUE", (i + 1))].value.ToString();
                            ((CheckBox)controls.Find(string.Format("AO{0}DefState", (object)i), true)[0]).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].value.ToString()) & (1 << i));
                            ((TextBox)controls.Find(string.Format("AO{0}DefValue", (object)i), true)[0]).Text = registers[string.Format("AO{0}_VALUE_ONPOWERUP", (i + 1))].value.ToString();
                            if (!fileLoadedFromModbusDevice)
                            {
                                var aoCfg = registers[string.Format("AO{0}_CFG", (i + 1))];
                                var tempValue = Convert.ToUInt16(aoCfg.value.ToString());
                                // The BACnet form is one higher, so subtracting 1 gives the Modbus
                                // code; for example, 2 becomes 1 and shows "PWM 1Hz". The label
                                // below masks the code with 7 before indexing the table.
                                tempValue -= 1;
                                aoCfg.value = tempValue;
                                aoCfg.status = RegisterStatus.Changed;
                                registers[string.Format("AO{0}_CFG", i + 1)] = aoCfg;
                            }

                            ((Label)controls.Find((string.Format("AO{0}CfgLbl", (object)i)), true)[0]).Text = outputTypes[Convert.ToUInt16(registers[string.Format("AO{0}_CFG", (i + 1))].value.ToString()) & 7];
                        }

                        ((TextBox)controls.Find("watchdog", true)[0]).Text = registers["WATCHDOG-AO"].value.ToString();

                        foreach (var k in new System.Collections.Generic.List<string>(specialRegisters.Keys))
                        {
                            if (specialRegisters[k].value == null)
                            {
                                continue;
                            }
                            if (controls.Find(k, true)[0] is TextBox)
                                ((TextBox)controls.Find(k, true)[0]).Text = specialRegisters[k].value.ToString();
                        }
                        return;
                    case 2: //Serial
                        // With Modbus data, the serial controls are enabled and loaded as the
                        // inverse of readControls. The stop-bits index is the low byte of
                        // STOP_BITS minus 1 (0x102 gives 1), data bits is the value minus 7 (8
                        // gives 1), and parity is used as stored. Otherwise the controls are
                        // disabled and show fixed defaults, with BacnetId set to 826000.
                        if (fileLoadedFromModbusDevice)
                        {
                            ((ComboBox)controls.Find("stopbits", true)[0]).Enabled = true;
                            ((ComboBox)controls.Find("databits", true)[0]).Enabled = true;
                            ((ComboBox)controls.Find("parity", true)[0]).Enabled = true;
                            ((TextBox)controls.Find("response", true)[0]).Enabled = true;

                            ((ComboBox)controls.Find("stopbits", true)[0]).SelectedIndex = (Convert.ToUInt16(registers["STOP_BITS"].value.ToString()) & 0xFF) - 1;
                            ((ComboBox)controls.Find("databits", true)[0]).SelectedIndex = Convert.ToUInt16(registers["DATA_BITS"].value.ToString()) - 7;
                            ((ComboBox)controls.Find("parity", true)[0]).SelectedIndex = Convert.ToUInt16(registers["PARITY_BITS"].value.ToString());
                            ((TextBox)controls.Find("response", true)[0]).Text = registers["RESPONSE_DELAY"].value.ToString();

                            // The device id uses the HI word as the upper 16 bits and the LO word
                            // as the lower 16; for example, HI 1 and LO 5 give 65541. Both words
                            // at 0xFFFF give 0xFFFFFFFF, which switches to an id built from a base
                            // plus a DIP register.
                            var deviceId = (uint)(Convert.ToUInt16(registers["BACNET_DEVICE_ID_HI"].value) << 16) + Convert.ToUInt16(registers["BACNET_DEVICE_ID_LO"].value);
                            if (deviceId == 0xFFFFFFFF)
                            {
                                // A serial BACnet slave shows 826128 plus ADDR_DIP_SWITCH; for
                                // example, DIP 5 gives 826133. An IP slave uses 826126 plus
                                // ADDR_DIP_BACNET. Any other module uses 826000 plus
                                // ADDR_DIP_BACNET on IP modules, or plus ADDR_DIP_SWITCH
                                // otherwise.
                                if (isBacNetSlave && !isIpModule)
                                        ((TextBox) controls.Find("BacnetId", true)[0]).
                                            Text =
                                        (826128 +
                                         Convert.ToUInt16(
                                             registers["ADDR_DIP_SWITCH"].value.ToString()))
                                        .ToString();
                                    else
                                        ((TextBox) controls.Find("BacnetId",
                                            true)[0])
                                            .Text =
                                        (((isBacNetSlave && isIpModule) ? 826126 : 826000) +
                                         Convert.ToUInt16(
                                             registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value.ToString()))
                                            .ToString();
                            }
                            else ((TextBox)controls.Find("BacnetId", true)[0]).Text = deviceId.ToString();
                        }
                        else
                        {
                            ((ComboBox)controls.Find("stopbits", true)[0]).Enabled = false;
                            ((ComboBox)controls.Find("databits", true)[0]).Enabled = false;
                            ((ComboBox)controls.Find("parity", true)[0]).Enabled = false;
                            ((TextBox)controls.Find("response", true)[0]).Enabled = false;

                            ((ComboBox)controls.Find("stopbits", true)[0]).Text = "1";
                            ((ComboBox)controls.Find("databits", true)[0]).Text = "8";
                            ((ComboBox)controls.Find("parity", true)[0]).Text = "None";
                            ((TextBox)controls.Find("response", true)[0]).Text = "0";

                            ((TextBox)controls.Find("BacnetId", true)[0]).Text = "826000";
                        }
                        // Baud data not from a Modbus device is divided by 10 and stored back; for
                        // example, 1152 becomes 115, with integer division dropping the remainder.
                        // The BACnet branch multiplies by 10 for the reverse direction.
                        int value = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());
                        if (!fileLoadedFromModbusDevice)
                        {
                            value = value / 10;
                            var baudrateRegister = registers["USER_BAUDRATE"];
                            baudrateRegister.value = value;
                            baudrateRegister.status = RegisterStatus.Changed;
                            registers["USER_BAUDRATE"] = baudrateRegister;
                        }
                        ((TextBox)controls.Find("baudrate", true)[0]).Text = registers["USER_BAUDRATE"].value.ToString();
                        return;
                    // Only IP modules fill page 3; on other modules this case leaves the controls
                    // untouched.
                    case 3:
                        if (isIpModule)
                        {
                            foreach (var k in new System.Collections.Generic.List<string>(specialRegisters.Keys))
                            {
                                if (specialRegisters[k].value == null)
                                {
                                    continue;
                                }
                                // Controls named UCI… and ACI… are skipped here; the BACnet input
                                // and output pages fill those boxes.
                                if (k.StartsWith("UCI") || k.StartsWith("ACI")) continue;
                                if (controls.Find(k, true)[0] is TextBox)
                                {
                                    ((TextBox)controls.Find(k, true)[0]).Text = specialRegisters[k].value.ToString();
                                }
                                else
                                {
                                    // A check box is ticked only when the value's text is exactly
                                    // "1"; controls of any other type are left alone.
                                    if (controls.Find(k, true)[0] is CheckBox)
                                    {
                                        ((CheckBox)controls.Find(k, true)[0]).Checked = specialRegisters[k].value.ToString().Equals("1") ? true : false;
                                    }
                                }
                            }

                            // For data not from a Modbus device, the MP, CT and RT text boxes are
                            // overwritten with 502, 1000 and 1000, replacing whatever the loop
                            // above put there.
                            if (!fileLoadedFromModbusDevice)
                            {
                                if (controls.Find("MP", true)[0] is TextBox) ((TextBox)controls.Find("MP", true)[0]).Text = "502";
                                if (controls.Find("CT", true)[0] is TextBox) ((TextBox)controls.Find("CT", true)[0]).Text = "1000";
                                if (controls.Find("RT", true)[0] is TextBox) ((TextBox)controls.Find("RT", true)[0]).Text = "1000";

                            }
                        }
                        return;
                }
            }
            else
            {
                // The BACnet branch converts in the opposite direction: registers read from a
                // Modbus device are changed to BACnet form.
                switch (page)
                {
                    case 0: //Universal input
                        for (byte i = 0; i < noOfUI; i++)
                        {
                            ushort tempValue = Convert.ToUInt16(registers[string.Format("UI{0}_TEMP_CFG", (i + 1))].value.ToString());
                            // Modbus data is turned into the BACnet config with
                            // ConvertModbusUICfgToBacnet, stored and marked Changed. Unlike the
                            // Modbus branch, the sensor lookup below uses the whole value with no
                            // mask.
                            if (fileLoadedFromModbusDevice)
                            {
                                var regUi = registers[string.Format("UI{0}_TEMP_CFG", (i + 1))];
                                tempValue = ConvertModbusUICfgToBacnet(tempValue);
                                regUi.value = tempValue;
                                regUi.status = RegisterStatus.Changed;
                                registers[string.Format("UI{0}_TEMP_CFG", (i + 1))] = regUi;
                            }
                            ((Label)controls.Find(string.Format("UI{0}CfgLbl", (object)i), true)[0]).Text = UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(tempValue) ? UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[tempValue] : UIConfig.SensorTypes.UnknownSensor;
                            // The temperature label always shows 0 with the unit, not a register
                            // reading.
                            universalInputTemperatureUnits[i] = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromRegisterValue(tempValue, universalInputTemperatureUnits[i]);
                            ((Label)controls.Find(string.Format("UI{0}Temperature", (object)i), true)[0]).Text = "0 " + universalInputTemperatureUnits[i];
                            ((TextBox)controls.Find(string.Format("UI{0}Filter", (object)i), true)[0]).Text = registers[string.Format("UI{0}_FILTER_CFG", (i + 1))].value.ToString();

                            // UCIn is shown with one decimal in the current culture's format; for
                            // example, 2.5 shows "2.5" and 3 shows "3.0". Convert.ToSingle turns a
                            // null value into 0.
                            if (!fileLoadedFromModbusDevice)
                            {
                                float temp = Convert.ToSingle(registers[string.Format("UCI{0}", (i + 1))].value);
                                ((TextBox)controls.Find(string.Format("UCI{0}", (i + 1)), true)[0]).Text = temp.ToString("0.0");
                            }
                            // From Modbus data, each UIn_RESOLUTION register is set from bit i of
                            // the flag word: a set bit gives 2 and a clear bit gives 1. For
                            // example, flag 5 gives 2 for inputs 0 and 2 and 1 for input 1. The
                            // radios then follow the new value.
                            if (fileLoadedFromModbusDevice)
                            {
                                var universalInputResolutionFlagRegister = registers[string.Format("UI{0}_RESOLUTION", (i + 1))];
                                universalInputResolutionFlagRegister.value = ((int)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value & (1 << i)) == (1 << i) ? 2 : 1;
                                universalInputResolutionFlagRegister.status = RegisterStatus.Changed;
                                registers[string.Format("UI{0}_RESOLUTION", (i + 1))] = universalInputResolutionFlagRegister;

                                if (registers[string.Format("UI{0}_RESOLUTION", (i + 1))].value.ToString().Equals("2"))
                                {
                                    ((RadioButton)controls.Find(string.Format("UI{0}Resolution12", (object)i), true)[0]).Checked = false;
                                    ((RadioButton)controls.Find(string.Format("UI{0}Resolution16", (object)i), true)[0]).Checked = true;
                                }
                                else
                                {
                                    ((RadioButton)controls.Find(string.Format("UI{0}Resolution12", (object)i), true)[0]).Checked = true;
                                    ((RadioButton)controls.Find(string.Format("UI{0}Resolution16", (object)i), true)[0]).Checked = false;
                                }

                            }
                            else
                            {
                                // Any value other than "1", including 0, selects the 16-bit radio.
                                if (registers[string.Format("UI{0}_RESOLUTION", (i + 1))].value.ToString() == "1") //bacnet 12bit = 1
                                {
                                    ((RadioButton)controls.Find(string.Format("UI{0}Resolution12", (object)i), true)[0]).Checked = true;
                                    ((RadioButton)controls.Find(string.Format("UI{0}Resolution16", (object)i), true)[0]).Checked = false;
                                }
                                else //bacnet 16bit = 2
                                {
                                    ((RadioButton)controls.Find(string.Format("UI{0}Resolution12", (object)i), true)[0]).Checked = false;
                                    ((RadioButton)controls.Find(string.Format("UI{0}Resolution16", (object)i), true)[0]).Checked = true;
                                }
                            }
                        }

                        return;
                    case 1: //Analog output
                        string[] outputTypes1 = { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };
                        // No flag words are used here; each State and DefState box is ticked when
                        // its value register is above 0.
                        for (byte i = 0; i < noOfAO; i++)
                        {
                            ((CheckBox)controls.Find(string.Format("AO{0}State", (object)i), true)[0]).Checked = Convert.ToUInt16(registers[string.Format("AO{0}_VALUE", (i + 1))].value) > 0;
                            ((CheckBox)controls.Find(string.Format("AO{0}DefState", (object)i), true)[0]).Checked = Convert.ToUInt16(registers[string.Format("AO{0}_VALUE_ONPOWERUP", (i + 1))].value) > 0;
                            ((TextBox)controls.Find(string.Format("AO{0}Value", (object)i), true)[0]).Text = registers[string.Format("AO{0}_VALUE", (i + 1))].value.ToString();
                            ((TextBox)controls.Find(string.Format("AO{0}DefValue", (object)i), true)[0]).Text = registers[string.Format("AO{0}_VALUE_ONPOWERUP", (i + 1))].value.ToString();
                            if (fileLoadedFromModbusDevice) //if from modbus, change to bacnet specific
                            {
                                // Modbus codes are zero-based, so adding 1 gives the BACnet code;
                                // for example, 0 becomes 1. The label below indexes the table with
                                // code minus 1, so both forms show "0-10V".
                                var reg = registers[string.Format("AO{0}_CFG", (i + 1))];
                                var tempValue = Convert.ToUInt16(reg.value.ToString());
                                tempValue += 1;
                                reg.value = tempValue;
                                reg.status = RegisterStatus.Changed;
                                registers[string.Format("AO{0}_CFG", i + 1)] = reg;
                            }

                            ((Label)controls.Find((string.Format("AO{0}CfgLbl", (object)i)), true)[0]).Text = outputTypes1[Convert.ToUInt16(registers[string.Format("AO{0}_CFG", (i + 1))].value.ToString()) - 1];

                            // ACIn is shown with one decimal, like UCIn on the input page.
                            if (!fileLoadedFromModbusDevice)
                            {
                                float temp = Convert.ToSingle(registers[string.Format("ACI{0}", (i + 1))].value);
                                ((TextBox)controls.Find(string.Format("ACI{0}", (i + 1)), true)[0]).Text = temp.ToString("0.0");
                            }
                        }
                        ((TextBox)controls.Find("watchdog", true)[0]).Text = registers["WATCHDOG-AO"].value.ToString();

                        return;
                    case 2: //Serial

                        int value = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());
                        // Modbus baud values are multiplied by 10 and stored; for example, 115
                        // becomes 1150. The text box named USER_BAUDRATE shows the resulting value
                        // either way.
                        if (fileLoadedFromModbusDevice)
                        {
                            value *= 10;
                            var reg = registers["USER_BAUDRATE"];
                            reg.value = value;
                            reg.status = RegisterStatus.Changed;
                            registers["USER_BAUDRATE"] = reg;
                        }
                        ((TextBox)controls.Find("USER_BAUDRATE", true)[0]).Text = value.ToString();

                        // For IP modules, the network settings in bacnetSpecialRegisters (keys IP,
                        // SN, GW, HP, BP) are copied as strings into the IP, MASK, GATEWAY,
                        // HTTP_PORT and UDP_PORT registers. They are marked Changed and shown in
                        // the text boxes of the same names, whatever the data's origin.
                        if (isIpModule)
                        {
                            var registerIp = registers["IP"];
                            registerIp.value = bacnetSpecialRegisters["IP"].value.ToString();
                            registerIp.status = RegisterStatus.Changed;
                            registers["IP"] = registerIp;

                            registerIp = registers["MASK"];
                            registerIp.value = bacnetSpecialRegisters["SN"].value.ToString();
                            registerIp.status = RegisterStatus.Changed;
                            registers["MASK"] = registerIp;

                            registerIp = registers["GATEWAY"];
                            registerIp.value = bacnetSpecialRegisters["GW"].value.ToString();
                            registerIp.status = RegisterStatus.Changed;
                            registers["GATEWAY"] = registerIp;

                            registerIp = registers["HTTP_PORT"];
                            registerIp.value = bacnetSpecialRegisters["HP"].value.ToString();
                            registerIp.status = RegisterStatus.Changed;
                            registers["HTTP_PORT"] = registerIp;

                            registerIp = registers["UDP_PORT"];
                            registerIp.value = bacnetSpecialRegisters["BP"].value.ToString();
                            registerIp.status = RegisterStatus.Changed;
                            registers["UDP_PORT"] = registerIp;

                            ((TextBox)controls.Find("IP", true)[0]).Text = bacnetSpecialRegisters["IP"].value.ToString();
                            ((TextBox)controls.Find("MASK", true)[0]).Text = bacnetSpecialRegisters["SN"].value.ToString();
                            ((TextBox)controls.Find("GATEWAY", true)[0]).Text = bacnetSpecialRegisters["GW"].value.ToString();
                            ((TextBox)controls.Find("HTTP_PORT", true)[0]).Text = bacnetSpecialRegisters["HP"].value.ToString();
                            ((TextBox)controls.Find("UDP_PORT", true)[0]).Text = bacnetSpecialRegisters["BP"].value.ToString();
                        }
                        return;
                }
            }

            }
            finally
            {
                silentUpdate = false;
            }
        }
    }
}
