/*
 * A Result with two decimal amounts, BeforeMoney and AfterMoney, both stored as given; neither is
 * computed from the other.
 */
namespace ALROREN.Park.SCardCharge
{
    public class ChargeResult : Result
    {
        private decimal _beforeMoney;
        private decimal _afterMoney;

        public decimal BeforeMoney
        {
            get { return _beforeMoney; }
            set { _beforeMoney = value; }
        }

        public decimal AfterMoney
        {
            get { return _afterMoney; }
            set { _afterMoney = value; }
        }
    }
}
