/*
 * Uploads a vehicle exit to the selrevan platform through PartnerCall, which handles the address
 * lookup and maps the reply into a ResResult.
 */
using System;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;

namespace tordenia.os.Custom.Selrevan
{
    /// <summary>
    /// 客户 selrevan 的平台: POST JSON 到 {selrevan.server.url}/park/out，签名 sign = MD5(appId + requestSn + secretKey)
    /// </summary>
    public class SelrevanService
    {
        /// <summary>
        /// 上传出场
        /// </summary>
        public ResResult UploadParkInOut(string appId, string secretKey, int merchantId, string parkingNumber, string requestSn, string platformRecordId,
            string carNo, int ticketType, int isClose, DateTime outTime, int tempCarFlag, string outPort)
        {
            // Only appId, requestSn and secretKey go into the sign, joined in that order with no
            // separator. The other fields are not covered by it, secretKey itself is not sent, and
            // outTime is written as yyyy-MM-dd HH:mm:ss.
            return PartnerCall.Post("selrevan.server.url", "/park/out", new
            {
                appId, merchantId, parkingNumber, requestSn, platformRecordId, carNo, ticketType, isClose,
                outTime = outTime.ToString("yyyy-MM-dd HH:mm:ss"), tempCarFlag, outPort,
                sign = HttpJson.Md5(appId + requestSn + secretKey)
            });
        }
    }
}
