namespace tordenia.os.Custom.Yg
{
    /// <summary>
    /// Yg 上传进出场记录的应答数据
    /// </summary>
    public class YgParkInOutResponse
    {
        /// <summary>
        /// 平台记录主键
        /// </summary>
        public string ApiKeyId { get; set; }
    }
}
