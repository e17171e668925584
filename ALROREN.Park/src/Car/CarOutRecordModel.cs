/*
 * A serializable data contract for a vehicle's exit record, extending CarOutBase with photo,
 * plate, time, operator, controller and charge members. It carries data only. The
 * DataContractSerializer writes and reads just the members marked DataMember, so a new property
 * must get the attribute to cross the wire.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 车辆出场记录
    /// </summary>
    [DataContract]
    public class CarOutModel : CarOutBase
    {
        [DataMember]
        public string PlateColor { get; set; }

        [DataMember]
        public string InPhoto { get; set; }

        [DataMember]
        public string OutPhoto { get; set; }

        [DataMember]
        public long CardInOutID { get; set; }

        /// <summary>
        /// InDate, OutDate, InDateTime and LeaveDateTime are non-nullable, so an unset time comes
        /// through as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime InDate { get; set; }

        [DataMember]
        public DateTime OutDate { get; set; }

        /// <summary>
        /// Park_InDataID is a nullable long, so a record with no linked entry row can carry null
        /// instead of 0.
        /// </summary>
        [DataMember]
        public long? Park_InDataID { get; set; }

        [DataMember]
        public string CarPlace { get; set; }

        [DataMember]
        public int CarType { get; set; }

        /// <summary>
        /// Checked, HasEdit and Confirmed default to false when a message omits them.
        /// </summary>
        [DataMember]
        public bool Checked { get; set; }

        [DataMember]
        public int FuncType { get; set; }

        [DataMember]
        public bool HasEdit { get; set; }

        [DataMember]
        public string InControllerName { get; set; }

        [DataMember]
        public DateTime InDateTime { get; set; }

        [DataMember]
        public DateTime LeaveDateTime { get; set; }

        [DataMember]
        public string OutControllerName { get; set; }

        /// <summary>
        /// ParkInDataID is a nullable decimal kept separately from Park_InDataID; this class does
        /// not keep the two in step.
        /// </summary>
        [DataMember]
        public decimal? ParkInDataID { get; set; }

        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// Amount is a long while Charge and CounterAct are decimal, so fractional values fit only
        /// in the decimal members.
        /// </summary>
        [DataMember]
        public long Amount { get; set; }

        [DataMember]
        public string Area { get; set; }

        [DataMember]
        public int CalcChargeType { get; set; }

        [DataMember]
        public string CardMaterial { get; set; }

        [DataMember]
        public decimal Charge { get; set; }

        [DataMember]
        public bool Confirmed { get; set; }

        [DataMember]
        public decimal CounterAct { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string DeviceID { get; set; }

        [DataMember]
        public int GroupCardCharge { get; set; }

        /// <summary>
        /// HasSend and SendFlag are ints, not bools, so they can carry more than two states.
        /// </summary>
        [DataMember]
        public int HasSend { get; set; }

        [DataMember]
        public string HWPlate { get; set; }

        [DataMember]
        public string InControllerNo { get; set; }

        [DataMember]
        public string InDeviceID { get; set; }

        [DataMember]
        public string InOperID { get; set; }

        [DataMember]
        public string InOperName { get; set; }

        [DataMember]
        public string InTypeEvent { get; set; }

        [DataMember]
        public int InTypeID { get; set; }

        [DataMember]
        public string InTypeName { get; set; }

        [DataMember]
        public string OperMemo { get; set; }

        [DataMember]
        public string OutControllerNo { get; set; }

        [DataMember]
        public int OutInsert { get; set; }

        [DataMember]
        public string OutOperID { get; set; }

        [DataMember]
        public string OutOperName { get; set; }

        [DataMember]
        public string OutRemark { get; set; }

        [DataMember]
        public string OutTypeEvent { get; set; }

        [DataMember]
        public int OutTypeID { get; set; }

        [DataMember]
        public string OutTypeName { get; set; }

        [DataMember]
        public long ParkTime { get; set; }

        /// <summary>
        /// When DataMember sets no Name, the property name is the serialized member name, so
        /// renaming PlateEditDateTIme changes the wire format.
        /// </summary>
        [DataMember]
        public DateTime PlateEditDateTIme { get; set; }

        [DataMember]
        public int PlateEditOperID { get; set; }

        [DataMember]
        public int PlateNil { get; set; }

        [DataMember]
        public string PlateOperLog { get; set; }

        [DataMember]
        public long PresentTime { get; set; }

        [DataMember]
        public int SecondaryDev { get; set; }

        [DataMember]
        public string SecondaryPlate { get; set; }

        [DataMember]
        public int SecondaryRecordCardInId { get; set; }

        [DataMember]
        public int SecondaryRecordOut { get; set; }

        [DataMember]
        public int SendFlag { get; set; }

        [DataMember]
        public int TariffID { get; set; }

        [DataMember]
        public string VehicleColor { get; set; }

        [DataMember]
        public string VehicleSize { get; set; }

        [DataMember]
        public string VisitReason { get; set; }
    }
}
