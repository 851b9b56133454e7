/*
 * Modbus TCP client over a single TcpClient. It covers the standard register read and write
 * functions and device-specific function codes for resets, register files, file transfer,
 * formatting and console text commands. Most request methods check the connection and lay out
 * their payload. A BuildMessage overload then stamps the header and function code over the first
 * bytes, the frame is sent, and GetResponse reads the reply, which most methods then validate with
 * CheckResponse. Results come back as a bool, a string or null, and most methods describe the
 * outcome in tcpStatus. All calls share the socket and the transaction counter with no locking, so
 * calls from several threads would interleave frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using MixConfigurator.Properties;

namespace MixConfigurator.Communication
{
    public class TCP
    {
        /// <summary>
        /// Replaced with a fresh, unconnected client by initSocket whenever the connection is
        /// closed or reopened, so a closed client is never reused.
        /// </summary>
        private TcpClient socket = null;

        /// <summary>
        /// Text describing the outcome of the last Open, Close or request; most methods set it
        /// before returning false or null instead of throwing.
        /// </summary>
        public string tcpStatus;
        private string ipAddress;
        private int port;
        public byte? moduleType = null;
        /// <summary>
        /// Transaction ID for the next request; each BuildMessage call uses it and then increments
        /// it, wrapping from 65535 back to 0.
        /// </summary>
        private ushort tr_id = 0;

        /// <summary>
        /// Setting this does not reconnect; the value is used by the next parameterless Open.
        /// </summary>
        public string IpAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>
        /// Timeouts come from the ModbusTCPTimeout setting in milliseconds; int.Parse throws if the
        /// setting is not an integer, which also makes the constructor throw. TcpClient applies
        /// them to the underlying socket, so the blocking socket.Client.Receive calls end with an
        /// exception when a device stays silent that long.
        /// </summary>
        private void initSocket()
        {
            int timeout = int.Parse(Settings.Default.ModbusTCPTimeout);
            socket = new TcpClient();
            socket.SendTimeout = timeout;
            socket.ReceiveTimeout = timeout;
            // Leaves Nagle's algorithm on, so the stack may coalesce small frames.
            socket.NoDelay = false;
        }

        public TCP()
        {
            initSocket();
        }

        /// <summary>
        /// Reports TcpClient.Connected, which reflects the state as of the last socket operation
        /// rather than a live probe of the peer.
        /// </summary>
        public bool tcpPortOpen
        {
            get { return socket.Connected; }
        }

        //TCPClient Sent Data
        public event WritedEventHandler Writed;

        public delegate void WritedEventHandler(object sender, RWEventArgs e);

        /// <summary>
        /// Raised after a frame is written; handlers run synchronously on the calling thread before
        /// the reply is read.
        /// </summary>
        protected virtual void OnWrited(RWEventArgs e)
        {
            if (Writed != null)
                Writed(this, e);
        }

        //TCPClient received the data
        public event ReadedEventHandler Readed;

        public delegate void ReadedEventHandler(object sender, RWEventArgs e);

        /// <summary>
        /// Raised with the whole fixed-size response buffer after a receive succeeds and before
        /// validation, so subscribers also see replies that CheckResponse later rejects.
        /// </summary>
        protected virtual void OnReaded(RWEventArgs e)
        {
            if (Readed != null)
                Readed(this, e);
        }

        //end TCPClient define


        public void flush()
        {
            // GetStream throws InvalidOperationException when the client is not connected.
            socket.GetStream().Flush();
        }

        /// <summary>
        /// Connects with a one-second limit and, unless performHandshake is false, runs
        /// EldalioBridgeHandshake on the new connection. Any exception, including a timeout, is
        /// logged, described in tcpStatus and returned as false.
        /// </summary>
        public bool Open(string ipAddress, int port, bool performHandshake = true)
        {
            // A connected client is closed and replaced first, so calling Open twice reconnects
            // instead of failing.
            if (socket.Connected)
            {
                socket.Close();
                initSocket();
            }
            if (!socket.Connected)
            {
                // The endpoint is stored before connecting, so the parameterless Open can retry
                // the same target even after a failure.
                this.ipAddress = ipAddress;
                this.port = port;

                try
                {
                    IAsyncResult result = socket.BeginConnect(ipAddress, port, null, null);

                    // WaitOne bounds the connect to 1000 ms regardless of the configured send and
                    // receive timeouts; EndConnect then rethrows any connect error, such as a
                    // refused connection.
                    if (!result.AsyncWaitHandle.WaitOne(1000, true))
                        throw new Exception("Timeout");
                    socket.EndConnect(result);

                    if (performHandshake)
                    {
                        // Runs only after EndConnect succeeds; an exception from it is handled
                        // like a connect failure, and the socket is left connected.
                        EldalioBridgeHandshake.Perform(this);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    // tcpStatus gets the endpoint and the exception message, while the full
                    // exception text goes to the error log.
                    tcpStatus = "Error opening " + ipAddress + "@" + Convert.ToString(port) + ": " + ex.Message;
                    return (false);
                }
                tcpStatus = Convert.ToString(ipAddress) + "@" + Convert.ToString(port) + " opened successfully";
                return (true);
            }
            else
            {
                tcpStatus = Convert.ToString(ipAddress) + "@" + Convert.ToString(port) + " already opened";
                return (false);
            }
        }

        /// <summary>
        /// Reconnects to the endpoint from the last Open call or from IpAddress and Port, always
        /// with the handshake.
        /// </summary>
        public bool Open()
        {
            return Open(this.ipAddress, this.port);
        }

        //Close the TCP socket port
        public bool Close()
        {
            try
            {
                // Closing and re-creating the client leaves a fresh unconnected TcpClient, which
                // Open needs because a closed TcpClient cannot connect again.
                socket.Close();
                initSocket();
            }
            catch (Exception ex)
            {
                // If Close throws, initSocket is skipped, the old client stays in place and the
                // method reports failure.
                ErrorLogger.LogErrorFile(ex.ToString());
                tcpStatus = "Error closing " + ipAddress + "@" + Convert.ToString(port) + ": " + ex.Message;
                return (false);
            }
            tcpStatus = Convert.ToString(ipAddress) + "@" + Convert.ToString(port) + " closed successfully";
            return (true);
        }

        //Creates the message packet that gets sent to the eldaLio-B-8U
        private void BuildMessage(byte address, byte type, uint start, uint registers, ref byte[] message)
        {
            // Writes the header and function code into bytes 0 to 7 and a 32-bit start address,
            // most significant byte first, into bytes 8 to 11. The caller must allocate message at
            // its final size beforehand, because the length field is computed from message.Length.
            byte[] bytes = BitConverter.GetBytes(tr_id++);

            // Bytes are taken high then low so that, on a little-endian host, the transaction ID
            // goes out big-endian; for example ID 0x0102 is sent as 01 02.
            message[0] = bytes[1];
            message[1] = bytes[0];
            // Protocol identifier, 0 for Modbus.
            message[2] = 0;
            message[3] = 0;
            // The length field counts every byte after itself, from the unit ID on; a 12-byte
            // request gives 00 06.
            message[4] = Convert.ToByte((((message.Length - 6) >> 8) & 0xFF));
            message[5] = Convert.ToByte(((message.Length - 6) & 0xFF));
            message[6] = address;
            message[7] = type;

            message[8] = (byte)(start >> 24);
            message[9] = (byte)((start) >> 16);
            message[10] = (byte)((start) >> 8);
            message[11] = (byte)(start);
        }
        private void BuildMessage(byte address, byte type, ushort start, ushort registers, ref byte[] message)
        {
            // Same header as the 32-bit overload, followed by a 16-bit start address in bytes 8
            // and 9 and the register count in bytes 10 and 11, both big-endian; start 0x0010 with
            // 2 registers gives 00 10 00 02.
            byte[] bytes = BitConverter.GetBytes(tr_id++);

            message[0] = bytes[1];
            message[1] = bytes[0];
            message[2] = 0;
            message[3] = 0;
            message[4] = Convert.ToByte((((message.Length - 6) >> 8) & 0xFF));
            message[5] = Convert.ToByte(((message.Length - 6) & 0xFF));
            message[6] = address;
            message[7] = type;

            message[8] = (byte)(start >> 8);
            message[9] = (byte)(start);
            message[10] = (byte)(registers >> 8);
            message[11] = (byte)registers;
        }
        private void BuildMessage(byte address, byte type, ref byte[] message)
        {
            // Header-only overload for frames whose body from byte 8 is laid out by the caller; it
            // writes nothing past the function code.
            byte[] bytes = BitConverter.GetBytes(tr_id++);

            message[0] = bytes[1];
            message[1] = bytes[0];
            message[2] = 0;
            message[3] = 0;
            message[4] = Convert.ToByte((((message.Length - 6) >> 8) & 0xFF));
            message[5] = Convert.ToByte(((message.Length - 6) & 0xFF));
            message[6] = address;
            message[7] = type;
        }

        //Receives the response packet from the eldaLio-B-8U after data has been sent to it
        private int GetResponse(ref byte[] response)
        {
            // Reads one reply into the caller's buffer with a single blocking Receive, which can
            // return fewer bytes than the buffer holds and never more than its size; the returned
            // count is that of the last Receive.
            int bytes = 0;
            ushort tr;
            do
            {
                // This method blocks until at least one byte is read into the buffer
                bytes = socket.Client.Receive(response);
                // Fewer than 7 bytes cannot hold the header, so the request counts as failed and
                // the exception reaches the caller's catch; a return of 0, meaning the peer closed
                // the connection, also lands here.
                if (bytes < 7)
                {
                    throw new Exception();
                }

                // Replies tagged below the ID just sent are stale and are skipped by receiving
                // again. For example, after sending ID 5 the counter is 6, so a late reply tagged
                // 4 is dropped and one tagged 5 ends the loop. Right after the counter wraps to 0
                // the bound is -1, so any reply ends the loop.
                tr = (ushort)(response[0] << 8 | response[1]);
            } while (tr < tr_id - 1);

            // Read a total of {bytes} bytes

            return bytes;
        }

        //returns true if the response is valid and does not contain an exception code
        private bool CheckResponse(byte[] response, bool checkLength = true)
        {
            // The header length is compared with the buffer's own length, not with the bytes
            // received, so callers size the buffer to the reply they expect. For example, 9 + 2n
            // bytes for n FC3 registers must carry length 3 + 2n: unit ID, function code, byte
            // count and data.
            ushort length = Convert.ToUInt16(((response[4] << 8) & 0xFF00) + ((response[5]) & 0xFF));
            // With checkLength false only this function code byte is tested, as the function 104
            // writes do.
            ushort FC = Convert.ToUInt16((response[7] & 0xFF));
            //the length must be the same size as what the header says it is
            if (response.Length - 6 != length && checkLength)
                return false;

            //the function code must be less than 0x80, if it is greater then probably an exception has occurred, and that wont be properly handled
            if (FC >= 0x80)
                return false;
            return true;
        }

        //******************************FC03
        public bool SendFc3(byte address, ushort start, ushort registers, ref short[] values)
        {
            // Reads n holding registers with Modbus function 3 into values, which must have room
            // for n entries. It returns false with tcpStatus set for a closed socket, a send or
            // receive error, or a rejected reply, and values is only written on success.
            if (this.socket.Connected)
            {
                //Function 3 request is always 12 bytes
                byte[] message = new byte[12];
                // Sized to the exact expected reply so the length test matches: 7 header bytes,
                // function code, byte count and 2 bytes per register; 4 registers give 17 bytes.
                byte[] response = new byte[9 + 2 * registers];

                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)3, start, registers, ref message);
                try
                {
                    //Send Modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    OnWrited(new RWEventArgs(message));

                    //Read response
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    // Send failures, receive timeouts and replies under 7 bytes all end here, with
                    // the socket left open.
                    tcpStatus = "Error in read event: " + ex.Message;
                    return (false);
                }
                OnReaded(new RWEventArgs(response));
                if (CheckResponse(response))
                //Return requested register values
                {
                    // The loop count (response.Length - 9) / 2 equals registers. Each pair is
                    // big-endian, and the short compound assignments wrap, so bytes 12 34 give
                    // 0x1234 and FF FE give -2.
                    for (int i = 0; i < (response.Length - 9) / 2; i++)
                    {
                        values[i] = response[2 * i + 9];
                        values[i] <<= 8;
                        values[i] += response[2 * i + 10];
                    }
                    tcpStatus = "Read successful";
                    return (true);
                }
                else
                {
                    tcpStatus = "Response error";
                    return (false);
                }
            }
            else
            {
                tcpStatus = "TCP port not open";
                return (false);
            }
        }
        /// <summary>
        /// Writes n registers with Modbus function 16. values must hold at least n entries, or the
        /// fill loop throws IndexOutOfRangeException before the try and the exception reaches the
        /// caller.
        /// </summary>
        public bool SendFc16(byte address, ushort start, ushort registers, short[] values)
        {
            if (socket.Connected)
            {
                //Function 16 response is fixed at 12 bytes
                byte[] message = new byte[13 + 2 * registers];
                // A 12-byte reply makes CheckResponse expect length 6: unit ID, function code,
                // start and count.
                byte[] response = new byte[12];

                //Add bytecount to message
                message[12] = (byte)(registers * 2);
                //Add values to message
                for (int i = 0; i < registers; i++)
                {
                    // Each value goes out big-endian from byte 13. The byte count at 12 is cast to
                    // a byte, so it is correct only up to 127 registers. Filling the body before
                    // BuildMessage is fine because the header only touches bytes 0 to 11.
                    message[13 + 2 * i] = (byte)(values[i] >> 8);
                    message[14 + 2 * i] = (byte)(values[i]);
                }
                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)16, start, registers, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    OnWrited(new RWEventArgs(message));

                    //Read response
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                OnReaded(new RWEventArgs(response));
                if (CheckResponse(response))
                {
                    tcpStatus = "Write successful";
                    return (true);
                }
                else
                {
                    tcpStatus = "Response error";
                    return (false);
                }
            }
            else
            {
                tcpStatus = "TCP socket not open";
                return (false);
            }
        }
        /// <summary>
        /// Sends function 90 with no body and expects a 9-byte reply, so CheckResponse requires
        /// length 3; unlike the register methods it raises no Writed or Readed events.
        /// </summary>
        public bool SendFc90(byte address)
        {
            if (socket.Connected)
            {
                // Header and function code only, so the length field is 2.
                byte[] message = new byte[8];
                byte[] response = new byte[9];

                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)90, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                if (CheckResponse(response))
                {
                    tcpStatus = "Write successful";
                    return (true);
                }
                else
                {
                    tcpStatus = "Response error";
                    return (false);
                }
            }
            else
            {
                tcpStatus = "TCP port not open";
                return (false);
            }
        }
        /// <summary>
        /// Same frame layout as SendFc16, sent with function code 91: start and count in bytes 8 to
        /// 11, byte count at 12, big-endian values from 13, and a 12-byte reply checked for length
        /// 6.
        /// </summary>
        public bool SendFc91(byte address, ushort start, ushort registers, short[] values)
        {
            if (socket.Connected)
            {
                byte[] message = new byte[13 + 2 * registers];
                byte[] response = new byte[12];

                //Add bytecount to message
                message[12] = (byte)(registers * 2);
                //Add values to message
                for (int i = 0; i < registers; i++)
                {
                    message[13 + 2 * i] = (byte)(values[i] >> 8);
                    message[14 + 2 * i] = (byte)(values[i]);
                }
                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)91, start, registers, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    OnWrited(new RWEventArgs(message));

                    //Read response
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                OnReaded(new RWEventArgs(response));
                if (CheckResponse(response))
                {
                    tcpStatus = "Write successful";
                    return (true);
                }
                else
                {
                    tcpStatus = "Response error";
                    return (false);
                }
            }
            else
            {
                tcpStatus = "TCP socket not open";
                return (false);
            }
        }
        /// <summary>
        /// Sends function 100 with reason 0 and accepts a 9-byte reply whose length field is 3; no
        /// events are raised.
        /// </summary>
        public bool SendFc100_Reset(byte address)
        {
            if (socket.Connected)
            {
                // 8 header bytes plus the reason byte give length field 3.
                byte[] message = new byte[9];
                byte[] response = new byte[9];

                /*
                 * reason = 0 for controller reset, 32 for restore defaults and controller reset
                */
                message[8] = 0;

                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)100, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                if (CheckResponse(response))
                {
                    tcpStatus = "Write successful";
                    return (true);
                }
                else
                {
                    tcpStatus = "Response error";
                    return (false);
                }
            }
            else
            {
                tcpStatus = "TCP port not open";
                return (false);
            }
        }
        /// <summary>
        /// Identical to SendFc100_Reset except for reason 32 in byte 8.
        /// </summary>
        public bool SendFc100_DefSet(byte address)
        {
            if (socket.Connected)
            {
                byte[] message = new byte[9];
                byte[] response = new byte[9];

                /*
                 * reason = 0 for controller reset, 32 for restore defaults and controller reset
                */
                message[8] = 32;

                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)100, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                if (CheckResponse(response))
                {
                    tcpStatus = "Write successful";
                    return (true);
                }
                else
                {
                    tcpStatus = "Response error";
                    return (false);
                }
            }
            else
            {
                tcpStatus = "TCP port not open";
                return (false);
            }
        }
        /// <summary>
        /// Sends function 100 with reason 1, the register file number at byte 9 and the 32-bit
        /// value at bytes 10 to 13; the 14-byte frame has length field 8.
        /// </summary>
        public bool SendFc100_SetRegFile(byte address, byte regFileNo, uint regFileValue)
        {
            if (socket.Connected)
            {
                // 8 : header
                // 1 : reason
                // 1 : register file number
                // 4 : register file value
                byte[] message = new byte[8 + 1 + 1 + 4];
                byte[] response = new byte[9];

                /*
                 * reason = 1 for setting a register file value
                */
                message[8] = 1;

                message[8 + 1] = regFileNo;
                // BitConverter writes the value in host byte order, unlike the big-endian header
                // fields; on a little-endian host 0x00000102 becomes 02 01 00 00.
                BitConverter.GetBytes(regFileValue).CopyTo(message, 8 + 1 + 1);

                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)100, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                if (CheckResponse(response))
                {
                    tcpStatus = "Write successful";
                    return (true);
                }
                else
                {
                    tcpStatus = "Response error";
                    return (false);
                }
            }
            else
            {
                tcpStatus = "TCP port not open";
                return (false);
            }
        }
        /// <summary>
        /// Sends function 100 with reason 2, the mode byte at 9 and the file name from byte 10,
        /// ending in a zero byte. Success only means that a reply of at least 7 bytes arrived,
        /// because its content is not checked.
        /// </summary>
        public bool FC_SFAR_CMD_OpenFile(byte address, string fileName, byte mode)
        {
            if (socket.Connected)
            {
                // 1 : file mode (aka: r, w, rw, etc)
                // +1 to include termination character
                byte[] message = new byte[7 + 1 + 2 + fileName.Length + 1];
                byte[] response = new byte[9];

                /*
                 * reason = 2 for opening a file
                */
                message[8] = 2;
                message[8 + 1] = mode;

                // For a plain ASCII name the bytes fill exactly fileName.Length positions, leaving
                // the last byte 0 as the terminator; "a.txt" gives a 16-byte frame with length
                // field 10.
                System.Text.Encoding.ASCII.GetBytes(fileName).CopyTo(message, 8 + 2);

                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)100, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                //Do not check the response status byte
                tcpStatus = "File open successful";
                return (true);


            }
            else
            {
                tcpStatus = "TCP port not open";
                return (false);
            }
        }
        /// <summary>
        /// Sends function 100 with reason 5 and no further body; like OpenFile it reports success
        /// whenever any reply of 7 or more bytes arrives.
        /// </summary>
        public bool FC_SFAR_CMD_CloseFile(byte address)
        {
            if (socket.Connected)
            {
                byte[] message = new byte[8 + 1];
                byte[] response = new byte[9];

                /*
                 * reason = 5 for closing a file
                */
                message[8] = 5;

                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)100, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                //Do not check the response status byte
                tcpStatus = "File Close successful";
                return (true);
            }
            else
            {
                tcpStatus = "TCP port not open";
                return (false);
            }
        }
        /// <summary>
        /// Max size is 255. To write more, then call Multiple times like file streams.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="offset"></param>
        /// <param name="bytes"></param>
        /// <param name="dataToWrite"></param>
        /// <returns></returns>
        public bool FC_SFAR_CMD_WriteFile(byte address, UInt32 offset, byte bytes, byte[] dataToWrite)
        {
            // Writes up to 255 bytes at a file offset with function 100, reason 4: offset at bytes
            // 9 to 12 in host byte order, count at 13 and data from 14. dataToWrite needs at least
            // bytes entries, or Array.Copy throws before the try. For 10 bytes the frame is 24
            // bytes with length field 18.
            if (socket.Connected)
            {
                // 8 : header, 1 : reason, 4 : offset, 1 : data length
                byte[] message = new byte[8 + 1 + 4 + 1 + bytes];
                byte[] response = new byte[14];

                /*
                 * reason = 4 for writing to a file
                */
                message[8] = 4;

                //Fill offset;
                BitConverter.GetBytes(offset).CopyTo(message, 9);


                // Fill Data Bytes
                message[8 + 1 + 4] = bytes;

                //Copy byte to message
                Array.Copy(dataToWrite, 0, message, 8 + 1 + 4 + 1, bytes);

                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)100, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                //Do not check the response.
                tcpStatus = "File Write successful";
                return (true);

            }
            else
            {
                tcpStatus = "TCP port not open";
                return (false);
            }
        }
        /// <summary>
        /// Sends function 100 with reason 12 and expects a 10-byte reply. Once CheckResponse
        /// accepts length 4, byte 9 holds a result code: 0 is success, and any other value is
        /// reported in tcpStatus.
        /// </summary>
        public bool FC_SFAR_CMD_FORMAT(byte address)
        {
            if (socket.Connected)
            {
                byte[] message = new byte[8 + 1];
                byte[] response = new byte[10];

                /*
                 * reason = 12 for formatting
                */
                message[8] = 12;

                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)100, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                if (!CheckResponse(response))
                {
                    tcpStatus = "Response error";
                    return (false);
                }
                else if (response[9] == 0)
                {
                    tcpStatus = "Format successful";
                    return (true);
                }
                else
                {
                    tcpStatus = "Format Res: " +  response[9];
                    return (false);
                }
            }
            else
            {
                tcpStatus = "TCP port not open";
                return (false);
            }
        }
        /// <summary>
        /// Writes n registers with function 104 at a 32-bit start address in bytes 8 to 11, with
        /// the byte count at 12 and big-endian values from 13; the register count itself is not in
        /// this frame. Only the function code of the 9-byte reply is checked.
        /// </summary>
        public bool SendFc104(byte address, uint start, ushort registers, short[] values)
        {
            if (socket.Connected)
            {
                byte[] message = new byte[13 + 2 * registers];
                byte[] response = new byte[9];

                //Add bytecount to message
                message[12] = (byte)(registers * 2);
                //Add values to message
                for (int i = 0; i < registers; i++)
                {
                    message[13 + 2 * i] = (byte)(values[i] >> 8);
                    message[14 + 2 * i] = (byte)(values[i]);
                }
                //Building message according to the standards of
                //Modbus aplication protocol
                BuildMessage(address, (byte)104, start, (uint)registers, ref message);
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    OnWrited(new RWEventArgs(message));

                    //Read response
                    GetResponse(ref response);
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                OnReaded(new RWEventArgs(response));
                if (CheckResponse(response, false))
                {
                    tcpStatus = "Write successful";
                    return (true);
                }
                else
                {
                    tcpStatus = "Response error";
                    return (false);
                }
            }
            else
            {
                tcpStatus = "TCP socket not open";
                return (false);
            }
        }
        /// <summary>
        /// With gateway true this sends the same function 104 write with two zero bytes at 12 and
        /// 13, moving the byte count to 14 and the values to 15, and waits 30 ms before reading.
        /// With gateway false it sends nothing and returns false without touching tcpStatus.
        /// </summary>
        public bool SendFc104(byte address, uint start, ushort registers, short[] values, bool gateway)
        {
            if (gateway)
            {
                if (this.socket.Connected)
                {
                    // For 4 registers the frame is 23 bytes and the length field is 17.
                    byte[] message = new byte[15 + 2 * registers];
                    byte[] response = new byte[9];

                    //Add bytecount to message
                    message[14] = (byte)(registers * 2);
                    //Add values to message
                    for (int i = 0; i < registers; i++)
                    {
                        message[15 + 2 * i] = (byte)(values[i] >> 8);
                        message[16 + 2 * i] = (byte)(values[i]);
                    }
                    //Building message according to the standards of
                    //Modbus aplication protocol
                    BuildMessage(address, (byte)104, start, (uint)registers, ref message);
                    try
                    {
                        //Send modbus message to socket
                        socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                        OnWrited(new RWEventArgs(message));
                        System.Threading.Thread.Sleep(30);

                        //Read response
                        GetResponse(ref response);
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.LogErrorFile(ex.ToString());
                        tcpStatus = "Error in write event: " + ex.Message;
                        Console.WriteLine(tcpStatus);
                        return (false);
                    }
                    OnReaded(new RWEventArgs(response));
                    if (CheckResponse(response, false))
                    {
                        tcpStatus = "Write successful";
                        return (true);
                    }
                    else
                    {
                        tcpStatus = "Response error";
                        return (false);
                    }
                }
                else
                {
                    tcpStatus = "TCP socket not open";
                    return (false);
                }
            }
            else
                return gateway = false;
        }
        /// <summary>
        /// Builds the gateway-style function 104 frame by hand, using the caller's transaction ID
        /// instead of the shared counter, and sends it through WriteData. It returns true whenever
        /// WriteData yields a result, because every accepted reply produces at least one byte;
        /// tcpStatus is not updated.
        /// </summary>
        public bool FC_SFAR_CMD_WriteFileGateway(ushort id, byte unit, uint offset, ushort registers, Int16[] dataToWrite)
        {
            byte[] message = new byte[15 + 2 * registers];
            byte[] bytes = BitConverter.GetBytes(id);

            // Swapping the BitConverter bytes sends the ID big-endian on a little-endian host.
            message[0] = bytes[1];
            message[1] = bytes[0];
            message[2] = 0;
            message[3] = 0;
            // HostToNetworkOrder makes the length field big-endian. For example, 4 registers give
            // a 23-byte frame and length field 00 11.
            byte[] tmp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)(message.Length - 6)));
            message[4] = tmp[0];
            message[5] = tmp[1];
            message[6] = unit;
            message[7] = 104;

            message[8] = (byte)(offset >> 24);
            message[9] = (byte)((offset) >> 16);
            message[10] = (byte)((offset) >> 8);
            message[11] = (byte)(offset);

            // Bytes 12 and 13 stay zero, matching the layout SendFc104 uses in gateway mode.
            message[12] = 0;
            message[13] = 0;

            //Add bytecount to message
            message[14] = (byte)(registers * 2);
            //Add values to message
            for (int i = 0; i < registers; i++)
            {
                message[15 + 2 * i] = (byte)(dataToWrite[i] >> 8);
                message[16 + 2 * i] = (byte)(dataToWrite[i]);
            }

            byte[] temp = WriteData(message);
            if (temp != null && temp.Length != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a prebuilt frame and reads one reply with a single Receive into a 2048-byte
        /// buffer. It returns null when the socket is not connected, the peer closes, the function
        /// code marks an exception or any exception is thrown, and it reports errors only to the
        /// console.
        /// </summary>
        private byte[] WriteData(byte[] data)
        {
            byte[] recivedBuf = new byte[2048];
            int count;

            if (socket.Connected)
            {
                try
                {
                    socket.Client.Send(data, 0, data.Length, SocketFlags.None);
                    count = socket.Client.Receive(recivedBuf, 0, recivedBuf.Length, SocketFlags.None);
                    // A count of 0 means the peer closed the connection.
                    if (count == 0)
                    {
                        //return back
                        return null;
                    }

                    byte unit = recivedBuf[6];
                    byte function = recivedBuf[7];
                    // A function code above 0x80 is treated as an exception reply, except 0xE4,
                    // which is 0x64 with the high bit set and is let through; 0x80 itself also
                    // passes.
                    if (function > 0x80 && function != 0xE4)
                    {
                        //exception occured return back
                        return null;
                    }

                    //alocate buffer and copy
                    byte[] ret;
                    // For functions 0x64, 0x65 and 0x68 the result is the single byte at offset 8.
                    // Any other accepted code, 0xE4 included, reads byte 8 as a length and returns
                    // that byte plus the data after it; a 4 there returns 5 bytes.
                    if (recivedBuf[7] == 0x64 || recivedBuf[7] == 0x65 || recivedBuf[7] == 0x68)
                    {
                        //only single byte
                        ret = new byte[1];
                        ret[0] = recivedBuf[8];
                    }
                    else
                    {
                        ret = new byte[recivedBuf[8] + 1];
                        Array.Copy(recivedBuf, 8, ret, 0, recivedBuf[8] + 1);
                    }
                    return ret;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            return null;
        }
        /// <summary>
        /// Sends function 0x5A with reason 0, using the caller's transaction ID. It returns without
        /// reading a reply or checking the connection, so Send throws to the caller when the socket
        /// is not connected.
        /// </summary>
        public void FC_SFAR_CMD_Reset90(ushort id, byte unit)
        {
            byte[] message = new byte[9];
            byte[] bytes = BitConverter.GetBytes(id);

            // Shifts put the ID out big-endian regardless of host byte order.
            message[0] = (byte)((id >> 8) & 0xFF);
            message[1] = (byte)((id) & 0xFF);
            // A 9-byte frame has length field 00 03.
            byte[] tmp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)(message.Length - 6)));
            message[4] = tmp[0];
            message[5] = tmp[1];
            message[6] = unit;
            message[7] = 0x5A;

            message[8] = 0; //cold reset	

            socket.Client.Send(message, 0, message.Length, SocketFlags.None);
        }
        /// <summary>
        /// Same fire-and-forget frame as FC_SFAR_CMD_Reset90 but with function 0x64, the code
        /// SendFc100_Reset uses with the same reason 0; no reply is read.
        /// </summary>
        public void FC_SFAR_CMD_Reset(ushort id, byte unit)
        {
            byte[] message = new byte[9];
            byte[] bytes = BitConverter.GetBytes(id);

            message[0] = (byte)((id >> 8) & 0xFF);
            message[1] = (byte)((id) & 0xFF);
            byte[] tmp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)(message.Length - 6)));
            message[4] = tmp[0];
            message[5] = tmp[1];
            message[6] = unit;
            message[7] = 0x64;

            message[8] = 0; //cold reset	

            socket.Client.Send(message, 0, message.Length, SocketFlags.None);
        }
        /// <summary>
        /// Sends the console line ".get key" plus a newline with function 0x73 and returns the
        /// reply text from byte 9 on, decoded with the system default code page. It returns null
        /// with tcpStatus set on failure.
        /// </summary>
        public string FC_SFAR_CMD_CONSOLE_GET(byte address, string key)
        {
            if (socket.Connected)
            {
                //Function message definition
                byte[] command = System.Text.Encoding.ASCII.GetBytes(String.Format(".get {0}\n", key));
                // The command follows the header directly at byte 8; for key "ip" the command is 8
                // bytes, the frame 16 and the length field 10.
                byte[] message = new byte[command.Length + 8];
                byte[] response = new byte[65];

                command.CopyTo(message, 8);
                /*
                 * function 0x73 for console commands
                */
                byte reason = 0x73;
                // The header-only overload is used so that nothing is written over the command
                // text from byte 8 onward.
                BuildMessage(address, reason, ref message);
                byte[] resp;
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    // The 65-byte buffer is cut to the bytes actually received, so CheckResponse
                    // compares the header length with the real reply size rather than the buffer
                    // size.
                    resp = new byte[GetResponse(ref response)];
                    Array.Copy(response, 0, resp, 0, resp.Length);
                    response = resp;
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return null;
                }
                if (!CheckResponse(response))
                {
                    tcpStatus = "Response error";
                    return null;
                }
                else
                {
                    // Text starts at byte 9, after the header, the function code and one more
                    // byte.
                    byte[] localResponse = new byte[response.Length - 9];
                    Array.Copy(response, 9, localResponse, 0, localResponse.Length);
                    return System.Text.Encoding.Default.GetString(localResponse);
                }
            }
            else
            {
                tcpStatus = "TCP port not open";
                return null;
            }
        }
        /// <summary>
        /// Same exchange as FC_SFAR_CMD_CONSOLE_GET, but with the line ".set key value" plus a
        /// newline; key and value are inserted as given, separated by one space.
        /// </summary>
        public string FC_SFAR_CMD_CONSOLE_SET(byte address, string key, string value)
        {
            if (socket.Connected)
            {
                //Function message definition
                byte[] command = System.Text.Encoding.ASCII.GetBytes(String.Format(".set {0} {1}\n", key, value));
                byte[] message = new byte[command.Length + 8];
                byte[] response = new byte[65];

                command.CopyTo(message, 8);
                /*
                 * function 0x73 for console commands
                */
                byte reason = 0x73;
                BuildMessage(address, reason, ref message);
                byte[] resp;
                try
                {
                    //Send modbus message to socket
                    socket.Client.Send(message, 0, message.Length, SocketFlags.None);
                    resp = new byte[GetResponse(ref response)];
                    Array.Copy(response, 0, resp, 0, resp.Length);
                    response = resp;
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    tcpStatus = "Error in write event: " + ex.Message;
                    return null;
                }
                if (!CheckResponse(response))
                {
                    tcpStatus = "Response error";
                    return null;
                }
                else
                {
                    byte[] localResponse = new byte[response.Length - 9];
                    Array.Copy(response, 9, localResponse, 0, localResponse.Length);
                    return System.Text.Encoding.Default.GetString(localResponse);
                }
            }
            else
            {
                tcpStatus = "TCP port not open";
                return null;
            }
        }
    }
}
