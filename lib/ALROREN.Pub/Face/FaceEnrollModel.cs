using System;

namespace ALROREN.Pub.Face
{
    /// <summary>
    /// 人脸登记 (表 Pub_FaceEnroll)
    /// </summary>
    public class FaceEnrollModel
    {
        /// <summary>
        /// 人脸注册号
        /// </summary>
        public string UUID { get; set; }

        /// <summary>
        /// 人员编号
        /// </summary>
        public string UserNo { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string MobileNo { get; set; }

        /// <summary>
        /// 身份证号
        /// </summary>
        public string IDCard { get; set; }

        /// <summary>
        /// 性别 (0 未知，1 男，2 女)
        /// </summary>
        public short? Gender { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public short Status { get; set; }

        /// <summary>
        /// 卡片ID
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 卡片类型
        /// </summary>
        public short? CardType { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        public short CertificationType { get; set; }

        /// <summary>
        /// 人脸图片 (Base64)
        /// </summary>
        public string FaceImgData { get; set; }

        /// <summary>
        /// 人脸特征值
        /// </summary>
        public string FaceFeature { get; set; }

        /// <summary>
        /// 登记时间
        /// </summary>
        public DateTime RegisterTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否在人脸黑名单中
        /// </summary>
        public bool IsBlack { get; set; }

        /// <summary>
        /// 门禁授权
        /// </summary>
        public PubFaceGrantModel Access { get; set; }

        /// <summary>
        /// 通道闸机授权
        /// </summary>
        public PubFaceGrantModel Gate { get; set; }

        /// <summary>
        /// 梯控授权
        /// </summary>
        public PubFaceGrantModel Elev { get; set; }
    }
}
