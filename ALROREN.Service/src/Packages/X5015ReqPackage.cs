/*
 * Request package holding a controller number in a 15-byte data buffer. The constructor sets
 * command 20501, request flag 0 and the buffer. ControllerNo writes through SetStringAndPad and
 * reads the buffer back trimmed.
 */
using System;
using System.Text;
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Packages {
    /// <summary>
    /// 控制机连接监听请求
    /// </summary>
    public class X5015ReqPackage : ReqPackage{

        /// <summary>
        /// First byte of a space under Encoding.Default, used as the padding byte.
        /// </summary>
        private static byte Space = Encoding.Default.GetBytes(" ")[0];
 
        public X5015ReqPackage() {
            base.Command = 20501;
            ReqRes = 0x00;
            Data = new byte[15];
        } // construct

        public string ControllerNo {
            get { return Encoding.Default.GetString(Data, 0, 15).Trim(); }
            set { SetStringAndPad(value, 0, 15); }
        }

        /// <summary>
        /// After SetString, each zero byte in the field's range is turned into a space, so short
        /// values end space-padded.
        /// </summary>
        protected void SetStringAndPad(string str, int offset, int maxbytelength) {
            SetString(str, offset, maxbytelength);
            for (int i = offset; i < maxbytelength+offset; i++) {
                if (Data[i] == 0x00)
                    Data[i] = Space;
            }
        }
    } // class: X5015ReqPackage
} // namespace: ALROREN.Service.Packages
