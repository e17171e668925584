namespace tordenia.os.Util
{
    /// <summary>
    /// 第三方接口调用的结果
    /// </summary>
    public class ResResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; set; }

        public int ErrCode { get; set; }

        public string ErrMsg { get; set; }

        /// <summary>
        /// 平台应答的数据 (各平台自己的应答类型)
        /// </summary>
        public object Data2 { get; set; }
    }
}
