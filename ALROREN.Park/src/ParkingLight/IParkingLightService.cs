namespace ALROREN.Park.ParkingLight
{
    /// <summary>
    /// Parking light service; the one method renames a light by its number.
    /// </summary>
    public interface IParkingLightService
    {
        /// <summary>
        /// This property is not part of any operation contract.
        /// </summary>
        int SystemType { get; set; }

        /// <summary>
        /// 更新显示屏名称
        /// </summary>
        /// <param name="no"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        int UpdateName(string no, string name);
    }
}
