// Stand-in for the I/O modules' RS485 side: serves the units as Modbus RTU slaves on a serial path
// (one end of a socat pty pair), framing requests by silence; silent on a bad CRC or unknown address.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace DeviceStandIn
{
    public class ModbusRtuServer : IDisposable
    {
        readonly DeviceSet devices;
        readonly SerialPort port;
        Thread thread;
        volatile bool stop;

        public ModbusRtuServer(DeviceSet devices, string path)
        {
            this.devices = devices;
            // A gap of 20 ms ends a request frame.
            port = new SerialPort(path) { ReadTimeout = 20 };
        }

        public void Start()
        {
            port.Open();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        void Serve()
        {
            var frame = new List<byte>();
            while (!stop)
            {
                try
                {
                    frame.Add((byte)port.ReadByte());
                }
                catch (TimeoutException)
                {
                    if (frame.Count > 0)
                        Answer(frame.ToArray());
                    frame.Clear();
                }
            }
        }

        void Answer(byte[] frame)
        {
            Unit unit = devices.Find(frame[0]);
            if (unit == null || frame.Length < 4 || Crc(frame, frame.Length - 2) != (frame[frame.Length - 2] | frame[frame.Length - 1] << 8))
                return;
            var pdu = new byte[frame.Length - 3];
            Array.Copy(frame, 1, pdu, 0, pdu.Length);
            byte[] reply = ModbusPdu.Handle(unit, pdu);
            if (reply == null)
                return;
            var adu = new byte[reply.Length + 3];
            adu[0] = frame[0];
            reply.CopyTo(adu, 1);
            int crc = Crc(adu, adu.Length - 2);
            adu[adu.Length - 2] = (byte)crc;
            adu[adu.Length - 1] = (byte)(crc >> 8);
            port.Write(adu, 0, adu.Length);
        }

        /// <summary>CRC-16/Modbus (reflected 0xA001, initial 0xFFFF) over the first length bytes.</summary>
        public static int Crc(byte[] data, int length)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                    crc = (crc & 1) != 0 ? crc >> 1 ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        public void Dispose()
        {
            stop = true;
            thread?.Join();
            port.Close();
        }
    }
}
