using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// 请求报文基类: data 与分页参数 queryFormat (rowindex, pagesize, total)
    /// </summary>
    public class ReqJsonPacketBase : JsonPacket
    {
        private JToken _queryFormat;

        /// <summary>
        /// 分页参数 (a JSON null is none)
        /// </summary>
        public JToken QueryFormat
        {
            get { return _queryFormat; }
            set { _queryFormat = value == null || value.Type == JTokenType.Null ? null : value; }
        }
    }
}
