/*
 * A serializable data contract for a vehicle waiting to pay at an exit. It holds the plate,
 * calculation and entry ids, calculation time, controller number and device id, with no logic of
 * its own.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 在出口等待缴费的车辆
    /// </summary>
    [DataContract]
    public class WaitPayModel
    {
        [DataMember]
        public string LicensePlate { get; set; }

        [DataMember]
        public long CalcId { get; set; }

        [DataMember]
        public long CardInId { get; set; }

        [DataMember]
        public DateTime CalcTime { get; set; }

        [DataMember]
        public string ControllerNo { get; set; }

        [DataMember]
        public int DeviceId { get; set; }
    }
}
