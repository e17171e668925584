using System;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;

namespace tordenia.os.Custom.Norvolia
{
    /// <summary>
    /// 客户 norvolia 的平台: POST JSON 到 {norvolia.server.url}/records
    /// </summary>
    public class NorvoliaService
    {
        /// <summary>
        /// 上传人员车辆进出记录 (type: 1 入场，2 出场)
        /// </summary>
        public ResResult UploadRecords(string videoCtrlNo, string username, string idNumber, int type, DateTime time, int count)
        {
            return PartnerCall.Post("norvolia.server.url", "/records", new { videoCtrlNo, username, idNumber, type, time = time.ToString("yyyy-MM-dd HH:mm:ss"), count });
        }
    }
}
