/*
 * Invoice-related parking parameters: invoice expiry, the maximum invoice amount, the maximum
 * number of orders per invoice, and a current-month-only limit.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 停车场参数
    /// </summary>
    [Serializable]
    public class ParkParamModel
    {
        public double EinvoiceExpirationData { get; set; }
        public int MaxEInvoinceOpenAmount { get; set; }
        public bool InvoiceOnlyForCurrentMonth { get; set; }
        public int MaxOrderQtyInEveryEInvoince { get; set; }
    }
}
