namespace MixConfigurator.Properties
{
    using System.Configuration;

    /// <summary>
    /// The link settings, kept per user (Configure connection and the window write them at run time).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("COM1")]
        public string ModbusRsComPort
        {
            get => (string)this["ModbusRsComPort"];
            set => this["ModbusRsComPort"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("115200")]
        public string ModbusRsBaudrate
        {
            get => (string)this["ModbusRsBaudrate"];
            set => this["ModbusRsBaudrate"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("8")]
        public string ModbusRsDataBits
        {
            get => (string)this["ModbusRsDataBits"];
            set => this["ModbusRsDataBits"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("None")]
        public string ModbusRsParityBits
        {
            get => (string)this["ModbusRsParityBits"];
            set => this["ModbusRsParityBits"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public string ModbusRsStopBits
        {
            get => (string)this["ModbusRsStopBits"];
            set => this["ModbusRsStopBits"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string ModbusIpAddress
        {
            get => (string)this["ModbusIpAddress"];
            set => this["ModbusIpAddress"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("502")]
        public string ModbusIpPort
        {
            get => (string)this["ModbusIpPort"];
            set => this["ModbusIpPort"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("1000")]
        public string ModbusTCPTimeout
        {
            get => (string)this["ModbusTCPTimeout"];
            set => this["ModbusTCPTimeout"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public string BacnetMstpSoftwareId
        {
            get => (string)this["BacnetMstpSoftwareId"];
            set => this["BacnetMstpSoftwareId"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("COM1")]
        public string BacnetMstpComPort
        {
            get => (string)this["BacnetMstpComPort"];
            set => this["BacnetMstpComPort"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("115200")]
        public string BacnetMstpBaudrate
        {
            get => (string)this["BacnetMstpBaudrate"];
            set => this["BacnetMstpBaudrate"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string BacnetIpAddress
        {
            get => (string)this["BacnetIpAddress"];
            set => this["BacnetIpAddress"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("47808")]
        public string BacnetIpPort
        {
            get => (string)this["BacnetIpPort"];
            set => this["BacnetIpPort"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("3")]
        public string BacnetMstpDiscoverTimeout
        {
            get => (string)this["BacnetMstpDiscoverTimeout"];
            set => this["BacnetMstpDiscoverTimeout"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("3")]
        public string BacnetIpDiscoverTimeout
        {
            get => (string)this["BacnetIpDiscoverTimeout"];
            set => this["BacnetIpDiscoverTimeout"] = value;
        }
    }
}
