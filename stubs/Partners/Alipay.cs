// Stand-in for the Alipay mobile-web (WAP) payment gateway rest.htm (appSettings alipay.gateway,
// tordenia.AlipayServices.AlipaySubmit): form parameters signed with MD5 (non-empty parameters but sign, sorted by
// name, key=value joined by &, then the merchant key). alipay.wap.trade.create.direct (POST) checks the trade in
// req_data and answers a request_token in res_data, signed the same way, or res_error; alipay.wap.auth.authAndExecute
// (the pay page the buyer's browser opens, GET) answers the trade's status for that token: WAIT_BUYER_PAY (not paid)
// until a test marks the order paid (POST /test/paid?orderNo=<out_trade_no>), then TRADE_SUCCESS.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;
using System.Xml.Linq;

namespace PartnersStandIn
{
    public static class Alipay
    {
        public const string Partner = "2088000000000001";
        public const string Key = "alroren-alipay-md5-key";

        /// <summary>Trades by request_token: out_trade_no.</summary>
        private static readonly ConcurrentDictionary<string, string> Trades = new ConcurrentDictionary<string, string>();

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/alipay/wappay/rest.htm"] = Gateway;
        }

        private static string Gateway(string body)
        {
            NameValueCollection form = HttpUtility.ParseQueryString(body);
            var para = form.AllKeys.Where(k => k != null).ToDictionary(k => k, k => form[k]);
            if (Text(para, "partner") != Partner)
                return Error(para, "0001", "ILLEGAL_PARTNER", "合作者身份无效");
            if (Text(para, "sign") != Sign(para))
                return Error(para, "0005", "ILLEGAL_SIGN", "签名无效");
            XElement req;
            try
            {
                req = XElement.Parse(Text(para, "req_data"));
            }
            catch (System.Xml.XmlException)
            {
                return Error(para, "0002", "ILLEGAL_ARGUMENT", "req_data 无效");
            }
            switch (Text(para, "service"))
            {
                case "alipay.wap.trade.create.direct":
                    {
                        decimal fee;
                        if ((string)req.Element("out_trade_no") == null || (string)req.Element("notify_url") == null
                            || (string)req.Element("call_back_url") == null || (string)req.Element("seller_account_name") == null)
                            return Error(para, "0002", "ILLEGAL_ARGUMENT", "交易参数不全");
                        if (!decimal.TryParse((string)req.Element("total_fee"), out fee) || fee <= 0)
                            return Error(para, "0002", "ILLEGAL_FEE", "金额无效");
                        string token = "RT" + Guid.NewGuid().ToString("N");
                        Trades[token] = (string)req.Element("out_trade_no");
                        return Reply(para, new XElement("direct_trade_create_res", new XElement("request_token", token)).ToString(SaveOptions.DisableFormatting));
                    }
                case "alipay.wap.auth.authAndExecute":
                    {
                        string orderNo;
                        if (!Trades.TryGetValue((string)req.Element("request_token") ?? "", out orderNo))
                            return Error(para, "0003", "TOKEN_INVALID", "request_token 无效");
                        bool paid = Program.Paid.ContainsKey(orderNo);
                        // The real alipay.wap.auth.authAndExecute answers the buyer's browser with
                        // Alipay's cashier page in HTML, and after payment Alipay itself calls the
                        // trade's notify_url and sends the buyer to call_back_url. This stub
                        // instead answers JSON with out_trade_no and a trade_status that depends
                        // only on whether a test has posted /test/paid for that order. It never
                        // calls notify_url or call_back_url, even after the order is marked paid.
                        return new JsonObject { ["out_trade_no"] = orderNo, ["trade_status"] = paid ? "TRADE_SUCCESS" : "WAIT_BUYER_PAY" }
                            .ToJsonString(Program.JsonOptions);
                    }
            }
            return Error(para, "0004", "ILLEGAL_SERVICE", "接口名称无效");
        }

        private static string Reply(Dictionary<string, string> req, string resData)
        {
            var para = Common(req);
            para["res_data"] = resData;
            para["sign"] = Sign(para);
            return string.Join("&", para.Select(p => p.Key + "=" + HttpUtility.UrlEncode(p.Value)));
        }

        private static string Error(Dictionary<string, string> req, string code, string subCode, string detail)
        {
            var para = Common(req);
            para["res_error"] = new XElement("err", new XElement("code", code), new XElement("sub_code", subCode),
                new XElement("msg", subCode), new XElement("detail", detail)).ToString(SaveOptions.DisableFormatting);
            return string.Join("&", para.Select(p => p.Key + "=" + HttpUtility.UrlEncode(p.Value)));
        }

        private static SortedDictionary<string, string> Common(Dictionary<string, string> req)
        {
            var para = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (string name in new[] { "partner", "req_id", "sec_id", "service", "v" })
            {
                if (Text(req, name) != "") para[name] = req[name];
            }
            return para;
        }

        private static string Sign(IDictionary<string, string> para)
        {
            string text = string.Join("&", para.Where(p => p.Key != "sign" && !string.IsNullOrEmpty(p.Value))
                .OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value)) + Key;
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        private static string Text(IDictionary<string, string> para, string name)
        {
            string value;
            return para.TryGetValue(name, out value) && value != null ? value : "";
        }
    }
}
