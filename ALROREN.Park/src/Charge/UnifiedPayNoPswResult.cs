/*
 * Produces the same JSON shape as the micro-pay result, except that status codes are remapped
 * before output.
 */
using ALROREN.Center.WSModel;
using Newtonsoft.Json.Linq;

namespace ALROREN.Park.Charge
{
    public class UnifiedPayNoPswResult : MicroPayResult
    {
        public override JObject ToJObject()
        {
            JObject data = new JObject();
            data["orderNo"] = OrderNo;
            //支付金额
            data["amount"] = Amount.ToString("F2");
            //支付方式
            data["payType"] = ((int)PayType).ToString("D");
            // Status 2 is sent as "3" and 512 as "2"; any other value, e.g. 0, passes through as
            // its own digits.
            if (Status == 2)
            {
                data["payStatus"] = "3";
            }
            else if (Status == 512)
            {
                data["payStatus"] = "2";
            }
            else
            {
                data["payStatus"] = Status.ToString();
            }
            return data;
        }
    }
}
