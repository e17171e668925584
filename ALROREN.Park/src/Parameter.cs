/*
 * Bundles the inputs of a park request (a credential with its type, a source, a PayType, an order
 * number and creation time, a control address and an operator) as plain get/set properties with no
 * checks.
 */
using System;
using ALROREN.Center.WSModel;

namespace ALROREN.Park
{
    /// <summary>
    /// Not a data contract; ChargeParameter derives from it, so any field added here reaches that
    /// subclass too.
    /// </summary>
    public class Parameter
    {
        private string _credential;
        private int _credentialType;
        private string _source;
        private PayType _payType;
        private string _orderNo;
        private DateTime _orderCreateTime;
        private int _ctrlAddr;
        private int _operID;
        public string Credential
        {
            get { return _credential; }
            set { _credential = value; }
        }

        public int CredentialType
        {
            get { return _credentialType; }
            set { _credentialType = value; }
        }

        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        public PayType PayType
        {
            get { return _payType; }
            set { _payType = value; }
        }

        public string OrderNo
        {
            get { return _orderNo; }
            set { _orderNo = value; }
        }

        /// <summary>
        /// If it is never set, OrderCreateTime holds DateTime.MinValue, not the current time.
        /// </summary>
        public DateTime OrderCreateTime
        {
            get { return _orderCreateTime; }
            set { _orderCreateTime = value; }
        }

        public int CtrlAddr
        {
            get { return _ctrlAddr; }
            set { _ctrlAddr = value; }
        }

        public int OperID
        {
            get { return _operID; }
            set { _operID = value; }
        }
    }
}
