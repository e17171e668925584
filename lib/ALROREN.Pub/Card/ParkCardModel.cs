using System;

namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 停车场子卡 (Park_CardInfo)
    /// </summary>
    [Serializable]
    public class ParkCardModel
    {
        public string CardNo { get; set; }
        /// <summary>
        /// 停车场卡类型 (20 储值卡，26 月卡，27 时租卡 ...)
        /// </summary>
        public int ParkCardTypeID { get; set; }
        /// <summary>
        /// 停车场卡类型名称 (CS 系统)
        /// </summary>
        public string ParkCardType { get; set; }
        /// <summary>
        /// 卡组类型 (1 团体 ... 5)
        /// </summary>
        public int CardGroupTypeID { get; set; }
        /// <summary>
        /// 卡组类型名称 (CS 系统)
        /// </summary>
        public string CardGroupType { get; set; }
        /// <summary>
        /// 组号 (Park_UserGroupM)
        /// </summary>
        public int GroupID { get; set; }
        /// <summary>
        /// 月卡缴费类型 (Park_MonthTariff)
        /// </summary>
        public int MonthTariffID { get; set; }
        /// <summary>
        /// 月卡缴费类型名称 (CS 系统)
        /// </summary>
        public string MonthTariff { get; set; }
        /// <summary>
        /// 储值卡收费车型
        /// </summary>
        public int StoredLtdCarTypeID { get; set; }
        /// <summary>
        /// 时租卡收费车型
        /// </summary>
        public int TimeLtdCarTypeID { get; set; }
        /// <summary>
        /// 优惠类型 (Park_DiscountSet)
        /// </summary>
        public int DiscountSetID { get; set; }
        /// <summary>
        /// 必停区域
        /// </summary>
        public string ParkingArea { get; set; }
        /// <summary>
        /// 关联卡表面号
        /// </summary>
        public string RelateNumNo { get; set; }
        public string RelateCardID { get; set; }
        public string RelateCardNo { get; set; }
        /// <summary>
        /// 车牌 (车辆档案)
        /// </summary>
        public string LicensePlate { get; set; }
        /// <summary>
        /// 车辆品牌 (车辆档案)
        /// </summary>
        public int CarBrandID { get; set; }
        /// <summary>
        /// 是否全部权限
        /// </summary>
        public bool? AllGrant { get; set; }
        /// <summary>
        /// 权限组 (Park_GrantM)
        /// </summary>
        public int GrantID { get; set; }
        public string GrantName { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime ExpiryDate { get; set; }
    
        /// <summary>
        /// 把本停车场子卡的卡类、卡组、计费与授权复制给另一张子卡，有效期为 startDate 至 expiryDate
        /// </summary>
        public void CopyRightTo(ParkCardModel target, DateTime startDate, DateTime expiryDate)
        {
            target.ParkCardTypeID = ParkCardTypeID;
            target.CardGroupTypeID = CardGroupTypeID;
            target.GroupID = GroupID;
            target.MonthTariffID = MonthTariffID;
            target.StoredLtdCarTypeID = StoredLtdCarTypeID;
            target.TimeLtdCarTypeID = TimeLtdCarTypeID;
            target.DiscountSetID = DiscountSetID;
            target.ParkingArea = ParkingArea;
            target.AllGrant = AllGrant;
            target.GrantID = GrantID;
            target.StartDate = startDate;
            target.ExpiryDate = expiryDate;
        }
}
}
