/*
 * Holds the condition and record fields for a car entry/exit query as a serializable data contract
 * that extends CarInBase. Each property is a plain getter and setter over its own private field,
 * with no validation, conversion or cross-field checks. Callers may therefore set any combination,
 * including a range whose start is after its end. Every property except GetPhoto carries
 * DataMember, so GetPhoto is the only one left out when the object goes through its data contract.
 * Unassigned values stay at their type defaults: DateTime.MinValue for dates, null for strings and
 * nullable ints, false for bools and 0 for ints.
 */
namespace ALROREN.Park.Car
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// CarInConditionModel
    /// </summary>
    [DataContract]
    public class CarInConditionModel : CarInBase
    {
        /// <summary>
        /// The setter stores the value exactly as given, without changing its DateTime kind. An
        /// unset value reads back as DateTime.MinValue.
        /// </summary>
        private DateTime sync_time;

        /// <summary>
        /// 同步时间
        /// </summary>
        [DataMember]
        public DateTime SyncTime
        {
            get
            {
                return this.sync_time;
            }
            set
            {
                this.sync_time = value;
            }
        }

        private string user_no;

        /// <summary>
        /// 用户编号
        /// </summary>
        [DataMember]
        public string UserNo
        {
            get
            {
                return this.user_no;
            }
            set
            {
                this.user_no = value;
            }
        }

        /// <summary>
        /// Lower bound of the entry-time range, paired with InDateEnd. The two are independent
        /// fields, so nothing here rejects a start later than the end or fills in a missing bound.
        /// </summary>
        private DateTime in_date_start;

        /// <summary>
        /// 进场时间 from
        /// </summary>
        [DataMember]
        public DateTime InDateStart
        {
            get
            {
                return this.in_date_start;
            }
            set
            {
                this.in_date_start = value;
            }
        }

        /// <summary>
        /// Upper bound paired with InDateStart. If never assigned it stays DateTime.MinValue, the
        /// same value as an unset start, so this class alone cannot tell "no bound" from a bound at
        /// that instant.
        /// </summary>
        private DateTime in_date_end;

        /// <summary>
        ///  进场时间end
        /// </summary>
        [DataMember]
        public DateTime InDateEnd
        {
            get
            {
                return this.in_date_end;
            }
            set
            {
                this.in_date_end = value;
            }
        }

        /// <summary>
        /// Lower bound of the exit-time range, paired with OutDateEnd. It is kept apart from the
        /// entry-time range, so both ranges can be set on one instance at once.
        /// </summary>
        private DateTime out_date_start;

        /// <summary>
        /// 出场时间 from
        /// </summary>
        [DataMember]
        public DateTime OutDateStart
        {
            get
            {
                return this.out_date_start;
            }
            set
            {
                this.out_date_start = value;
            }
        }

        private DateTime out_date_end;

        /// <summary>
        /// 出场时间 end
        /// </summary>
        [DataMember]
        public DateTime OutDateEnd
        {
            get
            {
                return this.out_date_end;
            }
            set
            {
                this.out_date_end = value;
            }
        }

        /// <summary>
        /// Plain flag with a false default. Setting it does not clear or change the plate-related
        /// string fields such as HWPlate.
        /// </summary>
        private bool plate_nil;

        /// <summary>
        /// 无牌车
        /// </summary>
        [DataMember]
        public bool PlateNil
        {
            get
            {
                return this.plate_nil;
            }
            set
            {
                this.plate_nil = value;
            }
        }

        private string card_in;

        /// <summary>
        /// 入口卡Id
        /// </summary>
        [DataMember]
        public string CardInID
        {
            get
            {
                return this.card_in;
            }
            set
            {
                this.card_in = value;
            }
        }

        /// <summary>
        /// Backs CardMaterial despite the different spelling. The value is free text, and no set of
        /// allowed values is defined here.
        /// </summary>
        private string cdda_material;

        /// <summary>
        /// 载体类型
        /// </summary>
        [DataMember]
        public string CardMaterial
        {
            get
            {
                return this.cdda_material;
            }
            set
            {
                this.cdda_material = value;
            }
        }

        /// <summary>
        /// A single entry time, separate from the InDateStart/InDateEnd range. Setting one never
        /// updates the others.
        /// </summary>
        private DateTime in_date;

        /// <summary>
        /// 入场时间
        /// </summary>
        [DataMember]
        public DateTime InDate
        {
            get
            {
                return this.in_date;
            }
            set
            {
                this.in_date = value;
            }
        }

        /// <summary>
        /// Stored as a plain string with no format check. The GetPhoto flag is separate, and
        /// setting one does not affect the other.
        /// </summary>
        private string in_photo;

        /// <summary>
        /// 入场图片
        /// </summary>
        [DataMember]
        public string InPhoto
        {
            get
            {
                return this.in_photo;
            }
            set
            {
                this.in_photo = value;
            }
        }

        private string in_controller_NO;

        /// <summary>
        /// 入场控制器编号
        /// </summary>
        [DataMember]
        public string InControllerNo
        {
            get
            {
                return this.in_controller_NO;
            }
            set
            {
                this.in_controller_NO = value;
            }
        }

        private string in_controller_name;

        /// <summary>
        /// 入场控制器名
        /// </summary>
        [DataMember]
        public string InControllerName
        {
            get
            {
                return this.in_controller_name;
            }
            set
            {
                this.in_controller_name = value;
            }
        }

        /// <summary>
        /// Exit time, kept independently of IsOut. The class does not keep the two consistent, so a
        /// record can have IsOut false with an exit time set, or the reverse.
        /// </summary>
        private DateTime out_date;

        /// <summary>
        /// 出场时间
        /// </summary>
        [DataMember]
        public DateTime OutDate
        {
            get
            {
                return this.out_date;
            }
            set
            {
                this.out_date = value;
            }
        }

        private string out_photo;

        /// <summary>
        /// 出场图片
        /// </summary>
        [DataMember]
        public string OutPhoto
        {
            get
            {
                return this.out_photo;
            }
            set
            {
                this.out_photo = value;
            }
        }

        private string out_controller_NO;

        /// <summary>
        /// 出场控制器编号
        /// </summary>
        [DataMember]
        public string OutControllerNo
        {
            get
            {
                return this.out_controller_NO;
            }
            set
            {
                this.out_controller_NO = value;
            }
        }

        private string out_controller_name;

        /// <summary>
        /// 出场控制器名
        /// </summary>
        [DataMember]
        public string OutControllerName
        {
            get
            {
                return this.out_controller_name;
            }
            set
            {
                this.out_controller_name = value;
            }
        }

        private string area;

        /// <summary>
        /// 停车场区域编号
        /// </summary>
        [DataMember]
        public string Area
        {
            get
            {
                return this.area;
            }
            set
            {
                this.area = value;
            }
        }

        
        /// <summary>
        /// Confirmed, Checked and HasEdit are three separate flags, each false by default. None of
        /// them sets or resets another here.
        /// </summary>
        private bool confirmed;

        /// <summary>
        /// 是否已确认
        /// </summary>
        [DataMember]
        public bool Confirmed
        {
            get
            {
                return this.confirmed;
            }
            set
            {
                this.confirmed = value;
            }
        }

        /// <summary>
        /// Backs the Checked property despite the different name.
        /// </summary>
        private bool check_yn;

        /// <summary>
        /// 核对
        /// </summary>
        [DataMember]
        public bool Checked
        {
            get
            {
                return this.check_yn;
            }
            set
            {
                this.check_yn = value;
            }
        }

        private bool has_edit;

        /// <summary>
        /// 数据是否人工修改
        /// </summary>
        [DataMember]
        public bool HasEdit
        {
            get
            {
                return this.has_edit;
            }
            set
            {
                this.has_edit = value;
            }
        }

        private string hw_plate;

        /// <summary>
        /// 车辆军牌
        /// </summary>
        [DataMember]
        public string HWPlate
        {
            get
            {
                return this.hw_plate;
            }
            set
            {
                this.hw_plate = value;
            }
        }

        private string car_place;

        /// <summary>
        /// 车泊位
        /// </summary>
        [DataMember]
        public string CarPlace
        {
            get
            {
                return this.car_place;
            }
            set
            {
                this.car_place = value;
            }
        }

        private string car_dot;

        /// <summary>
        /// 车泊点
        /// </summary>
        [DataMember]
        public string CarDot
        {
            get
            {
                return this.car_dot;
            }
            set
            {
                this.car_dot = value;
            }
        }



        /// <summary>
        /// Set on its own. Nothing here derives it from OutDate or OutPhoto.
        /// </summary>
        private bool is_out;

        /// <summary>
        /// 是否出场
        /// </summary>
        [DataMember]
        public bool IsOut
        {
            get
            {
                return this.is_out;
            }
            set
            {
                this.is_out = value;
            }
        }

        private string remark;

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark
        {
            get
            {
                return this.remark;
            }
            set
            {
                this.remark = value;
            }
        }

        /// <summary>
        /// Stored as a bare int with no named values or range check here. It reads 0 when never
        /// assigned.
        /// </summary>
        int carType;

        [DataMember]
        public int CarType
        {
            get { return carType; }
            set 
            {
                carType = value;
            }
        }

        /// <summary>
        /// Like CarType, a raw int with a default of 0. This class fixes no meaning or bounds for
        /// it.
        /// </summary>
        int inOutFlag;

        [DataMember]
        public int InOutFlag
        {
            get { return inOutFlag; }
            set { inOutFlag = value; }
        }

        /// <summary>
        /// False by default. This class only carries the flag and does no matching itself.
        /// </summary>
        private bool searchLike;

        /// <summary>
        /// 是否模糊查找
        /// </summary>
        [DataMember]
        public bool SearchLike
        {
            get
            {
                return this.searchLike;
            }
            set
            {
                this.searchLike = value;
            }
        }

        /// <summary>
        /// Lacks DataMember, so data contract serialization neither writes nor reads it. After
        /// deserialization it holds false, the same as this initializer, whatever the sender set.
        /// </summary>
        private bool getPhoto = false;

        /// <summary>
        /// 是否获取图片
        /// </summary>
        public bool GetPhoto
        {
            get
            {
                return this.getPhoto;
            }
            set
            {
                this.getPhoto = value;
            }
        }

        /// <summary>
        /// IssueDate, StartDate and ExpiryDate are three independent dates with no ordering
        /// enforced. For example, an ExpiryDate earlier than StartDate is stored as given.
        /// </summary>
        private DateTime issue_date;

        [DataMember]
        public DateTime IssueDate
        {
            get { return issue_date; }
            set 
            {
                issue_date = value;
            }
        }

        private DateTime start_date;

        [DataMember]
        public DateTime StartDate
        {
            get { return start_date; }
            set 
            {
                start_date = value;
            }
        }

        private DateTime expiry_date;

        [DataMember]
        public DateTime ExpiryDate
        {
            get { return expiry_date;}
            set { expiry_date = value; }
        }

        /// <summary>
        /// Free text with no length or format check. It is not linked to UserNo, so the two can be
        /// set to unrelated values.
        /// </summary>
        private string user_name;

        /// <summary>
        /// 车主名称
        /// </summary>
        [DataMember]
        public string UserName
        {
            get
            {
                return this.user_name;
            }
            set
            {
                this.user_name = value;
            }
        }

        /// <summary>
        /// Kept as a string, so leading zeros or a leading plus sign survive. No format is checked
        /// here.
        /// </summary>
        private string mobile;

        /// <summary>
        /// 手机号码
        /// </summary>
        [DataMember]
        public string Mobile
        {
            get
            {
                return this.mobile;
            }
            set
            {
                this.mobile = value;
            }
        }
        /// <summary>
        /// A whole int with a default of 0. It is not computed from InDate and OutDate here, so it
        /// can disagree with them.
        /// </summary>
        private int parkingTime;
        /// <summary>
        /// 停车时间
        /// </summary>
        [DataMember]
        public int ParkingTime
        {
            get
            {
                return this.parkingTime;
            }
            set
            {
                this.parkingTime = value;
            }
        }
        /// <summary>
        /// The codes listed below are numbers, but the value is a string, so a normal record must
        /// be matched as "0" rather than 0. Values outside the three listed codes are not rejected.
        /// </summary>
        private string recordFlag;
        /// <summary>
        /// 只读记录标识（0：正常记录 1：由手持终端读出卡上记录（卡上无出场记录）2：由手持终端读出卡上记录（卡上有出场记录））
        /// </summary>
        [DataMember]
        public string RecordFlag
        {
            get
            {
                return this.recordFlag;
            }
            set
            {
                this.recordFlag = value;
            }
        }
        /// <summary>
        /// Free string with no check. It is null until set.
        /// </summary>
        private string openid;
        /// <summary>
        /// 用户微信OpenID
        /// </summary>
        [DataMember]
        public string OpenId
        {
            get
            {
                return this.openid;
            }
            set
            {
                this.openid = value;
            }
        }
       
        /// <summary>
        /// Nullable, so null can stand for "not given" apart from 0. No limit is placed on zero or
        /// negative values here.
        /// </summary>
        private int? topCount;
        /// <summary>
        /// 顶部记录数
        /// </summary>
        [DataMember]
        public int? TopCount
        {
            get { return topCount; }
            set { topCount = value; }
        }
        /// <summary>
        /// Per its summary, null means all records. A value such as 7 is only stored; turning it
        /// into a cutoff date is left to the code that reads it.
        /// </summary>
        private int? lastDaysIn;
        /// <summary>
        /// 几天内入场，null则全部
        /// </summary>
        [DataMember]
        public int? LastDaysIn
        {
            get { return lastDaysIn; }
            set { lastDaysIn = value; }
        }

        /// <summary>
        /// Nullable int holding one of the listed status codes, or null when no status filter is
        /// given. The setter accepts values outside 0 to 5 without complaint.
        /// </summary>
        private int? uploaded;
        /// <summary>
        /// 图片上传状态
        /// 0 无名图片，1 待入场，2 待出场 3 入场图片待上传 4 待出场图片待上传  5 已上传
        /// </summary>
        [DataMember]
        public int? Uploaded
        {
            get { return uploaded; }
            set { uploaded = value; }
        }
        /// <summary>
        /// Also nullable and unchecked. Nothing here requires it to be at least Uploaded or to fall
        /// within the 0 to 5 codes listed for Uploaded.
        /// </summary>
        private int? maxPicUploadStatus;
        /// <summary>
        /// 最大图片上传状态
        /// </summary>
        [DataMember]
        public int? MaxPicUploadStatus
        {
            get { return maxPicUploadStatus; }
            set { maxPicUploadStatus = value; }
        }
        /// <summary>
        /// The initializer false matches the bool default. Both a new instance and a deserialized
        /// one that lacks this member read false.
        /// </summary>
        private bool onlyIncludeBooking = false;
        /// <summary>
        /// 仅仅包括预约记录
        /// </summary>
        [DataMember]
        public bool OnlyIncludeBooking
        {
            get { return onlyIncludeBooking; }
            set { onlyIncludeBooking = value; }
        }
    }
}
