using System;

namespace ALROREN.Pub.Face
{
    /// <summary>
    /// 人脸授权 (梯控/门禁/通道)
    /// </summary>
    public class PubFaceGrantModel
    {
        /// <summary>
        /// 是否全部权限
        /// </summary>
        public bool AllGrant { get; set; }

        /// <summary>
        /// 启用日期
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 截止日期，null 为不过期
        /// </summary>
        public DateTime? ExpiryTime { get; set; }

        /// <summary>
        /// 授权模块标识
        /// </summary>
        public string ModuleType { get; set; }

        /// <summary>
        /// 是否下发到人脸设备
        /// </summary>
        public string IsDeliverToFace { get; set; }

        /// <summary>
        /// 授权ID列表 (逗号分隔)
        /// </summary>
        public string GrantStr { get; set; }

        /// <summary>
        /// 授权ID
        /// </summary>
        public int GrantID { get; set; }
    }
}
