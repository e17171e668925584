/*
 * Creates services and data-access objects by reflection from a type name, bound to one DbContext
 * that is either supplied or built from a connection string on first use. Static flags re-read
 * appSettings switches on each query. Transactions and disposal act on that same context, which
 * every service from this factory shares.
 */
using System;
using System.Configuration;
using TordeNia.Common.Data;

namespace ALROREN.Pub
{
    /// <summary>
    /// 公共服务工厂: 按接口名创建服务 (IXxxService -> XxxService) 与数据访问对象 (XxxDao -> XxxDao[Cs]SqlServer)，
    /// 共用一个延迟创建的 DbContext
    /// </summary>
    public class PubFactory : IDisposable
    {
        private readonly string _conn;
        private DbContext _db;
        private readonly int _systemType;

        public PubFactory()
            : this(ConfigurationManager.AppSettings["DBConnection"])
        {
        }

        public PubFactory(string connectionString)
        {
            // A blank argument falls back to the DBConnection appSetting, so the parameterless
            // constructor and an empty string behave alike.
            _conn = String.IsNullOrWhiteSpace(connectionString) ? ConfigurationManager.AppSettings["DBConnection"] : connectionString;
        }

        /// <summary>
        /// 指定数据库与一卡通系统类型 (1: CS, 2: BS)，用于不读本程序配置的场合 (如配置工具)
        /// </summary>
        public PubFactory(string connectionString, int systemType)
            : this(connectionString)
        {
            _systemType = systemType;
        }

        public PubFactory(DbContext db)
        {
            // With a supplied context _conn stays null, so Db relies on _db being set; Dispose
            // also disposes this supplied context.
            _db = db;
        }

        protected DbContext Db
        {
            get
            {
                // Built once and cached, so GetService and the transaction calls share it; after
                // Dispose a fresh one is built on next access.
                if (_db == null)
                {
                    _db = new DbContext(_conn);
                }
                return _db;
            }
        }

        private static bool GetFlag(string key)
        {
            string value = ConfigurationManager.AppSettings[key];
            // Only "true" in any case or "1" counts as on; a missing key or any other text is off.
            return "true".Equals(value, StringComparison.OrdinalIgnoreCase) || "1".Equals(value);
        }

        /// <summary>
        /// 招商云云停车是否启用
        /// </summary>
        public static bool IsRallerenYunyunEnable
        {
            get { return GetFlag("IsRallerenYunyunEnable"); }
        }

        /// <summary>
        /// 商家优惠是否在绑定后才扣减余额
        /// </summary>
        public static bool IsDiscountDeductedAfterBound
        {
            get { return GetFlag("IsDiscountDeductedAfterBound"); }
        }

        /// <summary>
        /// 扫商家固定二维码时，优惠是否在最后才生效
        /// </summary>
        public static bool IsValidAtLastOnScanningBusinessFixedQrcode
        {
            get { return GetFlag("IsValidAtLastOnScanningBusinessFixedQrcode"); }
        }

        /// <summary>
        /// 访客登记时是否不使用人脸 (不下发访客人脸照片)
        /// </summary>
        public static bool DisableGuestFace
        {
            get { return GetFlag("DisableGuestFace"); }
        }

        /// <summary>
        /// 车辆在场时是否允许修改其入场记录的车牌
        /// </summary>
        public static bool AllowChangeLPWhenCarIn
        {
            get { return GetFlag("AllowChangeLPWhenCarIn"); }
        }

        /// <summary>
        /// 创建服务: 接口 IXxxService 对应同一命名空间中的 XxxService(DbContext)
        /// </summary>
        public T GetService<T>()
        {
            Type serviceType = typeof(T);
            // Drops the interface name's first character and looks in the same namespace and
            // assembly, e.g. ALROREN.Pub.Face.IFaceService gives ALROREN.Pub.Face.FaceService; a
            // missing type throws, and the class needs a DbContext constructor.
            Type type = serviceType.Assembly.GetType(string.Format("{0}.{1}", serviceType.Namespace, serviceType.Name.Substring(1)), true);
            return (T)Activator.CreateInstance(type, Db);
        }

        /// <summary>
        /// 创建数据访问对象: SystemType 为 1 时为 XxxDaoCsSqlServer，否则为 XxxDaoSqlServer
        /// </summary>
        public static T GetDao<T>(DbContext db)
        {
            Type daoType = typeof(T);
            // With SystemType "1", X.FooDao becomes X.FooDaoCsSqlServer, otherwise
            // X.FooDaoSqlServer; the type must sit in T's assembly.
            string cs = ConfigurationManager.AppSettings["SystemType"] == "1" ? "Cs" : "";
            Type type = daoType.Assembly.GetType(daoType.FullName + cs + "SqlServer", true);
            return (T)Activator.CreateInstance(type, db);
        }

        public void BeginTransaction()
        {
            Db.BeginTransaction();
        }

        public void CommitTransaction()
        {
            Db.Commit();
        }

        public void RollbackTransaction()
        {
            Db.Rollback();
        }

        public void Dispose()
        {
            if (_db != null)
            {
                _db.Dispose();
                _db = null;
            }
        }
    }
}
