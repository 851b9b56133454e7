// Stand-in for the System.IO.BACnet library: BACnet MS/TP (ASHRAE 135 clause 9) frames over a
// serial port. Token passing is left out: data frames are sent at once, which works with a peer
// that answers without the token (the device stand-in), not on a real MS/TP bus of masters.
using System.IO.Ports;
using System.Threading;

namespace System.IO.BACnet
{
    public class BacnetMstpProtocolTransport : IBacnetTransport
    {
        private readonly string portName;
        private readonly int baudRate;
        private readonly short sourceAddress;
        private MstpLink link;

        public BacnetAddressTypes Type => BacnetAddressTypes.MSTP;
        public event MessageReceivedHandler MessageReceived;
        public bool StateLogging { get; set; }

        /// <summary>
        /// Opens nothing. maxMaster and maxInfoFrames concern token passing, which is left out.
        /// </summary>
        public BacnetMstpProtocolTransport(string portName, int baudRate, short sourceAddress, byte maxMaster, byte maxInfoFrames)
        {
            this.portName = portName;
            this.baudRate = baudRate;
            this.sourceAddress = sourceAddress;
        }

        public void Start()
        {
            if (sourceAddress < 0 || sourceAddress > 127)
                throw new ArgumentOutOfRangeException(nameof(sourceAddress), sourceAddress, "MS/TP master address must be 0-127");
            link = new MstpLink(portName, baudRate, (type, destination, source, npdu) =>
            {
                // Only the two BACnet data frame types that are addressed to this station or to
                // broadcast 255 reach MessageReceived. Token, poll-for-master and reply-postponed
                // frames are dropped here without an answer, whereas an MS/TP master on a real bus
                // must answer a poll-for-master and pass the token on.
                if ((type == MstpLink.DataExpectingReply || type == MstpLink.DataNotExpectingReply) && (destination == sourceAddress || destination == 0xFF))
                    MessageReceived?.Invoke(this, npdu, new BacnetAddress(BacnetAddressTypes.MSTP, 0, new[] { source }));
            });
        }

        public void Send(byte[] npdu, BacnetAddress destination, bool expectingReply)
        {
            if (link == null)
                throw new InvalidOperationException("MS/TP transport is not started");
            link.Send(expectingReply ? MstpLink.DataExpectingReply : MstpLink.DataNotExpectingReply, destination == null ? (byte)0xFF : destination.adr[0], (byte)sourceAddress, npdu);
        }

        public void Dispose()
        {
            link?.Dispose();
        }
    }

    /// <summary>
    /// An open serial port carrying MS/TP frames: preamble 55 FF, type, destination, source,
    /// length, header CRC-8, data, data CRC-16. Frames with a bad CRC are dropped.
    /// </summary>
    internal class MstpLink : IDisposable
    {
        public const byte DataExpectingReply = 5, DataNotExpectingReply = 6;
        private readonly SerialPort port;
        private readonly Action<byte, byte, byte, byte[]> received;
        private volatile bool closed;

        public MstpLink(string portName, int baudRate, Action<byte, byte, byte, byte[]> received)
        {
            this.received = received;
            port = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One) { ReadTimeout = 100 };
            port.Open();
            port.DiscardInBuffer();
            new Thread(ReadFrames) { IsBackground = true, Name = "MS/TP receive" }.Start();
        }

        public void Send(byte type, byte destination, byte source, byte[] data)
        {
            var frame = new byte[8 + data.Length + (data.Length > 0 ? 2 : 0)];
            frame[0] = 0x55;
            frame[1] = 0xFF;
            frame[2] = type;
            frame[3] = destination;
            frame[4] = source;
            frame[5] = (byte)(data.Length >> 8);
            frame[6] = (byte)data.Length;
            byte headerCrc = 0xFF;
            for (int i = 2; i < 7; i++)
                headerCrc = HeaderCrc(frame[i], headerCrc);
            frame[7] = (byte)~headerCrc;
            if (data.Length > 0)
            {
                ushort dataCrc = 0xFFFF;
                foreach (byte b in data)
                    dataCrc = DataCrc(b, dataCrc);
                dataCrc = (ushort)~dataCrc;
                data.CopyTo(frame, 8);
                frame[8 + data.Length] = (byte)dataCrc;
                frame[9 + data.Length] = (byte)(dataCrc >> 8);
            }
            lock (port)
                port.Write(frame, 0, frame.Length);
        }

        private int ReadByte()
        {
            while (!closed)
            {
                try
                {
                    return port.ReadByte();
                }
                catch (TimeoutException)
                {
                }
            }
            throw new ObjectDisposedException("MS/TP link");
        }

        private void ReadFrames()
        {
            try
            {
                var header = new byte[6];
                while (true)
                {
                    if (ReadByte() != 0x55)
                        continue;
                    int b;
                    while ((b = ReadByte()) == 0x55)
                    {
                    }
                    if (b != 0xFF)
                        continue;
                    byte crc = 0xFF;
                    for (int i = 0; i < 6; i++)
                        crc = HeaderCrc(header[i] = (byte)ReadByte(), crc);
                    if (crc != 0x55)
                        continue;
                    int length = (header[3] << 8) | header[4];
                    var data = new byte[length];
                    ushort dataCrc = 0xFFFF;
                    for (int i = 0; i < length + (length > 0 ? 2 : 0); i++)
                    {
                        byte value = (byte)ReadByte();
                        if (i < length)
                            data[i] = value;
                        dataCrc = DataCrc(value, dataCrc);
                    }
                    if (length == 0 || dataCrc == 0xF0B8)
                        received(header[0], header[1], header[2], data);
                }
            }
            catch (Exception)
            {
                // the port was closed
            }
        }

        private static byte HeaderCrc(byte value, byte crc)
        {
            int c = crc ^ value;
            c = c ^ (c << 1) ^ (c << 2) ^ (c << 3) ^ (c << 4) ^ (c << 5) ^ (c << 6) ^ (c << 7);
            return (byte)((c & 0xFE) ^ ((c >> 8) & 1));
        }

        private static ushort DataCrc(byte value, ushort crc)
        {
            int low = (crc & 0xFF) ^ value;
            return (ushort)((crc >> 8) ^ (low << 8) ^ (low << 3) ^ (low << 12) ^ (low >> 4) ^ (low & 0x0F) ^ ((low & 0x0F) << 7));
        }

        public void Dispose()
        {
            closed = true;
            port.Close();
        }
    }
}
