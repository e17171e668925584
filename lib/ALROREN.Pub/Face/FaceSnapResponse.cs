namespace ALROREN.Pub.Face
{
    /// <summary>
    /// 人脸设备抓拍应答
    /// </summary>
    public class FaceSnapResponse
    {
        /// <summary>
        /// 0 为成功
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// 抓拍图片 (Base64)
        /// </summary>
        public string FacePic { get; set; }
    }
}
