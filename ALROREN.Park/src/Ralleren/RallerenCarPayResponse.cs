using System.Runtime.Serialization;

namespace ALROREN.Park.Ralleren
{
    /// <summary>
    /// Member names are lower case to match the JSON fields of the payment response, so renaming a
    /// property changes the wire field.
    /// </summary>
    [DataContract]
    public class RallerenCarPayResponse
    {
        /// <summary>
        /// 链路编号
        /// </summary>
        [DataMember]
        public string traceId { get; set; }

        /// <summary>
        /// 处理结果是否失败
        /// </summary>
        [DataMember]
        public bool fail { get; set; }

        /// <summary>
        /// 结果码，其中200表示正常，其他代码请参考错误码，错误码统一见响应错误码
        /// </summary>
        [DataMember]
        public int code { get; set; }

        /// <summary>
        /// 处理结果是否成功
        /// </summary>
        [DataMember]
        public bool success { get; set; }

        /// <summary>
        /// 通知的事件名或动作的名字
        /// </summary>
        [DataMember]
        public string action { get; set; }

        /// <summary>
        /// 请求消耗的时间（毫秒）
        /// </summary>
        [DataMember]
        public int runTime { get; set; }

        /// <summary>
        /// 说明字符串
        /// </summary>
        [DataMember]
        public string message { get; set; }

        /// <summary>
        /// 结果的时间戳（毫秒）
        /// </summary>
        [DataMember]
        public long timestamp { get; set; }

        /// <summary>
        /// 响应结果
        /// </summary>
        [DataMember]
        public RallerenCarPayResponseData data { get; set; }

        public RallerenCarPayResponse() { }

        /// <summary>
        /// Used to build a local result without a reply; code, data and timestamp stay at their
        /// defaults.
        /// </summary>
        public RallerenCarPayResponse(bool succes, string msg)
        {
            success = succes;
            message = msg;
        }
    }

    [DataContract]
    public class RallerenCarPayResponseData
    {
        /// <summary>
        /// 订单支付状态 -1：未下单 0：已下单，订单为待缴费状态 1：预结算，缴费系统正在计算停车缴费费用 2：已结算，车场可以授权出场 3：已支付 4：已撤销。 其他代码请参考错误码
        /// </summary>
        [DataMember]
        public int order_status { get; set; }

        /// <summary>
        /// 缴费金额，单位为分
        /// </summary>
        [DataMember]
        public int fee { get; set; }

        /// <summary>
        /// 优惠金额，单位为分
        /// </summary>
        [DataMember]
        public int discount { get; set; }
    }
}
