// Stand-in for the System.IO.BACnet library: what a link (BACnet/IP, MS/TP) offers the client.
namespace System.IO.BACnet
{
    public delegate void MessageReceivedHandler(IBacnetTransport sender, byte[] npdu, BacnetAddress source);

    public interface IBacnetTransport : IDisposable
    {
        BacnetAddressTypes Type { get; }
        event MessageReceivedHandler MessageReceived;
        void Start();
        /// <summary>Sends an NPDU; a null destination broadcasts.</summary>
        void Send(byte[] npdu, BacnetAddress destination, bool expectingReply);
    }
}
