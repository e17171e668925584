/*
 * Data part of the parkFeeQuery reply. ZalreLinService places it in
 * ZalreLinResponseWrapper.ObjectData, and the money and score fields are deserialized as decimal.
 */
namespace tordenia.os.Custom.ZalreLin
{
    /// <summary>
    /// 停车缴费减免查询的应答
    /// </summary>
    public class ZalreLinParkFeeQueryResponse
    {
        public string StrCustomerNo { get; set; }
        public string StrTele { get; set; }
        public string StrCardNo { get; set; }
        public string StrCustomerName { get; set; }
        public decimal DecPayMoney { get; set; }
        public decimal DecDisMoney { get; set; }
        public string StrCoupon { get; set; }
        public decimal DecCouponMoney { get; set; }
        public decimal DecAccountMoney { get; set; }
        public decimal DecScore { get; set; }
        public decimal DecScoreMoney { get; set; }
        /// <summary>
        /// 减免后仍需支付的金额
        /// </summary>
        public decimal DecUnPayMoney { get; set; }
        /// <summary>
        /// DtNow stays the text the platform sent, so callers parse it themselves if they need a
        /// time.
        /// </summary>
        public string DtNow { get; set; }
    }
}
