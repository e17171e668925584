/*
 * Carries the outcome of one charge calculation. It holds identifying data for the card or
 * vehicle, a money breakdown in decimals, the calculation window, day and night splits, and two
 * optional lists of applied receipt discounts and shopping bills. Callers set the properties and
 * then call ToJObject, which flattens them into a JObject for output. Amounts and most ids become
 * strings, and some keys are added only when settings or values are present. The only derived
 * members are ParkTimeSpan, GetParkTime and IncludeInBarcode, and each is recomputed on every
 * read, so none of them goes stale when the underlying properties change.
 */
using System;
using System.Collections.Generic;

namespace ALROREN.Park.Charge
{
    public class CalcResult : Result
    {
        /// <summary>
        /// Backing fields default to 0, null or DateTime.MinValue. An unset CalcStartTime and
        /// CalcEndTime therefore give a zero ParkTimeSpan.
        /// </summary>
        private int _CredentialType;
        private string _NumNo;
        private string _CarNo;
        private string _CardNo;
        private string _CardId;
        private decimal _TotalAeceivable;
        private decimal _TotalDiscount;
        private decimal _Aeceivable;
        private decimal _ScoreMoney;
        private decimal _ShoppingMoney;
        private decimal _DiscountMoney;
        private decimal _Amount;
        private decimal _Discount;
        private DateTime _InTime;
        private DateTime _CalcStartTime;
        private DateTime _CalcEndTime;
        private string _ParkPosition;
        private long _CardInId;
        private int _ChargeSeqNo;
        private string _OrderNo;
        private string _WSNo;
        private long _CalcID;
        /// <summary>
        /// Both lists may be null or empty. ToJObject treats the two cases alike and then omits the
        /// matching array key entirely.
        /// </summary>
        private List<ALROREN.Park.TollData.TollDataModel> _BillDiscounts;
        private List<ALROREN.Park.ShoppingBill.ShoppingBillModel> _ShoppingBills;
        private int _DayTime;
        private int _NightTime;
        private int _DayChargeTime;
        private int _NightChargeTime;
        private decimal _DayCharge;
        private decimal _NightCharge;
        private int _ShoppingBillPolicy;
        private string _ChargeAreaNumber;
        private int _ParkTime;

        /// <summary>
        /// 证件类型
        /// </summary>
        public int CredentialType { get => _CredentialType; set => _CredentialType = value; }
        /// <summary>
        /// 客户编号
        /// </summary>
        public string NumNo { get => _NumNo; set => _NumNo = value; }
        /// <summary>
        /// 车牌
        /// </summary>
        public string CarNo { get => _CarNo; set => _CarNo = value; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get => _CardNo; set => _CardNo = value; }
        /// <summary>
        /// 卡ID
        /// </summary>
        public string CardId { get => _CardId; set => _CardId = value; }

        /// <summary>
        /// 应收费用
        /// </summary>
        public decimal TotalAeceivable { get => _TotalAeceivable; set => _TotalAeceivable = value; }
        /// <summary>
        /// 总优惠金额
        /// </summary>
        public decimal TotalDiscount { get => _TotalDiscount; set => _TotalDiscount = value; }
        /// <summary>
        /// 停车费用
        /// </summary>
        public decimal Aeceivable { get => _Aeceivable; set => _Aeceivable = value; }
        /// <summary>
        /// 积分账户支付
        /// </summary>
        public decimal ScoreMoney { get => _ScoreMoney; set => _ScoreMoney = value; }
        /// <summary>
        /// 消费账户支付
        /// </summary>
        public decimal ShoppingMoney { get => _ShoppingMoney; set => _ShoppingMoney = value; }
        /// <summary>
        /// 优惠券优惠
        /// </summary>
        public decimal DiscountMoney { get => _DiscountMoney; set => _DiscountMoney = value; }
        /// <summary>
        /// 实际收费金额
        /// </summary>
        public decimal Amount { get => _Amount; set => _Amount = value; }
        /// <summary>
        /// 小票优惠
        /// </summary>
        public decimal Discount { get => _Discount; set => _Discount = value; }

        /// <summary>
        /// 入场时间
        /// </summary>
        public DateTime InTime { get => _InTime; set => _InTime = value; }
        /// <summary>
        /// 计算开始时间
        /// </summary>
        public DateTime CalcStartTime { get => _CalcStartTime; set => _CalcStartTime = value; }
        /// <summary>
        /// 计算结束时间
        /// </summary>
        public DateTime CalcEndTime { get => _CalcEndTime; set => _CalcEndTime = value; }
        /// <summary>
        /// 停放时间
        /// </summary>
        public TimeSpan ParkTimeSpan { get { return CalcEndTime - CalcStartTime; } }
        /// <summary>
        /// 入场位置
        /// </summary>
        public string ParkPosition { get => _ParkPosition; set => _ParkPosition = value; }
        /// <summary>
        /// 入场记录ID
        /// </summary>
        public long CardInId { get => _CardInId; set => _CardInId = value; }
        /// <summary>
        /// 收费顺序号
        /// </summary>
        public int ChargeSeqNo { get => _ChargeSeqNo; set => _ChargeSeqNo = value; }
        /// <summary>
        /// 缴费单订单号
        /// </summary>
        public string OrderNo { get => _OrderNo; set => _OrderNo = value; }
        /// <summary>
        /// 经营者编号
        /// </summary>
        public string WSNo { get => _WSNo; set => _WSNo = value; }
        /// <summary>
        /// 计费ID
        /// </summary>
        public long CalcID { get => _CalcID; set => _CalcID = value; }
        /// <summary>
        /// 小票优惠详情
        /// </summary>
        public List<ALROREN.Park.TollData.TollDataModel> BillDiscounts { get => _BillDiscounts; set => _BillDiscounts = value; }
        /// <summary>
        /// 消费账单详情
        /// </summary>
        public List<ALROREN.Park.ShoppingBill.ShoppingBillModel> ShoppingBills { get => _ShoppingBills; set => _ShoppingBills = value; }
        /// <summary>
        /// 计费日间时长（分钟）
        /// </summary>
        public int DayTime { get => _DayTime; set => _DayTime = value; }
        /// <summary>
        /// 计费夜间时长（分钟）
        /// </summary>
        public int NightTime { get => _NightTime; set => _NightTime = value; }
        /// <summary>
        /// 计费日间收费时长（分钟）
        /// </summary>
        public int DayChargeTime { get => _DayChargeTime; set => _DayChargeTime = value; }
        /// <summary>
        /// 计费夜间收费时长（分钟）
        /// </summary>
        public int NightChargeTime { get => _NightChargeTime; set => _NightChargeTime = value; }
        /// <summary>
        /// 计费日间计费收费金额
        /// </summary>
        public decimal DayCharge { get => _DayCharge; set => _DayCharge = value; }
        /// <summary>
        /// 计费夜间计费收费金额
        /// </summary>
        public decimal NightCharge { get => _NightCharge; set => _NightCharge = value; }

        /// <summary>
        /// 是否将商家编号和账单编号分开
        /// </summary>
        public bool IncludeInBarcode { get { return "LORROVIK".Equals(ALROREN.Center.Comm.ReadDbSet.CustomerCode); } }
        /// <summary>
        /// 消费账单优惠算法
        /// </summary>
        public int ShoppingBillPolicy { get => _ShoppingBillPolicy; set => _ShoppingBillPolicy = value; }
        /// <summary>
        /// 收费区域编号
        /// </summary>
        public string ChargeAreaNumber { get => _ChargeAreaNumber; set => _ChargeAreaNumber = value; }
        /// <summary>
        /// 停车时间
        /// </summary>
        public int ParkTime { get => _ParkTime; set => _ParkTime = value; }

        /// <summary>
        /// 返回JSON对象
        /// </summary>
        /// <param name="payUnit">计价单位</param>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JObject ToJObject(string payUnit = null)
        {
            // Money is written with "F2", so 12.5 becomes "12.50" in the current culture. Dates
            // use "yyyy-MM-dd HH:mm:ss" with a 24-hour clock. cardInId and chargeSeqNo go in as
            // JSON numbers while most other scalars are strings. billDiscount and discount both
            // come from Discount, and DiscountMoney is not written at all.
            Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
            json["credentialtype"] = this.CredentialType.ToString();// 证件类型
            json["cardId"] = this.CardId; //    卡ID
            json["cardNo"] = this.CardNo; //    卡号
            json["numno"] = this.NumNo; //   客户编号
            json["carno"] = this.CarNo; //   车牌
            // InTime is formatted even when unset, so an instance without it yields "0001-01-01
            // 00:00:00".
            json["entertime"] = this.InTime.ToString("yyyy-MM-dd HH:mm:ss"); //   入场时间
            json["parkposi"] = this.ParkPosition; //入场位置
            // parktime is the int from GetParkTime, measured over the calculation window rather
            // than from InTime, and it is emitted as a JSON number.
            json["parktime"] = GetParkTime(); //停车时间(分钟)
            json["totalAeceivable"] = this.TotalAeceivable.ToString("F2"); //总应收总额(元)
            json["totalDiscount"] = this.TotalDiscount.ToString("F2"); //总优惠金结(元)
            json["parkcost"] = this.Aeceivable.ToString("F2"); //应缴费用(元)
            json["shoppingDiscount"] = this.ShoppingMoney.ToString("F2"); //消费账户余额支付(元)
            json["billDiscount"] = this.Discount.ToString("F2"); //小票优惠(元)
            json["scoreDiscount"] = this.ScoreMoney.ToString("F2"); //积分优惠(元)
            json["amount"] = this.Amount.ToString("F2"); //实际收费金额(元)
            json["calcstarttime"] = this.CalcStartTime.ToString("yyyy-MM-dd HH:mm:ss"); //计费开始时间
            json["calcendtime"] = this.CalcEndTime.ToString("yyyy-MM-dd HH:mm:ss"); //计费截止时间
            json["discount"] = this.Discount.ToString("F2"); //优惠(元)
            json["calcId"] = this.CalcID.ToString(); //计费过程ID
            // Each optional setting is read once to test and again to write. The key appears only
            // when the setting exists and is non-empty.
            if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ParkPriceRule"]))
            {
                json["priceRule"] = System.Configuration.ConfigurationManager.AppSettings["ParkPriceRule"].ToString();
            }
            if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ParkFeeDetail"]))
            {
                // ParkFeeDetail acts as a composite format string with Amount as {0}. For example,
                // "Fee {0}" with Amount 12.50m gives "Fee 12.50", because decimal keeps its scale.
                // A template with unbalanced braces makes String.Format throw FormatException.
                json["feeDetail"] = String.Format(System.Configuration.ConfigurationManager.AppSettings["ParkFeeDetail"].ToString(), this.Amount);
            }
            // orderNo is skipped when it is null or empty, while wsNo and chargeAreaNumber are
            // always assigned.
            if (!String.IsNullOrEmpty(this.OrderNo))
            {
                json["orderNo"] = this.OrderNo; // 缴费单订单号
            }
            json["wsNo"] = this.WSNo; //经营者编号
            json["cardInId"] = this.CardInId;
            json["chargeSeqNo"] = this.ChargeSeqNo;
            json["chargeAreaNumber"] = this.ChargeAreaNumber;
            // Each receipt discount becomes one object whose values are stored as JSON values
            // directly, not as strings.
            if (this.BillDiscounts != null && this.BillDiscounts.Count > 0)
            {
                Newtonsoft.Json.Linq.JArray list = new Newtonsoft.Json.Linq.JArray();
                json["billDiscounts"] = list;
                foreach (var item in BillDiscounts)
                {
                    Newtonsoft.Json.Linq.JObject bill = new Newtonsoft.Json.Linq.JObject();
                    list.Add(bill);
                    bill["TollID"] = item.TollID;
                    bill["BarCode"] = item.BarCode;
                    bill["PresentType"] = item.PresentType;
                    // For PresentType 1, DiscountRate is scaled by payUnit: a rate of 500 gives 5
                    // for "3", 50 for "2" and 500 otherwise. Every other type is divided by 60 as
                    // a double, so 90 gives 1.5.
                    if (item.PresentType == 1)
                    {
                        if ("3".Equals(payUnit))
                        {
                            bill["DiscountRate"] = item.DiscountRate * 0.01;
                        }
                        else if ("2".Equals(payUnit))
                        {
                            bill["DiscountRate"] = item.DiscountRate * 0.1;
                        }
                        else
                        {
                            bill["DiscountRate"] = item.DiscountRate;
                        }
                    }
                    else
                    {
                        bill["DiscountRate"] = item.DiscountRate / 60d;
                    }
                }
            }
            if (this.ShoppingBills != null && this.ShoppingBills.Count > 0)
            {
                Newtonsoft.Json.Linq.JArray list = new Newtonsoft.Json.Linq.JArray();
                json["shoppingBills"] = list;
                foreach (var item in ShoppingBills)
                {
                    Newtonsoft.Json.Linq.JObject bill = new Newtonsoft.Json.Linq.JObject();
                    list.Add(bill);
                    // IncludeInBarcode re-reads CustomerCode for every bill. When it holds,
                    // BarCode must be non-null because Split is called on it. "12-3456" yields
                    // Counter "12" and BarCode "3456", "12-34-56" drops "56", "-3456" gives an
                    // empty Counter, and a code without a hyphen keeps the whole value with no
                    // Counter key.
                    if (this.IncludeInBarcode)
                    {
                        String[] codes = item.BarCode.Split(new char[] { '-' });
                        if (codes.Length > 1)
                        {
                            bill["Counter"] = codes[0];
                            bill["BarCode"] = codes[1];
                        }
                        else
                        {
                            bill["BarCode"] = codes[0];
                        }
                    }
                    else
                    {
                        bill["BarCode"] = item.BarCode;
                    }
                    bill["ShoppingMoney"] = item.ShoppingMoney.ToString("F2");
                    // ShoppingTime is formatted by ALROREN.Center.Comm.DateUtil, which is a
                    // different helper from the tordenia DateUtil used in BusinessSetModel.
                    bill["ShoppingTime"] = ALROREN.Center.Comm.DateUtil.Format(item.ShoppingDateTime);
                }
            }
            // The day and night figures are always emitted, even when zero. Durations are integer
            // text and charges use "F2".
            json["dayTime"] = DayTime.ToString();
            json["nightTime"] = this.NightTime.ToString();
            json["dayCharge"] = DayCharge.ToString("F2");
            json["nightCharge"] = NightCharge.ToString("F2");
            json["dayChargeTime"] = DayChargeTime.ToString();
            json["nightChargeTime"] = NightChargeTime.ToString();
            json["shoppingBillPolicy"] = ShoppingBillPolicy.ToString();
            return json;
        }

        /// <summary>
        /// 返回停车时长
        /// </summary>
        /// <returns>停车时长</returns>
        public int GetParkTime()
        {
            // Truncates TotalMinutes and adds one when the Seconds component is positive. 61 min
            // 30 s gives 61 + 1 = 62, and exactly 61 min gives 61. Milliseconds alone never round
            // up, so 61 min 0.5 s gives 61. A negative span of -1 min 30 s gives -1, because
            // Seconds is -30.
            return (int)ParkTimeSpan.TotalMinutes + (ParkTimeSpan.Seconds > 0 ? 1 : 0);
        }
    }
}
