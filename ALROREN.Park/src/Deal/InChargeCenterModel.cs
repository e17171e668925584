/*
 * Holds one charge record for a parked vehicle, covering identifiers, charge times, amounts,
 * discounts, adjustments and payment details. It is a data-contract type whose properties each
 * wrap one private field with no validation or derived values. Most members carry DataMember and
 * so cross data-contract serialization; ThirdBusinessId, LicensePlate and EInvoiceID do not and
 * are dropped there. Optional numbers and times are nullable so an unset value stays distinct from
 * zero, while the bool and non-nullable fields fall back to their type defaults.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Deal {
    /// <summary>
    /// DataContract is opt-in: only members marked DataMember are written or read, and with no Name
    /// set each member is serialized under its property name.
    /// </summary>
    [DataContract]
    public class InChargeCenterModel {
        /// <summary>
        /// AutoId and CardInId are non-nullable longs, so an unset id reads as zero rather than
        /// null.
        /// </summary>
        private long _autoId;
        private string _cardNo;
        private long _cardInId;
        /// <summary>
        /// One of three fields whose properties lack DataMember; their values are lost when the
        /// object goes through the data contract.
        /// </summary>
        private string _thirdBusinessId;
        private string _licensePlate;
        /// <summary>
        /// Defaults to zero and is not part of the data contract.
        /// </summary>
        private long _eInvoiceId;
        /// <summary>
        /// Non-nullable, so an unset value is DateTime.MinValue, unlike the nullable in and out
        /// charge times below.
        /// </summary>
        private DateTime _chargeDateTime;
        private string _chargeWorkStationNo;
        /// <summary>
        /// CenterCharge and DeviceCharge are independent flags; nothing prevents both being true or
        /// both false.
        /// </summary>
        private bool _centerCharge;
        private bool _deviceCharge;
        /// <summary>
        /// ParkTime and ChargeTime are nullable longs whose unit this class does not fix; null
        /// means no value was recorded.
        /// </summary>
        private long? _parkTime;
        /// <summary>
        /// ChargeInDateTime and ChargeOutDateTime are stored as given; no check keeps the out time
        /// after the in time, and nothing derives ChargeTime from them.
        /// </summary>
        private DateTime? _chargeInDateTime;
        private DateTime? _chargeOutDateTime;
        private long? _chargeTime;
        /// <summary>
        /// The money fields use decimal? so amounts keep exact decimal fractions and null stays
        /// distinct from a zero charge; no field here is computed from the others.
        /// </summary>
        private decimal? _charge;
        private decimal? _amount;
        /// <summary>
        /// An int?, unlike the long? ParkTime, so values past int.MaxValue cannot be stored here.
        /// </summary>
        private int? _discountParktime;
        private decimal? _discountMoney;
        private decimal? _discount;
        private decimal? _aeceivable;
        /// <summary>
        /// Charger, PayType and the other int? codes hold numbers whose meanings this class does
        /// not define; null means not set.
        /// </summary>
        private int? _charger;
        private int? _payType;
        /// <summary>
        /// IsFree is stored apart from the amounts, so a record can be marked free while Charge
        /// still holds a value.
        /// </summary>
        private bool _isFree;
        private string _businessNumber;
        /// <summary>
        /// BusinessNumber, POSNumber and ExchangeId are free strings; they start null and are not
        /// checked for format or uniqueness.
        /// </summary>
        private string _posNumber;
        private string _exchangeId;
        /// <summary>
        /// AdjustDiscount is a plain bool while the other Adjust fields are nullable; the class
        /// keeps no link between them, so the values may be set while the flag is false.
        /// </summary>
        private bool _adjustDiscount;
        private decimal? _adjustGap;
        private bool _printBill;
        private int? _adjustFreeType;
        private decimal? _adjustRcv;
        private decimal? _adjustFact;
        /// <summary>
        /// Score and shopping-bill discounts each come as a money and a discount pair; neither pair
        /// is checked against Discount or DiscountMoney.
        /// </summary>
        private decimal? _scoreDiscountMoney;
        private decimal? _scoreDiscount;
        private decimal? _shoppingBillDiscountMoney;
        private decimal? _shoppingBillDiscount;
        /// <summary>
        /// CarType is a nullable numeric code, while CarTypeName stores a text label independently;
        /// nothing keeps the two in step.
        /// </summary>
        private int? _carType;
        private int? _mobileChargeType;
        private int? _chargeType;
        private string _remark;
        /// <summary>
        /// PayDateTime is a DateTime? here, whereas CommitParameter carries the payment time as a
        /// string, so moving a value between them needs parsing or formatting.
        /// </summary>
        private DateTime? _payDateTime;
        private string _billSN;
        private int? _outRemarkId;
        /// <summary>
        /// A plain flag stored as is; the class does not act on it.
        /// </summary>
        private bool _feiFanCalcCharge;
        private int? _calcChargeType;
        /// <summary>
        /// UpLoaded is an int? rather than a bool, so it can hold null and any integer, not just
        /// two states.
        /// </summary>
        private int? _upLoaded;
        private string _carTypeName;

        [DataMember]
        public long AutoId {
            get {
                return this._autoId;
            }
            set {
                this._autoId = value;
            }
        }

        [DataMember]
        public string CardNo {
            get {
                return this._cardNo;
            }
            set {
                this._cardNo = value;
            }
        }

        [DataMember]
        public long CardInId {
            get {
                return this._cardInId;
            }
            set {
                this._cardInId = value;
            }
        }

        /// <summary>
        /// No DataMember: skipped by data-contract serialization, so a deserialized instance has
        /// null here.
        /// </summary>
        public string ThirdBusinessId {
            get {
                return this._thirdBusinessId;
            }
            set {
                this._thirdBusinessId = value;
            }
        }

        /// <summary>
        /// As with ThirdBusinessId, without DataMember the plate is not serialized through the
        /// contract and comes back null.
        /// </summary>
        public string LicensePlate {
            get {
                return this._licensePlate;
            }
            set {
                this._licensePlate = value;
            }
        }

        /// <summary>
        /// Also outside the contract; after a data-contract round trip this reads as zero.
        /// </summary>
        public long EInvoiceID {
            get {
                return this._eInvoiceId;
            }
            set {
                this._eInvoiceId = value;
            }
        }

        [DataMember]
        public DateTime ChargeDateTime {
            get {
                return this._chargeDateTime;
            }
            set {
                this._chargeDateTime = value;
            }
        }

        [DataMember]
        public string ChargeWorkStationNo {
            get {
                return this._chargeWorkStationNo;
            }
            set {
                this._chargeWorkStationNo = value;
            }
        }

        [DataMember]
        public bool CenterCharge {
            get {
                return this._centerCharge;
            }
            set {
                this._centerCharge = value;
            }
        }

        [DataMember]
        public bool DeviceCharge {
            get {
                return this._deviceCharge;
            }
            set {
                this._deviceCharge = value;
            }
        }

        [DataMember]
        public long? ParkTime {
            get {
                return this._parkTime;
            }
            set {
                this._parkTime = value;
            }
        }

        [DataMember]
        public DateTime? ChargeInDateTime {
            get {
                return this._chargeInDateTime;
            }
            set {
                this._chargeInDateTime = value;
            }
        }

        [DataMember]
        public DateTime? ChargeOutDateTime {
            get {
                return this._chargeOutDateTime;
            }
            set {
                this._chargeOutDateTime = value;
            }
        }

        [DataMember]
        public long? ChargeTime {
            get {
                return this._chargeTime;
            }
            set {
                this._chargeTime = value;
            }
        }

        [DataMember]
        public decimal? Charge {
            get {
                return this._charge;
            }
            set {
                this._charge = value;
            }
        }

        [DataMember]
        public decimal? Amount {
            get {
                return this._amount;
            }
            set {
                this._amount = value;
            }
        }

        [DataMember]
        public int? DiscountParktime {
            get {
                return this._discountParktime;
            }
            set {
                this._discountParktime = value;
            }
        }

        [DataMember]
        public decimal? DiscountMoney {
            get {
                return this._discountMoney;
            }
            set {
                this._discountMoney = value;
            }
        }

        [DataMember]
        public decimal? Discount {
            get {
                return this._discount;
            }
            set {
                this._discount = value;
            }
        }

        /// <summary>
        /// Shares its spelling with CommitParameter.Aeceivable; the serialized name follows the
        /// spelling as written.
        /// </summary>
        [DataMember]
        public decimal? Aeceivable {
            get {
                return this._aeceivable;
            }
            set {
                this._aeceivable = value;
            }
        }

        [DataMember]
        public int? Charger {
            get {
                return this._charger;
            }
            set {
                this._charger = value;
            }
        }

        [DataMember]
        public int? PayType {
            get {
                return this._payType;
            }
            set {
                this._payType = value;
            }
        }

        [DataMember]
        public bool IsFree {
            get {
                return this._isFree;
            }
            set {
                this._isFree = value;
            }
        }

        [DataMember]
        public string BusinessNumber {
            get {
                return this._businessNumber;
            }
            set {
                this._businessNumber = value;
            }
        }

        [DataMember]
        public string POSNumber {
            get {
                return this._posNumber;
            }
            set {
                this._posNumber = value;
            }
        }

        [DataMember]
        public string ExchangeId {
            get {
                return this._exchangeId;
            }
            set {
                this._exchangeId = value;
            }
        }

        [DataMember]
        public bool AdjustDiscount {
            get {
                return this._adjustDiscount;
            }
            set {
                this._adjustDiscount = value;
            }
        }

        [DataMember]
        public decimal? AdjustGap {
            get {
                return this._adjustGap;
            }
            set {
                this._adjustGap = value;
            }
        }

        [DataMember]
        public bool PrintBill {
            get {
                return this._printBill;
            }
            set {
                this._printBill = value;
            }
        }

        [DataMember]
        public int? AdjustFreeType {
            get {
                return this._adjustFreeType;
            }
            set {
                this._adjustFreeType = value;
            }
        }

        [DataMember]
        public decimal? AdjustRcv {
            get {
                return this._adjustRcv;
            }
            set {
                this._adjustRcv = value;
            }
        }

        [DataMember]
        public decimal? AdjustFact {
            get {
                return this._adjustFact;
            }
            set {
                this._adjustFact = value;
            }
        }

        [DataMember]
        public decimal? ScoreDiscountMoney {
            get {
                return this._scoreDiscountMoney;
            }
            set {
                this._scoreDiscountMoney = value;
            }
        }

        [DataMember]
        public decimal? ScoreDiscount {
            get {
                return this._scoreDiscount;
            }
            set {
                this._scoreDiscount = value;
            }
        }

        [DataMember]
        public decimal? ShoppingBillDiscountMoney {
            get {
                return this._shoppingBillDiscountMoney;
            }
            set {
                this._shoppingBillDiscountMoney = value;
            }
        }

        [DataMember]
        public decimal? ShoppingBillDiscount {
            get {
                return this._shoppingBillDiscount;
            }
            set {
                this._shoppingBillDiscount = value;
            }
        }

        [DataMember]
        public int? CarType {
            get {
                return this._carType;
            }
            set {
                this._carType = value;
            }
        }

        [DataMember]
        public int? MobileChargeType {
            get {
                return this._mobileChargeType;
            }
            set {
                this._mobileChargeType = value;
            }
        }

        [DataMember]
        public int? ChargeType {
            get {
                return this._chargeType;
            }
            set {
                this._chargeType = value;
            }
        }

        [DataMember]
        public string Remark {
            get {
                return this._remark;
            }
            set {
                this._remark = value;
            }
        }

        [DataMember]
        public DateTime? PayDateTime {
            get {
                return this._payDateTime;
            }
            set {
                this._payDateTime = value;
            }
        }

        [DataMember]
        public string BillSN {
            get {
                return this._billSN;
            }
            set {
                this._billSN = value;
            }
        }

        [DataMember]
        public int? OutRemarkID {
            get {
                return this._outRemarkId;
            }
            set {
                this._outRemarkId = value;
            }
        }

        [DataMember]
        public bool FeiFanCalcCharge {
            get {
                return this._feiFanCalcCharge;
            }
            set {
                this._feiFanCalcCharge = value;
            }
        }

        [DataMember]
        public int? CalcChargeType {
            get {
                return this._calcChargeType;
            }
            set {
                this._calcChargeType = value;
            }
        }

        [DataMember]
        public int? UpLoaded {
            get {
                return this._upLoaded;
            }
            set {
                this._upLoaded = value;
            }
        }

        /// <summary>
        /// The last contract member; like the others it is serialized under its property name.
        /// </summary>
        [DataMember]
        public string CarTypeName {
            get {
                return this._carTypeName;
            }
            set {
                this._carTypeName = value;
            }
        }
    }
}
