using System;

namespace ALROREN.AB.Recharge.Chargers
{
    /// <summary>
    /// 月卡缴费记录 (Park_MonthlyCharge)
    /// </summary>
    public class MChargeRecord
    {
        public string CardNo { get; set; }
        /// <summary>
        /// 缴费时间 (数据库时间)
        /// </summary>
        public DateTime ChargeTime { get; set; }
        public DateTime PreExpiry { get; set; }
        public DateTime CurExpiry { get; set; }
    }
}
