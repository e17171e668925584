/*
 * Adds a decimal payment amount to every field inherited from Parameter.
 */
namespace ALROREN.Park.SCardCharge
{
    public class ChargeParameter : Parameter
    {
        private decimal _payAmount;

        public decimal PayAmount
        {
            get { return _payAmount; }
            set { _payAmount = value; }
        }
    }
}
