using System.Runtime.Serialization;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 车位信息分组模型
    /// </summary>
    [DataContract]
    public class ParkLotGroupStatusInfo : ParkLotStatusInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ParkLotGroupStatusInfo()
        {
            // Set here so any instance built through this constructor is marked as a group entry;
            // the adjacent space is carried separately in RelationParkLot.
            IsGroup = true;
        }
        /// <summary>
        /// 相邻车位
        /// </summary>
        [DataMember]
        public string RelationParkLot { get; set; }
    }
}
