/*
 * Builds the 84-byte 0x5001 request body as fixed fields: controller number at bytes 0-19, release
 * type at 20, release info at 21-50, scan tool at 51 and OpenId at 52-83. String fields are
 * written through SetStringAndPad so unused bytes become spaces, and their getters trim those
 * spaces off again.
 */
using TordeNia.CardSystem.Server;
using TordeNia.CardSystem.Server.Packages;
using System;
using System.Text;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// X5001:车场管理系统通知控制器开闸
    /// </summary>
    public class X5001ReqPackage : ReqPackage
    {
        /// <summary>
        /// Padding byte, computed once from Encoding.Default and shared by all instances.
        /// </summary>
        private static byte Space = Encoding.Default.GetBytes(" ")[0];

        /// <summary>
        /// Construct an instance of X5001ReqPackage
        /// </summary>
        public X5001ReqPackage()
        {
            this.Command = 0x5001;
            this.ReqRes = 0;
            // 20 + 1 + 30 + 1 + 32 = 84 bytes, matching the field offsets below.
            this.Data = new byte[84];
        }

        /// <summary>
        /// 控制器编号
        /// </summary>
        public string ControllerNo
        {
            get { return Encoding.Default.GetString(this.Data, 0, 20).Trim(); }
            set { SetStringAndPad(value, 0, 20); }
        }

        /// <summary>
        /// 放行类型
        /// </summary>
        public byte CardType
        {
            // Write-only; the value cannot be read back through this property.
            set { this.Data[20] = value; }
        }

        /// <summary>
        /// 放行信息
        /// 如果为6，SN
        /// 如果是3，CardCode。
        /// </summary>
        public string CardNo
        {
            get { return Encoding.Default.GetString(this.Data, 21, 30).Trim(); }
            set { SetStringAndPad(value, 21, 30); }
        }

        /// <summary>
        /// 扫码工具
        /// 1-入场 2-出场
        /// </summary>
        public byte ScanToolType
        {
            get { return this.Data[51]; }
            set { this.Data[51] = value; }
        }

        /// <summary>
        /// OpenId
        /// </summary>
        public string OpenId
        {
            get { return Encoding.Default.GetString(this.Data, 52, 32).Trim(); }
            set { SetStringAndPad(value, 52, 32); }
        }

        /// <summary>
        /// SetString,将超出设定长度的部分置为空格字符
        /// </summary>
        /// <param name="str"></param>
        /// <param name="offset"></param>
        /// <param name="maxbytelength"></param>
        protected void SetStringAndPad(string str, int offset, int maxbytelength)
        {
            this.SetString(str, offset, maxbytelength);
            // Only bytes inside the field's range that are still zero after SetString are
            // replaced. For example, writing "AB" into the 20-byte controller field turns bytes
            // 2-19 into spaces if SetString left them zero.
            for (int i = offset; i < maxbytelength + offset; i++)
            {
                if (this.Data[i] == 0)
                {
                    this.Data[i] = Space;
                }
            }
        }
    }
}
