/*
 * Shows one link label; clicking it passes the label's text to Process.Start.
 */
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// Where to get the software and help.
    /// </summary>
    public class Contact : Form
    {
        public Contact()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            LinkLabel link = new LinkLabel() { Text = "http://updates.example/app/", AutoSize = true };
            link.LinkClicked += (s, e) => System.Diagnostics.Process.Start(link.Text);
            FormLayout.Build(this, "Contact", ("eldaLio Configurator", link));
        }
    }
}
