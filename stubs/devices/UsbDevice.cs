// Stand-in for one I/O module on USB HID: serves the register protocol of the configurator's USB
// class (see src/Communication/USB.cs) from a unit's store, and takes the bootloader's reports.
// Plugged in = a file at Path naming the 127.0.0.1 TCP port it listens on; Dispose unplugs it.
// The bootloader command word restarts it in its bootloader form, the run report in its
// application form: unplugged for a second, then plugged in again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceStandIn
{
    public class UsbDevice : IDisposable
    {
        public const int ReportLength = 65;
        const int MaxRegisters = 30;

        public readonly Unit Unit;
        public readonly string Path;
        /// <summary>The image received with data reports since the last erase.</summary>
        public readonly List<byte> Image = new List<byte>();
        public int Erases, Runs;

        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<TcpClient> clients = new List<TcpClient>();
        bool restart, disposed;

        public UsbDevice(Unit unit, string path)
        {
            Unit = unit;
            Path = path;
        }

        public void Start()
        {
            listener.Start();
            Plug();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        void Plug()
        {
            File.WriteAllText(Path + ".tmp", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            File.Move(Path + ".tmp", Path);
        }

        void Unplug()
        {
            File.Delete(Path);
            lock (clients)
                foreach (var client in clients)
                    client.Close();
        }

        public void Dispose()
        {
            disposed = true;
            Unplug();
            listener.Stop();
        }

        /// <summary>Longer than the host's presence poll (0.5 s), so that it sees the removal.</summary>
        void Restart()
        {
            Unplug();
            Thread.Sleep(1000);
            if (!disposed)
                Plug();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            { }
        }

        void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                var report = new byte[ReportLength];
                while (true)
                {
                    for (int got = 0, n; got < report.Length; got += n)
                        if ((n = stream.Read(report, got, report.Length - got)) <= 0)
                            return;
                    var reply = Handle(report);
                    if (reply != null)
                        stream.Write(reply, 0, reply.Length);
                    if (restart)
                    {
                        restart = false;
                        new Thread(Restart) { IsBackground = true }.Start();
                    }
                }
            }
            catch (Exception)
            { }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Returns the reply report, or null for the bootloader's reports, which get none.
        /// </summary>
        byte[] Handle(byte[] report)
        {
            var reply = new byte[ReportLength];
            Array.Copy(report, 1, reply, 1, 4);
            int start = report[2] << 8 | report[3], count = report[4];
            bool fits = count >= 1 && count <= MaxRegisters && start + count <= 65536;
            lock (Unit.Sync)
            {
                switch (report[1])
                {
                    case 0x01 when fits:
                        for (int i = 0; i < count; i++)
                        {
                            reply[5 + 2 * i] = (byte)(Unit.Registers[start + i] >> 8);
                            reply[6 + 2 * i] = (byte)Unit.Registers[start + i];
                        }
                        return reply;
                    case 0x02 when fits:
                        bool inBootloader = Unit.InBootloader;
                        for (int i = 0; i < count; i++)
                            Unit.Write(start + i, (ushort)(report[5 + 2 * i] << 8 | report[6 + 2 * i]));
                        restart = Unit.InBootloader != inBootloader;
                        return reply;
                    case 0x03:
                        Erases++;
                        Image.Clear();
                        return null;
                    case 0x04:
                        int offset = BitConverter.ToInt32(report, 3), length = report[2];
                        while (Image.Count < offset + length)
                            Image.Add(0);
                        for (int i = 0; i < length; i++)
                            Image[offset + i] = report[7 + i];
                        return null;
                    case 0x11:
                        Runs++;
                        Unit.Reset();
                        restart = true;
                        return null;
                    default:
                        reply[1] |= 0x80;
                        return reply;
                }
            }
        }
    }
}
