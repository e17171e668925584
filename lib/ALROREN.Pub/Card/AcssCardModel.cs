using System;

namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 门禁子卡 (Acss_CardInfo)
    /// </summary>
    [Serializable]
    public class AcssCardModel
    {
        public string CardNo { get; set; }
        /// <summary>
        /// 门禁卡类型
        /// </summary>
        public int CardTypeID { get; set; }
        /// <summary>
        /// 门禁卡类型名称 (CS 系统)
        /// </summary>
        public string CardType { get; set; }
        /// <summary>
        /// 是否全部权限
        /// </summary>
        public bool? AllGrant { get; set; }
        /// <summary>
        /// 权限组 (Acss_GrantM)
        /// </summary>
        public int GrantID { get; set; }
        /// <summary>
        /// 请求中的权限组原文
        /// </summary>
        public string GrantStr { get; set; }
        public string GrantName { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime ExpiryDate { get; set; }
    
        /// <summary>
        /// 把本门禁子卡的卡类与授权复制给另一张子卡，有效期为 startDate 至 expiryDate
        /// </summary>
        public void CopyRightTo(AcssCardModel target, DateTime startDate, DateTime expiryDate)
        {
            target.CardTypeID = CardTypeID;
            target.AllGrant = AllGrant;
            target.GrantID = GrantID;
            target.GrantStr = GrantStr;
            target.StartDate = startDate;
            target.ExpiryDate = expiryDate;
        }
}
}
