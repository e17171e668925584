/*
 * Record of a vehicle that left without paying in full. It keeps the total, paid, payable, and
 * unpaid amounts side by side as decimals, but nothing here computes or checks how they relate.
 * PayType uses the shared enum, whose aliases map to the same numeric values.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 逃费记录
    /// </summary>
    [Serializable]
    public class DodgingTollModel
    {
        public long CardInOutId { get; set; }
        public string CardNo { get; set; }
        public decimal DodgingTollAmount { get; set; }
        public string InControllerNo { get; set; }
        public DateTime InDateTime { get; set; }
        public string LicensePlate { get; set; }
        public string OutControllerNo { get; set; }
        public DateTime OutDateTime { get; set; }
        public decimal PaidAmount { get; set; }
        public int ParkTime { get; set; }
        public decimal PayAmount { get; set; }
        public DateTime PayDateTime { get; set; }
        public string PayOrder { get; set; }
        public short PayStatus { get; set; }
        public PayType PayType { get; set; }
        public string Photo_In { get; set; }
        public string Photo_Out { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
