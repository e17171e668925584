/*
 * Queries and then performs parking-fee remission with the mall platform. Both public methods go
 * through Call, which posts the body to ZalreLinConfig.ServerAddress plus the path. Call stores
 * any failure in the wrapper as an exception instead of throwing it.
 */
using System;

namespace tordenia.os.Custom.ZalreLin
{
    /// <summary>
    /// 商城停车缴费减免接口: POST JSON 到 {zalrelin.server.url}/parkFeeQuery 与 /parkFeeRemiss，
    /// 应答 {"success":bool,"message":"...","data":{...}}
    /// </summary>
    public class ZalreLinService
    {
        private class Reply<T>
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public T Data { get; set; }
        }

        /// <summary>
        /// 停车缴费减免查询: 商城会员在本单上可减免的金额
        /// </summary>
        public ZalreLinResponseWrapper<ZalreLinParkFeeQueryResponse> ZalreLinParkFeeQuery(string strOrderNo, string storeId, string strCarNo, string strEnterTime, decimal decPay, int intElapsedTime)
        {
            // storeId comes from the caller here, while the remission call reads it from
            // ZalreLinConfig.StoreId.
            return Call<ZalreLinParkFeeQueryResponse>("/parkFeeQuery", new { strOrderNo, strStoreId = storeId, strCarNo, strEnterTime, decPay, intElapsedTime });
        }

        /// <summary>
        /// 停车缴费减免执行: 按查询时的订单扣减会员的券、积分与余额
        /// </summary>
        public ZalreLinResponseWrapper<ZalreLinParkFeeRemissResponse> ZalreLinParkFeeRemiss(string strOrderNo)
        {
            // Only the order number and store are sent, so a query with the same strOrderNo has to
            // come first.
            return Call<ZalreLinParkFeeRemissResponse>("/parkFeeRemiss", new { strOrderNo, strStoreId = ZalreLinConfig.StoreId });
        }

        private ZalreLinResponseWrapper<T> Call<T>(string path, object body)
        {
            var wrapper = new ZalreLinResponseWrapper<T>();
            try
            {
                var reply = HttpJson.Post<Reply<T>>(ZalreLinConfig.ServerAddress + path, body);
                // A missing reply, or success false, is turned into an exception carrying the
                // platform's message, so callers only need to check HasException.
                if (reply == null || !reply.Success)
                    throw new Exception(reply == null ? "无应答" : reply.Message);
                wrapper.ObjectData = reply.Data;
            }
            catch (Exception ex)
            {
                // Network and deserialization errors from the try block end up here as well, so
                // Call never throws to its caller.
                wrapper.Exception = ex;
            }
            return wrapper;
        }
    }
}
