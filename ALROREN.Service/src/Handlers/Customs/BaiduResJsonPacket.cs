/*
 * Response packet that writes its result code and message into the JSON body under the keys errono
 * and erromsg, next to whatever the data object holds.
 */
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class BaiduResJsonPacket : JsonPacket
    {
        /// <summary>
        /// 执行结果编号
        /// </summary>
        public int ResCode { get; set; }

        /// <summary>
        /// 执行结果描述
        /// </summary>
        public string ResMsg { get; set; }

        /// <summary>
        /// 返回的数据集
        /// </summary>
        public override JToken Data { get; set; }

        public override JObject ToJObject()
        {
            JObject rs = null;
            if (Data == null)
            {
                rs = new JObject();
            }
            else
            {
                // Data must be a JObject here, and the two keys are written into that same object,
                // so the returned JSON is the data with the result fields merged in.
                rs = (JObject)Data;
            }
            rs["errono"] = ResCode;
            rs["erromsg"] = ResMsg;
            return rs;
        }
    }
}
