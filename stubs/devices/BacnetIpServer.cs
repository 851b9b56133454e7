// Stand-in for BACnet/IP I/O modules: each unit is a device on its own address (the first
// address, then the next ones, all on one UDP port); Who-Is is heard on the directed broadcast
// address and answered with a unicast I-Am from each device. Given a Modbus TCP port, each device
// also answers Modbus TCP on its own address, as an IP module does.
using System;
using System.Collections.Generic;
using System.IO.BACnet;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceStandIn
{
    public class BacnetIpServer : IDisposable
    {
        private const uint MaxApdu = 1476;
        private readonly DeviceSet set;
        private readonly IPEndPoint first;
        private readonly int modbusPort;
        private readonly List<ModbusTcpServer> modbus = new List<ModbusTcpServer>();
        private readonly List<UdpClient> sockets = new List<UdpClient>();
        private readonly Dictionary<BacnetDevice, UdpClient> deviceSockets = new Dictionary<BacnetDevice, UdpClient>();

        /// <param name="modbusPort">0: no Modbus TCP.</param>
        public BacnetIpServer(DeviceSet set, IPEndPoint first, int modbusPort = 0)
        {
            this.set = set;
            this.first = first;
            this.modbusPort = modbusPort;
        }

        public void Start()
        {
            byte[] address = first.Address.GetAddressBytes();
            foreach (Unit unit in set.Units.Values)
            {
                var device = new BacnetDevice(unit);
                UdpClient udp = BacnetIpUdpProtocolTransport.Bind(new IPEndPoint(new IPAddress(address), first.Port), true);
                if (modbusPort != 0)
                {
                    var tcp = new ModbusTcpServer(unit, new IPEndPoint(new IPAddress(address), modbusPort));
                    tcp.Start();
                    modbus.Add(tcp);
                }
                address[3]++;
                deviceSockets[device] = udp;
                Listen(udp, new[] { device });
            }
            Listen(BacnetIpUdpProtocolTransport.Bind(new IPEndPoint(BacnetIpUdpProtocolTransport.BroadcastOf(first.Address), first.Port), true), deviceSockets.Keys.ToList());
        }

        private void Listen(UdpClient udp, IList<BacnetDevice> devices)
        {
            sockets.Add(udp);
            new Thread(() => BacnetIpUdpProtocolTransport.Receive(udp, (npdu, source) =>
                BacnetDevice.Serve(npdu, devices, MaxApdu, (device, answer, broadcast) =>
                {
                    byte[] datagram = BacnetIpUdpProtocolTransport.Encode(answer, false);
                    deviceSockets[device].Send(datagram, datagram.Length, BacnetIpUdpProtocolTransport.EndPointOf(source));
                    device.Count(BacnetPropertyIds.MYPROP_TRANSMITTED_FRAMES);
                }))) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            foreach (UdpClient udp in sockets)
                udp.Close();
            foreach (ModbusTcpServer server in modbus)
                server.Dispose();
        }
    }
}
