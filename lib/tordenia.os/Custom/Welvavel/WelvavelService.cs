using tordenia.os.Util;

namespace tordenia.os.Custom.Welvavel
{
    /// <summary>
    /// Aibee (Welvavel) 联通服务器: POST JSON 到 {welvavel.server.url}/qrcode/scan/notice
    /// </summary>
    public class WelvavelService
    {
        /// <summary>
        /// 通知服务器: 设备上扫了预约缴费二维码
        /// </summary>
        public ResResult NoticeQrcodeScan(string noticeDeviceId)
        {
            return PartnerCall.Post("welvavel.server.url", "/qrcode/scan/notice", new { deviceId = noticeDeviceId });
        }
    }
}
