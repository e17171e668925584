/*
 * Reads elevator time sections for one group from the Elev_TimeSectD table through the injected
 * DbContext. Each row is mapped to a TimeSectDModel.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Elev.TimeSect
{
    /// <summary>
    /// 梯控时间段服务 (created by name through ElevFactory.GetService)
    /// </summary>
    public class TimeSectService : ITimeSectService
    {
        private readonly DbContext _db;

        public TimeSectService(DbContext db)
        {
            _db = db;
        }

        public List<TimeSectDModel> GetTimeSectDList(int groupId)
        {
            var list = new List<TimeSectDModel>();
            // groupId is sent as a SQL parameter. Rows come ordered by SectNo, and a group with no
            // sections yields an empty list.
            var rows = _db.Query("select GroupID,SectNo,StartTime,EndTime,WeekDays from Elev_TimeSectD where GroupID=@GroupID order by SectNo",
                new[] { new SqlParameter("@GroupID", groupId) });
            foreach (dynamic row in rows)
            {
                // Columns are read through dynamic binding, so a mismatch between query and model
                // surfaces only at run time. Times and weekdays are copied as stored strings.
                list.Add(new TimeSectDModel
                {
                    GroupID = row.GroupID,
                    SectNo = row.SectNo,
                    StartTime = row.StartTime,
                    EndTime = row.EndTime,
                    WeekDays = row.WeekDays
                });
            }
            return list;
        }
    }
}
