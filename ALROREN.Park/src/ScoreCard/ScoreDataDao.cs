/*
 * Stores pending score-card redemption records for a card in Park_ScoreData and later reads or
 * removes those not yet settled. Rows are inserted with Used set to 0, and the delete and query
 * methods match only rows where used is 0, so a settled row is never returned or deleted here.
 * Every statement is assembled as T-SQL text, with string values passed through EscapeSql, and
 * runs through the DbContext given to the constructor. Query results are mapped row by row through
 * ProcessResultSet, which depends on the column list in SQL_GET.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ALROREN.Center.Comm.Data;
using TordeNia.Common.Data;

namespace ALROREN.Park.ScoreCard
{
    /// <summary>
    /// 积分数据访问接口
    /// </summary>
    public interface ScoreDataDao
    {
        #region 插入操作
        /// <summary>
        /// 插入一条待购的积分记录
        /// </summary>
        /// <param name="scoreData">积分记录</param>
        /// <returns>0:成功，-1:失败</returns>
        int InsertScoreData(ScoreDataModel scoreData);

        #endregion

        #region 删除操作
        /// <summary>
        /// 删除一个月票对应的所有购买记录（即清除该卡未结算时所有的积分购买记录）
        /// </summary>
        /// <param name="cardId">卡片内部ID</param>
        /// <returns>0:成功，-1:失败</returns>
        int DeleteScoreDataByCardID(string cardId);

        /// <summary>
        /// 删除积分购买记录
        /// </summary>
        /// <param name="autoId">流水号</param>
        /// <returns>0:成功，-1:失败</returns>
        int DeleteScoreData(int autoId);

        #endregion

        #region 查询操作
        /// <summary>
        /// 查询一个月票未结算的积分请购买记录
        /// </summary>
        /// <param name="cardId">卡片内部ID</param>
        /// <returns></returns>
        List<ScoreDataModel> GetUnusedScoreDataByCardId(string cardId);

        /// <summary>
        /// 查询出口所有未结算积分购买记录
        /// </summary>
        /// <param name="cardId">卡片内部ID</param>
        /// <param name="workStationNo">收费屏编号</param>
        /// <returns></returns>
        List<ScoreDataModel> GetUnusedScoreData(string cardId, string workStationNo);
        #endregion
    }

    /// <summary>
    /// 积分购买数据访问接口实现类，并使用SQL Server数据库存储数据
    /// </summary>
    public class ScoreDataDaoSqlServer: ScoreDataDao
    {
        /// <summary>
        /// Has no WHERE clause; the two query methods append their filters, and ProcessResultSet
        /// reads each column listed here by name.
        /// </summary>
        private const string SQL_GET = @"
            SELECT AutoID,CardID,CardNo,ScoreCardId,ScorecardType,UseScore,ExchangeCharge,ExchangeParktime,RealAmount
                   ,WorkStationNo,OperId,Used,OrderNo
                   ,companyNo,inputStr,orderTime,payNo,dayPaySum,nightPaySum,dayPayTime,nightPayTime
              FROM Park_ScoreData";

        private DbContext _db;

        /// <summary>
        /// 数据库操作上下文对象
        /// </summary>
        protected DbContext Db { get { return _db; } }

        /// <summary>
        /// 使用泊车的数据库对象实例化本对象
        /// </summary>
        public ScoreDataDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles single quotes so that each string value stays inside its quoted literal;
            // null is passed on and formats as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将结果集生成ScoreDataModel对象
        /// </summary>
        public ScoreDataModel ProcessResultSet(System.Data.DataRow row)
        {
            ScoreDataModel obj = new ScoreDataModel();
            // Public, so other code can map rows from its own queries, provided those rows carry
            // every column in SQL_GET.
            obj.AutoId = Convert.ToInt32(row["AutoId"]);
            obj.CardID = Convert.ToString(row["CardID"]);
            obj.CardNo = Convert.ToString(row["CardNo"]);
            obj.ScoreCardId = Convert.ToString(row["ScoreCardId"]);
            // Columns checked against DBNull keep the model's default when they are NULL.
            if (DBNull.Value != row["ScorecardType"]) obj.ScorecardType = Convert.ToInt32(row["ScorecardType"]);
            if (DBNull.Value != row["UseScore"]) obj.UseScore = Convert.ToInt32(row["UseScore"]);
            if (DBNull.Value != row["ExchangeCharge"]) obj.ExchangeCharge = Convert.ToDecimal(row["ExchangeCharge"]);
            if (DBNull.Value != row["ExchangeParktime"]) obj.ExchangeParktime = Convert.ToInt32(row["ExchangeParktime"]);
            if (DBNull.Value != row["RealAmount"]) obj.RealAmount = Convert.ToDecimal(row["RealAmount"]);
            obj.WorkStationNo = Convert.ToString(row["WorkStationNo"]);
            if (DBNull.Value != row["OperId"]) obj.OperId = Convert.ToInt32(row["OperId"]);
            if (DBNull.Value != row["Used"]) obj.Used = Convert.ToBoolean(row["Used"]);
            if (DBNull.Value != row["OrderNo"]) obj.OrderNo = Convert.ToString(row["OrderNo"]);
            // The columns from companyNo onward are read without a DBNull check: NULL text becomes
            // an empty string, but a NULL in any of the four numeric columns makes Convert throw.
            obj.CompanyNo = Convert.ToString(row["companyNo"]);
            obj.InputStr = Convert.ToString(row["inputStr"]);
            obj.OrderTime = Convert.ToString(row["orderTime"]);
            obj.PayNo = Convert.ToString(row["payNo"]);
            obj.DayPaySum = Convert.ToDecimal(row["dayPaySum"]);
            obj.NightPaySum = Convert.ToDecimal(row["nightPaySum"]);
            obj.DayPayTime = Convert.ToInt32(row["dayPayTime"]);
            obj.NightPayTime = Convert.ToInt32(row["nightPayTime"]);

            return obj;
        }

        /// <summary>
        /// 插入一条待购的积分记录
        /// </summary>
        /// <param name="scoreCard">积分记录</param>
        /// <returns>0:成功，-1:失败</returns>
        public int InsertScoreData(ScoreDataModel scoreCard)
        {
            // ScorecardType, UseScore, ExchangeCharge, ExchangeParktime and RealAmount are written
            // as 0 and Used as 0, whatever the model holds, so a new record always starts
            // unsettled. Numbers are concatenated straight into the text, while strings are quoted
            // and escaped; ScoreCardId alone is passed through TSqlBuilder.GetValue4SqlServer.
            string sql = string.Concat("Insert into Park_ScoreData(CardID,CardNo,ScoreCardId,ScorecardType,UseScore,ExchangeCharge,ExchangeParktime,RealAmount,WorkStationNo,OperId,Used,OrderNo,companyNo,inputStr,orderTime,payNo,dayPaySum,nightPaySum,dayPayTime ,nightPayTime) values('", EscapeSql(scoreCard.CardID), "','", EscapeSql(scoreCard.CardNo), "','", ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(scoreCard.ScoreCardId), "',0,0,0,0,0,'", EscapeSql(scoreCard.WorkStationNo), "',", scoreCard.OperId, ",0,'", EscapeSql(scoreCard.OrderNo), "','", EscapeSql(scoreCard.CompanyNo), "','", EscapeSql(scoreCard.InputStr), "','", EscapeSql(scoreCard.OrderTime), "','", EscapeSql(scoreCard.PayNo), "',", scoreCard.DayPaySum, ",", scoreCard.NightPaySum, ",", scoreCard.DayPayTime, ",", scoreCard.NightPayTime, ")");

            return Db.Excute(sql);
        }

        /// <summary>
        /// 删除一个月票对应的所有购买记录（即清除该卡未结算时所有的积分购买记录）
        /// </summary>
        /// <param name="cardId">卡片内部ID</param>
        /// <returns>0:成功，-1:失败</returns>
        public int DeleteScoreDataByCardID(string cardId)
        {
            // The used=0 filter means only unsettled records for the card are removed; settled
            // ones stay even when the card ID matches.
            return Db.Excute(string.Format("DELETE FROM Park_ScoreData WHERE CardID='{0}' and used=0", EscapeSql(cardId)));
        }

        /// <summary>
        /// 删除积分购买记录
        /// </summary>
        /// <param name="autoId">流水号</param>
        /// <returns>0:成功，-1:失败</returns>
        public int DeleteScoreData(int autoId)
        {
            // An autoId that belongs to a settled record matches nothing, so nothing is deleted.
            return Db.Excute(string.Format("DELETE FROM Park_ScoreData WHERE autoId={0} and used=0", autoId));
        }

        /// <summary>
        /// 查询一个月票未结算的积分请购买记录
        /// </summary>
        /// <param name="cardId">卡片内部ID</param>
        /// <returns></returns>
        public List<ScoreDataModel> GetUnusedScoreDataByCardId(string cardId)
        {
            List<ScoreDataModel> result = new List<ScoreDataModel>();

            // Returns an empty list, never null, when the card has no unsettled records or the
            // query yields no table.
            System.Data.DataTable tblResult = Db.QueryTable(string.Format(@"{0} WHERE CardID='{1}' and used=0", SQL_GET, EscapeSql(cardId)));

            if (tblResult != null && tblResult.Rows.Count > 0)
            {
                foreach (System.Data.DataRow row in tblResult.Rows)
                {
                    result.Add(ProcessResultSet(row));
                }
            }
            return result;
        }

        /// <summary>
        /// 查询出口所有未结算积分购买记录
        /// </summary>
        /// <param name="cardId">卡片内部ID</param>
        /// <returns></returns>
        public List<ScoreDataModel> GetUnusedScoreData(string cardId, string workStationNo)
        {
            List<ScoreDataModel> result = new List<ScoreDataModel>();

            // Narrows the search to one charging station as well as the card, so records entered
            // at another station are left out; returns an empty list when none match.
            System.Data.DataTable tblResult = Db.QueryTable(string.Format(@"{0} WHERE CardID='{1}' and WorkStationNo='{2}' and used=0", SQL_GET, EscapeSql(cardId), EscapeSql(workStationNo)));

            if (tblResult != null && tblResult.Rows.Count > 0)
            {
                foreach (System.Data.DataRow row in tblResult.Rows)
                {
                    result.Add(ProcessResultSet(row));
                }
            }
            return result;
        }
    }
}
