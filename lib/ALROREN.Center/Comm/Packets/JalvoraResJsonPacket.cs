/*
 * Builds the reply JSON by hand as code, message and data, so Status is left out of the output.
 */
using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// Jalvora 应答报文: {code, message, data}
    /// </summary>
    public class JalvoraResJsonPacket : JsonPacket
    {
        public override JObject ToJObject()
        {
            var jo = new JObject();
            jo["code"] = Code;
            jo["message"] = Message;
            jo["data"] = Data;
            return jo;
        }
    }
}
