/*
 * Signs merchant parameters for the gateway, then either posts them from the server or renders a
 * self-submitting HTML form, and checks and unpacks the gateway's reply. Both BuildRequest
 * overloads go through SignedParameters, which filters and sorts the parameters and adds the Sign
 * result. ParseResponse runs the same Sign over the reply to verify it. The signing key, the
 * charset and the gateway query suffix all come from the shared AlipayConfig instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Linq;
using tordenia.AlipayServices.WapPay;

namespace tordenia.AlipayServices
{
    /// <summary>
    /// 支付宝网关（手机网站支付 rest.htm）的请求：参数签名、远程提交、自动提交表单的生成和网关应答的解析。
    /// 签名：除 sign 外的非空参数按名排序，以 key=value 用 &amp; 连接，后接商户密钥，取 MD5（小写十六进制）。
    /// </summary>
    public class AlipaySubmit
    {
        /// <summary>
        /// One client is shared by all posts; a reply slower than 15 seconds cancels the call with
        /// an exception.
        /// </summary>
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        /// <summary>
        /// 把签名后的参数以表单 POST 到网关，返回网关应答原文（URL 编码的 key=value&amp;...）
        /// </summary>
        /// <param name="gateway">网关地址（以 ? 结尾）</param>
        /// <param name="sParaTemp">请求参数</param>
        public static string BuildRequest(string gateway, Dictionary<string, string> sParaTemp)
        {
            AlipayConfig config = AlipayConfig.Instance();
            Encoding encoding = Encoding.GetEncoding(config.Input_charset);
            // Values are URL-encoded in the configured charset, the same one used for the body
            // bytes and the content type; names are sent as they are.
            string body = string.Join("&", SignedParameters(sParaTemp)
                .Select(p => p.Key + "=" + HttpUtility.UrlEncode(p.Value, encoding)));
            var content = new ByteArrayContent(encoding.GetBytes(body));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded") { CharSet = config.Input_charset };
            // .Result blocks until the reply arrives, and EnsureSuccessStatusCode turns any
            // non-2xx status into an exception before the body is read.
            using (HttpResponseMessage response = http.PostAsync(Action(gateway), content).Result)
            {
                response.EnsureSuccessStatusCode();
                return encoding.GetString(response.Content.ReadAsByteArrayAsync().Result);
            }
        }

        /// <summary>
        /// 生成向网关自动提交签名后参数的 HTML 表单
        /// </summary>
        /// <param name="gateway">网关地址（以 ? 结尾）</param>
        /// <param name="sParaTemp">请求参数</param>
        /// <param name="strMethod">提交方式：get 或 post</param>
        /// <param name="strButtonValue">提交按钮的文字</param>
        public static string BuildRequest(string gateway, Dictionary<string, string> sParaTemp, string strMethod, string strButtonValue)
        {
            StringBuilder html = new StringBuilder();
            html.AppendFormat("<form id='alipaysubmit' name='alipaysubmit' action='{0}' method='{1}'>",
                WebUtility.HtmlEncode(Action(gateway)), strMethod.ToLower());
            foreach (KeyValuePair<string, string> p in SignedParameters(sParaTemp))
            {
                html.AppendFormat("<input type='hidden' name='{0}' value='{1}'/>", p.Key, WebUtility.HtmlEncode(p.Value));
            }
            html.AppendFormat("<input type='submit' value='{0}' style='display:none;'></form>", WebUtility.HtmlEncode(strButtonValue));
            // The script submits the form as soon as the browser runs it; the submit button is
            // hidden.
            html.Append("<script>document.forms['alipaysubmit'].submit();</script>");
            return html.ToString();
        }

        /// <summary>
        /// 解析（已 URL 解码的）网关应答：各 key=value 项，并取出 res_data 中的 request_token。
        /// 网关返回 res_error 时以其错误抛出异常；应答签名不符时抛出异常。
        /// </summary>
        public static Dictionary<string, string> ParseResponse(string strText)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string part in strText.Split('&'))
            {
                int i = part.IndexOf('=');
                // i > 0 skips parts with no '=' or with an empty name. A value keeps any later '='
                // characters, and a repeated name keeps its last value.
                if (i > 0)
                {
                    result[part.Substring(0, i)] = part.Substring(i + 1);
                }
            }

            string error;
            if (result.TryGetValue("res_error", out error))
            {
                // The error is XML; sub_code and detail are preferred, falling back to code and
                // msg.
                XElement err = XElement.Parse(error);
                throw new Exception(string.Format("支付宝网关返回错误：{0} {1}",
                    (string)err.Element("sub_code") ?? (string)err.Element("code"),
                    (string)err.Element("detail") ?? (string)err.Element("msg")));
            }

            string sign;
            // A missing sign counts as invalid. Sign leaves out the sign entry itself, so the
            // received value is compared with one recomputed from the other entries.
            if (!result.TryGetValue("sign", out sign) || sign != Sign(result))
            {
                throw new Exception("支付宝网关应答的签名无效");
            }

            string data;
            if (result.TryGetValue("res_data", out data))
            {
                // request_token is copied from the res_data XML into the result when present, only
                // after the signature has passed.
                XElement token = XElement.Parse(data).Element("request_token");
                if (token != null)
                {
                    result["request_token"] = token.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// 网关地址加上字符编码参数
        /// </summary>
        private static string Action(string gateway)
        {
            // The suffix is appended directly, so the gateway string must already end with ? or &.
            return gateway + "_input_charset=" + AlipayConfig.Instance().Input_charset.ToLower();
        }

        /// <summary>
        /// 去掉空值的参数，加上签名
        /// </summary>
        private static SortedDictionary<string, string> SignedParameters(Dictionary<string, string> sParaTemp)
        {
            // Ordinal ordering gives the same byte-wise key order that Sign uses, so the sent
            // order matches the signed order.
            SortedDictionary<string, string> para = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, string> p in sParaTemp)
            {
                // An incoming sign entry and any empty values are dropped, so they are neither
                // sent nor signed.
                if (p.Key != "sign" && !string.IsNullOrEmpty(p.Value))
                {
                    para[p.Key] = p.Value;
                }
            }
            para["sign"] = Sign(para);
            return para;
        }

        /// <summary>
        /// 参数的签名（只支持 MD5）
        /// </summary>
        private static string Sign(IDictionary<string, string> para)
        {
            AlipayConfig config = AlipayConfig.Instance();
            if (!string.Equals(config.Sign_type, "MD5", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("不支持的签名方式：" + config.Sign_type);
            }
            // For {service=a, partner=b, sign=x} the signed text is partner=b&service=a followed
            // directly by the key, with no separator.
            string text = string.Join("&", para
                .Where(p => p.Key != "sign" && !string.IsNullOrEmpty(p.Value))
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value)) + config.Key;
            // The text is hashed in the configured charset, and the 16-byte digest is written as
            // 32 lowercase hex characters.
            byte[] hash = MD5.HashData(Encoding.GetEncoding(config.Input_charset).GetBytes(text));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}
