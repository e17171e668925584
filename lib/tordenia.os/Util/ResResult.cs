namespace tordenia.os.Util
{
    /// <summary>
    /// 第三方接口调用的结果
    /// </summary>
    public class ResResult
    {
        public int ErrCode { get; set; }

        public string ErrMsg { get; set; }
    }
}
