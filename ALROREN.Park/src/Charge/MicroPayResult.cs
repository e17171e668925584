/*
 * Carries the outcome of a micro payment and turns it into a JSON object whose values are all
 * strings.
 */
using ALROREN.Center.WSModel;
using Newtonsoft.Json.Linq;

namespace ALROREN.Park.Charge
{
    public class MicroPayResult : Result
    {
        public string OrderNo { get; set; }

        public decimal Amount { get; set; }

        public PayType PayType { get; set; }

        public virtual JObject ToJObject()
        {
            JObject data = new JObject();
            data["orderNo"] = OrderNo;
            //支付金额
            data["amount"] = Amount.ToString("F2");
            //支付方式
            data["payType"] = ((int)PayType).ToString("D");
            // The inherited Status is written as its plain number, with no mapping.
            data["payStatus"] = Status.ToString();
            return data;
        }
    }

}
