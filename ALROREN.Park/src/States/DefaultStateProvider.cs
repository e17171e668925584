/*
 * Reports parking capacity: GetState runs one query that sums Park_AreaParams totals and counts
 * Park_InData rows, then returns the total and the places remaining.
 */
using TordeNia.Common.Data;
using System;
using System.Linq;

namespace ALROREN.Park.States
{
    public class DefaultStateProvider : IStateProvider
    {
        private DbContext _db;
        public DefaultStateProvider(DbContext db)
        {
            _db = db;
        }
        public State GetState()
        {
            State ret = null;
            // Single needs exactly one row, which this cross join of two aggregates gives.
            dynamic result = _db.Query(SQL_TEMPLATE_QUERY_STATUS).Single();
            ret = new State { Total = result.Total, Remain = result.Remain };
            return ret;
        }



        private static readonly string SQL_TEMPLATE_QUERY_STATUS = @"select A.Total, B.Used,A.Total-B.Used Remain
            from (select sum(Total) Total from  Park_AreaParams) A
            cross join (select count(1) Used from Park_InData) B";




    }


}
