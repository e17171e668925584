using ALROREN.Pub;

namespace ALROREN.Elev
{
    /// <summary>
    /// 梯控服务工厂: 接口 IXxxService 对应同一命名空间中的 XxxService(DbContext)
    /// </summary>
    public class ElevFactory : PubFactory
    {
        public ElevFactory()
        {
        }

        public ElevFactory(string connectionString)
            : base(connectionString)
        {
        }
    }
}
