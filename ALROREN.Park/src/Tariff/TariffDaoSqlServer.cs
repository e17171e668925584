/*
 * Reads and writes parking tariff data in SQL Server through one DbContext: car types,
 * monthly-card tariffs, and temporary-car tariffs with their charge periods. Query methods run SQL
 * through Db and turn each DataRow into a model with the ConvertTo methods. Those converters copy
 * only columns that are present and not DBNull, so a narrow select leaves the other properties at
 * their defaults. Write methods build SQL text with string formatting, passing string values
 * through TSqlBuilder.GetValue4SqlServer. The add methods then recover the new key by selecting
 * MAX(TariffID) over rows that match the inserted values. Temporary tariffs span Park_TariffM and
 * Park_ChargePeriod, whose rows are tied together by TariffID, so adding, updating, deleting or
 * loading one tariff touches both tables.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using ALROREN.Center.Comm.Data;
using TordeNia.Common.Data;

namespace ALROREN.Park.Tariff
{
    /// <summary>
    /// 收费Dao SqlServer
    /// </summary>
    public class TariffDaoSqlServer : TariffDao
    {
        /// <summary>
        /// Connection set once by the constructor. Every method here reaches it through the
        /// protected Db property, which is also how subclasses get at it.
        /// </summary>
        private DbContext _db;

        /// <summary>
        /// 数据库连接
        /// </summary>
        protected DbContext Db
        {
            get { return this._db; }
        }

        /// <summary>
        /// 获取车型SQL
        /// </summary>
        private string GET_PARK_CARTYPE = @" 
            select {0}
                a.carTariffID
                ,a.carTypeID
                ,a.carTypeName
                ,a.description
                ,a.timeLtd
                ,a.freeMin
                ,a.storedLtd
            FROM Park_CarType a ";

        /// <summary>
        /// 收费Dao SqlServer
        /// </summary>
        /// <param name="db">数据库连接</param>
        public TariffDaoSqlServer(DbContext db)
        {
            this._db = db;
        }

        #region 车型相关

        /// <summary>
        /// Each column is copied only when the row's table has it and the value is not DBNull;
        /// otherwise the model keeps its default. DataColumnCollection.Contains ignores case, so
        /// the lowercase names from GET_PARK_CARTYPE (carTariffID, timeLtd, ...) still match the
        /// names checked here.
        /// </summary>
        public ParkCarTypeModel ConvertToParkCarTypeModel(DataRow row)
        {
            ParkCarTypeModel model = new ParkCarTypeModel();

            if (row.Table.Columns.Contains("CarTariffID") && !(row["CarTariffID"] is DBNull))
            {
                model.CarTariffID = Convert.ToInt32(row["CarTariffID"]);
            }
            if (row.Table.Columns.Contains("CarTypeID") && !(row["CarTypeID"] is DBNull))
            {
                model.CarTypeID = Convert.ToInt32(row["CarTypeID"]);
            }
            if (row.Table.Columns.Contains("CarTypeName") && !(row["CarTypeName"] is DBNull))
            {
                model.CarTypeName = Convert.ToString(row["CarTypeName"]);
            }
            if (row.Table.Columns.Contains("Description") && !(row["Description"] is DBNull))
            {
                model.Description = Convert.ToString(row["Description"]);
            }
            // TimeLtd, FreeMin and StoredLtd are read as integers, so a non-numeric stored value
            // makes Convert.ToInt32 throw rather than leaving a default.
            if (row.Table.Columns.Contains("TimeLtd") && !(row["TimeLtd"] is DBNull))
            {
                model.TimeLtd = Convert.ToInt32(row["TimeLtd"]);
            }
            if (row.Table.Columns.Contains("FreeMin") && !(row["FreeMin"] is DBNull))
            {
                model.FreeMin = Convert.ToInt32(row["FreeMin"]);
            }
            if (row.Table.Columns.Contains("StoredLtd") && !(row["StoredLtd"] is DBNull))
            {
                model.StoredLtd = Convert.ToInt32(row["StoredLtd"]);
            }

            return model;
        }

        #endregion

        #region 临时车收费相关

        /// <summary>
        /// 临时收费方案Model已赋值值
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>临时收费方案</returns>
        public TemporaryTariffModel ConvertToTemporaryTariffModel(DataRow row)
        {
            TemporaryTariffModel model = new TemporaryTariffModel();
            // The list query selects only tariffId, areaNo, carType, chargeMode and maxCharge.
            // Models built from it therefore keep default Midnight, StayOver, Remark and Generated
            // values; only the single-item query fills them.
            if (row.Table.Columns.Contains("TariffId") && !(row["TariffId"] is DBNull))
            {
                model.TariffID = Convert.ToInt32(row["TariffId"]);
            }
            if (row.Table.Columns.Contains("AreaNo") && !(row["AreaNo"] is DBNull))
            {
                model.AreaNo = row["AreaNo"].ToString();
            }
            if (row.Table.Columns.Contains("CarType") && !(row["CarType"] is DBNull))
            {
                model.CarType = Convert.ToInt32(row["CarType"]);
            }
            if (row.Table.Columns.Contains("ChargeMode") && !(row["ChargeMode"] is DBNull))
            {
                model.ChargeMode = Convert.ToInt32(row["ChargeMode"]);
            }
            if (row.Table.Columns.Contains("Midnight") && !(row["Midnight"] is DBNull))
            {
                // Midnight is held as a full DateTime, and the add and update methods write it
                // back as quoted text.
                model.Midnight = Convert.ToDateTime(row["Midnight"]);
            }
            if (row.Table.Columns.Contains("StayOver") && !(row["StayOver"] is DBNull))
            {
                model.StayOver = Convert.ToInt32(row["StayOver"]);
            }
            if (row.Table.Columns.Contains("Remark") && !(row["Remark"] is DBNull))
            {
                model.Remark = Convert.ToString(row["Remark"]);
            }
            if (row.Table.Columns.Contains("Generated") && !(row["Generated"] is DBNull))
            {
                // Convert.ToBoolean accepts a bit column's bool value and also numeric 0/1, which
                // matches how the insert writes Generated through Convert.ToInt32.
                model.Generated = Convert.ToBoolean(row["Generated"]);
            }
            if (row.Table.Columns.Contains("MaxCharge") && !(row["MaxCharge"] is DBNull))
            {
                model.MaxCharge = Convert.ToInt32(row["MaxCharge"]);
            }

            return model;
        }

        /// <summary>
        /// 临时计费计费时段Model已填充值
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>临时计费计费时段</returns>
        public ParkChargePeriod ConvertToParkChargePeriodModel(DataRow row)
        {
            // Fills one charge period from a row of Park_ChargePeriod, using the same
            // present-and-not-null rule as the other converters. Every numeric field goes through
            // Convert.ToInt32.
            ParkChargePeriod model = new ParkChargePeriod();

            if (row.Table.Columns.Contains("PeriodName") && !(row["PeriodName"] is DBNull))
            {
                model.PeriodName = Convert.ToString(row["periodName"]);
            }
            if (row.Table.Columns.Contains("StTime") && !(row["StTime"] is DBNull))
            {
                model.StTime = Convert.ToDateTime(row["StTime"]);
            }
            if (row.Table.Columns.Contains("EndTime") && !(row["EndTime"] is DBNull))
            {
                model.EndTime = Convert.ToDateTime(row["EndTime"]);
            }
            if (row.Table.Columns.Contains("FreeMinutes") && !(row["FreeMinutes"] is DBNull))
            {
                model.FreeMinutes = Convert.ToInt32(row["FreeMinutes"]);
            }
            if (row.Table.Columns.Contains("MaxCharge") && !(row["MaxCharge"] is DBNull))
            {
                model.MaxCharge = Convert.ToInt32(row["MaxCharge"]);
            }
            if (row.Table.Columns.Contains("FixCharge") && !(row["FixCharge"] is DBNull))
            {
                model.FixCharge = Convert.ToInt32(row["FixCharge"]);
            }
            if (row.Table.Columns.Contains("FstSectTime") && !(row["FstSectTime"] is DBNull))
            {
                model.FstSectTime = Convert.ToInt32(row["FstSectTime"]);
            }
            if (row.Table.Columns.Contains("FstSectCharge") && !(row["FstSectCharge"] is DBNull))
            {
                model.FstSectCharge = Convert.ToInt32(row["FstSectCharge"]);
            }
            if (row.Table.Columns.Contains("SectTime") && !(row["SectTime"] is DBNull))
            {
                model.SectTime = Convert.ToInt32(row["SectTime"]);
            }
            if (row.Table.Columns.Contains("SectCharge") && !(row["SectCharge"] is DBNull))
            {
                model.SectCharge = Convert.ToInt32(row["SectCharge"]);
            }
            if (row.Table.Columns.Contains("Remark") && !(row["Remark"] is DBNull))
            {
                model.Remark = Convert.ToString(row["Remark"]);
            }

            return model;
        }

        #endregion

        #region 月卡收费方案

        /// <summary>
        /// 月卡收费方案Model已组装
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public MonthTariffModel ConvertToMonthTariffModel(DataRow row)
        {
            // Used by both MonthTariffQuery overloads, which select *, so every column listed here
            // is available whenever the table has it.
            MonthTariffModel model = new MonthTariffModel();
            if (row.Table.Columns.Contains("TariffID") && !(row["TariffID"] is DBNull))
            {
                model.TariffID = Convert.ToInt32(row["TariffID"]);
            }
            if (row.Table.Columns.Contains("TariffName") && !(row["TariffName"] is DBNull))
            {
                model.TariffName = row["TariffName"].ToString();
            }
            if (row.Table.Columns.Contains("CarTypeID") && !(row["CarTypeID"] is DBNull))
            {
                model.CarTypeID = Convert.ToInt32(row["CarTypeID"]);
            }
            if (row.Table.Columns.Contains("Charge") && !(row["Charge"] is DBNull))
            {
                // Charge is nullable on the model, as HasValue in the update and add methods
                // shows. A DBNull Charge therefore stays null here.
                model.Charge = Convert.ToInt32(row["Charge"]);
            }
            if (row.Table.Columns.Contains("Remark") && !(row["Remark"] is DBNull))
            {
                model.Remark = Convert.ToString(row["Remark"]);
            }
            return model;
        }

        #endregion

        #region 车型相关

        /// <summary>
        /// 获取车型列表
        /// </summary>
        /// <returns>车型列表</returns>
        public List<ParkCarTypeModel> GetParkCarTypeModelList()
        {
            // The {0} placeholder sits between select and the column list, so formatting with
            // string.Empty gives a plain query over every Park_CarType row.
            string sql = string.Format(GET_PARK_CARTYPE,string.Empty);

            DataTable dt = Db.QueryTable(sql);

            List<ParkCarTypeModel> modelList = new List<ParkCarTypeModel>();

            // A null or empty table yields an empty list, never null, so callers can iterate the
            // result directly.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    modelList.Add(ConvertToParkCarTypeModel(row));
                }
            }

            return modelList;
        }

        #endregion

        #region 月卡收费方案

        /// <summary>
        /// 月卡收费方案是否存在
        /// </summary>
        /// <param name="tariffId">月卡收费方案ID</param>
        /// <returns>是否存在</returns>
        public bool IsExistsMonthTariff(int tariffId)
        {
            // The tariff counts as existing when at least one Park_MonthTariff row has this
            // TariffID.
            string sql = string.Format("SELECT COUNT(*) FROM Park_MonthTariff WHERE TariffID = {0}", tariffId);

            return Db.GetSingle<int>(sql) > 0;
        }

        /// <summary>
        /// 更新月卡收费方案
        /// </summary>
        /// <param name="monthTariffModel">月卡收费方案Model</param>
        /// <returns>影响的记录数</returns>
        public int UpdateMonthTariff(MonthTariffModel monthTariffModel)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("UPDATE Park_MonthTariff SET ");
            // Each optional assignment ends with its own comma and CarTypeID comes last without
            // one, so the SET list stays valid whichever optional parts are skipped. Example: with
            // Charge null and Remark empty, the SQL becomes "UPDATE Park_MonthTariff SET
            // TariffName ='A',CarTypeID = 3 where TariffID = 5".
            strSql.Append("TariffName ='" + TSqlBuilder.GetValue4SqlServer(monthTariffModel.TariffName) + "',");
            // When Charge has no value the column is left out of the SET list, so the stored
            // charge keeps its old value instead of being cleared.
            if (monthTariffModel.Charge.HasValue)
            {
                strSql.Append("Charge = " + monthTariffModel.Charge + ",");
            }
            // A null or empty Remark likewise leaves the stored remark unchanged.
            if (!string.IsNullOrEmpty(monthTariffModel.Remark))
            {
                strSql.Append("Remark ='" + TSqlBuilder.GetValue4SqlServer(monthTariffModel.Remark) + "',");
            }
            strSql.Append("CarTypeID = " + monthTariffModel.CarTypeID);
            strSql.Append(" where TariffID = " + monthTariffModel.TariffID);

            // Returns the affected-row count, so 0 means no row had this TariffID.
            return Db.Excute(strSql.ToString());
        }

        /// <summary>
        /// 删除月卡收费方案
        /// </summary>
        /// <param name="tariffId">月卡收费方案ID</param>
        /// <returns>影响的记录数</returns>
        public int DeleteMonthTariff(int tariffId)
        {
            // Deletes by key only. Whether cards still refer to the tariff is checked separately
            // by IsBindMothCard, and this method does not consult it.
            string sql = string.Format("delete from Park_MonthTariff where TariffID = {0}", tariffId);
            return Db.Excute(sql);
        }

        /// <summary>
        /// 该月卡收费方案是否被绑定
        /// </summary>
        /// <param name="tariffId">月卡收费方案ID</param>
        /// <returns>是否被绑定</returns>
        public bool IsBindMothCard(int tariffId)
        {
            // Counts Park_CardInfo rows whose ParkCardTypeID equals the fixed value 26 and whose
            // MonthTariff column holds this tariff's ID. Any such row makes the result true.
            string sql = string.Format(@"select COUNT(*) from Park_CardInfo where ParkCardTypeID = 26 and MonthTariff = {0}", tariffId);

            return Db.GetSingle<int>(sql) > 0;
        }

        /// <summary>
        /// 查询月卡收费方案列表
        /// </summary>
        /// <returns>月收费方案列表</returns>
        public List<MonthTariffModel> MonthTariffQuery()
        {
            string sql = "SELECT * FROM Park_MonthTariff";

            DataTable dt = Db.QueryTable(sql);

            List<MonthTariffModel> modelList = new List<MonthTariffModel>();

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    modelList.Add(ConvertToMonthTariffModel(row));
                }
            }

            return modelList;
        }

        /// <summary>
        /// 查询月卡收费方案列表
        /// </summary>
        /// <returns>月收费方案列表</returns>
        public MonthTariffModel MonthTariffQuery(int tariffId)
        {
            // Unlike the list overload, this returns null instead of an empty result when no row
            // has the given TariffID. When several rows match, only the first is converted.
            string sql = string.Format("SELECT * FROM Park_MonthTariff where TariffID = {0}", tariffId);

            DataTable dt = Db.QueryTable(sql);

            MonthTariffModel model = null;

            if (dt != null && dt.Rows.Count > 0)
            {
                model = ConvertToMonthTariffModel(dt.Rows[0]);
            }

            return model;
        }

        /// <summary>
        /// 添加月卡收费方案
        /// </summary>
        /// <param name="monthTariffModel">月卡收费方案Model</param>
        /// <returns>月卡收费方案ID</returns>
        public int AddMonthTariff(MonthTariffModel monthTariffModel)
        {
            // A Charge without a value is written as the SQL literal null rather than a quoted
            // value, and CDateTime is stamped with the current local time.
            if (Db.Excute(string.Format("INSERT INTO Park_MonthTariff(TariffName,CarTypeID,Charge,Remark,CDateTime) values('{0}',{1},{2},'{3}','{4}')",
                TSqlBuilder.GetValue4SqlServer(monthTariffModel.TariffName), monthTariffModel.CarTypeID, monthTariffModel.Charge.HasValue ? monthTariffModel.Charge.ToString() : "null", TSqlBuilder.GetValue4SqlServer(monthTariffModel.Remark), DateTime.Now)) > 0)
            {
                //返回主键
                return Db.GetSingle<short>(string.Format("SELECT MAX(TariffID) FROM Park_MonthTariff WHERE TariffName = '{0}' and CarTypeID = {1} ", TSqlBuilder.GetValue4SqlServer(monthTariffModel.TariffName), monthTariffModel.CarTypeID));
            }
            // Reached only when the insert affected no rows.
            return -1;
        }

        #endregion

        #region 临时车收费相关（需结合三张表Park_TariffM,Park_TariffModify，Park_ChargePeriod）

        /// <summary>
        /// 添加临时收费方案
        /// </summary>
        /// <param name="temporaryTariff">临时收费方案</param>
        /// <returns>临时收费方案ID</returns>
        public int TemporaryTariffAdd(TemporaryTariffModel temporaryTariff)
        {
            // Format indexes do not follow column order: {8} supplies CDateTime from DateTime.Now,
            // and TimeJumpMode and IsOverDay are fixed at 0 in the SQL text. Generated is written
            // as 0 or 1 through Convert.ToInt32.
            Db.Excute(string.Format(@"insert into Park_TariffM(CDateTime,AreaNo,CarType,ChargeMode,Midnight,StayOver,MaxCharge,Remark,Generated,TimeJumpMode,IsOverDay) values('{8}','{0}',{1},{2},'{3}',{4},{5},'{6}',{7},0,0)", 
                TSqlBuilder.GetValue4SqlServer(temporaryTariff.AreaNo), temporaryTariff.CarType, temporaryTariff.ChargeMode, temporaryTariff.Midnight, 
                temporaryTariff.StayOver, temporaryTariff.MaxCharge, TSqlBuilder.GetValue4SqlServer(temporaryTariff.Remark), Convert.ToInt32(temporaryTariff.Generated), DateTime.Now));

            // The new main-row key is the largest TariffID matching the inserted AreaNo, CarType,
            // ChargeMode, StayOver, MaxCharge and Generated; Midnight and Remark are not part of
            // the match. The insert's own row count is not checked, so this lookup alone decides
            // what happens next.
            int tariffId = Db.GetSingle<short>(string.Format(@"select MAX(TariffID) from Park_TariffM where AreaNo = '{0}' and CarType = {1} and ChargeMode = {2} and StayOver = {3} and MaxCharge = {4} and Generated = {5} ",
                TSqlBuilder.GetValue4SqlServer(temporaryTariff.AreaNo), temporaryTariff.CarType, temporaryTariff.ChargeMode, temporaryTariff.StayOver, temporaryTariff.MaxCharge, Convert.ToInt32(temporaryTariff.Generated))); 
            if (tariffId < 0)
            {
                return -1;
            }
            else
            {
                // ChargePeriod must not be null, since foreach over a null list throws. Each
                // period is inserted under the key just found ({11}), with CDateTime from {12} and
                // FixMin fixed at 0.
                foreach (ParkChargePeriod period in temporaryTariff.ChargePeriod)
                {
                    Db.Excute(string.Format("insert into Park_ChargePeriod(CDateTime,TariffId,PeriodName,StTime,EndTime,FreeMinutes,MaxCharge,FixCharge,FstSectTime,FstSectCharge,SectTime,SectCharge,Remark,FixMin) values('{12}',{11},'{0}','{1}','{2}',{3},{4},{5},{6},{7},{8},{9},'{10}',0)",
                        TSqlBuilder.GetValue4SqlServer(period.PeriodName), period.StTime, period.EndTime, period.FreeMinutes, period.MaxCharge, period.FixCharge, period.FstSectTime, 
                        period.FstSectCharge, period.SectTime, period.SectCharge, TSqlBuilder.GetValue4SqlServer(period.Remark), tariffId, DateTime.Now));
                }
                return tariffId;
            }
        }

        /// <summary>
        /// 更新临时收费方案
        /// </summary>
        /// <param name="temporaryTariff">临时收费方案</param>
        /// <returns>影响的记录数</returns>
        public int TemporaryTariffUpdate(TemporaryTariffModel temporaryTariff)
        {
            // Rewrites every main-row column from the model, including Remark even when empty, and
            // stamps LMDateTime with the current time ({9}); {8} is the TariffID used in the where
            // clause.
            int excuteCount = Db.Excute(string.Format(@"update Park_TariffM set AreaNo = '{0}',CarType = {1},ChargeMode = {2},Midnight = '{3}',StayOver = {4},MaxCharge = {5},Remark = '{6}',Generated = {7},LMDateTime = '{9}' where TariffID = {8}",
                    TSqlBuilder.GetValue4SqlServer(temporaryTariff.AreaNo), temporaryTariff.CarType, temporaryTariff.ChargeMode, temporaryTariff.Midnight, 
                    temporaryTariff.StayOver, temporaryTariff.MaxCharge, TSqlBuilder.GetValue4SqlServer(temporaryTariff.Remark), Convert.ToInt32(temporaryTariff.Generated), temporaryTariff.TariffID, DateTime.Now));

            // Periods are touched only when the main row matched. Each one is matched by
            // PeriodName together with TariffID, so a period whose name is not already stored is
            // not inserted, and stored periods missing from the list are left as they are.
            if (excuteCount > 0)
            {//主表修改成功的情况下，修改费率表

                foreach (ParkChargePeriod period in temporaryTariff.ChargePeriod)
                {
                    Db.Excute(string.Format("update Park_ChargePeriod set StTime = '{0}',EndTime = '{1}',FreeMinutes = {2},MaxCharge = {3},FixCharge = {4},FstSectTime = '{5}',FstSectCharge = {6},SectTime = '{7}',SectCharge = {8},Remark = '{9}',LMDateTime = '{12}' where PeriodName = '{10}' and TariffID = {11}",
                        period.StTime, period.EndTime, period.FreeMinutes, period.MaxCharge, period.FixCharge, period.FstSectTime,
                        period.FstSectCharge, period.SectTime, period.SectCharge, TSqlBuilder.GetValue4SqlServer(period.Remark), TSqlBuilder.GetValue4SqlServer(period.PeriodName), temporaryTariff.TariffID, DateTime.Now));
                }

                // Returns the main-row count only; period updates do not change the returned
                // value.
                return excuteCount;
            }

            // No main row had this TariffID, so no period was touched.
            return -1;
        }

        /// <summary>
        /// 删除临时收费方案
        /// </summary>
        /// <param name="tariffId">临时收费方案ID</param>
        /// <returns>影响的记录数</returns>
        public int TemporaryTariffDelete(int tariffId)
        {
            // Both deletes run in one batch with the same ID, so the tariff's charge periods are
            // removed together with its main row.
            return Db.Excute(string.Format(@"delete from Park_TariffM where TariffID = {0}
                                            delete from Park_ChargePeriod where TariffID = {0}", tariffId));
        }

        /// <summary>
        /// 查询临时收费方案列表(不包含费率)
        /// </summary>
        /// <returns>临时收费方案列表</returns>
        public List<TemporaryTariffModel> TemporaryTariffQuery()
        {
            // The narrow column list is why models in this list lack Midnight, StayOver, Remark,
            // Generated and charge periods.
            string sql = @"select tariffId,areaNo,carType,chargeMode,maxCharge from Park_TariffM";

            DataTable dt = Db.QueryTable(sql);

            List<TemporaryTariffModel> modelList = new List<TemporaryTariffModel>();

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    modelList.Add(ConvertToTemporaryTariffModel(row));
                }
            }

            return modelList;
        }

        /// <summary>
        /// 查询临时收费方案
        /// </summary>
        /// <returns>临时收费方案列表</returns>
        public TemporaryTariffModel TemporaryTariffQuery(int traiffId)
        {
            // The tariff and its periods come as two result sets, as both tables have MaxCharge and Remark.
            string sql = @"select * from Park_TariffM where tariffid = @tariffId
                                        select * from Park_ChargePeriod where TariffID = @tariffId";

            // Both statements share the single @tariffId parameter, and the call returns one
            // result set per statement: the main row first, then its periods.
            DataSet ds = Db.QueryDataSet(sql, new SqlParameter("@tariffId", traiffId));
            DataTable dt = ds.Tables[0];

            TemporaryTariffModel model = null;

            // When no main row exists, model stays null and the period loop below is skipped as
            // well, so the method returns null.
            if (dt != null && dt.Rows.Count > 0)
            {
                model = ConvertToTemporaryTariffModel(dt.Rows[0]);

            }
            if (dt != null && dt.Rows.Count > 0)
            {
                // ChargePeriod is replaced with a new list filled from the second result set. A
                // tariff without stored periods gets an empty list rather than null.
                model.ChargePeriod = new List<ParkChargePeriod>();
                foreach (DataRow row in ds.Tables[1].Rows)
                {
                    ParkChargePeriod parkChargePeriod = ConvertToParkChargePeriodModel(row);
                    model.ChargePeriod.Add(parkChargePeriod);
                }
            }

            return model;
        }

        /// <summary>
        /// 临时收费方案是否存在
        /// </summary>
        /// <param name="traiffId">临时收费方案ID</param>
        /// <returns>是否存在</returns>
        public bool IsExistsTemporaryTariff(int traiffId)
        {
            // The same count-greater-than-zero test as IsExistsMonthTariff, run against
            // Park_TariffM.
            string sql = string.Format(@"select count(*) from Park_TariffM where TariffID = {0}", traiffId);

            return Db.GetSingle<int>(sql) > 0;
        }

        #endregion
    }
}
