/*
 * Serializable data contract describing a monthly tariff: its ID, name, optional charge, remark,
 * car type, and creating and last-modifying operator and time.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Tariff
{
    /// <summary>
    /// Under DataContract serialization only members marked DataMember are written. Each member
    /// here has no explicit Name, so it is serialized under its property name.
    /// </summary>
    [DataContract]
    public class MonthTariffModel
    {
        private int _tariffID;
        private string _tariffName;
        /// <summary>
        /// Charge is nullable, so "no charge set" (null) stays distinct from a charge of 0.
        /// </summary>
        private int? _charge;
        private string _remark;
        private int _carTypeID;
        private int _cOperID;
        /// <summary>
        /// Unset DateTime fields hold DateTime.MinValue, because DateTime is a value type.
        /// </summary>
        private DateTime _cDateTime;
        private string _lMOperID;
        /// <summary>
        /// The creating operator is an int, but the last-modifying operator (_lMOperID) is held as
        /// a string.
        /// </summary>
        private DateTime _lMDateTime;

        [DataMember]
        public int TariffID
        {
            get { return _tariffID; }
            set { _tariffID = value; }
        }

        [DataMember]
        public string TariffName
        {
            get { return _tariffName; }
            set { _tariffName = value; }
        }

        [DataMember]
        public Nullable<int> Charge
        {
            get { return _charge; }
            set { _charge = value; }
        }

        [DataMember]
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        [DataMember]
        public int CarTypeID
        {
            get { return _carTypeID; }
            set { _carTypeID = value; }
        }

        [DataMember]
        public int COperID
        {
            get { return _cOperID; }
            set { _cOperID = value; }
        }

        [DataMember]
        public DateTime CDateTime
        {
            get { return _cDateTime; }
            set { _cDateTime = value; }
        }

        [DataMember]
        public string LMOperID
        {
            get { return _lMOperID; }
            set { _lMOperID = value; }
        }

        [DataMember]
        public DateTime LMDateTime
        {
            get { return _lMDateTime; }
            set { _lMDateTime = value; }
        }
    }
}
