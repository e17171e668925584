namespace tordenia.os.Custom.TordeLio
{
    /// <summary>
    /// 会员接口的应答: Code 0 为会员车牌
    /// </summary>
    public class WSResult
    {
        public int Code { get; set; }

        public string Message { get; set; }
    }
}
