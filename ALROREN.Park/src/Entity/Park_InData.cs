/*
 * Entry record for a parked vehicle, derived from EntityBase with itself as the type argument.
 * Every property is virtual and only reads or writes its own backing field, with no checks,
 * conversions or defaults.
 */
using System;

namespace ALROREN.Park.Entity
{
    /// <summary>
    /// 入场信息表。
    /// </summary>
    public class Park_InData : EntityBase<Park_InData>
    {
        /// <summary>
        /// The empty constructor leaves every field at its default: null for the strings, zero for
        /// the numbers, null for InTime1 and DateTime.MinValue for InDateTime.
        /// </summary>
        public Park_InData()
        {
        }

        string _CardID;
        /// <summary>
        /// 卡片标识码(停用卡、凭条卡、中心管理卡等关联)。
        /// </summary>
        public virtual string CardID
        {
            get { return _CardID; }
            set { _CardID = value; }
        }

        int _CardMaterial;
        /// <summary>
        /// 入场卡材质类型，不同材质收费方式不一样。
        /// </summary>
        public virtual int CardMaterial
        {
            get { return _CardMaterial; }
            set { _CardMaterial = value; }
        }

        /// <summary>
        /// This time is nullable, unlike InDateTime, so a record can exist without it and reads
        /// null until it is set.
        /// </summary>
        DateTime? _InTime1;
        public virtual DateTime? InTime1
        {
            get { return _InTime1; }
            set { _InTime1 = value; }
        }

        /// <summary>
        /// An int, so an unset area reads as 0 rather than as missing.
        /// </summary>
        int _AreaID1;
        public virtual int AreaID1
        {
            get { return _AreaID1; }
            set { _AreaID1 = value; }
        }

        long _CardInID;
        public virtual long CardInID
        {
            get { return _CardInID; }
            set { _CardInID = value; }
        }

        string _CardNo;
        /// <summary>
        /// 票卡ID号。
        /// </summary>
        public virtual string CardNo
        {
            get { return _CardNo; }
            set { _CardNo = value; }
        }

        string _LicensePlate;
        /// <summary>
        /// 车牌号。
        /// </summary>
        public virtual string LicensePlate
        {
            get { return _LicensePlate; }
            set { _LicensePlate = value; }
        }

        string _NumNo;
        /// <summary>
        /// 流水序列号。
        /// </summary>
        public virtual string NumNo
        {
            get { return _NumNo; }
            set { _NumNo = value; }
        }

        /// <summary>
        /// Not nullable, so a record whose entry time was never assigned reports DateTime.MinValue
        /// instead of null.
        /// </summary>
        DateTime _InDateTime;
        public virtual DateTime InDateTime
        {
            get { return _InDateTime; }
            set { _InDateTime = value; }
        }
    }
}
