/*
 * A data-contract record for one booking order: a private field behind each plain get/set
 * property, every property marked [DataMember], and no logic or validation of its own. Its
 * property names match the Park_BookingOrder columns that BookingOrderService inserts and updates,
 * and BookingOrderDao returns instances of it. The values it holds therefore follow the rules of
 * those SQL statements rather than any checks here.
 */
using System;
using System.Runtime.Serialization;
using tordenia.os.Util;

namespace ALROREN.Park.BookingOrder
{
    /// <summary>
    /// With [DataContract], only members marked [DataMember] are serialized, so the private fields
    /// travel through the properties below and never directly.
    /// </summary>
    [DataContract]
    public class BookingOrderModel : ResultData
    {
        private string _orderNo;
        private string _storeNo;
        private string _credential;
        /// <summary>
        /// Both AddOrder overloads insert CredentialType as 1 and Type as 1 for every order they
        /// create, and the duplicate check and expiry update filter on those values.
        /// </summary>
        private int _credentialType;
        private DateTime _startTime;
        private DateTime _endTime;
        private int _type;
        /// <summary>
        /// The service uses these Status values: new orders get 1, orders with Status 0 or 1 count
        /// as active when checking for a duplicate plate, and UpdateTimeoutOrder moves active Type
        /// 1 orders past their EndTime to 4.
        /// </summary>
        private int _status;
        /// <summary>
        /// Nullable, but both AddOrder overloads insert 0 into CardInId, so a freshly created order
        /// reads back with 0 rather than null.
        /// </summary>
        private long? _cardInId;
        /// <summary>
        /// These DateTime fields are not nullable, so an unset value reads as DateTime.MinValue.
        /// AddOrder inserts LMDateTime as null, which _lMDateTime cannot represent as null.
        /// </summary>
        private DateTime _cDateTime;
        private DateTime _lMDateTime;
        private string _applyCausation;
        /// <summary>
        /// _cOperID is nullable while _mOperId is not, so a missing creator reads as null but a
        /// missing modifier reads as 0.
        /// </summary>
        private Nullable<int> _cOperID;
        private int _mOperId;
        /// <summary>
        /// Filled at insert from the AllowEnterTimes4ParkBooking setting in sys_infoset. It falls
        /// back to 1000 when that row is absent or its value is null, empty or '0'.
        /// </summary>
        private int _InOutCount;
        private DateTime _applyDate;
        private string _applyComp;
        private string _certificateType;
        private string _certificateNo;
        private string _applyPerson;
        private string _bookingDeptName;
        private string _bookingPerson;
        private string _bookingPersonTel;
        private string _telphone;
        /// <summary>
        /// _buffer and _Period are nullable ints, so when unset they serialize as null rather than
        /// 0.
        /// </summary>
        private Nullable<int> _buffer;
        private string _remark;
        /// <summary>
        /// Plain bool, so an order whose flag was never set reads as not closed.
        /// </summary>
        private bool _orderClose;
        private Nullable<int> _Period;
        //到达时间
        private DateTime _InTime;
        //审批编号
        private string _ApplyNo;

        [DataMember]
        public string OrderNo
        {
            get { return _orderNo; }
            set { _orderNo = value; }
        }

        [DataMember]
        public string StoreNo
        {
            get { return _storeNo; }
            set { _storeNo = value; }
        }

        [DataMember]
        public string Credential
        {
            get { return _credential; }
            set { _credential = value; }
        }

        [DataMember]
        public int CredentialType
        {
            get { return _credentialType; }
            set { _credentialType = value; }
        }

        [DataMember]
        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        [DataMember]
        public DateTime EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        [DataMember]
        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [DataMember]
        public int Status
        {
            get { return _status; }
            set { _status = value; }
        }

        [DataMember]
        public Nullable<long> CardInId
        {
            get { return _cardInId; }
            set { _cardInId = value; }
        }

        [DataMember]
        public DateTime CDateTime
        {
            get { return _cDateTime; }
            set { _cDateTime = value; }
        }

        [DataMember]
        public DateTime LMDateTime
        {
            get { return _lMDateTime; }
            set { _lMDateTime = value; }
        }

        [DataMember]
        public string ApplyCausation
        {
            get { return _applyCausation; }
            set { _applyCausation = value; }
        }

        [DataMember]
        public Nullable<int> COperID
        {
            get { return _cOperID; }
            set { _cOperID = value; }
        }

        [DataMember]
        public int MOperId
        {
            get { return _mOperId; }
            set { _mOperId = value; }
        }

        [DataMember]
        public int InOutCount
        {
            get { return _InOutCount; }
            set { _InOutCount = value; }
        }

        [DataMember]
        public DateTime ApplyDate
        {
            get { return _applyDate; }
            set { _applyDate = value; }
        }

        [DataMember]
        public string ApplyComp
        {
            get { return _applyComp; }
            set { _applyComp = value; }
        }

        [DataMember]
        public string CertificateType
        {
            get { return _certificateType; }
            set { _certificateType = value; }
        }

        [DataMember]
        public string CertificateNo
        {
            get { return _certificateNo; }
            set { _certificateNo = value; }
        }

        [DataMember]
        public string ApplyPerson
        {
            get { return _applyPerson; }
            set { _applyPerson = value; }
        }

        [DataMember]
        public string BookingDeptName
        {
            get { return _bookingDeptName; }
            set { _bookingDeptName = value; }
        }

        [DataMember]
        public string BookingPerson
        {
            get { return _bookingPerson; }
            set { _bookingPerson = value; }
        }

        [DataMember]
        public string BookingPersonTel
        {
            get { return _bookingPersonTel; }
            set { _bookingPersonTel = value; }
        }

        [DataMember]
        public string Telphone
        {
            get { return _telphone; }
            set { _telphone = value; }
        }

        [DataMember]
        public Nullable<int> Buffer
        {
            get { return _buffer; }
            set { _buffer = value; }
        }

        [DataMember]
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        [DataMember]
        public bool OrderClose
        {
            get { return _orderClose; }
            set { _orderClose = value; }
        }

        [DataMember]
        public Nullable<int> Period
        {
            get { return _Period; }
            set { _Period = value; }
        }

        [DataMember]
        public DateTime InTime
        {
            get { return _InTime; }
            set { _InTime = value; }
        }

        [DataMember]
        public string ApplyNo
        {
            get { return _ApplyNo; }
            set { _ApplyNo = value; }
        }

    }
}
