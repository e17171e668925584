namespace ALROREN.Service.Handlers.Customs.Dralevio
{
    /// <summary>
    /// 预约车位数据包
    /// </summary>
    public class ReservationCarResData
    {

        /// <summary>
        /// 响应码
        /// </summary>

        public string rescode
        {
            // Response code as text.
            get; set;
        }
        /// <summary>
        /// 响应信息
        /// </summary>

        public string resmsg
        {
            get; set;
        }
    }
}
