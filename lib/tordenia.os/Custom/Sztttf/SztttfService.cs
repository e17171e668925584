/*
 * Calls the Suzhou Tongting Tongfu platform to apply for a deduction or to check whether an
 * entered car can pay on departure. Both methods build the same signed headers, post through
 * HttpJson to SztttfConfig.ServerAddress plus a path, and copy the reply's Code and Msg into a
 * ResResult.
 */
using System;
using System.Net;
using tordenia.os.Util;

namespace tordenia.os.Custom.Sztttf
{
    /// <summary>
    /// 苏州通停通付平台接口
    /// </summary>
    public class SztttfService
    {
        private class Reply
        {
            public int Code { get; set; }
            public string Msg { get; set; }
        }

        /// <summary>
        /// 申请扣款: POST {Sztttf.server.url}/applyPayment，头部带 appKey、timestamp、token 和签名 md5(appKey+timestamp+appSecret)
        /// </summary>
        public ResResult ApplyPayment(string appKey, string appSecret, string token, SztttfPaymentRequest request)
        {
            // Millisecond Unix time taken from UTC, so one second past the epoch gives "1000". The
            // same string goes into the timestamp header and into the sign, which keeps the two
            // matched.
            string timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
            var headers = new WebHeaderCollection();
            headers["appKey"] = appKey;
            headers["timestamp"] = timestamp;
            headers["token"] = token;
            // The MD5 covers appKey, timestamp and appSecret joined with no separator, so
            // appSecret is never sent in a header.
            headers["sign"] = HttpJson.Md5(appKey + timestamp + appSecret);
            Reply reply = HttpJson.Post<Reply>(SztttfConfig.ServerAddress + "/applyPayment", request, headers);
            // Success is not set here, so it stays false for every reply, and callers judge the
            // result by ErrCode.
            return new ResResult { ErrCode = reply.Code, ErrMsg = reply.Msg };
        }

        /// <summary>
        /// 查询入场车辆的无感支付 (离场付费) 信息: POST {Sztttf.server.url}/getDeparturePayInfo；
        /// ErrCode 0 可无感支付，1 查询失败，其它为不可无感支付
        /// </summary>
        public ResResult GetDeparturePayInfo(string appKey, string appSecret, string token, SztttfDeparturePayInfoRequest request)
        {
            string timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
            var headers = new WebHeaderCollection();
            headers["appKey"] = appKey;
            headers["timestamp"] = timestamp;
            headers["token"] = token;
            headers["sign"] = HttpJson.Md5(appKey + timestamp + appSecret);
            Reply reply = HttpJson.Post<Reply>(SztttfConfig.ServerAddress + "/getDeparturePayInfo", request, headers);
            // Only code 1 (query failed) counts as unsuccessful. For example, ErrCode 2 with
            // Success true means the query worked but the car cannot pay on departure.
            return new ResResult { Success = reply.Code != 1, ErrCode = reply.Code, ErrMsg = reply.Msg };
        }
    }
}
