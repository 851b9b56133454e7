/*
 * Copies register values from a loaded file or a Modbus device read into the controls of one
 * configuration page, and first rewrites registers whose stored layout differs from what the
 * current mode shows. In non-BACnet mode, file data is converted to the Modbus layout: per-input
 * and per-output 0/1 registers are packed into bitmask registers, sensor codes are converted,
 * input mode is lowered by one and baud rate is divided by ten. In BACnet mode, device data goes
 * the other way: bitmasks are unpacked, codes are converted back, input mode is raised by one and
 * baud rate is multiplied by ten. Each rewritten register is marked Changed. silentUpdate is held
 * true for the whole call and cleared in the finally block.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace MixConfigurator.Modules
{
    public partial class Module4U4O : Module
    {
        /// <summary>
        /// page picks the tab to fill: 0 to 3 in non-BACnet mode, 0 to 2 in BACnet mode.
        /// fileLoadedFromModbusDevice picks the direction of conversion. The conversions overwrite
        /// the registers in place, so running the same page twice on the same data converts it
        /// twice. For example, a file input mode of 3 would become 2 and then 1.
        /// </summary>
        protected override void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page)
        {
            // The try/finally below clears this flag on every path, including the early return in
            // each case and any exception from a missing control or a bad conversion.
            silentUpdate = true;
            try
            {

            // Find with true also searches nested child controls. Indexing [0] throws if no
            // control has the name, and the "as" casts give null, then a NullReferenceException,
            // if the control is of another type.
            var ctrls = getControls().Controls;

            // The two branches convert in opposite directions. Non-BACnet mode converts file data,
            // and BACnet mode converts device data.
            if (!isBacnetModule)
            {
                switch (page)
                {
                    case 0:
                        #region Page one
                        // File data keeps one register per input, but the Modbus layout keeps one
                        // bit per input in a shared register. Input n maps to bit n-1. For
                        // example, if only UI1 and UI3 have resolution 2, the flag becomes binary
                        // 101, which is 5.
                        if (!fileLoadedFromModbusDevice)
                        {
                            ushort uiResolutions = 0, inputBlock = 0, digitalUIFlags = 0;
                            // The loop is one-based to match the register names. Each shift is
                            // cast back to ushort, so only the low 16 bits are kept.
                            for (byte i = 1; i <= noOfUI; i++)
                            {
                                // Only a resolution of exactly 2 sets the bit. Any other value
                                // leaves it clear, and a clear bit is later shown as 12-bit.
                                if (Convert.ToUInt16(registers[$"UI{i}_RESOLUTION"].value) == 2)
                                    uiResolutions = (ushort)(uiResolutions | (1 << (i - 1)));
                                if (Convert.ToUInt16(registers[$"UI{i}_BLOCK_INPUT"].value) == 1)
                                    inputBlock = (ushort)(inputBlock | (1 << (i - 1)));
                                if (Convert.ToUInt16(registers[$"UI{i}_COMMAND"].value) == 1)
                                    digitalUIFlags = (ushort)(digitalUIFlags | (1 << (i - 1)));
                            }
                            // Each mask is read into a local, given the new value and Changed
                            // status, and written back under the same key.
                            Reg tempRegister;
                            tempRegister = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                            tempRegister.value = uiResolutions;
                            tempRegister.status = RegisterStatus.Changed;
                            registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = tempRegister;
                            tempRegister = registers["INPUT_BLOCKING"];
                            tempRegister.value = inputBlock;
                            tempRegister.status = RegisterStatus.Changed;
                            registers["INPUT_BLOCKING"] = tempRegister;
                            tempRegister = registers["DIGITAL_COMMAND"];
                            tempRegister.value = digitalUIFlags;
                            tempRegister.status = RegisterStatus.Changed;
                            registers["DIGITAL_COMMAND"] = tempRegister;
                        }
                        // Here i is zero-based. Register names use i + 1, while control names and
                        // bit positions use i.
                        for (byte i = 0; i < noOfUI; i++)
                        {
                            // The raw sensor code is read before any conversion, because the file
                            // case replaces it with the Modbus coding.
                            ushort sensorType = Convert.ToUInt16(registers[$"UI{i + 1}_TEMP_CFG"].value.ToString());

                            if (!fileLoadedFromModbusDevice)
                            {
                                Reg tempRegister;
                                tempRegister = registers[$"UI{i + 1}_TEMP_CFG"];
                                // ConvertBacnetUICfgToModbus turns the file's code into the Modbus
                                // code. The BACnet branch does the reverse with
                                // ConvertModbusUICfgToBacnet.
                                sensorType = ConvertBacnetUICfgToModbus(sensorType);
                                tempRegister.value = sensorType;
                                tempRegister.status = RegisterStatus.Changed;
                                registers[$"UI{i + 1}_TEMP_CFG"] = tempRegister;

                                tempRegister = registers[$"UI{i + 1}_INPUT_MODE"];
                                ushort inputMode = Convert.ToUInt16(tempRegister.value.ToString());
                                // The stored mode is one higher than the Modbus-side value, so 3
                                // becomes 2. The BACnet branch adds the one back. Because this is
                                // a ushort, a stored 0 would wrap to 65535.
                                inputMode--;
                                tempRegister.value = inputMode;
                                tempRegister.status = RegisterStatus.Changed;
                                registers[$"UI{i + 1}_INPUT_MODE"] = tempRegister;
                            }
                            // Only the low seven bits pick the sensor, so 0x85 looks up 5. A code
                            // that is not in the Modbus table is shown as UnknownSensor.
                            int cfg = Convert.ToUInt16(registers[$"UI{i + 1}_TEMP_CFG"].value.ToString()) & 0x7F;

                            (ctrls.Find($"UI{i}CfgLbl", true)[0] as Label).Text = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(cfg) ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[cfg] : UIConfig.SensorTypes.UnknownSensor;
                            // The unit is derived from the masked code, with the input's previous
                            // unit also passed in. It is stored per input and reused for the
                            // setpoint and difference labels below.
                            universalInputTemperatureUnits[i] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(cfg, universalInputTemperatureUnits[i]);
                            (ctrls.Find($"UI{i}Temperature", true)[0] as Label).Text = $"{((short)(registers[$"UI{i}_TEMP"].value ?? (short)0)) / 10.0} {universalInputTemperatureUnits[i]}";

                            // In this mode, setCombo receives the converted input mode as-is. The
                            // BACnet branch instead uses mode minus one as the combo index.
                            setCombo((ctrls.Find($"UI{i}_CFG", true)[0] as ComboBox), Convert.ToUInt16(registers[$"UI{i + 1}_INPUT_MODE"].value));
                            (ctrls.Find($"UI{i}Block", true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["INPUT_BLOCKING"].value.ToString()) & (1 << i));
                            (ctrls.Find($"UI{i}Flag", true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["DIGITAL_COMMAND"].value.ToString()) & (1 << i));
                            (ctrls.Find($"UI{i}_TIME", true)[0] as TextBox).Text = registers[$"UI{i + 1}_TIME"].value.ToString();

                            // Device values are in tenths and are divided by ten, so 215 shows as
                            // 21.5. File values are shown unscaled, formatted to one decimal
                            // place.
                            float value = Convert.ToSingle(registers[$"UI{i + 1}_SETPOINT"].value);
                            if (fileLoadedFromModbusDevice)
                                value /= 10;
                            (ctrls.Find($"UI{i}Setpoint", true)[0] as TextBox).Text = value.ToString("0.0");
                            (ctrls.Find($"UniversalInput{i}Setpoint", true)[0] as Label).Text = universalInputTemperatureUnits[i];

                            // Hysteresis uses the same scaling rule as the setpoint: tenths for
                            // device data, unscaled for file data.
                            value = Convert.ToSingle(registers[$"UI{i + 1}_HYSTERESIS"].value);
                            if (fileLoadedFromModbusDevice)
                                value /= 10;
                            (ctrls.Find($"UI{i}Hysteresis", true)[0] as TextBox).Text = value.ToString("0.0");
                            (ctrls.Find($"UniversalInput{i}Difference", true)[0] as Label).Text = universalInputTemperatureUnits[i];

                            (ctrls.Find($"UI{i}Filter", true)[0] as TextBox).Text = registers[$"UI{i + 1}_FILTER_CFG"].value.ToString();

                            // Bit i of the resolution flag selects the 16-bit radio button, and a
                            // clear bit selects 12-bit. Both buttons are set explicitly so the
                            // pair never shows a stale state.
                            if (Convert.ToBoolean(Convert.ToUInt16(registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value.ToString()) & (1 << i)))
                            {
                                (ctrls.Find($"UI{i}Resolution12", true)[0] as RadioButton).Checked = false;
                                (ctrls.Find($"UI{i}Resolution16", true)[0] as RadioButton).Checked = true;
                            }
                            else
                            {
                                (ctrls.Find($"UI{i}Resolution12", true)[0] as RadioButton).Checked = true;
                                (ctrls.Find($"UI{i}Resolution16", true)[0] as RadioButton).Checked = false;
                            }
                        }

                        // The loop walks a copied list of keys, not the dictionary itself. Entries
                        // without a value are skipped, and only TextBox controls are filled. Every
                        // non-null key still needs a control of that name, or Find(...)[0] throws.
                        foreach (string key in new List<string>(specialRegisters.Keys))
                        {
                            if (specialRegisters[key].value == null)
                            {
                                continue;
                            }

                            if ((ctrls.Find(key, true))[0] is TextBox)
                                (ctrls.Find(key, true)[0] as TextBox).Text = specialRegisters[key].value.ToString();
                        }
                        #endregion
                        // Returning here still runs the finally block, which clears silentUpdate.
                        return;
                    // Page two: the digital outputs and the watchdog time.
                    case 1:
                        #region Page two
                        // As on page one, file data keeps DOn and DOn_DEFAULT as separate 0/1
                        // registers, which are packed into bit n-1 of two masks. For example, if
                        // only DO2 is 1, DIGITAL_OUTPUT becomes 2.
                        if (!fileLoadedFromModbusDevice)
                        {
                            ushort digitalOUT = 0, digitalOUTPWR = 0;
                            for (byte i = 1; i <= noOfDO; i++)
                            {
                                if (Convert.ToUInt16(registers[$"DO{i}"].value) == 1)
                                    digitalOUT = (ushort)(digitalOUT | (1 << (i - 1)));
                                if (Convert.ToUInt16(registers[$"DO{i}_DEFAULT"].value) == 1)
                                    digitalOUTPWR = (ushort)(digitalOUTPWR | (1 << (i - 1)));
                            }
                            Reg tempRegister;
                            tempRegister = registers["DIGITAL_OUTPUT"];
                            tempRegister.value = digitalOUT;
                            tempRegister.status = RegisterStatus.Changed;
                            registers["DIGITAL_OUTPUT"] = tempRegister;
                            tempRegister = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                            tempRegister.value = digitalOUTPWR;
                            tempRegister.status = RegisterStatus.Changed;
                            registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = tempRegister;
                        }
                        // Each output's state and power-up checkbox reads bit i of the
                        // corresponding mask.
                        for (byte i = 0; i < noOfDO; i++)
                        {
                            (ctrls.Find($"DO{i}State", true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["DIGITAL_OUTPUT"].value.ToString()) & (1 << i));
                            (ctrls.Find($"DO{i}DefState", true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value.ToString()) & (1 << i));
                        }

                        (ctrls.Find($"watchdog", true)[0] as TextBox).Text = Convert.ToUInt16(registers["WATCHDOG_TIME_CFG"].value).ToString();
                        #endregion
                        return;
                    // Page three: serial settings, the BACnet device ID and the baud rate.
                    case 2:
                        #region Page three
                        // Only device data enables and fills the serial controls. Stop bits use
                        // the low byte minus one, so 1 becomes index 0. Data bits use the value
                        // minus seven, so 8 becomes index 1. Parity is used directly as the index.
                        // File data disables these controls and shows fixed values, with ID
                        // 826000.
                        if (fileLoadedFromModbusDevice)
                        {
                            (ctrls.Find($"stopbits", true)[0] as ComboBox).Enabled = true;
                            (ctrls.Find($"databits", true)[0] as ComboBox).Enabled = true;
                            (ctrls.Find($"parity", true)[0] as ComboBox).Enabled = true;
                            (ctrls.Find($"response", true)[0] as TextBox).Enabled = true;

                            (ctrls.Find($"stopbits", true)[0] as ComboBox).SelectedIndex = (Convert.ToUInt16(registers[$"STOP_BITS"].value.ToString()) & 0xFF) - 1;
                            (ctrls.Find($"databits", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers[$"DATA_BITS"].value.ToString()) - 7;
                            (ctrls.Find($"parity", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers[$"PARITY_BITS"].value.ToString());
                            (ctrls.Find($"response", true)[0] as TextBox).Text = registers[$"RESPONSE_DELAY"].value.ToString();
                            // HI is cast to uint before the shift, so the 32-bit result stays
                            // unsigned. For example, HI 1 and LO 5 give 65541.
                            uint bac_addr = ((uint)Convert.ToUInt16(registers[$"BACNET_DEVICE_ID_HI"].value) << 16) + Convert.ToUInt16(registers[$"BACNET_DEVICE_ID_LO"].value);
                            // When both words are 0xFFFF, no ID is stored, so the ID is shown as a
                            // base number plus the DIP address.
                            if (bac_addr == 0xFFFFFFFF)
                            {
                                // A non-IP slave adds the switch address to 826128. An IP slave
                                // uses 826126 with ADDR_DIP_BACNET. Every other module uses
                                // 826000, with ADDR_DIP_BACNET on IP modules and the switch
                                // otherwise. For example, a non-slave serial module with switch
                                // address 5 shows 826005.
                                if (isBacNetSlave && !isIpModule)
                                    (ctrls.Find($"BacnetId", true)[0] as TextBox).Text = (826128 + Convert.ToUInt16(registers[$"ADDR_DIP_SWITCH"].value.ToString())).ToString();
                                else
                                    (ctrls.Find($"BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + Convert.ToUInt16(registers[isIpModule ? $"ADDR_DIP_BACNET" : $"ADDR_DIP_SWITCH"].value.ToString())).ToString();
                            }
                            else
                                (ctrls.Find($"BacnetId", true)[0] as TextBox).Text = bac_addr.ToString();
                        }
                        else
                        {
                            (ctrls.Find($"stopbits", true)[0] as ComboBox).Enabled = false;
                            (ctrls.Find($"databits", true)[0] as ComboBox).Enabled = false;
                            (ctrls.Find($"parity", true)[0] as ComboBox).Enabled = false;
                            (ctrls.Find($"response", true)[0] as TextBox).Enabled = false;

                            (ctrls.Find($"stopbits", true)[0] as ComboBox).Text = "1";
                            (ctrls.Find($"databits", true)[0] as ComboBox).Text = "8";
                            (ctrls.Find($"parity", true)[0] as ComboBox).Text = "None";
                            (ctrls.Find($"response", true)[0] as TextBox).Text = "0";
                            (ctrls.Find($"BacnetId", true)[0] as TextBox).Text = "826000";
                        }

                        // For device data, the register is shown as-is. File data is stored ten
                        // times larger and is divided down here, so 9600 becomes 960. Integer
                        // division drops any remainder.
                        int baudrate = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());

                        if (!fileLoadedFromModbusDevice)
                        {
                            baudrate /= 10;
                            Reg tempRegister;
                            tempRegister = registers["USER_BAUDRATE"];
                            tempRegister.value = baudrate;
                            tempRegister.status = RegisterStatus.Changed;
                            registers["USER_BAUDRATE"] = tempRegister;
                        }

                        (ctrls.Find($"baudrate", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();
                        #endregion
                        return;
                    // Page four fills controls only for IP modules. For other modules it only
                    // returns.
                    case 3:
                        #region Page 4
                        if (isIpModule)
                        {
                            // Unlike page one, this loop enumerates the dictionary's live key
                            // collection. It skips null values and any key starting with UCI or
                            // ACI. A TextBox gets the text, and a CheckBox is checked only for the
                            // value "1". A control of any other type is left alone, but a key with
                            // no matching control throws.
                            foreach (string key in specialRegisters.Keys)
                            {
                                if (specialRegisters[key].value == null)
                                {
                                    continue;
                                }

                                if (key.StartsWith("UCI") || key.StartsWith("ACI"))
                                {
                                    continue;
                                }

                                if ((ctrls.Find(key, true))[0] is TextBox)
                                    (ctrls.Find(key, true)[0] as TextBox).Text = specialRegisters[key].value.ToString();
                                else if ((ctrls.Find(key, true))[0] is CheckBox)
                                    (ctrls.Find(key, true)[0] as CheckBox).Checked = specialRegisters[key].value.ToString().Equals("1");
                            }
                            // File data does not supply these three fields, so fixed values of
                            // 502, 1000 and 1000 are shown. A control of another type is skipped,
                            // but a missing control throws.
                            if (!fileLoadedFromModbusDevice)
                            {
                                if ((ctrls.Find("MP", true)[0]) is TextBox)
                                    (ctrls.Find("MP", true)[0] as TextBox).Text = "502";
                                if ((ctrls.Find("CT", true)[0]) is TextBox)
                                    (ctrls.Find("CT", true)[0] as TextBox).Text = "1000";
                                if ((ctrls.Find("RT", true)[0]) is TextBox)
                                    (ctrls.Find("RT", true)[0] as TextBox).Text = "1000";
                            }
                        }
                        #endregion
                        return;
                    // Any other page number changes nothing and only reaches the finally block.
                    default:
                        break;
                }
            }
            else
            {
                // BACnet mode keeps per-input and per-output registers, so device data, which
                // arrives as bitmasks, is unpacked here.
                switch (page)
                {
                    case 0:
                        // The per-input layout mirrors the Modbus branch: register names use i +
                        // 1, while controls and bit positions use i.
                        for (byte i = 0; i < noOfUI; i++)
                        {
                            ushort sensorType = Convert.ToUInt16(registers[$"UI{i + 1}_TEMP_CFG"].value.ToString());

                            // Only device data is rewritten. The sensor code is converted to the
                            // BACnet coding, and the converted value is also used for the label
                            // lookup below.
                            if (fileLoadedFromModbusDevice)
                            {
                                Reg tempRegister;
                                tempRegister = registers[$"UI{i + 1}_TEMP_CFG"];

                                sensorType = ConvertModbusUICfgToBacnet(sensorType);
                                tempRegister.value = sensorType;
                                tempRegister.status = RegisterStatus.Changed;
                                registers[$"UI{i + 1}_TEMP_CFG"] = tempRegister;

                                tempRegister = registers[$"UI{i + 1}_BLOCK_INPUT"];
                                // The cast unboxes the mask, so the stored object must be a boxed
                                // int, or an InvalidCastException is thrown. For example, if
                                // INPUT_BLOCKING is 4 and i is 2, the bit matches and
                                // UI3_BLOCK_INPUT becomes 1.
                                tempRegister.value = (((int)registers["INPUT_BLOCKING"].value & (1 << i)) == (1 << i)) ? 1 : 0;
                                tempRegister.status = RegisterStatus.Changed;
                                registers[$"UI{i + 1}_BLOCK_INPUT"] = tempRegister;

                                tempRegister = registers[$"UI{i + 1}_COMMAND"];
                                // The command bit is unpacked the same way, into a 0 or 1 per
                                // input.
                                tempRegister.value = (((int)registers["DIGITAL_COMMAND"].value & (1 << i)) == (1 << i)) ? 1 : 0;
                                tempRegister.status = RegisterStatus.Changed;
                                registers[$"UI{i + 1}_COMMAND"] = tempRegister;

                                tempRegister = registers[$"UI{i + 1}_INPUT_MODE"];
                                ushort inputMode = Convert.ToUInt16(tempRegister.value.ToString());
                                // This reverses the decrement made in the Modbus branch, so 2
                                // becomes 3. The combo below uses the value minus one as its
                                // index, so a mode of 0 would give index -1.
                                inputMode++;
                                tempRegister.value = inputMode;
                                tempRegister.status = RegisterStatus.Changed;
                                registers[$"UI{i + 1}_INPUT_MODE"] = tempRegister;
                            }

                            (ctrls.Find($"UI{i}Block", true)[0] as CheckBox).Checked = (registers[$"UI{i + 1}_BLOCK_INPUT"].value.ToString().Equals("1")) ? true : false;
                            (ctrls.Find($"UI{i}Flag", true)[0] as CheckBox).Checked = (registers[$"UI{i + 1}_COMMAND"].value.ToString().Equals("1")) ? true : false;

                            (ctrls.Find($"UI{i}CfgLbl", true)[0] as Label).Text = UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(sensorType) ? UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[sensorType] : UIConfig.SensorTypes.UnknownSensor;
                            // The unit comes from the converted BACnet code. This branch has no
                            // live reading, so the temperature label shows 0 followed by the unit.
                            universalInputTemperatureUnits[i] = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromRegisterValue(sensorType, universalInputTemperatureUnits[i]);
                            (ctrls.Find($"UI{i}Temperature", true)[0] as Label).Text = "0 " + universalInputTemperatureUnits[i];

                            (ctrls.Find($"UI{i}Filter", true)[0] as TextBox).Text = registers[$"UI{i + 1}_FILTER_CFG"].value.ToString();
                            (ctrls.Find($"UI{i}_CFG", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers[$"UI{i + 1}_INPUT_MODE"].value.ToString()) - 1;

                            (ctrls.Find($"UI{i}_TIME", true)[0] as TextBox).Text = registers[$"UI{i + 1}_TIME"].value.ToString();

                            // The setpoint is divided by ten only for device data, so 215 shows as
                            // 21.5.
                            float setpointValue = Convert.ToSingle(registers[$"UI{i + 1}_SETPOINT"].value);
                            if (fileLoadedFromModbusDevice)
                                setpointValue /= 10;
                            (ctrls.Find($"UI{i}Setpoint", true)[0] as TextBox).Text = setpointValue.ToString("0.0");
                            (ctrls.Find($"UniversalInput{i}Setpoint", true)[0] as Label).Text = universalInputTemperatureUnits[i];

                            // The hysteresis follows the same tenths rule as the setpoint.
                            float hystValue = Convert.ToSingle(registers[$"UI{i + 1}_HYSTERESIS"].value);
                            if (fileLoadedFromModbusDevice)
                                hystValue /= 10;
                            (ctrls.Find($"UI{i}Hysteresis", true)[0] as TextBox).Text = hystValue.ToString("0.0");
                            (ctrls.Find($"UniversalInput{i}Difference", true)[0] as Label).Text = universalInputTemperatureUnits[i];

                            // The UCI field is filled only from file data. For device data the
                            // TextBox keeps its current text.
                            if (!fileLoadedFromModbusDevice)
                            {
                                float ucivalue = Convert.ToSingle(registers[$"UCI{i + 1}"].value);
                                (ctrls.Find($"UCI{i + 1}", true)[0] as TextBox).Text = ucivalue.ToString("0.0");
                            }

                            // For device data, bit i of the resolution flag becomes 2 if set and 1
                            // if clear, is stored per input, and then drives the radio buttons.
                            if (fileLoadedFromModbusDevice)
                            {
                                Reg tempRegister = registers[$"UI{i + 1}_RESOLUTION"];
                                // The unboxing cast has the same rule as the other masks: the
                                // value must be a boxed int. For example, if the flag is 1 and i
                                // is 0, UI1_RESOLUTION becomes 2.
                                tempRegister.value = ((int)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value & (1 << i)) == (1 << i) ? 2 : 1;
                                tempRegister.status = RegisterStatus.Changed;
                                registers[$"UI{i + 1}_RESOLUTION"] = tempRegister;

                                if ((registers[$"UI{i + 1}_RESOLUTION"].value.ToString()).Equals("2"))
                                {
                                    (ctrls.Find($"UI{i}Resolution12", true)[0] as RadioButton).Checked = false;
                                    (ctrls.Find($"UI{i}Resolution16", true)[0] as RadioButton).Checked = true;
                                }
                                else
                                {
                                    (ctrls.Find($"UI{i}Resolution12", true)[0] as RadioButton).Checked = true;
                                    (ctrls.Find($"UI{i}Resolution16", true)[0] as RadioButton).Checked = false;
                                }
                            }
                            else
                            {
                                // File data selects 12-bit only for exactly "1". Any other value,
                                // not just 2, shows as 16-bit.
                                if (registers[$"UI{i + 1}_RESOLUTION"].value.ToString() == "1")
                                {
                                    (ctrls.Find($"UI{i}Resolution12", true)[0] as RadioButton).Checked = true;
                                    (ctrls.Find($"UI{i}Resolution16", true)[0] as RadioButton).Checked = false;
                                }
                                else
                                {
                                    (ctrls.Find($"UI{i}Resolution12", true)[0] as RadioButton).Checked = false;
                                    (ctrls.Find($"UI{i}Resolution16", true)[0] as RadioButton).Checked = true;
                                }
                            }
                        }
                        return;
                    case 1:
                        // For device data, bit i of each output mask becomes a 0 or 1 in DOn and
                        // DOn_DEFAULT. Each checkbox is cleared only when its register reads "0".
                        for (byte i = 0; i < noOfDO; i++)
                        {
                            if (fileLoadedFromModbusDevice)
                            {
                                Reg tempRegister;
                                tempRegister = registers[$"DO{i + 1}"];
                                // The value must be a boxed int to unbox. For example, if
                                // DIGITAL_OUTPUT is 2, DO2 becomes 1 and DO1 becomes 0.
                                tempRegister.value = (((int)registers["DIGITAL_OUTPUT"].value & (1 << i)) == (1 << i)) ? 1 : 0;
                                tempRegister.status = RegisterStatus.Changed;
                                registers[$"DO{i + 1}"] = tempRegister;

                                tempRegister = registers[$"DO{i + 1}_DEFAULT"];
                                tempRegister.value = (((int)registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value & (1 << i)) == (1 << i)) ? 1 : 0;
                                tempRegister.status = RegisterStatus.Changed;
                                registers[$"DO{i + 1}_DEFAULT"] = tempRegister;
                            }
                            (ctrls.Find($"DO{i}State", true)[0] as CheckBox).Checked = (registers[$"DO{i + 1}"].value.ToString() == "0") ? false : true;
                            (ctrls.Find($"DO{i}DefState", true)[0] as CheckBox).Checked = (registers[$"DO{i + 1}_DEFAULT"].value.ToString() == "0") ? false : true;
                        }

                        (ctrls.Find($"watchdog", true)[0] as TextBox).Text = registers[$"WATCHDOG_TIME_CFG"].value.ToString();
                        return;
                    case 2:
                        // This is the reverse of the non-BACnet page three. Device data is stored
                        // ten times smaller and is multiplied back, so 960 becomes 9600.
                        int usrBaud = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());

                        if (fileLoadedFromModbusDevice)
                        {
                            usrBaud *= 10;

                            Reg tempRegister;
                            tempRegister = registers["USER_BAUDRATE"];
                            tempRegister.value = usrBaud;
                            tempRegister.status = RegisterStatus.Changed;
                            registers["USER_BAUDRATE"] = tempRegister;
                        }
                        (ctrls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = usrBaud.ToString();

                        // For IP modules, this runs for both file and device data. Values are
                        // copied under different keys: IP to IP, SN to MASK, GW to GATEWAY, HP to
                        // HTTP_PORT and BP to UDP_PORT.
                        if (isIpModule)
                        {
                            Reg tempRegister;

                            tempRegister = registers["IP"];
                            // Each value is stored as a string and marked Changed. A null entry in
                            // bacnetSpecialRegisters throws here.
                            tempRegister.value = bacnetSpecialRegisters["IP"].value.ToString();
                            tempRegister.status = RegisterStatus.Changed;
                            registers["IP"] = tempRegister;

                            tempRegister = registers["MASK"];
                            tempRegister.value = bacnetSpecialRegisters["SN"].value.ToString();
                            tempRegister.status = RegisterStatus.Changed;
                            registers["MASK"] = tempRegister;

                            tempRegister = registers["GATEWAY"];
                            tempRegister.value = bacnetSpecialRegisters["GW"].value.ToString();
                            tempRegister.status = RegisterStatus.Changed;
                            registers["GATEWAY"] = tempRegister;

                            tempRegister = registers["HTTP_PORT"];
                            tempRegister.value = bacnetSpecialRegisters["HP"].value.ToString();
                            tempRegister.status = RegisterStatus.Changed;
                            registers["HTTP_PORT"] = tempRegister;

                            tempRegister = registers["UDP_PORT"];
                            tempRegister.value = bacnetSpecialRegisters["BP"].value.ToString();
                            tempRegister.status = RegisterStatus.Changed;
                            registers["UDP_PORT"] = tempRegister;

                            (ctrls.Find("IP", true)[0] as TextBox).Text = bacnetSpecialRegisters["IP"].value.ToString();
                            (ctrls.Find("MASK", true)[0] as TextBox).Text = bacnetSpecialRegisters["SN"].value.ToString();
                            (ctrls.Find("GATEWAY", true)[0] as TextBox).Text = bacnetSpecialRegisters["GW"].value.ToString();
                            (ctrls.Find("HTTP_PORT", true)[0] as TextBox).Text = bacnetSpecialRegisters["HP"].value.ToString();
                            (ctrls.Find("UDP_PORT", true)[0] as TextBox).Text = bacnetSpecialRegisters["BP"].value.ToString();
                        }
                        // Like every case, this return still passes through the finally block.
                        return;
                    // Any other page number changes no register or control.
                    default:
                        break;
                }
            }

            }
            finally
            {
                // This runs after every return and after any exception, so the flag can never stay
                // set.
                silentUpdate = false;
            }
        }
    }
}
