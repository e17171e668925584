namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 卡片状态 (Pub_CardInfo.CardStatus)
    /// </summary>
    public enum CardStatus
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 3,
        /// <summary>
        /// 注销
        /// </summary>
        Destroyed = 6
    }
}
