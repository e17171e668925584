/*
 * Defines the request packet for command 0x5012, whose 15-byte data block holds only a
 * space-padded controller number.
 */
using System;
using System.Text;

using TordeNia.CardSystem.Server.Packages;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 触发事件
    /// </summary>
    public class X5012ReqPackage: ReqPackage
    {
        public X5012ReqPackage()
        {
            this.Command = 0x5012;
            this.ReqRes = (byte)0;
            // The data block is exactly the 15-byte ControllerNo field at offset 0.
            this.Data = new byte[15];
        }



        /// <summary>
        /// 控制机编号
        /// </summary>
        public string ControllerNo
        {
            get
            {
                // Decodes all 15 bytes with Encoding.Default and trims the surrounding whitespace,
                // so the padding spaces are removed on read.
                return Encoding.Default.GetString(this.Data, 0, 15).Trim();
            }
            set
            {
                SetStringAndPad(value, 0, 15);
            }
        }

        /// <summary>
        /// 不足部分对齐
        /// </summary>
        /// <param name="str"></param>
        /// <param name="offset"></param>
        /// <param name="maxbytelength"></param>
        protected void SetStringAndPad(string str, int offset, int maxbytelength)
        {
            this.SetString(str, offset, maxbytelength);

            // Any byte in the field that is still zero after SetString becomes a space. For
            // example, if SetString writes "C01", the remaining twelve bytes become spaces.
            for (int i = offset; i < maxbytelength + offset; i++)
            {
                if (this.Data[i] == 0)
                {
                    this.Data[i] = Space;
                }
            }
        }

        /// <summary>
        /// Byte value of a space in Encoding.Default, used as the padding byte.
        /// </summary>
        private static byte Space = Encoding.Default.GetBytes(" ")[0];
    }
}
