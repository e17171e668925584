using System;
using System.Text;
using TordeNia.CardSystem.Server.Packages;

namespace ALROREN.Service.Packages
{
    /// <summary>
    /// 临时车辆查询响应包
    /// </summary>
    /// <remarks>从车场管理系统回邮的临时车辆查询响应包</remarks>
    public class X5003ResPackage : ResPackage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public X5003ResPackage() { }

        /// <summary>
        /// 执行命令结果
        /// </summary>
        /// <remarks>0：成功</remarks>
        public byte ExecuteStatus { get { return this.Data[0]; } }

        /// <summary>
        /// 设备编号
        /// </summary>
        /// <remarks>出口的设备编号</remarks>
        public int DeviceID { get { return BitConverter.ToInt32(this.Data, 1); } }

        /// <summary>
        /// 车牌号
        /// </summary>
        public string PlateNo { get { return Encoding.Default.GetString(this.Data, 5, 12).Trim(); } }

        /// <summary>
        /// 入场时间
        /// </summary>
        public int InTime { get { return BitConverter.ToInt32(this.Data, 17); } }

        /// <summary>
        /// 停车的时间长度
        /// </summary>
        public int ParkTime { get { return BitConverter.ToInt32(this.Data, 21); } }

        /// <summary>
        /// 应该支付金额
        /// </summary>
        /// <remarks>精确到分</remarks>
        public decimal NeedPay { get { return BitConverter.ToInt32(this.Data, 25) / (decimal)100; } }

        /// <summary>
        /// 支付金额
        /// </summary>
        /// <remarks>精确到分</remarks>
        public decimal PayAmount { get { return BitConverter.ToInt32(this.Data, 29) / (decimal)100; } }

        /// <summary>
        /// 备注
        /// </summary>
        /// <remarks>备注</remarks>
        public string Remark { get { return Encoding.Default.GetString(this.Data, 33, this.Data.Length - 33).Trim(); } }
    }
}
