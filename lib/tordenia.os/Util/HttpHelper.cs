/*
 * Sends a POST with HttpWebRequest and reads the response body as text. CreatePostHttpResponse
 * returns the open response, and the caller passes it to GetResponseString, which reads and
 * disposes the response stream.
 */
using System.IO;
using System.Net;
using System.Text;

namespace tordenia.os.Util
{
    /// <summary>
    /// HTTP 请求
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// 以 POST 方式发送数据，返回响应
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, string data, int timeout, string contentType = null,
            string userAgent = null, CookieCollection cookies = null, WebHeaderCollection headers = null, Encoding requestEncoding = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            // Timeout is in milliseconds and applies to both GetRequestStream and GetResponse.
            request.Timeout = timeout;
            // Without a content type the body is sent as form-urlencoded, so callers posting JSON
            // must pass one.
            request.ContentType = contentType ?? "application/x-www-form-urlencoded";
            if (userAgent != null)
                request.UserAgent = userAgent;
            if (headers != null)
                request.Headers.Add(headers);
            if (cookies != null)
            {
                // A new container is created for each request and holds only the given cookies.
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            // Null data sends an empty body. ContentLength counts encoded bytes, not characters,
            // so two Chinese characters in UTF-8 are six bytes.
            byte[] body = (requestEncoding ?? Encoding.UTF8).GetBytes(data ?? string.Empty);
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            // A non-success HTTP status makes GetResponse throw a WebException instead of
            // returning.
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// 读出响应文本
        /// </summary>
        public static string GetResponseString(this HttpWebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
