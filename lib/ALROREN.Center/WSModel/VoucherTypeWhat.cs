namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 订单的凭证类型 (OrderModel.VoucherType)
    /// </summary>
    public enum VoucherTypeWhat
    {
        /// <summary>
        /// 车牌
        /// </summary>
        LICENSEPLATE = 1,
        /// <summary>
        /// 卡票
        /// </summary>
        CARDTICKET = 4
    }
}
