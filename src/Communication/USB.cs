// Register protocol inside the HID reports (OutputReportLength bytes, [0] = report id, left 0):
//   [1] command, [2..3] first register (big-endian), [4] register count (1..30), [5..] values (big-endian).
//   0x01 read: the reply echoes [1..4] and carries the values. 0x02 write: the reply echoes [1..4].
//   A reply with [1] = command | 0x80 is a refusal.
//   Bootloader commands, not answered: 0x03 erase; 0x04 data: [2] length (32), [3..6] offset
//   (little-endian), [7..] data; 0x11 run the image.
using System;
using System.Threading;
using System.Windows.Forms;
using UsbHid;

namespace MixConfigurator.Communication
{
    /// <summary>
    /// The USB HID module link: reads the plugged-in module's type, announces it once per plug-in on
    /// the window's thread, and reads and writes the module's registers.
    /// </summary>
    public class USB
    {
        private const byte READ = 0x01;
        private const byte WRITE = 0x02;
        private const int maxRegisters = 30;
        private const int timeout = 1000;

        public UsbHidPort usbHidPort;
        public byte? moduleType = null;

        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;
        public event EventHandler OnModuleRecognizedType;

        private readonly object transaction = new object();
        private readonly object state = new object();
        private readonly AutoResetEvent replied = new AutoResetEvent(false);
        private byte[] reply;
        private IntPtr handle = IntPtr.Zero;
        private bool recognized, announced;

        public USB()
        {
            // The module's vendor and product ids are not known; these only name the stand-in device.
            usbHidPort = new UsbHidPort(0x0000, 0x0000);
            usbHidPort.OnSpecifiedDeviceArrived += usbHidPort_OnSpecifiedDeviceArrived;
            usbHidPort.OnSpecifiedDeviceRemoved += usbHidPort_OnSpecifiedDeviceRemoved;
            usbHidPort.OnDataReceived += usbHidPort_OnDataReceived;
        }

        public void CheckDevicePresent()
        {
            usbHidPort.CheckDevicePresent();
        }

        /// <summary>
        /// Takes the window handle; a module recognised before the handle existed is announced now.
        /// </summary>
        public void RegisterHandle(IntPtr handle)
        {
            this.handle = handle;
            usbHidPort.RegisterHandle(handle);
            announce();
        }

        public void ParseMessages(ref Message m)
        {
            usbHidPort.ParseMessages(ref m);
        }

        /// <summary>
        /// Reads count registers from register 0 with the given command and returns their bytes
        /// (high byte first), or null on failure.
        /// </summary>
        public byte[] readDevice(int count, byte command)
        {
            byte[] answer = transact(command, 0, count, null, 0);
            if (answer == null)
                return null;
            byte[] result = new byte[2 * count];
            Array.Copy(answer, 5, result, 0, result.Length);
            return result;
        }

        public bool readRegisters(ushort start, ushort count, ref short[] values)
        {
            for (int done = 0; done < count; done += maxRegisters)
            {
                int n = Math.Min(maxRegisters, count - done);
                byte[] answer = transact(READ, (ushort)(start + done), n, null, 0);
                if (answer == null)
                    return false;
                for (int i = 0; i < n; i++)
                    values[done + i] = (short)(answer[5 + 2 * i] << 8 | answer[6 + 2 * i]);
            }
            return true;
        }

        public bool writeRegisters(ushort start, ushort count, short[] values)
        {
            for (int done = 0; done < count; done += maxRegisters)
            {
                if (transact(WRITE, (ushort)(start + done), Math.Min(maxRegisters, count - done), values, done) == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sends one request and waits for its reply; null on timeout, refusal or no device.
        /// </summary>
        private byte[] transact(byte command, ushort start, int count, short[] values, int offset)
        {
            SpecifiedDevice device = usbHidPort.SpecifiedDevice;
            if (device == null)
                return null;
            byte[] data = new byte[device.OutputReportLength];
            data[1] = command;
            data[2] = (byte)(start >> 8);
            data[3] = (byte)start;
            data[4] = (byte)count;
            for (int i = 0; values != null && i < count; i++)
            {
                data[5 + 2 * i] = (byte)(values[offset + i] >> 8);
                data[6 + 2 * i] = (byte)values[offset + i];
            }
            lock (transaction)
            {
                replied.Reset();
                device.SendData(data);
                if (!replied.WaitOne(timeout))
                    return null;
                byte[] answer = reply;
                if (answer[1] != command || answer[2] != data[2] || answer[3] != data[3] || answer[4] != data[4])
                    return null;
                return answer;
            }
        }

        private void usbHidPort_OnDataReceived(object sender, DataReceivedEventArgs args)
        {
            reply = args.data;
            replied.Set();
        }

        private void usbHidPort_OnSpecifiedDeviceArrived(object sender, EventArgs e)
        {
            OnSpecifiedDeviceArrived?.Invoke(this, EventArgs.Empty);
            short[] values = new short[1];
            if (readRegisters(0, 1, ref values))
            {
                lock (state)
                {
                    // Register 0: low byte = module type, high byte = firmware version x10.
                    moduleType = (byte)(values[0] & 0xFF);
                    recognized = true;
                }
                announce();
            }
        }

        private void usbHidPort_OnSpecifiedDeviceRemoved(object sender, EventArgs e)
        {
            lock (state)
            {
                if (announced)
                    post(() => OnSpecifiedDeviceRemoved?.Invoke(this, EventArgs.Empty));
                recognized = announced = false;
                moduleType = null;
            }
        }

        /// <summary>
        /// Raises OnModuleRecognizedType once per recognised plug-in, as soon as a window handle exists.
        /// </summary>
        private void announce()
        {
            lock (state)
            {
                if (recognized && !announced && handle != IntPtr.Zero)
                    announced = post(() => OnModuleRecognizedType?.Invoke(this, EventArgs.Empty));
            }
        }

        /// <summary>
        /// Queues the action on the thread that owns the window; false when the window is gone.
        /// </summary>
        private bool post(Action action)
        {
            Control window = Control.FromHandle(handle);
            if (window == null)
                return false;
            window.BeginInvoke(action);
            return true;
        }
    }
}
