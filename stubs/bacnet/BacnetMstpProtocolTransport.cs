// Stand-in for the System.IO.BACnet library: BACnet MS/TP frames over a serial port.
namespace System.IO.BACnet
{
    public class BacnetMstpProtocolTransport : IBacnetTransport
    {
        public BacnetAddressTypes Type => BacnetAddressTypes.MSTP;
        public event MessageReceivedHandler MessageReceived;
        public bool StateLogging { get; set; }

        public BacnetMstpProtocolTransport(string portName, int baudRate, short sourceAddress, byte maxMaster, byte maxInfoFrames)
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
