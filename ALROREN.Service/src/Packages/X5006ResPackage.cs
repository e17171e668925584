/*
 * Reply package whose DeviceID reads the first four bytes of Data as an Int32 in machine byte
 * order; BitConverter throws if Data is shorter than four bytes.
 */
using TordeNia.CardSystem.Server.Packages;
using System;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 应答包
    /// </summary>
    class X5006ResPackage : ResPackage
    {
        #region 构造
        public X5006ResPackage()
            : base()
        {
        }
        #endregion

        #region 属性
        /// <summary>
        /// 应答设备标识
        /// </summary>
        public int DeviceID
        {
            get
            {
                return BitConverter.ToInt32(this.Data, 0);
            }
        }
        #endregion
    }
}
