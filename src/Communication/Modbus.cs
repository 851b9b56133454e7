using System;
using System.IO.Ports;

namespace MixConfigurator.Communication
{
    /// <summary>
    /// Modbus RTU master over a serial port (RS485). One instance is shared by discovery and the
    /// modules' polling workers, so each request and its reply run under one lock.
    /// </summary>
    public class Modbus
    {
        private SerialPort sp = new SerialPort();
        private readonly object sync = new object();

        public string modbusStatus;

        public Modbus()
        {
            // Reply timeout for every request, in milliseconds.
            sp.ReadTimeout = 1000;
            sp.WriteTimeout = 1000;
        }

        public bool IsOpen
        {
            get { return sp.IsOpen; }
        }

        /// <summary>
        /// Stores the port settings for Open(); an open port takes them at once (and is reopened
        /// when the port name changes). Invalid values give false, never an exception.
        /// </summary>
        public bool SetPortParams(string portName, int baudRate, int dataBits, Parity parity, StopBits stopBits)
        {
            lock (sync)
            {
                try
                {
                    bool reopen = sp.IsOpen && sp.PortName != portName;
                    if (reopen)
                        sp.Close();
                    if (!sp.IsOpen)
                        sp.PortName = portName;
                    sp.BaudRate = baudRate;
                    sp.DataBits = dataBits;
                    sp.Parity = parity;
                    sp.StopBits = stopBits;
                    if (reopen)
                        sp.Open();
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error setting port parameters: " + ex.Message;
                    return (false);
                }
                modbusStatus = "Port parameters set";
                return (true);
            }
        }

        /// <summary>
        /// Opens the port with the stored settings; an already open port counts as success.
        /// </summary>
        public bool Open()
        {
            lock (sync)
            {
                if (sp.IsOpen)
                {
                    modbusStatus = sp.PortName + " already opened";
                    return (true);
                }
                try
                {
                    sp.Open();
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error opening " + sp.PortName + ": " + ex.Message;
                    return (false);
                }
                modbusStatus = sp.PortName + " opened successfully";
                return (true);
            }
        }

        //Close the serial port
        public bool Close()
        {
            lock (sync)
            {
                try
                {
                    sp.Close();
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error closing " + sp.PortName + ": " + ex.Message;
                    return (false);
                }
                modbusStatus = sp.PortName + " closed successfully";
                return (true);
            }
        }

        //CRC-16/Modbus over the first length bytes: polynomial 0xA001 (reflected), initial 0xFFFF
        private static ushort GetCRC(byte[] message, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= message[i];
                for (int j = 0; j < 8; j++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        //Fills address, function code, start and count big-endian, and the CRC low byte first in
        //the last two bytes; any data between them must be in place before this call.
        private void BuildMessage(byte address, byte type, ushort start, ushort registers, ref byte[] message)
        {
            message[0] = address;
            message[1] = type;
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(registers >> 8);
            message[5] = (byte)registers;
            ushort crc = GetCRC(message, message.Length - 2);
            message[message.Length - 2] = (byte)crc;
            message[message.Length - 1] = (byte)(crc >> 8);
        }

        //Sends the request and reads its reply; an exception reply ends after 5 bytes.
        //Returns the number of bytes read; a missing reply throws TimeoutException.
        private int GetResponse(byte[] message, ref byte[] response)
        {
            sp.DiscardOutBuffer();
            sp.DiscardInBuffer();
            sp.Write(message, 0, message.Length);

            int length = response.Length;
            int bytes = 0;
            while (bytes < length)
            {
                bytes += sp.Read(response, bytes, length - bytes);
                if (bytes >= 2 && (response[1] & 0x80) != 0)
                    length = 5;
            }
            return bytes;
        }

        //returns true if the reply comes from the addressed unit, echoes the function code (no
        //exception code) and carries a valid CRC
        private bool CheckResponse(byte[] message, byte[] response, int length)
        {
            if (response[0] != message[0] || response[1] != message[1])
                return false;
            ushort crc = GetCRC(response, length - 2);
            return response[length - 2] == (byte)crc && response[length - 1] == (byte)(crc >> 8);
        }

        //******************************FC03
        public bool SendFc3(byte address, ushort start, ushort registers, ref short[] values)
        {
            lock (sync)
            {
                if (!sp.IsOpen)
                {
                    modbusStatus = "Serial port not open";
                    return (false);
                }
                //Function 3 request is always 8 bytes; the reply is address, function code, byte
                //count, two bytes per register and the CRC
                byte[] message = new byte[8];
                byte[] response = new byte[5 + 2 * registers];
                BuildMessage(address, (byte)3, start, registers, ref message);
                try
                {
                    int length = GetResponse(message, ref response);
                    if (!CheckResponse(message, response, length))
                    {
                        modbusStatus = "Response error";
                        return (false);
                    }
                    for (int i = 0; i < registers; i++)
                    {
                        values[i] = response[2 * i + 3];
                        values[i] <<= 8;
                        values[i] += response[2 * i + 4];
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    return (false);
                }
                modbusStatus = "Read successful";
                return (true);
            }
        }

        //******************************FC16
        public bool SendFc16(byte address, ushort start, ushort registers, short[] values)
        {
            lock (sync)
            {
                if (!sp.IsOpen)
                {
                    modbusStatus = "Serial port not open";
                    return (false);
                }
                //Function 16 reply is fixed at 8 bytes
                byte[] message = new byte[9 + 2 * registers];
                byte[] response = new byte[8];
                try
                {
                    message[6] = (byte)(registers * 2);
                    for (int i = 0; i < registers; i++)
                    {
                        message[7 + 2 * i] = (byte)(values[i] >> 8);
                        message[8 + 2 * i] = (byte)(values[i]);
                    }
                    BuildMessage(address, (byte)16, start, registers, ref message);
                    int length = GetResponse(message, ref response);
                    if (!CheckResponse(message, response, length))
                    {
                        modbusStatus = "Response error";
                        return (false);
                    }
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in write event: " + ex.Message;
                    return (false);
                }
                modbusStatus = "Write successful";
                return (true);
            }
        }
    }
}
