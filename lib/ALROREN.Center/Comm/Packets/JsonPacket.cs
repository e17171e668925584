using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// Json 报文基类: its JSON form has the public properties in camelCase
    /// </summary>
    public class JsonPacket
    {
        protected static readonly JsonSerializer CamelCase = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        });

        /// <summary>
        /// 数据
        /// </summary>
        public virtual JToken Data { get; set; }

        /// <summary>
        /// 结果编号 (written out by the packets that carry it)
        /// </summary>
        [JsonIgnore]
        public int Code { get; set; }

        /// <summary>
        /// 是否成功
        /// </summary>
        [JsonIgnore]
        public bool Status { get; set; }

        /// <summary>
        /// 结果描述
        /// </summary>
        [JsonIgnore]
        public string Message { get; set; }

        public virtual JObject ToJObject()
        {
            return JObject.FromObject(this, CamelCase);
        }

        public override string ToString()
        {
            return ToJObject().ToString(Formatting.None);
        }
    }
}
