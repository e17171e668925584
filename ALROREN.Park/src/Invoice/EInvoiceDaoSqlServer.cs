/*
 * Reads and writes electronic invoice rows in Pay_EInvoice by composing SQL text and running it
 * through the shared DbContext. Every lookup appends a WHERE clause to SQL_GET, fetches a
 * DataTable and maps each row with ProcessResultSet, which also loads that invoice's goods lines
 * through a goods DAO created on first use with the same context. AddEInvoice builds a VALUES
 * tuple in the column order of SQL_INSERT, fills in missing timestamps, and writes the new
 * identity back into the model. UpdateEInvoiceNumber patches code, number and status by ID. Text
 * placed between quotes passes through EscapeSql, which doubles single quotes, except Xfmc, which
 * goes through TSqlBuilder.
 */
using System;
using System.Collections.Generic;
 

using System.Text;
using System.Data;
using TordeNia.Common.Data;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Data;
using ALROREN.Center.WSModel;

namespace ALROREN.Park.Invoice
{
    /// <summary>
    /// 类名：数据库操作访问接口类
    /// </summary>
    public class EInvoiceDaoSqlServer : EInvoiceDao
    {
        #region 字段
        /// <summary>
        /// 数据库上下文
        /// </summary>
        private DbContext _db;

        /// <summary>
        /// 发票明细数据访问对象
        /// </summary>
        private EInvoiceGoodsDao _einvoiceGoodsDao;
        #endregion

        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="db"></param>
        public EInvoiceDaoSqlServer( DbContext db )
        {
            // The context is stored as given with no null check, so a null db only shows up at the
            // first query or at the first goods lookup.
            _db = db;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 数据库上下文访问对象
        /// </summary>
        protected DbContext Db
        {
            get
            {
                return _db;
            }
        }

        /// <summary>
        /// 发票明细
        /// </summary>
        private EInvoiceGoodsDao EInvoiceGoodsDao
        {
            get
            {
                if( null == _einvoiceGoodsDao )
                {
                    // Built on first access only, and handed this DAO's own context, so goods
                    // queries and invoice queries go through the same DbContext.
                    _einvoiceGoodsDao = ParkFactory.GetDao<EInvoiceGoodsDao>( Db );
                }
                return _einvoiceGoodsDao;
            }
        }
        #endregion

        #region 定义sql语句
        /// <summary>
        /// 查询sql
        /// </summary>
        private const string SQL_GET = @"
            SELECT a.EInvoiceID,a.UserID,a.AreaID,a.PlatformType,a.Account,a.Xfnsrsbh,a.Xfmc,a.Gfnsrsbh
                  ,a.Gfmc,a.Gfyhmczh,a.Gfdzdh,a.Amount,a.Phone,a.Email,a.Remark,a.EInvoiceType
                  ,a.TaxType,a.TaxDiskType,a.Status,a.OtherEInvoiceID,a.EInvoiceCode,a.EInvoiceNumber,a.URL
                  ,a.CreateTime,a.UpdateTime
              FROM Pay_EInvoice a";

        /// <summary>
        /// 插入sql
        /// </summary>
        private const string SQL_INSERT = @"
            INSERT INTO Pay_EInvoice(UserID,AreaID,PlatformType,Account,Xfnsrsbh,Xfmc,Gfnsrsbh
                  ,Gfmc,Gfyhmczh,Gfdzdh,Amount,Phone,Email,Remark,EInvoiceType
                  ,TaxType,TaxDiskType,Status,OtherEInvoiceID,EInvoiceCode,EInvoiceNumber,URL
                  ,CreateTime,UpdateTime)
              VALUES";

        #endregion

        #region 转义sql字符串
        /// <summary>
        /// 转义sql字符串中的单引号
        /// </summary>
        /// <param name="value">字符串</param>
        /// <returns>转义后的字符串</returns>
        private static string EscapeSql( string value )
        {
            // Doubling each quote keeps a value such as it's (written as it''s) from closing the
            // literal early; null passes through unchanged so callers can still tell null apart
            // from an empty string.
            return null == value ? null : value.Replace( "'", "''" );
        }
        #endregion

        #region 解析DataRow对象
        /// <summary>
        /// 解析DataRow对象
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns>实体类</returns>
        public EInvoiceModel ProcessResultSet( DataRow row )
        {
            // Fields whose column is DBNull are skipped below and keep whatever default the model
            // gives them.
            EInvoiceModel einvoice = new EInvoiceModel();

            // EInvoiceID and AreaID are converted without a DBNull check, so a NULL in either
            // makes Convert throw instead of leaving a default.
            einvoice.EInvoiceID = Convert.ToInt64( row["EInvoiceID"] );
            if( DBNull.Value != row["UserID"] )
            {
                einvoice.UserID = Convert.ToInt32( row["UserID"] );
            }
            einvoice.AreaID = Convert.ToInt32( row["AreaID"] );
            if( DBNull.Value != row["PlatformType"] )
            {
                einvoice.PlatformType = Convert.ToInt32( row["PlatformType"] );
            }
            // Convert.ToString turns DBNull into an empty string, so every nullable text column
            // comes back as "" rather than null.
            einvoice.Account = Convert.ToString( row["Account"] );
            einvoice.Xfnsrsbh = Convert.ToString( row["Xfnsrsbh"] );
            einvoice.Xfmc = Convert.ToString( row["Xfmc"] );
            einvoice.Gfnsrsbh = Convert.ToString( row["Gfnsrsbh"] );
            einvoice.Gfmc = Convert.ToString( row["Gfmc"] );
            einvoice.Gfyhmczh = Convert.ToString( row["Gfyhmczh"] );
            einvoice.Gfdzdh = Convert.ToString( row["Gfdzdh"] );
            if( DBNull.Value != row["Amount"] )
            {
                einvoice.Amount = Convert.ToDecimal( row["Amount"] );
            }
            einvoice.Phone = Convert.ToString( row["Phone"] );
            einvoice.Email = Convert.ToString( row["Email"] );
            einvoice.Remark = Convert.ToString( row["Remark"] );
            einvoice.EInvoiceType = Convert.ToString( row["EInvoiceType"] );
            if( DBNull.Value != row["TaxType"] )
            {
                einvoice.TaxType = Convert.ToInt32( row["TaxType"] );
            }
            if( DBNull.Value != row["TaxDiskType"] )
            {
                einvoice.TaxDiskType = Convert.ToInt32( row["TaxDiskType"] );
            }
            if( DBNull.Value != row["Status"] )
            {
                einvoice.Status = Convert.ToInt32( row["Status"] );
            }
            einvoice.OtherEInvoiceID = Convert.ToString( row["OtherEInvoiceID"] );
            einvoice.EInvoiceCode = Convert.ToString( row["EInvoiceCode"] );
            einvoice.EInvoiceNumber = Convert.ToString( row["EInvoiceNumber"] );
            einvoice.URL = Convert.ToString( row["URL"] );
            if( DBNull.Value != row["CreateTime"] )
            {
                einvoice.CreateTime = Convert.ToDateTime( row["CreateTime"] );
            }
            if( DBNull.Value != row["UpdateTime"] )
            {
                einvoice.UpdateTime = Convert.ToDateTime( row["UpdateTime"] );
            }


            // 添加明细
            List<EInvoiceGoodsModel> goodsList = EInvoiceGoodsDao.GetEInvoiceGoodsList( einvoice.EInvoiceID );
            // The goods query just above runs once for each mapped row, so a list of N invoices
            // costs N+1 queries; the list is stored on the model as an array.
            einvoice.GoodsList = goodsList.ToArray();

            return einvoice;
        }
        #endregion

        #region 获取电子发票对象
        /// <summary>
        /// 获取电子发票对象
        /// </summary>
        /// <param name="einvoiceId"></param>
        /// <returns></returns>
        public EInvoiceModel GetEInvoice( long einvoiceId )
        {
            // The long ID is formatted inside quotes, and SQL Server converts that text literal
            // when it compares it with the ID column.
            string sql = string.Format( "{0} WHERE EInvoiceID = '{1}'", SQL_GET, einvoiceId );
            DataTable dt = Db.QueryTable( sql );

            List<EInvoiceModel> resultList = new List<EInvoiceModel>();

            // 解析查询内容
            if( dt != null && dt.Rows.Count > 0 )
            {
                foreach( DataRow row in dt.Rows )
                {
                    resultList.Add( ProcessResultSet( row ) );
                }
            }
            // Every matching row is mapped, goods included, but only the first is returned; null
            // when nothing matches.
            return 0 < resultList.Count ? resultList[0] : null;
        }

        /// <summary>
        /// 获取电子发票对象
        /// </summary>
        /// <param name="einvoiceCode"></param>
        /// <param name="einvoiceNumber"></param>
        /// <returns></returns>
        public EInvoiceModel GetEInvoice( string einvoiceCode, string einvoiceNumber )
        {
            // Code and number must both match. A null argument stays null after EscapeSql and
            // string.Format renders it as empty, giving a comparison with ''.
            string sql = string.Format( "{0} WHERE EInvoiceCode = '{1}' and EInvoiceNumber = '{2}'", SQL_GET, EscapeSql( einvoiceCode ), EscapeSql( einvoiceNumber ) );
            DataTable dt = Db.QueryTable( sql );

            List<EInvoiceModel> resultList = new List<EInvoiceModel>();

            // 解析查询内容
            if( dt != null && dt.Rows.Count > 0 )
            {
                foreach( DataRow row in dt.Rows )
                {
                    resultList.Add( ProcessResultSet( row ) );
                }
            }
            return 0 < resultList.Count ? resultList[0] : null;
        }
        #endregion

        #region 获取电子发票列表
        /// <summary>
        /// 获取电子发票列表
        /// </summary>
        /// <param name="condition">查询条件对象</param>
        /// <returns></returns>
        public List<EInvoiceModel> GetEInvoiceList( EInvoiceModel condition )
        {
            // GetWhere always returns at least " WHERE 1=1", so a null or empty condition yields a
            // valid query that returns every invoice.
            string sql = string.Format( "{0} {1}", SQL_GET, GetWhere( condition ) );
            DataTable dt = Db.QueryTable( sql );

            List<EInvoiceModel> resultList = new List<EInvoiceModel>();

            // 解析查询内容
            if( dt != null && dt.Rows.Count > 0 )
            {
                foreach( DataRow row in dt.Rows )
                {
                    resultList.Add( ProcessResultSet( row ) );
                }
            }
            // Returns an empty list, never null, when nothing matches.
            return resultList;
        }

        #endregion

        #region 新增数电子发票
        /// <summary>
        /// 新增数电子发票
        /// </summary>
        /// <param name="einvoice">实体类</param>
        /// <returns>true新增成功；false新增失败</returns>
        public bool AddEInvoice( EInvoiceModel einvoice )
        {
            // Values are appended in exactly the column order of SQL_INSERT; reordering either one
            // without the other shifts data into the wrong columns.
            StringBuilder sbValues = new StringBuilder( "(" );

            // Numeric fields are written unquoted as plain literals.
            sbValues.Append( einvoice.UserID ).Append( "," );
            sbValues.Append( einvoice.AreaID ).Append( "," );
            sbValues.Append( einvoice.PlatformType ).Append( "," );
            // A null string becomes SQL null; any other value, including "", becomes a quoted
            // literal.
            if( null != einvoice.Account )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.Account ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.Xfnsrsbh )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.Xfnsrsbh ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.Xfmc )
            {
                // Xfmc alone is passed through TSqlBuilder.GetValue4SqlServer instead of
                // EscapeSql, and is still wrapped in quotes here.
                sbValues.Append( "'" ).Append( ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer( einvoice.Xfmc ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.Gfnsrsbh )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.Gfnsrsbh ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.Gfmc )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.Gfmc ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.Gfyhmczh )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.Gfyhmczh ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.Gfdzdh )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.Gfdzdh ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            // Amount goes in unquoted, as a numeric literal.
            sbValues.Append( einvoice.Amount ).Append( "," );
            if( null != einvoice.Phone )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.Phone ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.Email )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.Email ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.Remark )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.Remark ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.EInvoiceType )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.EInvoiceType ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            sbValues.Append( einvoice.TaxType ).Append( "," );
            sbValues.Append( einvoice.TaxDiskType ).Append( "," );
            sbValues.Append( einvoice.Status ).Append( "," );
            if( null != einvoice.OtherEInvoiceID )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.OtherEInvoiceID ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.EInvoiceCode )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.EInvoiceCode ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.EInvoiceNumber )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.EInvoiceNumber ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            if( null != einvoice.URL )
            {
                sbValues.Append( "'" ).Append( EscapeSql( einvoice.URL ) ).Append( "'," );
            }
            else
            {
                sbValues.Append( "null," );
            }
            // When DateUtil.IsEmpty reports no CreateTime, the current local time is used and also
            // written back to the caller's model.
            if( tordenia.os.Util.DateUtil.IsEmpty( einvoice.CreateTime ) )
            {
                einvoice.CreateTime = System.DateTime.Now;
            }
            sbValues.Append( TSqlBuilder.GetValue4SqlServer( einvoice.CreateTime ) ).Append( "," );
            // A missing UpdateTime takes CreateTime, so a fresh row starts with equal create and
            // update times.
            if( tordenia.os.Util.DateUtil.IsEmpty( einvoice.UpdateTime ) )
            {
                einvoice.UpdateTime = einvoice.CreateTime;
            }
            // Both timestamps are appended unquoted, so GetValue4SqlServer's output is used
            // directly as the SQL literal; the closing parenthesis ends the tuple.
            sbValues.Append( TSqlBuilder.GetValue4SqlServer( einvoice.UpdateTime ) ).Append( ")" );

            // The identity returned by ExecuteIdentity becomes the model's ID, and success means
            // that ID is positive. Goods lines are not inserted here.
            einvoice.EInvoiceID = Db.ExecuteIdentity( string.Format( "{0} {1}", SQL_INSERT, sbValues.ToString() ) );
            return 0 < einvoice.EInvoiceID;
        }
        #endregion

        #region 更新发票号码
        /// <summary>
        /// 更新发票号码
        /// </summary>
        /// <param name="einvoiceCode">发票号码</param>
        /// <returns>true更新成功；false更新失败</returns>
        public bool UpdateEInvoiceNumber( long einvoiceId, string einvoiceCode, string einvoiceNumber, int status )
        {
            // The placeholders are out of order on purpose: {0} is the ID in the WHERE clause, {1}
            // and {2} are code and number, {3} is the status. An unknown ID changes no rows and
            // returns false.
            int result = Db.Excute( string.Format( "Update Pay_EInvoice SET EInvoiceCode='{1}',EInvoiceNumber='{2}',Status={3} WHERE EInvoiceID={0}", einvoiceId, EscapeSql( einvoiceCode ), EscapeSql( einvoiceNumber ), status ) );
            return result > 0;
        }
        #endregion

        #region 获取查询条件
        /// <summary>
        /// 获取查询条件
        /// </summary>
        /// <param name="condition">全部查询参数对象</param>
        /// <returns></returns>
        private string GetWhere( EInvoiceModel condition )
        {
            // "1=1" lets every filter below begin with " AND" whether or not any earlier filter
            // was added.
            string where = " WHERE 1=1";
            if( null == condition )
            {
                return where;
            }
            StringBuilder whereSb = new StringBuilder( where );
            // IDs filter only when positive, so 0 means no filter on that field.
            if( 0 < condition.EInvoiceID )
            {
                whereSb.AppendFormat( " AND a.EInvoiceID={0}", condition.EInvoiceID );
            }
            if( 0 < condition.UserID )
            {
                whereSb.AppendFormat( " AND a.UserID={0}", condition.UserID );
            }
            // AreaID uses -1 as its no-filter value, so 0 is a real area; for example AreaID 0
            // with every other field unset gives " WHERE 1=1 AND a.AreaID=0".
            if( -1 < condition.AreaID )
            {
                whereSb.AppendFormat( " AND a.AreaID={0}", condition.AreaID );
            }
            // Null or empty strings add no filter.
            if( !string.IsNullOrEmpty( condition.OtherEInvoiceID ) )
            {
                whereSb.AppendFormat( " AND a.OtherEInvoiceID = '{0}'", EscapeSql( condition.OtherEInvoiceID ) );
            }
            if( !string.IsNullOrEmpty( condition.EInvoiceCode ) )
            {
                whereSb.AppendFormat( " AND a.EInvoiceCode = '{0}'", EscapeSql( condition.EInvoiceCode ) );
            }
            if( !string.IsNullOrEmpty( condition.EInvoiceNumber ) )
            {
                whereSb.AppendFormat( " AND a.EInvoiceNumber = '{0}'", EscapeSql( condition.EInvoiceNumber ) );
            }
            // Both date bounds are inclusive, and the value from GetValue4SqlServer is inserted
            // without added quotes, as in AddEInvoice.
            if( !tordenia.os.Util.DateUtil.IsEmpty( condition.CreateTimeStart ) )
            {
                whereSb.AppendFormat( " AND a.CreateTime>={0}", TSqlBuilder.GetValue4SqlServer( condition.CreateTimeStart ) );
            }
            if( !tordenia.os.Util.DateUtil.IsEmpty( condition.CreateTimeEnd ) )
            {
                whereSb.AppendFormat( " AND a.CreateTime<={0}", TSqlBuilder.GetValue4SqlServer( condition.CreateTimeEnd ) );
            }
            // Status uses -1 as its no-filter value; "D" writes it as plain decimal digits, for
            // example 2 gives "2".
            if( -1 != condition.Status )
            {
                whereSb.AppendFormat( " AND a.Status = {0}", condition.Status.ToString( "D" ) );
            }


            return whereSb.ToString();
        }
        #endregion
    }
}
