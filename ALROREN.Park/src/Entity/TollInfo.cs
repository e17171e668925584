/*
 * Serializable charge result that holds a result code, a message, a bill number and an amount. It
 * derives from EntityBase typed with Calc_ParkingCharge, and its properties only pass values
 * through to their fields.
 */
using System;

namespace ALROREN.Park.Entity
{
    /// <summary>
    /// 收费信息。
    /// </summary>
    [Serializable]
    public class TollInfo : EntityBase<Calc_ParkingCharge>
    {
        public TollInfo()
        {
        }

        private int _result;
        public virtual int Result
        {
            get { return _result; }
            set { _result = value; }
        }

        private string _msg;
        public virtual string Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }

        private string _numberNo;
        /// <summary>
        /// 账单号。
        /// </summary>
        public virtual string NumberNo
        {
            get { return _numberNo; }
            set { _numberNo = value; }
        }

        /// <summary>
        /// The amount is a double, so it is a binary floating-point value. It reads 0 until it is
        /// set.
        /// </summary>
        private double _money;
        public virtual double Money
        {
            get { return _money; }
            set { _money = value; }
        }
    }
}
