// Stand-in for the System.IO.BACnet library: BACnet/IP (Annex J) over UDP.
namespace System.IO.BACnet
{
    public class BacnetIpUdpProtocolTransport : IBacnetTransport
    {
        public BacnetAddressTypes Type => BacnetAddressTypes.IP;
        public event MessageReceivedHandler MessageReceived;

        public BacnetIpUdpProtocolTransport(int port, bool useExclusivePort, bool dontFragment, int maxPayload, string localEndpointIp)
        {
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        public void Send(byte[] npdu, BacnetAddress destination, bool expectingReply)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
