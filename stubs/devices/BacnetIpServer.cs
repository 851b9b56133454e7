// Stand-in for BACnet/IP I/O modules: each unit is a device on its own address (the first
// address, then the next ones, all on one UDP port); Who-Is is heard on the directed broadcast
// address and answered with a unicast I-Am from each device.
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
        private readonly List<UdpClient> sockets = new List<UdpClient>();
        private readonly Dictionary<BacnetDevice, UdpClient> deviceSockets = new Dictionary<BacnetDevice, UdpClient>();

        public BacnetIpServer(DeviceSet set, IPEndPoint first)
        {
            this.set = set;
            this.first = first;
        }

        public void Start()
        {
            byte[] address = first.Address.GetAddressBytes();
            foreach (Unit unit in set.Units.Values)
            {
                var device = new BacnetDevice(unit);
                UdpClient udp = BacnetIpUdpProtocolTransport.Bind(new IPEndPoint(new IPAddress(address), first.Port), true);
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
        }
    }
}
