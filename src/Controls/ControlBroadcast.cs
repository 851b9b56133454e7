/*
 * Delivers a broadcast type to each control that implements IControlBroadcastReceiver anywhere
 * below a container, walking the tree depth-first; the container itself is not notified.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace MixConfigurator.Controls
{
    public class ControlBroadcast
    {
        public static void Broadcast(BroadcastType type, Control container)
        {
            foreach (Control c in container.Controls)
            {
                if (c.GetType().GetInterfaces().Contains(typeof(IControlBroadcastReceiver)))
                {
                    (c as IControlBroadcastReceiver).BroadcastReceive(type);
                }
                // Recurses into every child, receiver or not, so controls nested inside panels are
                // reached.
                Broadcast(type, c);
            }
        }
    }
}
