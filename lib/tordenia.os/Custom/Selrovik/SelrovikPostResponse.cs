namespace tordenia.os.Custom.Selrovik
{
    /// <summary>
    /// 微信代收费下单的应答
    /// </summary>
    public class SelrovikPostResponse
    {
        /// <summary>
        /// 结果: 1 成功
        /// </summary>
        public string ResultCode { get; set; }
        /// <summary>
        /// 成功时为收款二维码
        /// </summary>
        public string ResultMsg { get; set; }
        /// <summary>
        /// 成功时为平台交易号
        /// </summary>
        public string ResultAttach { get; set; }
    }
}
