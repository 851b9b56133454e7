/*
 * Fills one page of the MIX18 form from the registers dictionary after a configuration file is
 * loaded. When the file's layout (fileLoadedFromModbusDevice) differs from the module's protocol
 * (isBacnetModule), it converts the values in place. A Modbus module given a BACnet file packs
 * per-channel DO, UI-resolution and AO registers into bit-flag registers, converts UI sensor
 * codes, lowers AO config codes by one and divides the baud rate by ten. A BACnet module given a
 * Modbus file does the reverse. Every rewritten register is stored back with status Changed, and
 * only the registers of the requested page are converted on each call.
 */
using MixConfigurator.Communication;
using MixConfigurator.Modules.IOModules.MIXModules;
using System;
using System.Collections.Generic;
using System.IO.BACnet;
using System.Windows.Forms;
using static MixConfigurator.Modules.Module;

namespace MixConfigurator.Modules
{
    public partial class ModuleMIX18 : Module
    {
        /// <summary>
        /// The page argument picks which tab's controls are filled. Every control name looked up
        /// must exist on the form, because each Find(...)[0] result is indexed without a length
        /// check. Control names use 0-based channel numbers, while most register names are 1-based,
        /// so DO0State shows channel DO1.
        /// </summary>
        protected override void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page)
        {
            // Suppresses change handlers while controls are filled; the finally block at the end
            // resets it, also for the pages that return early.
            silentUpdate = true;
            // A failed lookup or conversion still propagates to the caller; the finally block only
            // restores silentUpdate.
            try
            {
            // Form Fields
            Control.ControlCollection ctrlCol = getControls().Controls;

            // Modbus module: registers from a BACnet file are rewritten into Modbus form before
            // they are displayed.
            if (isBacnetModule == false)
            {
                // Handles pages 0 to 5; any other page number matches no case and leaves the
                // controls untouched.
                switch (page)
                {
                    // The counters are unboxed with a direct (uint) cast, so each stored value
                    // must already be a boxed uint; for example, control DI0Counter shows register
                    // DI1_COUNTER.
                    case 0:
                        //Digital inputs
                        for (byte diindex = 0; diindex < noOfDI; diindex++)
                        {
                            (ctrlCol.Find("DI" + diindex + "Counter", true)[0] as TextBox).Text = ((uint)registers["DI" + (diindex + 1) + "_COUNTER"].value).ToString();
                        }
                        return;
                    case 1:
                        //Digital outputs
                        if (fileLoadedFromModbusDevice == false)
                        {
                            // Packs the per-channel BACnet registers DOn and DOn_DEFAULT into two
                            // Modbus bit masks, with channel n on bit n-1. Only the exact value 1
                            // sets a bit. For example, DO1 = 1 and DO3 = 1 give DO = 0b101 = 5.
                            ushort DO = 0, DODef = 0;
                            for (byte i = 1; i <= noOfDO; i++)
                            {
                                if (Convert.ToUInt16(registers["DO" + i].value) == 1) DO |= (ushort)(1 << (i - 1));
                                if (Convert.ToUInt16(registers["DO" + i + "_DEFAULT"].value) == 1) DODef |= (ushort)(1 << (i - 1));
                            }
                            // Each modified Reg is written back under its key with status Changed;
                            // without the write-back the dictionary entry would keep its old value
                            // and status.
                            Reg r = registers["DIGITAL_OUTPUT"];
                            r.value = DO;
                            r.status = RegisterStatus.Changed;
                            registers["DIGITAL_OUTPUT"] = r;
                            r = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                            r.value = DODef;
                            r.status = RegisterStatus.Changed;
                            registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = r;
                        }

                        // Bit n of each mask drives the checkboxes of channel n; for example,
                        // DIGITAL_OUTPUT = 5 checks DO0State and DO2State.
                        for (byte DOindex = 0; DOindex < noOfDO; DOindex++)
                        {
                            (ctrlCol.Find("DO" + DOindex + "State", true)[0] as CheckBox).Checked = Convert.ToBoolean((Convert.ToUInt16(registers["DIGITAL_OUTPUT"].value.ToString())) & (1 << DOindex));
                            (ctrlCol.Find("DO" + DOindex + "DefState", true)[0] as CheckBox).Checked = Convert.ToBoolean((Convert.ToUInt16(registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value.ToString())) & (1 << DOindex));
                        }
                        (ctrlCol.Find("watchdog_do", true)[0] as TextBox).Text = Convert.ToUInt16(registers["WATCHDOG-DO"].value).ToString();
                        return;
                    case 2:
                        //UI
                        if (fileLoadedFromModbusDevice == false)
                        {
                            // A BACnet resolution value of exactly 2 sets the channel's bit in the
                            // flag, and any other value leaves it clear. For example,
                            // UI2_RESOLUTION = 2 sets bit 1, which gives a flag of 2.
                            ushort UIResFlag = 0;
                            for (byte UIindex = 1; UIindex <= noOfUI; UIindex++)
                            {
                                if (Convert.ToUInt16(registers["UI" + UIindex + "_RESOLUTION"].value) == 2) UIResFlag |= (ushort)(1 << (UIindex - 1));
                            }
                            Reg r = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                            r.value = UIResFlag;
                            r.status = RegisterStatus.Changed;
                            registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = r;
                        }
                        for (byte UIindex = 0; UIindex < noOfUI; UIindex++)
                        {
                            // Reads the sensor configuration code as stored in the file.
                            UInt16 cfg = Convert.ToUInt16(registers["UI" + (UIindex + 1) + "_TEMP_CFG"].value.ToString());

                            // From a BACnet file, the code goes through ConvertBacnetUICfgToModbus
                            // and the converted code replaces the register value.
                            if (fileLoadedFromModbusDevice == false)
                            {
                                Reg r = registers["UI" + (UIindex + 1) + "_TEMP_CFG"];
                                cfg = ConvertBacnetUICfgToModbus(cfg);
                                r.value = cfg;
                                r.status = RegisterStatus.Changed;
                                registers["UI" + (UIindex + 1) + "_TEMP_CFG"] = r;
                            }



                            // Only the low seven bits select the sensor type; for example, 0x85 &
                            // 0x7F = 5. A code missing from the Modbus table is shown as the
                            // unknown-sensor text.
                            int modbusCfg = Convert.ToUInt16(registers["UI" + (UIindex + 1) + "_TEMP_CFG"].value.ToString()) & 0b0111_1111;
                            (ctrlCol.Find("UI" + UIindex + "CfgLbl", true)[0] as Label).Text = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(modbusCfg) ? UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[modbusCfg] : UIConfig.SensorTypes.UnknownSensor;

                            // The current unit is passed in with the code, and the returned unit
                            // replaces it in universalInputTemperatureUnits. The label on the next
                            // line uses the new unit.
                            universalInputTemperatureUnits[UIindex] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(modbusCfg, universalInputTemperatureUnits[UIindex]);
                            (ctrlCol.Find("UI" + UIindex + "Temperature", true)[0] as Label).Text = string.Format("{0} {1}", (((short?)registers["UI" + UIindex + "_TEMP"].value ?? (short)0) / 10.0), universalInputTemperatureUnits[UIindex]);

                            (ctrlCol.Find("UI" + UIindex + "Filter", true)[0] as TextBox).Text = registers["UI" + (UIindex + 1) + "_FILTER_CFG"].value.ToString();

                            // A set bit selects the 16-bit radio button and a clear bit selects
                            // the 12-bit one; both buttons are set explicitly so only one stays
                            // checked.
                            if (Convert.ToBoolean((Convert.ToUInt16(registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value.ToString())) & (1 << UIindex)))
                            {
                                (ctrlCol.Find("UI" + UIindex + "Resolution12", true)[0] as RadioButton).Checked = false;
                                (ctrlCol.Find("UI" + UIindex + "Resolution16", true)[0] as RadioButton).Checked = true;
                            }
                            else
                            {
                                (ctrlCol.Find("UI" + UIindex + "Resolution12", true)[0] as RadioButton).Checked = true;
                                (ctrlCol.Find("UI" + UIindex + "Resolution16", true)[0] as RadioButton).Checked = false;
                            }
                        }
                        // Walks a snapshot of the keys. Entries with a null value are skipped, and
                        // a value is written only when the first control found under that key is a
                        // TextBox.
                        foreach (string name in new List<string>(specialRegisters.Keys))
                        {
                            // The null check comes before Find, so keys without a value need no
                            // matching control.
                            if (specialRegisters[name].value == null)
                            {
                                continue;
                            }

                            Control[] c = ctrlCol.Find(name, true);
                            if (c[0] is TextBox)
                            {
                                (ctrlCol.Find(name, true)[0] as TextBox).Text = specialRegisters[name].value.ToString();
                            }
                        }
                        return;

                    case 3:
                        // Label texts indexed by the Modbus AO configuration code; for example,
                        // code 2 shows "PWM 10Hz".
                        string[] AO_cfgs = { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };
                        if (fileLoadedFromModbusDevice == false)
                        {
                            // Any value above zero sets the channel's bit: AOn_VALUE fills
                            // ANALOG_OUTPUT_FLAG and AOn_VALUE_ONPOWERUP fills the power-up flag.
                            // For example, AO2_VALUE = 500 sets bit 1.
                            ushort AO_Flag = 0, AO_flagd = 0;
                            for (byte i = 1; i <= noOfAO; i++)
                            {
                                if (Convert.ToUInt16(registers["AO" + i + "_VALUE"].value) > 0) AO_Flag |= (ushort)(1 << (i - 1));
                                if (Convert.ToUInt16(registers["AO" + i + "_VALUE_ONPOWERUP"].value) > 0) AO_flagd |= (ushort)(1 << (i - 1));
                            }
                            Reg r = registers["ANALOG_OUTPUT_FLAG"];
                            r.value = AO_Flag;
                            r.status = RegisterStatus.Changed;
                            registers["ANALOG_OUTPUT_FLAG"] = r;
                            r = registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"];
                            r.value = AO_flagd;
                            r.status = RegisterStatus.Changed;
                            registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"] = r;
                        }
                        // The checkboxes follow the flag bits, while the value boxes show the raw
                        // per-channel values.
                        for (byte AOindex = 0; AOindex < noOfAO; AOindex++)
                        {
                            (ctrlCol.Find("AO" + AOindex + "State", true)[0] as CheckBox).Checked = Convert.ToBoolean((Convert.ToUInt16(registers["ANALOG_OUTPUT_FLAG"].value.ToString())) & (1 << AOindex));
                            (ctrlCol.Find("AO" + AOindex + "Value", true)[0] as TextBox).Text = registers["AO" + (AOindex + 1) + "_VALUE"].value.ToString();
                            (ctrlCol.Find("AO" + AOindex + "DefState", true)[0] as CheckBox).Checked = Convert.ToBoolean((Convert.ToUInt16(registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"].value.ToString())) & (1 << AOindex));
                            (ctrlCol.Find("AO" + AOindex + "DefValue", true)[0] as TextBox).Text = registers["AO" + (AOindex + 1) + "_VALUE_ONPOWERUP"].value.ToString();

                            if (fileLoadedFromModbusDevice == false)
                            {
                                // BACnet AO config codes are one higher than Modbus codes, so the
                                // code is decremented; for example, BACnet 1 becomes Modbus 0
                                // ("0-10V"). The arithmetic is ushort, so a stored 0 would wrap to
                                // 65535.
                                Reg r = registers["AO" + (AOindex + 1) + "_CFG"];
                                ushort s = Convert.ToUInt16(r.value.ToString());
                                s--;
                                r.value = s;
                                r.status = RegisterStatus.Changed;
                                registers["AO" + (AOindex + 1) + "_CFG"] = r;
                            }

                            (ctrlCol.Find("AO" + AOindex + "CfgLbl", true)[0] as Label).Text = AO_cfgs[Convert.ToUInt16(registers["AO" + (AOindex + 1) + "_CFG"].value.ToString()) & 0b0000_0111];
                        }
                        (ctrlCol.Find("watchdog_ao", true)[0] as TextBox).Text = registers["WATCHDOG-AO"].value.ToString();
                        // Same special-register fill as on the UI page: values that are not null
                        // go into controls whose first match is a TextBox.
                        foreach (string name in new List<string>(specialRegisters.Keys))
                        {
                            if (specialRegisters[name].value == null)
                            {                                                                      
                                continue;
                            }
                            Control[] c = ctrlCol.Find(name, true);
                            if (c[0] is TextBox)
                            {
                                (ctrlCol.Find(name, true)[0] as TextBox).Text = specialRegisters[name].value.ToString();
                            }
                        }
                        return;
                    case 4:

                        // With a BACnet file, the serial framing fields are locked to 1 stop bit,
                        // 8 data bits, no parity and a response delay of 0, and the BACnet id box
                        // gets a fixed default. With a Modbus file, the fields are enabled and
                        // filled from registers. Those combo indexes are offset so that STOP_BITS
                        // 1 maps to index 0, DATA_BITS 7 maps to index 0 (8 maps to 1), and
                        // PARITY_BITS is used as the index directly.
                        if (fileLoadedFromModbusDevice == false)
                        {
                            
                            (ctrlCol.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                            (ctrlCol.Find("databits", true)[0] as ComboBox).Enabled = false;
                            (ctrlCol.Find("parity", true)[0] as ComboBox).Enabled = false;
                            (ctrlCol.Find("response", true)[0] as TextBox).Enabled = false;
                            (ctrlCol.Find("stopbits", true)[0] as ComboBox).Text = "1";
                            (ctrlCol.Find("databits", true)[0] as ComboBox).Text = "8";
                            (ctrlCol.Find("parity", true)[0] as ComboBox).Text = "None";
                            (ctrlCol.Find("response", true)[0] as TextBox).Text = "0";
                            (ctrlCol.Find("BacnetId", true)[0] as TextBox).Text = "826000";
                            
                        }
                        else
                        {
                            (ctrlCol.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                            (ctrlCol.Find("databits", true)[0] as ComboBox).Enabled = true;
                            (ctrlCol.Find("parity", true)[0] as ComboBox).Enabled = true;
                            (ctrlCol.Find("response", true)[0] as TextBox).Enabled = true;
                            (ctrlCol.Find("stopbits", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["STOP_BITS"].value.ToString()) - 1;
                            (ctrlCol.Find("databits", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["DATA_BITS"].value.ToString()) - 7;
                            (ctrlCol.Find("parity", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["PARITY_BITS"].value.ToString());
                            (ctrlCol.Find("response", true)[0] as TextBox).Text = registers["RESPONSE_DELAY"].value.ToString();
                            // Joins the two 16-bit halves as HI << 16 plus LO; for example, HI = 1
                            // and LO = 2 give 65538.
                            uint id = ((uint)Convert.ToUInt16(registers["BACNET_DEVICE_ID_HI"].value) << 16) + Convert.ToUInt16(registers["BACNET_DEVICE_ID_LO"].value);
                            // When both halves are 0xFFFF, the box shows a base plus a DIP address
                            // instead. The base is 826128 for a non-IP BACnet slave, 826126 for an
                            // IP BACnet slave, and 826000 otherwise. IP modules use
                            // ADDR_DIP_BACNET and the others use ADDR_DIP_SWITCH. For example, a
                            // non-IP slave with switch value 5 shows 826133.
                            if (id == 4294967295)
                            {
                                if (isBacNetSlave && isIpModule == false)
                                    (ctrlCol.Find("BacnetId", true)[0] as TextBox).Text = (826128 + Convert.ToUInt16(registers["ADDR_DIP_SWITCH"].value.ToString())).ToString();
                                else
                                    (ctrlCol.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + Convert.ToUInt16(registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value.ToString())).ToString();
                            }
                            else
                                (ctrlCol.Find("BacnetId", true)[0] as TextBox).Text = id.ToString();
                        }
                        // The baud value from a BACnet file is ten times the Modbus value, so it
                        // is divided here with integer division; for example, 19200 becomes 1920.
                        int rsp = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());
                        if (fileLoadedFromModbusDevice == false)
                        {
                            rsp /= 10;
                            Reg r = registers["USER_BAUDRATE"];
                            r.value = rsp;
                            r.status = RegisterStatus.Changed;
                            registers["USER_BAUDRATE"] = r;
                        }
                        (ctrlCol.Find("baudrate", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();
                        return;
                    case 5:
                        // Network settings are shown only on IP modules.
                        if (isIpModule)
                        {
                            
                            Control[] ctrl;
                            // Keys starting with UCI or ACI are skipped here. Any other entry
                            // whose value is not null fills a TextBox, or fills a CheckBox that is
                            // checked only when the value text is exactly "1".
                            foreach (String key in specialRegisters.Keys)
                            {
                                if (specialRegisters[key].value == null)
                                {
                                    continue;
                                }
                                if (key.StartsWith("UCI") || key.StartsWith("ACI"))
                                {
                                    continue;
                                }
                                ctrl = ctrlCol.Find(key, true);
                                if (ctrl[0] is TextBox)
                                {
                                    (ctrlCol.Find(key, true)[0] as TextBox).Text = specialRegisters[key].value.ToString();
                                }
                                else if (ctrl[0] is CheckBox)
                                {
                                    (ctrlCol.Find(key, true)[0] as CheckBox).Checked = (specialRegisters[key].value.ToString().Equals("1") ? true : false);
                                }
                            }
                            // For a BACnet file, MP, CT and RT get fixed values, which replace
                            // anything the loop above wrote into them.
                            if (fileLoadedFromModbusDevice == false)
                            {
                                ctrl = ctrlCol.Find("MP", true);
                                if (ctrl[0] is TextBox)
                                {
                                    (ctrlCol.Find("MP", true)[0] as TextBox).Text = "502";
                                }
                                ctrl = ctrlCol.Find("CT", true);
                                if (ctrl[0] is TextBox)
                                {
                                    (ctrlCol.Find("CT", true)[0] as TextBox).Text = "1000";
                                }
                                ctrl = ctrlCol.Find("RT", true);
                                if (ctrl[0] is TextBox)
                                {
                                    (ctrlCol.Find("RT", true)[0] as TextBox).Text = "1000";
                                }
                            }

                        }
                        break;
                }
            }
            else
            {
                // BACnet module: registers from a Modbus file are unpacked or rescaled into BACnet
                // form. Only pages 0 to 4 have a case here; other page numbers change nothing.
                switch (page)
                {
                    // Counters are shown through ToString, so any stored numeric type works here.
                    case 0:
                        //Digital inputs
                        for (byte diindex = 0; diindex < noOfDI; diindex++)
                        {
                            (ctrlCol.Find("DI" + diindex + "Counter", true)[0] as TextBox).Text = registers["DI" + (diindex + 1) + "_COUNTER"].value.ToString();
                        }
                        return;
                    case 1:
                        //Digital outputs
                        for (byte i = 0; i < noOfDO; i++)
                        {
                            // Unpacks the Modbus masks: bit i of DIGITAL_OUTPUT becomes DO(i+1) as
                            // 1 or 0, and the power-up mask fills DO(i+1)_DEFAULT the same way.
                            // For example, DIGITAL_OUTPUT = 6 gives DO1 = 0, DO2 = 1 and DO3 = 1.
                            // The (int) unboxing requires the masks to be stored as int.
                            if (fileLoadedFromModbusDevice == true)
                            {
                                Reg r = registers["DO" + (i + 1)];
                                r.value = ((int)registers["DIGITAL_OUTPUT"].value & (1 << i)) == (1 << i) ? 1 : 0;
                                r.status = RegisterStatus.Changed;
                                registers["DO" + (i + 1)] = r;
                                r = registers["DO" + (i + 1) + "_DEFAULT"];
                                r.value = ((int)registers["DIGITAL_OUTPUT_STATEONPOWERUP"].value & (1 << i)) == (1 << i) ? 1 : 0;
                                r.status = RegisterStatus.Changed;
                                registers["DO" + (i + 1) + "_DEFAULT"] = r;
                            }

                            (ctrlCol.Find("DO" + i + "State", true)[0] as CheckBox).Checked = registers["DO" + (i + 1)].value.ToString() == "0" ? false : true;
                            (ctrlCol.Find("DO" + i + "DefState", true)[0] as CheckBox).Checked = registers["DO" + (i + 1) + "_DEFAULT"].value.ToString() == "0" ? false : true;
                        }

                        (ctrlCol.Find("watchdog_do", true)[0] as TextBox).Text = registers["WATCHDOG-DO"].value.ToString();
                        return;
                    case 2:

                        for (byte UIindex = 0; UIindex < noOfUI; UIindex++)
                        {
                            UInt16 cfg = Convert.ToUInt16(registers["UI" + (UIindex + 1) + "_TEMP_CFG"].value.ToString());

                            // The Modbus code is converted with ConvertModbusUICfgToBacnet, and
                            // the local cfg is updated too. The label lookup below then uses the
                            // BACnet table with the full code and no bit mask.
                            if (fileLoadedFromModbusDevice == true)
                            {
                                Reg r = registers["UI" + (UIindex + 1) + "_TEMP_CFG"];
                                cfg = ConvertModbusUICfgToBacnet(cfg);
                                r.value = cfg;
                                r.status = RegisterStatus.Changed;
                                registers["UI" + (UIindex + 1) + "_TEMP_CFG"] = r;
                            }
                            (ctrlCol.Find("UI" + UIindex + "CfgLbl", true)[0] as Label).Text = UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(cfg) ? UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames[cfg] : UIConfig.SensorTypes.UnknownSensor;

                            // After the unit is updated, the temperature label shows 0 followed by
                            // the unit, not a register value.
                            universalInputTemperatureUnits[UIindex] = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromRegisterValue(cfg, universalInputTemperatureUnits[UIindex]);
                            (ctrlCol.Find("UI" + UIindex + "Temperature", true)[0] as Label).Text = "0 " + universalInputTemperatureUnits[UIindex];
                            (ctrlCol.Find("UI" + UIindex + "Filter", true)[0] as TextBox).Text = registers["UI" + (UIindex + 1) + "_FILTER_CFG"].value.ToString();

                            // UCIn is read only from a BACnet file and shown with one decimal; for
                            // example, 0.46 shows as "0.5".
                            if (fileLoadedFromModbusDevice == false)
                            {
                                float tCorr2 = Convert.ToSingle(registers["UCI" + (UIindex + 1) + ""].value);
                                (ctrlCol.Find("UCI" + (UIindex + 1) + "", true)[0] as TextBox).Text = tCorr2.ToString("0.0");
                            }

                            // Derives the resolution from bit UIindex of the Modbus flag: a set
                            // bit gives 2 (16-bit) and a clear bit gives 1 (12-bit). For example,
                            // a flag of 4 sets UI3_RESOLUTION to 2.
                            if (fileLoadedFromModbusDevice == true)
                            {
                                Reg r = registers["UI" + (UIindex + 1) + "_RESOLUTION"];
                                r.value = ((int)registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"].value & (1 << UIindex)) == (1 << UIindex) ? 2 : 1;
                                r.status = RegisterStatus.Changed;
                                registers["UI" + (UIindex + 1) + "_RESOLUTION"] = r;
                                if (registers["UI" + (UIindex + 1) + "_RESOLUTION"].value.ToString().Equals("2"))
                                {
                                    (ctrlCol.Find("UI" + UIindex + "Resolution12", true)[0] as RadioButton).Checked = false;
                                    (ctrlCol.Find("UI" + UIindex + "Resolution16", true)[0] as RadioButton).Checked = true;
                                }
                                else
                                {
                                    (ctrlCol.Find("UI" + UIindex + "Resolution12", true)[0] as RadioButton).Checked = true;
                                    (ctrlCol.Find("UI" + UIindex + "Resolution16", true)[0] as RadioButton).Checked = false;
                                }
                            }
                            else
                            {
                                // From a BACnet file, only the exact text "1" selects 12-bit and
                                // every other value selects 16-bit. The Modbus path above is the
                                // reverse, where only 2 selects 16-bit.
                                if (registers["UI" + (UIindex + 1) + "_RESOLUTION"].value.ToString() == "1")
                                {
                                    (ctrlCol.Find("UI" + UIindex + "Resolution12", true)[0] as RadioButton).Checked = true;
                                    (ctrlCol.Find("UI" + UIindex + "Resolution16", true)[0] as RadioButton).Checked = false;
                                }
                                else
                                {
                                    (ctrlCol.Find("UI" + UIindex + "Resolution12", true)[0] as RadioButton).Checked = false;
                                    (ctrlCol.Find("UI" + UIindex + "Resolution16", true)[0] as RadioButton).Checked = true;
                                }
                            }
                        }
                        return;
                    case 3:
                        string[] AO_cfgs = { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" };

                        // In this branch the State checkboxes follow whether each value is above
                        // zero, as there are no flag registers to read.
                        for (byte AOindex = 0; AOindex < noOfAO; AOindex++)
                        {
                            (ctrlCol.Find("AO" + AOindex + "State", true)[0] as CheckBox).Checked = Convert.ToUInt16(registers["AO" + (AOindex + 1) + "_VALUE"].value) > 0 ? true : false;
                            (ctrlCol.Find("AO" + AOindex + "DefState", true)[0] as CheckBox).Checked = Convert.ToUInt16(registers["AO" + (AOindex + 1) + "_VALUE_ONPOWERUP"].value) > 0 ? true : false;
                            (ctrlCol.Find("AO" + AOindex + "Value", true)[0] as TextBox).Text = registers["AO" + (AOindex + 1) + "_VALUE"].value.ToString();
                            (ctrlCol.Find("AO" + AOindex + "DefValue", true)[0] as TextBox).Text = registers["AO" + (AOindex + 1) + "_VALUE_ONPOWERUP"].value.ToString();

                            // Modbus AO codes are one lower than BACnet codes, so they are
                            // incremented; for example, Modbus 0 becomes BACnet 1. The label then
                            // indexes with code minus 1, so BACnet codes 1 to 6 map onto the six
                            // texts.
                            if (fileLoadedFromModbusDevice == true)
                            {
                                Reg r = registers["AO" + (AOindex + 1) + "_CFG"];
                                ushort s = Convert.ToUInt16(r.value.ToString());
                                s++;
                                r.value = s;
                                r.status = RegisterStatus.Changed;
                                registers["AO" + (AOindex + 1) + "_CFG"] = r;
                            }

                            (ctrlCol.Find("AO" + AOindex + "CfgLbl", true)[0] as Label).Text = AO_cfgs[Convert.ToUInt16(registers["AO" + (AOindex + 1) + "_CFG"].value.ToString()) - 1];

                            // ACIn is read only from a BACnet file and shown with one decimal, in
                            // the same way as UCIn.
                            if (fileLoadedFromModbusDevice == false)
                            {
                                float tCorr2 = Convert.ToSingle(registers["ACI" + (AOindex + 1) + ""].value);
                                (ctrlCol.Find("ACI" + (AOindex + 1) + "", true)[0] as TextBox).Text = tCorr2.ToString("0.0");
                            }
                        }
                        (ctrlCol.Find("watchdog_ao", true)[0] as TextBox).Text = registers["WATCHDOG-AO"].value.ToString();
                        return;
                    case 4:
                        // The text box shows the local value, which equals the stored register in
                        // both cases; for example, Modbus 1920 becomes 19200.
                        int burateBacNet = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());
                        if (fileLoadedFromModbusDevice == true)
                        {
                            burateBacNet *= 10;
                            Reg r = registers["USER_BAUDRATE"];
                            r.value = burateBacNet;
                            r.status = RegisterStatus.Changed;
                            registers["USER_BAUDRATE"] = r;
                        }
                        (ctrlCol.Find("USER_BAUDRATE", true)[0] as TextBox).Text = burateBacNet.ToString();


                        // On IP modules the network registers are always refreshed, whatever the
                        // file type. IP, MASK, GATEWAY, HTTP_PORT and UDP_PORT take the text of
                        // the bacnetSpecialRegisters entries IP, SN, GW, HP and BP, are marked
                        // Changed, and are shown in the matching boxes.
                        if (isIpModule)
                        {
                            Reg r = registers["IP"];
                            r.value = bacnetSpecialRegisters["IP"].value.ToString();
                            r.status = RegisterStatus.Changed;
                            registers["IP"] = r;
                            r = registers["MASK"];
                            r.value = bacnetSpecialRegisters["SN"].value.ToString();
                            r.status = RegisterStatus.Changed;
                            registers["MASK"] = r;
                            r = registers["GATEWAY"];
                            r.value = bacnetSpecialRegisters["GW"].value.ToString();
                            r.status = RegisterStatus.Changed;
                            registers["GATEWAY"] = r;
                            r = registers["HTTP_PORT"];
                            r.value = bacnetSpecialRegisters["HP"].value.ToString();
                            r.status = RegisterStatus.Changed;
                            registers["HTTP_PORT"] = r;
                            r = registers["UDP_PORT"];
                            r.value = bacnetSpecialRegisters["BP"].value.ToString();
                            r.status = RegisterStatus.Changed;
                            registers["UDP_PORT"] = r;
                            (ctrlCol.Find("IP", true)[0] as TextBox).Text = bacnetSpecialRegisters["IP"].value.ToString();
                            (ctrlCol.Find("MASK", true)[0] as TextBox).Text = bacnetSpecialRegisters["SN"].value.ToString();
                            (ctrlCol.Find("GATEWAY", true)[0] as TextBox).Text = bacnetSpecialRegisters["GW"].value.ToString();
                            (ctrlCol.Find("HTTP_PORT", true)[0] as TextBox).Text = bacnetSpecialRegisters["HP"].value.ToString();
                            (ctrlCol.Find("UDP_PORT", true)[0] as TextBox).Text = bacnetSpecialRegisters["BP"].value.ToString();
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
