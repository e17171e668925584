using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// 请求报文基类: data 与分页参数 queryFormat (rowindex, pagesize, total)
    /// </summary>
    public class ReqJsonPacketBase : JsonPacket
    {
        public JToken QueryFormat { get; set; }
    }
}
