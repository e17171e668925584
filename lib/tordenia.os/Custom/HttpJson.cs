/*
 * Provides a blocking JSON POST helper and an MD5 hex helper for the partner service classes.
 */
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace tordenia.os.Custom
{
    /// <summary>
    /// 第三方平台的 JSON 接口调用: POST JSON，读回 JSON
    /// </summary>
    internal static class HttpJson
    {
        public static T Post<T>(string url, object body, WebHeaderCollection headers = null, int timeout = 10000)
        {
            // Each call builds a new request. The timeout is in milliseconds and defaults to ten
            // seconds.
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Timeout = timeout;
            request.ContentType = "application/json;charset=utf-8";
            if (headers != null)
                request.Headers.Add(headers);
            byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            // The length comes from the UTF-8 bytes, not the string length, so non-ASCII text such
            // as Chinese plate numbers is counted correctly.
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            // GetResponse throws WebException on error statuses, so only successful replies reach
            // deserialization.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, giving 32
        /// characters.
        /// </summary>
        public static string Md5(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
