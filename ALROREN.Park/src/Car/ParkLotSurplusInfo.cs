/*
 * Holds one area's parking-space counts as a plain carrier object. Every property reads and writes
 * its own private field with no checks or derived values, so any relation between the total,
 * reserved, occupied and used counts must be kept by whoever fills it. The class is marked for
 * both binary serialization and data-contract serialization, and the two disagree on one member,
 * as noted on Used.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 停车场剩余信息
    /// </summary>
    [Serializable]
    [DataContract]
    public class ParkLotSurplusInfo
    {
        /// <summary>
        /// The integer counts default to zero and accept any int, including negative values;
        /// nothing here compares them with Total.
        /// </summary>
        private int _areaId;
        /// <summary>
        /// Null until set; no format is checked.
        /// </summary>
        private string _areaNo;
        private int _total;
        private int _reserve;
        private int _monthNumber;
        private int _tempNumber;
        private int _reservUse;
        private int _useLotNow;
        /// <summary>
        /// Backs Used, the one count left out of the data contract.
        /// </summary>
        private int _used;

        /// <summary>
        /// 区域id
        /// </summary>
        [DataMember]
        public int AreaId
        {
            get
            {
                return this._areaId;
            }
            set
            {
                this._areaId = value;
            }
        }

        /// <summary>
        /// 区域编号
        /// </summary>
        [DataMember]
        public string AreaNo
        {
            get
            {
                return this._areaNo;
            }
            set
            {
                this._areaNo = value;
            }
        }

        /// <summary>
        /// 车位总数
        /// </summary>
        [DataMember]
        public int Total
        {
            get
            {
                return this._total;
            }
            set
            {
                this._total = value;
            }
        }

        /// <summary>
        /// 预留
        /// </summary>
        [DataMember]
        public int Reserve
        {
            // Reserve and ReservUse are two separately stored counts; the class never relates them
            // or derives a free count from Total, so any remaining-space figure is the caller's
            // arithmetic.
            get {
                return this._reserve;
            }
            set {
                this._reserve = value;
            }
        }

        /// <summary>
        /// 月卡车占用
        /// </summary>
        [DataMember]
        public int MonthNumber
        {
            get
            {
                return this._monthNumber;
            }
            set
            {
                this._monthNumber = value;
            }
        }

        /// <summary>
        /// 临时免费车数
        /// </summary>
        [DataMember]
        public int TempNumber
        {
            get
            {
                return this._tempNumber;
            }
            set
            {
                this._tempNumber = value;
            }
        }

        /// <summary>
        /// 预留车位使用数
        /// </summary>
        [DataMember]
        public int ReservUse
        {
            get
            {
                return this._reservUse;
            }
            set
            {
                this._reservUse = value;
            }
        }

        /// <summary>
        /// 占用的车位数
        /// </summary>
        [DataMember]
        public int UseLotNow {
            get {
                return this._useLotNow;
            }
            set {
                this._useLotNow = value;
            }
        }

        /// <summary>
        /// 区域使用数
        /// </summary>
        public int Used
        {
            // Used carries no DataMember attribute, so under the DataContract the data-contract
            // serializer skips it and a deserialized copy reads zero, while binary serialization
            // through Serializable still writes the _used field; keep this in mind before relying
            // on the value on the receiving side.
            get {
                return this._used;
            }
            set {
                this._used = value;
            }
        }
    }
}
