/*
 * Checks that a broadcast sent to an outer panel reaches a ReloadButton two containers down,
 * switching its text to the highlighted form and then back to the normal one.
 */
using System.Windows.Forms;
using MixConfigurator.Controls;
using Xunit;

namespace MixConfigurator.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void BroadcastReachesNestedReloadControls()
        {
            var form = new Panel();
            var inner = new Panel();
            var button = new ReloadButton();
            inner.Controls.Add(button);
            form.Controls.Add(inner);
            ControlBroadcast.Broadcast(BroadcastType.ReloadHighlight, form);
            Assert.Equal("! Reload Settings !", button.Text);
            ControlBroadcast.Broadcast(BroadcastType.ReloadNormalize, form);
            Assert.Equal("Reload Settings", button.Text);
        }
    }
}
