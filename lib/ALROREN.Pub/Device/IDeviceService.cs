namespace ALROREN.Pub.Device
{
    /// <summary>
    /// 终端设备服务
    /// </summary>
    public interface IDeviceService
    {
        /// <summary>
        /// 按设备ID取设备；includeDeleted 为 false 时不取已删除的设备；没有时为 null
        /// </summary>
        DeviceModel GetDeviceByID(int deviceId, bool includeDeleted);
    }
}
