/*
 * Sends one SMS with the request's phone number and message text through the sender that SmsUtil
 * returns for 0. The title, notice unit and template id come from the illegalevent.sms
 * configuration keys.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Comm.Sms;

namespace ALROREN.Service.Handlers.Customs.Gartelor
{
    /// <summary>
    /// 短信直接发送
    /// </summary>
    public class GartelorDirectSendSMSsHandler : HandlerBase
    {
        /// <summary>
        /// 初始化短信直接发送的新实例
        /// </summary>
        /// <param name="config">配置信息</param>
        public GartelorDirectSendSMSsHandler(Configurations.ServiceItemElement config)
            : base(config)
        {

        }

        /// <summary>
        /// 处理请求信息
        /// </summary>
        /// <param name="req">请求数据包</param>
        /// <returns>响应数据包</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket resPack = new ResJsonPacket();
            resPack.Code = 200;
            resPack.Status = true;

            // Missing phone or message throw outside the try block, so they propagate instead of
            // becoming a 500 response.
            if (req.Data["phone"] == null || req.Data["phone"].ToString() == "")
            {
                throw new Exception("手机号码为空");
            }       
            string phone =req.Data["phone"].ToString();

            //短信内容数据
            if (req.Data["message"] == null || req.Data["message"].ToString() == "")
            {
                throw new Exception("短信内容为空");
            }           
            string msg = req.Data["message"].ToString();

            try
            {
                SmsModel sms = new SmsModel();
                // The configuration values are read on every request, not cached.
                sms.Title = ALROREN.Center.Comm.ConfigUtil.Get("illegalevent.sms.title");
                sms.Content = msg;
                sms.Mobile = phone;
                sms.NoticeUnit = ALROREN.Center.Comm.ConfigUtil.Get("illegalevent.sms.noticeUnit");
                sms.TemplateId = ALROREN.Center.Comm.ConfigUtil.Get("illegalevent.sms.templateId");
                SmsSender smsSender = SmsUtil.GetSmsSender(0);
                // On success the response is replaced entirely by the sender's result, so the
                // 200/true defaults set above are not what gets returned.
                resPack = smsSender.SendSms(sms);
            }
            catch (Exception exp)
            {
                ALROREN.Center.Comm.Logger.GetRoot().Error("发送短信失败时出现错误。", exp);
                // If sending throws, the original response object is turned into a failure that
                // carries the exception message.
                resPack.Code = 500;
                resPack.Status = false;
                resPack.Message = exp.Message;
            }

            return resPack;
        }
    }
}
