/*
 * Holds the inputs of a payment-code payment on top of the base Parameter: the payment code, the
 * calculation ID it pays for, the workstation number and where the payment came from.
 */
using TordeNia.Common.Data;
using ALROREN.AB.Recharge.Cards;
using ALROREN.AB.Recharge.Chargers;
using Newtonsoft.Json;

namespace ALROREN.Park.Charge
{
    /// <summary>
    /// 付款参数
    /// </summary>
    public class MicroPayParameter : Parameter
    {
        /// <summary>
        /// 付款码
        /// </summary>
        private string _paymentCode;
        public string PaymentCode
        {
            get { return _paymentCode; }
            set { _paymentCode = value; }
        }

        /// <summary>
        /// 计费ID
        /// </summary>
        private long _calcId;
        public long CalcId
        {
            get { return _calcId; }
            set { _calcId = value; }
        }

        /// <summary>
        /// 工作站编号（在出入场设备管理里录入的设备编号）
        /// </summary>
        private string _workStationNo;
        public string WorkStationNo
        {
            get { return _workStationNo; }
            set { _workStationNo = value; }
        }

        /// <summary>
        /// 微支付来源-二汽出场中心收费 1：出场中心 2：小助手支付
        /// </summary>
        private int _sourceFlag;
        /// <summary>
        /// Only the values 1 and 2 are described in the field's comment; the setter stores any int
        /// without checking it.
        /// </summary>
        public int SourceFlag
        {
            get { return _sourceFlag; }
            set { _sourceFlag = value; }
        }
    }
}
