using TordeNia.Common.Data;

namespace ALROREN.Pub.Face
{
    /// <summary>
    /// 人脸服务 (created by name through ParkFactory.GetService)
    /// </summary>
    public class FaceService : IFaceService
    {
        private readonly DbContext _db;

        public FaceService(DbContext db)
        {
            _db = db;
        }
    }
}
