using System;

namespace tordenia.os.Custom.Gzzyy
{
    /// <summary>
    /// 微信代收费订单查询的应答
    /// </summary>
    public class GzzyyGetResponse
    {
        /// <summary>
        /// 结果: 1 成功
        /// </summary>
        public string ResultCode { get; set; }
        /// <summary>
        /// 扣款标志: 1 已扣款
        /// </summary>
        public int ChargeFlag { get; set; }
        /// <summary>
        /// 扣款时间
        /// </summary>
        public DateTime ChargeTime { get; set; }
    }
}
