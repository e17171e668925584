/*
 * Carries a reply with status, code, message, data and paging position. The constructors set only
 * Status, Code and Message. ToJObject writes all six fields by hand under fixed camelCase names,
 * because the base serializer would drop status, code and message, which are marked JsonIgnore.
 */
using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// 响应报文: {status, code, message, data, rowIndex, total}
    /// </summary>
    public class ResJsonPacket : JsonPacket
    {
        public ResJsonPacket()
        {
        }

        public ResJsonPacket(bool status, int code)
        {
            Status = status;
            Code = code;
        }

        public ResJsonPacket(bool status, int code, string message)
            : this(status, code)
        {
            Message = message;
        }

        /// <summary>
        /// 开始行索引
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        /// 总行数
        /// </summary>
        public int Total { get; set; }

        public override JObject ToJObject()
        {
            var jo = new JObject();
            jo["status"] = Status;
            jo["code"] = Code;
            jo["message"] = Message;
            jo["data"] = Data;
            jo["rowIndex"] = RowIndex;
            jo["total"] = Total;
            return jo;
        }
    }
}
