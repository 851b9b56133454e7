/*
 * Records text box edits in the registers entry keyed by each box's Name: entering a box marks it
 * Blocked, and leaving marks it Changed with the box's text, unless silentUpdate is set.
 */
using System;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class ModuleMIX18 : Module
    {
        // --------------------------- CALLBACKS ------------------------------//
        private void textBoxEnter(object sender, EventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Each box wired to these handlers needs a registers entry under its Name.
            Module.Reg reg = registers[textBox.Name];
            reg.status = Module.RegisterStatus.Blocked;
            registers[textBox.Name] = reg;
        }

        private void textBoxLeave(object sender, EventArgs e)
        {
            // While silentUpdate is set, leaving records nothing, so the entry stays Blocked from
            // the enter handler.
            if (silentUpdate) return;
            
            TextBox textBox = sender as TextBox;
            Module.Reg reg = registers[textBox.Name];
            reg.status = Module.RegisterStatus.Changed;
            reg.value = textBox.Text;
            registers[textBox.Name] = reg;
        }
    }
}
