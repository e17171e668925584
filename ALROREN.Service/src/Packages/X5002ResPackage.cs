using System;
using TordeNia.CardSystem.Server.Packages;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 临时车收费请求响应包
    /// </summary>
    /// <remarks>从车场管理系统回邮的临时车收费请求响应包</remarks>
    public class X5002ResPackage : ResPackage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public X5002ResPackage() { }

        /// <summary>
        /// 设备编号
        /// </summary>
        /// <remarks>出口的设备编号</remarks>
        public int DeviceID { get { return BitConverter.ToInt32(this.Data, 0); } }

        /// <summary>
        /// 执行命令结果
        /// </summary>
        /// <remarks>0：成功</remarks>
        public byte ExecuteStatus { get { return this.Data[4]; } }
    }
}
