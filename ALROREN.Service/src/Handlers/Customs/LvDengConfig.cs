using ALROREN.Center.Comm.Packets;

namespace ALROREN.Service.Handlers.Customs {
    /// <summary>
    /// 绿灯配置参数
    /// </summary>
    public class LvDengConfig {
        /// <summary>
        /// 绿灯分配的AppID
        /// </summary>
        public string AppId { get; set; }
        /// <summary>
        /// 绿灯分配的AppSecret
        /// </summary>
        public string AppSecret { get; set; }
        /// <summary>
        /// 绿灯分配的停车场唯一标识，议程规定：唯一标识为入口机的IP地址。
        /// </summary>
        public string ParkAddr { get; set; }
        /// <summary>
        /// 绿灯服务器IP地址
        /// </summary>
        public string IpAddr { get; set; }
        /// <summary>
        /// 绿灯服务器端口
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// 绿灯进行通信的本地端口
        /// </summary>
        public int LocalPort { get; set; }
        /// <summary>
        /// 绿灯获取返回结果和发送心跳包的间隔时间（秒）
        /// </summary>
        public int IntervalSec { get; set; }
        public bool IsOpenGate { get; set; }
    }
}
