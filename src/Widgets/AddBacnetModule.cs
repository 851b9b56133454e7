using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace MixConfigurator.Widgets
{
    /// <summary>
    /// Adds a BACnet device by hand (mode 0 = MS/TP, 1 = IP): device type, BACnet ID, and the MAC
    /// address (MS/TP) or IP address and hexadecimal port (IP). The window parses and checks the
    /// IP field.
    /// </summary>
    public class AddBacnetModule : Form
    {
        ComboBox deviceTypeCombo;
        TextBox macTextBox;
        TextBox idTextBox;
        TextBox ipTextBox;
        TextBox portTextBox;
        List<KeyValuePair<string, byte>> deviceTypes = Devices.Names.ToList();

        public bool IsMSTP { get; private set; }
        public byte DeviceMacAddress { get { return byte.Parse(macTextBox.Text); } }
        public uint DeviceBacnetId { get { return uint.Parse(idTextBox.Text); } }
        public byte DeviceType { get { return deviceTypeCombo.SelectedIndex < 0 ? (byte)0 : deviceTypes[deviceTypeCombo.SelectedIndex].Value; } }
        public string DeviceIP { get { return ipTextBox.Text; } }
        public string DevicePort { get { return portTextBox.Text; } }

        public AddBacnetModule(int mode)
        {
            IsMSTP = mode == 0;
            InitializeComponent();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            FormLayout.KeepOpenUnless(this, e, byte.TryParse(macTextBox.Text, out _) && uint.TryParse(idTextBox.Text, out _)
                && ushort.TryParse(portTextBox.Text, NumberStyles.HexNumber, null, out _),
                "The MAC address must be a number from 0 to 255, the BACnet ID a whole number and the port a hexadecimal number up to FFFF.");
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            deviceTypeCombo = new ComboBox() { Name = "deviceTypeCombo", DropDownStyle = ComboBoxStyle.DropDownList };
            deviceTypeCombo.Items.AddRange(deviceTypes.Select(t => (object)t.Key).ToArray());
            idTextBox = new TextBox() { Name = "idTextBox" };
            // An MS/TP device has no IP, but the window parses the IP and port fields for it too.
            macTextBox = new TextBox() { Name = "macTextBox", Text = "0", Enabled = IsMSTP };
            ipTextBox = new TextBox() { Name = "ipTextBox", Text = "0.0.0.0", Enabled = !IsMSTP };
            portTextBox = new TextBox() { Name = "portTextBox", Text = "BAC0", Enabled = !IsMSTP };
            FormLayout.Build(this, IsMSTP ? "Add BACnet MSTP Module" : "Add BACnet IP Module",
                ("Device", deviceTypeCombo),
                ("BACnet ID", idTextBox),
                ("MAC address", macTextBox),
                ("IP address", ipTextBox),
                ("Port (hex)", portTextBox));
        }
    }
}
