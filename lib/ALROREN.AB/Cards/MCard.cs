using System;

namespace ALROREN.AB.Recharge.Cards
{
    /// <summary>
    /// 月卡 (Park_CardInfo.ParkCardTypeID=26)
    /// </summary>
    public class MCard : Card
    {
        /// <summary>
        /// 到期日
        /// </summary>
        public DateTime ExpireDate { get; set; }
        /// <summary>
        /// 缴费类型 (月租收费标准 Park_MonthTariff.TariffID，0 为未指定)
        /// </summary>
        public int ChargeCategory { get; set; }
        /// <summary>
        /// 每月租金
        /// </summary>
        public decimal MonthlyRent { get; set; }
        /// <summary>
        /// 车位数 (Park_UserGroupM.GroupBerth)
        /// </summary>
        public int Berth { get; set; }
    }
}
