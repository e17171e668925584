namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 通知停车场的结果 (Pay_Order.NoticeParkResult)
    /// </summary>
    public enum NoticeResult
    {
        /// <summary>
        /// 通知失败
        /// </summary>
        NotifyFaild = 2,
        /// <summary>
        /// 已通知电子发票开具结果
        /// </summary>
        NotifyEInvoiceResult = 3
    }
}
