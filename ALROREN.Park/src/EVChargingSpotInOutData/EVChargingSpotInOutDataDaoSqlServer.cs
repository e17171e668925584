/*
 * Reads and writes EV charging spot in/out rows in Park_EVChargingSpotInOutData through a
 * DbContext. Inserting formats the model's fields with TSqlBuilder into one comma-separated list
 * that fills SQL_INSERT. The lookup appends a filter to SQL_GET and maps the top row back with
 * ProcessResultSet. The order of columns in each SQL constant must match the order in which the
 * code appends or reads them.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Data;
using TordeNia.Common.Data;
using log4net;
using System;
using System.Data;

namespace ALROREN.Park.EVChargingSpotInOutData
{
    public class EVChargingSpotInOutDataDaoSqlServer : EVChargingSpotInOutDataDao
    {
        #region ---- SQL ----

        /// <summary>
        /// {0} takes the list built in AddEVChargingSpotInOutData, so these fourteen columns must
        /// keep the order of its appends; AutoId is not inserted.
        /// </summary>
        private const string SQL_INSERT =
            @"
            INSERT INTO Park_EVChargingSpotInOutData
                       ([CardInId],[LicensePlate],[PlateColor],[SpotNumber],StationNo,[InSpotTime],[InSpotPhoto],[OutSpotTime]
                        ,[CalcDateTime],[PlaceholderFee],[PlaceholderTime]
                        ,[Remark],[CreateDateTime],[UpdateDateTime])
                 VALUES
                       ({0})";
		
		/// <summary>
		/// Callers append their WHERE and ORDER BY text to this prefix. Every column read in
		/// ProcessResultSet must appear here, or the DataRow indexer throws for the missing name.
		/// </summary>
		private const string SQL_GET =
            @"
            SELECT [AutoId],[CardInId],[LicensePlate],[PlateColor],[SpotNumber],[StationNo],[InSpotTime],[InSpotPhoto],[OutSpotTime]
                  ,[CalcDateTime],[PlaceholderFee],[PlaceholderTime]
                  ,[Remark],[CreateDateTime],[UpdateDateTime]
              FROM Park_EVChargingSpotInOutData";
	
        #endregion ---- SQL ----

        private DbContext _db;
        protected DbContext Db
        {
            get { return _db; }
        }

        public EVChargingSpotInOutDataDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// Nullable columns are checked against DBNull and left unset when NULL. String columns go
        /// through Convert.ToString, which turns DBNull into an empty string. AutoId has no check,
        /// so a NULL there makes Convert.ToInt32 throw.
        /// </summary>
        public EVChargingSpotInOutDataModel ProcessResultSet(DataRow row)
        {
            EVChargingSpotInOutDataModel item = new EVChargingSpotInOutDataModel();
            item.AutoID = Convert.ToInt32(row["AutoId"]);
            if (DBNull.Value != row["CardInId"])
            {
                item.CardInId = Convert.ToInt64(row["CardInId"]);
            }
            item.LicensePlate = Convert.ToString(row["LicensePlate"]);
            item.PlateColor = Convert.ToString(row["PlateColor"]);
            item.SpotNumber = Convert.ToString(row["SpotNumber"]);
            item.StationNo = Convert.ToString(row["StationNo"]);
            if (DBNull.Value != row["InSpotTime"])
            {
                item.InSpotTime = Convert.ToDateTime(row["InSpotTime"]);
            }
            item.InSpotPhoto = Convert.ToString(row["InSpotPhoto"]);
            if (DBNull.Value != row["OutSpotTime"])
            {
                item.OutSpotTime = Convert.ToDateTime(row["OutSpotTime"]);
            }
            if (DBNull.Value != row["CalcDateTime"])
            {
                item.CalcDateTime = Convert.ToDateTime(row["CalcDateTime"]);
            }
            if (DBNull.Value != row["PlaceholderFee"])
            {
                item.PlaceholderFee = Convert.ToSingle(row["PlaceholderFee"]);
            }
            if (DBNull.Value != row["PlaceholderTime"])
            {
                item.PlaceholderTime = Convert.ToInt32(row["PlaceholderTime"]);
            }
            item.Remark = Convert.ToString(row["Remark"]);
            if (DBNull.Value != row["CreateDateTime"])
            {
                item.CreateDateTime = Convert.ToDateTime(row["CreateDateTime"]);
            }
            if (DBNull.Value != row["UpdateDateTime"])
            {
                item.UpdateDateTime = Convert.ToDateTime(row["UpdateDateTime"]);
            }
            return item;
        }
		
		/// <summary>
		/// Fills missing timestamps on the passed model itself, so the caller sees them afterwards.
		/// It then builds the VALUES list and returns Db.Excute's result.
		/// </summary>
		public virtual int AddEVChargingSpotInOutData(EVChargingSpotInOutDataModel inOutData)
        {
            if (DateUtil.IsEmpty(inOutData.CreateDateTime))
            {
                inOutData.CreateDateTime = DateTime.Now;
            }
            // This runs after the CreateDateTime default, so a new row gets equal create and
            // update times.
            if (DateUtil.IsEmpty(inOutData.UpdateDateTime))
            {
                inOutData.UpdateDateTime = inOutData.CreateDateTime;
            }

            var value = new System.Text.StringBuilder();
            // A CardInId of zero or below is written as NULL, and ProcessResultSet leaves CardInId
            // unset when it reads that NULL back.
            if (inOutData.CardInId > 0)
            {
                value.Append("").Append(inOutData.CardInId).Append(",");
            }
            else
            {
                value.Append("null,");
            }
            value.Append(TSqlBuilder.GetValue4SqlServerEx(inOutData.LicensePlate)).Append(",");
            value.Append(TSqlBuilder.GetValue4SqlServerEx(inOutData.PlateColor)).Append(",");
            value.Append(TSqlBuilder.GetValue4SqlServerEx(inOutData.SpotNumber)).Append(",");
            value.Append(TSqlBuilder.GetValue4SqlServerEx(inOutData.StationNo)).Append(",");
            value.Append(TSqlBuilder.GetValue4SqlServer(inOutData.InSpotTime)).Append(",");
            value.Append(TSqlBuilder.GetValue4SqlServerEx(inOutData.InSpotPhoto)).Append(",");
            value.Append(TSqlBuilder.GetValue4SqlServer(inOutData.OutSpotTime)).Append(",");
            value.Append(TSqlBuilder.GetValue4SqlServer(inOutData.CalcDateTime)).Append(",");
            value.Append(inOutData.PlaceholderFee).Append(",");
            value.Append(inOutData.PlaceholderTime).Append(",");
            value.Append(TSqlBuilder.GetValue4SqlServerEx(inOutData.Remark)).Append(",");
            value.Append(TSqlBuilder.GetValue4SqlServer(inOutData.CreateDateTime)).Append(",");
            // The last value has no trailing comma, since the list sits directly inside
            // SQL_INSERT's parentheses.
            value.Append(TSqlBuilder.GetValue4SqlServer(inOutData.UpdateDateTime)).Append("");
            return Db.Excute(string.Format(SQL_INSERT, value));
        }
		
		/// <summary>
		/// Finds the latest entry for a plate at a station that began no later than
		/// chargingStartTime. For example, entries at 09:00 and 09:40 with a start of 09:30 yield
		/// the 09:00 one. It returns null when nothing matches.
		/// </summary>
		public virtual EVChargingSpotInOutDataModel GetLastEVChargingSpotInOutData(string licensePlate,string stationNo,DateTime chargingStartTime)
        {
            var sql = string.Format("{0} where LicensePlate={1} and StationNo={2} and InSpotTime<={3} order by InSpotTime desc", SQL_GET, TSqlBuilder.GetValue4SqlServerEx(licensePlate), TSqlBuilder.GetValue4SqlServerEx(stationNo), TSqlBuilder.GetValue4SqlServer(chargingStartTime));
            var dt = Db.QueryTable(sql);
            if (dt!=null && dt.Rows.Count > 0)
            {
                // The loop returns on its first pass, so only the top row of the descending sort
                // is mapped.
                foreach (DataRow row in dt.Rows)
                {
                    return ProcessResultSet(row);
                }
            }
            
            return null;
        }
    }

    /// <summary>
    /// Adds nothing of its own; it passes the DbContext to the base and inherits all of its
    /// queries.
    /// </summary>
    public class EVChargingSpotInOutDataDaoCsSqlServer : EVChargingSpotInOutDataDaoSqlServer
    {
        public EVChargingSpotInOutDataDaoCsSqlServer(DbContext db)
            : base(db)
        {
        }
    }
}
