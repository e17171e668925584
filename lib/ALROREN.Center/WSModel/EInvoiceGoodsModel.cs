/*
 * One goods line of an electronic invoice. EInvoiceID ties the line to its EInvoiceModel, and
 * OrderNo ties it to the order that was invoiced.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 电子发票的货物明细
    /// </summary>
    [Serializable]
    public class EInvoiceGoodsModel
    {
        public decimal Amount { get; set; }
        public string Model { get; set; }
        public long EInvoiceID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal TaxRate { get; set; }
        public DateTime InDate { get; set; }
        public string OrderNo { get; set; }
        public DateTime OutDate { get; set; }
    }
}
