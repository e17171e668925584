/*
 * Carries one vehicle entry and exit record as a WCF data contract. It holds plate details, entry
 * and exit times, photos, workstation and controller numbers and names, status flags, membership
 * card fields, visitor fields and a list of detail rows, all as plain auto-properties on top of
 * CarInBase. Nothing here validates or links the values; their meaning comes from the code that
 * fills and reads them.
 */
using System;
using System.Collections.Generic;
using ALROREN.Center.WSModel;
using System.Runtime.Serialization;
using ALROREN.Center.Comm;
using TordeNia.Common.Data;
using ALROREN.Park.WorkStation;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// With DataContract, only members marked DataMember are serialized, so a new property needs
    /// that attribute to cross the service boundary.
    /// </summary>
    [DataContract]
    public class CarInModel : CarInBase
    {
        [DataMember]
        public bool PlateNil { get; set; }
        [DataMember]
        public string CardMaterial { get; set; }
        [DataMember]
        public string PlateColor { get; set; }
        [DataMember]
        public DateTime InDate { get; set; }
        [DataMember]
        public string InPhoto { get; set; }
        [DataMember]
        public string InCanvas_In { get; set; }
        [DataMember]
        public string InWorkStationNo { get; set; }
        [DataMember]
        public string InWorkStationName { get; set; }
        [DataMember]
        public string InControllerNo { get; set; }
        [DataMember]
        public string InControllerName { get; set; }
        [DataMember]
        public DateTime OutDate { get; set; }
        [DataMember]
        public string OutPhoto { get; set; }
        [DataMember]
        public string InCanvas_Out { get; set; }
        [DataMember]
        public string OutWorkStationNo { get; set; }
        [DataMember]
        public string OutWorkStationName { get; set; }
        [DataMember]
        public string OutControllerNo { get; set; }
        [DataMember]
        public string OutControllerName { get; set; }
        [DataMember]
        public string Area { get; set; }
        [DataMember]
        public string PlateOperLog { get; set; }
        [DataMember]
        public bool Confirmed { get; set; }
        [DataMember]
        public bool Checked { get; set; }
        [DataMember]
        public bool HasEdit { get; set; }
        [DataMember]
        public string HWPlate { get; set; }
        [DataMember]
        public string CarPlace { get; set; }
        [DataMember]
        public string CarDot { get; set; }
        [DataMember]
        public bool IsOut{ get; set; }
        [DataMember]
        public string Remark { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        [DataMember]
        public List<CarInDetailModel> CarInDetails { get; set; }
        [DataMember]
        public int CarType { get; set; }
        /// <summary>
        /// InOutFlag, CarType, FuncType and CardGroupType are plain ints; no set of allowed values
        /// is defined or checked in this class.
        /// </summary>
        [DataMember]
        public int InOutFlag { get; set; }          
        [DataMember]
        public bool SearchLike { get; set; }
        /// <summary>
        /// Lacks DataMember, so it is dropped on serialization and arrives as false on the
        /// receiving side.
        /// </summary>
        public bool GetPhoto { get; set; }
        //新增自定义表格的会员卡信息
        [DataMember]
        public DateTime IssueDate { get; set; }
        [DataMember]
        public DateTime StartDate { get; set; }
        [DataMember]
        public DateTime ExpiryDate { get; set; }
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string Mobile { get; set; }
        //停车时间
        [DataMember]
        public int ParkingTime { get; set; }
        //预录信息标记 CM-预录； C-实际
        [DataMember]
        public string RecordFlag { get; set; }
        //访客功能项
        [DataMember]
        public int FuncType { get; set; }
        //入场访问事由
        [DataMember]
        public string VisitReason { get; set; }
        /// <summary>
        /// 服务器端同步车道相关卡组类型相关数据
        /// </summary>
        [DataMember]
        public int CardGroupType { get; set; }
        //第三方渠道商停车唯一标识
        [DataMember]
        public string ThirdBusinessId { get; set; }
    }
}
