/*
 * Reads and updates one merchant's row in the Park_BusinessSet table, keyed by BusinessID, through
 * the DbContext given to the constructor. Each write method builds a complete T-SQL statement by
 * string formatting, passes it to Db.Excute and stamps LMDateTime with the server's GETDATE(). The
 * two balance methods change a balance by a signed amount inside a single UPDATE. GetBusinessSet
 * appends a WHERE clause to the shared SELECT text and turns the first row into a BusinessSetModel
 * through ProcessResultSet, so the column list and that mapping must change together.
 */
using System;

using ALROREN.Center.Comm.Data;
using TordeNia.Common.Data;

namespace ALROREN.Park.BusinessSet
{
    /// <summary>
    /// 业户设置访问接口
    /// </summary>
    public interface BusinessSetDao
    {
        /// <summary>
        /// 修改密码
        /// The DAO takes only the new password; the service contract also takes the old one.
        /// </summary>
        int ChangePassword(int businessID, string password);

        /// <summary>
        /// 更新业户设置
        /// </summary>
        int UpdateBusinessSet(BusinessSetModel businessSet);

        /// <summary>
        /// 增加优惠金额余额
        /// </summary>
        int AddDiscountAmount(int businessID, int discountAmount);

        /// <summary>
        /// 增加优惠时长余额
        /// </summary>
        int AddDiscountTime(int businessID, int discountTime);

        /// <summary>
        /// 查询业户信息
        /// </summary>
        BusinessSetModel GetBusinessSet(int businessID);
    }

    /// <summary>
    /// 业户设置访问接口实现类，并使用SQL Server数据库存储数据
    /// </summary>
    public class BusinessSetDaoSqlServer : BusinessSetDao
    {
        /// <summary>
        /// Holds no WHERE clause, so GetBusinessSet appends one; every column listed here is read
        /// by name in ProcessResultSet, and dropping one there makes the row lookup throw.
        /// </summary>
        private const string SQL_GET
            = @"SELECT BusinessID,BusinessName,IfConsume,IfScore,Psw,DiscountAmountBalance,DiscountTimeBalance
                 ,NeedPurchaseDiscount
                 ,LoginFailNum,Status,Remark,COperID,CDateTime,LMOperID,LMDateTime 
                 ,AllowSetFreePeriodOnDiscount,DiscountPeriodBegin,DiscountPeriodEnd
            FROM Park_BusinessSet";
        private DbContext _db;

        /// <summary>
        /// 数据库操作上下文对象
        /// </summary>
        protected DbContext Db { get { return _db; } }
        /// <summary>
        /// 使用泊车的数据库对象实例化本对象
        /// </summary>
        public BusinessSetDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so that a value such as O'Brien, written as O''Brien,
            // stays inside one quoted T-SQL literal; null passes through and formats as an empty
            // string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 修改密码
        /// The DAO takes only the new password; the service contract also takes the old one.
        /// </summary>
        public int ChangePassword(int businessID, string password)
        {
            // Stores the value exactly as given, with only quotes doubled, and does not read or
            // compare the current Psw; a BusinessID that matches no row changes nothing.
            string sql = string.Format(@"UPDATE Park_BusinessSet SET Psw = '{0}', LMDateTime = GETDATE() WHERE BusinessID = {1};"
                , EscapeSql(password), businessID);

            return Db.Excute(sql);
        }

        /// <summary>
        /// 更新业户设置
        /// </summary>
        public int UpdateBusinessSet(BusinessSetModel businessSet)
        {
            // Writes only LoginFailNum, Status and the update time; every other property of the
            // model, Psw and the balances included, is ignored here.
            string sql = string.Format(@"UPDATE Park_BusinessSet SET LoginFailNum = {0}, Status = {1}, LMDateTime = GETDATE() WHERE BusinessID = {2};"
                , businessSet.LoginFailNum, businessSet.Status, businessSet.BusinessID);

            return Db.Excute(sql);
        }

        /// <summary>
        /// 增加优惠金额余额
        /// </summary>
        public int AddDiscountAmount(int businessID, int discountAmount)
        {
            // A negative amount deducts, and the WHERE guard skips the update when the result
            // would fall below zero: with a balance of 50, adding -80 gives -30, so no row
            // changes, while adding -30 leaves 20. A NULL balance counts as 0 on both sides of the
            // check.
            string sql = string.Format(@"UPDATE Park_BusinessSet SET DiscountAmountBalance=ISNULL(DiscountAmountBalance,0)+{1}, LMDateTime=GETDATE() 
                                          WHERE BusinessID={0} AND ISNULL(DiscountAmountBalance,0)+{1}>=0", businessID, discountAmount);
            return Db.Excute(sql);
        }

        /// <summary>
        /// 增加优惠时长余额
        /// </summary>
        public int AddDiscountTime(int businessID, int discountTime)
        {
            // Uses the same rule as AddDiscountAmount on DiscountTimeBalance: a NULL balance
            // counts as 0, and a change that would leave it negative matches no row.
            string sql = string.Format(@"UPDATE Park_BusinessSet SET DiscountTimeBalance=ISNULL(DiscountTimeBalance,0)+{1}, LMDateTime=GETDATE() 
                                          WHERE BusinessID={0} AND ISNULL(DiscountTimeBalance,0)+{1}>=0", businessID, discountTime);
            return Db.Excute(sql);
        }

        /// <summary>
        /// 查询业户信息
        /// </summary>
        public BusinessSetModel GetBusinessSet(int businessID)
        {
            BusinessSetModel result = null;

            // BusinessID is an int, so the formatted WHERE clause can hold only a number.
            string sql = string.Format(@"{0} WHERE BusinessID = {1}", SQL_GET, businessID);

            System.Data.DataTable tblResult = Db.QueryTable(sql);

            // Returns null when the query yields no table or no rows; if several rows share the
            // ID, only the first is mapped.
            if (tblResult != null && tblResult.Rows.Count > 0)
            {
                result = ProcessResultSet(tblResult.Rows[0]);
            }

            return result;
        }

        /// <summary>
        /// 处理结果集
        /// </summary>
        private BusinessSetModel ProcessResultSet(System.Data.DataRow row)
        {
            BusinessSetModel obj = new BusinessSetModel();

            // BusinessID, LoginFailNum and Status are converted without a DBNull check, so a NULL
            // in those columns makes Convert throw, while NULL text columns come back as empty
            // strings.
            obj.BusinessID = Convert.ToInt32(row["BusinessID"]);
            obj.BusinessName = Convert.ToString(row["BusinessName"]);
            // Nullable columns are checked first, so a NULL leaves the property at the default set
            // by BusinessSetModel.
            if (DBNull.Value != row["IfConsume"]) obj.IfConsume = Convert.ToBoolean(row["IfConsume"]);
            if (DBNull.Value != row["IfScore"]) obj.IfScore = Convert.ToBoolean(row["IfScore"]);
            obj.Psw = Convert.ToString(row["Psw"]);
            if (DBNull.Value != row["DiscountAmountBalance"]) obj.DiscountAmountBalance = Convert.ToInt32(row["DiscountAmountBalance"]);
            if (DBNull.Value != row["DiscountTimeBalance"]) obj.DiscountTimeBalance = Convert.ToInt32(row["DiscountTimeBalance"]);
            if (DBNull.Value != row["NeedPurchaseDiscount"]) obj.NeedPurchaseDiscount = Convert.ToBoolean(row["NeedPurchaseDiscount"]);
            obj.LoginFailNum = Convert.ToInt32(row["LoginFailNum"]);
            obj.Status = Convert.ToInt32(row["Status"]);
            obj.Remark = Convert.ToString(row["Remark"]);
            if (DBNull.Value != row["COperID"]) obj.CreateOperID = Convert.ToInt32(row["COperID"]);
            if (DBNull.Value != row["CDateTime"]) obj.CreateDate = Convert.ToDateTime(row["CDateTime"]);
            if (DBNull.Value != row["LMOperID"]) obj.UpdateOperID = Convert.ToInt32(row["LMOperID"]);
            if (DBNull.Value != row["LMDateTime"]) obj.UpdateDate = Convert.ToDateTime(row["LMDateTime"]);
            if (DBNull.Value != row["AllowSetFreePeriodOnDiscount"]) obj.AllowSetFreePeriodOnDiscount = Convert.ToBoolean(row["AllowSetFreePeriodOnDiscount"]);
            if (DBNull.Value != row["DiscountPeriodBegin"]) obj.DiscountPeriodBegin = Convert.ToDateTime(row["DiscountPeriodBegin"]);
            if (DBNull.Value != row["DiscountPeriodEnd"]) obj.DiscountPeriodEnd = Convert.ToDateTime(row["DiscountPeriodEnd"]);

            return obj;
        }
    }
}
