/*
 * Builds request packet 0x5013, whose 47-byte body holds a 15-byte controller number at offset 0
 * and a 32-byte id at offset 15. Both strings are written through SetStringAndPad, which fills
 * unused bytes with the space byte. This lets the getters' Trim remove the padding.
 */
using System;
using System.Text;
using TordeNia.CardSystem.Server.Packages;
using TordeNia.CardSystem.Server.Util;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 5013门禁取道闸图片(后台通知)包
    /// </summary>
    public class X5013ReqPackage : ReqPackage
    {
        public X5013ReqPackage()
            : base()
        {
            this.Command = 0x5013;
            this.ReqRes = 0x00;
            this.Data = new byte[15+32];
        }

        /// <summary>
        /// 控制器编号(15byte)
        /// </summary>
        public string ControllerNo
        {
            get { return System.Text.Encoding.Default.GetString(Data, 0, 15).Trim(); }
            set { SetStringAndPad(value, 0, 15); }
        }

        /// <summary>
        /// id(32byte)
        /// </summary>
        public string Id
        {
            get { return System.Text.Encoding.Default.GetString(Data, 15, 32).Trim(); }
            set { SetStringAndPad(value, 15, 32); }
        }

        private static byte Space = Encoding.Default.GetBytes(" ")[0];

        /// <summary>
        /// After the base SetString, every zero byte in the range from offset to offset plus
        /// maxbytelength becomes a space. For example, a 5-byte controller number leaves bytes 5 to
        /// 14 as spaces if SetString left them zero.
        /// </summary>
        protected void SetStringAndPad(string str, int offset, int maxbytelength)
        {
            this.SetString(str, offset, maxbytelength);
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
