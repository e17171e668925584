/*
 * Plain data classes mapped to JSON names through Newtonsoft.Json attributes: a bare status code,
 * a token reply with its expiry, and a withhold payload of token, plate, entry time, duration and
 * fee, with no logic and no references between them.
 */
using Newtonsoft.Json;
using System;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 参数状态
    /// </summary>
    public class RallerenCode
    {
        [JsonProperty("code")]
        public int Code { get; set; }
    }

    /// <summary>
    /// token结果
    /// </summary>
    public class RallerenToken
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        /// <summary>
        /// token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
        /// <summary>
        /// 失效时间戳
        /// </summary>
        [JsonProperty("expire")]
        public long Expire { get; set; }

        /// <summary>
        /// 上次请求的时间
        /// </summary>
        [JsonIgnore]
        public DateTime LastTime { get; set; }
    }

    /// <summary>
    /// Serializing writes each property under its JsonProperty name, so InAt goes out as "in_at"
    /// and Duration as "duration".
    /// </summary>
    public class RallerenWithhold
    {
        /// <summary>
        /// Carries the token string held in RallerenToken.Token.
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("plate")]
        public string Plate { get; set; }
        [JsonProperty("in_at")]
        public long InAt { get; set; }
        [JsonProperty("duration")]
        public long Duration { get; set; }
        /// <summary>
        /// Decimal keeps the fee exact, and Newtonsoft.Json writes it as a JSON number.
        /// </summary>
        [JsonProperty("fee")]
        public decimal Fee { get; set; }
    }
}
