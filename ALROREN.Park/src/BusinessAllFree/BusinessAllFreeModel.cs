/*
 * Plain data contract holding twelve settable properties that describe one record keyed by AutoID,
 * with no behaviour or validation.
 */
using System;
using System.Runtime.Serialization;

namespace ALROREN.Park.BusinessAllFree
{
    /// <summary>
    /// Every property carries DataMember, so a DataContractSerializer writes and reads all twelve;
    /// a property added without the attribute would be left out.
    /// </summary>
    [DataContract]
    public class BusinessAllFreeModel
    {
        [DataMember]
        public int AutoID { get; set; }

        [DataMember]
        public int CardInOutId { get; set; }

        [DataMember]
        public string CardNo { get; set; }

        [DataMember]
        public string CardId { get; set; }

        [DataMember]
        public int TollId { get; set; }

        [DataMember]
        public int BusinessID { get; set; }

        [DataMember]
        public int DiscountID { get; set; }

        [DataMember]
        public decimal RealAmount { get; set; }

        [DataMember]
        public int RealParktime { get; set; }

        [DataMember]
        public int RecordTpe { get; set; }

        [DataMember]
        public DateTime CDateTime { get; set; }

        [DataMember]
        public DateTime MDateTime { get; set; }
    }
}
