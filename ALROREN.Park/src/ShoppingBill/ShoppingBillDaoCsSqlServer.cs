/*
 * Makes the SQL Server shopping-bill reader available under this class name, passes the database
 * context to its base class, and defines a bill query joined with discount, card and entry data.
 */
namespace ALROREN.Park.ShoppingBill
{
    public class ShoppingBillDaoCsSqlServer:ShoppingBillDaoSqlServer
    {
        #region const

        /// <summary>
        /// The left joins keep each Park_ShoppingBill row even when no discount, card or entry
        /// record matches, and leave those columns null. The discount join needs both BusinessID
        /// and DiscountID to match. A bill whose CardNo has several Park_InData rows appears once
        /// for each of them.
        /// </summary>
        protected const string SQL_GET = @"
            SELECT a.ShoppingBillID,a.BarCode,a.ShoppingBillNumber,a.ShoppingDateTime,a.ShoppingMoney,a.CardID
                   ,a.CardNo,a.BusinessID,a.DiscountID,a.ShoppingDevID,a.RecordType,a.CalcAmount,a.RealAmount,a.UsedType
                   ,a.CalcDatetime,a.WorkstationNo,a.ChargeSeqNo,a.Used,a.UseDatetime,a.SourceFlag,a.OrderNo,a.CalcFlag
                   ,d.LicensePlate
                   ,b.DiscountName,b.PresentType,b.DiscountRate
                   ,c.NumNo
              FROM Park_ShoppingBill a LEFT JOIN Park_DiscountSet b ON a.BusinessID=b.BusinessID AND a.DiscountID=b.DiscountID 
         LEFT JOIN pub_cardinfo c ON a.CardNo=c.CardNo
         LEFT JOIN Park_InData d ON a.CardNo=d.CardNo";
        #endregion

        #region constructor

        public ShoppingBillDaoCsSqlServer(TordeNia.Common.Data.DbContext db)
            : base(db)
        {
        }
        #endregion
    }
}
