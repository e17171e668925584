/*
 * Picks an SMS sender by platform type. Only type 0 exists, built on the sms.address setting from
 * ConfigUtil, and any other type throws NotSupportedException.
 */
using System;

namespace ALROREN.Center.Comm.Sms
{
    /// <summary>
    /// 短信发送
    /// </summary>
    public static class SmsUtil
    {
        /// <summary>
        /// 取短信发送者; 0 为默认短信网关 (appSettings sms.address)
        /// </summary>
        public static SmsSender GetSmsSender(int type)
        {
            if (type != 0)
            {
                throw new NotSupportedException(string.Format("不支持的短信平台类型{0}", type));
            }
            return new SmsSender(ConfigUtil.Get("sms.address"));
        }
    }
}
