using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// Sensor dialog of a universal input. comboBox1 lists the sensors in the order of
    /// SensorTypes; checkBox1 is bit 7 of a Modbus sensor config and is hidden for BACnet, where
    /// the config is the 1-based list position.
    /// </summary>
    public class UIConfig : Form
    {
        public ComboBox comboBox1;
        public CheckBox checkBox1;

        /// <summary>
        /// Modbus dialog preset from a UIn_TEMP_CFG value.
        /// </summary>
        public UIConfig(ushort registerValue) : this(false, registerValue, null)
        {
        }

        /// <summary>
        /// registerValue is a Modbus UIn_TEMP_CFG value, or for BACnet the 1-based multi-state
        /// value. A value matching no sensor presets the default sensor.
        /// </summary>
        public UIConfig(bool bacnet, ushort registerValue, Version firmwareVersion)
        {
            Text = "Universal input configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 110);

            comboBox1 = new ComboBox();
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox1.Location = new Point(12, 12);
            comboBox1.Width = 276;
            comboBox1.Items.AddRange(SensorTypes.names);

            int index = bacnet ? registerValue - 1 : SensorTypes.IndexOfModbusRegisterValue(registerValue);
            comboBox1.SelectedIndex = index >= 0 && index < comboBox1.Items.Count ? index : comboBox1.Items.IndexOf(SensorTypes.DefaultSensorName);

            checkBox1 = new CheckBox();
            checkBox1.Text = "Bit 7";
            checkBox1.AutoSize = true;
            checkBox1.Location = new Point(12, 44);
            checkBox1.Visible = !bacnet;
            checkBox1.Checked = !bacnet && (registerValue & 0x80) != 0;

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 76) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 76) };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { comboBox1, checkBox1, ok, cancel });
        }

        /// <summary>
        /// The sensor table. Modbus keys are the sensor codes with bit 7 masked off, as the
        /// modules look them up; the register value written for a list position comes from
        /// GetModbusRegisterValueFromComboBoxSelectedIndex (e.g. 254 for "Resistance Input",
        /// key 126). BACnet keys are the 1-based list positions.
        /// </summary>
        public static class SensorTypes
        {
            private static readonly ushort[] modbusRegisterValues = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 16, 17, 254, 255 };
            internal static readonly string[] names =
            {
                "DISABLE  RESISTANCE INPUT", "10K3A1 NTC B=3975K", "10K4A1 NTC B=3695K", "10K NTC B=3435K Carel",
                "20K6A1 NTC B=4262K", "2.2K3A1 NTC B=3975K", "3K3A1 NTC B=3975K", "30K6A1 NTC B=4262K",
                "SIE1", "TAC1", "SAT1", "PT1000", "NI1000", "Resistance Input", "Dry Contact Input"
            };

            /// <summary>
            /// Sensors that do not measure a temperature: their unit is left as it was.
            /// </summary>
            private static readonly int[] notTemperature = { 0, 126, 127 };

            public static Dictionary<int, string> ModbusSensorsRegisterValuesAndNames { get; } =
                Enumerable.Range(0, names.Length).ToDictionary(i => modbusRegisterValues[i] & 0x7F, i => names[i]);

            public static Dictionary<ushort, string> BacnetSensorsRegisterValuesAndNames { get; } =
                Enumerable.Range(0, names.Length).ToDictionary(i => (ushort)(i + 1), i => names[i]);

            public static string UnknownSensor { get; } = "Unknown sensor";

            /// <summary>
            /// Sensor of the default config value 1.
            /// </summary>
            public static string DefaultSensorName { get; } = names[1];

            /// <summary>
            /// PT1000 and NI1000: from firmware 4.0 their resistance is reported in tenths of an ohm.
            /// </summary>
            public static ICollection<int> SensorsWith16BitAccuracy { get; } = new[] { 16, 17 };

            public static ushort GetModbusRegisterValueFromComboBoxSelectedIndex(int selectedIndex)
            {
                return modbusRegisterValues[selectedIndex];
            }

            /// <summary>
            /// List position of a Modbus config value (bit 7 ignored), -1 if no sensor has it.
            /// </summary>
            internal static int IndexOfModbusRegisterValue(int registerValue)
            {
                return Array.FindIndex(modbusRegisterValues, v => (v & 0x7F) == (registerValue & 0x7F));
            }

            /// <summary>
            /// "°C" for a temperature sensor, otherwise currentUnit. Bit 7 of sensorType is ignored.
            /// </summary>
            public static string GetTemperatureUnitForModbus(int sensorType, string currentUnit)
            {
                int code = sensorType & 0x7F;
                return ModbusSensorsRegisterValuesAndNames.ContainsKey(code) && !notTemperature.Contains(code) ? "°C" : currentUnit;
            }

            public static string GetTemperatureUnitForBacnetFromRegisterValue(ushort sensorType, string currentUnit)
            {
                return sensorType >= 1 && sensorType <= names.Length
                    ? GetTemperatureUnitForModbus(modbusRegisterValues[sensorType - 1], currentUnit)
                    : currentUnit;
            }

            /// <summary>
            /// BACnet engineering units: 64 is degrees Fahrenheit, 62 degrees Celsius.
            /// </summary>
            public static string GetTemperatureUnitForBacnetFromUnits(ushort units)
            {
                return units == 64 ? "°F" : "°C";
            }
        }
    }
}
