/*
 * Builds the body of a command 0x5002 request as a fixed byte layout: device type at byte 0, a
 * four-byte device id at bytes 1 to 4, a 12-byte plate at bytes 5 to 16 and, unless the protocol
 * is 0, a four-byte operator id at bytes 17 to 20. Integers use BitConverter in the machine byte
 * order, and text uses the system default encoding padded with spaces.
 */
using System;
using TordeNia.CardSystem.Server.Packages;
using System.Text;

namespace ALROREN.Service.Packages
{   /// <summary>
    /// 计费优惠包
    /// </summary>
    public class X5002ReqPackage : ReqPackage
    {
        public X5002ReqPackage()
            : this(1) { }
        private int _protocol = 0;
        public X5002ReqPackage(int protocol)
        {
            Command = (ushort)0x5002;
            this.ReqRes = (byte)0x00;
            _protocol = protocol;
            if (_protocol == 0)
            {
                // Protocol 0 gives 17 bytes with no room for OperID; any other value gives 21.
                Data = new byte[17];
            }
            else
                Data = new byte[21];  
        }

        /// <summary>
        /// The first byte of a space in the default encoding, used to fill unused bytes of text
        /// fields.
        /// </summary>
        private static byte Space = Encoding.Default.GetBytes(" ")[0];
        /// <summary>
        /// 设备类型
        /// </summary>
        public byte DeviceType
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }
        /// <summary>
        /// 设备ID
        /// </summary>
        public int DeviceID
        {
            get { return BitConverter.ToInt32(Data, 1); }
            set
            {
                var tmp = BitConverter.GetBytes(value);
                Array.Copy(tmp, 0, Data, 1, tmp.Length);
            }
        }
        /// <summary>
        /// 车牌号
        /// </summary>
        public string Plate
        {
            // Padding spaces are removed by Trim, so a plate written as "ABC" reads back as "ABC".
            get { return Encoding.Default.GetString(Data, 5, 12).Trim(); }
            set
            {
                SetStringAndPad(value, 5, 12);
            }
        }
        /// <summary>
        /// 10进制
        /// </summary>
        public int OperID
        {
            get
            {                
                // Protocol 0 has no operator field, so the getter returns 0 and the setter ignores
                // the value.
                if (_protocol == 0)
                {
                    return 0;
                }
                return BitConverter.ToInt32(Data, 17);
            }
            set
            {                
                if (_protocol != 0)
                {
                    var tmp = BitConverter.GetBytes(value);
                    Array.Copy(tmp, 0, Data, 17, tmp.Length);
                }
            }
        }
        /// <summary>
        /// After SetString writes the text, every byte in the field that is still zero becomes a
        /// space; with a 3-byte plate at offset 5, bytes 8 to 16 become spaces if SetString left
        /// them zero.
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
