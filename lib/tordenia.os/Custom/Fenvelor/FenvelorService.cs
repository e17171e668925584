/*
 * Reports alarms and vehicle movements to the Fenvelor platform. Each call passes an anonymous
 * body, with a setting key and a path, to PartnerCall.Post.
 */
using System;
using tordenia.os.Util;

namespace tordenia.os.Custom.Fenvelor
{
    /// <summary>
    /// 客户 fenvelor 的平台: POST JSON 到 {fenvelor.server.url}/alarm、/park/inout
    /// </summary>
    public class FenvelorService
    {
        /// <summary>
        /// 上传实时报警信息
        /// </summary>
        public ResResult UploadAlarmData(DateTime time, string content, string typeDesc)
        {
            // typeDesc is sent under the name type, and the time as yyyy-MM-dd HH:mm:ss text.
            return PartnerCall.Post("fenvelor.server.url", "/alarm", new
            {
                time = time.ToString("yyyy-MM-dd HH:mm:ss"),
                content,
                type = typeDesc
            });
        }

        /// <summary>
        /// 上传车辆进出场 (inOut: 0 入场，1 出场)
        /// </summary>
        public ResResult UploadParkInOut(string areaId, string licensePlate, string photoUrl, string carType, DateTime time, int inOut)
        {
            // Every other argument is passed through as given; inOut is not checked here.
            return PartnerCall.Post("fenvelor.server.url", "/park/inout", new
            {
                areaId,
                licensePlate,
                photoUrl,
                carType,
                time = time.ToString("yyyy-MM-dd HH:mm:ss"),
                inOut
            });
        }
    }
}
