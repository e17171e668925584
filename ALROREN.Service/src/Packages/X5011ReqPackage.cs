/*
 * Builds the request for command 0x5011, which carries a 15-byte controller number and a 30-byte
 * room ID in a 45-byte buffer. Both text fields use the system default encoding. They are written
 * through SetStringAndPad, which turns any zero bytes left in the field into spaces, so the
 * getters' Trim gives back the value without padding.
 */
using TordeNia.CardSystem.Server.Packages;
using System;
using System.Text;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// X5011语音设备请求的报文信息
    /// </summary>
    public class X5011ReqPackage : ReqPackage
    {
        public X5011ReqPackage() 
        {
            this.Command = 0x5011; 
            this.ReqRes = 0x00;  
            this.Data = new byte[15 + 30];
        }

        /// <summary>
        /// 展示设备编号
        /// </summary>
        public string ControllerNo
        {
            get { return System.Text.Encoding.Default.GetString(this.Data, 0, 15).Trim(); }
            set { SetStringAndPad(value, 0, 15); }
        }

        /// <summary>
        /// 房号ID
        /// </summary>
        public string RoomID
        {
            get { return System.Text.Encoding.Default.GetString(this.Data, 15, 30).Trim(); }
            set { SetStringAndPad(value, 15, 30); }
        }

        /// <summary>
        /// The byte that a space encodes to in the default encoding, used as the padding value.
        /// </summary>
        private static byte Space = System.Text.Encoding.Default.GetBytes(" ")[0];

        /// <summary>
        /// After writing, every zero byte within the field range becomes a space, e.g. "A12" in the
        /// 15-byte field leaves 12 trailing spaces. A zero byte inside the value itself would
        /// become a space too.
        /// </summary>
        protected void SetStringAndPad(string str, int offset, int maxbytelength)
        {
            this.SetString(str, offset, maxbytelength);
            //填充\0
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
