using System.Windows.Forms;
using MixConfigurator.Modules;

namespace MixConfigurator
{
    /// <summary>
    /// Uploads new firmware to a module. Not written yet (issue 9): canStart stays false, so the
    /// window shows no dialog.
    /// </summary>
    public class UpgradeForm : Form
    {
        public bool canStart;

        public UpgradeForm(Module module)
        {
        }
    }
}
