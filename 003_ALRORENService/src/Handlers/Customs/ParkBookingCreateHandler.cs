namespace ALROREN.Service.Handlers.Customs
{
    using ALROREN.Service.Configurations;
    using ALROREN.Center.Comm.Packets;

    /// <summary>
    /// 订单创建处理器
    /// </summary>
    public class ParkBookingCreateHandler : HandlerBase
    {
        /// <summary>
        /// Only the constructor is defined here; request handling is whatever the base class
        /// provides.
        /// </summary>
        public ParkBookingCreateHandler(ServiceItemElement config)
            : base(config)
        {
        }
    }
}
