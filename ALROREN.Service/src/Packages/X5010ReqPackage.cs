/*
 * Builds the request for command 0x5010 to a device that shows two text lines and plays a voice
 * hint. Properties read and write fixed offsets in the Data buffer: device ID at 0–3, the two
 * 60-byte lines at 4 and 64, then color at 124, time at 125–126 and the gate byte at 127. The
 * voice text of the given length starts at 128. Integers use BitConverter, so they are in host
 * byte order.
 */
using TordeNia.CardSystem.Server.Packages;
using System;
using System.Text;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// X5010语音设备请求的报文信息
    /// </summary>
    public class X5010ReqPackage : ReqPackage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="hintVoiceLen">语音提示长度</param>
        public X5010ReqPackage(int hintVoiceLen)
        {
            this.Command = 0x5010;
            this.ReqRes = 0x00;
            // 128 fixed header bytes, followed by the voice text, so hintVoiceLen must be the
            // text's encoded byte length.
            this.Data = new byte[128 + hintVoiceLen];

            _hintVoiceLen = hintVoiceLen;
        }

        private readonly int _hintVoiceLen;

        /// <summary>
        /// 设备ID
        /// </summary>
        public int DeviceId
        {
            get { return BitConverter.ToInt32(this.Data, 0); }
            set
            {
                Byte[] data = BitConverter.GetBytes(value);
                Array.Copy(data, 0, this.Data, 0, 4);
            }
        }


        public string Line1
        {
            // Text fields use the system default encoding, so one character may take more than one
            // byte of the 60.
            get { return System.Text.Encoding.Default.GetString(this.Data, 4, 60).Trim(); }
            set { this.SetString(value, 4, 60); }
        }

        public string Line2
        {
            get { return System.Text.Encoding.Default.GetString(this.Data, 64, 60).Trim(); }
            set { this.SetString(value, 64, 60); }
        }

        public Byte Color
        {
            get { return this.Data[124]; }
            set { this.Data[124] = value; }

        }

        public Int16 Time
        {
            get { return BitConverter.ToInt16(this.Data, 125); }
            set
            {
                Byte[] data = BitConverter.GetBytes(value);
                Array.Copy(data, 0, this.Data, 125, 2);
            }
        }

        public Byte OpenGate
        {
            get { return this.Data[127]; }
            set { this.Data[127] = value; }

        }

        public string HintVoice
        {
            get
            {
                return System.Text.Encoding.Default.GetString(this.Data, 128, _hintVoiceLen).Trim();
            }
            set
            {
                // The setter writes as many bytes as the value encodes to, while the getter reads
                // _hintVoiceLen bytes; the two agree when the package was built with the encoded
                // length of the same text.
                this.SetString(value, 128, System.Text.Encoding.Default.GetBytes(value).Length);
            }
        }

    }
}
