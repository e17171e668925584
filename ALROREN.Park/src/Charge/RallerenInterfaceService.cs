using System;
using Newtonsoft.Json;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 获取 Token 的响应消息。
    /// </summary>
    public class RallerenTokenResult
    {
        /// <summary>
        /// JsonIgnore keeps this value out of the payload in both directions, so it is set only
        /// locally, for instance to record when the token was obtained.
        /// </summary>
        [JsonIgnore]
        public DateTime LastTime { get; set; }

        /// <summary>
        /// 获取 链路编码。
        /// </summary>
        [JsonProperty("traceId")]
        public string TraceId { get; set; }
        /// <summary>
        /// 获取 是否存在异常 true存在异常。
        /// </summary>
        [JsonProperty("fail")]
        public bool Fail { get; set; }
        /// <summary>
        /// 获取 请求code, 如后未0000000表示正常，9999999:失败
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }
        /// <summary>
        /// 获取 是否成功
        /// </summary>
        [JsonProperty("success")]
        public bool Success { get; set; }
        /// <summary>
        /// 获取 请求API名称
        /// </summary>
        [JsonProperty("action")]
        public string Action { get; set; }
        /// <summary>
        /// 获取 请求运行RunTime
        /// </summary>
        [JsonProperty("runTime")]
        public int RunTime { get; set; }
        /// <summary>
        /// 获取 错误信息。
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
        /// <summary>
        /// 获取 时间戳
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }
        /// <summary>
        /// 获取 Token内容
        /// </summary>
        [JsonProperty("data")]
        public TokenData Data { get; set; }
    }

    /// <summary>
    /// Token数据。
    /// </summary>
    public class TokenData
    {
        /// <summary>
        /// 获取 Token
        /// </summary>
        [JsonProperty("Token")]
        public string Token { get; set; }
        /// <summary>
        /// 获取 Expire
        /// </summary>
        [JsonProperty("Expire")]
        public long Expire { get; set; }
    }

    /// <summary>
    /// 获取电子发票开票二维码接口入口参数。
    /// </summary>
    public class GetEInvoiceOpenQrcodeParameter : Parameter
    {
        /// <summary>
        /// 获取或设置 金额 。
        /// </summary>
        public string Amount { get; set; }
    }

}
