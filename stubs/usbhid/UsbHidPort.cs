// Stand-in for the Windows HID component (port + specified device): the device end is the device
// stand-in, reached through a file at DevicePath naming a 127.0.0.1 TCP port; the file present =
// plugged in, absent = unplugged. Presence is polled, since no Windows device messages come.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace UsbHid
{
    /// <summary>
    /// Watches for the device with VendorId/ProductId and raises arrival and removal on each change.
    /// </summary>
    public class UsbHidPort
    {
        const int WM_DEVICECHANGE = 0x0219;

        public int VendorId;
        public int ProductId;
        /// <summary>The device file; the environment variable USBHID_DEVICE overrides the default.</summary>
        public string DevicePath;
        /// <summary>Presence poll period in ms, started by RegisterHandle.</summary>
        public int PollInterval = 500;
        public SpecifiedDevice SpecifiedDevice { get; private set; }

        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;
        public event DataReceivedEventHandler OnDataReceived;

        readonly object checking = new object();
        System.Threading.Timer poll;

        public UsbHidPort(int vendorId, int productId)
        {
            VendorId = vendorId;
            ProductId = productId;
            DevicePath = Environment.GetEnvironmentVariable("USBHID_DEVICE")
                ?? Path.Combine(Path.GetTempPath(), string.Format("usbhid-{0:x4}-{1:x4}", vendorId, productId));
        }

        /// <summary>
        /// Opens the device when it has appeared, drops it when it has gone, raising the matching event.
        /// A check already running on another thread makes this one return at once.
        /// </summary>
        public void CheckDevicePresent()
        {
            if (!Monitor.TryEnter(checking))
                return;
            try
            {
                bool present = File.Exists(DevicePath);
                if (present && SpecifiedDevice == null)
                {
                    SpecifiedDevice = SpecifiedDevice.Open(DevicePath, this);
                    if (SpecifiedDevice != null)
                        OnSpecifiedDeviceArrived?.Invoke(this, EventArgs.Empty);
                }
                else if (!present && SpecifiedDevice != null)
                {
                    SpecifiedDevice.Close();
                    SpecifiedDevice = null;
                    OnSpecifiedDeviceRemoved?.Invoke(this, EventArgs.Empty);
                }
            }
            finally
            {
                Monitor.Exit(checking);
            }
        }

        /// <summary>
        /// Takes the window that gets device messages; here it starts the presence poll and checks once.
        /// </summary>
        public void RegisterHandle(IntPtr handle)
        {
            if (poll == null)
                poll = new System.Threading.Timer(_ => CheckDevicePresent(), null, PollInterval, PollInterval);
            CheckDevicePresent();
        }

        /// <summary>
        /// A device-change message makes it check at once.
        /// </summary>
        public void ParseMessages(ref Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
                CheckDevicePresent();
        }

        internal void Received(byte[] report)
        {
            OnDataReceived?.Invoke(this, new DataReceivedEventArgs(report));
        }
    }

    public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs args);

    public class DataReceivedEventArgs : EventArgs
    {
        public readonly byte[] data;

        public DataReceivedEventArgs(byte[] data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// The opened device: fixed-size reports (report id byte + 64) both ways.
    /// </summary>
    public class SpecifiedDevice
    {
        public int OutputReportLength { get; } = 65;
        public int InputReportLength { get; } = 65;

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly UsbHidPort port;

        SpecifiedDevice(TcpClient client, UsbHidPort port)
        {
            this.client = client;
            this.port = port;
            stream = client.GetStream();
            new Thread(ReadReports) { IsBackground = true }.Start();
        }

        internal static SpecifiedDevice Open(string path, UsbHidPort port)
        {
            try
            {
                var client = new TcpClient();
                client.Connect("127.0.0.1", int.Parse(File.ReadAllText(path).Trim()));
                return new SpecifiedDevice(client, port);
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal void Close()
        {
            client.Close();
        }

        /// <summary>
        /// Writes one output report (padded or cut to OutputReportLength); write errors are swallowed.
        /// </summary>
        public void SendData(byte[] data)
        {
            var report = new byte[OutputReportLength];
            Array.Copy(data, report, Math.Min(data.Length, report.Length));
            try
            {
                stream.Write(report, 0, report.Length);
            }
            catch (Exception)
            { }
        }

        void ReadReports()
        {
            try
            {
                while (true)
                {
                    var report = new byte[InputReportLength];
                    for (int got = 0, n; got < report.Length; got += n)
                        if ((n = stream.Read(report, got, report.Length - got)) <= 0)
                            return;
                    port.Received(report);
                }
            }
            catch (Exception)
            { }
        }
    }
}
