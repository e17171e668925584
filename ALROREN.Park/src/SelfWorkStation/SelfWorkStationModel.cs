/*
 * A serializable record describing one self-service workstation, with a private field behind each
 * get/set property and no logic of its own.
 */
using System;
using System.Runtime.Serialization;
namespace ALROREN.Park.SelfWorkStation
{
    /// <summary>
    /// Unlike the booking and workstation models it does not derive from ResultData. All thirteen
    /// properties are virtual, so a subclass can override any of them, and all are marked
    /// [DataMember].
    /// </summary>
    [DataContract]
    public class SelfWorkStationModel 
    {
        private int _AtmID;
        private string _WorkStationNo;
        private string _WorkStationName;
        private int _DeviceID;
        private string _DeviceName;
        /// <summary>
        /// Address is held as an int, not text.
        /// </summary>
        private int _Address;
        private int _SiteID;
        private string _Remark;
        /// <summary>
        /// COperID and LMOperID are non-nullable ints, so an operator that was never set reads as
        /// 0.
        /// </summary>
        private int _COperID;
        private DateTime _CDateTime;
        private int _LMOperID;
        private DateTime _LMDateTime;
        /// <summary>
        /// The three DateTime fields are not nullable and read as DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _LMCheckStatusDateTime;
        [DataMember]
        public virtual int AtmID
        {
            get { return _AtmID; }
            set { _AtmID = value; }
        }
        [DataMember]
        public virtual string WorkStationNo
        {
            get { return _WorkStationNo; }
            set { _WorkStationNo = value; }
        }
        [DataMember]
        public virtual string WorkStationName
        {
            get { return _WorkStationName; }
            set { _WorkStationName = value; }
        }
        [DataMember]
        public virtual int DeviceID
        {
            get { return _DeviceID; }
            set { _DeviceID = value; }
        }
        [DataMember]
        public virtual string DeviceName
        {
            get { return _DeviceName; }
            set { _DeviceName = value; }
        }
        [DataMember]
        public virtual int Address
        {
            get { return _Address; }
            set { _Address = value; }
        }
        [DataMember]
        public virtual int SiteID
        {
            get { return _SiteID; }
            set { _SiteID = value; }
        }
        [DataMember]
        public virtual string Remark
        {
            get { return _Remark; }
            set { _Remark = value; }
        }
        [DataMember]
        public virtual int COperID
        {
            get { return _COperID; }
            set { _COperID = value; }
        }
        [DataMember]
        public virtual DateTime CDateTime
        {
            get { return _CDateTime; }
            set { _CDateTime = value; }
        }
        [DataMember]
        public virtual int LMOperID
        {
            get { return _LMOperID; }
            set { _LMOperID = value; }
        }
        [DataMember]
        public virtual DateTime LMDateTime
        {
            get { return _LMDateTime; }
            set { _LMDateTime = value; }
        }

        [DataMember]
        public virtual DateTime LMCheckStatusDateTime
        {
            get { return _LMCheckStatusDateTime; }
            set { _LMCheckStatusDateTime = value; }
        }

    }
}
