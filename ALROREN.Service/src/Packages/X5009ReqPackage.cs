/*
 * Builds the request packet for command 0x5009, which tells a device to play a predefined prompt.
 * Data holds a 4-byte device id followed by hintVoiceLen bytes of prompt text. Both properties
 * read and write that buffer in place.
 */
using TordeNia.CardSystem.Server.Packages;
using System;
using System.Text;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 播放预定义的提示音
    /// </summary>
    public class X5009ReqPackage : ReqPackage
    {
        /// <summary>
        /// 提示内容长度
        /// </summary>
        private readonly int _hintVoiceLen;

        /// <summary>
        /// 携带提示数据的请求包
        /// </summary>
        /// <param name="hintVoiceLen">提示内容长度,表示hintVoice的字节数</param>
        public X5009ReqPackage(int hintVoiceLen)
        {
            Command = (ushort)PackageCommand.SVR_DEV_PLAY_PROMPTS;//0x5009
            ReqRes = (byte)PackageReqRes.REQ;//0
            // For hintVoiceLen 10, Data is 14 bytes: offsets 0 to 3 hold the id and offsets 4 to
            // 13 hold the text.
            Data = new byte[4 + hintVoiceLen];
            _hintVoiceLen = hintVoiceLen;
        }

        /// <summary>
        /// 设备ID  int(4)
        /// </summary>
        public int DeviceId
        {
            // BitConverter uses the machine's byte order, which is little-endian on common
            // hardware.
            get { return BitConverter.ToInt32(Data, 0); }
            set
            {
                byte[] bytes = BitConverter.GetBytes(value);
                Array.Copy(bytes, 0, Data, 0, 4);
            }
        }

        /// <summary>
        /// 提示内容 string
        /// </summary>
        public string HintVoice
        {
            get
            {
                // Text uses Encoding.Default, which depends on the runtime and the system. The
                // setter passes the encoded byte length of the value, not hintVoiceLen.
                return Encoding.Default.GetString(Data, 4, _hintVoiceLen).Trim();
            }
            set
            {
                SetString(value, 4, Encoding.Default.GetBytes(value).Length);
            }
        }
    }
}
