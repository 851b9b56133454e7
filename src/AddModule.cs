/*
 * Collects a hand-entered Modbus module in a dialog built by FormLayout; callers read the public
 * fields and deviceId() afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// Adds a Modbus module by hand: link (index 0 = RS485, 1 = TCP), device type, address, and
    /// the endpoint for TCP. The window parses and checks the fields; the TCP port must be a number.
    /// </summary>
    public class AddModule : Form
    {
        public TextBox moduleAddressTextBox;
        public ComboBox moduleProtocolCombo;
        public TextBox IPAddressTextBox;
        public TextBox PortTextBox;
        ComboBox deviceTypeCombo;
        /// <summary>
        /// The device combo is filled from this list in the same order, so a selected index maps
        /// straight to its entry.
        /// </summary>
        List<KeyValuePair<string, byte>> deviceTypes = Devices.Names.ToList();

        public AddModule(int protocolIndex)
        {
            InitializeComponent();
            // Changing the index from -1 fires the handler that enables the IP and port boxes only
            // for TCP.
            moduleProtocolCombo.SelectedIndex = protocolIndex;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // With RS485 chosen, the port text is never checked.
            FormLayout.KeepOpenUnless(this, e, moduleProtocolCombo.SelectedIndex != 1 || int.TryParse(PortTextBox.Text, out _),
                "The port must be a number.");
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The chosen device's type byte; 0 when none is chosen.
        /// </summary>
        public byte deviceId()
        {
            return deviceTypeCombo.SelectedIndex < 0 ? (byte)0 : deviceTypes[deviceTypeCombo.SelectedIndex].Value;
        }

        private void InitializeComponent()
        {
            moduleProtocolCombo = new ComboBox() { Name = "moduleProtocolCombo", DropDownStyle = ComboBoxStyle.DropDownList };
            moduleProtocolCombo.Items.AddRange(new object[] { "Modbus RS485", "Modbus TCP" });
            moduleProtocolCombo.SelectedIndexChanged += (s, e) =>
            {
                IPAddressTextBox.Enabled = PortTextBox.Enabled = moduleProtocolCombo.SelectedIndex == 1;
            };
            deviceTypeCombo = new ComboBox() { Name = "deviceTypeCombo", DropDownStyle = ComboBoxStyle.DropDownList };
            deviceTypeCombo.Items.AddRange(deviceTypes.Select(t => (object)t.Key).ToArray());
            moduleAddressTextBox = new TextBox() { Name = "moduleAddressTextBox", Text = "1" };
            IPAddressTextBox = new TextBox() { Name = "IPAddressTextBox", Text = "127.0.0.1" };
            PortTextBox = new TextBox() { Name = "PortTextBox", Text = "502" };
            FormLayout.Build(this, "Add Modbus Module",
                ("Protocol", moduleProtocolCombo),
                ("Device", deviceTypeCombo),
                ("Modbus address", moduleAddressTextBox),
                ("IP address", IPAddressTextBox),
                ("Port", PortTextBox));
        }
    }
}
