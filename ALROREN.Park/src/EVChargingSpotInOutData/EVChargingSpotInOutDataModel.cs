/*
 * Data contract for one electric-vehicle stay at a charging spot. It holds the card-in ID, plate
 * and colour, spot number, lot name, station number, entry time and photo, exit and calculation
 * times, a placeholder fee and time, a remark, and creation and update timestamps.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.EVChargingSpotInOutData
{
    [DataContract]
    public class EVChargingSpotInOutDataModel
    {
        [DataMember]
        public int AutoID { get; set; }
        [DataMember]
        public long CardInId { get; set; }
        [DataMember]
        public string LicensePlate { get; set; }
        [DataMember]
        public string PlateColor { get; set; }
        [DataMember]
        public string SpotNumber { get; set; }
        [DataMember]
        public string ParkLotName { get; set; }
        [DataMember]
        public string StationNo { get; set; }
        [DataMember]
        public DateTime InSpotTime { get; set; }
        [DataMember]
        public string InSpotPhoto { get; set; }
        [DataMember]
        public DateTime OutSpotTime { get; set; }
        [DataMember]
        public DateTime CalcDateTime { get; set; }
        /// <summary>
        /// A float, so it is stored as a binary fraction; every DateTime here defaults to
        /// DateTime.MinValue when unset.
        /// </summary>
        [DataMember]
        public float PlaceholderFee { get; set; }
        [DataMember]
        public int PlaceholderTime { get; set; }
        [DataMember]
        public string Remark { get; set; }
        [DataMember]
        public DateTime CreateDateTime { get; set; }
        [DataMember]
        public DateTime UpdateDateTime { get; set; }
    }
}
