/*
 * Reads up to ten Park_ActualDiscount rows whose RecordTpe is 0 and maps each DataRow to a
 * BusinessAllFreeModel. UpdateMTime then sets RecordTpe to 1 and stamps MDateTime for a
 * CardInOutId, after which those rows no longer match the fetch filter, so a later fetch can
 * return other rows. All database access goes through the DbContext given to the constructor.
 */
using System;
using System.Collections.Generic;
using TordeNia.Common.Data;
using System.Data;
namespace ALROREN.Park.BusinessAllFree
{
    public class BusinessAllFreeDaoSqlServer: BusinessAllFreeDao
    {
        /// <summary>
        /// 前10条数据
        /// </summary>
        private const string SQL_GET = @"
             SELECT TOP 10 AutoID,CardInOutId,CardNo,CardId,TollId,BusinessID,DiscountID,ISNULL(RealAmount,0) RealAmount,ISNULL(RealParktime,0) RealParktime,RecordTpe,CDateTime,MDateTime
               FROM Park_ActualDiscount";
        /// <summary>
        /// Kept for the object's lifetime and exposed to subclasses through Db. The constructor
        /// stores it without a null check, so a null context fails only at the first query.
        /// </summary>
        private DbContext _db = null;
        protected DbContext Db { get { return _db; } }

        public BusinessAllFreeDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 处理结果集
        /// </summary>
        /// <param name="row">行记录</param>
        /// <returns>BusinessAllFreeModel</returns>
        public BusinessAllFreeModel ProcessResultSet(DataRow row)
        {
            // AutoID and CardInOutId are converted without a DBNull check, so Convert.ToInt32
            // throws on a null. Convert.ToString turns a DBNull CardNo into an empty string.
            BusinessAllFreeModel card = new BusinessAllFreeModel();
            card.AutoID = Convert.ToInt32(row["AutoID"]);
            card.CardInOutId = Convert.ToInt32(row["CardInOutId"]);
            card.CardNo = Convert.ToString(row["CardNo"]);

            // The remaining columns may be null; a DBNull leaves the property at the value the
            // model starts with.
            if (row["CardId"] != System.DBNull.Value)
            {
                card.CardId = Convert.ToString(row["CardId"]);
            }

            if (row["TollId"] != System.DBNull.Value)
            {
                card.TollId = Convert.ToInt32(row["TollId"]);
            }

            if (row["BusinessID"] != System.DBNull.Value)
            {
                card.BusinessID = Convert.ToInt32(row["BusinessID"]);
            }

            if (row["DiscountID"] != System.DBNull.Value)
            {
                card.DiscountID = Convert.ToInt32(row["DiscountID"]);
            }

            // The query wraps RealAmount and RealParktime in ISNULL(...,0), so with that query
            // these two checks always pass.
            if (row["RealAmount"] != System.DBNull.Value)
            {
                card.RealAmount = Convert.ToDecimal(row["RealAmount"]);
            }

            if (row["RealParktime"] != System.DBNull.Value)
            {
                card.RealParktime = Convert.ToInt32(row["RealParktime"]);
            }

            if (row["RecordTpe"] != System.DBNull.Value)
            {
                card.RecordTpe = Convert.ToInt32(row["RecordTpe"]);
            }

            if (row["CDateTime"] != System.DBNull.Value)
            {
                card.CDateTime = Convert.ToDateTime(row["CDateTime"]);
            }

            if (row["MDateTime"] != System.DBNull.Value)
            {
                card.MDateTime = Convert.ToDateTime(row["MDateTime"]);
            }

           

            return card;
        }

        /// <summary>
        /// 得到列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessAllFreeModel> Getbusinessallfree() 
        {
            // Stays null, not an empty list, when no row matches, so callers must check for null.
            List<BusinessAllFreeModel> query = null;
            // TOP 10 has no ORDER BY, so SQL Server chooses which ten of the matching rows come
            // back.
            string sql = @"
             SELECT TOP 10 AutoID,CardInOutId,CardNo,CardId,TollId,BusinessID,DiscountID,ISNULL(RealAmount,0) RealAmount,ISNULL(RealParktime,0) RealParktime,RecordTpe,CDateTime,MDateTime
               FROM Park_ActualDiscount WHERE RecordTpe = 0";

            DataTable dataTable = Db.QueryTable(sql);
            //store the result set into the list
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                query = new List<BusinessAllFreeModel>();
                foreach (DataRow row in dataTable.Rows)
                {
                    query.Add(this.ProcessResultSet(row));
                }
            }
            return query;
        }
        /// <summary>
        /// 上线完成后更新
        /// </summary>
        public int UpdateMTime(int cardInOutId) 
        {
            // cardInOutId is an int formatted straight into the statement. Every row with that
            // CardInOutId is marked, not only fetched ones, and Db.Excute's result is returned
            // unchanged.
            string sql = string.Format(@"UPDATE Park_ActualDiscount SET MDateTime=GETDATE(),RecordTpe = 1 WHERE CardInOutId={0}",cardInOutId);
            return Db.Excute(sql);
        }
    }
}
