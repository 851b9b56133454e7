// Stand-in for the System.IO.BACnet library: BACnet/IP (ASHRAE 135 Annex J) over UDP. A shared
// socket on localEndpointIp:port (address reuse) takes messages sent to the BACnet port; requests
// and broadcasts go out of an exclusive socket on an ephemeral port, broadcasts to the directed
// broadcast address of the local interface.
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace System.IO.BACnet
{
    /// <summary>
    /// Start binds the sockets and gives each one a background thread running Receive. Decode
    /// strips the BVLC header and works out the sender, and MessageReceived then fires with the
    /// NPDU on that receive thread. Send wraps the NPDU with Encode and sends it from the exclusive
    /// socket. When the destination is null it goes to the broadcast endpoint that Start computed,
    /// so Send throws until Start has run.
    /// </summary>
    public class BacnetIpUdpProtocolTransport : IBacnetTransport
    {
        private readonly int port;
        private readonly bool useExclusivePort;
        private readonly bool dontFragment;
        private readonly string localEndpointIp;
        private UdpClient shared, exclusive;
        private IPEndPoint broadcast;

        public BacnetAddressTypes Type => BacnetAddressTypes.IP;
        public event MessageReceivedHandler MessageReceived;

        /// <summary>
        /// Opens nothing. maxPayload is not needed: nothing is segmented.
        /// </summary>
        public BacnetIpUdpProtocolTransport(int port, bool useExclusivePort, bool dontFragment, int maxPayload, string localEndpointIp)
        {
            this.port = port;
            this.useExclusivePort = useExclusivePort;
            this.dontFragment = dontFragment;
            this.localEndpointIp = localEndpointIp;
        }

        public void Start()
        {
            IPAddress local = string.IsNullOrEmpty(localEndpointIp) ? IPAddress.Any : IPAddress.Parse(localEndpointIp);
            if (!useExclusivePort)
            {
                shared = Bind(new IPEndPoint(local, port), true);
                Listen(shared);
            }
            exclusive = Bind(new IPEndPoint(local, useExclusivePort ? port : 0), false);
            exclusive.EnableBroadcast = true;
            if (dontFragment)
                exclusive.DontFragment = true;
            broadcast = new IPEndPoint(BroadcastOf(local), port);
            Listen(exclusive);
        }

        internal static UdpClient Bind(IPEndPoint endPoint, bool reuse)
        {
            var udp = new UdpClient(AddressFamily.InterNetwork);
            if (reuse)
                udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.Client.Bind(endPoint);
            return udp;
        }

        /// <summary>
        /// The directed broadcast address of the interface holding this address (loopback: 127.255.255.255).
        /// </summary>
        internal static IPAddress BroadcastOf(IPAddress local)
        {
            if (local.Equals(IPAddress.Any))
                return IPAddress.Broadcast;
            IPAddress mask = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(u => u.Address.Equals(local))
                .Select(u => u.IPv4Mask).FirstOrDefault(m => m != null && !m.Equals(IPAddress.Any))
                ?? (IPAddress.IsLoopback(local) ? IPAddress.Parse("255.0.0.0") : IPAddress.Broadcast);
            byte[] address = local.GetAddressBytes(), bits = mask.GetAddressBytes();
            return new IPAddress(address.Select((b, i) => (byte)(b | ~bits[i])).ToArray());
        }

        private void Listen(UdpClient udp)
        {
            new Thread(() => Receive(udp, (npdu, source) => MessageReceived?.Invoke(this, npdu, source))) { IsBackground = true, Name = "BACnet/IP receive" }.Start();
        }

        /// <summary>Receives datagrams until the socket is closed and hands on their NPDUs.</summary>
        internal static void Receive(UdpClient udp, Action<byte[], BacnetAddress> received)
        {
            while (true)
            {
                byte[] datagram;
                IPEndPoint from = null;
                try
                {
                    datagram = udp.Receive(ref from);
                }
                // A Close while Receive starts leaves Mono's UdpClient without its socket: NRE.
                catch (Exception e) when (e is ObjectDisposedException || e is NullReferenceException)
                {
                    return;
                }
                catch (SocketException)
                {
                    if (udp.Client == null)
                        return;
                    continue;
                }
                byte[] npdu = Decode(datagram, from, out BacnetAddress source);
                if (npdu != null)
                    received(npdu, source);
            }
        }

        /// <summary>
        /// BVLC: Original-Unicast (0x0A) and Original-Broadcast (0x0B) come from the sender,
        /// Forwarded-NPDU (0x04) from the address it carries; anything else is dropped.
        /// </summary>
        internal static byte[] Decode(byte[] datagram, IPEndPoint from, out BacnetAddress source)
        {
            source = null;
            if (datagram.Length < 4 || datagram[0] != 0x81 || ((datagram[2] << 8) | datagram[3]) != datagram.Length)
                return null;
            int offset = 4;
            byte[] adr = from.Address.GetAddressBytes().Concat(new[] { (byte)(from.Port >> 8), (byte)from.Port }).ToArray();
            if (datagram[1] == 0x04 && datagram.Length >= 10)
            {
                adr = datagram.Skip(4).Take(6).ToArray();
                offset = 10;
            }
            else if (datagram[1] != 0x0A && datagram[1] != 0x0B)
                return null;
            source = new BacnetAddress(BacnetAddressTypes.IP, 0, adr);
            return datagram.Skip(offset).ToArray();
        }

        internal static byte[] Encode(byte[] npdu, bool broadcast)
        {
            int length = npdu.Length + 4;
            return new byte[] { 0x81, (byte)(broadcast ? 0x0B : 0x0A), (byte)(length >> 8), (byte)length }.Concat(npdu).ToArray();
        }

        internal static IPEndPoint EndPointOf(BacnetAddress address)
        {
            return new IPEndPoint(new IPAddress(address.adr.Take(4).ToArray()), (address.adr[4] << 8) | address.adr[5]);
        }

        public void Send(byte[] npdu, BacnetAddress destination, bool expectingReply)
        {
            if (exclusive == null)
                throw new InvalidOperationException("BACnet/IP transport is not started");
            byte[] datagram = Encode(npdu, destination == null);
            exclusive.Send(datagram, datagram.Length, destination == null ? broadcast : EndPointOf(destination));
        }

        public void Dispose()
        {
            shared?.Close();
            exclusive?.Close();
        }
    }
}
