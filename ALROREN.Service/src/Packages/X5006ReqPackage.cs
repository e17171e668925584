/*
 * Builds the 6-byte request body for command 0x5006, with each property reading and writing its
 * own slice of Data directly. Byte 0 holds the device type, bytes 1 to 4 the device id, and byte 5
 * the peak mode.
 */
using System;
using System.Text;
using TordeNia.CardSystem.Server;
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Park;
using ALROREN.Park.Controller;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 梯控切换峰谷模式请求包
    /// </summary>
    internal class X5006ReqPackage : ReqPackage
    {
        #region 构造函数
        public X5006ReqPackage()
        {
            base.Command = 0x5006;
            base.ReqRes = 0;
            base.Data = new byte[6];
        }
        #endregion 构造函数
        
        #region 自有属性
        /// <summary>
        /// 设备类型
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
            get { return BitConverter.ToInt32(Data, 1); }
            set
            {
                // BitConverter uses the machine's byte order, so on little-endian hardware id 1 is
                // stored as 01 00 00 00 in bytes 1 to 4; the getter reads the same order back.
                byte[] did = BitConverter.GetBytes(value);
                Array.Copy(did, 0, Data, 1, did.Length);
            }
        }
        /// <summary>
        /// 峰谷模式
        /// </summary>
        public byte PeakMode
        {
            get { return Data[5]; }
            set { Data[5] = value; }
        }
        #endregion 自有属性

        #region 常量及变量
        private static readonly byte Space = Encoding.Default.GetBytes(" ")[0];
        #endregion 常量及变量
    }

}
