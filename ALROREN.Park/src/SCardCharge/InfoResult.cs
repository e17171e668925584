/*
 * A Result that adds a name, licence plate, decimal balance and card number, all plain properties
 * with no logic.
 */
namespace ALROREN.Park.SCardCharge
{
    public class InfoResult : Result
    {
        private string _name;
        private string _licensePlate;
        private decimal _balance;
        private string _cardNo;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string LicensePlate
        {
            get { return _licensePlate; }
            set { _licensePlate = value; }
        }

        /// <summary>
        /// Balance defaults to 0 when unset, so a zero balance cannot be told apart from one that
        /// was never filled in.
        /// </summary>
        public decimal Balance
        {
            get { return _balance; }
            set { _balance = value; }
        }

        public string CardNo
        {
            get { return _cardNo; }
            set { _cardNo = value; }
        }
    }
}
