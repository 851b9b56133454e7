using System;
using System.IO;
using System.IO.Ports;
using System.Linq;

namespace MixConfigurator
{
    /// <summary>
    /// Settings of a BACnet MS/TP line: the configurator's own MAC (software device id), the serial port and its baud rate.
    /// </summary>
    public class MSTPParameters
    {
        public uint SoftwareDeviceId { get; set; }
        public string ComPort { get; set; }
        public uint Baudrate { get; set; }

        /// <summary>
        /// Returns "" when the settings can be used, otherwise what is wrong with them.
        /// </summary>
        public string CheckTransmissionSettings()
        {
            if (string.IsNullOrEmpty(ComPort) || !(SerialPort.GetPortNames().Contains(ComPort) || File.Exists(ComPort)))
                return String.Format("Serial port \"{0}\" does not exist.", ComPort);
            if (SoftwareDeviceId > 127)
                return String.Format("Software device ID {0} is not a valid MS/TP master address (0-127).", SoftwareDeviceId);
            if (Baudrate == 0)
                return "Baud rate is not set.";
            return string.Empty;
        }
    }
}
