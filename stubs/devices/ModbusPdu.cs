// Stand-in for the I/O modules' Modbus application layer: answers one request PDU
// (function code + data, without the TCP header or the RTU address and CRC) from a unit's store.
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceStandIn
{
    public static class ModbusPdu
    {
        /// <summary>
        /// Returns the reply PDU, or null when the request is malformed (no answer).
        /// </summary>
        public static byte[] Handle(Unit unit, byte[] pdu)
        {
            if (pdu.Length < 1)
                return null;
            lock (unit.Sync)
            {
                try
                {
                    switch (pdu[0])
                    {
                        case 0x03: return ReadHolding(unit, pdu);
                        case 0x10:
                        case 0x5B: return WriteMultiple(unit, pdu);
                        case 0x5A: unit.Reset(); return new byte[] { 0x5A, 0x00 };
                        case 0x64: return Command(unit, pdu);
                        case 0x68: return WriteExtended(unit, pdu);
                        case 0x73: return ConsoleCommand(unit, pdu);
                        default: return Exception(pdu[0], 1);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    return Exception(pdu[0], 3);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return Exception(pdu[0], 3);
                }
            }
        }

        static byte[] Exception(byte fc, byte code) => new byte[] { (byte)(fc | 0x80), code };

        static int U16(byte[] b, int i) => b[i] << 8 | b[i + 1];

        static byte[] ReadHolding(Unit unit, byte[] pdu)
        {
            int start = U16(pdu, 1), count = U16(pdu, 3);
            if (count < 1 || count > 125 || start + count > 65536)
                return Exception(pdu[0], 2);
            var reply = new byte[2 + 2 * count];
            reply[0] = pdu[0];
            reply[1] = (byte)(2 * count);
            for (int i = 0; i < count; i++)
            {
                reply[2 + 2 * i] = (byte)(unit.Registers[start + i] >> 8);
                reply[3 + 2 * i] = (byte)unit.Registers[start + i];
            }
            return reply;
        }

        static byte[] WriteMultiple(Unit unit, byte[] pdu)
        {
            int start = U16(pdu, 1), count = U16(pdu, 3);
            if (count < 1 || pdu[5] != 2 * count || pdu.Length < 6 + 2 * count || start + count > 65536)
                return Exception(pdu[0], 3);
            for (int i = 0; i < count; i++)
                unit.Write(start + i, (ushort)U16(pdu, 6 + 2 * i));
            return new[] { pdu[0], pdu[1], pdu[2], pdu[3], pdu[4] };
        }

        /// <summary>
        /// Function 100: the reason byte selects reset (0), set register file (1), open file (2),
        /// write file (4), close file (5), format (12) or restore defaults and reset (32).
        /// </summary>
        static byte[] Command(Unit unit, byte[] pdu)
        {
            byte status = 0;
            switch (pdu[1])
            {
                case 0x00:
                    unit.Reset();
                    break;
                case 0x01:
                    unit.RegisterFiles[pdu[2]] = BitConverter.ToUInt32(pdu, 3);
                    break;
                case 0x02:
                    int end = Array.IndexOf(pdu, (byte)0, 3);
                    unit.OpenFile = Encoding.ASCII.GetString(pdu, 3, (end < 0 ? pdu.Length : end) - 3);
                    unit.Files[unit.OpenFile] = new List<byte>();
                    break;
                case 0x04:
                    if (unit.OpenFile == null)
                    {
                        status = 1;
                        break;
                    }
                    var file = unit.Files[unit.OpenFile];
                    int offset = BitConverter.ToInt32(pdu, 2), count = pdu[6];
                    while (file.Count < offset + count)
                        file.Add(0);
                    for (int i = 0; i < count; i++)
                        file[offset + i] = pdu[7 + i];
                    break;
                case 0x05:
                    status = (byte)(unit.OpenFile == null ? 1 : 0);
                    unit.OpenFile = null;
                    break;
                case 0x0C:
                    unit.Files.Clear();
                    unit.OpenFile = null;
                    unit.Formats++;
                    return new byte[] { 0x64, 0x0C, 0x00 };
                case 0x20:
                    unit.DefaultsRestored++;
                    unit.Reset();
                    break;
                default:
                    return Exception(pdu[0], 1);
            }
            return new byte[] { 0x64, status };
        }

        /// <summary>
        /// Function 104: 32-bit start address, a byte count and the values; the gateway form has
        /// two zero bytes between the address and the byte count.
        /// </summary>
        static byte[] WriteExtended(Unit unit, byte[] pdu)
        {
            uint start = (uint)(pdu[1] << 24 | pdu[2] << 16 | pdu[3] << 8 | pdu[4]);
            int at = pdu[5] != 0 && 6 + pdu[5] <= pdu.Length ? 5 : 7;
            int count = pdu[at] / 2;
            for (int i = 0; i < count; i++)
                unit.Extended[start + (uint)i] = (ushort)U16(pdu, at + 1 + 2 * i);
            return new byte[] { 0x68, 0x00 };
        }

        /// <summary>
        /// Function 0x73: ".get KEY\n" answers the key's value, ".set KEY VALUE\n" stores it and
        /// answers the stored value; the byte after the function code is the status.
        /// </summary>
        static byte[] ConsoleCommand(Unit unit, byte[] pdu)
        {
            string[] words = Encoding.ASCII.GetString(pdu, 1, pdu.Length - 1).TrimEnd('\n', '\r', '\0').Split(new[] { ' ' }, 3);
            string value;
            byte status = 0;
            if (words.Length == 2 && words[0] == ".get" && unit.Console.TryGetValue(words[1], out value))
            { }
            else if (words.Length == 3 && words[0] == ".set")
                unit.Console[words[1]] = value = words[2];
            else
            {
                value = "";
                status = 1;
            }
            var text = Encoding.ASCII.GetBytes(value + "\n");
            var reply = new byte[2 + text.Length];
            reply[0] = 0x73;
            reply[1] = status;
            text.CopyTo(reply, 2);
            return reply;
        }
    }
}
