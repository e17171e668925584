/*
 * Defines status codes for public screen workstations, each with a fixed integer value.
 */
namespace ALROREN.Park.LCD
{
    /// <summary>
    /// 公共屏工作站状态
    /// </summary>
    public enum LCDStatus
    {
        Success = 0,

        NoStartApp = 1,

        Normal = 2,
    }
}
