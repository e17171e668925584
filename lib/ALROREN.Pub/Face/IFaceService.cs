using System.Collections.Generic;

namespace ALROREN.Pub.Face
{
    /// <summary>
    /// 人脸服务
    /// </summary>
    public interface IFaceService
    {
        /// <summary>
        /// 按人脸注册号取登记，没有时为 null
        /// </summary>
        FaceEnrollModel GetFaceEnrollById(string uuid);

        /// <summary>
        /// 按人员编号取登记，没有时为 null
        /// </summary>
        FaceEnrollModel GetFaceEnroll(string userNo);

        /// <summary>
        /// 人脸是否在黑名单中
        /// </summary>
        bool IsBlack(string uuid);

        /// <summary>
        /// 注销 (删除) 人脸登记
        /// </summary>
        bool UnregisterFace(string uuid);

        /// <summary>
        /// 清除人员的人脸登记 (没有登记时也为 true)
        /// </summary>
        bool ClearFace(string userNo);

        /// <summary>
        /// 执行人脸登记查询语句
        /// </summary>
        IEnumerable<dynamic> GetFaceEnrollList(string sql);

        /// <summary>
        /// 人脸图片 (Base64) 是否可用: 可解码且为 JPEG、PNG 或 BMP 图片，不超过 2MB
        /// </summary>
        bool ValidateFacePhoto(string photo);

        /// <summary>
        /// 按编号取人脸设备，没有时为 null
        /// </summary>
        VideoCtrlModel GetVideoCtrl(string controllerNo);

        /// <summary>
        /// 人脸设备抓拍
        /// </summary>
        FaceSnapResponse Snap(FaceSnapRequest request);
    }
}
