/*
 * Builds the 0x5008 request for lane display text. It has the same device id and two-line layout
 * as X5007ReqPackage but no colour or time fields, so Data is 124 bytes and Line2 ends at its last
 * byte.
 */
using System;
using System.Text;
using TordeNia.CardSystem.Server.Packages;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 设置显示屏显示内容
    /// </summary>
    public class X5008ReqPackage : ReqPackage
    {
        /// <summary>
        /// 初始化车道屏交易数据包类的新实例
        /// </summary>
        public X5008ReqPackage() : base()
        {
            this.Command = 0x5008;
            this.ReqRes = 0;
            // 4 + 60 + 60 = 124 bytes: the id plus two text lines.
            this.Data = new byte[124];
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
                return Encoding.Default.GetString(this.Data, 4, 60).Trim();
            }
            set
            {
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
                // The second line fills bytes 64–123; it is decoded with the system default
                // encoding and trimmed.
                return Encoding.Default.GetString(this.Data, 64, 60).Trim();
            }
            set
            {
                SetString(value, 64, 60);
            }
        }
    }
}
