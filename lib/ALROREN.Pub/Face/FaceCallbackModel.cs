namespace ALROREN.Pub.Face
{
    /// <summary>
    /// 人脸下发请求: 下发哪个人脸到哪些模块
    /// </summary>
    public class FaceCallbackModel
    {
        /// <summary>
        /// 人脸注册号
        /// </summary>
        public string uuId { get; set; }

        /// <summary>
        /// 人员编号
        /// </summary>
        public string userNo { get; set; }

        /// <summary>
        /// 模块类型，多个时以逗号分隔 (150 通道闸机，171 门禁，177 梯控)
        /// </summary>
        public string moduleType { get; set; }

        /// <summary>
        /// 操作说明
        /// </summary>
        public string action { get; set; }
    }
}
