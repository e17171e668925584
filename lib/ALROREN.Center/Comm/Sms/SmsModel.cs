namespace ALROREN.Center.Comm.Sms
{
    /// <summary>
    /// 短信
    /// </summary>
    public class SmsModel
    {
        /// <summary>
        /// 标题 (签名)
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 短信内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 接收的手机号码，多个时以逗号分隔
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 通知单位
        /// </summary>
        public string NoticeUnit { get; set; }

        /// <summary>
        /// 短信模板编号
        /// </summary>
        public string TemplateId { get; set; }
    }
}
