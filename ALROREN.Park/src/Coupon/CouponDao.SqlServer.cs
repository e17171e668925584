/*
 * Writes parking coupon data to SQL Server by building statement text. AddCoupon inserts one row
 * into Coupon, and AddCouponPrint inserts a print record into Park_PrintBarcodeDiscount. Two
 * helpers read and update EveryDayMaxNo on that same table, keyed by SpaceDay. Every statement is
 * built with string.Format or a StringBuilder and run through the DbContext given to the
 * constructor. Both insert methods fill in empty dates on the model they receive before writing
 * it.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Data;
using TordeNia.Common.Data;
using System;
using System.Linq;
using System.Text;

namespace ALROREN.Park.Coupon
{
    public class CouponDaoSqlServer : CouponDao
    {
        /// <summary>
        /// The {0} slot receives one comma-separated value list, so AddCoupon must append its
        /// values in exactly this column order; a shift puts data in the wrong column or breaks the
        /// value count.
        /// </summary>
        private const string SQL_INSERT = @"
            INSERT INTO Coupon
                       (MainId,CouponNumber,CouponType,Used,ExpiryDate,BusinessId
                       ,EveryDayMaxNo,MaxNo,PrintTime,HeadText,FooterText
                       ,PrintPCName,UsageCount,OperId)
                 VALUES
                       ({0})";

        private const string SQL_INSERT_PRINT = @"
            INSERT INTO Park_PrintBarcodeDiscount(BusinessId,DiscountId,SpaceDay,EveryDayMaxNo,ExpiryDate,PrintTotalPage,PrintDate,OperId)
                 VALUES({0})";

        private DbContext _db;
        protected DbContext Db { get { return this._db; } }

        public CouponDaoSqlServer(DbContext db)
        {
            this._db = db;
        }

        public int GetEveryDayMaxNo(int spaceDay)
        {
            // Takes the largest EveryDayMaxNo over all print rows with the given SpaceDay,
            // whatever their print date.
            return Db.GetSingle<int>(string.Format("Select max(EveryDayMaxNo) as EveryDayMaxNo from Park_PrintBarcodeDiscount where SpaceDay={0}",spaceDay));
        }

        public int UpdateEveryDayMaxNo(int spaceDay,string printDate, int everyDayMaxNo)
        {
            // Only rows matching both the SpaceDay and the exact PrintDate text are changed; the
            // method returns whatever Db.Excute reports.
            return Db.Excute(string.Format("Update Park_PrintBarcodeDiscount set EveryDayMaxNo ={2} where SpaceDay={0} and PrintDate='{1}'", spaceDay, TSqlBuilder.GetValue4SqlServer(printDate), everyDayMaxNo));
        }

        public int AddCoupon(CouponModel coupon)
        {
            var sb = new StringBuilder();
            sb.Append(coupon.MainID).Append(",");
            sb.Append("'").Append(TSqlBuilder.GetValue4SqlServer(coupon.CouponNumber)).Append("',");
            sb.Append(coupon.CouponType).Append(",");
            sb.Append(TSqlBuilder.GetValue4SqlServer(coupon.Used)).Append(",");
            // An empty expiry is stored as DateTime.MaxValue, and the caller's model is changed to
            // that value as well.
            if (DateUtil.IsEmpty(coupon.ExpiryDate))
            {
                coupon.ExpiryDate = DateTime.MaxValue;
            }
            sb.Append(TSqlBuilder.GetValue4SqlServer(coupon.ExpiryDate)).Append(",");
            sb.Append(coupon.BusinessID).Append(",");
            sb.Append(coupon.EveryDayMaxNo).Append(",");
            sb.Append(coupon.MaxNo).Append(",");
            sb.Append(TSqlBuilder.GetValue4SqlServer(coupon.PrintTime)).Append(",");
            // Text columns get single quotes around the helper's output, while the numeric columns
            // above are appended as they are.
            sb.Append("'").Append(TSqlBuilder.GetValue4SqlServer(coupon.HeadText)).Append("',");
            sb.Append("'").Append(TSqlBuilder.GetValue4SqlServer(coupon.FooterText)).Append("',");
            sb.Append("'").Append(TSqlBuilder.GetValue4SqlServer(coupon.PrintPCName)).Append("',");
            sb.Append(coupon.UsageCount).Append(",");
            sb.Append(coupon.OperID).Append("");
            var sql = string.Format(SQL_INSERT, sb);
            var result = Db.Excute(sql);
            return result;
        }

        public Int64 AddCouponPrint(CouponPrintModel couponPrint)
        {
            var sb = new StringBuilder();
            sb.Append(couponPrint.BusinessID).Append(",");
            sb.Append(couponPrint.DiscountID).Append(",");
            sb.Append(couponPrint.SpaceDay).Append(",");
            sb.Append(couponPrint.EveryDayMaxNo).Append(",");
            if (DateUtil.IsEmpty(couponPrint.ExpiryDate))
            {
                couponPrint.ExpiryDate = DateTime.MaxValue;
            }
            sb.Append(TSqlBuilder.GetValue4SqlServerNoSS(couponPrint.ExpiryDate)).Append(",");
            sb.Append(couponPrint.PrintTotalPage).Append(",");
            if (DateUtil.IsEmpty(couponPrint.PrintDate))
            {
                // An empty print date takes the local clock at the moment of the call, and that
                // value is written back to the model.
                couponPrint.PrintDate = DateTime.Now;
            }
            sb.Append(TSqlBuilder.GetValue4SqlServerNoSS(couponPrint.PrintDate)).Append(",");
            sb.Append(couponPrint.OperID).Append("");
            var sql = string.Format(SQL_INSERT_PRINT, sb);
            // Returns the value Db.ExecuteIdentity gives for this insert, as a 64-bit number.
            var autoID = Db.ExecuteIdentity(sql);
            return autoID;
        }
    }
}
