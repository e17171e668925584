/*
 * Describes one toll record as a data contract: the card and plate, the business and discount, the
 * computed and actual amounts, and the device, workstation and operator involved. It holds data
 * only. Every property reads or writes its private field, and every property is marked DataMember,
 * so all of them are serialized.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.TollData
{
    /// <summary>
    /// No Order is set on the DataMember attributes, so the serializer writes members in
    /// alphabetical order; reordering the fields or properties here does not change the serialized
    /// layout.
    /// </summary>
    [DataContract]
    public class TollDataModel
    {
        private long _tollID;
        private string _cardID;
        private string _cardNo;
        private long _cardInId;
        private string _licensePlate;
        private int _businessID;
        /// <summary>
        /// This is the same pair of integer keys, business and discount, that
        /// DiscountSetService.GetDiscountSet takes.
        /// </summary>
        private int _discountID;
        private int _recordType;  //是否自动收费记录 1 自动
        private DateTime _tollDateTime;
        /// <summary>
        /// CalcAmount and RealAmount are set separately; nothing here derives one from the other or
        /// from DiscountRate, so any relation between them is up to the code that fills them.
        /// </summary>
        private decimal _calcAmount;
        private decimal _realAmount;
        private int _usedType;
        private int _tollDevID;

        /// <summary>
        /// The fields after the blank line are ordinary data members like those above; the gap has
        /// no effect on serialization.
        /// </summary>
        private string _barCode;
        /// <summary>
        /// The DateTime fields (TollDateTime, CalcDateTime and WritecardTime) stay
        /// DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _calcDateTime;
        private string _workStationNo;
        private DateTime _writecardTime;
        private int _chargeSeqNo;
        /// <summary>
        /// Used is a bool and UsedType an int; they are independent, so setting one does not update
        /// the other.
        /// </summary>
        private bool _used;
        private int _operId;
        private string _numNo;
        private string _discountName;
        private int _presentType;
        /// <summary>
        /// DiscountRate is an int, so a fractional rate cannot be stored in it.
        /// </summary>
        private int _discountRate;

        [DataMember]
        public long TollID
        {
            get { return _tollID; }
            set { _tollID = value; }
        }

        [DataMember]
        public string CardID
        {
            get { return _cardID; }
            set { _cardID = value; }
        }
        [DataMember]
        public string CardNo
        {
            get { return _cardNo; }
            set { _cardNo = value; }
        }

        [DataMember]
        public long CardInId
        {
            get { return _cardInId; }
            set { _cardInId = value; }
        }

        [DataMember]
        public string LicensePlate
        {
            get { return _licensePlate; }
            set { _licensePlate = value; }
        }

        [DataMember]
        public int BusinessID
        {
            get { return _businessID; }
            set { _businessID = value; }
        }

        [DataMember]
        public int DiscountID
        {
            get { return _discountID; }
            set { _discountID = value; }
        }

        [DataMember]
        public int RecordType
        {
            get { return _recordType; }
            set { _recordType = value; }
        }

        [DataMember]
        public DateTime TollDateTime
        {
            get { return _tollDateTime; }
            set { _tollDateTime = value; }
        }

        [DataMember]
        public decimal CalcAmount
        {
            get { return _calcAmount; }
            set { _calcAmount = value; }
        }

        [DataMember]
        public decimal RealAmount
        {
            get { return _realAmount; }
            set { _realAmount = value; }
        }

        [DataMember]
        public int UsedType
        {
            get { return _usedType; }
            set { _usedType = value; }
        }

        [DataMember]
        public int TollDevID
        {
            get { return _tollDevID; }
            set { _tollDevID = value; }
        }

        [DataMember]
        public string BarCode
        {
            get { return _barCode; }
            set { _barCode = value; }
        }

        [DataMember]
        public DateTime CalcDateTime
        {
            get { return _calcDateTime; }
            set { _calcDateTime = value; }
        }

        [DataMember]
        public string WorkStationNo
        {
            get { return _workStationNo; }
            set { _workStationNo = value; }
        }

        [DataMember]
        public DateTime WritecardTime
        {
            get { return _writecardTime; }
            set { _writecardTime = value; }
        }

        [DataMember]
        public int ChargeSeqNo
        {
            get { return _chargeSeqNo; }
            set { _chargeSeqNo = value; }
        }
        [DataMember]
        public bool Used
        {
            get { return _used; }
            set { _used = value; }
        }

        [DataMember]
        public int OperId
        {
            get { return _operId; }
            set { _operId = value; }
        }

        [DataMember]
        public string NumNo
        {
            get { return _numNo; }
            set { _numNo = value; }
        }

        [DataMember]
        public string DiscountName
        {
            get { return _discountName; }
            set { _discountName = value; }
        }

        [DataMember]
        public int PresentType
        {
            get { return _presentType; }
            set { _presentType = value; }
        }

        [DataMember]
        public int DiscountRate
        {
            get { return _discountRate; }
            set { _discountRate = value; }
        }
    }
}
