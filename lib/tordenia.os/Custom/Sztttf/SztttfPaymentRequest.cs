/*
 * Body of the deduction request that SztttfService.ApplyPayment posts as JSON. Amounts are whole
 * fen, and all times are strings, so callers format the times before filling the object.
 */
namespace tordenia.os.Custom.Sztttf
{
    /// <summary>
    /// 通停通付扣款申请
    /// </summary>
    public class SztttfPaymentRequest
    {
        public string CarNum { get; set; }
        /// <summary>
        /// Holds a code from SztttfUtil.GetPlateColor: a yellow plate gives 2, and an empty or
        /// unrecognised color gives 9.
        /// </summary>
        public int PlateColor { get; set; }
        public string ParkCode { get; set; }
        public string ParkName { get; set; }
        public string InTime { get; set; }
        public string OutTime { get; set; }
        /// <summary>
        /// InWayId and OutWayId are strings, so lane numbers are sent in their text form.
        /// </summary>
        public string InWayId { get; set; }
        public string OutWayId { get; set; }
        public string OutWayName { get; set; }
        public string OutTicket { get; set; }
        public string OutDoorType { get; set; }
        public string OutOperator { get; set; }
        public string OutPayCategory { get; set; }
        /// <summary>
        /// 订单金额 (分)
        /// </summary>
        public int OrderMoney { get; set; }
        /// <summary>
        /// 支付金额 (分)
        /// </summary>
        public int PayMoney { get; set; }
        /// <summary>
        /// 原始金额 (分)
        /// </summary>
        public int OriginMoney { get; set; }
        public string PayTime { get; set; }
        public int PayState { get; set; }
        public int BillWay { get; set; }
        public string UploadTime { get; set; }
        public string ParkBillId { get; set; }
        public string ParkBillTime { get; set; }
    }
}
