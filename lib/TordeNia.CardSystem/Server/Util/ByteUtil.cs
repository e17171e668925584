using System;
using System.Text;

namespace TordeNia.CardSystem.Server.Util
{
    /// <summary>
    /// 字节工具: 十六进制显示、校验、整数与字节的转换
    /// </summary>
    public static class ByteUtil
    {
        /// <summary>
        /// 以十六进制显示字节 (如 "54 4E 02 50")
        /// </summary>
        public static string ToHex(byte[] bytes)
        {
            return bytes == null ? "" : ToHex(bytes, 0, bytes.Length);
        }

        public static string ToHex(byte[] bytes, int offset, int count)
        {
            // Null input or a count ≤ 0 gives "". The range is not clamped, so offset + count past
            // the array's end throws.
            if (bytes == null || count <= 0)
            {
                return "";
            }
            // Two hex digits plus a separator per byte.
            StringBuilder sb = new StringBuilder(count * 3);
            for (int i = offset; i < offset + count; i++)
            {
                if (i > offset)
                {
                    sb.Append(' ');
                }
                sb.Append(bytes[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 十六进制文本转字节, 空格和 "0x" 前缀忽略
        /// </summary>
        public static byte[] FromHex(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return new byte[0];
            }
            // "0x"/"0X" prefixes, spaces and dashes are removed before pairing: "0x54 4E-02" → 54
            // 4E 02.
            string s = hex.Replace("0x", "").Replace("0X", "").Replace(" ", "").Replace("-", "");
            if (s.Length % 2 != 0)
            {
                throw new FormatException("十六进制文本长度不是偶数: " + hex);
            }
            byte[] result = new byte[s.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                // Convert.ToByte throws FormatException for a non-hex pair.
                result[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            }
            return result;
        }

        /// <summary>
        /// 异或校验
        /// </summary>
        public static byte Xor(byte[] bytes, int offset, int count)
        {
            // A count of 0 gives 0.
            byte x = 0;
            for (int i = offset; i < offset + count; i++)
            {
                x ^= bytes[i];
            }
            return x;
        }

        /// <summary>
        /// 写入小端 ushort
        /// </summary>
        public static void PutUInt16(byte[] buffer, int offset, ushort value)
        {
            buffer[offset] = (byte)(value & 0xFF);
            buffer[offset + 1] = (byte)(value >> 8);
        }

        /// <summary>
        /// 读取小端 ushort
        /// </summary>
        public static ushort GetUInt16(byte[] buffer, int offset)
        {
            // Bytes 34 12 → 0x1234.
            return (ushort)(buffer[offset] | (buffer[offset + 1] << 8));
        }

        /// <summary>
        /// 写入小端 uint
        /// </summary>
        public static void PutUInt32(byte[] buffer, int offset, uint value)
        {
            // 0x12345678 is written as 78 56 34 12.
            buffer[offset] = (byte)(value & 0xFF);
            buffer[offset + 1] = (byte)((value >> 8) & 0xFF);
            buffer[offset + 2] = (byte)((value >> 16) & 0xFF);
            buffer[offset + 3] = (byte)(value >> 24);
        }

        /// <summary>
        /// 读取小端 uint
        /// </summary>
        public static uint GetUInt32(byte[] buffer, int offset)
        {
            // A top byte ≥ 0x80 makes the int negative; the cast to uint restores the same bit
            // pattern.
            return (uint)(buffer[offset] | (buffer[offset + 1] << 8) | (buffer[offset + 2] << 16) | (buffer[offset + 3] << 24));
        }
    }
}
