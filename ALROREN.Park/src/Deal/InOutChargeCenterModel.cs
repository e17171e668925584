/*
 * Defines a serializable record of one charge with a large set of mostly nullable properties. Each
 * property is a plain get/set over its own private backing field, with no validation, conversion
 * or cross-field logic. A derived condition type reuses every record property and adds a charge
 * date range, a row limit, a day count and an upload flag. Both types carry DataContract, and only
 * their properties are DataMember, so a DataContractSerializer writes the properties under their
 * exact names and skips the backing fields.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;

namespace ALROREN.Park.Deal
{
    /// <summary>
    /// Without Name or Namespace set, the contract name is the class name and the namespace comes
    /// from the CLR namespace. Each member is serialized under its property name, so renaming a
    /// class or property changes the serialized form that any peer must match; with no Order
    /// values, members are written alphabetically.
    /// </summary>
    [DataContract]
    public class InOutChargeCenterModel
    {
        #region IN_OUT_CHARGE属性
        #region AutoId 
        /// <summary>
        /// AutoId is a non-nullable long, so a new instance carries 0 rather than null and the
        /// serializer emits it; an unset id cannot be told apart from a real 0.
        /// </summary>
        private long _AutoId;
        /// <summary>
        /// The attribute sits on the property, not on the private field, so serialization goes
        /// through the getter and setter; the same pattern repeats for every member below.
        /// </summary>
        [DataMember]
        public long AutoId
        {
            get { return _AutoId; }
            set { _AutoId = value; }
        }
        #endregion

        #region CardNo 
        /// <summary>
        /// Strings such as CardNo start as null, and nothing here turns null into an empty string,
        /// so readers have to handle both.
        /// </summary>
        private string _CardNo;
        [DataMember]
        public string CardNo
        {
            get { return _CardNo; }
            set { _CardNo = value; }
        }
        #endregion

        #region CardInId 
        /// <summary>
        /// Nullable, so an instance without a linked value holds null instead of 0; reading .Value
        /// while it is null throws InvalidOperationException.
        /// </summary>
        private long? _CardInId;
        [DataMember]
        public long? CardInId
        {
            get { return _CardInId; }
            set { _CardInId = value; }
        }
        #endregion

        #region ThirdBusinessId 
        private string _ThirdBusinessId;
        [DataMember]
        public string ThirdBusinessId
        {
            get { return _ThirdBusinessId; }
            set { _ThirdBusinessId = value; }
        }
        #endregion

        #region ChargeDateTime 
        /// <summary>
        /// ChargeDateTime is not nullable; when it is never assigned it holds DateTime.MinValue,
        /// which is still serialized as an ordinary date.
        /// </summary>
        private DateTime _ChargeDateTime;
        [DataMember]
        public DateTime ChargeDateTime
        {
            get { return _ChargeDateTime; }
            set { _ChargeDateTime = value; }
        }
        #endregion

        #region ChargeWorkStationNo 
        private string _ChargeWorkStationNo;
        [DataMember]
        public string ChargeWorkStationNo
        {
            get { return _ChargeWorkStationNo; }
            set { _ChargeWorkStationNo = value; }
        }
        #endregion

        #region CenterCharge 
        /// <summary>
        /// bool? has three states, true, false and null, so null here means not set, which is
        /// different from false; DeviceCharge behaves the same way.
        /// </summary>
        private bool? _CenterCharge;
        [DataMember]
        public bool? CenterCharge
        {
            get { return _CenterCharge; }
            set { _CenterCharge = value; }
        }
        #endregion

        #region DeviceCharge 
        private bool? _DeviceCharge;
        [DataMember]
        public bool? DeviceCharge
        {
            get { return _DeviceCharge; }
            set { _DeviceCharge = value; }
        }
        #endregion

        #region ParkTime 
        private long? _ParkTime;
        [DataMember]
        public long? ParkTime
        {
            get { return _ParkTime; }
            set { _ParkTime = value; }
        }
        #endregion

        #region ChargeInDateTime 
        /// <summary>
        /// The in and out times are nullable, unlike ChargeDateTime, so a record can exist with
        /// either end empty; no check ties them to ParkTime or ChargeTime.
        /// </summary>
        private DateTime? _ChargeInDateTime;
        [DataMember]
        public DateTime? ChargeInDateTime
        {
            get { return _ChargeInDateTime; }
            set { _ChargeInDateTime = value; }
        }
        #endregion

        #region ChargeOutDateTime 
        private DateTime? _ChargeOutDateTime;
        [DataMember]
        public DateTime? ChargeOutDateTime
        {
            get { return _ChargeOutDateTime; }
            set { _ChargeOutDateTime = value; }
        }
        #endregion

        #region ChargeTime 
        private long? _ChargeTime;
        [DataMember]
        public long? ChargeTime
        {
            get { return _ChargeTime; }
            set { _ChargeTime = value; }
        }
        #endregion

        #region Charge 
        /// <summary>
        /// All money properties are decimal?, and no setter relates Charge, Amount, Discount,
        /// DiscountMoney or the other amounts to each other, so any total has to be computed and
        /// kept consistent by the caller.
        /// </summary>
        private decimal? _Charge;
        [DataMember]
        public decimal? Charge
        {
            get { return _Charge; }
            set { _Charge = value; }
        }
        #endregion

        #region Amount 
        private decimal? _Amount;
        [DataMember]
        public decimal? Amount
        {
            get { return _Amount; }
            set { _Amount = value; }
        }
        #endregion

        #region DiscountParktime 
        /// <summary>
        /// ParkTime and ChargeTime are long? while DiscountParktime is int?, so moving a value from
        /// a long field into this one needs an explicit cast, which wraps silently above
        /// Int32.MaxValue in an unchecked context.
        /// </summary>
        private int? _DiscountParktime;
        [DataMember]
        public int? DiscountParktime
        {
            get { return _DiscountParktime; }
            set { _DiscountParktime = value; }
        }
        #endregion

        #region DiscountMoney 
        private decimal? _DiscountMoney;
        [DataMember]
        public decimal? DiscountMoney
        {
            get { return _DiscountMoney; }
            set { _DiscountMoney = value; }
        }
        #endregion

        #region Discount 
        private decimal? _Discount;
        [DataMember]
        public decimal? Discount
        {
            get { return _Discount; }
            set { _Discount = value; }
        }
        #endregion

        #region Aeceivable 
        /// <summary>
        /// Both the property and its serialized member are spelled Aeceivable, so a peer reading or
        /// writing this contract has to use that exact spelling.
        /// </summary>
        private decimal? _Aeceivable;
        [DataMember]
        public decimal? Aeceivable
        {
            get { return _Aeceivable; }
            set { _Aeceivable = value; }
        }
        #endregion

        #region Charger 
        private int? _Charger;
        [DataMember]
        public int? Charger
        {
            get { return _Charger; }
            set { _Charger = value; }
        }
        #endregion

        #region PayType 
        /// <summary>
        /// PayType is stored as int? rather than as an enum, so assigning an enum value takes a
        /// cast such as (int?)payType. Any integer is accepted, including one that no enum member
        /// defines.
        /// </summary>
        private int? _PayType;
        [DataMember]
        public int? PayType
        {
            get { return _PayType; }
            set { _PayType = value; }
        }
        #endregion

        #region IsFree 
        private bool? _IsFree;
        [DataMember]
        public bool? IsFree
        {
            get { return _IsFree; }
            set { _IsFree = value; }
        }
        #endregion

        #region BusinessNumber 
        /// <summary>
        /// BusinessNumber, POSNumber and ExchangeId are strings, so values with leading zeros keep
        /// them and no format or length is checked.
        /// </summary>
        private string _BusinessNumber;
        [DataMember]
        public string BusinessNumber
        {
            get { return _BusinessNumber; }
            set { _BusinessNumber = value; }
        }
        #endregion

        #region POSNumber 
        private string _POSNumber;
        [DataMember]
        public string POSNumber
        {
            get { return _POSNumber; }
            set { _POSNumber = value; }
        }
        #endregion

        #region ExchangeId 
        private string _ExchangeId;
        [DataMember]
        public string ExchangeId
        {
            get { return _ExchangeId; }
            set { _ExchangeId = value; }
        }
        #endregion

        #region AdjustDiscount 
        private bool? _AdjustDiscount;
        [DataMember]
        public bool? AdjustDiscount
        {
            get { return _AdjustDiscount; }
            set { _AdjustDiscount = value; }
        }
        #endregion

        #region AdjustGap 
        private decimal? _AdjustGap;
        [DataMember]
        public decimal? AdjustGap
        {
            get { return _AdjustGap; }
            set { _AdjustGap = value; }
        }
        #endregion

        #region PrintBill 
        /// <summary>
        /// A null PrintBill is not the same as false; a test written as PrintBill == true treats
        /// null as false.
        /// </summary>
        private bool? _PrintBill;
        [DataMember]
        public bool? PrintBill
        {
            get { return _PrintBill; }
            set { _PrintBill = value; }
        }
        #endregion

        #region AdjustFreeType 
        private int? _AdjustFreeType;
        [DataMember]
        public int? AdjustFreeType
        {
            get { return _AdjustFreeType; }
            set { _AdjustFreeType = value; }
        }
        #endregion

        #region AdjustRcv 
        private decimal? _AdjustRcv;
        [DataMember]
        public decimal? AdjustRcv
        {
            get { return _AdjustRcv; }
            set { _AdjustRcv = value; }
        }
        #endregion

        #region AdjustFact 
        private decimal? _AdjustFact;
        [DataMember]
        public decimal? AdjustFact
        {
            get { return _AdjustFact; }
            set { _AdjustFact = value; }
        }
        #endregion

        #region ScoreDiscountMoney 
        private decimal? _ScoreDiscountMoney;
        [DataMember]
        public decimal? ScoreDiscountMoney
        {
            get { return _ScoreDiscountMoney; }
            set { _ScoreDiscountMoney = value; }
        }
        #endregion

        #region ScoreDiscount 
        private decimal? _ScoreDiscount;
        [DataMember]
        public decimal? ScoreDiscount
        {
            get { return _ScoreDiscount; }
            set { _ScoreDiscount = value; }
        }
        #endregion

        #region ShoppingBillDiscountMoney 
        private decimal? _ShoppingBillDiscountMoney;
        [DataMember]
        public decimal? ShoppingBillDiscountMoney
        {
            get { return _ShoppingBillDiscountMoney; }
            set { _ShoppingBillDiscountMoney = value; }
        }
        #endregion

        #region ShoppingBillDiscount 
        private decimal? _ShoppingBillDiscount;
        [DataMember]
        public decimal? ShoppingBillDiscount
        {
            get { return _ShoppingBillDiscount; }
            set { _ShoppingBillDiscount = value; }
        }
        #endregion

        #region CarType 
        private int? _CarType;
        [DataMember]
        public int? CarType
        {
            get { return _CarType; }
            set { _CarType = value; }
        }
        #endregion

        #region MobileChargeType 
        private int? _MobileChargeType;
        [DataMember]
        public int? MobileChargeType
        {
            get { return _MobileChargeType; }
            set { _MobileChargeType = value; }
        }
        #endregion

        #region ChargeType 
        /// <summary>
        /// MobileChargeType, ChargeType and CalcChargeType are independent int? codes; setting one
        /// does not affect the others, and any integer is accepted.
        /// </summary>
        private int? _ChargeType;
        [DataMember]
        public int? ChargeType
        {
            get { return _ChargeType; }
            set { _ChargeType = value; }
        }
        #endregion

        #region Remark 
        private string _Remark;
        [DataMember]
        public string Remark
        {
            get { return _Remark; }
            set { _Remark = value; }
        }
        #endregion

        #region PayDateTime 
        private DateTime? _PayDateTime;
        [DataMember]
        public DateTime? PayDateTime
        {
            get { return _PayDateTime; }
            set { _PayDateTime = value; }
        }
        #endregion

        #region BillSN 
        private string _BillSN;
        [DataMember]
        public string BillSN
        {
            get { return _BillSN; }
            set { _BillSN = value; }
        }
        #endregion

        #region OutRemarkID 
        private int? _OutRemarkID;
        [DataMember]
        public int? OutRemarkID
        {
            get { return _OutRemarkID; }
            set { _OutRemarkID = value; }
        }
        #endregion

        #region FeiFanCalcCharge 
        private bool? _FeiFanCalcCharge;
        [DataMember]
        public bool? FeiFanCalcCharge
        {
            get { return _FeiFanCalcCharge; }
            set { _FeiFanCalcCharge = value; }
        }
        #endregion

        #region CalcChargeType 
        private int? _CalcChargeType;
        [DataMember]
        public int? CalcChargeType
        {
            get { return _CalcChargeType; }
            set { _CalcChargeType = value; }
        }
        #endregion

        #region UpLoaded 
        /// <summary>
        /// UpLoaded is int?, so besides null it accepts any integer rather than only two states.
        /// The condition type adds a separate Uploaded with different casing.
        /// </summary>
        private int? _UpLoaded;
        [DataMember]
        public int? UpLoaded
        {
            get { return _UpLoaded; }
            set { _UpLoaded = value; }
        }
        #endregion

        #region CarTypeName 
        private string _CarTypeName;
        [DataMember]
        public string CarTypeName
        {
            get { return _CarTypeName; }
            set { _CarTypeName = value; }
        }
        #endregion

        #region CustOrderCreateDateTime 
        private DateTime? _CustOrderCreateDateTime;
        [DataMember]
        public DateTime? CustOrderCreateDateTime
        {
            get { return _CustOrderCreateDateTime; }
            set { _CustOrderCreateDateTime = value; }
        }
        #endregion

        #region FreeCharge 
        private decimal? _FreeCharge;
        [DataMember]
        public decimal? FreeCharge
        {
            get { return _FreeCharge; }
            set { _FreeCharge = value; }
        }
        #endregion

        #region IsFreeName 
        /// <summary>
        /// IsFreeName, PayTypeName and CarTypeName are plain strings stored beside IsFree, PayType
        /// and CarType. No getter derives one from the other, so each pair has to be set together
        /// to stay in step.
        /// </summary>
        private string _IsFreeName;
        [DataMember]
        public string IsFreeName
        {
            get { return _IsFreeName; }
            set { _IsFreeName = value; }
        }
        #endregion

        #region PayTypeName 
        private string _PayTypeName;
        [DataMember]
        public string PayTypeName
        {
            get { return _PayTypeName; }
            set { _PayTypeName = value; }
        }
        #endregion

        #region CustPayType 
        private string _CustPayType;
        [DataMember]
        public string CustPayType
        {
            get { return _CustPayType; }
            set { _CustPayType = value; }
        }
        #endregion

        #region TempPayName 
        private string _TempPayName;
        [DataMember]
        public string TempPayName
        {
            get { return _TempPayName; }
            set { _TempPayName = value; }
        }
        #endregion

        #region DiscountCount 
        private int? _DiscountCount;
        [DataMember]
        public int? DiscountCount
        {
            get { return _DiscountCount; }
            set { _DiscountCount = value; }
        }
        #endregion

        #region DayCharge 
        /// <summary>
        /// Day and night amounts and times, and their ScoreCard counterparts, are stored as given;
        /// nothing checks that they add up to Charge or ChargeTime.
        /// </summary>
        private decimal? _DayCharge;
        [DataMember]
        public decimal? DayCharge
        {
            get { return _DayCharge; }
            set { _DayCharge = value; }
        }
        #endregion

        #region NightCharge 
        private decimal? _NightCharge;
        [DataMember]
        public decimal? NightCharge
        {
            get { return _NightCharge; }
            set { _NightCharge = value; }
        }
        #endregion

        #region DayChargeTime 
        private int? _DayChargeTime;
        [DataMember]
        public int? DayChargeTime
        {
            get { return _DayChargeTime; }
            set { _DayChargeTime = value; }
        }
        #endregion

        #region NightChargeTime 
        private int? _NightChargeTime;
        [DataMember]
        public int? NightChargeTime
        {
            get { return _NightChargeTime; }
            set { _NightChargeTime = value; }
        }
        #endregion

        #region ScoreCardDayCharge 
        private decimal? _ScoreCardDayCharge;
        [DataMember]
        public decimal? ScoreCardDayCharge
        {
            get { return _ScoreCardDayCharge; }
            set { _ScoreCardDayCharge = value; }
        }
        #endregion

        #region ScoreCardNightCharge 
        private decimal? _ScoreCardNightCharge;
        [DataMember]
        public decimal? ScoreCardNightCharge
        {
            get { return _ScoreCardNightCharge; }
            set { _ScoreCardNightCharge = value; }
        }
        #endregion

        #region ScoreCardDayChargeTime 
        private int? _ScoreCardDayChargeTime;
        [DataMember]
        public int? ScoreCardDayChargeTime
        {
            get { return _ScoreCardDayChargeTime; }
            set { _ScoreCardDayChargeTime = value; }
        }
        #endregion

        #region ScoreCardNightChargeTime 
        private int? _ScoreCardNightChargeTime;
        [DataMember]
        public int? ScoreCardNightChargeTime
        {
            get { return _ScoreCardNightChargeTime; }
            set { _ScoreCardNightChargeTime = value; }
        }
        #endregion

        #region LicensePlate 
        /// <summary>
        /// LicensePlate is kept exactly as given, with no trimming or case change, so any
        /// comparison of plates depends on how the caller normalised them.
        /// </summary>
        private string _LicensePlate;
        [DataMember]
        public string LicensePlate
        {
            get { return _LicensePlate; }
            set { _LicensePlate = value; }
        }
        #endregion

        #region PostDateTime     
        /// <summary>
        /// Like the other optional timestamps, a null here means no value and is serialized as nil
        /// rather than as a date.
        /// </summary>
        private DateTime? _PostDateTime;
        [DataMember]
        public DateTime? PostDateTime
        {
            get { return _PostDateTime; }
            set { _PostDateTime = value; }
        }
        #endregion

        #region CloudTradeNo 
        /// <summary>
        /// Like the other string identifiers, CloudTradeNo has no format or length check in this
        /// type.
        /// </summary>
        private string _CloudTradeNo;
        [DataMember]
        public string CloudTradeNo
        {
            get { return _CloudTradeNo; }
            set { _CloudTradeNo = value; }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// DataContractAttribute is not inherited, so the derived type needs its own. Its serialized
    /// form contains all base members first, then the members added here.
    /// </summary>
    [DataContract]
    public class InOutChargeCenterConditionModel : InOutChargeCenterModel
    {
        #region ChargeBeginDate 
        /// <summary>
        /// ChargeBeginDate and ChargeEndDate are non-nullable, so an unset bound reads as
        /// DateTime.MinValue; nothing checks that the begin date precedes the end date.
        /// </summary>
        private DateTime _ChargeBeginDate;
        [DataMember]
        public DateTime ChargeBeginDate
        {
            get { return _ChargeBeginDate; }
            set { _ChargeBeginDate = value; }
        }
        #endregion

        #region ChargeEndDate 
        private DateTime _ChargeEndDate;
        [DataMember]
        public DateTime ChargeEndDate
        {
            get { return _ChargeEndDate; }
            set { _ChargeEndDate = value; }
        }
        #endregion

        #region TopCount 
        /// <summary>
        /// TopCount is nullable, so null and 0 stay distinct; what either one means is decided by
        /// whatever consumes the condition.
        /// </summary>
        private int? _TopCount;
        [DataMember]
        public int? TopCount
        {
            get { return _TopCount; }
            set { _TopCount = value; }
        }
        #endregion

        /// <summary>
        /// LastDays has no range check, so a negative value is stored as given.
        /// </summary>
        private int? _LastDays;
        [DataMember]
        public int? LastDays
        {
            get { return _LastDays; }
            set { _LastDays = value; }
        }

        /// <summary>
        /// Uploaded is a different member from the inherited UpLoaded, with its own backing field
        /// and serialized name. Setting one leaves the other unchanged; for example, Uploaded = 1
        /// keeps UpLoaded at null.
        /// </summary>
        private int? _Uploaded;
        [DataMember]
        public int? Uploaded
        {
            get { return _Uploaded; }
            set { _Uploaded = value; }
        }
    }

}
