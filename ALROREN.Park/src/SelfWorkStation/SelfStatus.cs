/*
 * Defines self-service workstation states; here NoStartApp is 0, whereas in LCDStatus it is 1.
 */
namespace ALROREN.Park.SelfWorkStation
{
    /// <summary>
    /// 自助工作站状态
    /// </summary>
    public enum SelfStatus
    {
        NoStartApp = 0,

        Normal = 1,
    }
}
