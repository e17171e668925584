/*
 * SQL Server data access for LED display records in PLS_LEDINFO, running on a DbContext. Each
 * method builds its SQL with string.Format and passes text values through SqlText, which doubles
 * single quotes, while numeric LED fields go in unquoted. Reads map only the first returned row
 * through ConvertToLed and return null when nothing matches. Counts use GetSingle<int>, and
 * updates return what Excute reports.
 */
using System;
using System.Data;
using TordeNia.Common.Data;

namespace ALROREN.Park.Led
{
    public class LedDaoSqlServer : LedDao
    {
        private DbContext _db;
        /// <summary>
        /// Exposes the context to subclasses.
        /// </summary>
        protected DbContext Db { get { return _db; } }

        public LedDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        public LedModel GetLed(string no)
        {
            LedModel led = null;
            string sql = string.Format("SELECT * FROM PLS_LEDINFO WHERE LEDNO = '{0}'", SqlText(no));
            DataTable dt = Db.QueryTable(sql);
            // The null checks handle a missing table from QueryTable as well as an empty result.
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                led = ConvertToLed(dt.Rows[0]);
            }
            return led;
        }

        
        
        /// <summary>
        /// 得到预约管理使用的LED，应只有一个，否则查询出第一个LED
        /// </summary>
        /// <param name="parkLotNo">车场编号</param>
        /// <returns></returns>
        public LedModel GetBookingLedByParkLotNo(string parkLotNo)
        {
            LedModel led = null;

            // Takes LEDs of LedType 10 linked to the lot through PLS_ParkLotLed; when several
            // match, only the first row returned is kept.
            string sql = string.Format(@"SELECT * FROM PLS_LEDINFO WHERE LedType=10 and LEDNO in (select LedNo from PLS_ParkLotLed where ParkLotNo='{0}')", SqlText(parkLotNo));
            DataTable dt = Db.QueryTable(sql);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                led = ConvertToLed(dt.Rows[0]);
            }
            return led;
        }

        public LedModel GetBookingLedByParkLotName(string parkLotName)
        {
            LedModel led = null;

            // Same lookup as by lot number, but it finds the lot by joining PLS_ParkLotInfo on its
            // name; a name shared by several lots widens the candidates, and still only the first
            // row is kept.
            string sql = string.Format(@"SELECT * FROM PLS_LEDINFO WHERE LedType=10 and LEDNO in (select LedNo from PLS_ParkLotLed a,PLS_ParkLotInfo b where a.ParkLotNo=b.ParkLotNo and b.ParkLotName='{0}')", SqlText(parkLotName));
            DataTable dt = Db.QueryTable(sql);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                led = ConvertToLed(dt.Rows[0]);
            }
            return led;
        }

        public int GetRemainCarNumTotal(string no)
        {
            // Counts lots linked to this LED whose PLS_ParkLotStatus.Status is 0 or NULL, since
            // isnull maps NULL to 0; for example, an LED over three lots with statuses 0, NULL and
            // 1 yields 2.
            string sqlGetRemainNum = string.Format(@"select Count(a.ParkLotNo) from PLS_ParkLotInfo a,PLS_ParkLotStatus b,PLS_ParkLotLed c,PLS_LedInfo d
                    where a.ParkLotNo=b.ParkLotNo and a.ParkLotNo=c.ParkLotNo and c.LedNo=d.LedNo
                      and isnull(b.Status,0)=0
                      and d.LedNo='{0}'", SqlText(no));

            int remain = Db.GetSingle<int>(sqlGetRemainNum);

            return remain;
        }

        public bool ExistsLed(LedModel led)
        {
            // Matches on number or on name, so a record that shares either value counts as
            // existing.
            string sql = string.Format(@"SELECT COUNT(*) FROM PLS_LEDINFO WHERE LEDNO = '{0}' OR LEDNAME = '{1}'", SqlText(led.LedNo), SqlText(led.LedName));
            int totalCount = Db.GetSingle<int>(sql);
            return totalCount > 0;
        }

        public int UpdateLed(LedModel led)
        {
            // The placeholders are out of order: {0} LedName and {5} LedNo form the WHERE clause,
            // so every row matching either the name or the number is updated. ArrowAspect,
            // ArrowColor, MoveSpeed and ArrowToLeft are written unquoted.
            string sql  = string.Format(@"UPDATE Pls_LedInfo Set ArrowAspect = {1},leftShow = '{2}',rightShow = '{3}' ,ArrowColor = {4},MoveSpeed = {6},ArrowToLeft = {7} WHERE LedName='{0}' OR LedNo='{5}'",
                SqlText(led.LedName), led.ArrowAspect, SqlText(led.LeftShow), SqlText(led.RightShow), led.ArrowColor, SqlText(led.LedNo), led.MoveSpeed, led.ArrowToLeft);
            return Db.Excute(sql);
        }

        public int UpdateName(string no, string name)
        {
            // Renames the LED with the given number; both values are escaped through SqlText.
            return Db.Excute(string.Format(@"update PLS_LedInfo set LedName='{1}' where LedNo='{0}'", SqlText(no), SqlText(name)));
        }

        /// <summary>
        /// Doubles each single quote, so a'b becomes a''b inside a quoted literal. Null returns
        /// null, which string.Format renders as empty, so the query then compares against ''.
        /// </summary>
        private static string SqlText(object value)
        {
            if (value == null)
            {
                return null;
            }
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// AutoId, LedNo, NodeNo and LedName are read without a DBNull check. Convert.ToString
        /// turns DBNull into an empty string, but a NULL AutoId would make Convert.ToInt32 throw.
        /// The optional integer columns are set only when not DBNull; otherwise the model keeps its
        /// own defaults.
        /// </summary>
        private LedModel ConvertToLed(DataRow row)
        {
            LedModel led = new LedModel();

            led.AutoId = Convert.ToInt32(row["AutoId"]);
            led.LedNo = Convert.ToString(row["LedNo"]);
            led.NodeNo = Convert.ToString(row["NodeNo"]);
            if (System.DBNull.Value != row["NodePlace"])
            {
                led.NodePlace = Convert.ToInt32(row["NodePlace"]);
            }
            led.LedName = Convert.ToString(row["LedName"]);
            if (System.DBNull.Value != row["ArrowAspect"])
            {
                led.ArrowAspect = Convert.ToInt32(row["ArrowAspect"]);
            }
            if (System.DBNull.Value != row["ArrowColor"])
            {
                led.ArrowColor = Convert.ToInt32(row["ArrowColor"]);
            }
            if (System.DBNull.Value != row["ArrowAction"])
            {
                led.ArrowAction = Convert.ToInt32(row["ArrowAction"]);
            }
            if (System.DBNull.Value != row["LedX"])
            {
                led.LedX = Convert.ToInt32(row["LedX"]);
            }
            if (System.DBNull.Value != row["LedY"])
            {
                led.LedY = Convert.ToInt32(row["LedY"]);
            }            
            if (System.DBNull.Value != row["Angle"])
            {
                led.Angle = Convert.ToInt32(row["Angle"]);
            }
            if (System.DBNull.Value != row["RemainCarNum"])
            {
                led.RemainCarNum = Convert.ToInt32(row["RemainCarNum"]);
            }
            return led;
        }
    }
}
