/*
 * Turns one card record, supplied as a string-keyed dictionary, into a JSON object for the
 * handler's response. When the record asks for it, a dynamic QR code is fetched from the shake web
 * service and added to the output.
 */
using System;
using System.Collections.Generic;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using TordeNia.CardSystem.Server.Util;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSProxy.ShakeWebService;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Handlers.Customs {
    /// <summary>
    /// 获取所有卡片信息
    /// </summary>
    public class AcssCardsGetHandler : DefaultHandler {
        public AcssCardsGetHandler(ServiceItemElement config) : base(config)
        {
        }

        /// <summary>
        /// Returns null for any item that is not an IDictionary&lt;string, object&gt;. Otherwise
        /// every entry is copied as a string value, except that null entries stay JSON null.
        /// </summary>
        protected override JObject ConvertTo(object item) {
            IDictionary<string, object> dic = item as IDictionary<string, object>;
            if (dic == null)
                return null;
            JObject json = new JObject();
            foreach (var kvp in dic) {
                if (kvp.Value == null)
                    json[kvp.Key] = null;
                else if (kvp.Value is DateTime)
                    json[kvp.Key] = ((DateTime)kvp.Value).ToString("yyyy-MM-dd HH:mm:ss");
                else if (kvp.Value is byte[])
                    json[kvp.Key] = Convert.ToBase64String((byte[])kvp.Value);
                else
                    json[kvp.Key] = kvp.Value.ToString();
            }
            dynamic card = item;
            if (card.IncludeQrcode != null && card.IncludeQrcode == "true" && card.NumNo != null && card.NumNo != "") {
                ShakeSoapClient ws = WSProxyFactory.GetShakeWebService();
                string rs = ws.GetDynamicQRCode(card.NumNo);
                JObject robj = JObject.Parse(rs);
                if (robj["Result"].ToString() == "1") {
                    // Data holds JSON text, so it is parsed a second time before its three fields
                    // are added.
                    JObject m = JObject.Parse(robj["Data"].ToString());
                    json["Qrcode"] = m["qrcode"].ToString();
                    json["QrcodeValidTime"] = m["validTime"].ToString();
                    json["QrcodeExpiryDate"] = m["qrcodeExpiryDate"].ToString();
                }
                else {
                    Logger.GetRoot().Error(string.Format("无法为卡片{0}获取卡片二维码：{1}", card.NumNo, robj["Desc"].ToString()));
                    // Throwing makes the whole card fail instead of returning it without a QR
                    // code.
                    throw new Exception(robj["Desc"].ToString());
                }
            }
            return json;
        }
    }
}
