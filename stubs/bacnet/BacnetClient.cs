// Stand-in for the System.IO.BACnet library: the client the configurator talks BACnet through
// (Who-Is/I-Am, ReadProperty, WriteProperty) over one transport.
using System.Collections.Generic;

namespace System.IO.BACnet
{
    public class BacnetClient : IDisposable
    {
        public delegate void WhoIsHandler(BacnetClient sender, BacnetAddress adr, int low_limit, int high_limit);
        public delegate void IamHandler(BacnetClient sender, BacnetAddress adr, uint device_id, uint max_apdu, BacnetSegmentations segmentation, ushort vendor_id);

        public event WhoIsHandler OnWhoIs;
        public event IamHandler OnIam;

        public IBacnetTransport Transport { get; }
        public int Timeout { get; set; }
        public int Retries { get; set; }
        public byte ProposedWindowSize { get; set; }
        public BacnetMaxSegments MaxSegments { get; set; }

        public BacnetClient(IBacnetTransport transport, int timeout, int retries)
        {
            Transport = transport;
            Timeout = timeout;
            Retries = retries;
        }

        public BacnetClient(int port, int timeout, int retries)
            : this(new BacnetIpUdpProtocolTransport(port, false, false, 1472, null), timeout, retries)
        {
        }

        public BacnetClient(string portName, int baudRate, int timeout, int retries)
            : this(new BacnetMstpProtocolTransport(portName, baudRate, 0, 127, 1), timeout, retries)
        {
        }

        public static BacnetMaxSegments GetSegmentsCount(byte segments)
        {
            throw new NotImplementedException();
        }

        public void Start()
        {
            Transport.Start();
        }

        public void WhoIs()
        {
            throw new NotImplementedException();
        }

        public bool ReadPropertyRequest(BacnetAddress adr, BacnetObjectId objectId, BacnetPropertyIds propertyId, out IList<BacnetValue> value_list, byte invoke_id = 0, uint array_index = uint.MaxValue)
        {
            value_list = null;
            return false;
        }

        public bool WritePropertyRequest(BacnetAddress adr, BacnetObjectId objectId, BacnetPropertyIds propertyId, IEnumerable<BacnetValue> value_list, byte invoke_id = 0)
        {
            return false;
        }

        public void Dispose()
        {
            Transport.Dispose();
        }
    }
}
