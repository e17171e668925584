/*
 * Reads the fields of a QR code scan reply from fixed offsets in the packet's Data buffer. The
 * fields are a 30-byte card number, a 32-byte open ID, an in/out flag byte, a check result byte, a
 * four-byte event ID and a four-byte entry timestamp. String fields are decoded with
 * Encoding.Default and trimmed of surrounding whitespace. Four-byte values go through the base
 * class's FourByteToUInt and UIntToFourByte. GetInOutCheckResultDesc combines the flag and result
 * bytes into a readable message.
 */
using System;
using System.Text;
using TordeNia.CardSystem.Server.Packages;
using System.Security.Cryptography;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 扫描二维码请求应答数据包
    /// </summary>
    public class X5001ResPackage : ResPackage
    {
        public X5001ResPackage() { }

        public string CardNo
        {
            get
            {
                // Bytes 0 to 29. Data must hold at least 72 bytes for every property here to read
                // in range, since InDate reads up to byte 71.
                return Encoding.Default.GetString(Data, 0, 30).Trim();
            }
        }

        public string OpenId
        {
            get
            {
                // Bytes 30 to 61, right after the card number.
                return Encoding.Default.GetString(Data, 30, 32).Trim();
            }
        }

        public byte InOutFlag
        {
            get
            {
                // A single raw byte. GetInOutCheckResultDesc uses it to choose between the entry
                // and exit messages.
                return Data[62];
            }
        }

        public byte InOutCheckResult
        {
            get
            {
                return Data[63];
            }
        }
        /// <summary>
        /// 事件ID
        /// </summary>
        public int CalcId
        {
            get
            {
                // Bytes 64 to 67 are copied out and converted; the setter writes the same range.
                byte[] CarNoByte = new byte[4];
                Array.Copy(Data, 64, CarNoByte, 0, 4);
                return (int)FourByteToUInt(CarNoByte);
            }
            set
            {
                byte[] GateNoByte = UIntToFourByte((uint)value);
                Array.Copy(GateNoByte, 0, Data, 64, 4);
            }
        }
        /// <summary>
        /// 入场时间
        /// </summary>
        public DateTime InDate
        {
            get
            {
                byte[] inDateByte = new byte[4];
                Array.Copy(Data, 68, inDateByte, 0, 4);
                int timestamp = (int)FourByteToUInt(inDateByte);
                // A stored 0 reads back as default(DateTime) rather than being converted; the
                // setter has no such case and converts every value.
                return timestamp == 0 ? default(DateTime) : DateUtil.GetUtcFromTimestamp(timestamp);
            }
            set
            {
                uint timestamp=(uint)DateUtil.GetTimestampFromUtc(value);
                byte[] timestampByte = UIntToFourByte(timestamp);
                Array.Copy(timestampByte, 0, Data, 68, 4);
            }
        }

        /// <summary>
        /// 通过出入场检查结果获取描述信息
        /// </summary>
        /// <returns></returns>
        public string GetInOutCheckResultDesc()
        {
            string result = null;
            // A flag of 0x00 selects the entry messages; every other flag value selects the exit
            // messages.
            if (InOutFlag == 0x00)
            {
                // Codes not listed return null, for example an entry with result 0x04.
                switch (InOutCheckResult)
                {
                    case 0x00:
                        result = "允许入场";
                        break;
                    case 0x01:
                        result = "不允许入场，OpenId已在场内";
                        break;
                    case 0x02:
                        result = "不允许入场，车牌号已在场内";
                        break;
                    case 0x03:
                        result = "岗亭正在处理其它车牌，暂不能扫描入场";
                        break;
                    case 0x05:
                        result = "车辆未在地感区域，不允许扫码入场";
                        break;                        
                    case 0xFF:
                        result = "不允许入场，其它原因";
                        break;
                }
            }
            else
            {
                switch (InOutCheckResult)
                {
                    case 0x00:
                        result = "允许出场";
                        break;
                    case 0x01:
                        result = "OpenId不存在";
                        break;
                    case 0x02:
                        result = "车牌不存在";
                        break;
                    case 0x03:
                        result = "岗亭正在处理其它车牌，暂不能扫描出场";
                        break;
                    case 0x04:
                        result = "OpenId与车牌不一致，不允许出场";
                        break;
                    case 0x05:
                        result = "车辆未在地感区域，不允许扫码出场";
                        break;
                    case 0xFF:
                        result = "不允许出场，其它原因";
                        break;
                }
            }
            return result;
        }
    }
}
