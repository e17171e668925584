namespace ALROREN.AB.Recharge.Cards
{
    /// <summary>
    /// 卡片 (Park_CardInfo + Pub_CardInfo)
    /// </summary>
    public abstract class Card
    {
        /// <summary>
        /// 卡号 (内部编号)
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 卡 ID (车牌卡为车牌)
        /// </summary>
        public string CardId { get; set; }
        /// <summary>
        /// 车牌
        /// </summary>
        public string LicensePlate { get; set; }
        /// <summary>
        /// 持卡人
        /// </summary>
        public string UserName { get; set; }
    }
}
