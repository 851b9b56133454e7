/*
 * Moves ModuleLP settings between the registers dictionary and the named WinForms controls of the
 * module's tab. readControls copies the serial-link fields from the controls into registers.
 * updateControlsWithDataFromFile does the reverse for one selected page, and only for modules that
 * are not BACnet modules. Packed configuration registers are split bit by bit into two-item combo
 * boxes, where index 1 means the bit is set and 0 means it is clear. Several numeric registers are
 * shown divided by 10 or 100. Each control is found by name with Find(name, true), which searches
 * nested containers, and [0] throws when no control matches.
 */
using System;
using System.Windows.Forms;
using MixConfigurator.Communication;
using System.Linq;
using System.IO.BACnet;

namespace MixConfigurator.Modules
{
    public partial class ModuleLP : Module
    {
        /// <summary>
        /// Writes the serial-link settings back into registers. The combo offsets used here (+1 for
        /// stop bits, +7 for data bits, none for parity) are exactly the ones that page 9 of
        /// updateControlsWithDataFromFile subtracts, so a load followed by a read returns the same
        /// values.
        /// </summary>
        protected override void readControls()
        {
            Control.ControlCollection controlsInTab = getControls().Controls;

            // Each Reg is copied out, changed and stored back under the same key, so the
            // dictionary ends up holding the new value even if Reg is a value type.
            Reg reg = registers["BOUD_RATE"]; 
            UInt16 value = 0;

            // TryParse yields 0 when the text is empty, is not a number, or lies outside 0..65535.
            // For example, "9600" stores 9600, while "70000" or "" stores 0.
            UInt16.TryParse((controlsInTab.Find("baudrate", true)[0] as TextBox).Text, out value);

            reg.value = value;
            registers["BOUD_RATE"] = reg;


            reg = registers["STOP_BITS"];
            // Index 0 stores 1 stop bit and index 1 stores 2. If nothing is selected,
            // SelectedIndex is -1 and 0 is stored.
            reg.value = (controlsInTab.Find("stopbits", true)[0] as ComboBox).SelectedIndex + 1;
            registers["STOP_BITS"] = reg;

            reg = registers["DATA_BITS"];
            // Index 0 stores 7 data bits and index 1 stores 8. If nothing is selected, 6 is
            // stored.
            reg.value = (controlsInTab.Find("databits", true)[0] as ComboBox).SelectedIndex + 7;
            registers["DATA_BITS"] = reg;

            reg = registers["PARITY_BITS"];
            // The parity register takes the raw combo index, so the item order in the combo
            // defines the encoding.
            reg.value = (controlsInTab.Find("parity", true)[0] as ComboBox).SelectedIndex;
            registers["PARITY_BITS"] = reg;

            reg = registers["REPLY_DELAY"];
            value = 0;
            // Uses the same parse rule as the baud rate: any text that is not a valid UInt16 gives
            // a reply delay of 0.
            UInt16.TryParse((controlsInTab.Find("response", true)[0] as TextBox).Text, out value);
            reg.value = value;
            registers["REPLY_DELAY"] = reg;
        }

        /// <summary>
        /// Fills the controls of one tab page from registers. The page argument picks which group
        /// of fields is filled. Page numbers outside 0..9 leave every control unchanged, and so
        /// does any call on a BACnet module.
        /// </summary>
        protected override void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page)
        {
            // Set while controls are filled so change handlers can tell that an edit came from
            // code rather than the user. It is cleared in the finally block at the end of the
            // method, also after an exception part way through.
            silentUpdate = true;
            try
            {
            // The whole tab's collection is searched on each Find. A control that exists on
            // another page of the same tab can therefore still be matched by name.
            Control.ControlCollection controlsInTab = getControls().Controls;

            
            // For BACnet modules the switch is skipped entirely. silentUpdate is still raised and
            // then cleared.
            if (!isBacnetModule)
            {
                switch (page)
                {
                    case 0:
                        {
                            // When DEVICE_CONFIGURATION is null, the six combos keep their earlier
                            // selection. The text fields that follow are not guarded, so their
                            // registers must hold a value, or ToString throws.
                            if (registers["DEVICE_CONFIGURATION"].value != null)
                            {
                                // Bit 0 maps to beeper, bit 1 to time format, bit 2 to temperature
                                // unit, bit 3 to LCD illumination, bit 4 to keypad illumination
                                // and bit 11 (2048) to panel mode. For example, 2057 = 2048 + 8 +
                                // 1 selects index 1 for BEEPER, LCD_ILLUMINATION and PANEL_MODE,
                                // and index 0 for the other three.
                                uint value = Convert.ToUInt32(registers["DEVICE_CONFIGURATION"].value);

                                (controlsInTab.Find("BEEPER", true)[0] as ComboBox).SelectedIndex = (value & 1) == 1 ? 1 : 0;
                                (controlsInTab.Find("TIME_FORMAT", true)[0] as ComboBox).SelectedIndex = (value & 2) == 2 ? 1 : 0;
                                (controlsInTab.Find("TEMPERATURE_UNIT", true)[0] as ComboBox).SelectedIndex = (value & 4) == 4 ? 1 : 0;
                                (controlsInTab.Find("LCD_ILLUMINATION", true)[0] as ComboBox).SelectedIndex = (value & 8) == 8 ? 1 : 0;
                                (controlsInTab.Find("KEYPAD_ILLUMINATION", true)[0] as ComboBox).SelectedIndex = (value & 16) == 16 ? 1 : 0;
                                (controlsInTab.Find("PANEL_MODE", true)[0] as ComboBox).SelectedIndex = (value & 2048) == 2048 ? 1 : 0;
                            }

                            (controlsInTab.Find("PANEL_PASSWORD", true)[0] as TextBox).Text = registers["PANEL_PASSWORD"].value.ToString();
                            (controlsInTab.Find("ENTER_MENU_TIME", true)[0] as TextBox).Text = registers["ENTER_MENU_TIME"].value.ToString();
                            (controlsInTab.Find("EXIT_EDIT_TIME", true)[0] as TextBox).Text = registers["EXIT_EDIT_TIME"].value.ToString();
                            (controlsInTab.Find("EXIT_MENU_TIME", true)[0] as TextBox).Text = registers["EXIT_MENU_TIME"].value.ToString();
                            (controlsInTab.Find("REFRESH_TIME", true)[0] as TextBox).Text = registers["REFRESH_TIME"].value.ToString();
                        }
                        break;

                    case 1: //lcd
                        {
                            // Page 1 reads the same PANEL_MODE (bit 11) and LCD_ILLUMINATION (bit
                            // 3) bits from DEVICE_CONFIGURATION, so pages 0 and 1 always agree on
                            // them.
                            if (registers["DEVICE_CONFIGURATION"].value != null)
                            {
                                uint value = Convert.ToUInt32(registers["DEVICE_CONFIGURATION"].value);
                                (controlsInTab.Find("PANEL_MODE", true)[0] as ComboBox).SelectedIndex = (value & 2048) == 2048 ? 1 : 0;
                                (controlsInTab.Find("LCD_ILLUMINATION", true)[0] as ComboBox).SelectedIndex = (value & 8) == 8 ? 1 : 0;
                            }

                            (controlsInTab.Find("LCD_TIME_TO_IDLE", true)[0] as TextBox).Text = registers["LCD_TIME_TO_IDLE"].value.ToString();
                            (controlsInTab.Find("LCD_TIME_TO_STANDBY", true)[0] as TextBox).Text = registers["LCD_TIME_TO_STANDBY"].value.ToString();
                            (controlsInTab.Find("LCD_ILLUMINATION_FOR_ACTIVE_MODE", true)[0] as TextBox).Text = registers["LCD_ILLUMINATION_FOR_ACTIVE_MODE"].value.ToString();
                            (controlsInTab.Find("LCD_ILLUMINATION_FOR_IDLE_MODE", true)[0] as TextBox).Text = registers["LCD_ILLUMINATION_FOR_IDLE_MODE"].value.ToString();
                            (controlsInTab.Find("LCD_ILLUMINATION_FOR_STANDBY_MODE", true)[0] as TextBox).Text = registers["LCD_ILLUMINATION_FOR_STANDBY_MODE"].value.ToString();
                        }
                        break;

                    case 2: //keypad
                        {
                            if (registers["DEVICE_CONFIGURATION"].value != null)
                            {
                                // Keypad mode is bit 12 of DEVICE_CONFIGURATION. For example, 4096
                                // selects index 1 and 2048 selects index 0.
                                uint value = Convert.ToUInt32(registers["DEVICE_CONFIGURATION"].value);
                                (controlsInTab.Find("KEYPAD_MODE", true)[0] as ComboBox).SelectedIndex = (value & 4096) == 4096 ? 1 : 0;
                            }

                            (controlsInTab.Find("KEYPAD_TIME_TO_IDLE", true)[0] as TextBox).Text = registers["KEYPAD_TIME_TO_IDLE"].value.ToString();
                            (controlsInTab.Find("KEYPAD_TIME_TO_STANDBY", true)[0] as TextBox).Text = registers["KEYPAD_TIME_TO_STANDBY"].value.ToString();
                            (controlsInTab.Find("KEYPAD_ILLUMINATION_CURRENT_VALUE", true)[0] as TextBox).Text = registers["KEYPAD_ILLUMINATION_CURRENT_VALUE"].value.ToString();
                            (controlsInTab.Find("KEYPAD_ILLUMINATION_FOR_ACTIVE_MODE", true)[0] as TextBox).Text = registers["KEYPAD_ILLUMINATION_FOR_ACTIVE_MODE"].value.ToString();
                            (controlsInTab.Find("KEYPAD_ILLUMINATION_FOR_IDLE_MODE", true)[0] as TextBox).Text = registers["KEYPAD_ILLUMINATION_FOR_IDLE_MODE"].value.ToString();
                            (controlsInTab.Find("KEYPAD_ILLUMINATION_FOR_STANDBY_MODE", true)[0] as TextBox).Text = registers["KEYPAD_ILLUMINATION_FOR_STANDBY_MODE"].value.ToString();
                        }
                        break;

                    case 3: //temperature sensor
                        {
                            // TEMPERATURE_OFFSET is stored in tenths and shown with one decimal.
                            // For example, -15 gives "-1.5" and 20 gives "2.0". The decimal
                            // separator follows the current culture.
                            if (registers["TEMPERATURE_CONFIGURATION"].value != null)
                            {
                                // Bit 0 sets ACTIVE and bit 4 (16) sets THIRD_POINT_ACTIVE. For
                                // example, 17 selects index 1 for both.
                                uint value = Convert.ToUInt32(registers["TEMPERATURE_CONFIGURATION"].value);
                                (controlsInTab.Find("ACTIVE", true)[0] as ComboBox).SelectedIndex = (value & 1) == 1 ? 1 : 0;
                                (controlsInTab.Find("THIRD_POINT_ACTIVE", true)[0] as ComboBox).SelectedIndex = (value & (1 << 4)) == (1 << 4) ? 1 : 0;
                            }
                            (controlsInTab.Find("TEMPERATURE_FILTER", true)[0] as TextBox).Text = registers["TEMPERATURE_FILTER"].value.ToString();
                            (controlsInTab.Find("TEMPERATURE_OFFSET", true)[0] as TextBox).Text = (Convert.ToSingle(registers["TEMPERATURE_OFFSET"].value) / 10.0F).ToString("0.0");

                            // Name registers are decoded by revertStringFromRegister only when
                            // they hold a value. Otherwise the text box keeps its previous text.
                            if (registers["TEMPERATURE_NAME"].value != null)
                            {
                                (controlsInTab.Find("TEMPERATURE_NAME", true)[0] as TextBox).Text = revertStringFromRegister("TEMPERATURE_NAME");
                            }
                        }
                        break;

                    // The humidity controls are enabled before they are filled, and they stay
                    // enabled after the method ends. HUMIDITY_SENSOR is enabled but not filled
                    // here.
                    case 4: //humidity sensor
                        {
                            (controlsInTab.Find("HUMIDITY_ACTIVE", true)[0] as ComboBox).Enabled = true;
                            (controlsInTab.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0] as ComboBox).Enabled = true;
                            (controlsInTab.Find("HUMIDITY_SENSOR", true)[0] as TextBox).Enabled = true;
                            (controlsInTab.Find("HUMIDITY_FILTER", true)[0] as TextBox).Enabled = true;
                            (controlsInTab.Find("HUMIDITY_OFFSET", true)[0] as TextBox).Enabled = true;
                            (controlsInTab.Find("HUMIDITY_NAME", true)[0] as TextBox).Enabled = true;

                            if (registers["HUMIDITY_CONFIGURATION"].value != null)
                            {
                                // The bit layout matches the temperature page: bit 0 is active and
                                // bit 4 is third point active.
                                uint value = Convert.ToUInt32(registers["HUMIDITY_CONFIGURATION"].value);
                                (controlsInTab.Find("HUMIDITY_ACTIVE", true)[0] as ComboBox).SelectedIndex = (value & 1) == 1 ? 1 : 0;
                                (controlsInTab.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0] as ComboBox).SelectedIndex = (value & (1 << 4)) == (1 << 4) ? 1 : 0;
                            }
                            (controlsInTab.Find("HUMIDITY_FILTER", true)[0] as TextBox).Text = registers["HUMIDITY_FILTER"].value.ToString();
                            (controlsInTab.Find("HUMIDITY_OFFSET", true)[0] as TextBox).Text = (Convert.ToSingle(registers["HUMIDITY_OFFSET"].value) / 10.0F).ToString();

                            // HUMIDITY_OFFSET above is also divided by 10 but formatted without
                            // "0.0". So 25 shows as "2.5", while 20 shows as "2" rather than
                            // "2.0".
                            if (registers["HUMIDITY_NAME"].value != null)
                            {
                                (controlsInTab.Find("HUMIDITY_NAME", true)[0] as TextBox).Text = revertStringFromRegister("HUMIDITY_NAME");
                            }
                        }
                        break;

                    // Eleven CO2 controls are enabled before filling. CO2_STATE and CO2_SENSOR are
                    // enabled but get no value on this page.
                    case 5: //co2 sensor
                        {
                            (controlsInTab.Find("CO2_STATE", true)[0] as TextBox).Enabled = true;
                            (controlsInTab.Find("CO2_ACTIVE", true)[0] as ComboBox).Enabled = true;
                            (controlsInTab.Find("IN_ALARM_LCD_FLASHING", true)[0] as ComboBox).Enabled = true;
                            (controlsInTab.Find("IN_ALARM_BUZZER", true)[0] as ComboBox).Enabled = true;
                            (controlsInTab.Find("IN_ALARM_SHOW_HIGH", true)[0] as ComboBox).Enabled = true;
                            (controlsInTab.Find("CO2_SENSOR", true)[0] as TextBox).Enabled = true;
                            (controlsInTab.Find("CO2_FILTER", true)[0] as TextBox).Enabled = true;
                            (controlsInTab.Find("CO2_OFFSET", true)[0] as TextBox).Enabled = true;
                            (controlsInTab.Find("CO2_SETPOINT", true)[0] as TextBox).Enabled = true;
                            (controlsInTab.Find("CO2_HYSTERESIS", true)[0] as TextBox).Enabled = true;
                            (controlsInTab.Find("CO2_NAME", true)[0] as TextBox).Enabled = true;

                            if (registers["CO2_CONFIGURATION"].value != null)
                            {
                                // Only bit 0 of CO2_CONFIGURATION is shown here, as CO2_ACTIVE.
                                uint value = Convert.ToUInt32(registers["CO2_CONFIGURATION"].value);
                                (controlsInTab.Find("CO2_ACTIVE", true)[0] as ComboBox).SelectedIndex = (value & 1) == 1 ? 1 : 0;
                            }

                            if (registers["CO2_ADDITIONAL"].value != null)
                            {
                                // The alarm options use bits 5, 6 and 7 (32, 64, 128) of
                                // CO2_ADDITIONAL. For example, 96 turns on LCD flashing and the
                                // buzzer but not show-high.
                                uint value = Convert.ToUInt32(registers["CO2_ADDITIONAL"].value);
                                (controlsInTab.Find("IN_ALARM_LCD_FLASHING", true)[0] as ComboBox).SelectedIndex = (value & 32) == 32 ? 1 : 0;
                                (controlsInTab.Find("IN_ALARM_BUZZER", true)[0] as ComboBox).SelectedIndex = (value & 64) == 64 ? 1 : 0;
                                (controlsInTab.Find("IN_ALARM_SHOW_HIGH", true)[0] as ComboBox).SelectedIndex = (value & 128) == 128 ? 1 : 0;
                            }
                            (controlsInTab.Find("CO2_FILTER", true)[0] as TextBox).Text = registers["CO2_FILTER"].value.ToString();
                            (controlsInTab.Find("CO2_OFFSET", true)[0] as TextBox).Text = registers["CO2_OFFSET"].value.ToString();
                            // Unlike its neighbours, the setpoint passes through Convert.ToUInt32
                            // first. A null register therefore shows "0" instead of throwing, but
                            // a negative value throws OverflowException.
                            uint val = Convert.ToUInt32(registers["CO2_SETPOINT"].value);
                            (controlsInTab.Find("CO2_SETPOINT", true)[0] as TextBox).Text = val.ToString();
                            (controlsInTab.Find("CO2_HYSTERESIS", true)[0] as TextBox).Text = registers["CO2_HYSTERESIS"].value.ToString();

                            if (registers["CO2_NAME"].value != null)
                            {
                                (controlsInTab.Find("CO2_NAME", true)[0] as TextBox).Text = revertStringFromRegister("CO2_NAME");
                            }

                        }
                        break;

                    // SETPOINT_DEFAULT, LOW_LIMIT, HIGH_LIMIT and OFFSET_RANGE are divided by 10,
                    // and SETPOINT_STEP by 100, all shown with one decimal. For example, a default
                    // of 215 shows "21.5" and a step of 50 shows "0.5". Steps finer than 0.1 are
                    // rounded in the display.
                    case 6: //setpoint
                        {
                            if (registers["SETPOINT_CONFIGURATION"].value != null)
                            {
                                // Bits 0 to 5 map in order to active, editable, operating mode,
                                // display, third point active and fast edit mode.
                                uint value = Convert.ToUInt32(registers["SETPOINT_CONFIGURATION"].value);
                                (controlsInTab.Find("SETPOINT_ACTIVE", true)[0] as ComboBox).SelectedIndex = (value & 1) == 1 ? 1 : 0;
                                (controlsInTab.Find("SETPOINT_EDITABLE", true)[0] as ComboBox).SelectedIndex = (value & 2) == 2 ? 1 : 0;
                                (controlsInTab.Find("SETPOINT_OPERATING_MODE", true)[0] as ComboBox).SelectedIndex = (value & 4) == 4 ? 1 : 0;
                                (controlsInTab.Find("SETPOINT_DISPLAY", true)[0] as ComboBox).SelectedIndex = (value & 8) == 8 ? 1 : 0;
                                (controlsInTab.Find("SETPOINT_THIRD_POINT_ACTIVE", true)[0] as ComboBox).SelectedIndex = (value & (1 << 4)) == (1 << 4) ? 1 : 0;
                                (controlsInTab.Find("SETPOINT_FAST_EDIT_MODE", true)[0] as ComboBox).SelectedIndex = (value & (1 << 5)) == (1 << 5) ? 1 : 0;
                            }

                            (controlsInTab.Find("ACTUAL_SETPOINT", true)[0] as TextBox).Text = registers["ACTUAL_SETPOINT"].value.ToString();
                            (controlsInTab.Find("EFFECTIVE_SETPOINT", true)[0] as TextBox).Text = registers["EFFECTIVE_SETPOINT"].value.ToString();
                            (controlsInTab.Find("OFFSET_SETPOINT", true)[0] as TextBox).Text = registers["OFFSET_SETPOINT"].value.ToString();
                            (controlsInTab.Find("SETPOINT_DEFAULT", true)[0] as TextBox).Text = (Convert.ToSingle(registers["SETPOINT_DEFAULT"].value) / 10.0F).ToString("0.0");
                            (controlsInTab.Find("SETPOINT_LOW_LIMIT", true)[0] as TextBox).Text = (Convert.ToSingle(registers["SETPOINT_LOW_LIMIT"].value) / 10.0F).ToString("0.0");
                            (controlsInTab.Find("SETPOINT_HIGH_LIMIT", true)[0] as TextBox).Text = (Convert.ToSingle(registers["SETPOINT_HIGH_LIMIT"].value) / 10.0F).ToString("0.0");
                            (controlsInTab.Find("SETPOINT_OFFSET_RANGE", true)[0] as TextBox).Text = (Convert.ToSingle(registers["SETPOINT_OFFSET_RANGE"].value) / 10.0F).ToString("0.0");
                            (controlsInTab.Find("SETPOINT_STEP", true)[0] as TextBox).Text = (Convert.ToSingle(registers["SETPOINT_STEP"].value) / 100.0F).ToString("0.0");

                            if (registers["SETPOINT_NAME"].value != null)
                            {
                                (controlsInTab.Find("SETPOINT_NAME", true)[0] as TextBox).Text = revertStringFromRegister("SETPOINT_NAME");
                            }
                        }
                        break;

                    // Enumerated fan registers are used directly as combo indexes, and
                    // out-of-range values fall back to index 0. For example, a FAN_CURRENT_SPEED
                    // of 9 selects 0 and 3 selects 3. The limits are 7 for speed and type, and 6
                    // for mode.
                    case 7: //fan
                        {
                            if (registers["FAN_CONFIGURATION"].value != null)
                            {
                                // The fan flags are bits 0, 1, 2, 5 (32) and 6 (64). Bits 3 and 4
                                // are not shown on this page.
                                uint value = Convert.ToUInt32(registers["FAN_CONFIGURATION"].value);
                                (controlsInTab.Find("VISIBLE_FAN_CURRENT_SPEED", true)[0] as ComboBox).SelectedIndex = (value & 1) == 1 ? 1 : 0;
                                (controlsInTab.Find("FAN_EDITABLE", true)[0] as ComboBox).SelectedIndex = (value & 2) == 2 ? 1 : 0;
                                (controlsInTab.Find("FAN_PART_EDITABLE", true)[0] as ComboBox).SelectedIndex = (value & 4) == 4 ? 1 : 0;
                                (controlsInTab.Find("FAN_FAST_EDIT_MODE", true)[0] as ComboBox).SelectedIndex = (value & (1 << 5)) == (1 << 5) ? 1 : 0;
                                (controlsInTab.Find("FAN_LOCAL_MODE", true)[0] as ComboBox).SelectedIndex = (value & (1 << 6)) == (1 << 6) ? 1 : 0;
                            }

                            (controlsInTab.Find("FAN_ICON_FLASHING_TIME", true)[0] as TextBox).Text = registers["FAN_ICON_FLASHING_TIME"].value.ToString();
                            (controlsInTab.Find("FAN_CURRENT_SPEED", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["FAN_CURRENT_SPEED"].value) >= 7 ? 0 : Convert.ToUInt16(registers["FAN_CURRENT_SPEED"].value);
                            (controlsInTab.Find("FAN_MODE", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["FAN_MODE"].value) >= 6 ? 0 : Convert.ToUInt16(registers["FAN_MODE"].value);
                            (controlsInTab.Find("FAN_TYPE", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["FAN_TYPE"].value) >= 7 ? 0 : Convert.ToUInt16(registers["FAN_TYPE"].value);

                            // Mode names 0 to 4 use identical names for the register and its text
                            // box, FAN_MODE_0_NAME through FAN_MODE_4_NAME. Each one is filled
                            // only when its register is set.
                            for (int i = 0; i < 5; ++i)
                            {
                                string regname = String.Format("FAN_MODE_{0}_NAME", i);
                                if (registers[regname].value != null)
                                {
                                    string str = revertStringFromRegister(regname);
                                    (controlsInTab.Find(regname, true)[0] as TextBox).Text = str;
                                }
                            }
                        }
                        break;

                    // Occupancy uses bits 0, 1, 5 and 6 of its configuration register.
                    // OCCUPANCY_CURRENT_STATUS of 4 or more, and OCCUPANCY_MODE of 2 or more, fall
                    // back to index 0.
                    case 8: //occupancy
                        {
                            if (registers["OCCUPANCY_CONFIGURATION"].value != null)
                            {
                                uint value = Convert.ToUInt32(registers["OCCUPANCY_CONFIGURATION"].value);
                                (controlsInTab.Find("VISIBLE_OCCUPIED_STATUS", true)[0] as ComboBox).SelectedIndex = (value & 1) == 1 ? 1 : 0;
                                (controlsInTab.Find("OCCUPANCY_EDITABLE", true)[0] as ComboBox).SelectedIndex = (value & 2) == 2 ? 1 : 0;
                                (controlsInTab.Find("OCCUPANCY_FAST_EDIT_MODE", true)[0] as ComboBox).SelectedIndex = (value & (1 << 5)) == (1 << 5) ? 1 : 0;
                                (controlsInTab.Find("OCCUPANCY_LOCAL_MODE", true)[0] as ComboBox).SelectedIndex = (value & (1 << 6)) == (1 << 6) ? 1 : 0;
                            }

                            (controlsInTab.Find("OCCUPANCY_CURRENT_STATUS", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["OCCUPANCY_CURRENT_STATUS"].value) >= 4 ? 0 : Convert.ToUInt16(registers["OCCUPANCY_CURRENT_STATUS"].value);
                            (controlsInTab.Find("OCCUPANCY_MODE", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["OCCUPANCY_MODE"].value) >= 2 ? 0 : Convert.ToUInt16(registers["OCCUPANCY_MODE"].value);
                            // The occupied and unoccupied LCD texts are decoded independently, so
                            // a missing value leaves only that one box unchanged.
                            if (registers["LCD_DISPLAY_FOR_OCC_MODE"].value != null)
                            {
                                (controlsInTab.Find("LCD_DISPLAY_FOR_OCC_MODE", true)[0] as TextBox).Text = revertStringFromRegister("LCD_DISPLAY_FOR_OCC_MODE");
                            }
                            if (registers["LCD_DISPLAY_FOR_UNOC_MODE"].value != null)
                            {
                                (controlsInTab.Find("LCD_DISPLAY_FOR_UNOC_MODE", true)[0] as TextBox).Text = revertStringFromRegister("LCD_DISPLAY_FOR_UNOC_MODE");
                            }

                        }
                        break;

                    // The UART fields are the inverse of readControls. Stop bits use value - 1,
                    // data bits use value - 7, and parity uses the raw value. For example,
                    // DATA_BITS 8 selects index 1. A stored 0 stop bits gives -1, which clears the
                    // selection. An index past the last item throws.
                    case 9: // Modbus/Bacnet
                        {
                            // The 32-bit device id is HI << 16 plus LO, with HI cast to uint first
                            // so the shift is done unsigned. For example, HI 1 and LO 2 give
                            // 65538.
                            uint value = (((uint)Convert.ToUInt16(registers["BACNET_DEVICE_ID_HI"].value)) << 16) + Convert.ToUInt16(registers["BACNET_DEVICE_ID_LO"].value);

                            if (value == (0xFFFFFFFF))
                            {//if bacnet ID is 0xFFFFFFFF => ID is derived from the DIP switch address
                                // The DIP address is added to 826128 for a BACnet slave that is
                                // not an IP module, and to 826000 otherwise. For example, DIP
                                // address 5 shows 826133 or 826005.
                                if (isBacNetSlave && !isIpModule)
                                    (controlsInTab.Find("BacnetId", true)[0] as TextBox).Text = (826128 + Convert.ToUInt16(registers["ADDR_DIP_SWITCH"].value.ToString())).ToString();
                                else
                                    (controlsInTab.Find("BacnetId", true)[0] as TextBox).Text = (826000 + Convert.ToUInt16(registers["ADDR_DIP_SWITCH"].value.ToString())).ToString();
                            }
                            else
                                (controlsInTab.Find("BacnetId", true)[0] as TextBox).Text = value.ToString();



                            (controlsInTab.Find("MODBUS_ADDRESS", true)[0] as TextBox).Text = registers["MODBUS_ADDRESS"].value.ToString();


                            //uart settings
                            (controlsInTab.Find("baudrate", true)[0] as TextBox).Text = registers["BOUD_RATE"].value.ToString();

                            (controlsInTab.Find("stopbits", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["STOP_BITS"].value) - 1;
                            (controlsInTab.Find("databits", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["DATA_BITS"].value) - 7;
                            (controlsInTab.Find("parity", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["PARITY_BITS"].value.ToString());

                            (controlsInTab.Find("response", true)[0] as TextBox).Text = registers["REPLY_DELAY"].value.ToString();

                            break;
                        }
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
