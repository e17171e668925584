/*
 * Places a WeChat payment order with the Selrovik platform by posting the given fields as JSON,
 * and returns the platform's reply as is.
 */
namespace tordenia.os.Custom.Selrovik
{
    /// <summary>
    /// 微信代收费平台接口
    /// </summary>
    public class SelrovikService
    {
        /// <summary>
        /// 微信代收费下单: POST {Selrovik.server.url}/ScanToWxPayRepost，金额单位为分
        /// </summary>
        public SelrovikPostResponse ScanToWxPayRepost(string accessKey, string atmCode, string carNo, string payerName,
            string hisMessage, int amount, string orderNo)
        {
            // accessKey and atmCode come from the caller, not from SelrovikConfig. amount is in
            // fen, so 12.50 yuan is sent as 1250.
            var body = new
            {
                accessKey,
                atmCode,
                carNo,
                payerName,
                hisMessage,
                amount,
                orderNo
            };
            // Unlike PartnerCall, this does not check for an unset address or a missing reply.
            return HttpJson.Post<SelrovikPostResponse>(SelrovikConfig.ServerAddress + "/ScanToWxPayRepost", body);
        }
    }
}
