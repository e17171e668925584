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
        /// 登记人脸及其授权 (门禁、通道闸机、梯控)；未指定注册号时生成一个，写回 model.UUID。
        /// 人脸图片不可用时不登记，返回 false，faceDesc 为原因
        /// </summary>
        bool AddFace(FaceEnrollModel model, out string faceDesc);

        /// <summary>
        /// 修改注册号为 uuid 且属于 model.UserNo 的人脸登记，并替换请求中带有的授权；没有这样的登记或人脸图片不可用时返回 false
        /// </summary>
        bool UpdateFace(FaceEnrollModel model, ref string uuid);

        /// <summary>
        /// 删除人脸登记及其授权
        /// </summary>
        bool DeleteFace(string uuid);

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
