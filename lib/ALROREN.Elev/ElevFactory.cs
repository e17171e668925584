using System;
using System.Configuration;
using TordeNia.Common.Data;

namespace ALROREN.Elev
{
    /// <summary>
    /// 梯控服务工厂: 接口 IXxxService 对应同一命名空间中的 XxxService(DbContext)
    /// </summary>
    public class ElevFactory : IDisposable
    {
        private readonly string _conn;
        private DbContext _db;

        public ElevFactory()
            : this(ConfigurationManager.AppSettings["DBConnection"])
        {
        }

        public ElevFactory(string connectionString)
        {
            _conn = connectionString;
        }

        protected DbContext Db
        {
            get
            {
                if (_db == null)
                {
                    _db = new DbContext(_conn);
                }
                return _db;
            }
        }

        /// <summary>
        /// 创建服务
        /// </summary>
        public T GetService<T>()
        {
            Type serviceType = typeof(T);
            Type type = serviceType.Assembly.GetType(string.Format("{0}.{1}", serviceType.Namespace, serviceType.Name.Substring(1)), true);
            return (T)Activator.CreateInstance(type, Db);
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
