// Stand-in for Microsoft SQL Server (TDS front end over MariaDB), used because SQL Server can't be had here.
// Builds TDS token streams and sends them to the client in packets.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public class TdsBuilder
    {
        protected MemoryStream Buffer = new MemoryStream();

        public void Byte(byte b)
        {
            Buffer.WriteByte(b);
        }

        public void Bytes(byte[] b)
        {
            Buffer.Write(b, 0, b.Length);
        }

        public void Bytes(byte[] b, int offset, int count)
        {
            Buffer.Write(b, offset, count);
        }

        public void UInt16(ushort v)
        {
            Buffer.WriteByte((byte)v);
            Buffer.WriteByte((byte)(v >> 8));
        }

        public void Int32(int v)
        {
            Bytes(BitConverter.GetBytes(v));
        }

        public void Int64(long v)
        {
            Bytes(BitConverter.GetBytes(v));
        }

        // B_VARCHAR: length in characters as one byte, then UCS-2.
        public void BVarChar(string s)
        {
            s = s ?? "";
            if (s.Length > 255)
            {
                s = s.Substring(0, 255);
            }
            Byte((byte)s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        // US_VARCHAR: length in characters as two bytes, then UCS-2.
        public void UsVarChar(string s)
        {
            s = s ?? "";
            UInt16((ushort)s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        public byte[] ToArray()
        {
            return Buffer.ToArray();
        }

        // A token with a two-byte length before its body.
        public void LengthToken(byte token, Action<TdsBuilder> body)
        {
            var inner = new TdsBuilder();
            body(inner);
            byte[] data = inner.ToArray();
            Byte(token);
            UInt16((ushort)data.Length);
            Bytes(data);
        }

        public void Done(byte token, ushort status, ushort curCmd, long count)
        {
            Byte(token);
            UInt16(status);
            UInt16(curCmd);
            Int64(count);
        }

        public void Error(int number, string message, byte severity = 16, byte state = 1)
        {
            LengthToken(0xAA, b =>
            {
                b.Int32(number);
                b.Byte(state);
                b.Byte(severity);
                b.UsVarChar(message);
                // The server-name field is always this fixed string, the procedure name is empty
                // and the line number below is always 1. SQL Server instead reports its own
                // instance name and the batch line where the error arose.
                b.BVarChar("ALROREN-SQLSTANDIN");
                b.BVarChar("");
                b.Int32(1);
            });
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            LengthToken(0xE3, b =>
            {
                b.Byte(type);
                b.Byte((byte)newValue.Length);
                b.Bytes(newValue);
                b.Byte((byte)oldValue.Length);
                b.Bytes(oldValue);
            });
        }

        public void EnvChangeText(byte type, string newValue, string oldValue)
        {
            LengthToken(0xE3, b =>
            {
                b.Byte(type);
                b.BVarChar(newValue);
                b.BVarChar(oldValue);
            });
        }
    }

    // A builder that sends full packets as the buffer fills and the rest on Flush.
    public sealed class TdsPacketWriter : TdsBuilder
    {
        private readonly Stream stream;
        private readonly object sendLock;

        public TdsPacketWriter(Stream stream, object sendLock)
        {
            this.stream = stream;
            this.sendLock = sendLock;
        }

        public int PacketSize { get; set; } = 4096;

        public byte PacketType { get; set; } = 4;

        private byte packetId = 1;

        // Sends full packets once more than a few are buffered, keeping the rest for later.
        public void SendFull()
        {
            int payload = PacketSize - 8;
            if (Buffer.Length < payload * 4)
            {
                return;
            }
            byte[] data = Buffer.ToArray();
            int pos = 0;
            while (data.Length - pos > payload)
            {
                SendPacket(data, pos, payload, false);
                pos += payload;
            }
            Buffer = new MemoryStream();
            Buffer.Write(data, pos, data.Length - pos);
        }

        public void Flush()
        {
            int payload = PacketSize - 8;
            byte[] data = Buffer.ToArray();
            Buffer = new MemoryStream();
            int pos = 0;
            do
            {
                int count = Math.Min(payload, data.Length - pos);
                SendPacket(data, pos, count, pos + count >= data.Length);
                pos += count;
            }
            while (pos < data.Length);
            packetId = 1;
        }

        public void Discard()
        {
            Buffer = new MemoryStream();
        }

        private void SendPacket(byte[] data, int offset, int count, bool last)
        {
            var packet = new byte[count + 8];
            packet[0] = PacketType;
            packet[1] = (byte)(last ? 1 : 0);
            packet[2] = (byte)((count + 8) >> 8);
            packet[3] = (byte)(count + 8);
            // Header bytes 4 and 5 stay zero here, while SQL Server fills them with the session's
            // SPID.
            packet[6] = packetId++;
            System.Buffer.BlockCopy(data, offset, packet, 8, count);
            lock (sendLock)
            {
                stream.Write(packet, 0, packet.Length);
            }
        }
    }
}
