/*
 * Copies cached device register values into the Windows Forms controls of one configuration page,
 * chosen by a zero-based page number, with a separate page layout when the module is a BACnet
 * module. Each value is read from registers by key and written into the control that Find locates
 * by name, so every key and control name used here must exist and each control must have the cast
 * type. Packed configuration words are split into single bits that choose index 0 or 1 of
 * two-choice combo boxes. Scaled registers are divided by 10 or 100 for display, and short names
 * are rebuilt as four ASCII characters from 32-bit registers. The silentUpdate field is set for
 * the whole write, and on page 9 the isBacNetSlave field can be cleared just before it is read.
 */
using System;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class ModuleLP : Module
    {
        /// <summary>
        /// For a standard module, page runs from 0 to 9; for a BACnet module only 0 is handled. Any
        /// other value enters the try block, matches no case, and leaves every control unchanged,
        /// while silentUpdate is still set and then cleared. On each page, a register value read
        /// with ToString, Convert or an unboxing cast must be non-null. The null checks guard only
        /// the bit-field and name registers.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            // The flag stays set while values are written into controls and is reset in the
            // finally block at the end of this method, so every path resets it.
            silentUpdate = true;
            // Everything up to the end of the method sits inside this try. The finally clause then
            // runs even when a lookup or cast below throws partway through a page. In that case,
            // controls written before the exception keep their new values.
            try
            {
            #region controls

            // Find with searchAllChildren set to true searches nested containers as well as direct
            // children. Every lookup below takes element [0] of the result, so a missing control
            // name throws IndexOutOfRangeException. A control of a different type than the cast
            // throws InvalidCastException.
            Control.ControlCollection controlsCollection = getControls().Controls;

            #endregion

            // The two branches read different register keys and fill different controls. The same
            // page index therefore means a different page depending on isBacnetModule.
            if (!isBacnetModule)
            {
                switch (page)
                {
                    // Page 0 shows general device settings, the model text, the firmware version
                    // and the running time. For example, a DEVICE_CONFIGURATION of 0x0809 sets
                    // BEEPER, LCD_ILLUMINATION and PANEL_MODE to index 1 (bits 0x0001, 0x0008 and
                    // 0x0800 are set) and the other three combos to index 0.
                    case 0:
                        #region Page 1
                        {
                            // The null check guards only the six combo boxes that take bits from
                            // DEVICE_CONFIGURATION. When it is null, those combos keep whatever
                            // index they already had. The five text fields below still call
                            // ToString on their own registers, which must therefore be non-null.
                            if (registers["DEVICE_CONFIGURATION"].value != null)
                            {
                                // Convert.ToUInt32 accepts any numeric type stored in the
                                // register, so a bit test gives the same answer whether the value
                                // is held as ushort or uint.
                                uint deviceConfiguration = Convert.ToUInt32(registers["DEVICE_CONFIGURATION"].value);

                                ((ComboBox)controlsCollection.Find("BEEPER", true)[0]).SelectedIndex = ((deviceConfiguration & 0x0001) == 0x0001) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("TIME_FORMAT", true)[0]).SelectedIndex = ((deviceConfiguration & 0x0002) == 0x0002) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("TEMPERATURE_UNIT", true)[0]).SelectedIndex = ((deviceConfiguration & 0x0004) == 0x0004) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("LCD_ILLUMINATION", true)[0]).SelectedIndex = ((deviceConfiguration & 0x0008) == 0x0008) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("KEYPAD_ILLUMINATION", true)[0]).SelectedIndex = ((deviceConfiguration & 0x0010) == 0x0010) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("PANEL_MODE", true)[0]).SelectedIndex = ((deviceConfiguration & 0x0800) == 0x0800) ? 1 : 0;
                            }
                            ((TextBox)controlsCollection.Find("PANEL_PASSWORD", true)[0]).Text = registers["PANEL_PASSWORD"].value.ToString();
                            ((TextBox)controlsCollection.Find("ENTER_MENU_TIME", true)[0]).Text = registers["ENTER_MENU_TIME"].value.ToString();
                            ((TextBox)controlsCollection.Find("EXIT_EDIT_TIME", true)[0]).Text = registers["EXIT_EDIT_TIME"].value.ToString();
                            ((TextBox)controlsCollection.Find("EXIT_MENU_TIME", true)[0]).Text = registers["EXIT_MENU_TIME"].value.ToString();
                            ((TextBox)controlsCollection.Find("REFRESH_TIME", true)[0]).Text = registers["REFRESH_TIME"].value.ToString();
                            // The SENSORS value chooses one of four model-name strings, for values
                            // 4 to 7. Any other value matches no case, and MODEL_NAME keeps the
                            // text it had before this call.
                            switch (Convert.ToUInt32(registers["SENSORS"].value))
                            {
                                case 4:
                                    ((TextBox)controlsCollection.Find("MODEL_NAME", true)[0]).Text = "eldaLio-B-LP";
                                    break;
                                case 5:
                                    ((TextBox)controlsCollection.Find("MODEL_NAME", true)[0]).Text = "eldaLio-B-LP-H";
                                    break;
                                case 6:
                                    ((TextBox)controlsCollection.Find("MODEL_NAME", true)[0]).Text = "eldaLio-B-LP-C";
                                    break;
                                case 7:
                                    ((TextBox)controlsCollection.Find("MODEL_NAME", true)[0]).Text = "eldaLio-B-LP-HC";
                                    break;
                            }
                            // The unboxing cast to ushort requires MODULE_TYPE_VERSION to be
                            // stored as a ushort. The mask and shift keep only the high byte. For
                            // example, 0x0C05 gives firmware 12, shown as "1.2" by the division
                            // and remainder by 10 on the next line.
                            int firmware = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                            ((Label)controlsCollection.Find("FirmwareVersion", true)[0]).Text = string.Format("{0}.{1}", firmware / 10, firmware % 10);
                            // The unboxing cast to uint requires LIVE_TIME to be stored as a uint.
                            // A register held as another numeric type throws InvalidCastException
                            // here.
                            uint liveTIme = (uint)registers["LIVE_TIME"].value;
                            // The value is a count of seconds. For example, 90061 seconds becomes
                            // a TimeSpan whose default string is "1.01:01:01", that is one day,
                            // one hour, one minute and one second.
                            TimeSpan t = TimeSpan.FromSeconds(liveTIme);
                            ((TextBox)controlsCollection.Find("LIVE_TIME", true)[0]).Text = t.ToString();
                        }
                        #endregion
                        // Each page case ends in a break. After this break, control goes to the
                        // finally clause.
                        break;
                    // Page 1 covers LCD timing and illumination levels. Its two combos are filled
                    // from the same DEVICE_CONFIGURATION bits (0x0800 and 0x0008) that page 0 uses
                    // for PANEL_MODE and LCD_ILLUMINATION.
                    case 1:
                        #region Page 2
                        {
                            // As on page 0, a null DEVICE_CONFIGURATION leaves only these two
                            // combos untouched. The six text fields that follow are still read.
                            if (registers["DEVICE_CONFIGURATION"].value != null)
                            {
                                uint configData = Convert.ToUInt32(registers["DEVICE_CONFIGURATION"].value);
                                ((ComboBox)controlsCollection.Find("PANEL_MODE", true)[0]).SelectedIndex = ((configData & 0x0800) == 0x0800) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("LCD_ILLUMINATION", true)[0]).SelectedIndex = ((configData & 0x0008) == 0x0008) ? 1 : 0;
                            }
                            ((TextBox)controlsCollection.Find("LCD_TIME_TO_IDLE", true)[0]).Text = registers["LCD_TIME_TO_IDLE"].value.ToString();
                            ((TextBox)controlsCollection.Find("LCD_TIME_TO_STANDBY", true)[0]).Text = registers["LCD_TIME_TO_STANDBY"].value.ToString();
                            ((TextBox)controlsCollection.Find("LCD_ILLUMINATION_CURRENT_VALUE", true)[0]).Text = registers["LCD_ILLUMINATION_CURRENT_VALUE"].value.ToString();
                            ((TextBox)controlsCollection.Find("LCD_ILLUMINATION_FOR_ACTIVE_MODE", true)[0]).Text = registers["LCD_ILLUMINATION_FOR_ACTIVE_MODE"].value.ToString();
                            ((TextBox)controlsCollection.Find("LCD_ILLUMINATION_FOR_IDLE_MODE", true)[0]).Text = registers["LCD_ILLUMINATION_FOR_IDLE_MODE"].value.ToString();
                            ((TextBox)controlsCollection.Find("LCD_ILLUMINATION_FOR_STANDBY_MODE", true)[0]).Text = registers["LCD_ILLUMINATION_FOR_STANDBY_MODE"].value.ToString();
                        }
                        #endregion
                        break;
                    // Page 2 is the keypad counterpart of page 1. The only bit-field value here is
                    // bit 0x1000 of DEVICE_CONFIGURATION, which page 0 does not show.
                    case 2:
                        #region Page 3
                        {
                            if (registers["DEVICE_CONFIGURATION"].value != null)
                            {
                                uint configData = Convert.ToUInt32(registers["DEVICE_CONFIGURATION"].value);
                                ((ComboBox)controlsCollection.Find("KEYPAD_MODE", true)[0]).SelectedIndex = ((configData & 0x1000) == 0x1000) ? 1 : 0;
                            }
                            ((TextBox)controlsCollection.Find("KEYPAD_TIME_TO_IDLE", true)[0]).Text = registers["KEYPAD_TIME_TO_IDLE"].value.ToString();
                            ((TextBox)controlsCollection.Find("KEYPAD_TIME_TO_STANDBY", true)[0]).Text = registers["KEYPAD_TIME_TO_STANDBY"].value.ToString();
                            ((TextBox)controlsCollection.Find("KEYPAD_ILLUMINATION_CURRENT_VALUE", true)[0]).Text = registers["KEYPAD_ILLUMINATION_CURRENT_VALUE"].value.ToString();
                            ((TextBox)controlsCollection.Find("KEYPAD_ILLUMINATION_FOR_ACTIVE_MODE", true)[0]).Text = registers["KEYPAD_ILLUMINATION_FOR_ACTIVE_MODE"].value.ToString();
                            ((TextBox)controlsCollection.Find("KEYPAD_ILLUMINATION_FOR_IDLE_MODE", true)[0]).Text = registers["KEYPAD_ILLUMINATION_FOR_IDLE_MODE"].value.ToString();
                            ((TextBox)controlsCollection.Find("KEYPAD_ILLUMINATION_FOR_STANDBY_MODE", true)[0]).Text = registers["KEYPAD_ILLUMINATION_FOR_STANDBY_MODE"].value.ToString();
                        }
                        #endregion
                        break;
                    // Page 3 covers the temperature channel. For example, a
                    // TEMPERATURE_CONFIGURATION of 0x0011 sets both ACTIVE (bit 0x0001) and
                    // THIRD_POINT_ACTIVE (bit 0x0010) to index 1.
                    case 3:
                        #region Page 4
                        {
                            if (registers["TEMPERATURE_CONFIGURATION"].value != null)
                            {
                                uint tempConfigData = Convert.ToUInt32(registers["TEMPERATURE_CONFIGURATION"].value);
                                ((ComboBox)controlsCollection.Find("ACTIVE", true)[0]).SelectedIndex = ((tempConfigData & 0x0001) == 0x0001) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("THIRD_POINT_ACTIVE", true)[0]).SelectedIndex = ((tempConfigData & 0x0010) == 0x0010) ? 1 : 0;
                            }
                            string tSensor = registers["TEMPERATURE_SENSOR"].value.ToString();
                            // This reads the index that was just written into THIRD_POINT_ACTIVE.
                            // When TEMPERATURE_CONFIGURATION is null, it reads whatever index the
                            // combo already held. At index 0 the reading is rounded to a whole
                            // number. Math.Round defaults to rounding halves to even, so 235 shows
                            // as 24 and 225 shows as 22. At index 1 the tenth is kept.
                            if (((ComboBox)controlsCollection.Find("THIRD_POINT_ACTIVE", true)[0]).SelectedIndex == 0)
                                ((TextBox)controlsCollection.Find("TEMPERATURE_SENSOR", true)[0]).Text = (Math.Round(Convert.ToDouble(tSensor) / 10.0)).ToString();
                            else
                                ((TextBox)controlsCollection.Find("TEMPERATURE_SENSOR", true)[0]).Text = (Convert.ToDouble(tSensor) / 10.0).ToString();
                            ((TextBox)controlsCollection.Find("TEMPERATURE_FILTER", true)[0]).Text = registers["TEMPERATURE_FILTER"].value.ToString();
                            ((TextBox)controlsCollection.Find("TEMPERATURE_OFFSET", true)[0]).Text = (Convert.ToSingle(registers["TEMPERATURE_OFFSET"].value) / 10).ToString("0.0");
                            // Unlike the other values on this page, the name is written only when
                            // its register is non-null. Otherwise the TEMPERATURE_NAME text box
                            // keeps its old text.
                            if (registers["TEMPERATURE_NAME"].value != null)
                            {
                                // The register is widened to uint, so BitConverter.GetBytes always
                                // returns four bytes in the machine's byte order.
                                // changeOrderOfArray rearranges those bytes before decoding, which
                                // fixes the order in which the four characters appear.
                                byte[] tName = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["TEMPERATURE_NAME"].value)));
                                // Four bytes decode to exactly four characters, including any zero
                                // bytes, because ASCII decoding maps each byte to one character.
                                // The upper-casing on the next line then affects only letters.
                                string tNbts = System.Text.Encoding.ASCII.GetString(tName);
                                ((TextBox)controlsCollection.Find("TEMPERATURE_NAME", true)[0]).Text = tNbts.ToUpper();
                            }
                        }
                        #endregion
                        break;
                    // Page 4 is the humidity channel, gated on bit 0x0001 of
                    // HUMIDITY_SENSOR_PRESENT. The CO2 page tests bit 0x0002 of its own presence
                    // register.
                    case 4:
                        #region Page 5
                        {
                            // Convert.ToUInt32 is applied before the null-dependent bit test. A
                            // null register converts to 0 rather than throwing, so it counts as
                            // "sensor not present".
                            bool isSensorPresent = ((Convert.ToUInt32(registers["HUMIDITY_SENSOR_PRESENT"].value) & 0x0001) == 0x0001) ? true : false;
                            // All six humidity controls are enabled or disabled together. This
                            // keeps the page consistent when the same page is refreshed after the
                            // sensor appears or disappears.
                            if (isSensorPresent)
                            {
                                ((ComboBox)controlsCollection.Find("HUMIDITY_ACTIVE", true)[0]).Enabled = true;
                                ((ComboBox)controlsCollection.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0]).Enabled = true;
                                ((TextBox)controlsCollection.Find("HUMIDITY_SENSOR", true)[0]).Enabled = true;
                                ((TextBox)controlsCollection.Find("HUMIDITY_FILTER", true)[0]).Enabled = true;
                                ((TextBox)controlsCollection.Find("HUMIDITY_OFFSET", true)[0]).Enabled = true;
                                ((TextBox)controlsCollection.Find("HUMIDITY_NAME", true)[0]).Enabled = true;
                                // When HUMIDITY_CONFIGURATION is null, the two combos keep their
                                // old indexes. The rounding choice below then follows whatever
                                // HUMIDITY_THIRD_POINT_ACTIVE already showed.
                                if (registers["HUMIDITY_CONFIGURATION"].value != null)
                                {
                                    uint humConfigData = Convert.ToUInt32(registers["HUMIDITY_CONFIGURATION"].value);
                                    ((ComboBox)controlsCollection.Find("HUMIDITY_ACTIVE", true)[0]).SelectedIndex = ((humConfigData & 0x0001) == 0x0001) ? 1 : 0;
                                    ((ComboBox)controlsCollection.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0]).SelectedIndex = ((humConfigData & 0x0010) == 0x0010) ? 1 : 0;
                                }
                                // The register holds tenths, as on the temperature page. The same
                                // rule applies: whole numbers with halves rounded to even at index
                                // 0, one decimal at index 1.
                                string hSensor = registers["HUMIDITY_SENSOR"].value.ToString();
                                // This is the same display rule as the temperature reading. For
                                // example, a raw value of 455 shows as 46 with the third-point
                                // combo at index 0, and as 45.5 at index 1.
                                if (((ComboBox)controlsCollection.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0]).SelectedIndex == 0)
                                    ((TextBox)controlsCollection.Find("HUMIDITY_SENSOR", true)[0]).Text = (Math.Round(Convert.ToDouble(hSensor) / 10.0)).ToString();
                                else
                                    ((TextBox)controlsCollection.Find("HUMIDITY_SENSOR", true)[0]).Text = (Convert.ToDouble(hSensor) / 10.0).ToString();
                                ((TextBox)controlsCollection.Find("HUMIDITY_FILTER", true)[0]).Text = registers["HUMIDITY_FILTER"].value.ToString();
                                ((TextBox)controlsCollection.Find("HUMIDITY_OFFSET", true)[0]).Text = (Convert.ToSingle(registers["HUMIDITY_OFFSET"].value) / 10).ToString();
                                // The humidity name is decoded the same way as the temperature
                                // name: four bytes from the 32-bit register, reordered by
                                // changeOrderOfArray, then ASCII-decoded and upper-cased.
                                if (registers["HUMIDITY_NAME"].value != null)
                                {
                                    byte[] hName = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["HUMIDITY_NAME"].value)));
                                    string hNbts = System.Text.Encoding.ASCII.GetString(hName);
                                    ((TextBox)controlsCollection.Find("HUMIDITY_NAME", true)[0]).Text = hNbts.ToUpper();
                                }
                            }
                            else
                            {
                                ((ComboBox)controlsCollection.Find("HUMIDITY_ACTIVE", true)[0]).Enabled = false;
                                ((ComboBox)controlsCollection.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("HUMIDITY_SENSOR", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("HUMIDITY_FILTER", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("HUMIDITY_OFFSET", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("HUMIDITY_NAME", true)[0]).Enabled = false;
                                ((ComboBox)controlsCollection.Find("HUMIDITY_ACTIVE", true)[0]).Text = "Sensor not present";
                                ((ComboBox)controlsCollection.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0]).Text = "Sensor not present";
                                ((TextBox)controlsCollection.Find("HUMIDITY_SENSOR", true)[0]).Text = "Sensor not present";
                                ((TextBox)controlsCollection.Find("HUMIDITY_FILTER", true)[0]).Text = "Sensor not present";
                                ((TextBox)controlsCollection.Find("HUMIDITY_OFFSET", true)[0]).Text = "Sensor not present";
                                ((TextBox)controlsCollection.Find("HUMIDITY_NAME", true)[0]).Text = "Sensor not present";
                            }
                        }
                        #endregion
                        break;
                    // Page 5 is the CO2 channel, gated on bit 0x0002 of CO2_SENSOR_PRESENT.
                    // Besides the readings, it shows a derived alarm state computed from the
                    // sensor value and the setpoint.
                    case 5:
                        #region Page 6
                        {
                            // A value of 0x0003 counts as present here, because only bit 0x0002 is
                            // tested. A value of 0x0001 counts as absent.
                            bool isSensorPresent = ((Convert.ToUInt32(registers["CO2_SENSOR_PRESENT"].value) & 0x0002) == 0x0002) ? true : false;
                            if (isSensorPresent)
                            {
                                ((TextBox)controlsCollection.Find("CO2_STATE", true)[0]).Enabled = true;
                                ((ComboBox)controlsCollection.Find("CO2_ACTIVE", true)[0]).Enabled = true;
                                ((ComboBox)controlsCollection.Find("IN_ALARM_LCD_FLASHING", true)[0]).Enabled = true;
                                ((ComboBox)controlsCollection.Find("IN_ALARM_BUZZER", true)[0]).Enabled = true;
                                ((ComboBox)controlsCollection.Find("IN_ALARM_SHOW_HIGH", true)[0]).Enabled = true;
                                ((TextBox)controlsCollection.Find("CO2_SENSOR", true)[0]).Enabled = true;
                                ((TextBox)controlsCollection.Find("CO2_FILTER", true)[0]).Enabled = true;
                                ((TextBox)controlsCollection.Find("CO2_OFFSET", true)[0]).Enabled = true;
                                ((TextBox)controlsCollection.Find("CO2_SETPOINT", true)[0]).Enabled = true;
                                ((TextBox)controlsCollection.Find("CO2_HYSTERESIS", true)[0]).Enabled = true;
                                ((TextBox)controlsCollection.Find("CO2_NAME", true)[0]).Enabled = true;
                                // Only bit 0x0001 of CO2_CONFIGURATION is used on this page. A
                                // null register leaves CO2_ACTIVE at its previous index.
                                if (registers["CO2_CONFIGURATION"].value != null)
                                {
                                    uint co2ConfigData = Convert.ToUInt32(registers["CO2_CONFIGURATION"].value);
                                    ((ComboBox)controlsCollection.Find("CO2_ACTIVE", true)[0]).SelectedIndex = ((co2ConfigData & 0x0001) == 0x0001) ? 1 : 0;
                                }
                                // CO2_ADDITIONAL supplies three alarm options from bits 0x0020,
                                // 0x0040 and 0x0080. For example, 0x00A0 sets LCD flashing and
                                // show-high to index 1 and the buzzer to index 0.
                                if (registers["CO2_ADDITIONAL"].value != null)
                                {
                                    uint co2AdditionalData = Convert.ToUInt32(registers["CO2_ADDITIONAL"].value);
                                    ((ComboBox)controlsCollection.Find("IN_ALARM_LCD_FLASHING", true)[0]).SelectedIndex = ((co2AdditionalData & 0x0020) == 0x0020) ? 1 : 0;
                                    ((ComboBox)controlsCollection.Find("IN_ALARM_BUZZER", true)[0]).SelectedIndex = ((co2AdditionalData & 0x0040) == 0x0040) ? 1 : 0;
                                    ((ComboBox)controlsCollection.Find("IN_ALARM_SHOW_HIGH", true)[0]).SelectedIndex = ((co2AdditionalData & 0x0080) == 0x0080) ? 1 : 0;
                                }
                                // The sensor value and the setpoint are kept as uint so that the
                                // CO2_STATE line below can compare them numerically rather than as
                                // text.
                                uint co2Sensor = Convert.ToUInt32(registers["CO2_SENSOR"].value);
                                ((TextBox)controlsCollection.Find("CO2_SENSOR", true)[0]).Text = co2Sensor.ToString();
                                ((TextBox)controlsCollection.Find("CO2_FILTER", true)[0]).Text = registers["CO2_FILTER"].value.ToString();
                                ((TextBox)controlsCollection.Find("CO2_OFFSET", true)[0]).Text = registers["CO2_OFFSET"].value.ToString();
                                // CO2_SETPOINT is read into a local for the same comparison.
                                // CO2_HYSTERESIS is displayed below but does not enter that
                                // comparison.
                                uint co2Setpoint = Convert.ToUInt32(registers["CO2_SETPOINT"].value);
                                ((TextBox)controlsCollection.Find("CO2_SETPOINT", true)[0]).Text = co2Setpoint.ToString();
                                ((TextBox)controlsCollection.Find("CO2_HYSTERESIS", true)[0]).Text = registers["CO2_HYSTERESIS"].value.ToString();
                                ((TextBox)controlsCollection.Find("CO2_STATE", true)[0]).Text = co2Sensor > co2Setpoint ? "ALARM" : "NO ALARM";
                                // The CO2 name uses the same four-character decoding as the other
                                // name registers. A null register leaves CO2_NAME with its old
                                // text.
                                if (registers["CO2_NAME"].value != null)
                                {
                                    byte[] co2Name = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["CO2_NAME"].value)));
                                    string co2Nbts = System.Text.Encoding.ASCII.GetString(co2Name);
                                    ((TextBox)controlsCollection.Find("CO2_NAME", true)[0]).Text = co2Nbts.ToUpper();
                                }
                            }
                            else
                            {
                                ((TextBox)controlsCollection.Find("CO2_STATE", true)[0]).Enabled = false;
                                ((ComboBox)controlsCollection.Find("CO2_ACTIVE", true)[0]).Enabled = false;
                                ((ComboBox)controlsCollection.Find("IN_ALARM_LCD_FLASHING", true)[0]).Enabled = false;
                                ((ComboBox)controlsCollection.Find("IN_ALARM_BUZZER", true)[0]).Enabled = false;
                                ((ComboBox)controlsCollection.Find("IN_ALARM_SHOW_HIGH", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("CO2_SENSOR", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("CO2_FILTER", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("CO2_OFFSET", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("CO2_SETPOINT", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("CO2_HYSTERESIS", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("CO2_NAME", true)[0]).Enabled = false;
                                ((TextBox)controlsCollection.Find("CO2_STATE", true)[0]).Text = "Sensor not present";
                                ((ComboBox)controlsCollection.Find("CO2_ACTIVE", true)[0]).Text = "Sensor not present";
                                ((ComboBox)controlsCollection.Find("IN_ALARM_LCD_FLASHING", true)[0]).Text = "Sensor not present";
                                ((ComboBox)controlsCollection.Find("IN_ALARM_BUZZER", true)[0]).Text = "Sensor not present";
                                ((ComboBox)controlsCollection.Find("IN_ALARM_SHOW_HIGH", true)[0]).Text = "Sensor not present";
                                ((TextBox)controlsCollection.Find("CO2_SENSOR", true)[0]).Text = "Sensor not present";
                                ((TextBox)controlsCollection.Find("CO2_FILTER", true)[0]).Text = "Sensor not present";
                                ((TextBox)controlsCollection.Find("CO2_OFFSET", true)[0]).Text = "Sensor not present";
                                ((TextBox)controlsCollection.Find("CO2_SETPOINT", true)[0]).Text = "Sensor not present";
                                ((TextBox)controlsCollection.Find("CO2_HYSTERESIS", true)[0]).Text = "Sensor not present";
                                ((TextBox)controlsCollection.Find("CO2_NAME", true)[0]).Text = "Sensor not present";
                            }
                        }
                        #endregion
                        break;
                    // Page 6 covers setpoints. Bits 0x0001 to 0x0020 of SETPOINT_CONFIGURATION
                    // drive six combos. The limits and range registers hold tenths, while
                    // SETPOINT_STEP holds hundredths: a raw step of 50 shows as "0.5", and a raw
                    // default of 215 shows as "21.5".
                    case 6:
                        #region Page 7
                        {
                            // A null SETPOINT_CONFIGURATION leaves all six combos as they were.
                            // The setpoint text fields below are still written from their own
                            // registers.
                            if (registers["SETPOINT_CONFIGURATION"].value != null)
                            {
                                uint spConfig = Convert.ToUInt32(registers["SETPOINT_CONFIGURATION"].value);
                                ((ComboBox)controlsCollection.Find("SETPOINT_ACTIVE", true)[0]).SelectedIndex = ((spConfig & 0x0001) == 0x0001) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("SETPOINT_EDITABLE", true)[0]).SelectedIndex = ((spConfig & 0x0002) == 0x0002) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("SETPOINT_OPERATING_MODE", true)[0]).SelectedIndex = ((spConfig & 0x0004) == 0x0004) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("SETPOINT_DISPLAY", true)[0]).SelectedIndex = ((spConfig & 0x0008) == 0x0008) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("SETPOINT_THIRD_POINT_ACTIVE", true)[0]).SelectedIndex = ((spConfig & 0x0010) == 0x0010) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("SETPOINT_FAST_EDIT_MODE", true)[0]).SelectedIndex = ((spConfig & 0x0020) == 0x0020) ? 1 : 0;
                            }
                            ((TextBox)controlsCollection.Find("ACTUAL_SETPOINT", true)[0]).Text = registers["ACTUAL_SETPOINT"].value.ToString();
                            ((TextBox)controlsCollection.Find("EFFECTIVE_SETPOINT", true)[0]).Text = registers["EFFECTIVE_SETPOINT"].value.ToString();
                            ((TextBox)controlsCollection.Find("OFFSET_SETPOINT", true)[0]).Text = registers["OFFSET_SETPOINT"].value.ToString();
                            ((TextBox)controlsCollection.Find("SETPOINT_DEFAULT", true)[0]).Text = (Convert.ToSingle(registers["SETPOINT_DEFAULT"].value) / 10).ToString("0.0");
                            ((TextBox)controlsCollection.Find("SETPOINT_LOW_LIMIT", true)[0]).Text = (Convert.ToSingle(registers["SETPOINT_LOW_LIMIT"].value) / 10).ToString("0.0");
                            ((TextBox)controlsCollection.Find("SETPOINT_HIGH_LIMIT", true)[0]).Text = (Convert.ToSingle(registers["SETPOINT_HIGH_LIMIT"].value) / 10).ToString("0.0");
                            ((TextBox)controlsCollection.Find("SETPOINT_OFFSET_RANGE", true)[0]).Text = (Convert.ToSingle(registers["SETPOINT_OFFSET_RANGE"].value) / 10).ToString("0.0");
                            ((TextBox)controlsCollection.Find("SETPOINT_STEP", true)[0]).Text = (Convert.ToSingle(registers["SETPOINT_STEP"].value) / 100).ToString("0.0");
                            // The setpoint name is decoded like the other name registers and
                            // skipped when the register is null.
                            if (registers["SETPOINT_NAME"].value != null)
                            {
                                byte[] spName = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["SETPOINT_NAME"].value)));
                                string spNbts = System.Text.Encoding.ASCII.GetString(spName);
                                ((TextBox)controlsCollection.Find("SETPOINT_NAME", true)[0]).Text = spNbts.ToUpper();
                            }
                        }
                        #endregion
                        break;
                    // Page 7 covers fan settings. FAN_CONFIGURATION bits 0x0001, 0x0002, 0x0004,
                    // 0x0020 and 0x0040 feed five combos. Bits 0x0008 and 0x0010 are not read on
                    // this page.
                    case 7:
                        #region Page 8
                        {
                            // A null FAN_CONFIGURATION leaves these five combos unchanged. The
                            // speed, mode and type combos below are filled regardless.
                            if (registers["FAN_CONFIGURATION"].value != null)
                            {
                                uint faConfig = Convert.ToUInt32(registers["FAN_CONFIGURATION"].value);
                                ((ComboBox)controlsCollection.Find("VISIBLE_FAN_CURRENT_SPEED", true)[0]).SelectedIndex = ((faConfig & 0x0001) == 0x0001) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("FAN_EDITABLE", true)[0]).SelectedIndex = ((faConfig & 0x0002) == 0x0002) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("FAN_PART_EDITABLE", true)[0]).SelectedIndex = ((faConfig & 0x0004) == 0x0004) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("FAN_FAST_EDIT_MODE", true)[0]).SelectedIndex = ((faConfig & 0x0020) == 0x0020) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("FAN_LOCAL_MODE", true)[0]).SelectedIndex = ((faConfig & 0x0040) == 0x0040) ? 1 : 0;
                            }
                            ((TextBox)controlsCollection.Find("FAN_ICON_FLASHING_TIME", true)[0]).Text = registers["FAN_ICON_FLASHING_TIME"].value.ToString();
                            ((ComboBox)controlsCollection.Find("FAN_CURRENT_SPEED", true)[0]).SelectedIndex = Convert.ToUInt16(registers["FAN_CURRENT_SPEED"].value) >= 7 ? 0 : Convert.ToUInt16(registers["FAN_CURRENT_SPEED"].value);
                            ((ComboBox)controlsCollection.Find("FAN_MODE", true)[0]).SelectedIndex = Convert.ToUInt16(registers["FAN_MODE"].value) >= 6 ? 0 : Convert.ToUInt16(registers["FAN_MODE"].value);
                            ((ComboBox)controlsCollection.Find("FAN_TYPE", true)[0]).SelectedIndex = Convert.ToUInt16(registers["FAN_TYPE"].value) >= 7 ? 0 : Convert.ToUInt16(registers["FAN_TYPE"].value);
                            // Each of the five fan-mode names, keys FAN_MODE_0_NAME to
                            // FAN_MODE_4_NAME, is decoded independently. A null register leaves
                            // its text box untouched without affecting the other names.
                            for (int i = 0; i < 5; i++)
                            {
                                if (registers[string.Format("FAN_MODE_{0}_NAME", i)].value != null)
                                {
                                    // The same four-byte name decoding is used here. The key
                                    // string is rebuilt from the loop index for both the register
                                    // and the text box.
                                    byte[] fmName = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers[string.Format("FAN_MODE_{0}_NAME", i)].value)));
                                    string fmNbts = System.Text.Encoding.ASCII.GetString(fmName);
                                    ((TextBox)controlsCollection.Find(string.Format("FAN_MODE_{0}_NAME", i), true)[0]).Text = string.Empty;
                                    // The text box is cleared and then rebuilt one upper-cased
                                    // character at a time. Each append assigns Text again, so a
                                    // four-character name writes the property five times, counting
                                    // the clear. Char.ToUpper uses the current culture.
                                    foreach (var item in fmNbts)
                                        ((TextBox)controlsCollection.Find(string.Format("FAN_MODE_{0}_NAME", i), true)[0]).Text += Char.ToUpper(item);
                                }
                            }
                        }
                        #endregion
                        break;
                    // Page 8 covers occupancy. OCCUPANCY_CONFIGURATION bits 0x0001, 0x0002, 0x0020
                    // and 0x0040 drive four combos. The current status is clamped to indexes 0 to
                    // 3 and the mode to 0 to 1: a status of 5 shows index 0, while 2 shows index
                    // 2.
                    case 8:
                        #region Page 9
                        {
                            if (registers["OCCUPANCY_CONFIGURATION"].value != null)
                            {
                                uint ocConfig = Convert.ToUInt32(registers["OCCUPANCY_CONFIGURATION"].value);
                                ((ComboBox)controlsCollection.Find("VISIBLE_OCCUPIED_STATUS", true)[0]).SelectedIndex = ((ocConfig & 0x0001) == 0x0001) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("OCCUPANCY_EDITABLE", true)[0]).SelectedIndex = ((ocConfig & 0x0002) == 0x0002) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("OCCUPANCY_FAST_EDIT_MODE", true)[0]).SelectedIndex = ((ocConfig & 0x0020) == 0x0020) ? 1 : 0;
                                ((ComboBox)controlsCollection.Find("OCCUPANCY_LOCAL_MODE", true)[0]).SelectedIndex = ((ocConfig & 0x0040) == 0x0040) ? 1 : 0;
                            }
                            ((ComboBox)controlsCollection.Find("OCCUPANCY_CURRENT_STATUS", true)[0]).SelectedIndex = Convert.ToUInt16(registers["OCCUPANCY_CURRENT_STATUS"].value) >= 4 ? 0 : Convert.ToUInt16(registers["OCCUPANCY_CURRENT_STATUS"].value);
                            ((ComboBox)controlsCollection.Find("OCCUPANCY_MODE", true)[0]).SelectedIndex = Convert.ToUInt16(registers["OCCUPANCY_MODE"].value) >= 2 ? 0 : Convert.ToUInt16(registers["OCCUPANCY_MODE"].value);
                            // The occupied and unoccupied display texts are each decoded as four
                            // characters. Each is skipped independently when its register is null.
                            if (registers["LCD_DISPLAY_FOR_OCC_MODE"].value != null)
                            {
                                byte[] lcdOccMode = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["LCD_DISPLAY_FOR_OCC_MODE"].value)));
                                string lcdOccModeNbts = System.Text.Encoding.ASCII.GetString(lcdOccMode);
                                ((TextBox)controlsCollection.Find("LCD_DISPLAY_FOR_OCC_MODE", true)[0]).Text = lcdOccModeNbts.ToUpper();
                            }
                            if (registers["LCD_DISPLAY_FOR_UNOC_MODE"].value != null)
                            {
                                byte[] lcdUnOccMode = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["LCD_DISPLAY_FOR_UNOC_MODE"].value)));
                                string lcdUnOccModeNbts = System.Text.Encoding.ASCII.GetString(lcdUnOccMode);
                                ((TextBox)controlsCollection.Find("LCD_DISPLAY_FOR_UNOC_MODE", true)[0]).Text = lcdUnOccModeNbts.ToUpper();
                            }
                        }
                        #endregion
                        break;
                    // Page 9 covers communication settings: the effective baud rate, the protocol,
                    // the BACnet device ID and the serial-line parameters.
                    case 9:
                        #region Page 10
                        {
                            // When CFG_DIP_SWITCH is non-null, the baud rate text comes from its
                            // low three bits. Otherwise it comes from BOUD_RATE. The unboxing
                            // casts require CFG_DIP_SWITCH and BOUD_RATE to be stored as ushort.
                            if (registers["CFG_DIP_SWITCH"].value != null)
                            {
                                ushort dipSwitchValue = (ushort)registers["CFG_DIP_SWITCH"].value;
                                // Masking with 0x0007 leaves values 0 to 7. Cases 1 to 7 map to
                                // fixed rates, so the default branch runs only when the three bits
                                // are all zero. For example, 0x000E masks to 6 and shows "9600
                                // baud".
                                switch (dipSwitchValue & 0x0007)
                                {
                                    case 0x0001:
                                        {
                                            ((TextBox)controlsCollection.Find("actualBaudrate", true)[0]).Text = "19200 baud";
                                        }
                                        break;
                                    case 0x002:
                                        {
                                            ((TextBox)controlsCollection.Find("actualBaudrate", true)[0]).Text = "4800 baud";
                                        }
                                        break;
                                    case 0x003:
                                        {
                                            ((TextBox)controlsCollection.Find("actualBaudrate", true)[0]).Text = "57600 baud";
                                        }
                                        break;
                                    case 0x004:
                                        {
                                            ((TextBox)controlsCollection.Find("actualBaudrate", true)[0]).Text = "76800 baud";
                                        }
                                        break;
                                    case 0x005:
                                        {
                                            ((TextBox)controlsCollection.Find("actualBaudrate", true)[0]).Text = "38400 baud";
                                        }
                                        break;
                                    case 0x006:
                                        {
                                            ((TextBox)controlsCollection.Find("actualBaudrate", true)[0]).Text = "9600 baud";
                                        }
                                        break;
                                    case 0x007:
                                        {
                                            ((TextBox)controlsCollection.Find("actualBaudrate", true)[0]).Text = "115200 baud";
                                        }
                                        break;
                                    // With the switch bits at zero, the rate is taken from
                                    // BOUD_RATE times ten. A register value of 960 shows "9600
                                    // baud".
                                    default:
                                        ((TextBox)controlsCollection.Find("actualBaudrate", true)[0]).Text = ((ushort)registers["BOUD_RATE"].value * 10).ToString() + " baud";
                                        break;
                                }
                                // This runs whenever CFG_DIP_SWITCH is non-null. The BACnet ID
                                // fallback below then always takes its second offset. When the
                                // register is null, isBacNetSlave keeps whatever value it had
                                // before this call.
                                isBacNetSlave = false;
                            }
                            else
                                ((TextBox)controlsCollection.Find("actualBaudrate", true)[0]).Text = ((ushort)registers["BOUD_RATE"].value * 10).ToString() + " baud";
                            // PROTOCOL_TYPE 0, 1 and 2 keep their own value as the combo index.
                            // Any other value, such as 5, selects index 0.
                            int index = 0;
                            ushort ptype = ((ushort)registers["PROTOCOL_TYPE"].value);
                            switch (ptype)
                            {
                                case 0:
                                    index = 0;
                                    break;
                                case 1:
                                    index = 1;
                                    break;
                                case 2:
                                    index = 2;
                                    break;
                                default:
                                    index = 0;
                                    break;
                            }
                            ((ComboBox)controlsCollection.Find("ProtocolType", true)[0]).SelectedIndex = index;
                            // The high word is shifted into the upper 16 bits and the low word is
                            // added. For example, HI 0x0001 and LO 0x0002 give 65538. The all-ones
                            // value appears only when both halves are 0xFFFF.
                            uint bacID = (((uint)((ushort)registers["BACNET_DEVICE_ID_HI"].value) << 16) + ((ushort)registers["BACNET_DEVICE_ID_LO"].value));
                            // When the ID register pair is all ones, the displayed ID is a base
                            // number plus MODBUS_ADDRESS instead. The base is chosen by
                            // isBacNetSlave and isIpModule: address 5 shows 826133 on the first
                            // branch and 826005 on the second.
                            if (bacID == 0xFFFFFFFF)
                            {
                                if (isBacNetSlave && !isIpModule)
                                    ((TextBox)controlsCollection.Find("BacnetId", true)[0]).Text = (826128 + (ushort)registers["MODBUS_ADDRESS"].value).ToString();
                                else
                                    ((TextBox)controlsCollection.Find("BacnetId", true)[0]).Text = (826000 + (ushort)registers["MODBUS_ADDRESS"].value).ToString();
                            }
                            else
                                ((TextBox)controlsCollection.Find("BacnetId", true)[0]).Text = bacID.ToString();

                            ((TextBox)controlsCollection.Find("MODBUS_ADDRESS", true)[0]).Text = registers["MODBUS_ADDRESS"].value.ToString();
                            ((TextBox)controlsCollection.Find("baudrate", true)[0]).Text = ((ushort)registers["BOUD_RATE"].value).ToString();
                            ((ComboBox)controlsCollection.Find("stopbits", true)[0]).SelectedIndex = (ushort)registers["STOP_BITS"].value - 1;
                            ((ComboBox)controlsCollection.Find("databits", true)[0]).SelectedIndex = (ushort)registers["DATA_BITS"].value - 7;
                            ((ComboBox)controlsCollection.Find("parity", true)[0]).SelectedIndex = (ushort)registers["PARITY_BITS"].value;
                            ((TextBox)controlsCollection.Find("response", true)[0]).Text = ((ushort)registers["REPLY_DELAY"].value).ToString();
                            ((TextBox)controlsCollection.Find("RECEIVED_MESSAGES", true)[0]).Text = registers["RECEIVED_MESSAGES"].value.ToString();
                            ((TextBox)controlsCollection.Find("ERROR_MESSAGES", true)[0]).Text = registers["ERROR_MESSAGES"].value.ToString();
                            ((TextBox)controlsCollection.Find("SENT_MESSAGES", true)[0]).Text = registers["SENT_MESSAGES"].value.ToString();
                        }
                        #endregion
                        // The stop-bit and data-bit indexes above are offsets from the register
                        // values: STOP_BITS 1 gives index 0, and DATA_BITS 8 gives index 1. The
                        // ushort values are promoted to int before subtracting, so STOP_BITS 0
                        // gives index -1, which clears the selection. Lower results make the
                        // ComboBox throw ArgumentOutOfRangeException.
                        break;
                }
            }
            else
            {
                // The BACnet layout has a single page, index 0. Any other page value writes
                // nothing in this branch.
                switch (page)
                {
                    // This page shows frame counters, the baud rate, the running time and the
                    // firmware version. The values are written as they are read, with no bit
                    // splitting or scaling.
                    case 0:
                        #region Page B1
                        {
                            ((TextBox)controlsCollection.Find("RECEIVED_FRAMES_COUNTER", true)[0]).Text = registers["VALID_FRAMES"].value.ToString();
                            ((TextBox)controlsCollection.Find("ERROR_FRAMES_COUNTER", true)[0]).Text = registers["ERROR_FRAMES"].value.ToString();
                            ((TextBox)controlsCollection.Find("TRANSMITTED_FRAME_COUNTER", true)[0]).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                            ((TextBox)controlsCollection.Find("baudrateBacnet", true)[0]).Text = registers["BAUDRATE"].value.ToString();
                            //Vrijeme operativnosti u sekundama
                            TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                            ((TextBox)controlsCollection.Find("LIVE_TIME", true)[0]).Text = t.ToString();
                            //Verzija firmware-a
                            ((Label)controlsCollection.Find("FirmwareVersion", true)[0]).Text = registers["FIRMWARE-VERSION"].value.ToString();
                        }
                        #endregion
                        break;
                }
            }
            }
            finally
            {
                // Because it sits in finally, this reset also runs when a Find, cast or conversion
                // above throws.
                silentUpdate = false;
            }
        }
    }
}
