using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// Zaltavo 带数据的应答报文: {status, msg, data}; status 1 成功、0 失败
    /// </summary>
    public class ZaltavoResStuJsonPacket : JsonPacket
    {
        public new int Status { get; set; }

        public string Msg { get; set; }

        public override JObject ToJObject()
        {
            var jo = new JObject();
            jo["status"] = Status;
            jo["msg"] = Msg;
            jo["data"] = Data;
            return jo;
        }
    }
}
