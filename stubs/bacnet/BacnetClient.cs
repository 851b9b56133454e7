// Stand-in for the System.IO.BACnet library: the client the configurator talks BACnet through
// (Who-Is/I-Am, ReadProperty, WriteProperty) over one transport. Thread-safe; requests wait
// Timeout per try, Retries tries, and return false on timeout, Error, Reject or Abort.
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.IO.BACnet
{
    public class BacnetClient : IDisposable
    {
        public delegate void WhoIsHandler(BacnetClient sender, BacnetAddress adr, int low_limit, int high_limit);
        public delegate void IamHandler(BacnetClient sender, BacnetAddress adr, uint device_id, uint max_apdu, BacnetSegmentations segmentation, ushort vendor_id);

        public event WhoIsHandler OnWhoIs;
        public event IamHandler OnIam;

        /// <summary>Stays set after Dispose; callers read Transport.Type of disposed clients.</summary>
        public IBacnetTransport Transport { get; }
        public int Timeout { get; set; }
        public int Retries { get; set; }
        /// <summary>Stored only: no segmentation is done.</summary>
        public byte ProposedWindowSize { get; set; }
        /// <summary>Stored only: no segmentation is done.</summary>
        public BacnetMaxSegments MaxSegments { get; set; }

        /// <summary>A confirmed request waiting for its answer.</summary>
        private class Pending
        {
            public BacnetAddress Address;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public byte[] Reply;
            public int ReplyOffset;
            public PduType Type;
        }

        private readonly Dictionary<byte, Pending> pending = new Dictionary<byte, Pending>();
        private byte nextInvokeId;
        private volatile bool started;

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

        /// <summary>The max-segments-accepted code for a number of segments.</summary>
        public static BacnetMaxSegments GetSegmentsCount(byte segments)
        {
            int code = 0;
            while (code < 7 && (1 << code) < segments)
                code++;
            return (BacnetMaxSegments)((segments > 64 ? 7 : code) << 4);
        }

        public void Start()
        {
            Transport.MessageReceived += OnMessage;
            Transport.Start();
            started = true;
        }

        /// <summary>Global broadcast Who-Is without limits.</summary>
        public void WhoIs()
        {
            Transport.Send(Pdu.WhoIs(-1, -1), null, false);
        }

        public bool ReadPropertyRequest(BacnetAddress adr, BacnetObjectId objectId, BacnetPropertyIds propertyId, out IList<BacnetValue> value_list, byte invoke_id = 0, uint array_index = uint.MaxValue)
        {
            value_list = null;
            try
            {
                Pending reply = Request(adr, invoke_id, Services.ReadProperty, e => Pdu.PropertyReference(e, objectId, propertyId, array_index));
                if (reply == null || reply.Type != PduType.ComplexAck)
                    return false;
                var d = new Decoder(reply.Reply, reply.ReplyOffset, reply.Reply.Length - reply.ReplyOffset);
                Pdu.PropertyReference(d, out _, out _, out _);
                d.Expect(3, true, false);
                value_list = d.ValuesUntilClosing(3);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool WritePropertyRequest(BacnetAddress adr, BacnetObjectId objectId, BacnetPropertyIds propertyId, IEnumerable<BacnetValue> value_list, byte invoke_id = 0)
        {
            try
            {
                Pending reply = Request(adr, invoke_id, Services.WriteProperty, e =>
                {
                    Pdu.PropertyReference(e, objectId, propertyId, uint.MaxValue);
                    Pdu.Values(e, value_list);
                });
                return reply != null && reply.Type == PduType.SimpleAck;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a confirmed request and waits for its answer; null on timeout or when the client
        /// is not started. Invoke id 0 picks a free one.
        /// </summary>
        private Pending Request(BacnetAddress adr, byte invokeId, byte service, Action<Encoder> body)
        {
            if (!started)
                return null;
            var request = new Pending { Address = adr };
            lock (pending)
            {
                if (invokeId == 0)
                {
                    do
                        invokeId = ++nextInvokeId;
                    while (invokeId == 0 || pending.ContainsKey(invokeId));
                }
                pending[invokeId] = request;
            }
            try
            {
                byte maxApdu = (byte)(Transport.Type == BacnetAddressTypes.MSTP ? 3 : 5);
                Encoder e = Pdu.Confirmed(maxApdu, invokeId, service);
                body(e);
                byte[] npdu = e.ToArray();
                for (int attempt = 0; attempt < Math.Max(1, Retries); attempt++)
                {
                    if (!started)
                        return null;
                    Transport.Send(npdu, adr, true);
                    if (request.Done.WaitOne(Timeout))
                        return request;
                }
                return null;
            }
            finally
            {
                lock (pending)
                    pending.Remove(invokeId);
            }
        }

        private void OnMessage(IBacnetTransport sender, byte[] npdu, BacnetAddress source)
        {
            try
            {
                Decoder d = Pdu.Apdu(npdu, out _);
                if (d == null || d.AtEnd)
                    return;
                byte first = d.Byte();
                var type = (PduType)(first & 0xF0);
                if (type == PduType.UnconfirmedRequest)
                {
                    byte service = d.Byte();
                    if (service == Services.IAm)
                        RaiseIam(source, d);
                    else if (service == Services.WhoIs && OnWhoIs != null)
                    {
                        int low = d.Next(0) ? (int)d.ContextUnsigned(0) : -1;
                        int high = d.Next(1) ? (int)d.ContextUnsigned(1) : -1;
                        OnWhoIs(this, source, low, high);
                    }
                    return;
                }
                // Incoming confirmed requests are dropped here without an answer or an event. The
                // library instead raises an event per service, such as OnReadPropertyRequest, for
                // a handler to answer.
                if (type == PduType.ConfirmedRequest)
                    return;
                byte invokeId = d.Byte();
                Pending request;
                lock (pending)
                {
                    if (!pending.TryGetValue(invokeId, out request) || !request.Address.SameAs(source))
                        return;
                }
                // a segmented ComplexACK (0x38) is not accepted: the request fails
                request.Type = type == PduType.ComplexAck && (first & 0x08) != 0 ? PduType.Abort : type;
                if (type == PduType.SimpleAck || type == PduType.ComplexAck || type == PduType.Error)
                    d.Byte();
                request.Reply = npdu;
                request.ReplyOffset = d.Position;
                request.Done.Set();
            }
            catch (Exception)
            {
                // malformed messages are dropped
            }
        }

        /// <summary>Each handler is called on its own, so one that throws does not stop the others.</summary>
        private void RaiseIam(BacnetAddress source, Decoder d)
        {
            var deviceId = (BacnetObjectId)d.Application().Value;
            uint maxApdu = (uint)d.Application().Value;
            var segmentation = (BacnetSegmentations)(uint)d.Application().Value;
            var vendorId = (ushort)(uint)d.Application().Value;
            IamHandler handlers = OnIam;
            if (handlers == null)
                return;
            foreach (IamHandler handler in handlers.GetInvocationList().Cast<IamHandler>())
            {
                try
                {
                    handler(this, source, deviceId.instance, maxApdu, segmentation, vendorId);
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            started = false;
            Transport.MessageReceived -= OnMessage;
            Transport.Dispose();
        }
    }
}
