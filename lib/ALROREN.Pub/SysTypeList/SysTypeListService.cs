/*
 * Looks up the display text of a dictionary item in Sys_TypeList by type and item id, fixed to
 * language 1.
 */
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Pub.SysTypeList
{
    /// <summary>
    /// 系统类型字典服务
    /// </summary>
    public class SysTypeListService : ISysTypeListService
    {
        private readonly DbContext _db;

        public SysTypeListService(DbContext db)
        {
            _db = db;
        }

        public string GetItemValue(string sysType, int itemId)
        {
            // LangID is fixed in the SQL, so rows in any other language are never returned.
            return _db.GetSingle<string>("select ItemValue from Sys_TypeList where SysType=@SysType and ItemID=@ItemID and LangID=1",
                new SqlParameter("@SysType", sysType), new SqlParameter("@ItemID", itemId));
        }
    }
}
