namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// 扫码出入场通知前检查 (ParkInNoticeHandler.BeforeNotice) 的结果码: Success 为继续通知控制机;
    /// ParkOutNoticeHandler 以 300 (找到场内车辆) 继续, 以 200 (已有收费信息) 直接应答
    /// </summary>
    public enum PoiPkRespCode
    {
        /// <summary>
        /// 继续通知控制机
        /// </summary>
        Success = 300
    }
}
