/*
 * Queries a WeChat collection order by trade number and returns the decoded reply.
 */
namespace tordenia.os.Custom.Gzzyy
{
    /// <summary>
    /// 微信代收费订单查询接口
    /// </summary>
    public class GzzyyService
    {
        /// <summary>
        /// 查询代收费订单: POST {Gzzyy.server.url}/GetWxPayOrder
        /// </summary>
        public GzzyyGetResponse GetWxPayOrder(string accessKey, string tradeNo)
        {
            // The caller's accessKey is sent, not GzzyyConfig.AccessKey; only the address comes
            // from the config.
            return HttpJson.Post<GzzyyGetResponse>(GzzyyConfig.ServerAddress + "/GetWxPayOrder", new { accessKey, tradeNo });
        }
    }
}
