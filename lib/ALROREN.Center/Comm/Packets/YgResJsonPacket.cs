/*
 * Wraps a partner's reply or builds an error reply. The string constructor keeps the parsed reply
 * and ToJObject returns it as it is, so later changes to Data, Code or Message don't reach the
 * output. The other constructor leaves it null and produces {code, message, data}.
 */
using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// Yg 应答报文: 转发所得的应答原样返回；出错时为 {code, message}
    /// </summary>
    public class YgResJsonPacket : JsonPacket
    {
        private readonly JObject _raw;

        /// <summary>
        /// 以对方的应答 JSON 构造 (不是 JSON 对象时抛出异常)
        /// </summary>
        public YgResJsonPacket(string rawResponseJson)
        {
            _raw = JObject.Parse(rawResponseJson);
            Data = _raw["data"];
        }

        public YgResJsonPacket(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public override JObject ToJObject()
        {
            if (_raw != null)
                return _raw;
            var jo = new JObject();
            jo["code"] = Code;
            jo["message"] = Message;
            jo["data"] = Data;
            return jo;
        }
    }
}
