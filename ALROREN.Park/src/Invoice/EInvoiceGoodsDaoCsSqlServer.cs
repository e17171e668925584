/*
 * Subclass that adds nothing to EInvoiceGoodsDaoSqlServer and only passes on the DbContext.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.Invoice
{
    public class EInvoiceGoodsDaoCsSqlServer : EInvoiceGoodsDaoSqlServer
    {
        public EInvoiceGoodsDaoCsSqlServer(DbContext db)
            : base(db)
        {
        }
    }
}
