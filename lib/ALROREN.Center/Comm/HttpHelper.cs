/*
 * Wraps HTTP posting and response reading from tordenia.os.Util.HttpHelper and adds URL encoding
 * and a lookup of this host's address. CreatePostHttpResponse2 is the JSON path: it posts through
 * CreatePostHttpResponse with a UTF-8 JSON content type, reads the body with GetResponseString and
 * disposes the response before it returns the text.
 */
using System;
using System.Net;
using System.Text;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// HTTP 请求
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// 以 POST 方式发送数据，返回响应
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, string data, int timeout, string contentType,
            string userAgent, CookieCollection cookies = null, WebHeaderCollection headers = null, Encoding requestEncoding = null)
        {
            return tordenia.os.Util.HttpHelper.CreatePostHttpResponse(url, data, timeout, contentType, userAgent, cookies, headers, requestEncoding);
        }

        /// <summary>
        /// 以 POST 方式发送 JSON，返回响应文本
        /// </summary>
        public static string CreatePostHttpResponse2(string url, string json, int timeout)
        {
            // No user agent, cookies or extra headers are passed here, and the request text is
            // encoded as UTF-8.
            using (HttpWebResponse response = CreatePostHttpResponse(url, json, timeout, "application/json;charset=utf-8", null, null, null, Encoding.UTF8))
            {
                return GetResponseString(response);
            }
        }

        /// <summary>
        /// 读出响应文本
        /// </summary>
        public static string GetResponseString(HttpWebResponse response)
        {
            return tordenia.os.Util.HttpHelper.GetResponseString(response);
        }

        /// <summary>
        /// URL 编码
        /// </summary>
        public static string UrlEncode(string value, Encoding encoding)
        {
            return System.Web.HttpUtility.UrlEncode(value, encoding);
        }

        /// <summary>
        /// 本机的 IPv4 地址 (第一个非回环地址)，没有时为 127.0.0.1
        /// </summary>
        public static string GetLocalHostAddress()
        {
            try
            {
                // Addresses come from resolving this machine's own host name, and the first IPv4
                // address that is not loopback is returned, so on a host with several adapters the
                // result follows the order the lookup returns.
                foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !IPAddress.IsLoopback(address))
                        return address.ToString();
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
            // Reached when there is no non-loopback IPv4 address or the lookup throws
            // SocketException, giving 127.0.0.1.
            return IPAddress.Loopback.ToString();
        }

        /// <summary>
        /// 本机的 IP 地址 (同 GetLocalHostAddress)
        /// </summary>
        public static string GetIPAddress()
        {
            return GetLocalHostAddress();
        }
    }
}
