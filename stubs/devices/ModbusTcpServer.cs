// Stand-in for the I/O modules' Modbus TCP link (an IP module or Modbus TCP bridge): serves every
// unit of a DeviceSet by unit id on a 127.0.0.1 port, several connections at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceStandIn
{
    public class ModbusTcpServer : IDisposable
    {
        /// <summary>Unit id that addresses the bridge itself: the lowest-addressed unit.</summary>
        const byte BridgeUnitId = 0xFF;

        readonly DeviceSet devices;
        /// <summary>An IP module's own link: this unit answers whatever unit id is asked.</summary>
        readonly Unit only;
        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();

        public ModbusTcpServer(DeviceSet devices, IPEndPoint endPoint)
        {
            this.devices = devices;
            listener = new TcpListener(endPoint);
        }

        public ModbusTcpServer(Unit only, IPEndPoint endPoint) : this((DeviceSet)null, endPoint)
        {
            this.only = only;
        }

        /// <summary>The bound port (the one chosen by the system when 0 was asked for).</summary>
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }   // stopped before the loop reached Accept
        }

        /// <summary>
        /// Reads one request at a time by its MBAP length (however the segments split it) and
        /// answers with the same transaction id, protocol id and unit id.
        /// </summary>
        void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                var header = new byte[7];
                while (ReadFully(stream, header))
                {
                    int length = header[4] << 8 | header[5];
                    if (length < 2)
                        break;
                    var pdu = new byte[length - 1];
                    if (!ReadFully(stream, pdu))
                        break;
                    byte[] reply = Answer(header[6], pdu);
                    if (reply == null)
                        continue;
                    var frame = new byte[7 + reply.Length];
                    Array.Copy(header, frame, 4);
                    frame[4] = (byte)((reply.Length + 1) >> 8);
                    frame[5] = (byte)(reply.Length + 1);
                    frame[6] = header[6];
                    reply.CopyTo(frame, 7);
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                client.Close();
                lock (clients)
                    clients.Remove(client);
            }
        }

        /// <summary>
        /// A unit id served by no unit gets exception 0x0B, as a gateway answers for a device
        /// behind it that does not respond.
        /// </summary>
        byte[] Answer(byte unitId, byte[] pdu)
        {
            Unit unit = only ?? devices.Find(unitId) ?? (unitId == BridgeUnitId ? devices.Units.Values.FirstOrDefault() : null);
            if (unit == null)
                return pdu.Length == 0 ? null : new byte[] { (byte)(pdu[0] | 0x80), 0x0B };
            return ModbusPdu.Handle(unit, pdu);
        }

        static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int got = 0, n; got < buffer.Length; got += n)
            {
                n = stream.Read(buffer, got, buffer.Length - got);
                if (n == 0)
                    return false;
            }
            return true;
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
                foreach (var client in clients.ToArray())
                    client.Close();
        }
    }
}
