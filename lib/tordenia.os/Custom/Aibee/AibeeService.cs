/*
 * Wraps two uploads to the Aibee platform. Each passes a setting key, a path and an anonymous body
 * to PartnerCall.Post and returns its ResResult.
 */
using System;
using tordenia.os.Util;

namespace tordenia.os.Custom.Aibee
{
    /// <summary>
    /// 爱泊车 (Aibee) 平台: POST JSON 到 {aibee.server.url}/parkLot/status、/park/inout
    /// </summary>
    public class AibeeService
    {
        /// <summary>
        /// 上传车位状态变化
        /// </summary>
        public ResResult UploadParkLotStatus(string from, string parkCode, string floorName, string parkLotName, int status,
            string licensePlate, string imgUrl, DateTime updateDate)
        {
            // updateDate is sent under the name updateTime as 24-hour yyyy-MM-dd HH:mm:ss text
            // with no time-zone information; the other arguments go unchanged.
            return PartnerCall.Post("aibee.server.url", "/parkLot/status", new
            {
                from,
                parkCode,
                floorName,
                parkLotName,
                status,
                licensePlate,
                imgUrl,
                updateTime = updateDate.ToString("yyyy-MM-dd HH:mm:ss")
            });
        }

        /// <summary>
        /// 上传车辆进出场 (inOut: 0 入场，1 出场)
        /// </summary>
        public ResResult UploadParkInOut(string licensePlate, string imgUrl, DateTime time, int inOut)
        {
            // time is sent as yyyy-MM-dd HH:mm:ss text; inOut is passed through without a check
            // here.
            return PartnerCall.Post("aibee.server.url", "/park/inout", new
            {
                licensePlate,
                imgUrl,
                time = time.ToString("yyyy-MM-dd HH:mm:ss"),
                inOut
            });
        }
    }
}
