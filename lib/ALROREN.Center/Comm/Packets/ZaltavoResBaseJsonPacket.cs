/*
 * Serializes a Zaltavo reply with only status and msg, so the inherited Data and Message never
 * reach the JSON.
 */
using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// Zaltavo 应答报文: {status, msg}; status 1 成功、0 失败
    /// </summary>
    public class ZaltavoResBaseJsonPacket : JsonPacket
    {
        /// <summary>
        /// Hides the base bool Status so that the reply carries an int.
        /// </summary>
        public new int Status { get; set; }

        public string Msg { get; set; }

        public override JObject ToJObject()
        {
            var jo = new JObject();
            jo["status"] = Status;
            jo["msg"] = Msg;
            return jo;
        }
    }
}
