/*
 * A serializable data contract for one vehicle exit: it inherits the entry-side members of
 * CarInDetailModel and adds exit, charge and payment members. The DataContractSerializer writes
 * and reads only the members marked DataMember. The class has no logic, so any rules on its values
 * live in the code that fills it.
 */
using System;
using System.Runtime.Serialization;
using ALROREN.Center.WSModel;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 车辆出场详细信息 (入场部分见 CarInDetailModel)
    /// </summary>
    [DataContract]
    public class CarOutDetailModel : CarInDetailModel
    {
        [DataMember]
        public long InSeqNo { get; set; }

        [DataMember]
        public string OutLicensePlate { get; set; }

        /// <summary>
        /// ChargeDate and the other DateTime members are non-nullable, so an unset or missing value
        /// comes through as DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public DateTime ChargeDate { get; set; }

        /// <summary>
        /// LicensePlate is declared apart from OutLicensePlate, so both plates travel side by side
        /// in one message.
        /// </summary>
        [DataMember]
        public string LicensePlate { get; set; }

        /// <summary>
        /// Aeceivable, Amount, Charge and Discount are decimal, so money values keep exact
        /// fractional digits without binary rounding.
        /// </summary>
        [DataMember]
        public decimal Aeceivable { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string BillNo { get; set; }

        [DataMember]
        public string CarTypeName { get; set; }

        [DataMember]
        public decimal Charge { get; set; }

        [DataMember]
        public DateTime ChargeDateTime { get; set; }

        [DataMember]
        public DateTime ChargeEndDate { get; set; }

        [DataMember]
        public int Charger { get; set; }

        [DataMember]
        public DateTime ChargeStartDate { get; set; }

        [DataMember]
        public long ChargeTime { get; set; }

        [DataMember]
        public int CurrencyID { get; set; }

        [DataMember]
        public decimal Discount { get; set; }

        [DataMember]
        public DateTime InDateTime { get; set; }

        /// <summary>
        /// The bool flags default to false, so a message that omits one reads as false on the
        /// receiving side.
        /// </summary>
        [DataMember]
        public bool IsCenterCharge { get; set; }

        [DataMember]
        public bool IsFree { get; set; }

        [DataMember]
        public bool IsHandOut { get; set; }

        [DataMember]
        public bool IsOffLineOut { get; set; }

        [DataMember]
        public bool IsRecgPlateOut { get; set; }

        [DataMember]
        public int OutControlAddr { get; set; }

        [DataMember]
        public string OutControllerNo { get; set; }

        [DataMember]
        public DateTime OutDate { get; set; }

        [DataMember]
        public DateTime OutDateTime { get; set; }

        [DataMember]
        public string OutInCanvas { get; set; }

        [DataMember]
        public string OutPhoto { get; set; }

        [DataMember]
        public string OutPlatePhoto { get; set; }

        [DataMember]
        public string OutRemark { get; set; }

        [DataMember]
        public int OutWatcher { get; set; }

        [DataMember]
        public string Park_InDataDetailAutoId { get; set; }

        [DataMember]
        public long ParkTime { get; set; }

        [DataMember]
        public string PayCardNo { get; set; }

        [DataMember]
        public int PayType { get; set; }

        [DataMember]
        public long PresentTime { get; set; }

        [DataMember]
        public string PsamCardNo { get; set; }

        [DataMember]
        public long TollID { get; set; }
    }
}
