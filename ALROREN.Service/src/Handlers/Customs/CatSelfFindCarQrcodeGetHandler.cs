/*
 * Fetches a self-service find-car QR code for one device from CAToneParkWebService and returns it
 * under data.qrcode. The deviceId field must be present and parse as an int, and the park ID comes
 * from the CatAreaID app setting. On a zero ErrCode the service's ErrMsg field carries the QR code
 * content itself. Any other code, or any exception, gives a failed 500 response carrying the
 * message.
 */
namespace ALROREN.Service.Handlers.Customs
{
    using System;
    using ALROREN.Service.Configurations;
    using ALROREN.Center.Comm;
    using ALROREN.Center.Comm.Packets;
    using ALROREN.Center.WSModel;
    using ALROREN.Center.WSProxy;
    using System.Configuration;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 自助寻车二维码获取
    /// </summary>
    public class CatSelfFindCarQrcodeGetHandler : HandlerBase
    {
        public CatSelfFindCarQrcodeGetHandler(ServiceItemElement config) : base(config) { }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket res = new ResJsonPacket();
            int deviceId = 0;

            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            // An absent or empty deviceId and a non-numeric deviceId get separate messages; the
            // value 0 parses and is accepted.
            if (req.Data["deviceId"] != null && !string.IsNullOrEmpty(req.Data["deviceId"].ToString()))
            {
                if (!int.TryParse(req.Data["deviceId"].ToString(), out deviceId))
                {
                    return new ResJsonPacket(false, 500, "设备ID无效");
                }
            }
            else
            {
                return new ResJsonPacket(false, 500, "设备ID不能为空");
            }

            try
            {
                // Because the setting is read inside the try, a missing or non-numeric CatAreaID
                // becomes a 500 response instead of an exception.
                int parkId = int.Parse(ConfigurationManager.AppSettings["CatAreaID"].ToString());
                // 获取二维码
                Logger.GetRoot().Debug("正在从车安通获取自助寻车二维码: " + deviceId);
                CAToneParkWebService cp = WSProxyFactory.GetCAToneParkWebService();

                ResResult rr = cp.GetSelfFindCarQrcode(parkId, deviceId);
                Logger.GetRoot().Debug("从车安通获取自助寻车二维码: " + rr.ErrMsg);
                // On success ErrMsg holds the payload, not an error text, so the debug log above
                // records the QR code content.
                if (rr.ErrCode == 0)
                {
                    JObject joQrcode = new JObject();
                    joQrcode["qrcode"] = rr.ErrMsg; // string
                    res.Data = joQrcode;
                    res.Code = 200;
                    res.Status = true;
                }
                else
                {
                    res.Code = 500;
                    res.Status = false;
                    res.Message = rr.ErrMsg;
                }
            }
            catch (Exception ex)
            {
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }

            return res;
        }
    }
}
