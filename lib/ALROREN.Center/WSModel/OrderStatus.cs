namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 订单状态 (Pay_Order.Status)
    /// </summary>
    public enum OrderStatus
    {
        /// <summary>
        /// 等待缴费
        /// </summary>
        Pending = 0,
        WaitPay = Pending,
        Unpaid = Pending,
        /// <summary>
        /// 缴费成功
        /// </summary>
        Paid = 1,
        Payed = Paid,
        Done = Paid,
        已支付 = Paid,
        HasPay = Paid,
        /// <summary>
        /// 取消缴费
        /// </summary>
        Cancelled = 2,
        Cancel = Cancelled,
        超时 = Cancelled,
        CANCELLED = Cancelled,
        /// <summary>
        /// 超时未缴的订单被取消，与取消缴费同一状态
        /// </summary>
        Overdue = Cancelled,
        TimeOut = Cancelled,
        /// <summary>
        /// 退款中
        /// </summary>
        Refunding = 3,
        /// <summary>
        /// 退款成功
        /// </summary>
        Refunded = 4,
        /// <summary>
        /// 退款失败
        /// </summary>
        RefundFailed = 5
    }
}
