/*
 * Builds the 0x5007 request that sets a lane display's content. It uses a fixed 127-byte Data
 * buffer: device id in bytes 0–3, two 60-byte text lines in 4–63 and 64–123, a colour byte at 124
 * and a 2-byte display time at 125–126. Each property reads and writes only its own slice, so they
 * can be set in any order.
 */
using System;
using System.Text;
using TordeNia.CardSystem.Server.Packages;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 设置显示屏显示内容
    /// </summary>
    public class X5007ReqPackage : ReqPackage
    {
        /// <summary>
        /// 初始化车道屏交易数据包类的新实例
        /// </summary>
        public X5007ReqPackage() : base()
        {
            this.Command = 0x5007;
            this.ReqRes = 0;
            // 4 + 60 + 60 + 1 + 2 = 127 bytes, exactly enough for every field below.
            this.Data = new byte[127];
        }

        /// <summary>
        /// 获取或设置车道控制器ID
        /// </summary>
        public Int32 DeviceId
        {
            set 
            {
                // BitConverter writes the id in the host's byte order.
                byte[] _buf = BitConverter.GetBytes(value);
                Array.Copy(_buf, 0, Data, 0, 4);
            }
            get { return BitConverter.ToInt32(this.Data, 0); }
        }
        /// <summary>
        /// 屏幕显示第一行
        /// </summary>
        public string Line1
        {
            get
            {
                // Decoded with the system default encoding, and surrounding whitespace is trimmed.
                return Encoding.Default.GetString(this.Data, 4, 60).Trim();
            }
            set
            {
                // The offset and length match the getter's slice, bytes 4–63.
                SetString(value, 4, 60);
            }
        }
        /// <summary>
        /// 屏幕显示第二行
        /// </summary>
        public string Line2
        {
            get
            {
                return Encoding.Default.GetString(this.Data, 64, 60).Trim();
            }
            set
            {
                // The offset and length match the getter's slice, bytes 64–123.
                SetString(value, 64, 60);
            }
        }
        /// <summary>
        /// 文字颜色
        /// </summary>
        public byte Color
        {
            get
            {
                return this.Data[124];
            }
            set
            {
                this.Data[124] = value;
            }
        }
        /// <summary>
        /// 显示停留时间，单位秒，-1为一直显示，0停止语音
        /// </summary>
        public Int16 Time
        {
            set
            {
                byte[] _buf = BitConverter.GetBytes(value);
                // The time takes 2 bytes, so -1 (show indefinitely) is stored as 0xFF 0xFF.
                Array.Copy(_buf, 0, Data, 125, 2);
            }
            get
            {
                return BitConverter.ToInt16(this.Data, 125);
            }
        }
    }
}
