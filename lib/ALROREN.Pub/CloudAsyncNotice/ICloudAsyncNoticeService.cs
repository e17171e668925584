namespace ALROREN.Pub.CloudAsyncNotice
{
    /// <summary>
    /// 云盒异步通知服务
    /// </summary>
    public interface ICloudAsyncNoticeService
    {
        /// <summary>
        /// 保存一条通知
        /// </summary>
        void AddCloudAsyncNotice(CloudAsyncNoticeModel model);

        /// <summary>
        /// 删除通知键与类型下的全部通知
        /// </summary>
        void DeleteCloudAsyncNotice(string noticeKey, int noticeType);
    }
}
