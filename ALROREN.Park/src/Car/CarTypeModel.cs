/*
 * Serializable data contract describing one car type. It holds the type's name and description,
 * optional height and weight limits, creator and last-modifier operator IDs with timestamps, the
 * linked tariff and type IDs, and optional settings such as FreeMin, PlateColor and ETCCarType.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Car
{
    [Serializable]
    [DataContract(Name = "CarTypeModel")]
    public class CarTypeModel
    {
        [DataMember]
        public string CarTypeName { get; set; }

        [DataMember]
        public decimal? Height { get; set; }

        [DataMember]
        public decimal? Weight { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int COperID { get; set; }

        [DataMember]
        public DateTime CDateTime { get; set; }

        [DataMember]
        public int LMOperID { get; set; }

        [DataMember]
        public DateTime LMDateTime { get; set; }


        [DataMember]
        public int CarTariffID { get; set; }

        [DataMember]
        public int CarTypeID { get; set; }


        /// <summary>
        /// DefaultCharge, TimeLtd, StoredLtd and NotInCenterCharge are nullable and can be left
        /// unset, unlike UploadStatus, which defaults to false.
        /// </summary>
        [DataMember]
        public bool? DefaultCharge { get; set; }


        [DataMember]
        public int? AuoIdentify { get; set; }


        [DataMember]
        public int? FreeMin { get; set; }


        [DataMember]
        public bool? TimeLtd { get; set; }


        [DataMember]
        public bool? StoredLtd { get; set; }


        [DataMember]
        public string PlateColor { get; set; }

        [DataMember]
        public bool? NotInCenterCharge { get; set; }


        [DataMember]
        public bool UploadStatus { get; set; }

        [DataMember]
        public int? ETCCarType { get; set; }
    }
}
