/*
 * Starts from the base camelCase serialization, which writes data and pager but skips the
 * JsonIgnore-marked code and message, and then adds those two by hand. Status stays out of the
 * output.
 */
using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// Welvavel 响应报文: {code, message, data, pager}
    /// </summary>
    public class WelvavelResJsonPacket : JsonPacket
    {
        public WelvavelResJsonPacket()
        {
        }

        public WelvavelResJsonPacket(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public Pager Pager { get; set; }

        public override JObject ToJObject()
        {
            var jo = base.ToJObject();
            jo["code"] = Code;
            jo["message"] = Message;
            return jo;
        }
    }
}
