/*
 * Plain parameter holders for the charge module: CheckParameter carries the plate, cutoff time and
 * payment type of a lookup, and CalcParameter extends Parameter with the extra inputs a fee
 * calculation takes from the driver software. Every property reads and writes its backing field
 * directly, with no validation or conversion, so any checking of ranges or formats falls to the
 * code that consumes them.
 */
using System;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 查询参数类
    /// </summary>
    public class CheckParameter
    {
        #region 字段
        private string _licensePlate;
        private DateTime _afterTime;
        private string _payType;

        #endregion

        #region 属性
        /// <summary>
        /// 车辆车牌
        /// </summary>
        public string LicensePlate
        {
            get
            {
                return _licensePlate;
            }
            set
            {
                _licensePlate = value;
            }
        }
        /// <summary>
        /// If never set, AfterTime is DateTime.MinValue, so a caller that forgets it passes the
        /// earliest representable time.
        /// </summary>
        public DateTime AfterTime
        {
            get
            {
                return _afterTime;
            }
            set
            {
                _afterTime = value;
            }
        }
        /// <summary>
        /// 查询时的支付方式
        /// </summary>
        public string PayType
        {
            get
            {
                return _payType;
            }
            set
            {
                _payType = value;
            }
        } 
        #endregion
    }

    /// <summary>
    /// 封装缴费参数实例
    /// </summary>
    public class CalcParameter : Parameter
    {
        /// <summary>
        /// The calculation end time is a non-nullable DateTime, so an unset value reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _calcEndTime;
        private string _WSNo;
        /// <summary>
        /// Reduction minutes and amount are kept as text exactly as received; they stay null until
        /// set, and the consumer has to parse them and deal with empty or non-numeric input.
        /// </summary>
        private string _FreeMinutes;
        private string _FreeAmount;
        /// <summary>
        /// An int, so an unset car type reads as 0 rather than null.
        /// </summary>
        private int _CarType;
        /// <summary>
        /// Both reserved flags are strings, not booleans; the documented values are "0" and "1",
        /// but the setters accept any text, including null.
        /// </summary>
        private string _ReservedFlag1;
        private string _ReservedFlag2;
        private string _FreeRemark;

        /// <summary>
        /// 计费时间结束时间
        /// </summary>
        public DateTime CalcEndTime
        {
            get
            {
                return _calcEndTime;
            }

            set
            {
                _calcEndTime = value;
            }

        }

        /// <summary>
        /// 司机软件传入的工作站号
        /// </summary>
        public string WSNo
        {
            get
            {
                return _WSNo;
            }

            set
            {
                _WSNo = value;
            }

        }

        /// <summary>
        /// 司机软件填写的减免时间，
        /// </summary>
        public string FreeMinutes
        {
            get
            {
                return _FreeMinutes;
            }

            set
            {
                _FreeMinutes = value;
            }

        }

        /// <summary>
        /// 司机软件传来的减免金额
        /// </summary>
        public string FreeAmount
        {
            get
            {
                return _FreeAmount;
            }

            set
            {
                _FreeAmount = value;
            }

        }

        /// <summary>
        /// 司机软件搜索到的（可免费内部车，储值车）卡，用来区分是否是政策内免费车
        /// </summary>
        public int CarType
        {
            get
            {
                return _CarType;
            }

            set
            {
                _CarType = value;
            }

        }

        /// <summary>
        /// 预留字段1，用来标识扣储值卡，0：不扣取点值，1：每个小时扣取一个点值
        /// </summary>
        public string ReservedFlag1
        {
            get
            {
                return _ReservedFlag1;
            }

            set
            {
                _ReservedFlag1 = value;
            }

        }

        /// <summary>
        /// 预留字段，用来区分当前时间是否是不收费的时间段，0：当前时间收费，1：当前时间不收费
        /// </summary>
        public string ReservedFlag2
        {
            get
            {
                return _ReservedFlag2;
            }

            set
            {
                _ReservedFlag2 = value;
            }

        }

        /// <summary>
        /// 显示在小票上的信息
        /// </summary>
        public string FreeRemark
        {
            get
            {
                return _FreeRemark;
            }

            set
            {
                _FreeRemark = value;
            }

        }
    } 

}
