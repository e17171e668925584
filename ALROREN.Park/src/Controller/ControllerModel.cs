/*
 * Plain display model that only carries a controller's full name, number, device ID, IP address
 * and remark, with no behaviour of its own.
 */
using TordeNia.Common;
using TordeNia.Common.Data;

namespace ALROREN.Park.Controller
{
    /// <summary>
    /// 控制器Model，用于控制器信息显示
    /// </summary>
    public class ControllerModel
    {
        public string FullName { get; set; }
        public string ControllerNo { get; set; }
        public int DeviceID { get; set; }
        public string IpAddress { get; set; }
        public string Remark { get; set; }
    }
}
