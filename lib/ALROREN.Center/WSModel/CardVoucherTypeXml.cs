namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 订单的卡片介质 (OrderModel.CardMaterial)
    /// </summary>
    public enum CardVoucherTypeXml
    {
        /// <summary>
        /// 固定卡
        /// </summary>
        FIXEDCARD3 = 1,
        /// <summary>
        /// 车牌
        /// </summary>
        LICENSEPLATE = 4
    }
}
