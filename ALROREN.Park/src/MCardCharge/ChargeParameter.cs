/*
 * Monthly card payment parameters extending Parameter with the period count, the previous and new
 * expiry dates and group renewal data; every property is a direct read and write of its field.
 */
using System;

namespace ALROREN.Park.MCardCharge
{
    /// <summary>
    /// 封装月卡缴费参数实例
    /// </summary>
    public class ChargeParameter:Parameter
    {
        #region 字段

        private int _number;
        /// <summary>
        /// Nullable, unlike ExpiryDate, so null means no previous expiry date was passed;
        /// ExpiryDate itself cannot be null and reads DateTime.MinValue if never set.
        /// </summary>
        private DateTime? _preExpiryDate;
        private DateTime _expiryDate;
        /// <summary>
        /// IsGroupCharge defaults to false and GroupID to 0; the two are set independently and
        /// nothing here keeps them consistent.
        /// </summary>
        private bool _isGroupCharge;
        private int _groupID;

        #endregion

        #region 属性

        public int Number
        {

            get
            {
                return _number;
            }

            set
            {
                _number = value;
            }

        }

        /// <summary>
        /// 为同组月卡续期时所传的，之前月卡的到期时间
        /// </summary>
        public DateTime? PreExpiryDate
        {
            get
            {
                return _preExpiryDate;
            }
            set
            {
                _preExpiryDate = value;
            }
        }

        /// <summary>
        /// 计费时间结束时间
        /// </summary>
        public DateTime ExpiryDate
        {
            get
            {
                return _expiryDate;
            }

            set
            {
                _expiryDate = value;
            }

        }

        public bool IsGroupCharge
        {
            get
            {
                return _isGroupCharge;
            }
            set
            {
                _isGroupCharge = value;
            }
        }

        public int GroupID
        {
            get
            {
                return _groupID;
            }
            set
            {
                _groupID = value;
            }
        }

        #endregion
    }
}
