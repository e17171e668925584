namespace ALROREN.Pub.Face
{
    /// <summary>
    /// 人脸服务
    /// </summary>
    public interface IFaceService
    {
    }
}
