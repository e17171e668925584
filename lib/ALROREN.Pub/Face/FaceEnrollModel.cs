namespace ALROREN.Pub.Face
{
    /// <summary>
    /// 人脸登记
    /// </summary>
    public class FaceEnrollModel
    {
        /// <summary>
        /// 梯控授权
        /// </summary>
        public PubFaceGrantModel Elev { get; set; }
    }
}
