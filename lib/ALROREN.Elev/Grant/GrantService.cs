/*
 * Reads elevator grant details from the Elev_GrantD table through the injected DbContext. Each row
 * is mapped to a GrantDModel.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Elev.Grant
{
    /// <summary>
    /// 梯控权限服务 (created by name through ElevFactory.GetService)
    /// </summary>
    public class GrantService : IGrantService
    {
        private readonly DbContext _db;

        public GrantService(DbContext db)
        {
            _db = db;
        }

        public List<GrantDModel> GetGrantDList(int grantId)
        {
            var list = new List<GrantDModel>();
            // grantId is sent as a SQL parameter. An unknown group yields an empty list. Rows come
            // ordered by ControllerNo, then FloorNo.
            var rows = _db.Query("select GrantID,ControllerNo,FloorNo,TimeGroupID from Elev_GrantD where GrantID=@GrantID order by ControllerNo,FloorNo",
                new[] { new SqlParameter("@GrantID", grantId) });
            foreach (dynamic row in rows)
            {
                // Properties are read through dynamic binding, so a column renamed in the query
                // fails only at run time.
                list.Add(new GrantDModel
                {
                    GrantID = row.GrantID,
                    ControllerNo = row.ControllerNo,
                    FloorNo = row.FloorNo,
                    TimeGroupID = row.TimeGroupID
                });
            }
            return list;
        }
    }
}
