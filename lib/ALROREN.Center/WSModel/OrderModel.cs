/*
 * Payment order exchanged with the center, often as ResResult.Data through its XmlInclude. It
 * mixes the pricing breakdown (receivable, discounts, before and after amounts, day and night
 * sums), the link to the vehicle's stay (CardInId, InDate, OutDate, ChargeStartTime), and
 * notification bookkeeping. Every DateTime is non-nullable, so an unset value serializes as
 * DateTime.MinValue. Most codes are plain ints, with enums used only for PayType, Status, and
 * ChargeType.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 缴费订单
    /// </summary>
    [Serializable]
    public class OrderModel
    {
        public string OrderNo { get; set; }
        public string LicensePlate { get; set; }
        /// <summary>
        /// Several PayType names share one value, for example Alipay and AlipayMicroPay are both
        /// 12, so a round trip can come back under a different name.
        /// </summary>
        public PayType PayType { get; set; }
        public decimal Amount { get; set; }
        public string BarCode { get; set; }
        public string CardID { get; set; }
        public DateTime InDate { get; set; }
        public string WorkStationNo { get; set; }
        public DateTime OutDate { get; set; }
        /// <summary>
        /// Holds CardVoucherTypeXml values as an int, for example 1 for a fixed card or 4 for a
        /// license plate.
        /// </summary>
        public int CardMaterial { get; set; }
        /// <summary>
        /// OrderStatus has many aliases, for example Overdue and Cancelled are both 2, so the
        /// status cannot tell a timed-out order from one that was cancelled.
        /// </summary>
        public OrderStatus Status { get; set; }
        public int AreaID { get; set; }
        public decimal Receivable { get; set; }
        public int VoucherType { get; set; }
        public DateTime ChargeStartTime { get; set; }
        public string CardNo { get; set; }
        public long CardInId { get; set; }
        public int SourceFlag { get; set; }
        public int PayRequestSource { get; set; }
        public string TradeNo { get; set; }
        public DateTime CDateTime { get; set; }
        public int OperID { get; set; }
        public decimal DiscountMoney { get; set; }
        public DateTime TradeTime { get; set; }
        public decimal ScoreMoney { get; set; }
        public decimal ShoppingMoney { get; set; }
        public int CarType { get; set; }
        public int ChargeSeqNo { get; set; }
        public ChargeType ChargeType { get; set; }
        public int PayMonth { get; set; }
        public DateTime AutoRefundTime { get; set; }
        public int AutoRefundTimes { get; set; }
        public int GroupID { get; set; }
        public bool IsGroupCharge { get; set; }
        public int PurposeType { get; set; }
        public string Remark { get; set; }
        public string Alipay { get; set; }
        public long CalcId { get; set; }
        public decimal DayPaySum { get; set; }
        public int DayPayTime { get; set; }
        public decimal NightPaySum { get; set; }
        public int NightPayTime { get; set; }
        public decimal PaymentPlatformDiscountMoney { get; set; }
        public int PayRequestNum { get; set; }
        public decimal AfterAmount { get; set; }
        public decimal BeforeAmount { get; set; }
        public bool DisabledChargeJump { get; set; }
        public bool IsPayNoPsw { get; set; }
        /// <summary>
        /// Stored as an int; it takes NoticeResult values such as 2 for a failed notification.
        /// </summary>
        public int NoticeParkResult { get; set; }
        public DateTime NoticeParkTime { get; set; }
        public decimal PresentAmount { get; set; }
    }
}
