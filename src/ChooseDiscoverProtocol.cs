/*
 * Offers four links in a fixed-order drop-down and returns the protocol key for the chosen
 * position.
 */
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// Asks for the link to add or discover devices on.
    /// </summary>
    public class ChooseDiscoverProtocol : Form
    {
        ComboBox protocolCombo;

        /// <summary>
        /// "ModbusRTU", "ModbusTCP", "BACnetMSTP" or "BACnetIP".
        /// </summary>
        public string Selected
        {
            get { return protocols[protocolCombo.SelectedIndex]; }
        }

        /// <summary>
        /// Must match the combo's item order: Selected indexes this array by position, and
        /// preselecting 0 keeps that index valid.
        /// </summary>
        static readonly string[] protocols = { "ModbusRTU", "ModbusTCP", "BACnetMSTP", "BACnetIP" };

        public ChooseDiscoverProtocol()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            protocolCombo = new ComboBox() { Name = "protocolCombo", DropDownStyle = ComboBoxStyle.DropDownList };
            protocolCombo.Items.AddRange(new object[] { "Modbus RS485", "Modbus TCP", "BACnet MSTP", "BACnet IP" });
            protocolCombo.SelectedIndex = 0;
            FormLayout.Build(this, "Choose protocol", ("Protocol", protocolCombo));
        }
    }
}
