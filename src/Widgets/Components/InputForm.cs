using System.Windows.Forms;

namespace MixConfigurator.Widgets.Components
{
    /// <summary>
    /// InputBox's dialog: one text field, starting with the default value.
    /// </summary>
    public class InputForm : Form
    {
        TextBox valueTextBox;

        public string StringValue { get { return valueTextBox.Text; } }

        public InputForm(string caption, string defaultValue)
        {
            valueTextBox = new TextBox() { Name = "valueTextBox", Text = defaultValue };
            FormLayout.Build(this, caption, (caption, valueTextBox));
        }
    }
}
