using tordenia.os.Util;

namespace tordenia.os.Custom.JalneRel
{
    /// <summary>
    /// 客户 jalnerel 的预约系统: POST JSON 到 {jalnerel.server.url}/car/inout
    /// </summary>
    public class JalneRelService
    {
        /// <summary>
        /// 通知车牌识别结果
        /// </summary>
        public ResResult NoticeCarInOut(ParkInOutInfo parkInOutInfo)
        {
            return PartnerCall.Post("jalnerel.server.url", "/car/inout", parkInOutInfo);
        }
    }
}
