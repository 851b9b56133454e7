/*
 * Dialog asking for a Modbus address range, prefilled with 1 and 247; OK is refused until both
 * fields parse as a byte, 0 to 255.
 */
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// Asks for the Modbus address range to poll.
    /// </summary>
    public class DiscoverModbusDevices : Form
    {
        TextBox startTextBox;
        TextBox stopTextBox;

        /// <summary>
        /// Safe to read only after OK, when both texts are known to parse.
        /// </summary>
        public byte StartAddress { get { return byte.Parse(startTextBox.Text); } }
        public byte StopAddress { get { return byte.Parse(stopTextBox.Text); } }

        public DiscoverModbusDevices()
        {
            InitializeComponent();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cancel closes without this check.
            FormLayout.KeepOpenUnless(this, e, byte.TryParse(startTextBox.Text, out _) && byte.TryParse(stopTextBox.Text, out _),
                "Addresses must be numbers from 0 to 255.");
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            startTextBox = new TextBox() { Name = "startTextBox", Text = "1" };
            stopTextBox = new TextBox() { Name = "stopTextBox", Text = "247" };
            FormLayout.Build(this, "Discover Modbus devices", ("Start address", startTextBox), ("Stop address", stopTextBox));
        }
    }
}
