/*
 * Charges a canteen payment from an employee's scanned QR code through the Velvinia HTTP API. It
 * first gets an access token from the shared VelviniaAccessTokenManager, then validates the
 * request data, fills in defaults, wraps the data in a signed envelope and posts it. Token and
 * validation problems throw to the caller, while errors during the HTTP exchange or response
 * parsing are logged and returned as Code 500. A response code of "90002" makes the manager
 * refresh its token so a later call can use a new one, but the current call still fails.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs.Velvinia
{
    /// <summary>
    /// 二维码扣款
    /// </summary>
    public class VelviniaUserQRCodePayHandler : HandlerBase
    {
        public VelviniaUserQRCodePayHandler(ServiceItemElement config)
            : base(config)
        {
        }
        public override JsonPacket Handle(JsonPacket req)
        {
            VelviniaAccessToken accessToken = VelviniaAccessTokenManager.GetManager().GetAccessToken();
            if (accessToken == null)
            {
                throw new Exception("无法获取Access Token");
            }
            // A token is usable only when Success is true and ErrCode is exactly "10000"; ErrMsg
            // becomes the exception text when it is present.
            if (!accessToken.Success || accessToken.ErrCode!="10000")
            {
                throw new Exception(string.IsNullOrEmpty(accessToken.ErrMsg) ? "Access Token获取失败" : accessToken.ErrMsg);

            }
            if (req.Data["QRcode"] == null || req.Data["QRcode"].ToString() == "")
            {
                throw new Exception("员工二维码为空");
            }
            if (req.Data["diningHallId"] == null || req.Data["diningHallId"].ToString() == "")
            {
                throw new Exception("食堂ID为空");
            }
            // cashierId, payType and payTime are optional. Their defaults ("", "1", a local
            // timestamp) are written back into req.Data, which becomes bizData below, so the
            // defaults are part of what is sent and signed.
            if (req.Data["cashierId"] == null )
            {
                req.Data["cashierId"] = "";
            }
            if (req.Data["price"] == null || req.Data["price"].ToString() == "")
            {
                throw new Exception("金额为空");
            }
            if (req.Data["payType"] == null || req.Data["payType"].ToString() == "")
            {
                req.Data["payType"] = "1";
            }
            if (req.Data["payTime"] == null || req.Data["payTime"].ToString() == "")
            {
                req.Data["payTime"] = DateUtil.CreateLocalTimestamp().ToString();
            }
            JObject data = new JObject();
            data["partnerId"] = VelviniaUtil.PartnerId;
            data["accessToken"] = accessToken.Data.Token;
            data["bizData"] = req.Data;
            // seqId joins a timestamp with ConfigUtil.SeqNo. The sign is computed over the whole
            // envelope, so changing data after GenerateSign would make the posted content differ
            // from what was signed.
            data["seqId"] = string.Format("{0}{1}", DateUtil.CreateTimestamp(), ConfigUtil.SeqNo);
            string sign = VelviniaUtil.GenerateSign(VelviniaUtil.PartnerSecret, data);
            ResJsonPacket ret = new ResJsonPacket();
            try
            {
                  string content = data.ToString(Newtonsoft.Json.Formatting.None);
                  // Only bizData is logged, not the envelope carrying the access token.
                  Logger.GetRoot().Info(string.Format("准备二维码扣款：{0}", req.Data.ToString(Newtonsoft.Json.Formatting.None)));

                  var Ret = VelviniaUtil.CreatePostHttpResponse(VelviniaUtil.UserQRCodePayUrl, content, sign, VelviniaUtil.UserQRCodePayTimeOut);
                  string respContent = HttpHelper.GetResponseString(Ret);
               
                Logger.GetRoot().Info("二维码扣款应答：" + respContent);
                
                JObject obj = JObject.Parse(respContent);
                // On code "10000" the response's data object becomes ret.Data, with the request's
                // QRcode added to it.
                if (obj["code"].ToString() == "10000")
                {
                    ret.Data = obj["data"];
                    ret.Data["QRcode"] = req.Data["QRcode"];
                    ret.Code = 200;
                    ret.Status = true;
                    ret.Message = "成功";

                }
                else
                {
                    // "90002" triggers a token refresh; like every other non-success code, it
                    // still returns Code 500 with the response's msg.
                    if (obj["code"].ToString() == "90002")
                    {
                        VelviniaAccessTokenManager.GetManager().Refresh();
                    }
                    ret.Code = 500;
                    ret.Status = false;
                    ret.Message = obj["msg"].ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("二维码扣款时出现错误。", ex);
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
            }

            return ret;
        }
    }
}
