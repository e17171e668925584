/*
 * Electronic invoice record, exchanged with the center as ResResult.Data, which is why ResResult
 * carries an XmlInclude for this type. It holds buyer and seller tax details, the goods lines,
 * status codes, and timestamps. All DateTime fields are non-nullable, so unset ones serialize as
 * DateTime.MinValue.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 电子发票
    /// </summary>
    [Serializable]
    public class EInvoiceModel
    {
        public int AreaID { get; set; }
        public long EInvoiceID { get; set; }
        /// <summary>
        /// Several order numbers travel together in this single string.
        /// </summary>
        public string OrderNos { get; set; }
        public string EInvoiceCode { get; set; }
        public string EInvoiceNumber { get; set; }
        public string Gfmc { get; set; }
        /// <summary>
        /// Goods lines belonging to this invoice; the array may be null when no lines are attached.
        /// </summary>
        public EInvoiceGoodsModel[] GoodsList { get; set; }
        public DateTime CreateTime { get; set; }
        public int Status { get; set; }
        public int UserID { get; set; }
        public decimal Amount { get; set; }
        public string Email { get; set; }
        public string Gfdzdh { get; set; }
        public string Gfnsrsbh { get; set; }
        public string Gfyhmczh { get; set; }
        public string OtherEInvoiceID { get; set; }
        public string Phone { get; set; }
        public DateTime UpdateTime { get; set; }
        public string URL { get; set; }
        public string Account { get; set; }
        public string EInvoiceType { get; set; }
        public int PlatformType { get; set; }
        public string Remark { get; set; }
        public int TaxType { get; set; }
        public string Xfmc { get; set; }
        public string Xfnsrsbh { get; set; }
        public int TaxDiskType { get; set; }
        /// <summary>
        /// CreateTimeStart and CreateTimeEnd describe a time range rather than an attribute of the
        /// invoice itself.
        /// </summary>
        public DateTime CreateTimeEnd { get; set; }
        public DateTime CreateTimeStart { get; set; }
        /// <summary>
        /// Stored as an int; the NoticeResult enum defines the values 2 (notify failed) and 3
        /// (invoice result notified).
        /// </summary>
        public int NoticeResult { get; set; }
        public DateTime NoticeTime { get; set; }
    }
}
