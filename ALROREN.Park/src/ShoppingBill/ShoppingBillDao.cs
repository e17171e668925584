using System.Collections.Generic;
namespace ALROREN.Park.ShoppingBill
{
    /// <summary>
    /// 购物小票 数据访问接口
    /// </summary>
    public interface ShoppingBillDao
    {
        /// <summary>
        /// 添加购物小票
        /// </summary>
        /// <param name="tollDataModel"></param>
        /// <returns></returns>
        int InsertShoppingBill(ShoppingBillModel tollDataModel);

        /// <summary>
        /// 根据二维码删除购物小票记录 
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        int DeleteShoppingBillByBarCode(string barcode);
        /// <summary>
        /// 根据受理号删除购物小票记录
        /// </summary>
        /// <param name="workStationNo"></param>
        /// <param name="cardId"></param>
        /// <returns></returns>
        int DeleteUnusedShoppingBillByCardId(string workStationNo, string cardId);

        /// <summary>
        /// Removes the unused receipts attached to the order.
        /// </summary>
        int DeleteUnusedShoppingBillByOrderNo(string orderNo);

        /// <summary>
        /// 更新购物信息
        /// </summary>
        /// <param name="workStationNo"></param>
        /// <param name="cardId"></param>
        /// <param name="orderNo"></param>
        int UpdateUnusedOrderNoByCardId(string workStationNo, string cardId, string orderNo);

        /// <summary>
        /// 更新购物信息
        /// </summary>
        /// <param name="cardId"></param>
        /// <param name="orderNo"></param>
        int UpdateUnusedOrderNoByCardId(string cardId, string orderNo);

        /// <summary>
        /// 取支付宝、微信付款的记录
        /// </summary>
        /// <param name="cardId">受理号</param>
        /// <returns></returns>
        List<ShoppingBillModel> GetShoppingBillListByCardId(string cardId);
        /// <summary>
        /// 根据受理号获取购物小票列表
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        List<ShoppingBillModel> GetUnusedShoppingBillListByCardId(string cardId);
        /// <summary>
        /// 根据受理号获取购物小票列表
        /// </summary>
        /// <param name="workStationNo"></param>
        /// <param name="cardId"></param>
        /// <returns></returns>
        List<ShoppingBillModel> GetUnusedShoppingBillListByCardId(string workStationNo, string cardId);

        /// <summary>
        /// 取支付宝、微信付款的记录
        /// </summary>
        /// <param name="orderNo">关键字参数</param>
        /// <returns></returns>
        List<ShoppingBillModel> GetShoppingBillListWithoutLPByOrderNo(string orderNo);
        /// <summary>
        /// 取支付宝、微信付款的记录
        /// </summary>
        /// <param name="cardId"></param>
        List<ShoppingBillModel> GetShoppingBillListWithoutLP(string cardId);
        /// <summary>
        /// 取支付宝、微信付款的未用购物小票
        /// </summary>
        /// <param name="workStationNo"></param>
        /// <param name="cardId"></param>
        List<ShoppingBillModel> GetUnusedShoppingBillListWithoutLP(string workStationNo, string cardId);
        /// <summary>
        /// 获取已用支付宝、微信小票
        /// </summary>
        /// <returns></returns>
        List<ShoppingBillModel> GetCalcedShoppingBillListByCardId(string workStationNo, string cardId);

        /// <summary>
        /// 判断是否存在已用的购物小票
        /// </summary>
        /// <param name="workStationNo"></param>
        /// <param name="cardId"></param>
        /// <returns></returns>
        bool ExistCalcedShoppingBill(string workStationNo, string cardId);
        /// <summary>
        /// 判断是否存在已用的购物小票
        /// </summary>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        bool ExistCalcedShoppingBill(string orderNo);

        /// <summary>
        /// 根据二维码获取购物小票信息
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        ShoppingBillModel GetShoppingBillByBarCode(string barcode);

        /// <summary>
        /// Returns an order's receipts that have the given recordType.
        /// </summary>
        List<ShoppingBillModel> GetShoppingBillByRecordType(string orderNo, int recordType);
    }
}
