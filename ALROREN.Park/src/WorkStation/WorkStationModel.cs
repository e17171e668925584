/*
 * Two data-contract records describing a workstation, both built from plain field-backed
 * properties with no logic. WorkStationBase holds identity, device, mode, payment, file-server,
 * status and IP values, and it derives from ResultData. WorkStationModel extends WorkStationBase
 * with a start date, logging settings, a remark and create/update audit fields, so a
 * WorkStationModel is also a ResultData. Nearly every property is a [DataMember].
 */
using System;
using System.Runtime.Serialization;
using tordenia.os.Util;
namespace ALROREN.Park.WorkStation
{
    [DataContract]
    public class WorkStationBase : ResultData
    {
        private string _WorkStationNo;
        private string _PCNo;
        private int _DeviceID;
        private string _FullName;
        private int _WorkStationType;
        private string _KioskNo;
        private int _WSWorkMode;
        /// <summary>
        /// A nullable bool, so it can tell unset (null) apart from an explicit false.
        /// </summary>
        private Nullable<bool> _RecogniseSever;
        private int _PayTerm;
        private string _MappedDirectory;
        private string _FileServer;
        private int _Status;
        private string _IP;

        [DataMember]
        public string WorkStationNo
        {
            get { return _WorkStationNo; }
            set { _WorkStationNo = value; }
        }

        [DataMember]
        public string PCNo
        {
            get { return _PCNo; }
            set { _PCNo = value; }
        }

        [DataMember]
        public int DeviceID
        {
            get { return _DeviceID; }
            set { _DeviceID = value; }
        }

        [DataMember]
        public string FullName
        {
            get { return _FullName; }
            set { _FullName = value; }
        }

        [DataMember]
        public int WorkStationType
        {
            get { return _WorkStationType; }
            set { _WorkStationType = value; }
        }

        [DataMember]
        public string KioskNo
        {
            get { return _KioskNo; }
            set { _KioskNo = value; }
        }

        [DataMember]
        public int WSWorkMode
        {
            get { return _WSWorkMode; }
            set { _WSWorkMode = value; }
        }

        [DataMember]
        public Nullable<bool> RecogniseSever
        {
            get { return _RecogniseSever; }
            set { _RecogniseSever = value; }
        }

        [DataMember]
        public int PayTerm
        {
            get { return _PayTerm; }
            set { _PayTerm = value; }
        }


        /// <summary>
        /// Not marked [DataMember], so DataContractSerializer leaves MappedDirectory out. It keeps
        /// its value only within the process and comes back null after a serialization round trip.
        /// </summary>
        public string MappedDirectory
        {
            get { return _MappedDirectory; }
            set { _MappedDirectory = value; }
        }

        [DataMember]
        public string FileServer
        {
            get { return _FileServer; }
            set { _FileServer = value; }
        }

        /// <summary>
        /// Status and the other int fields default to 0 when not assigned.
        /// </summary>
        [DataMember]
        public int Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
        [DataMember]
        public string IP
        {
            get { return _IP; }
            set { _IP = value; }
        }
    }

    /// <summary>
    /// WorkStationBase is also a [DataContract], so the serializer includes its members and writes
    /// them before the members declared here.
    /// </summary>
    [DataContract]
    public class WorkStationModel : WorkStationBase
    {
        private DateTime _startDate;
        private string _logType;
        private string _logDirectory;
        private string _remark;
        /// <summary>
        /// Operator IDs are non-nullable ints and dates are non-nullable DateTime, so unset values
        /// read as 0 and DateTime.MinValue.
        /// </summary>
        private int _createOperID;
        private DateTime _createDate;
        private int _updateOperID;
        private DateTime _updateDate;

        [DataMember]
        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        [DataMember]
        public string LogType
        {
            get { return _logType; }
            set { _logType = value; }
        }

        [DataMember]
        public string LogDirectory
        {
            get { return _logDirectory; }
            set { _logDirectory = value; }
        }

        /// <summary>
        /// Remark is declared only here. WorkStationBase has no Remark, so this property hides
        /// nothing.
        /// </summary>
        [DataMember]
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        [DataMember]
        public int CreateOperID
        {
            get { return _createOperID; }
            set { _createOperID = value; }
        }

        [DataMember]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        [DataMember]
        public int UpdateOperID
        {
            get { return _updateOperID; }
            set { _updateOperID = value; }
        }

        [DataMember]
        public DateTime UpdateDate
        {
            get { return _updateDate; }
            set { _updateDate = value; }
        }


    }
}
