/*
 * Elevator sub-card data that CardService.AddCardInfo inserts into Elev_CardInfo under the parent
 * card's CardNo, with the eight grant slots mapped to GrantID1 through GrantID8. Zero grants are
 * stored as 0, and unset dates as NULL.
 */
using System;

namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 梯控子卡 (Elev_CardInfo)：最多 8 个通行权限组
    /// </summary>
    [Serializable]
    public class ElevCardModel
    {
        public int CardTypeID { get; set; }
        public int CardStatus { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int GrantID1 { get; set; }
        public int GrantID2 { get; set; }
        public int GrantID3 { get; set; }
        public int GrantID4 { get; set; }
        public int GrantID5 { get; set; }
        public int GrantID6 { get; set; }
        public int GrantID7 { get; set; }
        public int GrantID8 { get; set; }
    }
}
