/*
 * Deducts an amount through the Velvinia HTTP API. An access token is first taken from the shared
 * token manager. The request data is then validated and completed in place, and wrapped as bizData
 * alongside partnerId, the token and a sequence ID. The packet is signed with the partner secret
 * and posted. Response code "10000" becomes a success carrying the returned data plus the caller's
 * userId and cardNo; every other code becomes a 500 response.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using ALROREN.Center.Comm;
using System.Net;

namespace ALROREN.Service.Handlers.Customs.Velvinia
{
    /// <summary>
    /// 金额扣款
    /// </summary>
    public class VelviniaUserPricePayHandler : HandlerBase
    {
        public VelviniaUserPricePayHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            string userId = "";
            string cardNo = "";
            string payType = "";

            //获取access_token
            VelviniaAccessToken accessToken = VelviniaAccessTokenManager.GetManager().GetAccessToken();
            // Token problems and every validation failure below are thrown out of Handle. Only
            // failures during the HTTP exchange are turned into a response.
            if(accessToken == null)
                throw new Exception("无法获取Access Token");
            if(!accessToken.Success || accessToken.ErrCode != "10000")
                throw new Exception(string.IsNullOrEmpty(accessToken.ErrMsg)?"Access Token获取失败":accessToken.ErrMsg);

            // req.Data is modified in place: missing userId and cardNo become "" so they travel in
            // bizData and can be echoed back in the success response.
            if (req.Data["userId"] == null)
                req.Data["userId"] = "";
            else
                userId = req.Data["userId"].ToString();

            if (req.Data["cardNo"] == null)
                req.Data["cardNo"] = "";
            else
                cardNo = req.Data["cardNo"].ToString();

            //食堂ID，此处是“企业+食堂”统一编码
            if (req.Data["diningHallId"] == null || req.Data["diningHallId"].ToString() == "")
                throw new Exception("食堂ID为空");

            //收银员编号，不传默认为null
            if (req.Data["cashierId"] == null)
                req.Data["cashierId"] = "";
            //设备编号，不传默认为null
            if (req.Data["deviceNo"] == null)
                req.Data["deviceNo"] = "";
            //消费金额，最大值99999.99，单位元（不能超过4位整数和2位小数）
            if(req.Data["price"] == null || req.Data["price"].ToString() == "")
                throw new Exception("金额为空");
            //消费时间，不传默认服务器时间
            if (req.Data["payTime"] == null || req.Data["payTime"].ToString() == "")
                req.Data["payTime"] = DateUtil.CreateLocalTimestamp().ToString();
            //支付类型：1-读卡支付，此时userId和cardNo必填其中一个；2-人脸支付，此时userId必填
            if (req.Data["payType"] == null || req.Data["payType"].ToString() == "")
                throw new Exception("支付类型为空");
            // Type "1" (card) needs userId or cardNo; type "2" (face) needs userId. For example,
            // type 2 with only a cardNo throws.
            payType = req.Data["payType"].ToString();
            if (payType != "1" && payType != "2")
                throw new Exception("支付类型无效");
            if(payType == "1" && string.IsNullOrEmpty(userId) && string.IsNullOrEmpty(cardNo))
                throw new Exception("支付类型为卡号时用户唯一ID和卡号必填其中一个");
            if(payType == "2" && string.IsNullOrEmpty(userId))
                throw new Exception("支付类型为人脸时用户唯一ID必填");

            JObject packetData = new JObject();
            packetData["partnerId"] = VelviniaUtil.PartnerId;
            packetData["accessToken"] = accessToken.Data.Token;
            packetData["bizData"] = req.Data;
            // The sequence ID is the timestamp text followed directly by ConfigUtil.SeqNo.
            packetData["seqId"] = string.Format("{0}{1}", DateUtil.CreateTimestamp(), ConfigUtil.SeqNo);

            //生成签名
            string postSign = VelviniaUtil.GenerateSign(VelviniaUtil.PartnerSecret, packetData);

            //向接口请求
            ResJsonPacket resJp = new ResJsonPacket();
            try
            {
                // The sign was computed from packetData before this point, so packetData must not
                // change between signing and serialising.
                string postHeaderStr = packetData.ToString(Newtonsoft.Json.Formatting.None);
                // A deep copy is logged with the token masked; the posted string still carries the
                // real token.
                JObject logData = (JObject)packetData.DeepClone();
                logData["accessToken"] = "******";
                Logger.GetRoot().Info(string.Format("准备金额扣款：{0}", logData.ToString(Newtonsoft.Json.Formatting.None)));
                //发送http请求
                HttpWebResponse resResponse = VelviniaUtil.CreatePostHttpResponse(VelviniaUtil.UserPricePayUrl, postHeaderStr,
                    postSign, VelviniaUtil.UserPricePayTimeOut);
                //解析响应
                String strResponse = HttpHelper.GetResponseString(resResponse);
                Logger.GetRoot().Info("金额扣款应答：" + strResponse); 
                //解析
                JObject jsonObject = JObject.Parse(strResponse);

                // The code is compared as text. A response with no "code" field throws here and
                // ends up in the catch as a 500.
                if (jsonObject["code"].ToString() == "10000")
                {
                    resJp.Data = jsonObject["data"];
                    resJp.Data["userId"] = req.Data["userId"];
                    resJp.Data["cardNo"] = req.Data["cardNo"];
                    resJp.Code = 200;
                    resJp.Status = true;
                    resJp.Message = "成功";
                }
                else
                {
                    // The token is refreshed for later calls only; this request still fails with
                    // 500 and the service's msg.
                    if (jsonObject["code"].ToString() == "90002") ////AccessToken过期或无效时，要重新获取
                    {
                        VelviniaAccessTokenManager.GetManager().Refresh();
                    }
                    resJp.Code = 500;
                    resJp.Status = false;
                    resJp.Message = jsonObject["msg"].ToString();
                }
            }
            catch (Exception e)
            {
                // Network, parsing and missing-field errors all become a 500 response carrying the
                // exception message.
                Logger.GetRoot().Error("金额扣款时出现错误。", e);
                resJp.Code = 500;
                resJp.Status = false;
                resJp.Message = e.Message;
            }

            return resJp;
        }
    }
}
