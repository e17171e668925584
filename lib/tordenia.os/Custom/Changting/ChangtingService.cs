/*
 * Reports vehicle entries and exit payments to the Changting platform through PartnerCall.Post.
 */
using System;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;

namespace tordenia.os.Custom.Changting
{
    /// <summary>
    /// 客户 changting 的平台: POST JSON 到 {changting.server.url}/park/in、/park/pay
    /// </summary>
    public class ChangtingService
    {
        /// <summary>
        /// 上传入场
        /// </summary>
        public ResResult UploadParkIn(string licensePlate, string parkNo, DateTime inDate)
        {
            // inDate is sent as yyyy-MM-dd HH:mm:ss text.
            return PartnerCall.Post("changting.server.url", "/park/in", new { licensePlate, parkNo, inDate = inDate.ToString("yyyy-MM-dd HH:mm:ss") });
        }

        /// <summary>
        /// 上传出场缴费 (订单号、金额与操作员)
        /// </summary>
        public ResResult UploadParkInOut(string orderNo, decimal amount, string operatorNo)
        {
            // Posts the payment to /park/pay; amount is sent as a decimal number, not as text.
            return PartnerCall.Post("changting.server.url", "/park/pay", new { orderNo, amount, operatorNo });
        }
    }
}
