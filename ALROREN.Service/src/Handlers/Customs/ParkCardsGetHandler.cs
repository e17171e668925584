/*
 * Turns one card record, a string-keyed dictionary, into a JSON object for output. Each entry is
 * copied, with dates formatted, byte arrays Base64-encoded and other values stringified. The
 * record's request flags can then add a used-berth count from the card service, or a dynamic QR
 * code from the shake web service, which throws if the service reports failure.
 */
using System;
using System.Collections.Generic;
using ALROREN.Pub;
using Newtonsoft.Json.Linq;
using ALROREN.Pub.Card;
using ALROREN.Center.WSModel;
using ALROREN.Center.Comm;
using ALROREN.Center.WSProxy.ShakeWebService;
using ALROREN.Center.WSProxy;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 获取卡片信息处理器
    /// </summary>
    public class ParkCardsGetHandler : DefaultHandler
    {
        /// <summary>
        /// Resolved once in the constructor and used only for the used-berth count.
        /// </summary>
        private ICardService _cardService = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="config"></param>
        public ParkCardsGetHandler(Configurations.ServiceItemElement config)
            : base(config)
        {
            PubFactory pf = new PubFactory();
            _cardService = pf.GetService<ICardService>();
        }

        /// <summary>
        /// 显示数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override JObject ConvertTo(object item)
        {
            IDictionary<string, object> dict = item as IDictionary<string, object>;
            // Items that are not string-keyed dictionaries yield null instead of an object.
            if (dict == null) return null;

            JObject returnObj = new JObject();
            foreach (KeyValuePair<string, object> kvp in dict)
            {
                if (kvp.Value == null)
                {
                    returnObj[kvp.Key] = null;
                }
                else if (kvp.Value is DateTime)
                {
                    // A fixed 24-hour format with no time zone or milliseconds.
                    returnObj[kvp.Key] = ((DateTime)kvp.Value).ToString("yyyy-MM-dd HH:mm:ss");
                }
                else if (kvp.Value is byte[])
                {
                    returnObj[kvp.Key] = Convert.ToBase64String((byte[])kvp.Value);
                }
                else
                {
                    // All other values become JSON strings, so an int 5 becomes "5" and a bool
                    // true becomes "True".
                    returnObj[kvp.Key] = kvp.Value.ToString();
                }
            }

            dynamic card = item;

            //是否包含车位情况
            if (card.IncludeBerthState != null && card.IncludeBerthState == "true" && card.UserGroupID != null)
            {
                // Added only when the flag is the string "true" and a group ID is present, and the
                // count is stored as a string.
                returnObj["UsedBerthNum"] = _cardService.GetUsedBerthNum(card.UserGroupID).ToString();
            }

            // The QR code is fetched only for a non-empty card number, when FuncType is not 20 and
            // the SystemType setting is not "1".
            if (card.IncludeQrcode != null && card.IncludeQrcode == "true" && card.NumNo != null && card.NumNo != "" && card.FuncType != 20 && ConfigUtil.Get("SystemType") != "1")
            {
                //动态二维码
                ShakeSoapClient svc = WSProxyFactory.GetShakeWebService();
                string qrcodeXml = svc.GetDynamicQRCode(card.NumNo);
                // The reply's Data field holds a second JSON string, which is parsed again below.
                JObject xobj = JObject.Parse(qrcodeXml);
                if (xobj["Result"].ToString() == "1")
                {
                    JObject qrcodeObj = JObject.Parse(xobj["Data"].ToString());
                    returnObj["Qrcode"] = qrcodeObj["qrcode"].ToString();
                    returnObj["QrcodeValidTime"] = qrcodeObj["validTime"].ToString();
                    returnObj["QrcodeExpiryDate"] = qrcodeObj["qrcodeExpiryDate"].ToString();
                }
                else
                {
                    Logger.GetRoot().Error(string.Format("无法为卡片{0}获取卡片二维码：{1}", card.NumNo, xobj["Desc"].ToString()));
                    // A failure is logged with the card number, then aborts the whole conversion
                    // with the service's description.
                    throw new Exception(xobj["Desc"].ToString());
                }
            }

            return returnObj;
        }
    }
}
