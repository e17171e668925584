/*
 * Writes one charging record into Park_ChargingLog by formatting an INSERT statement whose VALUES
 * list is built from the model's fields. The statement runs on the DbContext given to the
 * constructor.
 */
using System.Linq;
using System.Text;
using ALROREN.Center.Comm.Data;
using ALROREN.Park;
using TordeNia.Common.Data;

namespace ALROREN.Park.ElcCharging
{
    public class ElcChargingDaoSqlServer : ElcChargingDao
    {
        private DbContext _db;
        protected DbContext Db { get { return _db; } }

        public ElcChargingDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// The fifteen column names here must stay in the same order as the fifteen values appended
        /// in InsertElcChargingLog; {0} receives the joined value list.
        /// </summary>
        private const string SQL_INSERT = @"
            INSERT INTO Park_ChargingLog
                       (LicensePlate,OrderNo,StartTime,EndTime,CharingTime,StationId
                       ,StationNo,StationName,Power,ElecMoney,ServiceMoney
                       ,ParkOverTime,DiscountName,SpotInOutID,CardInId)
                 VALUES
                       ({0})";
        public int InsertElcChargingLog(ElcChargingModel elcCharging)
        {
            StringBuilder values = new StringBuilder();

            // PlateNo fills the LicensePlate column. Text and time fields go through TSqlBuilder
            // to become SQL literals, while numeric fields are appended with their default
            // ToString text.
            values.Append(TSqlBuilder.GetValue4SqlServerEx(elcCharging.PlateNo));
            values.Append(",").Append(TSqlBuilder.GetValue4SqlServerEx(elcCharging.OrderNo));
            values.Append(",").Append(TSqlBuilder.GetValue4SqlServer(elcCharging.StartTime));
            values.Append(",").Append(TSqlBuilder.GetValue4SqlServer(elcCharging.EndTime));
            values.Append(",").Append(elcCharging.CharingTime);
            values.Append(",").Append(TSqlBuilder.GetValue4SqlServerEx(elcCharging.StationId));//StationId
            values.Append(",").Append(TSqlBuilder.GetValue4SqlServerEx(elcCharging.StationNo));//StationNo
            values.Append(",").Append(TSqlBuilder.GetValue4SqlServerEx(elcCharging.StationName));//StationName
            values.Append(",").Append(elcCharging.Power);
            values.Append(",").Append(elcCharging.ElecMoney);
            values.Append(",").Append(elcCharging.ServiceMoney);
            values.Append(",").Append(TSqlBuilder.GetValue4SqlServerEx(elcCharging.ParkOverTime));//ParkOverTime
            values.Append(",").Append(TSqlBuilder.GetValue4SqlServerEx(elcCharging.DiscountName));//DiscountName
            values.Append(",").Append(elcCharging.SpotInOutID);
            values.Append(",").Append(elcCharging.CardInId);

            // Returns whatever Db.Excute reports for the statement.
            return this.Db.Excute(string.Format(SQL_INSERT, values));
        }
    }
}
