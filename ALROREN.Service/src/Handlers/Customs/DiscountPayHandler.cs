/*
 * Forwards a parking discount deduction for a plate to an external HTTP service. Handle copies the
 * plate, capture time, duration and fee from the request data into a DiscountRequest. DiscountPay
 * then obtains a token, posts the fields as a form and deserializes the JSON reply. Invalid input
 * returns a 500 packet, except missing Data, which throws. Only a reply with success true and code
 * 1 gives code 200; any other reply, or an exception, gives 500 with a message.
 */
using ALROREN.Center.Comm;
using ALROREN.Park.Ralleren;
using ALROREN.Park.Charge;
using ALROREN.Service.Configurations;
using tordenia.os.Util;
using ALROREN.Center.Comm.Packets;
using System;
using System.Net;
using System.Text;

namespace ALROREN.Service.Handlers.Customs
{
    public class DiscountPayHandler : HandlerBase
    {
        private static RallerenTokenResult _rallerenToken;

        public DiscountPayHandler(ServiceItemElement config)
            : base(config)
        {
            if (_rallerenToken == null)
            {
                _rallerenToken = new RallerenTokenResult();
                _rallerenToken.Data = new TokenData();
            }
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket resJsonPacket = new ResJsonPacket();
            DiscountRequest rallerenReq = new DiscountRequest();
            int duration = 0;
            int fee = 0;

            #region 前置条件判断

            // The capture time is parsed as a local date and converted to UTC. It becomes Unix
            // seconds by subtracting the ticks of the Unix epoch and dividing by 10,000,000 ticks
            // per second.
            if (req.Data == null)
                throw new Exception("请求参数为空");
            //車牌号
            if (req.Data["plate"] != null && req.Data["plate"].ToString() != "")
                rallerenReq.plate = req.Data["plate"].ToString();
            else
                return new ResJsonPacket(false, 500, "车牌不能为空");

            //抓拍时间戳
            if (req.Data["timestamp"] != null && req.Data["timestamp"].ToString() != "")
                rallerenReq.timestamp = (ulong)((Convert.ToDateTime(req.Data["timestamp"].ToString()).ToUniversalTime().Ticks - 621355968000000000L) / 10000000);
            else
                return new ResJsonPacket(false, 500, "抓拍时间戳不能为空");
            //总停车时长   单位分钟
            if (req.Data["duration"] == null || String.IsNullOrEmpty(req.Data["duration"].ToString()) || !Int32.TryParse(req.Data["duration"].ToString(), out duration))
                return new ResJsonPacket(false, 500, "停车时长不能为空或者无效");
            rallerenReq.duration = (uint)duration;
            // 缴费金额
            if (req.Data["fee"] == null || String.IsNullOrEmpty(req.Data["fee"].ToString()) || !Int32.TryParse(req.Data["fee"].ToString(), out fee))
                return new ResJsonPacket(false, 500, "缴费金额不能为空或者无效");
            rallerenReq.fee = (uint)fee;
            
            #endregion

            try
            {
                var discountPayRes = DiscountPay(rallerenReq);
                // A discount counts as applied only when success is set and code is 1; otherwise
                // the service's own message is passed back.
                if (discountPayRes.success && discountPayRes.code == 1)
                {
                    resJsonPacket.Code = 200;
                    resJsonPacket.Status = true;
                }
                else
                {
                    resJsonPacket.Code = 500;
                    resJsonPacket.Status = false;
                    resJsonPacket.Message = discountPayRes.message;
                }
            }
            catch (Exception ex)
            {
                // Reached only by exceptions that DiscountPay lets escape, since it turns its own
                // request and parse failures into a DiscountResponse.
                resJsonPacket.Code = 500;
                resJsonPacket.Status = false;
                resJsonPacket.Message = ex.Message;
            }
            return resJsonPacket;
        }

        /// <summary>
        /// Failures after the token step are logged and returned as a DiscountResponse with success
        /// false, not thrown.
        /// </summary>
        private DiscountResponse DiscountPay(DiscountRequest model)
        {
            DiscountResponse result;
            HttpWebResponse response = null;
            //获取凭证
            var tokeninfo = RallerenUtil.GetToken();
            // A token is required before posting; without success and code 1 the request is
            // abandoned and the token service's message is appended.
            if (tokeninfo.success && tokeninfo.code == 1)
            {
                model.token = tokeninfo.data.Token;
            }
            else
            {
                return new DiscountResponse(false, "CMPark申请优惠抵扣失败" + tokeninfo.message);
            }
            try
            {
                string url = tordenia.os.Util.Config.Get("RalleRen.Discount.Pay");
                // The plate is URL-encoded as UTF-8 so characters outside ASCII survive form
                // encoding; the numeric fields need no encoding.
                string data = String.Format("token={0}&plate={1}&timestamp={2}&duration={3}&fee={4}",
                    model.token,
                    ALROREN.Center.Comm.HttpHelper.UrlEncode(model.plate, Encoding.UTF8),
                    model.timestamp,
                    model.duration,
                    model.fee
                    );  //需要post的数据,格式要正确
                // The logged copy masks the token as ***; an empty token is left as is, because
                // Replace rejects an empty search string.
                string logData = String.IsNullOrEmpty(model.token) ? data : data.Replace(model.token, "***");
                tordenia.os.Util.Logger.GetRoot().Info(string.Format("CMPark申请优惠抵扣，URL；{0} ----- data：{1}", url, logData));
                // Posts as a form with a 10,000 ms timeout.
                response = ALROREN.Center.Comm.HttpHelper.CreatePostHttpResponse(url, data, 10 * 1000, "application/x-www-form-urlencoded", null, null, null, null);

            }
            catch (WebException ex)
            {
                // WebException and other exceptions are handled the same way: each yields a
                // failure response carrying the exception text.
                tordenia.os.Util.Logger.GetRoot().Error("CMPark申请优惠抵扣失败", ex);
                return new DiscountResponse(false, "CMPark申请优惠抵扣失败" + ex.Message);
            }
            catch (Exception ex)
            {
                tordenia.os.Util.Logger.GetRoot().Error("CMPark申请优惠抵扣失败", ex);
                return new DiscountResponse(false, "CMPark申请优惠抵扣失败" + ex.Message);
            }
            try
            {
                // The raw reply is logged before parsing, so a body that fails to deserialize can
                // still be inspected.
                var mystr = tordenia.os.Util.HttpHelper.GetResponseString(response);
                tordenia.os.Util.Logger.GetRoot().Info("CMPark申请优惠抵扣返回数据：\r\n" + mystr);
                result = tordenia.os.Util.ObjectFactory.JsonDeserialize<DiscountResponse>(mystr);
            }
            catch (Exception ex)
            {
                tordenia.os.Util.Logger.GetRoot().Error("CMPark申请优惠抵扣失败", ex);
                return new DiscountResponse(false, "CMPark申请优惠抵扣失败" + ex.Message);
            }
            return result;
        }


    }
}
