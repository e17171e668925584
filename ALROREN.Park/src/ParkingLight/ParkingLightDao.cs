namespace ALROREN.Park.ParkingLight
{
    /// <summary>
    /// Data access behind IParkingLightService.
    /// </summary>
    public interface ParkingLightDao
    {
        /// <summary>
        /// 更新显示屏名称
        /// </summary>
        /// <param name="no"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        int UpdateName(string no, string name);
    }
}
