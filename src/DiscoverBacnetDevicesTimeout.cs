/*
 * Dialog prefilled with the given timeout text; OK is refused until the text parses as uint, so
 * Timeout can be read after OK.
 */
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// Asks how many seconds to wait for I-Am replies; starts with the value from the settings.
    /// </summary>
    public class DiscoverBacnetDevicesTimeout : Form
    {
        TextBox timeoutTextBox;

        /// <summary>
        /// Parses on every read, so reading it when the text is not a whole number, as after
        /// Cancel, throws.
        /// </summary>
        public uint Timeout { get { return uint.Parse(timeoutTextBox.Text); } }

        public DiscoverBacnetDevicesTimeout(string timeout)
        {
            InitializeComponent();
            timeoutTextBox.Text = timeout;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            FormLayout.KeepOpenUnless(this, e, uint.TryParse(timeoutTextBox.Text, out _), "The timeout must be a whole number of seconds.");
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            timeoutTextBox = new TextBox() { Name = "timeoutTextBox" };
            FormLayout.Build(this, "Discover BACnet devices", ("Timeout [s]", timeoutTextBox));
        }
    }
}
