/*
 * Looks up a member plate on the TordeLio server with a GET and returns the raw JSON text, which
 * the caller parses as WSResult.
 */
using System.Net;
using tordenia.os.Util;

namespace tordenia.os.Custom.TordeLio
{
    /// <summary>
    /// 会员车牌接口
    /// </summary>
    public class PlateBusiness
    {
        /// <summary>
        /// 查询会员车牌: GET {TordeLio.server.url}/GetDetailByplateNo?plateNo=，返回应答的 JSON (WSResult)
        /// </summary>
        public string GetDetailByplateNo(string plateNo)
        {
            using (var client = new WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                // The plate is URL-encoded so non-ASCII characters survive in the query string.
                // The reply is decoded as UTF-8, and an HTTP error status surfaces as a
                // WebException.
                return client.DownloadString(Config.Get("TordeLio.server.url") + "/GetDetailByplateNo?plateNo=" + WebUtility.UrlEncode(plateNo));
            }
        }
    }
}
