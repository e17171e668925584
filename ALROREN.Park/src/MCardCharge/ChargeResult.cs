/*
 * Carries the outcome of a charge on top of Result: the new expiry as text, the days and months
 * added, the amount due and the payment time. Each value is a plain stored field with no checks.
 * Unset values stay null, zero or DateTime.MinValue.
 */
using System;

namespace ALROREN.Park.MCardCharge
{
    public class ChargeResult : Result
    {
        #region [field]

        /// <summary>
        /// The expiry is held as a string, so no parsing or date check happens on get or set; its
        /// format is whatever the caller assigns.
        /// </summary>
        private string _expireDate = null;
        private int _days = 0;
        private int _months = 0;

        private decimal _receivable = 0;
        private DateTime _payDateTime = DateTime.MinValue;

        #endregion

        #region [property]
        /// <summary>
        /// 到期日
        /// </summary>
        public string ExpireDate
        {
            get
            {
                return this._expireDate;
            }
            set
            {
                this._expireDate = value;
            }
        }
        /// <summary>
        /// 续期天数
        /// </summary>
        public int Days
        {
            get
            {
                return this._days;
            }
            set
            {
                this._days = value;
            }
        }
        /// <summary>
        /// 续期月数
        /// </summary>
        public int Months
        {
            get
            {
                return this._months;
            }
            set
            {
                this._months = value;
            }
        }

        /// <summary>
        /// 应付金额
        /// </summary>
        public decimal Receivable { get => _receivable; set => _receivable = value; }
        /// <summary>
        /// 支付时间
        /// </summary>
        public DateTime PayDateTime { get => _payDateTime; set => _payDateTime = value; }
        #endregion
    }
}
