using System;
using System.Runtime.Serialization;
using tordenia.os.Util;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// Both attributes are present. Under DataContractSerializer only the three members marked
    /// DataMember (AreaID, AreaName, FloorName) are written. The virtual properties above them are
    /// left out, as are any ResultData members that are not marked.
    /// </summary>
    [Serializable]
    [DataContractAttribute]
    public class ParkLotGroupModel : ResultData
    {
        /// <summary>
        /// 获取或设置 AutoID 的值
        /// </summary>
        public virtual long AutoID { get; set; }
        /// <summary>
        /// 获取或设置 GroupNo 的值
        /// </summary>
        public virtual string GroupNo { get; set; }
        /// <summary>
        /// 获取或设置 GroupName 的值
        /// </summary>
        public virtual string GroupName { get; set; }
        /// <summary>
        /// 获取或设置 AreaNo 的值
        /// </summary>
        public virtual string AreaNo { get; set; }
        /// <summary>
        /// 获取或设置 MapNo 的值
        /// </summary>
        public virtual string MapNo { get; set; }
        /// <summary>
        /// 获取或设置 X 的值
        /// </summary>
        public virtual int X { get; set; }
        /// <summary>
        /// 获取或设置 Y 的值
        /// </summary>
        public virtual int Y { get; set; }
        /// <summary>
        /// 获取或设置 格位区域ID 的值
        /// </summary>
        [DataMemberAttribute()]
        public int AreaID { get; set; }
        /// <summary>
        /// 获取或设置 格位区域名称 的值
        /// </summary>
        [DataMemberAttribute()]
        public string AreaName { get; set; }
        /// <summary>
        /// 获取或设置 格位区域所在楼层 的值
        /// </summary>
        [DataMemberAttribute()]
        public string FloorName { get; set; }
        /// <summary>
        /// Parameterless constructor, so serializers and factories can create an empty instance;
        /// every property keeps its type default.
        /// </summary>
        public ParkLotGroupModel()
        {

        }
    }

    /// <summary>
    /// 黑名单实体
    /// </summary>
    [DataContractAttribute]
    public class ParkBlackList
    {
        /// <summary>
        /// 获取或设置 自动编号 的值
        /// </summary>
        public long AutoID { get; set; }
        /// <summary>
        /// 获取或设置 车牌号 的值
        /// </summary>
        public string PlateNo { get; set; }
        /// <summary>
        /// 获取或设置 黑名单类别 的值
        /// </summary>
        public int BlackType { get; set; }
        /// <summary>
        /// 获取或设置 加入日期 的值
        /// </summary>
        public DateTime StartDateTime { get; set; }
        /// <summary>
        /// 获取或设置 结束日期 的值
        /// </summary>
        public DateTime EndDateTime { get; set; }
        /// <summary>
        /// 获取或设置 提示信息提供者 的值
        /// </summary>
        public int BlackHintID { get; set; }
        /// <summary>
        /// 获取或设置 备注 的值
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 获取或设置 是否删除 的值
        /// </summary>
        public bool IsDelete { get; set; }
        /// <summary>
        /// 获取或设置 创建人 的值
        /// </summary>
        public int COperID { get; set; }
        /// <summary>
        /// 获取或设置 创建时间 的值
        /// </summary>
        public DateTime CDateTime { get; set; }
        /// <summary>
        /// 获取或设置 最后修改人 的值
        /// </summary>
        public int LMOperID { get; set; }
        /// <summary>
        /// 获取或设置 最后修改时间 的值
        /// </summary>
        public DateTime LMDateTime { get; set; }
        /// <summary>
        /// 获取或设置 删除人 的值
        /// </summary>
        public int DelOperID { get; set; }
        /// <summary>
        /// 获取或设置 删除时间 的值
        /// </summary>
        public DateTime DelDateTime { get; set; }
        /// <summary>
        /// All properties start at their defaults. The DateTime fields are DateTime.MinValue until
        /// set, so an unset EndDateTime reads as the earliest possible date.
        /// </summary>
        public ParkBlackList()
        {

        }

    }
}
