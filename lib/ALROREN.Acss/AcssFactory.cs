using System;
using System.Configuration;
using ALROREN.Pub.Face;
using TordeNia.Common.Data;

namespace ALROREN.Acss
{
    /// <summary>
    /// 门禁服务工厂: 接口 IXxxService 对应其所在程序集、同一命名空间中的 XxxService(DbContext)
    /// </summary>
    public class AcssFactory : IDisposable
    {
        private readonly string _conn;
        private DbContext _db;

        public AcssFactory()
            : this(ConfigurationManager.AppSettings["DBConnection"])
        {
        }

        public AcssFactory(string connectionString)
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

        /// <summary>
        /// 人脸设备服务; 各厂商的设备都经同一 HTTP 接口抓拍 (FaceService.Snap)，vendor 为空时取默认
        /// </summary>
        public IFaceService GetFaceService(string vendor)
        {
            return new FaceService(Db);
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
