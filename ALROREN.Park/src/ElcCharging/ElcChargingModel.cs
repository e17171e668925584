/*
 * Holds one electric-charging order as a data contract: order and plate numbers, start and end
 * times, station identity, power, electricity and service amounts, and links to parking records.
 * Properties only store and return their backing fields, and nothing computes or validates values.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.ElcCharging
{
    /// <summary>
    /// Only [DataContract] is applied, so DataContractSerializer writes the [DataMember] properties
    /// under their property names and the backing field names never reach the wire; renaming a
    /// property such as CharingTime changes the contract.
    /// </summary>
    [DataContract]
    public class ElcChargingModel
    {
        int _autoId;
        string _orderNo;
        string _plateNo;
        /// <summary>
        /// DateTime fields default to DateTime.MinValue until set, so an unset start or end time
        /// reads as that value, never null.
        /// </summary>
        DateTime _startTime;
        DateTime _endTime;
        long _charingTime;
        string _stationId;
        string _stationNo;
        string _stationName;
        float _power;
        /// <summary>
        /// Backs ServiceMoney; this field's spelling is internal and does not affect the serialized
        /// name.
        /// </summary>
        float _seviceMoney;
        float _elecMoney;
        /// <summary>
        /// Over time is kept as text, not as a TimeSpan or a number.
        /// </summary>
        string _parkOverTime;
        string[] _carNums;
        string _discountName;
        long _spotInOutId;
        long _cardInId;

        [DataMember]
        public int AutoID
        {
            set { this._autoId = value; }
            get { return this._autoId; }
        }

        [DataMember]
        public string OrderNo
        {
            set { this._orderNo = value; }
            get { return this._orderNo; }
        }

        [DataMember]
        public string PlateNo
        {
            set { this._plateNo = value; }
            get { return this._plateNo; }
        }

        [DataMember]
        public DateTime StartTime
        {
            set { this._startTime = value; }
            get { return this._startTime; }
        }

        [DataMember]
        public DateTime EndTime
        {
            set { this._endTime = value; }
            get { return this._endTime; }
        }

        [DataMember]
        public long CharingTime
        {
            set { this._charingTime = value; }
            get { return this._charingTime; }
        }

        [DataMember]
        public string StationId
        {
            set { this._stationId = value; }
            get { return this._stationId; }
        }

        [DataMember]
        public string StationNo
        {
            set { this._stationNo = value; }
            get { return this._stationNo; }
        }

        [DataMember]
        public string StationName
        {
            set { this._stationName = value; }
            get { return this._stationName; }
        }

        [DataMember]
        public float Power
        {
            set { this._power = value; }
            get { return this._power; }
        }

        [DataMember]
        public float ElecMoney
        {
            set { this._elecMoney = value; }
            get { return this._elecMoney; }
        }

        [DataMember]
        public float ServiceMoney
        {
            set { this._seviceMoney = value; }
            get { return this._seviceMoney; }
        }

        [DataMember]
        public string ParkOverTime
        {
            set { this._parkOverTime = value; }
            get { return this._parkOverTime; }
        }

        [DataMember]
        public string[] CarNums
        {
            // The setter keeps the caller's array reference as given, so later changes to that
            // array show through this property.
            set { this._carNums = value; }
            get { return this._carNums; }
        }

        [DataMember]
        public string DiscountName
        {
            set { this._discountName = value; }
            get { return this._discountName; }
        }

        [DataMember]
        public long SpotInOutID
        {
            set { this._spotInOutId = value; }
            get { return this._spotInOutId; }
        }

        [DataMember]
        public long CardInId
        {
            set { this._cardInId = value; }
            get { return this._cardInId; }
        }
    }
}
