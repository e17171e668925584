/*
 * Describes one toll device as a data contract, covering its IDs, name, workstation, comm type,
 * channel and address, business and site, a remark, and operator and time stamps. Every property
 * is virtual and marked DataMember.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.TollDevice
{
    /// <summary>
    /// Because every property is virtual, a derived class can override any getter or setter; the
    /// serialized form still comes from the DataMember properties, not from the private fields.
    /// </summary>
    [DataContract]
    public class TollDeviceModel
    {

        private int _tollDevID;
        private int _deviceID;
        private string _deviceName;
        private string _workStationNo;
        private int _commType;
        private string _channel;
        private int _address;
        private int _businessID;
        private int _siteID;
        private string _remark;
        private int _lMOperID;
        /// <summary>
        /// The fields are declared in a different order from the properties, but with no Order set
        /// the serializer sorts data members alphabetically, so neither order affects the output.
        /// </summary>
        private DateTime _lMDateTime;
        private int _cOperID;
        /// <summary>
        /// The two DateTime members default to DateTime.MinValue when they are never set.
        /// </summary>
        private DateTime _cDateTime;

        [DataMember]
        public virtual int TollDevID
        {
            get { return _tollDevID; }
            set { _tollDevID = value; }
        }

        [DataMember]
        public virtual int DeviceID
        {
            get { return _deviceID; }
            set { _deviceID = value; }
        }

        [DataMember]
        public virtual string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        [DataMember]
        public virtual string WorkStationNo
        {
            get { return _workStationNo; }
            set { _workStationNo = value; }
        }

        /// <summary>
        /// CommType and Channel are stored as given; nothing here checks that a channel suits the
        /// comm type.
        /// </summary>
        [DataMember]
        public virtual int CommType
        {
            get { return _commType; }
            set { _commType = value; }
        }

        [DataMember]
        public virtual string Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        [DataMember]
        public virtual int Address
        {
            get { return _address; }
            set { _address = value; }
        }

        [DataMember]
        public virtual int BusinessID
        {
            get { return _businessID; }
            set { _businessID = value; }
        }

        [DataMember]
        public virtual int SiteID
        {
            get { return _siteID; }
            set { _siteID = value; }
        }

        [DataMember]
        public virtual string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        [DataMember]
        public virtual int COperID
        {
            get { return _cOperID; }
            set { _cOperID = value; }
        }

        [DataMember]
        public virtual DateTime CDateTime
        {
            get { return _cDateTime; }
            set { _cDateTime = value; }
        }
          [DataMember]
        public virtual int LMOperID
        {
            get { return _lMOperID; }
            set { _lMOperID = value; }
        }

        [DataMember]
        public virtual DateTime LMDateTime
        {
            get { return _lMDateTime; }
            set { _lMDateTime = value; }
        }

    }
}
