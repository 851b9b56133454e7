using System;
using System.Net;

namespace MixConfigurator
{
    /// <summary>
    /// Settings of a BACnet/IP line: the local address to bind and the UDP port.
    /// </summary>
    public class IPParameters
    {
        public string IpAddress { get; set; }
        public uint Port { get; set; } = 47808;

        /// <summary>
        /// Returns "" when the settings can be used, otherwise what is wrong with them.
        /// </summary>
        public string CheckTransmissionSettings()
        {
            IPAddress address;
            if (string.IsNullOrEmpty(IpAddress) || !IPAddress.TryParse(IpAddress, out address))
                return String.Format("Local IP address \"{0}\" is not valid.", IpAddress);
            if (Port == 0 || Port > 65535)
                return String.Format("Port {0} is not valid.", Port);
            return string.Empty;
        }
    }
}
