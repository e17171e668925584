/*
 * Uploads a vehicle entry to the zuolin platform through PartnerCall, which handles the address
 * lookup and maps the reply into a ResResult.
 */
using System;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;

namespace tordenia.os.Custom.Zuolin
{
    /// <summary>
    /// 左邻右舍 (客户 zuolin) 的平台: POST JSON 到 {zuolin.server.url}/park/in，签名 sign = MD5(appKey + requestId + privateKey)
    /// </summary>
    public class ZuolinService
    {
        /// <summary>
        /// 上传入场
        /// </summary>
        public ResResult UploadParkInOut(string appKey, string privateKey, int merchantId, string partnerId, string requestId, string cardInId,
            string carId, int carType, int cardType, DateTime inDate, int interiorCarType, string lanewayNo)
        {
            // Only appKey, requestId and privateKey go into the sign, joined in that order with no
            // separator. privateKey itself is not sent, and inDate is written as yyyy-MM-dd
            // HH:mm:ss.
            return PartnerCall.Post("zuolin.server.url", "/park/in", new
            {
                appKey, merchantId, partnerId, requestId, cardInId, carId, carType, cardType,
                inDate = inDate.ToString("yyyy-MM-dd HH:mm:ss"), interiorCarType, lanewayNo,
                sign = HttpJson.Md5(appKey + requestId + privateKey)
            });
        }
    }
}
