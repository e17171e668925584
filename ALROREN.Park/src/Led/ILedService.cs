namespace ALROREN.Park.Led
{
    /// <summary>
    /// Display service; GetLed and ExistsLed take the same display number.
    /// </summary>
    public interface ILedService
    {
        /// <summary>
        /// This property is not part of any operation contract.
        /// </summary>
        int SystemType { get; set; }

        /// <summary>
        /// 根据显示屏编号检查该显示屏是否存在
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        LedModel GetLed(string no);

        /// <summary>
        /// 取预约车位状态Led显示信息
        /// </summary>
        /// <param name="parkLotNo"></param>
        /// <returns></returns>
        LedModel GetBookingLedByParkLotNo(string parkLotNo);

        /// <summary>
        /// 取预约车位状态Led显示信息
        /// </summary>
        /// <param name="parkLotName"></param>
        /// <returns></returns>
        LedModel GetBookingLedByParkLotName(string parkLotName);

        /// <summary>
        /// 获取总剩余车位
        /// </summary>
        /// <returns></returns>
        int GetRemainCarNumTotal(string no);

        /// <summary>
        /// 根据显示屏编号检查该显示屏是否存在
        /// </summary>
        /// <param name="led"></param>
        /// <returns></returns>
        bool ExistsLed(LedModel led);

        /// <summary>
        /// 更新显示屏信息
        /// </summary>
        /// <param name="led"></param>
        /// <returns></returns>
        int UpdateLed(LedModel led);
        /// <summary>
        /// Renames the display with the given number.
        /// </summary>
        int UpdateName(string no,string name);
    }
}
