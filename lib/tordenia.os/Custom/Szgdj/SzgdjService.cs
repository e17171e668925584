using System;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;

namespace tordenia.os.Custom.Szgdj
{
    /// <summary>
    /// 客户 szgdj 的平台: POST JSON 到 {szgdj.server.url}/park/inout
    /// </summary>
    public class SzgdjService
    {
        /// <summary>
        /// 上传车辆进出场 (inOut: 0 入场，1 出场)
        /// </summary>
        public ResResult UploadParkInOut(string areaCode, string licensePlate, string imgUrl, string parkingType, DateTime time, int inOut)
        {
            return PartnerCall.Post("szgdj.server.url", "/park/inout", new { areaCode, licensePlate, imgUrl, parkingType, time = time.ToString("yyyy-MM-dd HH:mm:ss"), inOut });
        }
    }
}
