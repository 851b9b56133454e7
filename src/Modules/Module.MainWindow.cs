using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public abstract partial class Module
    {
        /// <summary>
        /// Asks the open window to change the BACnet id of the module it shows.
        /// </summary>
        partial void changeBacnetIdInMainWindow()
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Name == "MainWindow")
                    ((MainWindow)form).ChangeDeviceBacnetId(false);
            }
        }
    }
}
