/*
 * SQL Server access to electronic-invoice goods lines in Pay_EInvoiceGoods. Statements are built
 * as text from the SQL_GET and SQL_INSERT prefixes and run through the DbContext given to the
 * constructor. ProcessResultSet turns each returned row into an EInvoiceGoodsModel. Reads, inserts
 * and deletes are all keyed by EInvoiceID.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TordeNia.Common;
using TordeNia.Common.Data;
using ALROREN.Center.Comm.Data;
using ALROREN.Center.WSModel;

namespace ALROREN.Park.Invoice
{
    public class EInvoiceGoodsDaoSqlServer : EInvoiceGoodsDao
    {
        #region SQL语句
        /// <summary>
        /// Has no WHERE clause; GetEInvoiceGoodsList appends one. The columns listed here are the
        /// ones ProcessResultSet reads.
        /// </summary>
        private const string SQL_GET = @"
            SELECT a.EInvoiceID,a.Code,a.Name,a.Model,a.Amount,a.TaxRate,a.TaxAmount
              FROM Pay_EInvoiceGoods a";
        /// <summary>
        /// Ends at VALUES; AddEInvoiceGoods appends one parenthesised row whose values must follow
        /// this column order.
        /// </summary>
        private const string SQL_INSERT = @"
            INSERT INTO Pay_EInvoiceGoods(EInvoiceID,Code,Name,Model,Amount,TaxRate,TaxAmount)
            VALUES";
        #endregion

        private DbContext _db;
        protected DbContext Db
        {
            get { return _db; }
        }

        /// <summary>
        /// 把DataRow转换为Pay_EInvoiceGoodsModel实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public EInvoiceGoodsModel ProcessResultSet(DataRow row)
        {
            EInvoiceGoodsModel model = new EInvoiceGoodsModel();
            // EInvoiceID, Code, Name and Model have no DBNull check. Convert.ToInt64 throws on
            // DBNull, and Convert.ToString turns it into an empty string.
            model.EInvoiceID = Convert.ToInt64(row["EInvoiceID"]);
            model.Code = Convert.ToString(row["Code"]);
            model.Name = Convert.ToString(row["Name"]);
            model.Model = Convert.ToString(row["Model"]);
            // A NULL in any of the three decimal columns leaves that property at the model's
            // default.
            if (DBNull.Value != row["Amount"])
            {
                model.Amount = Convert.ToDecimal(row["Amount"]);
            }
            if (DBNull.Value != row["TaxRate"])
            {
                model.TaxRate = Convert.ToDecimal(row["TaxRate"]);
            }
            if (DBNull.Value != row["TaxAmount"])
            {
                model.TaxAmount = Convert.ToDecimal(row["TaxAmount"]);
            }
            return model;
        }

        public EInvoiceGoodsDaoSqlServer(DbContext db)
        {
            this._db = db;
        }

        /// <summary>
        /// 根据电子发票ID查询商品明细
        /// </summary>
        /// <param name="einvoiceId">电子发票ID</param>
        /// <returns></returns>
        public List<EInvoiceGoodsModel> GetEInvoiceGoodsList(long einvoiceId)
        {
            // For example, einvoiceId 42 yields SQL_GET followed by "where EInvoiceID=42", which
            // matches the alias-free column name.
            string strSql = string.Format("{0} where EInvoiceID={1}", SQL_GET, einvoiceId);
            DataTable dt = Db.QueryTable(strSql);

            List<EInvoiceGoodsModel> goodsList = new List<EInvoiceGoodsModel>();
            // A null table or zero rows gives an empty list, never null.
            if (null != dt && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    goodsList.Add(ProcessResultSet(row));
                }
            }
            
            return goodsList;
        }

        /// <summary>
        /// 添加电子发票商品明细
        /// </summary>
        /// <param name="einvoiceGoods">电子发票商品明细实体</param>
        /// <returns>
        /// 返回值：true，表示成功；false，表示没有添加成功；异常，表示保存失败
        /// </returns>
        public bool AddEInvoiceGoods(EInvoiceGoodsModel einvoiceGoods)
        {
            System.Text.StringBuilder builderFields = new System.Text.StringBuilder("(");
            builderFields.Append(einvoiceGoods.EInvoiceID).Append(",");
            // Text columns are wrapped in single quotes after passing through
            // TSqlBuilder.GetValue4SqlServer; the numeric columns are appended without quotes.
            builderFields.Append("'").Append(TSqlBuilder.GetValue4SqlServer(einvoiceGoods.Code)).Append("',");
            builderFields.Append("'").Append(TSqlBuilder.GetValue4SqlServer(einvoiceGoods.Name)).Append("',");
            builderFields.Append("'").Append(TSqlBuilder.GetValue4SqlServer(einvoiceGoods.Model)).Append("',");
            builderFields.Append(einvoiceGoods.Amount).Append(",");
            builderFields.Append(einvoiceGoods.TaxRate).Append(",");
            builderFields.Append(einvoiceGoods.TaxAmount).Append(")");

            // The result is true when at least one row was affected.
            int result = Db.Excute(string.Format("{0} {1}", SQL_INSERT, builderFields.ToString()));
            return result > 0;
        }

        /// <summary>
        /// 根据电子发票ID删除商品明细
        /// </summary>
        /// <param name="einvoiceId">电子发票ID</param>
        /// <returns></returns>
        public bool DeleteEInvoiceGoods(long einvoiceId)
        {
            // Returns false when the invoice had no goods rows, as well as when nothing was
            // deleted.
            int result = Db.Excute(string.Format("DELETE FROM Pay_EInvoiceGoods WHERE EInvoiceID={0}", einvoiceId));
            return result > 0;
        }
    }
}
