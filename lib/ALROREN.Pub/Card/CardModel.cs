using System;

namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 卡片信息 (Pub_CardInfo)
    /// </summary>
    [Serializable]
    public class CardModel
    {
        /// <summary>
        /// 卡号 (内部编号)
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 卡 ID (物理卡号；车牌卡为车牌)
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 印刷号
        /// </summary>
        public string NumNo { get; set; }
        /// <summary>
        /// 卡片介质 (4 车牌)
        /// </summary>
        public int CardMaterialID { get; set; }
        /// <summary>
        /// 卡片介质名称 (CS 系统)
        /// </summary>
        public string CardMaterial { get; set; }
        /// <summary>
        /// 卡片状态 (3 正常，6 注销)
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 持卡人编号
        /// </summary>
        public string UserNo { get; set; }
        /// <summary>
        /// 持卡人手机号 (发卡时更新已有持卡人)
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 发行日期
        /// </summary>
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// 启用日期
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// 截止日期
        /// </summary>
        public DateTime ExpiryDate { get; set; }
        /// <summary>
        /// 关联卡 ID
        /// </summary>
        public string RelateCardID { get; set; }
        /// <summary>
        /// 关联卡号
        /// </summary>
        public string RelateCardNo { get; set; }
        /// <summary>
        /// 停车场子卡 (Park_CardInfo)，没有时为 null
        /// </summary>
        public ParkCardModel ParkCardInfo { get; set; }
        /// <summary>
        /// 门禁子卡 (Acss_CardInfo)，没有时为 null
        /// </summary>
        public AcssCardModel AcssCardInfo { get; set; }
        /// <summary>
        /// 梯控子卡 (Elev_CardInfo)，没有时为 null
        /// </summary>
        public ElevCardModel ElevCardInfo { get; set; }
    
        /// <summary>
        /// 把本卡的权限复制给另一张卡 (访客卡): 目标卡恢复正常状态，有效期为 startDate 至 expiryDate；子卡另行复制
        /// </summary>
        public void CopyRightTo(CardModel target, DateTime startDate, DateTime expiryDate)
        {
            target.Status = (int)CardStatus.Normal;
            target.StartDate = startDate;
            target.ExpiryDate = expiryDate;
        }
}
}
