/*
 * Defines data-contract types for a token response: an envelope of status fields (trace id, code,
 * success, message, timestamp) carrying a TokenDatas payload with the token and its expiry.
 */
using System.Runtime.Serialization;

namespace ALROREN.Park.Ralleren
{
    [DataContract]
    public class RallerenToken
    {
        /// <summary>
        /// DataMember has no Name set, so the serialized names are these property names as written.
        /// </summary>
        [DataMember]
        public string traceId { get; set; }
        [DataMember]
        public bool fail { get; set; }
        [DataMember]
        public int code { get; set; }
        [DataMember]
        public bool success { get; set; }
        [DataMember]
        public string action { get; set; }
        [DataMember]
        public int runTime { get; set; }
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public long timestamp { get; set; }
        [DataMember]
        public TokenDatas data { get; set; }

        public RallerenToken() { }
        /// <summary>
        /// Sets only success and message. Other members keep their defaults, and data stays null.
        /// </summary>
        public RallerenToken(bool succes, string msg)
        {
            success = succes;
            message = msg;
        }
    }
    [DataContract]
    public class TokenDatas
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public long Expire { get; set; }
        public TokenDatas() { }
    }


}
