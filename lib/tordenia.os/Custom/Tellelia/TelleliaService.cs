using System;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;

namespace tordenia.os.Custom.Tellelia
{
    /// <summary>
    /// 客户 tellelia 的平台: POST JSON 到 {tellelia.server.url}/io/record
    /// </summary>
    public class TelleliaService
    {
        /// <summary>
        /// 推送进出记录 (sourceType: 0 车辆，1 刷卡；inOut: 0 进，1 出)
        /// </summary>
        public ResResult UploadIoRecord(JObject record, int sourceType, int inOut)
        {
            return PartnerCall.Post("tellelia.server.url", "/io/record", new { record, sourceType, inOut });
        }
    }
}
