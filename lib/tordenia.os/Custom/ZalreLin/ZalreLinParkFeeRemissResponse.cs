/*
 * Data part of the parkFeeRemiss reply, returned through ZalreLinResponseWrapper.ObjectData. It
 * repeats the query reply's customer and money fields, drops DecUnPayMoney and DtNow, and adds
 * DecRemainScore and the mall's remission number.
 */
namespace tordenia.os.Custom.ZalreLin
{
    /// <summary>
    /// 停车缴费减免执行的应答
    /// </summary>
    public class ZalreLinParkFeeRemissResponse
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
        public decimal DecRemainScore { get; set; }
        /// <summary>
        /// 商城的减免单号
        /// </summary>
        public string StrIndentNo { get; set; }
    }
}
