/*
 * Holds one operator's discount settings and balances as a data-contract model. ToJObject turns
 * part of that state into a flat JSON object in which every value is a string. On the way out it
 * rescales the amount balance according to a pay-unit code. It also leaves out operator ids that
 * are not positive, and dates that DateUtil.IsEmpty reports as empty. The properties only pass
 * values through to private fields. So the class enforces no rules about ranges or about ordering
 * between its dates, and callers can set properties in any order before calling ToJObject.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace ALROREN.Park.BusinessSet
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// With [DataContract], DataContractSerializer writes only members marked [DataMember], and
    /// Json.NET honours the same opt-in. The private fields are therefore never written directly,
    /// and every public property here, Psw included, is marked.
    /// </summary>
    [DataContract]
    public class BusinessSetModel : tordenia.os.Util.ResultData
    {
        /// <summary>
        /// Fields start at their type defaults: 0, false, null and DateTime.MinValue. An
        /// unpopulated instance hands ToJObject zero ids and MinValue dates, which then decide
        /// whether the optional keys appear.
        /// </summary>
        private int _BusinessID;
        private string _BusinessName;
        private bool _IfConsume;
        private bool _IfScore;
        private string _Psw;
        private int _DiscountAmountBalance;
        private int _DiscountTimeBalance;
        private bool _NeedPurchaseDiscount;
        private int _LoginFailNum;
        private int _Status;
        private string _Remark;
        private int _CreateOperID;
        private DateTime _CreateDate;
        private int _UpdateOperID;
        private DateTime _UpdateDate;
        private bool _AllowSetFreePeriodOnDiscount;
        private DateTime _DiscountPeriodBegin;
        private DateTime _DiscountPeriodEnd;

        /// <summary>
        /// 经营者ID
        /// </summary>
        [DataMember]
        public int BusinessID
        {
            get
            {
                return _BusinessID;
            }

            set
            {
                _BusinessID = value;
            }
        }

        /// <summary>
        /// 经营者名称
        /// </summary>
        [DataMember]
        public string BusinessName
        {
            get
            {
                return _BusinessName;
            }

            set
            {
                _BusinessName = value;
            }
        }

        /// <summary>
        /// 消费自动计费账单优惠
        /// </summary>
        [DataMember]
        public bool IfConsume
        {
            get
            {
                return _IfConsume;
            }

            set
            {
                _IfConsume = value;
            }
        }

        /// <summary>
        /// 积分自动计费账单优惠
        /// </summary>
        [DataMember]
        public bool IfScore
        {
            get
            {
                return _IfScore;
            }

            set
            {
                _IfScore = value;
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        [DataMember]
        public string Psw
        {
            get
            {
                return _Psw;
            }

            set
            {
                _Psw = value;
            }
        }

        /// <summary>
        /// 优惠余额
        /// </summary>
        [DataMember]
        public int DiscountAmountBalance
        {
            get
            {
                return _DiscountAmountBalance;
            }

            // The balance is held as the raw integer. Only ToJObject rescales it by payUnit, so
            // code reading this property gets the unscaled value.
            set
            {
                _DiscountAmountBalance = value;
            }
        }

        /// <summary>
        /// 优惠时间余额
        /// </summary>
        [DataMember]
        public int DiscountTimeBalance
        {
            get
            {
                return _DiscountTimeBalance;
            }

            set
            {
                _DiscountTimeBalance = value;
            }
        }

        /// <summary>
        /// NeedPurchaseDiscount
        /// </summary>
        [DataMember]
        public bool NeedPurchaseDiscount
        {
            get
            {
                return _NeedPurchaseDiscount;
            }

            set
            {
                _NeedPurchaseDiscount = value;
            }
        }

        /// <summary>
        /// 登录失败次数
        /// </summary>
        [DataMember]
        public int LoginFailNum
        {
            get
            {
                return _LoginFailNum;
            }

            set
            {
                _LoginFailNum = value;
            }
        }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public int Status
        {
            get
            {
                return _Status;
            }

            set
            {
                _Status = value;
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark
        {
            get
            {
                return _Remark;
            }

            set
            {
                _Remark = value;
            }
        }

        /// <summary>
        /// 创建工号
        /// </summary>
        [DataMember]
        public int CreateOperID
        {
            get
            {
                return _CreateOperID;
            }

            set
            {
                _CreateOperID = value;
            }
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        [DataMember]
        public DateTime CreateDate
        {
            get
            {
                return _CreateDate;
            }

            set
            {
                _CreateDate = value;
            }
        }

        /// <summary>
        /// 更新工号
        /// </summary>
        [DataMember]
        public int UpdateOperID
        {
            get
            {
                return _UpdateOperID;
            }

            set
            {
                _UpdateOperID = value;
            }
        }

        /// <summary>
        /// 更新日期
        /// </summary>
        [DataMember]
        public DateTime UpdateDate
        {
            get
            {
                return _UpdateDate;
            }

            set
            {
                _UpdateDate = value;
            }
        }

        /// <summary>
        /// 是否允许商户根据优惠余额设置免费时段
        /// </summary>
        [DataMember]
        public bool AllowSetFreePeriodOnDiscount
        {
            get
            {
                return _AllowSetFreePeriodOnDiscount;
            }

            set
            {
                _AllowSetFreePeriodOnDiscount = value;
            }
        }

        /// <summary>
        /// 优惠时段开始时间
        /// </summary>
        [DataMember]
        public DateTime DiscountPeriodBegin
        {
            get
            {
                return _DiscountPeriodBegin;
            }

            // DiscountPeriodBegin and DiscountPeriodEnd are stored as given and are independent of
            // each other. ToJObject may emit either, both or neither, depending on
            // DateUtil.IsEmpty.
            set
            {
                _DiscountPeriodBegin = value;
            }
        }

        /// <summary>
        /// 优惠时段结束时间
        /// </summary>
        [DataMember]
        public DateTime DiscountPeriodEnd
        {
            get
            {
                return _DiscountPeriodEnd;
            }

            set
            {
                _DiscountPeriodEnd = value;
            }
        }

        /// <summary>
        /// 返回JSON对象
        /// </summary>
        /// <param name="payUnit">计价单位</param>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JObject ToJObject(String payUnit)
        {
            // Keys are camelCase copies of a subset of the properties. IfConsume, IfScore, Psw,
            // NeedPurchaseDiscount, LoginFailNum and Status never appear in this output.
            Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
            json["businessID"] = this.BusinessID.ToString();
            json["businessName"] = this.BusinessName;
            // bool.ToString gives "True" or "False" as a string, not a JSON boolean, so consumers
            // must compare text.
            json["allowSetFreePeriodOnDiscount"] = this.AllowSetFreePeriodOnDiscount.ToString();
            // payUnit selects the scale for the amount balance. With a balance of 500, "3" gives
            // "5" and "2" gives "50". Any other value, including null, writes "500" unchanged. The
            // scaled result is a double turned into text with the current culture, so the decimal
            // separator can vary by machine.
            if ("3".Equals(payUnit))
            {
                json["discountAmountBalance"] = (this.DiscountAmountBalance * 0.01).ToString();
            }
            else if ("2".Equals(payUnit))
            {
                json["discountAmountBalance"] = (this.DiscountAmountBalance  * 0.1).ToString();
            }
            else {
                json["discountAmountBalance"] = this.DiscountAmountBalance.ToString();
            }
            
            // The time balance is written unscaled whatever payUnit is.
            json["discountTimeBalance"] = this.DiscountTimeBalance.ToString();
            json["remark"] = this.Remark;
            // An operator id of 0 or less counts as unset and its key is omitted, so a fresh
            // instance yields neither createOperID nor updateOperID.
            if (this.CreateOperID > 0)
            {
                json["createOperID"] = this.CreateOperID.ToString();
            }
            // Each date key is added only when DateUtil.IsEmpty reports the value as set.
            // Otherwise the key is absent rather than null, so consumers must test for presence,
            // and the same holds for updateDate and both discount-period keys.
            if (!tordenia.os.Util.DateUtil.IsEmpty(this.CreateDate))
            {
                json["createDate"] = tordenia.os.Util.DateUtil.Format(this.CreateDate);
            }
            if (this.UpdateOperID > 0)
            {
                json["updateOperID"] = this.UpdateOperID.ToString();
            }
            if (!tordenia.os.Util.DateUtil.IsEmpty(this.UpdateDate))
            {
                json["updateDate"] = tordenia.os.Util.DateUtil.Format(this.UpdateDate);
            }
            if (!tordenia.os.Util.DateUtil.IsEmpty(this.DiscountPeriodBegin))
            {
                json["discountPeriodBegin"] = tordenia.os.Util.DateUtil.Format(this.DiscountPeriodBegin);
            }
            if (!tordenia.os.Util.DateUtil.IsEmpty(this.DiscountPeriodEnd))
            {
                json["discountPeriodEnd"] = tordenia.os.Util.DateUtil.Format(this.DiscountPeriodEnd);
            }
            return json;
        }
    }
}
