/*
 * Holds one payment record as a property bag: order and bar codes, card identifiers, amounts,
 * status, entry and exit times, workstation and operator, and external trade details. Nearly every
 * property is a plain get/set over its own private field, so a value only changes when a caller
 * assigns it. Three string properties are computed on read and ignore assignments: GiveParkTimeStr
 * is OutDate minus ChargeStartTime, and OutDateStr and ChargeStartTimeStr are formatted
 * timestamps. Set OutDate and ChargeStartTime before reading those strings, or they reflect the
 * DateTime.MinValue defaults.
 */
using System;

namespace ALROREN.Park.Entity
{
    /// <summary>
    /// 缴费记录对象
    /// </summary>
    [Serializable()]
    public class Pay_Order : EntityBase<Pay_Order>
    {
        /// <summary>
        /// Reference-type fields such as this one start as null, not empty. Readers of OrderNo,
        /// BarCode and the other string properties must handle null when nothing was assigned.
        /// </summary>
        private string orderNo = default(string);

        public virtual string OrderNo
        {
            get
            {
                return this.orderNo;
            }
            set
            {
                this.orderNo = value;
            }
        }
        private string barCode = default(string);

        public virtual string BarCode
        {
            get
            {
                return this.barCode;
            }
            set
            {
                this.barCode = value;
            }
        }

        private int voucherType = default(int);

        public virtual int VoucherType
        {
            get
            {
                return this.voucherType;
            }
            set
            {
                this.voucherType = value;
            }
        }

        /// <summary>
        /// Card identity is held three ways with different types: this numeric CardInId, the string
        /// CardID and the string CardNo. This class does not relate them to each other or validate
        /// them against each other.
        /// </summary>
        private long cardInId = default(long);

        public virtual long CardInId
        {
            get
            {
                return this.cardInId;
            }
            set
            {
                this.cardInId = value;
            }
        }

        private int payType = default(int);

        public virtual int PayType
        {
            get
            {
                return this.payType;
            }
            set
            {
                this.payType = value;
            }
        }

        /// <summary>
        /// Aeceivable and Amount are independent doubles. Nothing in this class derives one from
        /// the other, so any total must be computed by the caller and then assigned.
        /// </summary>
        private double aeceivable = default(double);

        public virtual double Aeceivable
        {
            get
            {
                return this.aeceivable;
            }
            set
            {
                this.aeceivable = value;
            }
        }

        private double amount = default(double);

        public virtual double Amount
        {
            get
            {
                return this.amount;
            }
            set
            {
                this.amount = value;
            }
        }

        /// <summary>
        /// Status is the numeric state and StatusName is a separately stored string. Setting one
        /// does not update the other, so code that changes Status must also set StatusName wherever
        /// the name is shown.
        /// </summary>
        private int status = default(int);

        public virtual int Status
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
            }
        }

        private int sourceFlag = default(int);

        public virtual int SourceFlag
        {
            get
            {
                return this.sourceFlag;
            }
            set
            {
                this.sourceFlag = value;
            }
        }

        private int purposeType = default(int);

        public virtual int PurposeType
        {
            get
            {
                return this.purposeType;
            }
            set
            {
                this.purposeType = value;
            }
        }

        /// <summary>
        /// DateTime fields default to DateTime.MinValue rather than null. An unset InDate or
        /// OutDate therefore reads as that value, and code must compare against it because a null
        /// check is not possible.
        /// </summary>
        private System.DateTime inDate = default(System.DateTime);

        public virtual System.DateTime InDate
        {
            get
            {
                return this.inDate;
            }
            set
            {
                this.inDate = value;
            }
        }

        /// <summary>
        /// OutDate feeds both GiveParkTimeStr and OutDateStr, so both strings change whenever it is
        /// reassigned.
        /// </summary>
        private System.DateTime outDate = default(System.DateTime);

        public virtual System.DateTime OutDate
        {
            get
            {
                return this.outDate;
            }
            set
            {
                this.outDate = value;
            }
        }

        private string workstationNo = default(string);

        public virtual string WorkstationNo
        {
            get
            {
                return this.workstationNo;
            }
            set
            {
                this.workstationNo = value;
            }
        }

        private int operId = default(int);

        public virtual int OperID
        {
            get
            {
                return this.operId;
            }
            set
            {
                this.operId = value;
            }
        }

        private int chargeSeqNo = default(int);

        public virtual int ChargeSeqNo
        {
            get
            {
                return this.chargeSeqNo;
            }
            set
            {
                this.chargeSeqNo = value;
            }
        }

        private string cardId = default(string);

        public virtual string CardID
        {
            get
            {
                return this.cardId;
            }
            set
            {
                this.cardId = value;
            }
        }

        private int cardMaterial = default(int);

        public virtual int CardMaterial
        {
            get
            {
                return this.cardMaterial;
            }
            set
            {
                this.cardMaterial = value;
            }
        }

        private string cardNo = default(string);

        public virtual string CardNo
        {
            get
            {
                return this.cardNo;
            }
            set
            {
                this.cardNo = value;
            }
        }

        /// <summary>
        /// ScoreMoney, ShoppingMoney and DiscountMoney are stored exactly as given. No property
        /// here combines them with Amount or Aeceivable.
        /// </summary>
        private double scoreMoney = default(double);

        public virtual double ScoreMoney
        {
            get
            {
                return this.scoreMoney;
            }
            set
            {
                this.scoreMoney = value;
            }
        }

        private double shoppingMoney = default(double);

        public virtual double ShoppingMoney
        {
            get
            {
                return this.shoppingMoney;
            }
            set
            {
                this.shoppingMoney = value;
            }
        }

        private double discountMoney = default(double);

        public virtual double DiscountMoney
        {
            get
            {
                return this.discountMoney;
            }
            set
            {
                this.discountMoney = value;
            }
        }


        /// <summary>
        /// The field is tradeNo but the public property is Trade_No. Code that binds by property
        /// name must use the underscored form, and the same holds for Trade_Time.
        /// </summary>
        private string tradeNo = default(string);

        public virtual string Trade_No
        {
            get
            {
                return this.tradeNo;
            }
            set
            {
                this.tradeNo = value;
            }
        }

        /// <summary>
        /// Unlike InDate and OutDate, the trade time is nullable and stays null until assigned.
        /// Readers must check HasValue before using Value.
        /// </summary>
        private System.Nullable<System.DateTime> tradeTime = default(System.Nullable<System.DateTime>);

        public virtual System.Nullable<System.DateTime> Trade_Time
        {
            get
            {
                return this.tradeTime;
            }
            set
            {
                this.tradeTime = value;
            }
        }

        private string alipay = default(string);

        public virtual string Alipay
        {
            get
            {
                return this.alipay;
            }
            set
            {
                this.alipay = value;
            }
        }

        private string statusName = default(string);

        public virtual string StatusName
        {
            get
            {
                return this.statusName;
            }
            set
            {
                this.statusName = value;
            }
        }

        private string licensePlate = default(string);

        public virtual string LicensePlate
        {
            get
            {
                return this.licensePlate;
            }
            set
            {
                this.licensePlate = value;
            }
        }

        /// <summary>
        /// InDate_Str is stored text with no link to InDate. Unlike OutDateStr it is not computed,
        /// so it keeps the last assigned value even if InDate later changes.
        /// </summary>
        private string inDateStr = default(string);

        public virtual string InDate_Str
        {
            get
            {
                return this.inDateStr;
            }
            set
            {
                this.inDateStr = value;
            }
        }

        //计费时长
        public string GiveParkTimeStr
        {
            // Subtracts ChargeStartTime from OutDate and prints the TimeSpan's Days, Hours and
            // Minutes with the 天, 小时 and 分钟 units. Seconds are dropped, and Days absorbs
            // everything past 24 hours. Example: a start of 08:00 and an OutDate of 10:45 the next
            // day give a span of 26 hours 45 minutes, shown as 1天2小时45分钟. With both times unset,
            // the span is zero and the text is 0天0小时0分钟.
            get
            {
                TimeSpan ts1 = this.OutDate - this.ChargeStartTime;
               return ts1.Days.ToString() + "天" + ts1.Hours.ToString() + "小时" + ts1.Minutes.ToString() + "分钟";
            }
            // The empty setter accepts and discards any assignment, so the value is always
            // recomputed from the two stored times.
            set
            { }
        }

        public string OutDateStr
        {
            get
            {
                // HH gives a 24-hour clock, so a time of 14:05 prints with 14 rather than 02. An
                // unset OutDate prints the DateTime.MinValue timestamp.
                return this.OutDate.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set { }
        }

        /// <summary>
        /// Start of the charged period used by GiveParkTimeStr. It is stored separately from
        /// InDate, and nothing here sets one from the other.
        /// </summary>
        private DateTime chargeStartTime = default(DateTime);

        /// <summary>
        /// Unlike most properties in this class, ChargeStartTime and PayRequestSource are not
        /// virtual, so subclasses cannot override them.
        /// </summary>
        public System.DateTime ChargeStartTime
        {
            get
            {
                return this.chargeStartTime;
            }
            set
            {
                this.chargeStartTime = value;
            }
        }

        public string ChargeStartTimeStr
        {
            get
            {
                // Uses the same pattern as OutDateStr, so the two timestamps line up when shown
                // side by side. Its empty setter likewise ignores assignments.
                return this.ChargeStartTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set { }

        }
        private PayRequestSource payRequestSource = default(PayRequestSource);

        public PayRequestSource PayRequestSource
        {
            get
            {
                return this.payRequestSource;
            }
            set
            {
                this.payRequestSource = value;
            }
        }
    }
}
