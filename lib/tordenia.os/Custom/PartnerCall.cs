/*
 * Shared POST helper for the customer services. It reads the base address from appSettings under
 * the caller's key, posts the body to that address plus the path, and maps the platform's code and
 * message reply onto a ResResult.
 */
using tordenia.os.Util;

namespace tordenia.os.Custom
{
    /// <summary>
    /// 合作方平台的通用调用: POST JSON 到 {appSettings[urlKey]}{path}，应答 {"code":0,"message":"..."} (code 0 为成功)
    /// </summary>
    internal static class PartnerCall
    {
        private class Reply
        {
            public int Code { get; set; }
            public string Message { get; set; }
        }

        public static ResResult Post(string urlKey, string path, object body)
        {
            string url = Config.Get(urlKey);
            // A missing or empty address returns ErrCode -1 and sends no request.
            if (string.IsNullOrEmpty(url))
                return new ResResult { Success = false, ErrCode = -1, ErrMsg = string.Format("未配置平台地址【{0}】", urlKey) };
            Reply reply = HttpJson.Post<Reply>(url + path, body);
            if (reply == null)
                return new ResResult { Success = false, ErrCode = -1, ErrMsg = "平台无应答" };
            // Only code 0 counts as success, and the code and message pass through unchanged: a
            // reply with code 3 gives Success false and ErrCode 3.
            return new ResResult { Success = reply.Code == 0, ErrCode = reply.Code, ErrMsg = reply.Message };
        }
    }
}
