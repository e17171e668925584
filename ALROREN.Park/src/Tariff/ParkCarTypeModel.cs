/*
 * Holds one vehicle type together with its tariff settings as a WCF data contract. Every property
 * is a DataMember, so all of them are serialized. Height and Weight are decimals, most tariff
 * settings such as DefaultCharge and MonthCharge are strings, and the identifiers and numeric
 * limits are ints.
 */
using System;
using System.Runtime.Serialization;
using TordeNia.Common.Data;

namespace ALROREN.Park.Tariff
{
    [DataContract]
    public class ParkCarTypeModel
    {
        [DataMember]
        public string CarTypeName { set; get; }
        [DataMember]
        public System.Decimal Height { set; get; }
        [DataMember]
        public System.Decimal Weight { set; get; }
        [DataMember]
        public string Description { set; get; }
        [DataMember]
        public string COperID { set; get; }
        /// <summary>
        /// Non-nullable, so an unset creation time serializes as DateTime.MinValue rather than
        /// null.
        /// </summary>
        [DataMember]
        public System.DateTime CDateTime { set; get; }
        [DataMember]
        public string LMOperID { set; get; }
        /// <summary>
        /// LMDateTime likewise defaults to DateTime.MinValue when unset.
        /// </summary>
        [DataMember]
        public System.DateTime LMDateTime { set; get; }
        /// <summary>
        /// CarTariffID and CarTypeID are value types and read 0 when not assigned, so 0 cannot be
        /// told apart from "not set".
        /// </summary>
        [DataMember]
        public System.Int32 CarTariffID { set; get; }
        [DataMember]
        public System.Int32 CarTypeID { set; get; }
        /// <summary>
        /// 默认收费标准
        /// </summary>
        [DataMember]
        public string DefaultCharge { set; get; }
        [DataMember]
        public string AuoIdentify { set; get; }
        /// <summary>
        /// 免费时间
        /// </summary>
        [DataMember]
        public System.Int32 FreeMin { set; get; }
        [DataMember]
        public System.Int32 TimeLtd { set; get; }
        [DataMember]
        public string UploadStatus { set; get; }
        [DataMember]
        public System.Int32 StoredLtd { set; get; }
        [DataMember]
        public string MaxDiscount { set; get; }
        [DataMember]
        public string ETCCarType { set; get; }
        [DataMember]
        public string VehicleSize { set; get; }
        /// <summary>
        /// 月租卡续费金额
        /// </summary>
        [DataMember]
        public string MonthCharge { set; get; }
        [DataMember]
        public string NotInCenterCharge { set; get; }
        [DataMember]
        public string PlateColor { set; get; }
        [DataMember]
        public string UseVehicleSize { set; get; }
        [DataMember]
        public string GateOne { set; get; }
    }

}
