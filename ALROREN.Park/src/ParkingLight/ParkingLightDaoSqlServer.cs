/*
 * Renames a parking light by running one SQL UPDATE on PLS_ParkingLightInfo through the DbContext
 * given to the constructor, with both values quoted by hand before they go into the statement.
 */
using System;
using TordeNia.Common.Data;

namespace ALROREN.Park.ParkingLight
{
    /// <summary>
    /// 分路器SqlServer数据库实现类
    /// </summary>
    public class ParkingLightDaoSqlServer : ParkingLightDao
    {
        #region 属性定义

        private DbContext _db;
        /// <summary>
        /// 数据库上下文对象
        /// </summary>
        protected DbContext Db
        {
            get
            {
                return this._db;
            }
        }

        #endregion 属性定义

        #region 构造根据

        /// <summary>
        /// 构造根
        /// </summary>
        /// <param name="db">数据库上下文对象</param>
        public ParkingLightDaoSqlServer(DbContext db)
        {
            this._db = db;
        }

        #endregion 构造根据

        #region 新增功能(二期)
        /// <summary>
        /// 更新方位灯名称
        /// </summary>
        /// <param name="no">方位灯编号</param>
        /// <param name="name">方位灯名称</param>
        /// <returns></returns>
        public int UpdateName(string no, string name)
        {
            // Quotes in the values are doubled first, so a name a'b is sent as 'a''b'. A null
            // argument becomes an empty literal because string.Format writes null as empty. The
            // method returns whatever Excute reports.
            return Db.Excute(string.Format("update PLS_ParkingLightInfo set ParkingLightName='{1}' where ParkingLightNo='{0}'", EscapeSql(no), EscapeSql(name)));
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
    }
}
