using tordenia.os.Util;

namespace tordenia.os.Custom.Baidu
{
    /// <summary>
    /// 百度地图停车服务: POST JSON 到 {baidumap.server.url}/parkLot/status，签名 sign = MD5(partnerId + parkingId + sk)
    /// </summary>
    public class BaiduMapService
    {
        /// <summary>
        /// 推送停车位占用信息
        /// </summary>
        public ResResult PushParkLotStatus(string partnerId, string sk, string parkingId, BaiduParkLotStatus status)
        {
            return PartnerCall.Post("baidumap.server.url", "/parkLot/status", new
            {
                partnerId,
                parkingId,
                sign = HttpJson.Md5(partnerId + parkingId + sk),
                space = status
            });
        }
    }
}
