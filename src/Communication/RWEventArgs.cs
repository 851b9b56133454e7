/*
 * Event arguments carrying a byte array, which TCP uses to report each sent frame and received
 * buffer.
 */
using System;

namespace MixConfigurator.Communication
{
    public class RWEventArgs : EventArgs
    {
        private byte[] msg;
        public RWEventArgs(byte[] msg)
        {
            this.msg = msg;
        }
        public byte[] MSG
        {
            set { msg = value; }
            get { return msg; }
        }
    }
}
