/*
 * Holds the inputs for getting a shopping bill: a credential type, barcode, counter, amount, WSNo
 * and order number, as plain properties with no validation.
 */
namespace ALROREN.Park.ShoppingBill
{
    /// <summary>
    /// Unlike ChargeParameter, it does not derive from Parameter, so none of Parameter's fields
    /// apply here.
    /// </summary>
    public class ShoppingBillGetParameter
    {
        private int _credentialType;
        private string _barcode;
        private string _counter;
        /// <summary>
        /// Money is a decimal, so amounts keep exact decimal fractions rather than binary
        /// floating-point rounding.
        /// </summary>
        private decimal _money;
        private string _wSNo;
        private string _orderNo;

        public int CredentialType
        {
            get { return _credentialType; }
            set { _credentialType = value; }
        }

        public string Barcode
        {
            get { return _barcode; }
            set { _barcode = value; }
        }

        public string Counter
        {
            get { return _counter; }
            set { _counter = value; }
        }

        public decimal Money
        {
            get { return _money; }
            set { _money = value; }
        }

        public string WSNo
        {
            get { return _wSNo; }
            set { _wSNo = value; }
        }

        public string OrderNo
        {
            get { return _orderNo; }
            set { _orderNo = value; }
        }
    }
}
