/*
 * Data-contract result describing one order for electronic invoicing: order number, plate, amount,
 * entry, exit and trade times, status, area, and invoice ID and status. It derives from
 * tordenia.os.Util.ResultData. EInvoiceStatusName is worked out from EInvoiceStatus on every read,
 * so its serialized text always follows the numeric status.
 */
using System;
using ALROREN.Pub;
using TordeNia.Common;
using ALROREN.Park.Invoice;
using TordeNia.Common.Data;

namespace ALROREN.Park.Order
{
    /// <summary>
    /// 订单开具发票参数
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class OrderInvoiceInfo : tordenia.os.Util.ResultData
    {
        /// <summary>
        /// 是否能够开具电子发票
        /// true：可以开具电子发票
        /// false：不能开具电子发票
        /// </summary>
        private bool canOpenEInvoice;

        /// <summary>
        /// 订单号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string OrderNo { get; set; }

        /// <summary>
        /// 车牌号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string LicensePlate { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal Amount { get; set; }

        /// <summary>
        /// 入场时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime InDate { get; set; }

        /// <summary>
        /// 出场时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime OutDate { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime TradeTime { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public ALROREN.Center.WSModel.OrderStatus Status { get; set; }

        /// <summary>
        /// 专用区域ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int AreaID { get; set; }

        /// <summary>
        /// 专用区域名称
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string AreaName { get; set; }

        /// <summary>
        /// 所能开具的电子发票ID
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = false, EmitDefaultValue = false)]
        public long EInvoiceID { get; set; }

        /// <summary>
        /// 发票状态
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = false, EmitDefaultValue = false)]
        public int EInvoiceStatus { get; set; }

        /// <summary>
        /// 是否能够开具电子发票
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = false, EmitDefaultValue = false)]
        public bool CanOpenEInvoice
        {
            // Because of EmitDefaultValue = false, a false value is left out of the serialized
            // output, as are a zero EInvoiceID, a zero EInvoiceStatus and a null AreaName.
            get { return canOpenEInvoice; }
            set { canOpenEInvoice = value; }
        }

        /// <summary>
        /// 发票状态名称
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EInvoiceStatusName 
        {
            get
            {
                // "未知" is returned for any integer that matches none of the four cases.
                string name = "未知";
                switch (EInvoiceStatus)
                {
                    // The enum member name Unefined is used as it stands and maps to "待开票".
                    case (int)EInvoiceStatusType.Unefined:
                        name = "待开票";
                        break;
                    case (int)EInvoiceStatusType.Confirm:
                        name = "已开票";
                        break;
                    case (int)EInvoiceStatusType.Overtime:
                        name = "开票超时";
                        break;
                    case (int)EInvoiceStatusType.RedFlush:
                        name = "已红冲";
                        break;
                }
                return name;
            }
            // The setter is empty so that the serializer, which needs a setter on a DataMember
            // property, can read the property back; any incoming name is dropped and worked out
            // again from EInvoiceStatus.
            set { }
        }
    }
}
