namespace ALROREN.Park.Entity
{
    using System;

    /// <summary>
    /// Entity class for database table "Park_DiscountSet".
    /// </summary>
    [Serializable]
    public class Park_DiscountSet : EntityBase<Park_DiscountSet>
    {
        #region field variables...
        /// <summary>
        /// Generated field variable for "AutoID".
        /// </summary>
        private int _autoid;

        /// <summary>
        /// Generated field variable for "BusinessID".
        /// </summary>
        private int _businessid;

        /// <summary>
        /// Generated field variable for "DiscountID".
        /// </summary>
        private int _discountid;

        /// <summary>
        /// Generated field variable for "DiscountName".
        /// </summary>
        private string _discountname;

        /// <summary>
        /// Generated field variable for "PresentType".
        /// </summary>
        private int _presenttype;

        /// <summary>
        /// Generated field variable for "DiscountRate".
        /// </summary>
        private decimal _discountrate;

        /// <summary>
        /// Generated field variable for "MaxValue".
        /// </summary>
        private int _maxvalue;

        /// <summary>
        /// Generated field variable for "DefaultType".
        /// </summary>
        private bool _defaulttype;

        /// <summary>
        /// Generated field variable for "Licensed".
        /// </summary>
        private bool _licensed;

        /// <summary>
        /// Generated field variable for "LicenseCardNo".
        /// </summary>
        private string _licensecardno;

        /// <summary>
        /// Generated field variable for "IssueCoupon".
        /// </summary>
        private bool _issuecoupon;

        /// <summary>
        /// Generated field variable for "CouponName".
        /// </summary>
        private string _couponname;

        /// <summary>
        /// Generated field variable for "Remark".
        /// </summary>
        private string _remark;

        /// <summary>
        /// Generated field variable for "COperID".
        /// </summary>
        private int _coperid;

        /// <summary>
        /// Generated field variable for "CDateTime".
        /// </summary>
        private DateTime _cdatetime;

        /// <summary>
        /// Generated field variable for "LMOperID".
        /// </summary>
        private int _lmoperid;

        /// <summary>
        /// Generated field variable for "LMDateTime".
        /// </summary>
        private DateTime _lmdatetime;

        /// <summary>
        /// Generated field variable for "Alipay".
        /// </summary>
        private bool _alipay;

        /// <summary>
        /// Generated field variable for "AlipayStartDt".
        /// </summary>
        private DateTime _alipaystartdt;

        /// <summary>
        /// Generated field variable for "AlipayEndDt".
        /// </summary>
        private DateTime _alipayenddt;
        #endregion

        #region constructors...
        /// <summary>
        /// Generated constructor for Park_DiscountSetEntity.
        /// </summary>
        public Park_DiscountSet()
        {
        }
        #endregion

        #region properties...
        /// <summary>
        /// Get or set the AutoID.
        /// </summary>
        public virtual int AutoID
        {
            // Generated entity. Every unset int is 0, every bool false and every DateTime
            // DateTime.MinValue, and these are written as they stand.
            get { return _autoid; }
            set { _autoid = value; }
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
        /// Get or set the DiscountName.
        /// </summary>
        public virtual string DiscountName
        {
            get { return _discountname; }
            set { _discountname = value; }
        }

        /// <summary>
        /// Get or set the PresentType.
        /// </summary>
        public virtual int PresentType
        {
            get { return _presenttype; }
            set { _presenttype = value; }
        }

        /// <summary>
        /// Get or set the DiscountRate.
        /// </summary>
        public virtual decimal DiscountRate
        {
            // Decimal, so a fractional rate keeps its exact value.
            get { return _discountrate; }
            set { _discountrate = value; }
        }

        /// <summary>
        /// Get or set the MaxValue.
        /// </summary>
        public virtual int MaxValue
        {
            // Stored as int, unlike the decimal amounts, so fractional limits cannot be held.
            get { return _maxvalue; }
            set { _maxvalue = value; }
        }

        /// <summary>
        /// Get or set the DefaultType.
        /// </summary>
        public virtual bool DefaultType
        {
            get { return _defaulttype; }
            set { _defaulttype = value; }
        }

        /// <summary>
        /// Get or set the Licensed.
        /// </summary>
        public virtual bool Licensed
        {
            get { return _licensed; }
            set { _licensed = value; }
        }

        /// <summary>
        /// Get or set the LicenseCardNo.
        /// </summary>
        public virtual string LicenseCardNo
        {
            // Only meaningful together with Licensed; the entity does not enforce the pairing.
            get { return _licensecardno; }
            set { _licensecardno = value; }
        }

        /// <summary>
        /// Get or set the IssueCoupon.
        /// </summary>
        public virtual bool IssueCoupon
        {
            get { return _issuecoupon; }
            set { _issuecoupon = value; }
        }

        /// <summary>
        /// Get or set the CouponName.
        /// </summary>
        public virtual string CouponName
        {
            get { return _couponname; }
            set { _couponname = value; }
        }

        /// <summary>
        /// Get or set the Remark.
        /// </summary>
        public virtual string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        /// <summary>
        /// Get or set the COperID.
        /// </summary>
        public virtual int COperID
        {
            get { return _coperid; }
            set { _coperid = value; }
        }

        /// <summary>
        /// Get or set the CDateTime.
        /// </summary>
        public virtual DateTime CDateTime
        {
            get { return _cdatetime; }
            set { _cdatetime = value; }
        }

        /// <summary>
        /// Get or set the LMOperID.
        /// </summary>
        public virtual int LMOperID
        {
            get { return _lmoperid; }
            set { _lmoperid = value; }
        }

        /// <summary>
        /// Get or set the LMDateTime.
        /// </summary>
        public virtual DateTime LMDateTime
        {
            get { return _lmdatetime; }
            set { _lmdatetime = value; }
        }

        /// <summary>
        /// Get or set the Alipay.
        /// </summary>
        public virtual bool Alipay
        {
            get { return _alipay; }
            set { _alipay = value; }
        }

        /// <summary>
        /// Get or set the AlipayStartDt.
        /// </summary>
        public virtual DateTime AlipayStartDt
        {
            // AlipayStartDt and AlipayEndDt bound a window, but no start-before-end order is
            // checked here. Unset, both are DateTime.MinValue.
            get { return _alipaystartdt; }
            set { _alipaystartdt = value; }
        }

        /// <summary>
        /// Get or set the AlipayEndDt.
        /// </summary>
        public virtual DateTime AlipayEndDt
        {
            get { return _alipayenddt; }
            set { _alipayenddt = value; }
        }
        #endregion
    }
}
