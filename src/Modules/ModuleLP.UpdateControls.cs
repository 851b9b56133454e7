/*
 * Copies device register values into the WinForms controls of one configuration page, chosen by
 * pageId, so the page shows what the device holds. Values come from the registers collection by
 * name. Most writes happen only when a register's status is Unblocked, and many also require a
 * non-null value. Packed values are turned into display form: single bits become 0/1 combo box
 * indexes, tenths and hundredths become decimals, and packed 32-bit names become upper-case ASCII
 * text. One register map serves ordinary modules across ten pages; a separate map, selected by
 * isBacnetModule, fills a single page of counters. Throughout, silentUpdate is held true so these
 * programmatic writes can be told apart from user edits.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class ModuleLP : Module
    {
        /// <summary>
        /// Only pageId values 0 to 9 do anything on an ordinary module, and only 0 on a BACnet
        /// module; any other id leaves every control untouched. Every lookup uses
        /// Controls.Find(name, true)[0], so a control with that exact name must exist somewhere
        /// under the page, or indexing element 0 throws. A control of the wrong type makes the "as"
        /// cast yield null, and the following member access then throws.
        /// </summary>
        protected override void updateControls(Int32 pageId)
        {
            // Raised while controls are filled from registers, so code that checks silentUpdate
            // can tell these changes from user edits. It is lowered again in the finally block at
            // the end of the method.
            silentUpdate = true;
            // The try/finally lowers silentUpdate even when a lookup, cast or conversion throws
            // part way through. The exception still reaches the caller, and the page keeps
            // whatever controls were already filled before the failure.
            try
            {

            // This local shadows the inherited Control.Controls property, so every Find below
            // searches the collection returned by getControls() rather than this object's own
            // children.
            Control.ControlCollection Controls = this.getControls().Controls;

            // Ordinary modules and BACnet modules expose different register names, so the two
            // branches share no register keys. The else branch reads only counters, baud rate,
            // up-time and firmware text.
            if (!isBacnetModule)
            {
                switch (pageId)
                {
                    // Page 0 covers general device settings, panel timings, the model name, the
                    // firmware version and run time.
                    case 0:
                        // Check null object, because updating registers may take a time.
                        if ((registers["DEVICE_CONFIGURATION"].value != null) && (registers["DEVICE_CONFIGURATION"].status == RegisterStatus.Unblocked))
                        {
                            // Each of the low five bits maps to one combo box, with index 1 when
                            // the bit is set. For example, devcfg 0x0005 selects index 1 for
                            // BEEPER and TEMPERATURE_UNIT and index 0 for TIME_FORMAT,
                            // LCD_ILLUMINATION and KEYPAD_ILLUMINATION.
                            uint devcfg = Convert.ToUInt32(registers["DEVICE_CONFIGURATION"].value);
                            (Controls.Find("BEEPER", true)[0] as ComboBox).SelectedIndex = ((devcfg & 0x0001) == 0x0001) ? 1 : 0;
                            (Controls.Find("TIME_FORMAT", true)[0] as ComboBox).SelectedIndex = ((devcfg & 0x0002) == 0x0002) ? 1 : 0;
                            (Controls.Find("TEMPERATURE_UNIT", true)[0] as ComboBox).SelectedIndex = ((devcfg & 0x0004) == 0x0004) ? 1 : 0;
                            (Controls.Find("LCD_ILLUMINATION", true)[0] as ComboBox).SelectedIndex = ((devcfg & 0x0008) == 0x0008) ? 1 : 0;
                            (Controls.Find("KEYPAD_ILLUMINATION", true)[0] as ComboBox).SelectedIndex = ((devcfg & 0x0010) == 0x0010) ? 1 : 0;
                        }
                        // These timing lines check only the status and not the value, so an
                        // Unblocked register must already hold a non-null value here, or ToString
                        // throws.
                        if (registers["PANEL_PASSWORD"].status == RegisterStatus.Unblocked) (Controls.Find("PANEL_PASSWORD", true)[0] as TextBox).Text = registers["PANEL_PASSWORD"].value.ToString();
                        if (registers["ENTER_MENU_TIME"].status == RegisterStatus.Unblocked) (Controls.Find("ENTER_MENU_TIME", true)[0] as TextBox).Text = registers["ENTER_MENU_TIME"].value.ToString();
                        if (registers["EXIT_EDIT_TIME"].status == RegisterStatus.Unblocked) (Controls.Find("EXIT_EDIT_TIME", true)[0] as TextBox).Text = registers["EXIT_EDIT_TIME"].value.ToString();
                        if (registers["EXIT_MENU_TIME"].status == RegisterStatus.Unblocked) (Controls.Find("EXIT_MENU_TIME", true)[0] as TextBox).Text = registers["EXIT_MENU_TIME"].value.ToString();
                        if (registers["REFRESH_TIME"].status == RegisterStatus.Unblocked) (Controls.Find("REFRESH_TIME", true)[0] as TextBox).Text = registers["REFRESH_TIME"].value.ToString();

                        // Convert.ToUInt32 returns 0 for a null value. Only SENSORS values 4 to 7
                        // write a model name, and each picks a fixed string. Any other value,
                        // including a null read as 0, leaves MODEL_NAME showing its previous text.
                        switch (Convert.ToUInt32(registers["SENSORS"].value))
                        {
                            case 4:
                                (Controls.Find("MODEL_NAME", true)[0] as TextBox).Text = "eldaLio-B-LP";
                                break;
                            case 5:
                                (Controls.Find("MODEL_NAME", true)[0] as TextBox).Text = "eldaLio-B-LP-H";
                                break;
                            case 6:
                                (Controls.Find("MODEL_NAME", true)[0] as TextBox).Text = "eldaLio-B-LP-C";
                                break;
                            case 7:
                                (Controls.Find("MODEL_NAME", true)[0] as TextBox).Text = "eldaLio-B-LP-HC";
                                break;
                        }

                        // Only the high byte of MODULE_TYPE_VERSION is used, and it is read as the
                        // version times ten. For example, 0x1700 gives 0x17 = 23, which displays
                        // as "2.3". The cast unboxes, so the stored value must be a boxed ushort.
                        Int32 versionTimesTen = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                        (Controls.Find("FirmwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", versionTimesTen / 10, versionTimesTen % 10);

                        // This is a direct unboxing cast, so LIVE_TIME must hold a boxed UInt32.
                        // The seconds are shown in TimeSpan's default format: 90061 seconds
                        // becomes "1.01:01:01", that is one day, one hour, one minute and one
                        // second.
                        UInt32 runtime = (UInt32)registers["LIVE_TIME"].value;
                        TimeSpan tSpan = TimeSpan.FromSeconds(runtime);
                        (Controls.Find("LIVE_TIME", true)[0] as TextBox).Text = tSpan.ToString();
                        break;
                    // Page 1 covers the LCD. Bit 0x0800 of DEVICE_CONFIGURATION drives PANEL_MODE,
                    // and bit 0x0008 drives LCD_ILLUMINATION, the same bit page 0 reads.
                    case 1:
                        // Check null object, because updating registers may take a time.
                        if ((registers["DEVICE_CONFIGURATION"].value != null) && (registers["DEVICE_CONFIGURATION"].status == RegisterStatus.Unblocked))
                        {
                            uint temporary = Convert.ToUInt32(registers["DEVICE_CONFIGURATION"].value);
                            (Controls.Find("PANEL_MODE", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x0800) == 0x0800) ? 1 : 0;
                            (Controls.Find("LCD_ILLUMINATION", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x0008) == 0x0008) ? 1 : 0;
                        }
                        if (registers["LCD_TIME_TO_IDLE"].status == RegisterStatus.Unblocked) (Controls.Find("LCD_TIME_TO_IDLE", true)[0] as TextBox).Text = registers["LCD_TIME_TO_IDLE"].value.ToString();
                        // The current illumination value written after this line skips the status
                        // check, so it refreshes even while the setting registers around it are
                        // blocked.
                        if (registers["LCD_TIME_TO_STANDBY"].status == RegisterStatus.Unblocked) (Controls.Find("LCD_TIME_TO_STANDBY", true)[0] as TextBox).Text = registers["LCD_TIME_TO_STANDBY"].value.ToString();
                        (Controls.Find("LCD_ILLUMINATION_CURRENT_VALUE", true)[0] as TextBox).Text = registers["LCD_ILLUMINATION_CURRENT_VALUE"].value.ToString();
                        if (registers["LCD_ILLUMINATION_FOR_ACTIVE_MODE"].status == RegisterStatus.Unblocked) (Controls.Find("LCD_ILLUMINATION_FOR_ACTIVE_MODE", true)[0] as TextBox).Text = registers["LCD_ILLUMINATION_FOR_ACTIVE_MODE"].value.ToString();
                        if (registers["LCD_ILLUMINATION_FOR_IDLE_MODE"].status == RegisterStatus.Unblocked) (Controls.Find("LCD_ILLUMINATION_FOR_IDLE_MODE", true)[0] as TextBox).Text = registers["LCD_ILLUMINATION_FOR_IDLE_MODE"].value.ToString();
                        if (registers["LCD_ILLUMINATION_FOR_STANDBY_MODE"].status == RegisterStatus.Unblocked) (Controls.Find("LCD_ILLUMINATION_FOR_STANDBY_MODE", true)[0] as TextBox).Text = registers["LCD_ILLUMINATION_FOR_STANDBY_MODE"].value.ToString();
                        break;
                    // Page 2 covers the keypad and mirrors page 1. Bit 0x1000 of
                    // DEVICE_CONFIGURATION selects KEYPAD_MODE, and the keypad current
                    // illumination value is likewise written without a status check.
                    case 2:
                        // Check null object, because updating registers may take a time.
                        if ((registers["DEVICE_CONFIGURATION"].value != null) && (registers["DEVICE_CONFIGURATION"].status == RegisterStatus.Unblocked))
                        {
                            uint temporary = Convert.ToUInt32(registers["DEVICE_CONFIGURATION"].value);
                            (Controls.Find("KEYPAD_MODE", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x1000) == 0x1000) ? 1 : 0;
                        }

                        if (registers["KEYPAD_TIME_TO_IDLE"].status == RegisterStatus.Unblocked) (Controls.Find("KEYPAD_TIME_TO_IDLE", true)[0] as TextBox).Text = registers["KEYPAD_TIME_TO_IDLE"].value.ToString();
                        if (registers["KEYPAD_TIME_TO_STANDBY"].status == RegisterStatus.Unblocked) (Controls.Find("KEYPAD_TIME_TO_STANDBY", true)[0] as TextBox).Text = registers["KEYPAD_TIME_TO_STANDBY"].value.ToString();
                        (Controls.Find("KEYPAD_ILLUMINATION_CURRENT_VALUE", true)[0] as TextBox).Text = registers["KEYPAD_ILLUMINATION_CURRENT_VALUE"].value.ToString();
                        if (registers["KEYPAD_ILLUMINATION_FOR_ACTIVE_MODE"].status == RegisterStatus.Unblocked) (Controls.Find("KEYPAD_ILLUMINATION_FOR_ACTIVE_MODE", true)[0] as TextBox).Text = registers["KEYPAD_ILLUMINATION_FOR_ACTIVE_MODE"].value.ToString();
                        if (registers["KEYPAD_ILLUMINATION_FOR_IDLE_MODE"].status == RegisterStatus.Unblocked) (Controls.Find("KEYPAD_ILLUMINATION_FOR_IDLE_MODE", true)[0] as TextBox).Text = registers["KEYPAD_ILLUMINATION_FOR_IDLE_MODE"].value.ToString();
                        if (registers["KEYPAD_ILLUMINATION_FOR_STANDBY_MODE"].status == RegisterStatus.Unblocked) (Controls.Find("KEYPAD_ILLUMINATION_FOR_STANDBY_MODE", true)[0] as TextBox).Text = registers["KEYPAD_ILLUMINATION_FOR_STANDBY_MODE"].value.ToString();
                        break;
                    // Page 3 covers the temperature channel. Bit 0x0001 of
                    // TEMPERATURE_CONFIGURATION drives ACTIVE, and bit 0x0010 drives
                    // THIRD_POINT_ACTIVE.
                    case 3:
                        // Check null object, because updating registers may take a time.
                        if ((registers["TEMPERATURE_CONFIGURATION"].value != null) && (registers["TEMPERATURE_CONFIGURATION"].status == RegisterStatus.Unblocked))
                        {
                            uint temporary = Convert.ToUInt32(registers["TEMPERATURE_CONFIGURATION"].value);
                            (Controls.Find("ACTIVE", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x0001) == 0x0001) ? 1 : 0;
                            (Controls.Find("THIRD_POINT_ACTIVE", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x0010) == 0x0010) ? 1 : 0;
                        }
                        string StringTarget = registers["TEMPERATURE_SENSOR"].value.ToString();
                        // This test reads the THIRD_POINT_ACTIVE selection that was just set from
                        // the configuration register. If that register was null or blocked, the
                        // selection left from an earlier update decides instead. With index 0, a
                        // raw 227 shows as 23. Math.Round rounds midpoints to even, so 225 shows
                        // as 22. Otherwise 227 shows as 22.7.
                        if ((Controls.Find("THIRD_POINT_ACTIVE", true)[0] as ComboBox).SelectedIndex == 0)
                        {
                            (Controls.Find("TEMPERATURE_SENSOR", true)[0] as TextBox).Text = Math.Round((Convert.ToDouble(StringTarget) / 10)).ToString();
                        }
                        else
                        {
                            (Controls.Find("TEMPERATURE_SENSOR", true)[0] as TextBox).Text = (Convert.ToDouble(StringTarget) / 10).ToString();
                        }
                        // The filter value is shown raw, with no scaling, unlike the sensor and
                        // offset values around it.
                        if (registers["TEMPERATURE_FILTER"].status == RegisterStatus.Unblocked) (Controls.Find("TEMPERATURE_FILTER", true)[0] as TextBox).Text = registers["TEMPERATURE_FILTER"].value.ToString();
                        // The offset is stored in tenths and shown with exactly one decimal. For
                        // example, -15 shows as "-1.5" and 20 as "2.0", using the current
                        // culture's decimal separator.
                        if (registers["TEMPERATURE_OFFSET"].status == RegisterStatus.Unblocked) (Controls.Find("TEMPERATURE_OFFSET", true)[0] as TextBox).Text = (Convert.ToSingle(registers["TEMPERATURE_OFFSET"].value) / 10).ToString("0.0");
                        if ((registers["TEMPERATURE_NAME"].status == RegisterStatus.Unblocked) && (registers["TEMPERATURE_NAME"].value != null))
                        {
                            // BitConverter.GetBytes produces the four bytes of the packed value in
                            // the machine's byte order, and changeOrderOfArray is applied before
                            // decoding. The same pattern decodes every packed name on the later
                            // pages.
                            Byte[] bytes = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["TEMPERATURE_NAME"].value)));
                            // The bytes are decoded as ASCII and then upper-cased, so the register
                            // must carry character codes rather than a number meant for display.
                            string text = Encoding.ASCII.GetString(bytes);
                            (Controls.Find("TEMPERATURE_NAME", true)[0] as TextBox).Text = text.ToUpper();
                        }
                        break;
                    // Page 4 covers humidity. Whether the sensor exists is taken from bit 0x0001
                    // of HUMIDITY_SENSOR_PRESENT, and a null value converts to 0, which counts as
                    // absent.
                    case 4:
                        bool sensorPresent = ((Convert.ToUInt32(registers["HUMIDITY_SENSOR_PRESENT"].value) & 0x0001) == 0x0001) ? true : false;
                        // With a sensor present, the six humidity controls are enabled and filled
                        // as on the temperature page. With no sensor, they are disabled and each
                        // shows the placeholder text instead of a value. Re-enabling alone does
                        // not restore values, which is why the filling is repeated on every
                        // present update.
                        if (sensorPresent)
                        {
                            (Controls.Find("HUMIDITY_ACTIVE", true)[0] as ComboBox).Enabled = true;
                            (Controls.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0] as ComboBox).Enabled = true;
                            (Controls.Find("HUMIDITY_SENSOR", true)[0] as TextBox).Enabled = true;
                            (Controls.Find("HUMIDITY_FILTER", true)[0] as TextBox).Enabled = true;
                            (Controls.Find("HUMIDITY_OFFSET", true)[0] as TextBox).Enabled = true;
                            (Controls.Find("HUMIDITY_NAME", true)[0] as TextBox).Enabled = true;
                            // Check null object, because updating registers may take a time.
                            if ((registers["HUMIDITY_CONFIGURATION"].value != null) && (registers["HUMIDITY_CONFIGURATION"].status == RegisterStatus.Unblocked))
                            {
                                // The same bit layout as TEMPERATURE_CONFIGURATION applies: 0x0001
                                // drives the active flag and 0x0010 drives the third-point flag.
                                uint temporary = Convert.ToUInt32(registers["HUMIDITY_CONFIGURATION"].value);
                                (Controls.Find("HUMIDITY_ACTIVE", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x0001) == 0x0001) ? 1 : 0;
                                (Controls.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x0010) == 0x0010) ? 1 : 0;
                            }
                            // The rounding choice below depends on the HUMIDITY_THIRD_POINT_ACTIVE
                            // index set just above, exactly as on page 3. For example, 456 shows
                            // as 46 with index 0 and as 45.6 otherwise.
                            string humidityStringTarget = registers["HUMIDITY_SENSOR"].value.ToString();
                            if ((Controls.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0] as ComboBox).SelectedIndex == 0)
                            {
                                (Controls.Find("HUMIDITY_SENSOR", true)[0] as TextBox).Text = Math.Round((Convert.ToDouble(humidityStringTarget) / 10)).ToString();
                            }
                            else
                            {
                                (Controls.Find("HUMIDITY_SENSOR", true)[0] as TextBox).Text = (Convert.ToDouble(humidityStringTarget) / 10).ToString();
                            }

                            if (registers["HUMIDITY_FILTER"].status == RegisterStatus.Unblocked) (Controls.Find("HUMIDITY_FILTER", true)[0] as TextBox).Text = registers["HUMIDITY_FILTER"].value.ToString();
                            // Unlike the temperature offset, no format string is used here, so a
                            // raw 15 shows as "1.5" but a raw 20 shows as "2", not "2.0".
                            if (registers["HUMIDITY_OFFSET"].status == RegisterStatus.Unblocked) (Controls.Find("HUMIDITY_OFFSET", true)[0] as TextBox).Text = (Convert.ToSingle(registers["HUMIDITY_OFFSET"].value) / 10).ToString();
                            if ((registers["HUMIDITY_NAME"].status == RegisterStatus.Unblocked) && (registers["HUMIDITY_NAME"].value != null))
                            {
                                Byte[] bytes = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["HUMIDITY_NAME"].value)));
                                string text = Encoding.ASCII.GetString(bytes);
                                (Controls.Find("HUMIDITY_NAME", true)[0] as TextBox).Text = text.ToUpper();
                            }
                        }
                        else
                        {
                            (Controls.Find("HUMIDITY_ACTIVE", true)[0] as ComboBox).Enabled = false;
                            (Controls.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0] as ComboBox).Enabled = false;
                            (Controls.Find("HUMIDITY_SENSOR", true)[0] as TextBox).Enabled = false;
                            (Controls.Find("HUMIDITY_FILTER", true)[0] as TextBox).Enabled = false;
                            (Controls.Find("HUMIDITY_OFFSET", true)[0] as TextBox).Enabled = false;
                            (Controls.Find("HUMIDITY_NAME", true)[0] as TextBox).Enabled = false;

                            (Controls.Find("HUMIDITY_ACTIVE", true)[0] as ComboBox).Text = "Sensor not present";
                            (Controls.Find("HUMIDITY_THIRD_POINT_ACTIVE", true)[0] as ComboBox).Text = "Sensor not present";
                            (Controls.Find("HUMIDITY_SENSOR", true)[0] as TextBox).Text = "Sensor not present";
                            (Controls.Find("HUMIDITY_FILTER", true)[0] as TextBox).Text = "Sensor not present";
                            (Controls.Find("HUMIDITY_OFFSET", true)[0] as TextBox).Text = "Sensor not present";
                            (Controls.Find("HUMIDITY_NAME", true)[0] as TextBox).Text = "Sensor not present";
                        }
                        break;
                    // Page 5 covers CO2. All eleven CO2 controls are switched together on the
                    // present flag, in the same enable-or-placeholder pattern as the humidity
                    // page.
                    case 5:
                        uint co2SensorPresent = Convert.ToUInt32(registers["CO2_SENSOR_PRESENT"].value);
                        // Presence is bit 0x0002 of CO2_SENSOR_PRESENT, which differs from the bit
                        // 0x0001 the humidity page tests. A null value converts to 0 and counts as
                        // absent.
                        bool sensorCO2Present = ((co2SensorPresent & 0x0002) == 0x0002) ? true : false;
                        if (sensorCO2Present)
                        {
                            (Controls.Find("CO2_STATE", true)[0] as TextBox).Enabled = true;
                            (Controls.Find("CO2_ACTIVE", true)[0] as ComboBox).Enabled = true;
                            (Controls.Find("IN_ALARM_LCD_FLASHING", true)[0] as ComboBox).Enabled = true;
                            (Controls.Find("IN_ALARM_BUZZER", true)[0] as ComboBox).Enabled = true;
                            (Controls.Find("IN_ALARM_SHOW_HIGH", true)[0] as ComboBox).Enabled = true;
                            (Controls.Find("CO2_SENSOR", true)[0] as TextBox).Enabled = true;
                            (Controls.Find("CO2_FILTER", true)[0] as TextBox).Enabled = true;
                            (Controls.Find("CO2_OFFSET", true)[0] as TextBox).Enabled = true;
                            (Controls.Find("CO2_SETPOINT", true)[0] as TextBox).Enabled = true;
                            (Controls.Find("CO2_HYSTERESIS", true)[0] as TextBox).Enabled = true;
                            (Controls.Find("CO2_NAME", true)[0] as TextBox).Enabled = true;
                            // Check null object, because updating registers may take a time.
                            if ((registers["CO2_CONFIGURATION"].value != null) && (registers["CO2_CONFIGURATION"].status == RegisterStatus.Unblocked))
                            {
                                uint temporary = Convert.ToUInt32(registers["CO2_CONFIGURATION"].value);
                                (Controls.Find("CO2_ACTIVE", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x0001) == 0x0001) ? 1 : 0;
                            }
                            // Check null object, because updating registers may take a time.
                            if ((registers["CO2_ADDITIONAL"].value != null) && (registers["CO2_ADDITIONAL"].status == RegisterStatus.Unblocked))
                            {
                                // In CO2_ADDITIONAL, bits 0x0020, 0x0040 and 0x0080 drive the
                                // three in-alarm options (LCD flashing, buzzer and show high). No
                                // other bits of this register are read here.
                                uint temporary = Convert.ToUInt32(registers["CO2_ADDITIONAL"].value);
                                (Controls.Find("IN_ALARM_LCD_FLASHING", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x0020) == 0x0020) ? 1 : 0;
                                (Controls.Find("IN_ALARM_BUZZER", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x0040) == 0x0040) ? 1 : 0;
                                (Controls.Find("IN_ALARM_SHOW_HIGH", true)[0] as ComboBox).SelectedIndex = ((temporary & 0x0080) == 0x0080) ? 1 : 0;
                            }
                            // The sensor and setpoint values are read without status checks
                            // because both feed the CO2_STATE text. That comparison is strict and
                            // ignores hysteresis: sensor 1000 against setpoint 1000 gives "NO
                            // ALARM", and 1001 gives "ALARM". The state text updates even when the
                            // setpoint box itself is blocked.
                            uint co2Sensor = Convert.ToUInt32(registers["CO2_SENSOR"].value);
                            uint co2Setpoint = Convert.ToUInt32(registers["CO2_SETPOINT"].value);
                            (Controls.Find("CO2_SENSOR", true)[0] as TextBox).Text = co2Sensor.ToString();
                            if (registers["CO2_FILTER"].status == RegisterStatus.Unblocked) (Controls.Find("CO2_FILTER", true)[0] as TextBox).Text = registers["CO2_FILTER"].value.ToString();
                            // CO2 offset, setpoint and hysteresis are shown raw, with no division,
                            // unlike the tenths used on the temperature and humidity pages.
                            if (registers["CO2_OFFSET"].status == RegisterStatus.Unblocked) (Controls.Find("CO2_OFFSET", true)[0] as TextBox).Text = registers["CO2_OFFSET"].value.ToString();
                            if (registers["CO2_SETPOINT"].status == RegisterStatus.Unblocked) (Controls.Find("CO2_SETPOINT", true)[0] as TextBox).Text = co2Setpoint.ToString();
                            if (registers["CO2_HYSTERESIS"].status == RegisterStatus.Unblocked) (Controls.Find("CO2_HYSTERESIS", true)[0] as TextBox).Text = registers["CO2_HYSTERESIS"].value.ToString();
                            (Controls.Find("CO2_STATE", true)[0] as TextBox).Text = (co2Sensor > co2Setpoint) ? "ALARM" : "NO ALARM";
                            if ((registers["CO2_NAME"].status == RegisterStatus.Unblocked) && (registers["CO2_NAME"].value != null))
                            {
                                Byte[] bytes = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["CO2_NAME"].value)));
                                string text = Encoding.ASCII.GetString(bytes);
                                (Controls.Find("CO2_NAME", true)[0] as TextBox).Text = text.ToUpper();
                            }
                        }
                        else
                        {
                            (Controls.Find("CO2_STATE", true)[0] as TextBox).Enabled = false;
                            (Controls.Find("CO2_ACTIVE", true)[0] as ComboBox).Enabled = false;
                            (Controls.Find("IN_ALARM_LCD_FLASHING", true)[0] as ComboBox).Enabled = false;
                            (Controls.Find("IN_ALARM_BUZZER", true)[0] as ComboBox).Enabled = false;
                            (Controls.Find("IN_ALARM_SHOW_HIGH", true)[0] as ComboBox).Enabled = false;
                            (Controls.Find("CO2_SENSOR", true)[0] as TextBox).Enabled = false;
                            (Controls.Find("CO2_FILTER", true)[0] as TextBox).Enabled = false;
                            (Controls.Find("CO2_OFFSET", true)[0] as TextBox).Enabled = false;
                            (Controls.Find("CO2_SETPOINT", true)[0] as TextBox).Enabled = false;
                            (Controls.Find("CO2_HYSTERESIS", true)[0] as TextBox).Enabled = false;
                            (Controls.Find("CO2_NAME", true)[0] as TextBox).Enabled = false;

                            (Controls.Find("CO2_STATE", true)[0] as TextBox).Text = "Sensor not present";
                            (Controls.Find("CO2_ACTIVE", true)[0] as ComboBox).Text = "Sensor not present";
                            (Controls.Find("IN_ALARM_LCD_FLASHING", true)[0] as ComboBox).Text = "Sensor not present";
                            (Controls.Find("IN_ALARM_BUZZER", true)[0] as ComboBox).Text = "Sensor not present";
                            (Controls.Find("IN_ALARM_SHOW_HIGH", true)[0] as ComboBox).Text = "Sensor not present";
                            (Controls.Find("CO2_SENSOR", true)[0] as TextBox).Text = "Sensor not present";
                            (Controls.Find("CO2_FILTER", true)[0] as TextBox).Text = "Sensor not present";
                            (Controls.Find("CO2_OFFSET", true)[0] as TextBox).Text = "Sensor not present";
                            (Controls.Find("CO2_SETPOINT", true)[0] as TextBox).Text = "Sensor not present";
                            (Controls.Find("CO2_HYSTERESIS", true)[0] as TextBox).Text = "Sensor not present";
                            (Controls.Find("CO2_NAME", true)[0] as TextBox).Text = "Sensor not present";
                        }
                        break;
                    // Page 6 covers the setpoint. The low six bits of SETPOINT_CONFIGURATION, from
                    // 0x0001 to 0x0020, each drive one combo box, in the order active, editable,
                    // operating mode, display, third point and fast edit.
                    case 6:
                        if ((registers["SETPOINT_CONFIGURATION"].value != null) && (registers["SETPOINT_CONFIGURATION"].status == RegisterStatus.Unblocked))
                        {
                            uint global = Convert.ToUInt32(registers["SETPOINT_CONFIGURATION"].value);
                            (Controls.Find("SETPOINT_ACTIVE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0001) == 0x0001) ? 1 : 0;
                            (Controls.Find("SETPOINT_EDITABLE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0002) == 0x0002) ? 1 : 0;
                            (Controls.Find("SETPOINT_OPERATING_MODE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0004) == 0x0004) ? 1 : 0;
                            (Controls.Find("SETPOINT_DISPLAY", true)[0] as ComboBox).SelectedIndex = ((global & 0x0008) == 0x0008) ? 1 : 0;
                            (Controls.Find("SETPOINT_THIRD_POINT_ACTIVE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0010) == 0x0010) ? 1 : 0;
                            (Controls.Find("SETPOINT_FAST_EDIT_MODE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0020) == 0x0020) ? 1 : 0;
                        }
                        // The setpoint values are stored in tenths and shown with one decimal, so
                        // 215 becomes "21.5". EFFECTIVE_SETPOINT, written next, has no status
                        // check and is always refreshed.
                        if (registers["ACTUAL_SETPOINT"].status == RegisterStatus.Unblocked) (Controls.Find("ACTUAL_SETPOINT", true)[0] as TextBox).Text = (Convert.ToSingle(registers["ACTUAL_SETPOINT"].value) / 10).ToString("0.0");
                        (Controls.Find("EFFECTIVE_SETPOINT", true)[0] as TextBox).Text = (Convert.ToSingle(registers["EFFECTIVE_SETPOINT"].value) / 10).ToString("0.0");
                        if (registers["OFFSET_SETPOINT"].status == RegisterStatus.Unblocked) (Controls.Find("OFFSET_SETPOINT", true)[0] as TextBox).Text = (Convert.ToSingle(registers["OFFSET_SETPOINT"].value) / 10).ToString("0.0");
                        if (registers["SETPOINT_DEFAULT"].status == RegisterStatus.Unblocked)
                        {
                            (Controls.Find("SETPOINT_DEFAULT", true)[0] as TextBox).Text = (Convert.ToSingle(registers["SETPOINT_DEFAULT"].value) / 10).ToString("0.0");
                        }
                        if (registers["SETPOINT_LOW_LIMIT"].status == RegisterStatus.Unblocked) (Controls.Find("SETPOINT_LOW_LIMIT", true)[0] as TextBox).Text = (Convert.ToSingle(registers["SETPOINT_LOW_LIMIT"].value) / 10).ToString("0.0");
                        if (registers["SETPOINT_HIGH_LIMIT"].status == RegisterStatus.Unblocked) (Controls.Find("SETPOINT_HIGH_LIMIT", true)[0] as TextBox).Text = (Convert.ToSingle(registers["SETPOINT_HIGH_LIMIT"].value) / 10).ToString("0.0");
                        if (registers["SETPOINT_OFFSET_RANGE"].status == RegisterStatus.Unblocked) (Controls.Find("SETPOINT_OFFSET_RANGE", true)[0] as TextBox).Text = (Convert.ToSingle(registers["SETPOINT_OFFSET_RANGE"].value) / 10).ToString("0.0");
                        // The step is the one value on this page held in hundredths, yet it is
                        // still shown with one decimal. For example, 50 shows as "0.5", and 123
                        // shows as "1.2", losing the second decimal.
                        if (registers["SETPOINT_STEP"].status == RegisterStatus.Unblocked) (Controls.Find("SETPOINT_STEP", true)[0] as TextBox).Text = (Convert.ToSingle(registers["SETPOINT_STEP"].value) / 100).ToString("0.0");
                        if ((registers["SETPOINT_NAME"].status == RegisterStatus.Unblocked) && (registers["SETPOINT_NAME"].value != null))
                        {
                            Byte[] bytes = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["SETPOINT_NAME"].value)));
                            string text = Encoding.ASCII.GetString(bytes);
                            (Controls.Find("SETPOINT_NAME", true)[0] as TextBox).Text = text.ToUpper();
                        }
                        break;
                    // Page 7 covers the fan. Bits 0x0001, 0x0002, 0x0004, 0x0020 and 0x0040 of
                    // FAN_CONFIGURATION drive five combo boxes; bits 0x0008 and 0x0010 are not
                    // read on this page.
                    case 7:
                        if ((registers["FAN_CONFIGURATION"].value != null) && (registers["FAN_CONFIGURATION"].status == RegisterStatus.Unblocked))
                        {
                            uint global = Convert.ToUInt32(registers["FAN_CONFIGURATION"].value);
                            (Controls.Find("VISIBLE_FAN_CURRENT_SPEED", true)[0] as ComboBox).SelectedIndex = ((global & 0x0001) == 0x0001) ? 1 : 0;
                            (Controls.Find("FAN_EDITABLE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0002) == 0x0002) ? 1 : 0;
                            (Controls.Find("FAN_PART_EDITABLE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0004) == 0x0004) ? 1 : 0;
                            (Controls.Find("FAN_FAST_EDIT_MODE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0020) == 0x0020) ? 1 : 0;
                            (Controls.Find("FAN_LOCAL_MODE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0040) == 0x0040) ? 1 : 0;
                        }
                        if (registers["FAN_ICON_FLASHING_TIME"].status == RegisterStatus.Unblocked) (Controls.Find("FAN_ICON_FLASHING_TIME", true)[0] as TextBox).Text = registers["FAN_ICON_FLASHING_TIME"].value.ToString();
                        // An out-of-range value falls back to index 0 instead of reaching
                        // SelectedIndex. FAN_CURRENT_SPEED accepts 0 to 6, so 3 selects index 3
                        // while 9 selects index 0. FAN_MODE accepts 0 to 5, and FAN_TYPE accepts 0
                        // to 6.
                        if (registers["FAN_CURRENT_SPEED"].status == RegisterStatus.Unblocked) (Controls.Find("FAN_CURRENT_SPEED", true)[0] as ComboBox).SelectedIndex = (Convert.ToUInt16(registers["FAN_CURRENT_SPEED"].value) >= 7) ? 0 : Convert.ToUInt16(registers["FAN_CURRENT_SPEED"].value);
                        if (registers["FAN_MODE"].status == RegisterStatus.Unblocked) (Controls.Find("FAN_MODE", true)[0] as ComboBox).SelectedIndex = (Convert.ToUInt16(registers["FAN_MODE"].value) >= 6) ? 0 : Convert.ToUInt16(registers["FAN_MODE"].value);
                        if (registers["FAN_TYPE"].status == RegisterStatus.Unblocked) (Controls.Find("FAN_TYPE", true)[0] as ComboBox).SelectedIndex = (Convert.ToUInt16(registers["FAN_TYPE"].value) >= 7) ? 0 : Convert.ToUInt16(registers["FAN_TYPE"].value);
                        // Five fan mode names, FAN_MODE_0_NAME to FAN_MODE_4_NAME, use the same
                        // key for the register and for the text box. Each is decoded only when its
                        // value is non-null and its status is Unblocked.
                        for (Int32 i = 0; i < 5; i++)
                        {
                            if ((registers[String.Format("FAN_MODE_{0}_NAME", i)].value != null) && (registers[String.Format("FAN_MODE_{0}_NAME", i)].status == RegisterStatus.Unblocked))
                            {
                                Byte[] bytes = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers[String.Format("FAN_MODE_{0}_NAME", i)].value)));
                                string text = Encoding.ASCII.GetString(bytes);
                                (Controls.Find(String.Format("FAN_MODE_{0}_NAME", i), true)[0] as TextBox).Text = String.Empty;
                                // The box is cleared first and then rebuilt one upper-cased
                                // character at a time. Each append searches for the control again,
                                // so the result matches upper-casing the whole decoded string.
                                foreach (char c in text)
                                {
                                    (Controls.Find(String.Format("FAN_MODE_{0}_NAME", i), true)[0] as TextBox).Text += char.ToUpper(c).ToString();
                                }
                            }
                        }
                        break;
                    // Page 8 covers occupancy. Bits 0x0001, 0x0002, 0x0020 and 0x0040 of
                    // OCCUPANCY_CONFIGURATION drive the visible, editable, fast-edit and
                    // local-mode options.
                    case 8:
                        if ((registers["OCCUPANCY_CONFIGURATION"].value != null) && (registers["OCCUPANCY_CONFIGURATION"].status == RegisterStatus.Unblocked))
                        {
                            uint global = Convert.ToUInt32(registers["OCCUPANCY_CONFIGURATION"].value);
                            (Controls.Find("VISIBLE_OCCUPIED_STATUS", true)[0] as ComboBox).SelectedIndex = ((global & 0x0001) == 0x0001) ? 1 : 0;
                            (Controls.Find("OCCUPANCY_EDITABLE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0002) == 0x0002) ? 1 : 0;
                            (Controls.Find("OCCUPANCY_FAST_EDIT_MODE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0020) == 0x0020) ? 1 : 0;
                            (Controls.Find("OCCUPANCY_LOCAL_MODE", true)[0] as ComboBox).SelectedIndex = ((global & 0x0040) == 0x0040) ? 1 : 0;
                        }
                        // The clamping works as on the fan page. OCCUPANCY_CURRENT_STATUS accepts
                        // 0 to 3 and OCCUPANCY_MODE accepts 0 or 1; anything larger selects index
                        // 0.
                        if (registers["OCCUPANCY_CURRENT_STATUS"].status == RegisterStatus.Unblocked) (Controls.Find("OCCUPANCY_CURRENT_STATUS", true)[0] as ComboBox).SelectedIndex = (Convert.ToUInt16(registers["OCCUPANCY_CURRENT_STATUS"].value) >= 4) ? 0 : Convert.ToUInt16(registers["OCCUPANCY_CURRENT_STATUS"].value);
                        if (registers["OCCUPANCY_MODE"].status == RegisterStatus.Unblocked) (Controls.Find("OCCUPANCY_MODE", true)[0] as ComboBox).SelectedIndex = (Convert.ToUInt16(registers["OCCUPANCY_MODE"].value) >= 2) ? 0 : Convert.ToUInt16(registers["OCCUPANCY_MODE"].value);
                        // The occupied and unoccupied LCD labels are packed four-byte names,
                        // decoded the same way as the sensor names.
                        if ((registers["LCD_DISPLAY_FOR_OCC_MODE"].status == RegisterStatus.Unblocked) && (registers["LCD_DISPLAY_FOR_OCC_MODE"].value != null))
                        {
                            Byte[] bytes = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["LCD_DISPLAY_FOR_OCC_MODE"].value)));
                            string text = Encoding.ASCII.GetString(bytes);
                            (Controls.Find("LCD_DISPLAY_FOR_OCC_MODE", true)[0] as TextBox).Text = text.ToUpper();
                        }
                        if ((registers["LCD_DISPLAY_FOR_UNOC_MODE"].status == RegisterStatus.Unblocked) && (registers["LCD_DISPLAY_FOR_UNOC_MODE"].value != null))
                        {
                            Byte[] bytes = changeOrderOfArray(BitConverter.GetBytes(Convert.ToUInt32(registers["LCD_DISPLAY_FOR_UNOC_MODE"].value)));
                            string text = Encoding.ASCII.GetString(bytes);
                            (Controls.Find("LCD_DISPLAY_FOR_UNOC_MODE", true)[0] as TextBox).Text = text.ToUpper();
                        }
                        break;
                    // Page 9 covers the serial link: the actual baud rate, protocol, BACnet device
                    // id, Modbus framing and message counters.
                    case 9:
                        // Check if PCB is available.
                        if (registers["CFG_DIP_SWITCH"].value != null)
                        {
                            // Only the low three bits of the switch register choose the baud text.
                            // For example, 0x000A masks to 2 and shows "4800 baud". The cast
                            // unboxes, so the value must be a boxed ushort.
                            ushort dipswitchValue = (ushort)registers["CFG_DIP_SWITCH"].value;
                            switch (dipswitchValue & 0x07)
                            {
                                case 1:
                                    (Controls.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                    break;
                                case 2:
                                    (Controls.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                    break;
                                case 3:
                                    (Controls.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                    break;
                                case 4:
                                    (Controls.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                    break;
                                case 5:
                                    (Controls.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                    break;
                                case 6:
                                    (Controls.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                    break;
                                case 7:
                                    (Controls.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                    break;
                                // A switch value of 0, or no switch register value at all, falls
                                // back to BOUD_RATE, which is stored divided by ten. For example,
                                // 960 shows as "9600 baud".
                                default:
                                    (Controls.Find("actualBaudrate", true)[0] as TextBox).Text = (((ushort)registers["BOUD_RATE"].value) * 10).ToString() + " baud";
                                    break;
                            }
                        }
                        else (Controls.Find("actualBaudrate", true)[0] as TextBox).Text = (((ushort)registers["BOUD_RATE"].value) * 10).ToString() + " baud";
                        if (registers["PROTOCOL_TYPE"].status == RegisterStatus.Unblocked)
                        {
                            // Protocol values 0, 1 and 2 select the matching combo index, and any
                            // other value selects index 0, so SelectedIndex never receives an
                            // out-of-range protocol number.
                            int indexCombo = 0;
                            int temporary = (ushort)registers["PROTOCOL_TYPE"].value;
                            switch (temporary)
                            {
                                case 0:
                                    indexCombo = 0;
                                    break;
                                case 1:
                                    indexCombo = 1;
                                    break;
                                case 2:
                                    indexCombo = 2;
                                    break;
                                default:
                                    indexCombo = 0;
                                    break;
                            }
                            (Controls.Find("ProtocolType", true)[0] as ComboBox).SelectedIndex = indexCombo;
                        }

                        // Update device ID if register is not blocked.
                        if ((registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked) && (registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked))
                        {
                            // The two 16-bit halves are joined into one 32-bit id. For example, HI
                            // 0x0001 and LO 0x0002 give 65538.
                            uint temporary = (UInt32)((ushort)registers["BACNET_DEVICE_ID_HI"].value << 16) + (ushort)registers["BACNET_DEVICE_ID_LO"].value;
                            // Both halves at 0xFFFF mark an unset id. The box then shows a base
                            // plus the Modbus address: address 5 gives 826133 for a non-IP BACnet
                            // slave and 826005 otherwise.
                            if (temporary == UInt32.MaxValue)
                            {
                                // Check if is device addressing mode is set to source address - set to 826128
                                if ((isBacNetSlave) && (!isIpModule)) (Controls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)this.registers["MODBUS_ADDRESS"].value).ToString();
                                else (Controls.Find("BacnetId", true)[0] as TextBox).Text = (826000 + (ushort)this.registers["MODBUS_ADDRESS"].value).ToString();
                            }
                            else (Controls.Find("BacnetId", true)[0] as TextBox).Text = temporary.ToString();
                        }
                        if (registers["MODBUS_ADDRESS"].status == RegisterStatus.Unblocked) (Controls.Find("MODBUS_ADDRESS", true)[0] as TextBox).Text = registers["MODBUS_ADDRESS"].value.ToString();
                        // Unlike the actual baud text above, this box shows the stored register
                        // value without multiplying by ten, so 960 appears as 960.
                        if (registers["BOUD_RATE"].status == RegisterStatus.Unblocked) (Controls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value).ToString();
                        // The stop-bit register holds 1 or 2, which maps to index 0 or 1. Any
                        // other value yields an index outside that range.
                        if (registers["STOP_BITS"].status == RegisterStatus.Unblocked) (Controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["STOP_BITS"].value) - 1;
                        // The data-bit register holds the bit count. Subtracting 7 maps 7 to index
                        // 0 and 8 to index 1.
                        if (registers["DATA_BITS"].status == RegisterStatus.Unblocked) (Controls.Find("databits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["DATA_BITS"].value) - 7;
                        // The parity register value is used directly as the combo index, so
                        // register codes and list entries must share the same order.
                        if (registers["PARITY_BITS"].status == RegisterStatus.Unblocked) (Controls.Find("parity", true)[0] as ComboBox).SelectedIndex = (int)(ushort)registers["PARITY_BITS"].value;
                        // The three message counters written after this line have no status check
                        // and refresh on every call.
                        if (registers["REPLY_DELAY"].status == RegisterStatus.Unblocked) (Controls.Find("response", true)[0] as TextBox).Text = ((ushort)registers["REPLY_DELAY"].value).ToString();
                        (Controls.Find("RECEIVED_MESSAGES", true)[0] as TextBox).Text = registers["RECEIVED_MESSAGES"].value.ToString();
                        (Controls.Find("ERROR_MESSAGES", true)[0] as TextBox).Text = registers["ERROR_MESSAGES"].value.ToString();
                        (Controls.Find("SENT_MESSAGES", true)[0] as TextBox).Text = registers["SENT_MESSAGES"].value.ToString();
                        break;
                    // Page ids above 9 reach this case and leave all controls as they were.
                    default:
                        break;
                }
            }
            else
            {
                // BACnet modules have only page 0. No status or null checks are made in this
                // branch, so every register named here must hold a value.
                switch (pageId)
                {
                    case 0:
                        (Controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["VALID_FRAMES"].value.ToString();
                        (Controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["ERROR_FRAMES"].value.ToString();
                        (Controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                        (Controls.Find("baudrateBacnet", true)[0] as TextBox).Text = registers["BAUDRATE"].value.ToString();
                        TimeSpan tSpan = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                        (Controls.Find("LIVE_TIME", true)[0] as TextBox).Text = tSpan.ToString();
                        (Controls.Find("FirmwareVersion", true)[0] as Label).Text = (registers["FIRMWARE-VERSION"].value.ToString());
                        break;
                }
            }
            }
            finally
            {
                // Lowering the flag here, rather than at the end of the try block, lets later user
                // edits count as real changes even after a failed update.
                silentUpdate = false;
            }
        }
    }
}
