/*
 * Holds one month-card record as returned after an expiry date is set: owner and contact details,
 * plate, the card's number and ID, tariff, current and previous expiry, lock and in-park flags,
 * suspension data and card-group data. It extends Result, so whatever Result carries travels with
 * these fields. Every property is a plain get/set over its own private field, with no validation
 * and no derived values, so the code that fills it decides whether the fields agree, for example
 * whether ExpiryDate is later than PreExpiry. Any field never set keeps its CLR default: null for
 * strings, 0 for numbers and DateTime.MinValue for dates.
 */
using System;

namespace ALROREN.Park.MCardCharge
{
    /// <summary>
    /// 月卡到期设定结果数据模型
    /// </summary>
    public class InfoResult : Result
    {
        #region 属性

        private string _UserNo;
        ///<summary>
        /// 业主编号
        /// </summary>
        public string UserNo
        {
            get { return _UserNo; }
            set { _UserNo = value; }
        }

        private string _Name;
        ///<summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _LicensePlate;
        ///<summary>
        /// 车牌
        /// </summary>
        public string LicensePlate
        {
            get { return _LicensePlate; }
            set { _LicensePlate = value; }
        }

        /// <summary>
        /// Left unset, this reads DateTime.MinValue rather than null, so callers cannot tell a
        /// missing expiry from a real one by a null check.
        /// </summary>
        private DateTime _ExpiryDate;
        ///<summary>
        /// 到期日期
        /// </summary>
        public DateTime ExpiryDate
        {
            get { return _ExpiryDate; }
            set { _ExpiryDate = value; }
        }

        /// <summary>
        /// Decimal amount with no unit or rounding applied here; an unset instance reports 0.
        /// </summary>
        private decimal _MonthlyRent;
        ///<summary>
        /// 月租金
        /// </summary>
        public decimal MonthlyRent
        {
            get { return _MonthlyRent; }
            set { _MonthlyRent = value; }
        }

        /// <summary>
        /// TariffID and TariffName are stored separately and nothing here keeps them matched.
        /// </summary>
        private int _TariffID;
        ///<summary>
        /// 收费规则ID
        /// </summary>
        public int TariffID
        {
            get { return _TariffID; }
            set { _TariffID = value; }
        }

        private string _TariffName;
        ///<summary>
        /// 收费规则名称
        /// </summary>
        public string TariffName
        {
            get { return _TariffName; }
            set { _TariffName = value; }
        }

        /// <summary>
        /// CardNo and CardID are two independent strings; neither is derived from the other.
        /// </summary>
        private string _CardNo;
        ///<summary>
        /// 月卡number
        /// </summary>
        public string CardNo
        {
            get { return _CardNo; }
            set { _CardNo = value; }
        }

        private string _CardID;
        ///<summary>
        /// 月卡ID
        /// </summary>
        public string CardID
        {
            get { return _CardID; }
            set { _CardID = value; }
        }

        /// <summary>
        /// Int with default 0, so a berth of 0 and a berth that was never set look the same.
        /// </summary>
        private int _Berth;
        ///<summary>
        /// 泊位号
        /// </summary>
        public int Berth
        {
            get { return _Berth; }
            set { _Berth = value; }
        }

        private string _HomeAddr;
        ///<summary>
        /// 地址
        /// </summary>
        public string HomeAddr
        {
            get { return _HomeAddr; }
            set { _HomeAddr = value; }
        }

        private string _Mobile;
        ///<summary>
        /// 月卡持有人的移动电话
        /// </summary>
        public string Mobile
        {
            get { return _Mobile; }
            set { _Mobile = value; }
        }

        /// <summary>
        /// The codes are held as text, so a comparison must use "1" or "2" as strings; any other
        /// value has no meaning in this class.
        /// </summary>
        private string _InPark;
        ///<summary>
        /// 车辆是否在场内的停止表
        /// (1.车辆在场内 2.车辆不在场内)
        /// </summary>
        public string InPark
        {
            get { return _InPark; }
            set { _InPark = value; }
        }

        /// <summary>
        /// Same string-coded scheme as InPark: "1" locked, "2" unlocked, and nothing restricts
        /// other values.
        /// </summary>
        private string _LockStatus;
        ///<summary>
        /// 月卡状态(1.锁定 2.未锁定)
        /// </summary>
        public string LockStatus
        {
            get { return _LockStatus; }
            set { _LockStatus = value; }
        }

        /// <summary>
        /// Although described as a count, it is stored as a string, so arithmetic needs parsing
        /// first.
        /// </summary>
        private string _CarDot;
        ///<summary>
        /// 车牌录入计数
        /// </summary>
        public string CarDot
        {
            get { return _CarDot; }
            set { _CarDot = value; }
        }

        /// <summary>
        /// Kept apart from ExpiryDate so the expiry before the latest charge stays available; both
        /// default to DateTime.MinValue.
        /// </summary>
        private DateTime _PreExpiry;
        ///<summary>
        /// 上次到期日
        /// </summary>
        public DateTime PreExpiry
        {
            get { return _PreExpiry; }
            set { _PreExpiry = value; }
        }

        private DateTime _PayDateTime;
        ///<summary>
        /// 收费时间
        /// </summary>
        public DateTime PayDateTime
        {
            get { return _PayDateTime; }
            set { _PayDateTime = value; }
        }

        /// <summary>
        /// Plain int; no status codes are defined in this class.
        /// </summary>
        private int _CardStatus;
        ///<summary>
        /// 卡状态
        /// </summary>
        public int CardStatus
        {
            get { return _CardStatus; }
            set { _CardStatus = value; }
        }

        /// <summary>
        /// SuspendDateTime and SuspendDay are set independently; no end date is computed from them
        /// here.
        /// </summary>
        private DateTime _SuspendDateTime;
        ///<summary>
        /// 挂失日期
        /// </summary>
        public DateTime SuspendDateTime
        {
            get { return _SuspendDateTime; }
            set { _SuspendDateTime = value; }
        }

        private int _SuspendDay;
        ///<summary>
        /// 停卡天数
        /// </summary>
        public int SuspendDay
        {
            get { return _SuspendDay; }
            set { _SuspendDay = value; }
        }

        private int _GroupID;
        ///<summary>
        /// IC卡对应卡片的群组ID
        /// </summary>
        public int GroupID
        {
            get { return _GroupID; }
            set { _GroupID = value; }
        }

        private int _GroupCardNum;
        ///<summary>
        /// 群组卡片数
        /// </summary>
        public int GroupCardNum
        {
            get { return _GroupCardNum; }
            set { _GroupCardNum = value; }
        }

        /// <summary>
        /// Codes 2, 3 and 4 are the only ones documented; the default 0 and any other number match
        /// none of them.
        /// </summary>
        private int _ChargeBy;
        ///<summary>
        /// 算法：比率(2)，固定(3)，时间区(4)
        /// </summary>
        public int ChargeBy
        {
            get { return _ChargeBy; }
            set { _ChargeBy = value; }
        }

        #endregion

    }
}
