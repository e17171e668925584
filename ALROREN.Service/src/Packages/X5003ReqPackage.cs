/*
 * Lays out the body of a command 0x5003 request: device id, pay amount and pay time as four-byte
 * integers at offsets 0, 4 and 8, a 32-byte bill number at 12, a 12-byte plate at 44, and a remark
 * of the constructor-given length starting at 56. Each property reads or writes its own slice of
 * Data, using BitConverter for numbers and the default encoding with space padding for text.
 */
using System;
using TordeNia.CardSystem.Server.Packages;
using System.Text;

namespace ALROREN.Service.Packages
{   /// <summary>
    /// 出车通知包
    /// </summary>
    public class X5003ReqPackage : ReqPackage
    {
        /// <summary>
        /// 备注长度
        /// </summary>
        public int remarklen;
        public X5003ReqPackage(int remarkLen)
        {
            Command = (ushort)0x5003;
            this.ReqRes = (byte)0x00;
            // The 56 fixed bytes come before the remark, so a remark length of 20 gives a 76-byte
            // body, and 0 gives 56 bytes with an empty Remark.
            Data = new byte[56 + remarkLen];
            remarklen = remarkLen;
        }

        private static byte Space = Encoding.Default.GetBytes(" ")[0];

        /// <summary>
        /// 设备ID
        /// </summary>
        public int DeviceId
        {
            get { return BitConverter.ToInt32(Data, 0); }
            set
            {
                var tmp = BitConverter.GetBytes(value);
                Array.Copy(tmp, 0, Data, 0, tmp.Length);
            }
        }

        /// <summary>
        /// 支付金额
        /// </summary>
        public int PayAmount
        {
            get { return BitConverter.ToInt32(Data, 4); }
            set
            {
                var tmp = BitConverter.GetBytes(value);
                Array.Copy(tmp, 0, Data, 4, tmp.Length);
            }
        }
        /// <summary>
        /// 支付时间
        /// </summary>
        public int PayDateTime
        {
            // Kept as a raw four-byte integer; this class does no date conversion.
            get { return BitConverter.ToInt32(Data, 8); }
            set
            {
                var tmp = BitConverter.GetBytes(value);
                Array.Copy(tmp, 0, Data, 8, tmp.Length);
            }
        }

        /// <summary>
        /// BillSN
        /// </summary>
        public string BillSN
        {
            // Bytes 12 to 43; trailing padding spaces are removed on read.
            get { return Encoding.Default.GetString(Data, 12, 32).Trim(); }
            set
            {
                SetStringAndPad(value, 12, 32);
            }
        }
        /// <summary>
        /// 车牌号
        /// </summary>
        public string PlateNo
        {
            // Bytes 44 to 55, directly after the bill number.
            get { return Encoding.Default.GetString(Data, 44, 12).Trim(); }
            set
            {
                SetStringAndPad(value, 44, 12);
            }
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return Encoding.Default.GetString(Data, 56, remarklen).Trim(); }
            set
            {
                SetStringAndPad(value, 56, remarklen);
            }
        }

        /// <summary>
        /// Same padding rule as in the 0x5002 package: any byte in the field still zero after
        /// SetString is set to the space byte, so the trimming getters return only the written
        /// text.
        /// </summary>
        protected void SetStringAndPad(string str, int offset, int maxbytelength)
        {
            SetString(str, offset, maxbytelength);
            for (int i = offset; i < maxbytelength + offset; i++)
            {
                if (Data[i] == 0)
                {
                    Data[i] = Space;
                }
            }
        }
    }
}
