using Xunit;
using static MixConfigurator.UIConfig;

namespace MixConfigurator.Tests
{
    public class SensorConfigTests
    {
        [Fact]
        public void EverySensorTheDialogWritesReadsBackAsTheSameSensorOnBothProtocols()
        {
            for (int i = 0; i < SensorTypes.BacnetSensorsRegisterValuesAndNames.Count; i++)
            {
                ushort written = SensorTypes.GetModbusRegisterValueFromComboBoxSelectedIndex(i);
                string bacnetName = SensorTypes.BacnetSensorsRegisterValuesAndNames[(ushort)(i + 1)];
                // The modules look a Modbus value up with bit 7 masked off, so 254 is key 126.
                Assert.Equal(bacnetName, SensorTypes.ModbusSensorsRegisterValuesAndNames[written & 0x7F]);
            }
        }

        [Fact]
        public void DialogIsPresetFromTheRegisterValue()
        {
            // Modbus 133 = sensor 5 with bit 7; BACnet 127 = not read yet, so the default sensor.
            var modbus = new UIConfig(false, 133, null);
            Assert.Equal(SensorTypes.ModbusSensorsRegisterValuesAndNames[5], modbus.comboBox1.SelectedItem);
            Assert.True(modbus.checkBox1.Checked);
            var bacnet = new UIConfig(true, 127, null);
            Assert.Equal(SensorTypes.DefaultSensorName, bacnet.comboBox1.SelectedItem);
            Assert.Equal("°C", SensorTypes.GetTemperatureUnitForBacnetFromRegisterValue(2, "x"));
            Assert.Equal("x", SensorTypes.GetTemperatureUnitForModbus(255, "x"));
        }
    }
}
