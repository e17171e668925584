using ALROREN.Pub;
using ALROREN.Pub.Face;

namespace ALROREN.Acss
{
    /// <summary>
    /// 门禁服务工厂: 接口 IXxxService 对应其所在程序集、同一命名空间中的 XxxService(DbContext)
    /// </summary>
    public class AcssFactory : PubFactory
    {
        public AcssFactory()
        {
        }

        public AcssFactory(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// 人脸设备服务; 各厂商的设备都经同一 HTTP 接口抓拍 (FaceService.Snap)，vendor 为空时取默认
        /// </summary>
        public IFaceService GetFaceService(string vendor)
        {
            return new FaceService(Db);
        }
    }
}
