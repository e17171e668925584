/*
 * Serializable entity for the outcome of a parking-charge calculation, built on
 * EntityBase<Calc_ParkingCharge>. It holds a result code and message, an optional entry time,
 * granted park time, several money amounts as doubles, and identifiers for the order, card entry,
 * charge sequence, card, plate and NumNo.
 */
using System;

namespace ALROREN.Park.Entity
{
    [Serializable]
    public class Calc_ParkingCharge : EntityBase<Calc_ParkingCharge>
    {
        /// <summary>
        /// Plain public fields, not virtual properties like the members below; both start at zero.
        /// </summary>
        public decimal DiscountRate = 0m;
        public int VoucherType = 0;

        public virtual int Result { get; set; }

        public virtual string Msg { get; set; }

        public virtual DateTime? InTime { get; set; }

        public virtual int GiveParkTime { get; set; }

        public virtual double Aeceivable { get; set; }

        public virtual double ScoreMoney { get; set; }

        public virtual double ShoppingMoney { get; set; }

        public virtual double DiscountMoney { get; set; }

        public virtual double OtherDiscount { get; set; }

        public virtual double OtherDiscountMoney { get; set; }

        public virtual string OrderNo { get; set; }

        public virtual int CardInId { get; set; }

        public virtual int ChargeSeqNo { get; set; }

        public virtual string CardNo { get; set; }

        public virtual string LicensePlate { get; set; }

        public virtual string NumNo { get; set; }

        public virtual double Amount { get; set; }
    }
}
