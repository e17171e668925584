namespace ALROREN.AB.Recharge.Chargers
{
    /// <summary>
    /// 充值时的附加信息
    /// </summary>
    public class ChargeContext
    {
        /// <summary>
        /// 发票抬头
        /// </summary>
        public string InvoicePayer { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// 来源
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public int PayType { get; set; }
    }
}
