/*
 * Carries the data for confirming a payment, adding amounts, times, plate and receipt details to
 * its Parameter base. Every stored property is a plain field wrapper with no checks. The single
 * computed member, ParkTimeSpan, derives the parked duration from InTime and CalcEndTime on every
 * read, so both must be set before it is read.
 */
using System;

namespace ALROREN.Park.Charge {
    /// <summary>
    /// 确认支付请求对象
    /// </summary>
    public class CommitParameter : Parameter {
        /// <summary>
        /// Both DateTime fields default to DateTime.MinValue when never set, which skews
        /// ParkTimeSpan.
        /// </summary>
        private DateTime _calcEndTime;
        private string _numNo;
        private string _carNo;
        /// <summary>
        /// PayAmount and Aeceivable are independent decimals; nothing here checks that one equals
        /// or stays within the other.
        /// </summary>
        private decimal _payAmount;
        private decimal _aeceivable;
        private DateTime _inTime;
        /// <summary>
        /// Unlike InTime, the payment time is a string, so its format is whatever the caller
        /// supplies.
        /// </summary>
        private string _payDateTime;
        private string _billSN;
        private string _remark;
        /// <summary>
        /// Nullable ints: null means the value was not supplied and stays distinct from zero.
        /// </summary>
        private int? _sourceFlag;
        private long _calcId;
        private int? _freeType;
        private string _wsNo;
        /// <summary>
        /// Defaults to false; this class only stores the flag and does not act on it.
        /// </summary>
        private bool _onlyPartialFee;

        /// <summary>
        /// 计费结束时间
        /// </summary>
        public DateTime CalcEndTime {
            get {
                return this._calcEndTime;
            }
            set {
                this._calcEndTime = value;
            }
        }

        /// <summary>
        /// 收费员编号
        /// </summary>
        public string NumNo {
            get {
                return this._numNo;
            }
            set {
                this._numNo = value;
            }
        }

        /// <summary>
        /// 付款车牌
        /// </summary>
        public string CarNo {
            get {
                return this._carNo;
            }
            set {
                this._carNo = value;
            }
        }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayAmount {
            get {
                return this._payAmount;
            }
            set {
                this._payAmount = value;
            }
        }

        /// <summary>
        /// 应收金额
        /// </summary>
        public decimal Aeceivable {
            get {
                return this._aeceivable;
            }
            set {
                this._aeceivable = value;
            }
        }

        /// <summary>
        /// 车辆进场时间
        /// </summary>
        public DateTime InTime {
            get {
                return this._inTime;
            }
            set {
                this._inTime = value;
            }
        }

        /// <summary>
        /// 收费时间
        /// </summary>
        public string PayDateTime {
            get {
                return this._payDateTime;
            }
            set {
                this._payDateTime = value;
            }
        }

        /// <summary>
        /// 路边小票流水号
        /// </summary>
        public string BillSN {
            get {
                return this._billSN;
            }
            set {
                this._billSN = value;
            }
        }

        /// <summary>
        /// 缴费备注
        /// </summary>
        public string Remark {
            get {
                return this._remark;
            }
            set {
                this._remark = value;
            }
        }

        /// <summary>
        /// 收费来源
        /// </summary>
        public int? SourceFlag {
            get {
                return this._sourceFlag;
            }
            set {
                this._sourceFlag = value;
            }
        }

        public long CalcID {
            get {
                return this._calcId;
            }
            set {
                this._calcId = value;
            }
        }

        public int? FreeType {
            get {
                return this._freeType;
            }
            set {
                this._freeType = value;
            }
        }

        public string WSNo {
            get {
                return this._wsNo;
            }
            set {
                this._wsNo = value;
            }
        }

        /// <summary>
        /// 只产生部分费用
        /// </summary>
        public bool OnlyPartialFee {
            get {
                return this._onlyPartialFee;
            }
            set {
                this._onlyPartialFee = value;
            }
        }

        /// <summary>
        /// Subtracts InTime from CalcEndTime, for example entry 08:00 and calculation end 10:30
        /// give 02:30:00. If CalcEndTime precedes InTime the span is negative, and if only InTime
        /// is left at its default the span covers thousands of years. The subtraction ignores
        /// DateTimeKind, so mixing local and UTC values shifts the result by the offset.
        /// </summary>
        public TimeSpan ParkTimeSpan {
            get { return
                this.CalcEndTime
                - this.InTime; }
        }
    }
}
