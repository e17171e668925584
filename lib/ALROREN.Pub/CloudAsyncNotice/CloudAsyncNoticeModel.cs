using System;

namespace ALROREN.Pub.CloudAsyncNotice
{
    /// <summary>
    /// 云盒异步通知 (Pub_CloudAsyncNotice): 云盒按通知键 (设备ID) 与类型取走的通知
    /// </summary>
    [Serializable]
    public class CloudAsyncNoticeModel
    {
        /// <summary>
        /// 通知键 (通知的设备ID)
        /// </summary>
        public string NoticeKey { get; set; }

        /// <summary>
        /// 通知类型：1：地感 (自助寻车)，2：二维码扫描
        /// </summary>
        public int NoticeType { get; set; }

        /// <summary>
        /// 通知内容
        /// </summary>
        public string NoticeContent { get; set; }
    }
}
