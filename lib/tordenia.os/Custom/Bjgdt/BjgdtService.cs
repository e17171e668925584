using System;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;

namespace tordenia.os.Custom.Bjgdt
{
    /// <summary>
    /// 客户 bjgdt 的平台: POST JSON 到 {bjgdt.server.url}/io/record
    /// </summary>
    public class BjgdtService
    {
        /// <summary>
        /// 推送进出记录 (sourceType: 0 车辆，1 刷卡；inOut: 0 进，1 出)
        /// </summary>
        public ResResult UploadIoRecord(JObject record, int sourceType, int inOut)
        {
            return PartnerCall.Post("bjgdt.server.url", "/io/record", new { record, sourceType, inOut });
        }
    }
}
