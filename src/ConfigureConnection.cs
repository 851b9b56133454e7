using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using MixConfigurator.Properties;

namespace MixConfigurator
{
    /// <summary>
    /// Edits the link settings (Modbus RS485 and TCP, BACnet MS/TP and IP) and saves them for the
    /// user on OK; a field that the code parses as a number keeps the dialog open until it is one.
    /// </summary>
    public class ConfigureConnection : Form
    {
        /// <summary>
        /// Setting name and the field that edits it.
        /// </summary>
        List<KeyValuePair<string, ComboBox>> fields = new List<KeyValuePair<string, ComboBox>>();

        /// <summary>
        /// The settings that the code parses as numbers.
        /// </summary>
        static readonly string[] numbers = { "ModbusRsBaudrate", "ModbusRsDataBits", "ModbusRsStopBits", "ModbusIpPort", "ModbusTCPTimeout",
            "BacnetMstpSoftwareId", "BacnetMstpBaudrate", "BacnetMstpDiscoverTimeout", "BacnetIpPort", "BacnetIpDiscoverTimeout" };

        public ConfigureConnection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every IPv4 address of this computer's running interfaces, with the interface's name.
        /// </summary>
        public static List<KeyValuePair<string, string>> LocalEndpointsAvailableForBACnetIpTransmission()
        {
            return (from ni in NetworkInterface.GetAllNetworkInterfaces()
                    where ni.OperationalStatus == OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback
                    from ua in ni.GetIPProperties().UnicastAddresses
                    where ua.Address.AddressFamily == AddressFamily.InterNetwork
                    select new KeyValuePair<string, string>(ua.Address.ToString(), ni.Name)).ToList();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            ComboBox notNumber = fields.FirstOrDefault(f => numbers.Contains(f.Key) && !uint.TryParse(f.Value.Text, out _)).Value;
            FormLayout.KeepOpenUnless(this, e, notNumber == null, notNumber == null ? null : "\"" + notNumber.Tag + "\" must be a number.");
            if (DialogResult == DialogResult.OK && !e.Cancel)
            {
                foreach (KeyValuePair<string, ComboBox> field in fields)
                {
                    Settings.Default[field.Key] = field.Value.Text;
                }
                Settings.Default.Save();
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// An editable field for the setting, offering the given choices.
        /// </summary>
        (string, Control) Field(string label, string setting, params string[] choices)
        {
            ComboBox combo = new ComboBox() { Name = setting, Tag = label };
            combo.Items.AddRange(choices);
            combo.Text = (string)Settings.Default[setting];
            fields.Add(new KeyValuePair<string, ComboBox>(setting, combo));
            return (label, combo);
        }

        private void InitializeComponent()
        {
            string[] ports = SerialPort.GetPortNames();
            string[] baudrates = { "9600", "19200", "38400", "57600", "76800", "115200" };
            string[] localIps = LocalEndpointsAvailableForBACnetIpTransmission().Select(kvp => kvp.Key).ToArray();
            FormLayout.Build(this, "Configure connection",
                Field("Modbus RS485 port", "ModbusRsComPort", ports),
                Field("Modbus RS485 baudrate", "ModbusRsBaudrate", baudrates),
                Field("Modbus RS485 data bits", "ModbusRsDataBits", "7", "8"),
                Field("Modbus RS485 parity", "ModbusRsParityBits", "None", "Odd", "Even", "Force 0", "Force 1"),
                Field("Modbus RS485 stop bits", "ModbusRsStopBits", "1", "2"),
                Field("Modbus TCP IP address", "ModbusIpAddress"),
                Field("Modbus TCP port", "ModbusIpPort", "502"),
                Field("Modbus TCP timeout [ms]", "ModbusTCPTimeout"),
                Field("BACnet MSTP software ID", "BacnetMstpSoftwareId"),
                Field("BACnet MSTP port", "BacnetMstpComPort", ports),
                Field("BACnet MSTP baudrate", "BacnetMstpBaudrate", baudrates),
                Field("BACnet MSTP discover timeout [s]", "BacnetMstpDiscoverTimeout"),
                Field("BACnet IP address", "BacnetIpAddress", localIps),
                Field("BACnet IP port", "BacnetIpPort", "47808"),
                Field("BACnet IP discover timeout [s]", "BacnetIpDiscoverTimeout"));
        }
    }
}
