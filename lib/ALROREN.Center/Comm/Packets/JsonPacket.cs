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

        private JToken _data;

        /// <summary>
        /// 数据 (a JSON null is no data)
        /// </summary>
        public virtual JToken Data
        {
            get { return _data; }
            set { _data = value == null || value.Type == JTokenType.Null ? null : value; }
        }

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
