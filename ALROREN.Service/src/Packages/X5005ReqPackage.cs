/*
 * Builds the 0x5005 request package for restarting a system and application, reading and writing
 * DeviceType, DeviceID and OperID directly in the Data byte array.
 */
using TordeNia.CardSystem.Server.Packages;
using System;
using System.Text;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 重启系统及应用程序请求包
    /// </summary>
    public class X5005ReqPackage : ReqPackage
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public X5005ReqPackage()
            : this(1)
        {

        }

        /// <summary>
        /// 是否兼容旧版协议
        /// </summary>
        private int _protocol = 0;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="protocol">协议类型 1 需指定参数 0 兼容旧版</param>
        public X5005ReqPackage(int protocol)
        {
            Command = 0x5005;
            ReqRes = 0x00;
            _protocol = protocol;
            // The legacy layout holds byte 0 for the device type and bytes 1 to 4 for the device
            // id; the newer one adds bytes 5 to 8 for the operation id.
            if (_protocol == 0)
            {
                Data = new byte[5];
            }
            else
            {
                Data = new byte[9];
            }
        }

        /// <summary>
        /// 设备种类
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
            // BitConverter uses the machine's byte order, which is little-endian on common
            // platforms.
            get { return BitConverter.ToInt32(Data, 1); }
            set
            {
                var i = BitConverter.GetBytes(value);
                Array.Copy(i, 0, Data, 1, i.Length);
            }
        }

        /// <summary>
        /// 操作ID
        /// </summary>
        public int OperID
        {
            get 
            { 
                // In the legacy layout there is no operation id: reads give 0 and writes are
                // ignored.
                if(_protocol == 0)
                {
                    return 0;
                }
                else
                    return BitConverter.ToInt32(Data, 5); 
            }
            set
            {
                if (_protocol != 0)
                {
                    var i = BitConverter.GetBytes(value);
                    Array.Copy(i, 0, Data, 5, i.Length);
                }
            }
        }

    }
}
