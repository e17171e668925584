/*
 * Posts one SMS as JSON to the gateway address and turns the gateway's reply into a ResJsonPacket.
 * The reply must be a JSON object, and success means its code, read as text, equals "0".
 */
using System;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm.Sms
{
    /// <summary>
    /// 短信网关客户端: 以 JSON {mobile, title, content, noticeUnit, templateId} POST 到网关地址，
    /// 网关应答 {code, msg}，code 为 0 时发送成功
    /// </summary>
    public class SmsSender
    {
        private readonly string _address;

        /// <param name="address">短信网关地址</param>
        public SmsSender(string address)
        {
            _address = address;
        }

        /// <summary>
        /// 发送短信; 网关拒绝时为 500 与网关的说明
        /// </summary>
        public ResJsonPacket SendSms(SmsModel sms)
        {
            // Checked on each send and not in the constructor, so a sender without an address can
            // be created but fails on first use.
            if (string.IsNullOrWhiteSpace(_address))
            {
                throw new Exception("短信网关地址未配置");
            }
            string body = JsonConvert.SerializeObject(new
            {
                mobile = sms.Mobile,
                title = sms.Title,
                content = sms.Content,
                noticeUnit = sms.NoticeUnit,
                templateId = sms.TemplateId
            });
            JObject reply = JObject.Parse(HttpHelper.CreatePostHttpResponse2(_address, body, 10000));
            if (reply["code"] != null && reply["code"].ToString() == "0")
            {
                return new ResJsonPacket(true, 200);
            }
            // Any other code, or none at all, gives 500 with the gateway's msg or a default text.
            return new ResJsonPacket(false, 500, reply["msg"] == null ? "短信发送失败" : reply["msg"].ToString());
        }
    }
}
