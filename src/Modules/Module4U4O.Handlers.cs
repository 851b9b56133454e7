/*
 * Tracks text box focus for the registers, keyed by control Name: entering a box marks its
 * register Blocked, and leaving stores the box text and marks it Changed.
 */
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class Module4U4O : Module
    {
        private void textBoxEnter(object sender, System.EventArgs e)
        {
            TextBox control = sender as TextBox;
            Reg reg = registers[control.Name];
            reg.status = RegisterStatus.Blocked;
            registers[control.Name] = reg;
        }

        private void textBoxLeave(object sender, System.EventArgs e)
        {
            // While silentUpdate is set, leaving keeps the register Blocked with its old value.
            if (silentUpdate) return;

            TextBox control = sender as TextBox;
            Reg reg = registers[control.Name];
            reg.status = RegisterStatus.Changed;
            reg.value = control.Text;
            registers[control.Name] = reg;
        }
    }
}
