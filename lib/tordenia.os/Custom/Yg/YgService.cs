/*
 * Uploads entry and exit records to the Yg platform and passes the platform's record key back in
 * Data2.
 */
using tordenia.os.Util;

namespace tordenia.os.Custom.Yg
{
    /// <summary>
    /// Yg (AI 无人停车场) 平台: POST JSON 到 {yg.server.url}/park/inout，
    /// 应答 {"code":0,"message":"...","data":{"apiKeyId":"..."}}
    /// </summary>
    public class YgService
    {
        /// <summary>
        /// Data carries the apiKeyId that an entry upload receives and that a later exit upload
        /// sends back as ApiKeyId.
        /// </summary>
        private class Reply
        {
            public int Code { get; set; }
            public string Message { get; set; }
            public YgParkInOutResponse Data { get; set; }
        }

        /// <summary>
        /// 上传进出场记录；成功时 Data2 为 YgParkInOutResponse
        /// </summary>
        public ResResult UploadParkInOut(YgParkInOutRequest request)
        {
            string url = Config.Get("yg.server.url");
            // With no configured address the call stops with ErrCode -1 before any request is
            // made.
            if (string.IsNullOrEmpty(url))
                return new ResResult { Success = false, ErrCode = -1, ErrMsg = "未配置平台地址【yg.server.url】" };
            Reply reply = HttpJson.Post<Reply>(url + "/park/inout", request);
            // Only code 0 means success, but Data2 is filled from the reply whatever the code.
            return new ResResult { Success = reply.Code == 0, ErrCode = reply.Code, ErrMsg = reply.Message, Data2 = reply.Data };
        }
    }
}
