/*
 * Focus handlers for text boxes, keyed by each box's Name in registers: entering marks the
 * register Blocked, and leaving marks it Changed with the box's text unless silentUpdate is set.
 */
using System;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class Module4U4A : Module
    {
        private void textBoxEnter(object sender, EventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // The lookup needs every text box using this handler to be named after a registers
            // key.
            Reg r = registers[textBox.Name];
            r.status = RegisterStatus.Blocked;
            registers[textBox.Name] = r;
        }

        private void textBoxLeave(object sender, EventArgs e)
        {
            // While silentUpdate is set, leaving keeps the register's status and value as they
            // were.
            if (silentUpdate) return;

            TextBox textBox = sender as TextBox;
            Reg r = registers[textBox.Name];
            r.status = RegisterStatus.Changed;
            r.value = textBox.Text;
            registers[textBox.Name] = r;
        }
    }
}
