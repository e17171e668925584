namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 卡片介质 (Pub_CardInfo.CardMaterial)
    /// </summary>
    public enum CommonCardMaterial
    {
        /// <summary>
        /// 车牌
        /// </summary>
        LicensePlate = 4
    }
}
