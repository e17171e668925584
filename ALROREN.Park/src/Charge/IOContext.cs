using ALROREN.Center.WSModel;
using System;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 存取车事件上下文
    /// </summary>
    public class IOContext
    {
        #region 属性集
        /// <summary>
        /// 停车ID
        /// </summary>
        public long CardInId { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        public string Position { get; set; }
        /// <summary>
        /// 入场时间
        /// </summary>
        public DateTime OriginInTime { get; set; }
        /// <summary>
        /// 车牌号码
        /// </summary>
        public string LicensePlate { get; set; }
        /// <summary>
        /// 计费时间
        /// </summary>
        public DateTime CalcEndTime { get; set; }
        /// <summary>
        /// 车辆进出记录号
        /// </summary>
        public string NumNo { get; set; }
        /// <summary>
        /// 卡ID
        /// </summary>
        public string CardId { get; set; }
        /// <summary>
        /// 卡类型
        /// </summary>
        public int CardMaterial { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 控制器地址
        /// </summary>
        public int CtrlAddr { get; set; }
        /// <summary>
        /// 工作站编号
        /// </summary>
        public string WSNo { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public PayType PayType { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperID { get; set; }
        /// <summary>
        /// 权限类型
        /// </summary>
        public int CarType { get; set; }
        #endregion
    }
}
