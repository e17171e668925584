/*
 * Data contract describing a vehicle's place in the lot, with its plate, lot, area, floor, image
 * and times; ParkLotStatusInfo adds an integer Status. IsGroup and the computed ParkTime have no
 * DataMember, so DataContractSerializer leaves them out.
 */
using System;
using System.Runtime.Serialization;


namespace ALROREN.Park.Car
{
    /// <summary>
    /// 车辆位置信息
    /// </summary>
    [Serializable]
    [DataContract]
    public class CarPositionInfo
    {
        [DataMember]
        public string LicensePlate { get; set; }

        [DataMember]
        public string ParkLotNo { get; set; }

        [DataMember]
        public string ParkLotName { get; set; }

        [DataMember]
        public int AreaId { get; set; }

        [DataMember]
        public string AreaNo { get; set; }

        [DataMember]
        public string AreaName { get; set; }

        [DataMember]
        public string FloorName { get; set; }

        [DataMember]
        public string ImgUrl { get; set; }
        
        [DataMember]
        public string ImgPath { get; set; }

        [DataMember]
        public DateTime InDate { get; set; }

        [DataMember]
        public DateTime OutDate { get; set; }
        [DataMember]
        public DateTime EnterDate { get; set; }

        public int ParkTime
        {
            get
            {
                var diff = (DateTime.Now - InDate);
                // Counts minutes since InDate on the local clock and rounds up when whole seconds
                // are left over. For example, 5 min 30 s gives 5 + 1 = 6, while 5 min 0.5 s gives
                // 5 because Seconds is 0. An InDate in the future gives a negative diff whose
                // Seconds is not positive, so no minute is added.
                return ((int)diff.TotalMinutes) + ((diff.Seconds > 0) ? 1 : 0);
            }
        }
        [DataMember]
        public string Statuses { get; set; }

        /// <summary>
        /// 车位组
        /// </summary>
        public bool IsGroup { get; set; }
    }

    /// <summary>
    /// 车位状态信息
    /// </summary>
    [DataContract]
    public class ParkLotStatusInfo:CarPositionInfo
    {
        /// <summary>
        /// 车位状态
        /// </summary>
        [DataMember]
        public int Status { get; set; }
    }
}
