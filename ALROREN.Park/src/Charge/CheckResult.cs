/*
 * Holds the outcome of a charge check on top of the base Result (whether a record exists, amount
 * receivable, amount paid, pay time, pay type, order number) and turns it into a JSON object in
 * which every value is written as a string.
 */
using System;
using Newtonsoft.Json.Linq;
using ALROREN.Center.Comm;

namespace ALROREN.Park.Charge
{
    public class CheckResult : Result
    {
        public bool Exist { get; set; }

        /// <summary>
        /// 应收
        /// </summary>
        public decimal Receivable { get; set; }

        /// <summary>
        /// 实收
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 支付时间
        /// </summary>
        public DateTime PayTime { get; set; }

        /// <summary>
        /// 支付类型
        /// </summary>
        public int PayType { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo { get; set; }


        public JObject ToJObject()
        {
            var j = new JObject();
            // bool.ToString gives "True" or "False", with a capital letter.
            j["exist"] = Exist.ToString();
            // When Exist is false, the object holds only the "exist" key.
            if (Exist)
            {
                // N2 uses the current culture, so 1234.5 becomes "1,234.50" under en-US grouping.
                j["receivable"] = Receivable.ToString("N2");
                j["amount"] = Amount.ToString("N2");
                j["payTime"] = DateUtil.Format(PayTime);
                j["payType"] = PayType.ToString("D");
                j["orderNo"] = OrderNo;
            }

            return j;
        }
    }
}
