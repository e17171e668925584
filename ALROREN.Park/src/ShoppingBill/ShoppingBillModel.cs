/*
 * Holds one shopping receipt record as plain fields behind get/set properties, for transfer as a
 * data contract. The properties carry amounts, times, card and discount data and flags. No
 * accessor validates or derives a value, so any rule between fields, such as which RecordType a
 * field applies to, is left to the code that fills the object.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.ShoppingBill
{
    #region 购物小票

    /// <summary>
    /// 购物小票
    /// </summary>
    [DataContract]
    public class ShoppingBillModel
    {
        /// <summary>
        /// The class is [DataContract], so only members marked [DataMember] go over WCF.
        /// Every property below, ShoppingBillID through DiscountRate, is marked and is sent.
        /// </summary>
        private Int64 _shoppingBillId;
        /// <summary>
        /// Reference-typed fields such as the string fields start as null until a setter or the
        /// deserializer assigns them.
        /// </summary>
        private string _shoppingBillNumber;
        /// <summary>
        /// This field, _useDateTime and _calcDateTime default to DateTime.MinValue, so an unset
        /// time cannot be told apart from that value.
        /// </summary>
        private DateTime _shoppingDateTime;
        /// <summary>
        /// The decimal money fields and all int fields start at 0, so an amount never assigned
        /// reads the same as a zero amount.
        /// </summary>
        private decimal _shoppingMoney;
        private int _shoppingDevId;
        private DateTime _useDateTime;
        private int _sourceFlag;
        private int _calcFlag;
        private string _orderNo;
        private string _cardId;
        private string _cardNo;
        private int _businessId;
        private int _discountId;
        private int _recordType;
        private decimal _calcAmount;
        private decimal _realAmount;
        /// <summary>
        /// Backs the UsedType property. The field and property names differ, so a search for one
        /// will not find the other.
        /// </summary>
        private int _useType;
        private string _barCode;
        private DateTime _calcDateTime;
        private string _workStationNo;
        private int _chargeSeqNo;
        /// <summary>
        /// Starts false, so a receipt reads as unused until something sets Used.
        /// </summary>
        private bool _used;
        private string _numNo;
        private string _discountName;
        private int _presentType;
        private int _discountRate;

        /// <summary>
        /// 小票ID
        /// </summary>
        [DataMember]
        public virtual Int64 ShoppingBillID
        {
            // ShoppingBillID through OrderNo are declared virtual, so a subclass may override
            // their accessors. CardID and the properties after it are not virtual.
            get { return _shoppingBillId; }
            set { _shoppingBillId = value; }
        }

        /// <summary>
        /// 小票单号
        /// </summary>
        [DataMember]
        public virtual string ShoppingBillNumber
        {
            get { return _shoppingBillNumber; }
            set { _shoppingBillNumber = value; }
        }

        /// <summary>
        /// 小票时间
        /// </summary>
        [DataMember]
        public virtual DateTime ShoppingDateTime
        {
            get { return _shoppingDateTime; }
            set { _shoppingDateTime = value; }
        }

        /// <summary>
        /// 小票金额
        /// </summary>
        [DataMember]
        public virtual decimal ShoppingMoney
        {
            get { return _shoppingMoney; }
            set { _shoppingMoney = value; }
        }

        /// <summary>
        /// 小票发生设备ID
        /// </summary>
        [DataMember]
        public virtual int ShoppingDevID
        {
            get { return _shoppingDevId; }
            set { _shoppingDevId = value; }
        }

        /// <summary>
        /// 开始使用时间
        /// </summary>
        [DataMember]
        public virtual DateTime UseDatetime
        {
            // The property is spelled UseDatetime with a lower-case t, unlike CalcDateTime.
            // Because DataMember gives no Name, the contract member takes the property's spelling.
            get { return _useDateTime; }
            set { _useDateTime = value; }
        }

        /// <summary>
        /// 1=车道,2=工作站
        /// </summary>
        [DataMember]
        public virtual int SourceFlag
        {
            // Any int is accepted. Values other than the two listed are stored as given.
            get { return _sourceFlag; }
            set { _sourceFlag = value; }
        }

        /// <summary>
        /// 计费标志
        /// </summary>
        [DataMember]
        public virtual int CalcFlag
        {
            get { return _calcFlag; }
            set { _calcFlag = value; }
        }

        /// <summary>
        /// 第三方订单号，例如：地下赊账缴费订单号,比如在线缴费订单号
        /// </summary>
        [DataMember]
        public virtual string OrderNo
        {
            get { return _orderNo; }
            set { _orderNo = value; }
        }

        /// <summary>
        /// 计费卡物理卡号
        /// </summary>
        [DataMember]
        public string CardID
        {
            get
            {
                return _cardId;
            }
            set
            {
                _cardId = value;
            }
        }

        /// <summary>
        /// 计费卡编号
        /// </summary>
        [DataMember]
        public string CardNo
        {
            get
            {
                return _cardNo;
            }
            set
            {
                _cardNo = value;
            }
        }

        /// <summary>
        /// 营业模式
        /// </summary>
        [DataMember]
        public int BusinessID
        {
            get
            {
                return _businessId;
            }
            set
            {
                _businessId = value;
            }
        }

        /// <summary>
        /// 折扣ID
        /// </summary>
        [DataMember]
        public int DiscountID
        {
            get
            {
                return _discountId;
            }
            set
            {
                _discountId = value;
            }
        }

        /// <summary>
        /// 记录类型：1=卡计费记录、2=固定费率记录、3=现金现额找零记录、4=会员卡打折记录、5=免票卡记录
        /// </summary>
        [DataMember]
        public int RecordType
        {
            get
            {
                // No check ties this value to the listed codes; an out-of-range number is stored
                // unchanged.
                return _recordType;
            }
            set
            {
                _recordType = value;
            }
        }

        /// <summary>
        /// 应收金额
        /// </summary>
        [DataMember]
        public decimal CalcAmount
        {
            get
            {
                // CalcAmount and RealAmount are set independently. Nothing here keeps one equal to
                // or below the other.
                return _calcAmount;
            }
            set
            {
                _calcAmount = value;
            }
        }

        /// <summary>
        /// 实收金额
        /// </summary>
        [DataMember]
        public decimal RealAmount
        {
            get
            {
                return _realAmount;
            }
            set
            {
                _realAmount = value;
            }
        }

        /// <summary>
        /// 赠送入账标记（取值：0- 没有赠送金额；1-赠送金额；<0 赠送金额被使用），实际上赠送金额还可以转入月票账户
        /// </summary>
        [DataMember]
        public int UsedType
        {
            get
            {
                // Signed, so the negative values described above are kept as they are.
                return _useType;
            }
            set
            {
                _useType = value;
            }
        }

        /// <summary>
        /// 小票打印后所形成的条码
        /// </summary>
        [DataMember]
        public string BarCode
        {
            get
            {
                return _barCode;
            }
            set
            {
                _barCode = value;
            }
        }

        /// <summary>
        /// 计费时间（驶出入车辆计费时间）
        /// </summary>
        [DataMember]
        public DateTime CalcDateTime
        {
            get
            {
                return _calcDateTime;
            }
            set
            {
                _calcDateTime = value;
            }
        }

        /// <summary>
        /// 工作站编号，当营业站和计费站不一致，需记录计费工作站编号
        /// </summary>
        [DataMember]
        public string WorkStationNo
        {
            get
            {
                return _workStationNo;
            }
            set
            {
                _workStationNo = value;
            }
        }

        /// <summary>
        /// 对应2.5的小票上计费记录序号
        /// </summary>
        [DataMember]
        public int ChargeSeqNo
        {
            get
            {
                return _chargeSeqNo;
            }
            set
            {
                _chargeSeqNo = value;
            }
        }

        /// <summary>
        /// 是否已经使用
        /// </summary>
        [DataMember]
        public bool Used
        {
            get
            {
                // Separate from UsedType; setting one never changes the other.
                return _used;
            }
            set
            {
                _used = value;
            }
        }

        /// <summary>
        /// 发票号
        /// </summary>
        [DataMember]
        public string NumNo
        {
            get
            {
                return _numNo;
            }
            set
            {
                _numNo = value;
            }
        }

        /// <summary>
        /// 折扣名称（针对 RecordType=4）
        /// </summary>
        [DataMember]
        public string DiscountName
        {
            get
            {
                return _discountName;
            }
            set
            {
                _discountName = value;
            }
        }

        /// <summary>
        /// 赠送卡类型（针对 RecordType=5）
        /// </summary>
        [DataMember]
        public int PresentType
        {
            get
            {
                return _presentType;
            }
            set
            {
                _presentType = value;
            }
        }

        /// <summary>
        /// 折扣率（针对 RecordType=4）
        /// </summary>
        [DataMember]
        public int DiscountRate
        {
            get
            {
                // Held as an int, so a rate is a whole number. Its scale is up to the code that
                // sets and reads it.
                return _discountRate;
            }
            set
            {
                _discountRate = value;
            }
        }
    }

    #endregion 购物小票
}
