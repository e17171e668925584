/*
 * Data-contract models for a temporary-parking tariff. TemporaryTariffModel holds one tariff's
 * header values: area and vehicle type, free-minute windows, the midnight boundary, the weekend
 * string, the overall cap, audit stamps and sync flags. Its ChargePeriod list holds
 * ParkChargePeriod entries, each a named time band with first-segment, repeating-segment, fixed
 * and capped prices. Neither class has logic or validation; every value is a plain get/set pair,
 * so callers must supply consistent data themselves.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ALROREN.Park.Tariff
{
    /// <summary>
    /// Only members marked DataMember join the contract, and each takes its property name on the
    /// wire, so renaming a property changes the serialized form.
    /// </summary>
    [DataContract]
    public class TemporaryTariffModel
    {
        //收费信息
        #region  
        /// <summary>
        /// 费率ID
        /// </summary>
        private int tariffID;
        /// <summary>
        /// Defaults to 0 when never set; nothing here checks that the ID is positive or unique.
        /// </summary>
        [DataMember]
        public int TariffID
        {
            get { return tariffID; }
            set { tariffID = value; }
        }

        /// <summary>
        /// 收费区域编码
        /// </summary>
        private string areaNo;
        /// <summary>
        /// Null until assigned, since the backing field has no initializer.
        /// </summary>
        [DataMember]
        public string AreaNo
        {
            get { return areaNo; }
            set { areaNo = value; }
        }

        /// <summary>
        ///收费单位 预留字段
        /// </summary>
        private int chargeUnit;
        [DataMember]
        public int ChargeUnit
        {
            get { return chargeUnit; }
            set { chargeUnit = value; }
        }

        /// <summary>
        /// 车辆类型
        /// </summary>
        private int carType;
        [DataMember]
        public int CarType
        {
            get { return carType; }
            set { carType = value; }
        }

        /// <summary>
        /// 是否固定车收费0临时车收费
        /// </summary>
        private int chargeMode;
        /// <summary>
        /// Stored as a bare int rather than an enum, so the setter accepts any value, including
        /// ones outside the two modes the comment names.
        /// </summary>
        [DataMember]
        public int ChargeMode
        {
            get { return chargeMode; }
            set { chargeMode = value; }
        }

        /// <summary>
        /// 以起始时间为准,还是以最大的时间为准
        /// </summary>
        private int timeJumpMode;
        /// <summary>
        /// Also a plain int flag; which number selects which rule is not defined in this class.
        /// </summary>
        [DataMember]
        public int TimeJumpMode
        {
            get { return timeJumpMode; }
            set { timeJumpMode = value; }
        }

        /// <summary>
        /// 临时停车免费分钟数
        /// </summary>
        private int freeParkingMinute;
        /// <summary>
        /// Kept separate from FreeLeaveMinute; nothing relates the two minute counts or stops
        /// either from being negative.
        /// </summary>
        [DataMember]
        public int FreeParkingMinute
        {
            get { return freeParkingMinute; }
            set { freeParkingMinute = value; }
        }

        /// <summary>
        /// 多少分钟内通过车辆不收费 离开
        /// </summary>
        private int freeLeaveMinute;
        [DataMember]
        public int FreeLeaveMinute
        {
            get { return freeLeaveMinute; }
            set { freeLeaveMinute = value; }
        }

        /// <summary>
        /// 午夜起始时间
        /// </summary>
        private DateTime midnight;
        /// <summary>
        /// Only a full DateTime can be stored here, and it reads DateTime.MinValue if never set.
        /// </summary>
        [DataMember]
        public DateTime Midnight
        {
            get { return midnight; }
            set { midnight = value; }
        }

        /// <summary>
        /// 00:50以前的临时车超过此分钟数强制按照一天计费.
        /// </summary>
        private int stayOver;
        /// <summary>
        /// Holds a minute count only; the cutoff in the comment above is not enforced anywhere in
        /// this class.
        /// </summary>
        [DataMember]
        public int StayOver
        {
            get { return stayOver; }
            set { stayOver = value; }
        }

        /// <summary>
        /// 周末一天,7个字符
        /// </summary>
        private string weekEnd;
        /// <summary>
        /// The setter does not check the length or content of the string, so null or a wrong-length
        /// value is stored as given.
        /// </summary>
        [DataMember]
        public string WeekEnd
        {
            get { return weekEnd; }
            set { weekEnd = value; }
        }


        /// <summary>
        /// 收费说明
        /// </summary>
        private string remark;
        [DataMember]
        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

        /// <summary>
        /// 开单员代码。
        /// </summary>
        private int cOperID;
        /// <summary>
        /// COperID and CDateTime record who created the record and when; LMOperID and LMDateTime
        /// below record the last change.
        /// </summary>
        [DataMember]
        public int COperID
        {
            get { return cOperID; }
            set { cOperID = value; }
        }


        /// <summary>
        /// 记录生成日期。
        /// </summary>
        private DateTime cDateTime;
        [DataMember]
        public DateTime CDateTime
        {
            get { return cDateTime; }
            set { cDateTime = value; }
        }

        /// <summary>
        /// 操作人代码（操作此卡的最后一人）。
        /// </summary>
        private int lmOperID;
        [DataMember]
        public int LMOperID
        {
            get { return lmOperID; }
            set { lmOperID = value; }
        }

        /// <summary>
        /// 记录保存日期。
        /// </summary>
        private DateTime lmDateTime;
        [DataMember]
        public DateTime LMDateTime
        {
            get { return lmDateTime; }
            set { lmDateTime = value; }
        }

        /// <summary>
        /// An int used as a flag, with no range check.
        /// </summary>
        private int isOverDay;
        [DataMember]
        public int IsOverDay
        {
            get { return isOverDay; }
            set { isOverDay = value; }
        }

        /// <summary>
        /// 花费SUD的最大值
        /// </summary>
        private int maxCharge;
        /// <summary>
        /// A tariff-wide cap, distinct from the per-period MaxCharge on ParkChargePeriod; the two
        /// values are stored independently and nothing compares them.
        /// </summary>
        [DataMember]
        public int MaxCharge
        {
            get { return maxCharge; }
            set { maxCharge = value; }
        }

        /// <summary>
        /// LastGenTime, Generated and UploadStatus are bookkeeping values that this class stores
        /// but never reads.
        /// </summary>
        private DateTime lastGenTime;
        [DataMember]
        public DateTime LastGenTime
        {
            get { return lastGenTime; }
            set { lastGenTime = value; }
        }

        private bool generated;
        [DataMember]
        public bool Generated
        {
            get { return generated; }
            set { generated = value; }
        }

        private int uploadStatus;
        [DataMember]
        public int UploadStatus
        {
            get { return uploadStatus; }
            set { uploadStatus = value; }
        }

        #endregion

        //收费时段
        #region
        private List<ParkChargePeriod> chargePeriod;
        /// <summary>
        /// Null until assigned. A field initializer would not help after deserialization, because
        /// DataContractSerializer creates objects without running constructors or initializers, so
        /// readers should null-check this list.
        /// </summary>
        [DataMember]
        public List<ParkChargePeriod> ChargePeriod
        {
            get { return chargePeriod; }
            set { chargePeriod = value; }
        }
        #endregion

    }


    /// <summary>
    /// One time band of a tariff, with its own pricing values; instances sit in
    /// TemporaryTariffModel.ChargePeriod.
    /// </summary>
    [DataContract]
    public class ParkChargePeriod
    {

        /// <summary>
        /// 时段名称
        /// </summary>
        private string periodName;
        [DataMember]
        public string PeriodName
        {
            get { return periodName; }
            set { periodName = value; }
        }

        /// <summary>
        ///起始时段。
        /// </summary>
        private DateTime stTime;
        /// <summary>
        /// Nothing orders StTime before EndTime, so a band that wraps past midnight, or an inverted
        /// one, is stored unchanged.
        /// </summary>
        [DataMember]
        public DateTime StTime
        {
            get { return stTime; }
            set { stTime = value; }
        }

        /// <summary>
        ///结束时段。
        /// </summary>
        private DateTime endTime;
        [DataMember]
        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        /// <summary>
        /// (计次停车场用)免费几分钟允许停车
        /// </summary>
        private int freeMinutes;
        /// <summary>
        /// Independent of the header's FreeParkingMinute; both are kept as given.
        /// </summary>
        [DataMember]
        public int FreeMinutes
        {
            get { return freeMinutes; }
            set { freeMinutes = value; }
        }

        /// <summary>
        /// 首段收费标准：const uc_FST_SECT_TIME   = 20  smallint;     {首段收费时间，分钟}
        /// </summary>
        private int fstSectTime;
        /// <summary>
        /// FstSectTime and FstSectCharge hold the initial segment's length and price; no arithmetic
        /// in this class combines them.
        /// </summary>
        [DataMember]
        public int FstSectTime
        {
            get { return fstSectTime; }
            set { fstSectTime = value; }
        }

        /// <summary>
        /// uc_FST_SECT_PRICE  = 20  smallint;     {首段收费时间之内收费金额}
        /// </summary>
        private int fstSectCharge;
        [DataMember]
        public int FstSectCharge
        {
            get { return fstSectCharge; }
            set { fstSectCharge = value; }
        }

        /// <summary>
        /// uc_SECT_TIME = 20  smallint;     {非首段收费单价，单位:分钟}
        /// </summary>
        private int sectTime;
        /// <summary>
        /// SectTime and SectCharge hold the repeating unit after the first segment; a zero SectTime
        /// is accepted here, so any code that divides by it must guard against zero.
        /// </summary>
        [DataMember]
        public int SectTime
        {
            get { return sectTime; }
            set { sectTime = value; }
        }

        /// <summary>
        /// uc_SECT_PRICE      = 20  smallint;     {非首段收费单价的价格}
        /// </summary>
        private int sectCharge;
        [DataMember]
        public int SectCharge
        {
            get { return sectCharge; }
            set { sectCharge = value; }
        }

        /// <summary>
        /// uc_FIXED_PRICE     = 20  smallint;     {包时固定价格（仅限于超时包天模式、包时免押计费模式、包时鼓励计费模式)}
        /// </summary>
        private int fixCharge;
        /// <summary>
        /// Held as an int like the other prices; the setter does not check its sign or compare it
        /// with MaxCharge.
        /// </summary>
        [DataMember]
        public int FixCharge
        {
            get { return fixCharge; }
            set { fixCharge = value; }
        }

        /// <summary>
        /// uc_MAX_PRICE       = 20  smallint;     {当天封顶价格} byte
        /// </summary>
        private int maxCharge;
        /// <summary>
        /// The band's cap is stored separately from TemporaryTariffModel.MaxCharge, and this class
        /// applies neither.
        /// </summary>
        [DataMember]
        public int MaxCharge
        {
            get { return maxCharge; }
            set { maxCharge = value; }
        }

        /// <summary>
        /// 描述
        /// </summary>
        private string remark;
        [DataMember]
        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

    }
}
