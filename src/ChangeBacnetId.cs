using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// Asks for a device's new BACnet ID; starts with the current one.
    /// </summary>
    public class ChangeBacnetId : Form
    {
        TextBox idTextBox;

        public uint BacnetId { get { return uint.Parse(idTextBox.Text); } }

        public ChangeBacnetId(string currentId)
        {
            InitializeComponent();
            idTextBox.Text = currentId;
        }

        /// <summary>
        /// A BACnet object instance has 22 bits, so IDs go up to 4194302.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            FormLayout.KeepOpenUnless(this, e, uint.TryParse(idTextBox.Text, out uint id) && id < 0x3FFFFF, "The BACnet ID must be a number from 0 to 4194302.");
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            idTextBox = new TextBox() { Name = "idTextBox" };
            FormLayout.Build(this, "Change BACnet ID", ("BACnet ID", idTextBox));
        }
    }
}
