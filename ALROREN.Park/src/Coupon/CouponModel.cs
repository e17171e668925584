/*
 * Defines the data-contract shapes for a coupon record and for the result of issuing coupons.
 * CouponIssueResult inherits every CouponModel field and adds issue totals, a name and a
 * CouponNumbers string. ToJObject flattens one issue result into a JSON object whose keys are
 * camel-case names and whose values are nearly all strings. The discount amount is rescaled
 * according to the caller's payUnit code before it is written.
 */
using System;
using System.Runtime.Serialization;

using ALROREN.Center.WSModel;
using ALROREN.Center.Comm;

using Newtonsoft.Json.Linq;

namespace ALROREN.Park.Coupon
{
    /// <summary>
    /// 优惠券信息
    /// </summary>
    [DataContract]
    public class CouponModel
    {
        /// <summary>
        /// 编号
        /// </summary>
        [DataMember]
        public long MainID { get; set; }
        /// <summary>
        /// 优惠券卡号
        /// </summary>
        [DataMember]
        public string CouponNumber { get; set; }
        /// <summary>
        /// 优惠类型编号
        /// </summary>
        [DataMember]
        public int CouponType { get; set; }
        /// <summary>
        /// 是否已使用
        /// </summary>
        [DataMember]
        public bool Used { get; set; }
        /// <summary>
        /// 到期日期
        /// </summary>
        [DataMember]
        public DateTime ExpiryDate { get; set; }
        /// <summary>
        /// 场编号
        /// </summary>
        [DataMember]
        public int BusinessID { get; set; }
        /// <summary>
        /// 每天领卷上限
        /// </summary>
        [DataMember]
        public int EveryDayMaxNo { get; set; }
        /// <summary>
        /// 领卷上限
        /// </summary>
        [DataMember]
        public int MaxNo { get; set; }
        /// <summary>
        /// 打印时间
        /// </summary>
        [DataMember]
        public DateTime PrintTime { get; set; }
        /// <summary>
        /// 页首
        /// </summary>
        [DataMember]
        public string HeadText { get; set; }
        /// <summary>
        /// 页尾
        /// </summary>
        [DataMember]
        public string FooterText { get; set; }
        /// <summary>
        /// 打印机名
        /// </summary>
        [DataMember]
        public string PrintPCName { get; set; }
        /// <summary>
        /// 操作员编号
        /// </summary>
        [DataMember]
        public int OperID { get; set; }
        /// <summary>
        /// 使用次数
        /// </summary>
        [DataMember]
        public int UsageCount { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [DataMember]
        public int RecordType { get; set; }
    }
    /// <summary>
    /// 优惠券发行信息
    /// </summary>
    [DataContract]
    public class CouponIssueResult : CouponModel
    {
        /// <summary>
        /// 优惠券卡号
        /// </summary>
        [DataMember]
        public string CouponNumbers { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        [DataMember]
        public int DiscountAmountBalance { get; set; }
        /// <summary>
        /// 优惠时长
        /// </summary>
        [DataMember]
        public int DiscountTimeBalance { get; set; }
        /// <summary>
        /// 优惠券名
        /// </summary>
        [DataMember]
        public string DiscountName { get; set; }
        /// <summary>
        /// 发行数量
        /// </summary>
        [DataMember]
        public int IssueNum { get; set; }
        /// <summary>
        /// 转换成JsonObject
        /// </summary>
        /// <returns></returns>
        public JObject ToJObject(string payUnit)
        {
            // Numbers go in through ToString, so every numeric field reaches the JSON as a string,
            // and dates go through DateUtil.Format.
            JObject obj = new JObject();
            obj["mainID"] = this.MainID.ToString();
            obj["businessID"] = this.BusinessID.ToString();
            obj["discountID"] = this.CouponType.ToString();
            obj["header"] = this.HeadText;
            obj["remark"] = this.FooterText;
            obj["discountName"] = this.DiscountName;
            obj["expireDate"] = DateUtil.Format(this.ExpiryDate);
            obj["issueNum"] = this.IssueNum.ToString();
            // A usage count of 0 is sent as 1, so the output never shows zero uses. Any other
            // value, including negatives, passes through unchanged.
            obj["usageCount"] = (this.UsageCount == 0 ? 1 : this.UsageCount).ToString();
            obj["everyDayMaxNo"] = this.EveryDayMaxNo.ToString();
            obj["maxNo"] = this.MaxNo.ToString();
            obj["couponNumbers"] = this.CouponNumbers;
            obj["discountTimeBalance"] = this.DiscountTimeBalance.ToString();
            obj["recordType"] = this.RecordType.ToString();
            
            // The amount is scaled as a double. Codes "3" and "2" are compared exactly, and any
            // other value, including null, falls to the unscaled branch.
            if ("3".Equals(payUnit))
            {//按元
                // Code "3" divides by 100, so a stored balance of 1250 is written as 12.5.
                obj["discountAmountBalance"] = (this.DiscountAmountBalance * 0.01).ToString();
            }
            else if ("2".Equals(payUnit))
            {//按角
                // Code "2" divides by 10, so a stored balance of 1250 is written as 125.
                obj["discountAmountBalance"] = (this.DiscountAmountBalance * 0.1).ToString();
            }
            else
            {
                // With any other code the stored integer is written as is, so 1250 stays 1250.
                obj["discountAmountBalance"] = this.DiscountAmountBalance.ToString();
            }
            obj["printTime"] = DateUtil.Format(this.PrintTime);
            return obj;
        }
    }
}
