using System.Net;
using System.Windows.Forms;

namespace MixConfigurator.Widgets
{
    /// <summary>
    /// Asks for the IP address and port ranges to scan for Modbus TCP modules.
    /// </summary>
    public class ModbusIPAddressRange : Form
    {
        TextBox startIpTextBox;
        TextBox stopIpTextBox;
        TextBox startPortTextBox;
        TextBox stopPortTextBox;

        /// <summary>
        /// The four getters parse the text on each call and throw if it is invalid. They are only
        /// meant to be read after OnFormClosing has accepted the fields.
        /// </summary>
        public IPAddress StartIpAddress { get { return IPAddress.Parse(startIpTextBox.Text); } }
        public IPAddress StopIpAddress { get { return IPAddress.Parse(stopIpTextBox.Text); } }
        public ushort StartPort { get { return ushort.Parse(startPortTextBox.Text); } }
        public ushort StopPort { get { return ushort.Parse(stopPortTextBox.Text); } }

        public ModbusIPAddressRange()
        {
            InitializeComponent();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // One condition covers all four fields: both addresses must parse as IP addresses and
            // both ports as 0 to 65535. The start is not checked to be below the stop.
            FormLayout.KeepOpenUnless(this, e,
                IPAddress.TryParse(startIpTextBox.Text, out _) && IPAddress.TryParse(stopIpTextBox.Text, out _) &&
                ushort.TryParse(startPortTextBox.Text, out _) && ushort.TryParse(stopPortTextBox.Text, out _),
                "Please enter valid IP addresses and ports (0 to 65535).");
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            startIpTextBox = new TextBox() { Name = "startIpTextBox", Text = "127.0.0.1" };
            stopIpTextBox = new TextBox() { Name = "stopIpTextBox", Text = "127.0.0.1" };
            startPortTextBox = new TextBox() { Name = "startPortTextBox", Text = "502" };
            stopPortTextBox = new TextBox() { Name = "stopPortTextBox", Text = "502" };
            FormLayout.Build(this, "Scan IP address range",
                ("Start IP address", startIpTextBox),
                ("Stop IP address", stopIpTextBox),
                ("Start port", startPortTextBox),
                ("Stop port", stopPortTextBox));
        }
    }
}
