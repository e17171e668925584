/*
 * Holds the fields of a monthly payment as a data contract with no logic of its own; each property
 * only reads or writes its private backing field, so nothing is validated or derived on set.
 */
using System.Runtime.Serialization;

namespace ALROREN.Park.MCardCharge
{
    /// <summary>
    /// Because the class is a DataContract, only members marked DataMember are serialized; all
    /// fourteen properties here carry that mark, and the private fields are never serialized
    /// directly.
    /// </summary>
    [DataContract]
    public class MonthlyPaymentBase
    {
        private long _seqNo;
        private string _workStationNo;
        private int _operID;
        private string _operNo;
        private string _operName;
        private int _payerID;
        private string _payerName;
        private string _cardNo;
        private string _licensePlate;
        /// <summary>
        /// LicensePlates and LicensePlate are independent: setting one leaves the other unchanged,
        /// and the array stays null until it is assigned.
        /// </summary>
        private string[] _licensePlates;
        private int _chargeTypeID;
        /// <summary>
        /// PayType and PaymentType are two separate integers; nothing here links them or checks
        /// their values.
        /// </summary>
        private int _payType;
        private int _paymentType;
        private string _payAccount;

        /// <summary>
        /// SeqNo is a long, so it can hold values beyond the int range used by the ID fields.
        /// </summary>
        [DataMember]
        public long SeqNo
        {
            get { return _seqNo; }
            set { _seqNo = value; }
        }

        [DataMember]
        public string WorkStationNo
        {
            get { return _workStationNo; }
            set { _workStationNo = value; }
        }

        [DataMember]
        public int OperID
        {
            get { return _operID; }
            set { _operID = value; }
        }

        [DataMember]
        public string OperNo
        {
            get { return _operNo; }
            set { _operNo = value; }
        }

        [DataMember]
        public string OperName
        {
            get { return _operName; }
            set { _operName = value; }
        }

        [DataMember]
        public int PayerID
        {
            get { return _payerID; }
            set { _payerID = value; }
        }

        [DataMember]
        public string PayerName
        {
            get { return _payerName; }
            set { _payerName = value; }
        }

        [DataMember]
        public string CardNo
        {
            get { return _cardNo; }
            set { _cardNo = value; }
        }

        [DataMember]
        public string LicensePlate
        {
            get { return _licensePlate; }
            set { _licensePlate = value; }
        }

        [DataMember]
        public string[] LicensePlates
        {
            get { return _licensePlates; }
            set { _licensePlates = value; }
        }

        [DataMember]
        public int ChargeTypeID
        {
            get { return _chargeTypeID; }
            set { _chargeTypeID = value; }
        }

        [DataMember]
        public int PayType
        {
            get { return _payType; }
            set { _payType = value; }
        }

        [DataMember]
        public int PaymentType
        {
            get { return _paymentType; }
            set { _paymentType = value; }
        }

        [DataMember]
        public string PayAccount
        {
            get { return _payAccount; }
            set { _payAccount = value; }
        }
    }
}
