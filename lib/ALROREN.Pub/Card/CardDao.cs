namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 卡片数据访问
    /// </summary>
    public interface CardDao
    {
        /// <summary>
        /// 按卡号取卡，没有时为 null
        /// </summary>
        CardModel GetCardInfo(string cardNo);

        /// <summary>
        /// 按印刷号取卡，没有时为 null
        /// </summary>
        CardModel GetCardInfoByNumNo(string numNo);

        /// <summary>
        /// 按印刷号的尾号取卡，没有时为 null
        /// </summary>
        CardModel GetCardInfoByShortNumNo(string shortNumNo);
    }
}
