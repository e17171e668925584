namespace ALROREN.Park.Entity
{
    using System;

    /// <summary>
    /// Entity class for database table "Park_ShoppingBill".
    /// </summary>
    [Serializable]
    public class Park_ShoppingBill : EntityBase<Park_ShoppingBill>
    {
        #region field variables...
        /// <summary>
        /// Generated field variable for "ShoppingBillID".
        /// </summary>
        private long _shoppingbillid;

        /// <summary>
        /// Generated field variable for "BarCode".
        /// </summary>
        private string _barcode;

        /// <summary>
        /// Generated field variable for "ShoppingBillNumber".
        /// </summary>
        private string _shoppingbillnumber;

        /// <summary>
        /// Generated field variable for "ShoppingDateTime".
        /// </summary>
        private DateTime _shoppingdatetime;

        /// <summary>
        /// Generated field variable for "ShoppingMoney".
        /// </summary>
        private decimal _shoppingmoney;

        /// <summary>
        /// Generated field variable for "CardID".
        /// </summary>
        private string _cardid;

        /// <summary>
        /// Generated field variable for "CardNo".
        /// </summary>
        private string _cardno;

        /// <summary>
        /// Generated field variable for "BusinessID".
        /// </summary>
        private int _businessid;

        /// <summary>
        /// Generated field variable for "DiscountID".
        /// </summary>
        private int _discountid;

        /// <summary>
        /// Generated field variable for "ShoppingDevID".
        /// </summary>
        private int _shoppingdevid;

        /// <summary>
        /// Generated field variable for "RecordType".
        /// </summary>
        private int _recordtype;

        /// <summary>
        /// Generated field variable for "CalcAmount".
        /// </summary>
        private decimal _calcamount;

        /// <summary>
        /// Generated field variable for "RealAmount".
        /// </summary>
        private decimal _realamount;

        /// <summary>
        /// Generated field variable for "UsedType".
        /// </summary>
        private int _usedtype;

        /// <summary>
        /// Generated field variable for "CalcDatetime".
        /// </summary>
        private DateTime _calcdatetime;

        /// <summary>
        /// Generated field variable for "WorkstationNo".
        /// </summary>
        private string _workstationno;

        /// <summary>
        /// Generated field variable for "ChargeSeqNo".
        /// </summary>
        private int _chargeseqno;

        /// <summary>
        /// Generated field variable for "Used".
        /// </summary>
        private bool _used;

        /// <summary>
        /// Generated field variable for "UseDatetime".
        /// </summary>
        private DateTime _usedatetime;

        /// <summary>
        /// Generated field variable for "SourceFlag".
        /// </summary>
        private int _SourceFlag;

        /// <summary>
        /// Generated field variable for "OrderNo".
        /// </summary>
        private string _OrderNo;
        #endregion

        #region constructors...
        /// <summary>
        /// Generated constructor for Park_ShoppingBillEntity.
        /// </summary>
        public Park_ShoppingBill()
        {
        }
        #endregion

        #region properties...
        /// <summary>
        /// Get or set the ShoppingBillID.
        /// </summary>
        public virtual long ShoppingBillID
        {
            // Generated entity. Value-type fields default to 0, false or DateTime.MinValue until
            // assigned, so an unset DateTime cannot be told from a real earliest date.
            get { return _shoppingbillid; }
            set { _shoppingbillid = value; }
        }

        /// <summary>
        /// Get or set the BarCode.
        /// </summary>
        public virtual string BarCode
        {
            get { return _barcode; }
            set { _barcode = value; }
        }

        /// <summary>
        /// Get or set the ShoppingBillNumber.
        /// </summary>
        public virtual string ShoppingBillNumber
        {
            get { return _shoppingbillnumber; }
            set { _shoppingbillnumber = value; }
        }

        /// <summary>
        /// Get or set the ShoppingDateTime.
        /// </summary>
        public virtual DateTime ShoppingDateTime
        {
            get { return _shoppingdatetime; }
            set { _shoppingdatetime = value; }
        }

        /// <summary>
        /// Get or set the ShoppingMoney.
        /// </summary>
        public virtual decimal ShoppingMoney
        {
            // The money fields are decimal, so amounts keep exact cents with no binary rounding.
            get { return _shoppingmoney; }
            set { _shoppingmoney = value; }
        }

        /// <summary>
        /// Get or set the CardID.
        /// </summary>
        public virtual string CardID
        {
            get { return _cardid; }
            set { _cardid = value; }
        }

        /// <summary>
        /// Get or set the CardNo.
        /// </summary>
        public virtual string CardNo
        {
            get { return _cardno; }
            set { _cardno = value; }
        }

        /// <summary>
        /// Get or set the BusinessID.
        /// </summary>
        public virtual int BusinessID
        {
            get { return _businessid; }
            set { _businessid = value; }
        }

        /// <summary>
        /// Get or set the DiscountID.
        /// </summary>
        public virtual int DiscountID
        {
            get { return _discountid; }
            set { _discountid = value; }
        }

        /// <summary>
        /// Get or set the ShoppingDevID.
        /// </summary>
        public virtual int ShoppingDevID
        {
            get { return _shoppingdevid; }
            set { _shoppingdevid = value; }
        }

        /// <summary>
        /// Get or set the RecordType.
        /// </summary>
        public virtual int RecordType
        {
            get { return _recordtype; }
            set { _recordtype = value; }
        }

        /// <summary>
        /// Get or set the CalcAmount.
        /// </summary>
        public virtual decimal CalcAmount
        {
            // CalcAmount and RealAmount are separate fields, so the computed figure and the amount
            // actually applied can differ and both are kept.
            get { return _calcamount; }
            set { _calcamount = value; }
        }

        /// <summary>
        /// Get or set the RealAmount.
        /// </summary>
        public virtual decimal RealAmount
        {
            get { return _realamount; }
            set { _realamount = value; }
        }

        /// <summary>
        /// Get or set the UsedType.
        /// </summary>
        public virtual int UsedType
        {
            get { return _usedtype; }
            set { _usedtype = value; }
        }

        /// <summary>
        /// Get or set the CalcDatetime.
        /// </summary>
        public virtual DateTime CalcDatetime
        {
            get { return _calcdatetime; }
            set { _calcdatetime = value; }
        }

        /// <summary>
        /// Get or set the WorkstationNo.
        /// </summary>
        public virtual string WorkstationNo
        {
            get { return _workstationno; }
            set { _workstationno = value; }
        }

        /// <summary>
        /// Get or set the ChargeSeqNo.
        /// </summary>
        public virtual int ChargeSeqNo
        {
            // Held as int, while ShoppingBillID is long. A charge sequence number above
            // int.MaxValue (2147483647) cannot be stored here.
            get { return _chargeseqno; }
            set { _chargeseqno = value; }
        }

        /// <summary>
        /// Get or set the Used.
        /// </summary>
        public virtual bool Used
        {
            // Used and UseDatetime are independent fields; setting one does not set the other.
            get { return _used; }
            set { _used = value; }
        }

        /// <summary>
        /// Get or set the UseDatetime.
        /// </summary>
        public virtual DateTime UseDatetime
        {
            get { return _usedatetime; }
            set { _usedatetime = value; }
        }

        /// <summary>
        /// Get or set the SourceFlag.
        /// </summary>
        public virtual int SourceFlag
        {
            // Properties are virtual, so frameworks that subclass entities can intercept them.
            get { return _SourceFlag; }
            set { _SourceFlag = value; }
        }

        /// <summary>
        /// Get or set the OrderNo.
        /// </summary>
        public virtual string OrderNo
        {
            get { return _OrderNo; }
            set { _OrderNo = value; }
        }
        #endregion
    }
}
