/*
 * Result subtype that holds an order number, a QR code string and a calculation ID, and turns them
 * into a JSON object through ToJObject.
 */
using Newtonsoft.Json.Linq;

namespace ALROREN.Park.Charge
{
    public class GetUnifiedReceivablesQrcodeResult : Result
    {
        private long _calcId;
        private string _orderNo;
        private string _qrCode;

        public long CalcId
        {
            get { return _calcId; }
            set { _calcId = value; }
        }

        public string OrderNo
        {
            get { return _orderNo; }
            set { _orderNo = value; }
        }

        public string QRCode
        {
            get { return _qrCode; }
            set { _qrCode = value; }
        }

        public JObject ToJObject()
        {
            JObject result = new JObject();
            result["orderNo"] = OrderNo;
            result["qrcode"] = QRCode;
            // calcId is added only when positive and is written as a string; for example, CalcId 0
            // yields an object with just orderNo and qrcode.
            if (this.CalcId > 0)
            {
                result["calcId"] = this.CalcId.ToString();
            }
            return result;
        }
    }
}
