/*
 * Holds one person record as plain get/set properties with no logic: name parts, identity,
 * company, home, room, contact and status fields, and creation and change times. Value-type fields
 * are never null, so an unset number reads as 0 and an unset date reads as DateTime.MinValue.
 */
using System;

namespace ALROREN.Pub.User
{
    /// <summary>
    /// 人员 (持卡人) 信息 (Pub_HR_User)
    /// </summary>
    [Serializable]
    public class UserModel
    {
        /// <summary>
        /// 人员编号
        /// </summary>
        public string UserNo { get; set; }
        /// <summary>
        /// FstName and SndName are stored separately. No combined name property exists, so callers
        /// build any display name themselves.
        /// </summary>
        public string FstName { get; set; }
        public string SndName { get; set; }
        /// <summary>
        /// 性别 (1 男，2 女)
        /// </summary>
        public int Gender { get; set; }
        /// <summary>
        /// Birthday is a non-nullable DateTime, so an unknown birthday reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime Birthday { get; set; }
        /// <summary>
        /// 证件类型
        /// </summary>
        public int IdentityTypeID { get; set; }
        /// <summary>
        /// 证件类型 (代码)
        /// </summary>
        public string IdentityType { get; set; }
        public string IdentityNo { get; set; }
        public string CompanyName { get; set; }
        public string OfficePhone { get; set; }
        public string CompanyAddr { get; set; }
        public string CompanyPCode { get; set; }
        /// <summary>
        /// DeptID, DutyID and PositionID default to 0 when unset. GetUserList in the user service
        /// treats a department of 0 as no department filter.
        /// </summary>
        public int DeptID { get; set; }
        public int DutyID { get; set; }
        public int PositionID { get; set; }
        public string HomePhone { get; set; }
        public string Mobile { get; set; }
        public string HomeAddr { get; set; }
        public string HomePCode { get; set; }
        /// <summary>
        /// 房间 (Pub_UptownStruct)
        /// </summary>
        public int RoomID { get; set; }
        public string Email { get; set; }
        public string SOSName { get; set; }
        public string SOSPhone { get; set; }
        public string SOSAddr { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// 状态 (1 有效)
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime UpdateDate { get; set; }
    }
}
