/*
 * Posts a text body to the address given at construction and parses the reply as a JSON object.
 * Each Send builds a new HttpWebRequest, writes the UTF-8 bytes and then reads the whole UTF-8
 * reply before parsing it.
 */
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 向一个地址 POST 文本并把应答作为 JSON 读回
    /// </summary>
    public class DefaultHttpCommunicate
    {
        private readonly string _url;

        public DefaultHttpCommunicate(string url)
        {
            _url = url;
        }

        /// <summary>
        /// POST 文本 (text/plain)，读回 JSON
        /// </summary>
        public JObject Send(string body, int timeout)
        {
            return Send(body, "text/plain", "application/json", timeout);
        }

        public JObject Send(string body, string contentType, string accept, int timeout)
        {
            var request = (HttpWebRequest)WebRequest.Create(_url);
            request.Method = "POST";
            request.Timeout = timeout;
            // The charset suffix is added here, so callers pass bare media types such as
            // text/plain.
            request.ContentType = contentType + ";charset=utf-8";
            request.Accept = accept;
            // A null body is sent as an empty, zero-length body.
            byte[] data = Encoding.UTF8.GetBytes(body ?? string.Empty);
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // A reply that is not a JSON object makes JObject.Parse throw.
                return JObject.Parse(reader.ReadToEnd());
            }
        }
    }
}
