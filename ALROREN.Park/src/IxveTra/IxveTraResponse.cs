/*
 * Carries a reply with a numeric code, a text message and a boolean result, serialized under the
 * member names code, message and data.
 */
using System.Runtime.Serialization;

namespace ALROREN.Park.IxveTra
{
    [DataContract]
    public class IxveTraResponse
    {
        [DataMember(Name = "code")]
        public int Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        /// <summary>
        /// Data is a plain bool, so a reply built with either constructor keeps false here.
        /// </summary>
        [DataMember(Name = "data")]
        public bool Data { get; set; }

        public IxveTraResponse()
        {
        }

        public IxveTraResponse(int code, string message)
        {
            this.Code = code;
            this.Message = message;
        }
    }
}
