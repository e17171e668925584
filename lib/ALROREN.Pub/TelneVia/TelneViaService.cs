/*
 * Acts as a client for a remote member-points platform. Each public method packs its arguments
 * into an anonymous object. Post serialises that object as a UTF-8 JSON body and sends it to the
 * configured base URL plus the method name, then returns the response text. ProcParkingFee and
 * CancelParkingFee return that text unparsed, while CheckCarRule and AddAfterPayOrder deserialise
 * it into response objects.
 */
using System.IO;
using System.Net;
using System.Text;
using ALROREN.Center.Comm;
using Newtonsoft.Json;
using tordenia.os.Util;

namespace ALROREN.Pub.TelneVia
{
    /// <summary>
    /// 会员积分平台接口: 应答为 JSON 文本 (shakeFlag 为 "1" 时成功，resultMessage 为说明)
    /// </summary>
    public class TelneViaService
    {
        private static string Post(string method, object body)
        {
            // The target is the TelneVia.server.url setting, then "/", then the method name. A
            // base of X therefore gives X/CheckCarRule.
            var request = (HttpWebRequest)WebRequest.Create(Config.Get("TelneVia.server.url") + "/" + method);
            request.Method = "POST";
            // The 10-second limit applies to both getting the request stream and waiting for the
            // response.
            request.Timeout = 10000;
            request.ContentType = "application/json;charset=utf-8";
            byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            // The length counts bytes, not characters, and must be set before GetRequestStream. A
            // Chinese character, for example, takes three bytes in UTF-8.
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            // GetResponse throws WebException on a timeout or an HTTP error status. Callers
            // therefore get an exception, not the error body.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 积分抵扣停车费
        /// </summary>
        public string ProcParkingFee(string transType, string channel, string carNo, string plazaId, string cardId,
            string cardType, string password, string storeId, int dayPayTime, int nightPayTime, string dayPaySum, string nightPaySum)
        {
            // The names of the anonymous object's properties become the JSON keys. Renaming any
            // parameter therefore changes the field name sent to the platform.
            return Post("ProcParkingFee", new
            {
                transType,
                channel,
                carNo,
                plazaId,
                cardId,
                cardType,
                password,
                storeId,
                dayPayTime,
                nightPayTime,
                dayPaySum,
                nightPaySum
            });
        }

        /// <summary>
        /// 撤销积分抵扣
        /// </summary>
        public string CancelParkingFee(string transType, string glideNo, string carNo, string plazaId, string cardId,
            string orderNo, string storeId)
        {
            return Post("CancelParkingFee", new
            {
                transType,
                glideNo,
                carNo,
                plazaId,
                cardId,
                orderNo,
                storeId
            });
        }

        /// <summary>
        /// 检查车辆能否先离场后付费: flag 进出场标识，passTime 过车时间戳
        /// </summary>
        public CheckCarRuleRes CheckCarRule(string carNo, string passTime, string flag)
        {
            // Json.NET matches property names without regard to case, so keys such as code, msg
            // and afterPay fill Code, Msg and AfterPay.
            return JsonConvert.DeserializeObject<CheckCarRuleRes>(Post("CheckCarRule", new { carNo, passTime, flag }));
        }

        /// <summary>
        /// 离场后付费的车辆新增一笔待付订单
        /// </summary>
        public AddAfterPayOrderRes AddAfterPayOrder(string carNo, string dayTime, string nightTime, string daySum,
            string nightSum, string enterTime, string outTime)
        {
            return JsonConvert.DeserializeObject<AddAfterPayOrderRes>(Post("AddAfterPayOrder", new
            {
                carNo,
                dayTime,
                nightTime,
                daySum,
                nightSum,
                enterTime,
                outTime
            }));
        }
    }
}
