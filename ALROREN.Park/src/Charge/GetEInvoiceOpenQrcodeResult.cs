/*
 * Result of a request for an electronic invoice QR code, carrying the order number and QR code
 * text and converting them to JSON for the caller.
 */
using Result = ALROREN.Park.Result;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;
using ALROREN.Park.Car;
using ALROREN.Pub;
using ALROREN.Park.Entity;
using TordeNia.Common.Data;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 获取电子发票二维码结果
    /// </summary>
    public class GetEInvoiceOpenQrcodeResult : Result
    {
        private string _orderNo;
        private string _qrCode;

        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo
        {
            get
            {
                return _orderNo;
            }
            set
            {
                _orderNo = value;
            }
        }
        /// <summary>
        /// 开具电子发票二维码
        /// </summary>
        public string QRCode
        {
            get
            {
                return _qrCode;
            }
            set
            {
                _qrCode = value;
            }
        }

        /// <summary>
        /// 转换Jobject对象
        /// </summary>
        /// <returns></returns>
        public JObject ToJObject()
        {
            // The JSON holds only these two values, under the keys orderNo and qrcode; members
            // inherited from Result are not copied into it.
            JObject result = new JObject();
            result["orderNo"] = OrderNo;
            result["qrcode"] = QRCode;
            return result;
        }
    }
}
