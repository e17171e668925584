/*
 * Reads discount plans from the Park_DiscountSet table and turns each row into a DiscountSetModel.
 * Both query methods append a WHERE clause to the shared SELECT text and run it through the
 * DbContext given to the constructor. They pass each returned row to ProcessResultSet, the single
 * place where column names are mapped to model properties. The context is kept for the object's
 * life and exposed to subclasses through the protected Db property.
 */
using System;
using System.Collections.Generic;
using TordeNia.Common.Data;
using System.Data;

namespace ALROREN.Park.DiscountSet
{
    /// <summary>
    /// 优惠方案数据访问层（SqlServer数据库实现）
    /// </summary>
    public class DiscountSetDaoSqlServer : DiscountSetDao
    {
        #region 常量

        /// <summary>
        /// Base column list with no filter. Callers append their own WHERE and ORDER BY, so the
        /// text must end right after the table name, and every column read in ProcessResultSet must
        /// stay listed here.
        /// </summary>
        private const string SQL_GET = @"
            SELECT AutoID,BusinessID,DiscountID,DiscountName,PresentType,DiscountRate,MaxValue,DefaultType,Licensed,LicenseCardNo
                   ,IssueCoupon,CouponName,AlipayStartDt,AlipayEndDt,Remark,COperID,CDateTime,LMOperID,LMDateTime
              FROM Park_DiscountSet";

        #endregion

        #region 成员变量
        private DbContext _db;
        #endregion

        #region 属性
        /// <summary>
        /// 获取数据库上下文
        /// </summary>
        protected DbContext Db
        {
            get { return _db; }
        }
        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="db">数据库上下文</param>
        public DiscountSetDaoSqlServer(DbContext db)
            : base()
        {
            _db = db;
        }

        #region 公共方法

        /// <summary>
        /// 处理结果集
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns></returns>
        public DiscountSetModel ProcessResultSet(DataRow row)
        {
            // Nullable columns are copied only when they are not DBNull, so a NULL cell leaves
            // that property at the model's own default.
            DiscountSetModel model = new DiscountSetModel();
            // AutoID, BusinessID and DiscountID are converted without a DBNull check, so every row
            // must hold values in them or Convert.ToInt32 throws.
            model.AutoID = Convert.ToInt32(row["AutoID"]);
            model.BusinessID = Convert.ToInt32(row["BusinessID"]);
            model.DiscountID = Convert.ToInt32(row["DiscountID"]);
            // Text columns go through Convert.ToString, which turns DBNull into an empty string.
            // DiscountName, LicenseCardNo, CouponName and Remark therefore come back as "" rather
            // than null for NULL cells.
            model.DiscountName = Convert.ToString(row["DiscountName"]);
            if (!DBNull.Value.Equals(row["PresentType"]))
            {
                model.PresentType = Convert.ToInt32(row["PresentType"]);
            }
            if (!DBNull.Value.Equals(row["DiscountRate"]))
            {
                model.DiscountRate = Convert.ToInt32(row["DiscountRate"]);
            }
            if (!DBNull.Value.Equals(row["MaxValue"]))
            {
                model.MaxValue = Convert.ToInt32(row["MaxValue"]);
            }
            if (!DBNull.Value.Equals(row["DefaultType"]))
            {
                model.DefaultType = Convert.ToBoolean(row["DefaultType"]);
            }
            if (!DBNull.Value.Equals(row["Licensed"]))
            {
                model.Licensed = Convert.ToBoolean(row["Licensed"]);
            }
            model.LicenseCardNo = Convert.ToString(row["LicenseCardNo"]);
            if (!DBNull.Value.Equals(row["IssueCoupon"]))
            {
                model.IssueCoupon = Convert.ToBoolean(row["IssueCoupon"]);
            }
            model.CouponName = Convert.ToString(row["CouponName"]);
            // From here on, column names and property names differ: AlipayStartDt fills
            // AlipayStartDate, COperID fills CreateOperID, and LMDateTime fills UpdateDate.
            if (!DBNull.Value.Equals(row["AlipayStartDt"]))
            {
                model.AlipayStartDate = Convert.ToDateTime(row["AlipayStartDt"]);
            }
            if (!DBNull.Value.Equals(row["AlipayEndDt"]))
            {
                model.AlipayEndDate = Convert.ToDateTime(row["AlipayEndDt"]);
            }
            model.Remark = Convert.ToString(row["Remark"]);
            if (!DBNull.Value.Equals(row["COperID"]))
            {
                model.CreateOperID = Convert.ToInt32(row["COperID"]);
            }
            if (!DBNull.Value.Equals(row["CDateTime"]))
            {
                model.CreateDate = Convert.ToDateTime(row["CDateTime"]);
            }
            if (!DBNull.Value.Equals(row["LMOperID"]))
            {
                model.UpdateOperID = Convert.ToInt32(row["LMOperID"]);
            }
            if (!DBNull.Value.Equals(row["LMDateTime"]))
            {
                model.UpdateDate = Convert.ToDateTime(row["LMDateTime"]);
            }
            return model;
        }

        /// <summary>
        /// 获取优惠方案列表
        /// </summary>
        /// <param name="businessID">业务ID</param>
        /// <returns>优惠方案列表</returns>
        public List<DiscountSetModel> GetDiscountSetList(int businessID)
        {
            // The business ID is an int formatted into the SQL, and rows are sorted by
            // DiscountName, so the list comes back in name order.
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE BusinessID={1} ORDER BY DiscountName", SQL_GET, businessID));
            List<DiscountSetModel> list = new List<DiscountSetModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(ProcessResultSet(row));
                }
            }
            // The result is never null: a null table or zero rows yields an empty list.
            return list;
        }

        /// <summary>
        /// 获取优惠方案
        /// </summary>
        /// <param name="businessID">业务ID</param>
        /// <param name="discountID">优惠方案ID</param>
        /// <returns>优惠方案</returns>
        public DiscountSetModel GetDiscountSet(int businessID, int discountID)
        {
            DiscountSetModel model = null;
            // Both keys filter the query; with businessID 5 and discountID 2 the text ends in
            // WHERE BusinessID=5 and DiscountID=2.
            string sql = string.Format("{0} WHERE BusinessID={1} and DiscountID={2}", SQL_GET, businessID, discountID);
            DataSet dt = Db.QueryDataSet(sql);
            // Only the first table of the returned set is read.
            DataTable tableMessage = dt.Tables[0];

            if (tableMessage != null && tableMessage.Rows.Count > 0)
            {
                // If several rows match, only the first is mapped. With no match the method
                // returns null, so callers must check for it.
                model = ProcessResultSet(tableMessage.Rows[0]);
            }
            return model;
        }

        #endregion
    }
}
